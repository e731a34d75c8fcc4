using System;

namespace SystemHelper.Entity.WorkPart
{
    [Serializable]
    public class GetListInfoArgument
    {
        /// <summary>
        /// 获取信息的方式  总数，获取最后一次信息,获取全部信息,获取自定义信息
        /// </summary>
        public GET_INFO_WAY GIW { get; set; }
        /// <summary>
        /// 2^0=1,获取库一数据，2^1=2获取库二数据，2^2=4获取第三个数据库  1，2，4，8，16，32，64，128，256 以此类推
        /// </summary>
        public int Db { get; set; }
        #region Inside Infomation
        /// <summary>
        /// 根据一组账户获取相应信息，如果有该参数，默认为其他条件无效
        /// 为空，或者没有该参数则过滤条件正常有效
        /// </summary>
        public string[] IDList { get; set; }
        /// <summary>
        /// 设置跳过几条信息
        /// </summary>
        public int Skip { get; set; }
        /// <summary>
        /// 设置获取最大值得条数，结合Skip使用
        /// </summary>
        public int Take { get; set; }
        /// <summary>
        /// 数组中的第一个数组和第二个数组对应 第一个对象为字段名称 ，第二个字段的排序方式 True: Ascending ，False  Descending
        /// </summary>
        public string[][] OrderBy { get; set; }
        /// <summary>
        /// 模糊查询
        /// </summary>
        public string Search { get; set; }
        /// <summary>
        /// 根据列筛选条件  第一个对象为字段名，第二个为字段的值
        /// </summary>
        public string[][] ColumnFilter { get; set; }
        /// <summary>
        /// 查询功能类型，如拨叫 呼叫手机,主要对应的数据功能
        /// </summary>
        public int FunctionType { get; set; }
        /// <summary>
        /// 查询开始日期
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// String mirror of StartDate for serialization; the getter always emits 24-hour
        /// "yyyy-MM-dd HH:mm:ss", while the setter parses with Convert.ToDateTime under the current
        /// culture, so a null value yields DateTime.MinValue and an unparseable one throws
        /// FormatException.
        /// </summary>
        public string startdate { get { return StartDate.ToString("yyyy-MM-dd HH:mm:ss"); } set { StartDate = Convert.ToDateTime(value); } }
        /// <summary>
        /// 查询结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Same contract as startdate: fixed 24-hour format out, culture-dependent parse in, null
        /// becomes DateTime.MinValue.
        /// </summary>
        public string enddate { get { return EndDate.ToString("yyyy-MM-dd HH:mm:ss"); } set { EndDate = Convert.ToDateTime(value); } }
        #endregion
        /// <summary>
        /// 获取信息的方式
        /// </summary>
        public enum GET_INFO_WAY
        {
            /// <summary>
            /// Members carry implicit values 0 to 3, so reordering or inserting changes any numeric
            /// value already stored or sent.
            /// </summary>
            Count,
            LasOne,
            All,
            Custom
        }
    }
}
