/*
 * Property-only classes with no constructors or logic hold the Axb cloud call detail records,
 * company account figures and user accounts. Each derived class extends a base class. AxbCDR adds
 * call type, line type and status strings to AxbCDRBase. AxbCompanyInfo adds a password, an int
 * flag and ApiCmId to the company fields. AxbUserInfo adds a company link, password, enable flag
 * and timestamps to the user fields.
 */
using System;

namespace SystemHelper.Entity.AxbCloud
{
    /// <summary>
    /// Axb话单信息，只用来查询，因此不需要构造函数用于赋值
    /// 改类可以用于查询也用于创建呼叫任务最后保存得到最终通话记录供计算结果使用
    /// </summary>
    public class AxbCDRBase
    {
        public int ID { get; set; }
        /// <summary>
        /// 录音文件编号
        /// </summary>
        public string RecoderID { get; set; }

        /// <summary>
        /// Same name and int type as CompanyID on AxbCompanyBaseInfo and AxbUserInfo; it reads 0
        /// when not set.
        /// </summary>
        public int CompanyID { get; set; }
        public string CallerName { get; set; }
        public int UserID { get; set; }
        public string Caller { get; set; }
        /// <summary>
        /// 隐私保护小号
        /// </summary>
        public string MIDNumber { get; set; }
        public string Called { get; set; }
        /// <summary>
        /// 呼叫开始时间，呼叫创建成功（actionid返回非空）后会回写该字段，用来监控呼叫状态彩玲前期统一该时间放呼叫有无，
        /// 归结到hostcalllog模式中auditing
        /// </summary>
        public DateTime? StartTime { get; set; }
        /// <summary>
        /// 主叫接听时间
        /// </summary>
        public DateTime? AnswerTime { get; set; }
        /// <summary>
        /// EndTime, Duration, BillDuration and CallFee are nullable, so an unset value stays null
        /// and is kept apart from a real zero.
        /// </summary>
        public DateTime? EndTime { get; set; }
        public int? Duration { get; set; }
        /// <summary>
        /// 计费时长
        /// </summary>
        public int? BillDuration { get; set; }
        public decimal? CallFee { get; set; }
        public string RecordFile { get; set; }
    }
    /// <summary>
    /// AxbCDR只用于读取AxbCdr表使用可能会有部分信息被筛掉，不应该用来更新信息，可以查询信息
    /// </summary>
    public class AxbCDR : AxbCDRBase
    {
        /// <summary>
        /// 呼叫类型serialValue
        /// </summary>
        public string CallType { get; set; }
        /// <summary>
        /// 线路类型
        /// </summary>
        public string CloudLineType { get; set; }
        /// <summary>
        /// serialValue 主要有CALL_ING CALLED_ING CHECK CANCEL COMPLET SUCCESS
        /// </summary>
        public string CallStatus { get; set; }
    }
    /// <summary>
    /// Every field except SyncTime is non-nullable, so an unset instance reads 0 for numbers, null
    /// for strings and DateTime.MinValue for CreateTime and UpdateTime.
    /// </summary>
    public class AxbCompanyBaseInfo
    {
        public int CompanyID { get; set; }

        public string CompanyNameCHS { get; set; }

        /// <summary>
        /// Stored as an int rather than a bool, so nothing in this code limits it to two values.
        /// </summary>
        public int IsEnable { get; set; }

        public string Reason { get; set; }

        public decimal Balance { get; set; }

        public decimal TodayConsumption { get; set; }

        public decimal MonthMinCost { get; set; }

        public decimal ThisMonthMinCost { get; set; }

        public decimal MonthMinCostUsedMoney { get; set; }

        public decimal MonthUsedMoney { get; set; }

        public string PackageVer { get; set; }

        public decimal PackageMoney { get; set; }

        public decimal PackageRate { get; set; }

        public decimal Rate { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }

        public DateTime? SyncTime { get; set; }
    }
    public class AxbCompanyInfo : AxbCompanyBaseInfo
    {
        public int IsYXCustomer { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Nullable, so a company can carry no ApiCmId at all.
        /// </summary>
        public int? ApiCmId { get; set; }
    }
    public class AxbUserBaseInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int AxbCloudUserID { get; set; }
        /// <summary>
        /// 电话账号可能以手机号码也可能以座机号码或者sip号码为参数
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 发送消息时的用户姓名
        /// </summary>
        public string Name { get; set; }
    }
    /// <summary>
    /// Adds CompanyID, Password, IsEnable and the two timestamps to the id, Phone and Name fields,
    /// and an instance can be used wherever AxbUserBaseInfo is expected.
    /// </summary>
    public class AxbUserInfo : AxbUserBaseInfo
    {
        /// <summary>
        /// pd_axbc_companyinfo中company_id 
        /// </summary>
        public int CompanyID { get; set; }

        public string Password { get; set; }

        public int IsEnable { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
