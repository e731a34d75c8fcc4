namespace SystemHelper.Entity.AxbCloud
{
    /// <summary>
    /// Fields are settable only, with no validation; PhoneNumber is a plain string and any format
    /// is accepted.
    /// </summary>
    public class CallCusInfo
    {
        public int UserID { get; set; }
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// 联系人 
        /// </summary>
        public string Contact { get; set; }
        /// <summary>
        /// 客户手机号码
        /// </summary>
        public string PhoneNumber { get; set; }
    }

    public class AxbCallInfo : CallCusInfo
    {
        /// <summary>
        /// 是否是Api接入
        /// </summary>
        public bool IsAxbCall { get; set; }
    }
}
