/*
 * Five cloud CDR call types, numbered 0 to 4 in declaration order.
 */
using System;

namespace SystemHelper.Enum
{
    /// <summary>
    /// 云cdr中的调用方式
    /// </summary>
    public enum CALL_TYPE
    {
        云外呼,
        云线路,
        手机卡,
        SIP电话,
        USB话机
    }
}
