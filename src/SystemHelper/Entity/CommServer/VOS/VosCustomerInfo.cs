/*
 * Property bags shape a VOS customer query result: VosCustomerInfo_Root carries a return code, an
 * exception text and a list of VosCustomerInfo entries, each holding account, money, limits, fee
 * group and time fields.
 */
using System;
using System.Collections.Generic;

namespace SystemHelper.Entity.CommServer.VOS
{
    public class VosCustomerInfo
    {
        public String account { get; set; }
        public String CustomerPassword { get; set; }
        public String e164 { get; set; }
        public String name { get; set; }
        public double money { get; set; }
        public double limitMoney { get; set; }
        public String feeRateGroup { get; set; }
        public int type { get; set; }
        public int lockType { get; set; }
        public long startTime { get; set; }
        public long validTime { get; set; }
        public double todayConsumption { get; set; }
        public String memo { get; set; }
    }
    /// <summary>
    /// vos账户信息表中的info字段
    /// </summary>
    public class VosCustomerInfo_Root
    {
        public int retCode { get; set; }
        public String exception { get; set; }
        /// <summary>
        /// Holds any number of customers and stays null unless it is assigned.
        /// </summary>
        public List<VosCustomerInfo> infoCustomers { get; set; }
    }
}
