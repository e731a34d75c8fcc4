using System;
using System.Collections.Generic;

namespace SystemHelper.Entity.InsidePart
{
    /// <summary>
    /// 呼出统计结果集合
    /// </summary>
    public class CallArgument
    {
        /// <summary>
        /// 作为维度的account集合
        /// </summary>
        public List<string> AC { get; set; }
        /// <summary>
        /// 呼出开始状态 null为不添加该条件过滤 正常为 0，非正常为 -1
        /// </summary>
        public string ST { get; set; }
        /// <summary>
        /// 呼出结束状态 null为不添加该条件过滤 正常为 0，非正常为 -1
        /// </summary>
        public string ET { get; set; }
        /// <summary>
        /// 是否接通，1为接通 -1不过滤该条件，2为未接通
        /// </summary>
        public int? SS { get; set; }
        /// <summary>
        /// 是否以计数方式获取数据
        /// </summary>
        public bool IsCount { get; set; }
    }
    /// <summary>
    /// Inherits AC, ST, ET, SS and IsCount from CallArgument, which is not marked Serializable, so
    /// BinaryFormatter-style serialization of this type would fail on the base.
    /// </summary>
    [Serializable]
    public class CallHistoryArgument : CallArgument
    {
        /// <summary>
        /// 获取信息的方式  总数，获取最后一次信息,获取全部信息,根据给定条件获取
        /// </summary>
        public WorkPart.GetListInfoArgument.GET_INFO_WAY GIW { get; set; }
        /// <summary>
        /// 接通状态，
        ///  Released = 0, // 成功通话
        ///  Missed = -2, // Missed: 未振铃而断开 含radius接入，无radius账单，无应答，支持查看录音和下载
        ///  Unreachable = -9// Unreachable: 座席未注册 含radius接入，无radius账单，无录音，支持查看录音和下载
        /// </summary>
        public int? ES { get; set; }
        /// <summary>
        /// 跳过集合的条数
        /// </summary>
        public int Skip { get; set; }
        /// <summary>
        /// 获取集合的条数
        /// </summary>
        public int Take { get; set; }
        /// <summary>
        /// No rule for Phone is expressed here; null and empty are both possible.
        /// </summary>
        public string Phone { get; set; }
    }
    /// <summary>
    /// 呼出统计结果集
    /// </summary>
    [Serializable]
    public class CallStatisticsInfo
    {
        /// <summary>
        /// 维度 账户名 被叫
        /// </summary>
        public string AC { get; set; }
        /// <summary>
        /// 日期 计算方式为按天
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// 呼出接通总数
        /// </summary>
        public int COS { get; set; }
        /// <summary>
        /// 呼出数量
        /// </summary>
        public int COA { get; set; }
        /// <summary>
        /// 视频呼出数量
        /// </summary>
        public int VC { get; set; }
        /// <summary>
        /// 视频接通总数
        /// </summary>
        public int VS { get; set; }
        /// <summary>
        /// 通话时长
        /// </summary>
        public int SS { get; set; }
    }
    /// <summary>
    /// 展示呼出统计结果集
    /// </summary>
    public class ShowCallStatisticsInfo : CallStatisticsInfo
    {
        /// <summary>
        /// 呼出接通率
        /// </summary>
        public float COARate
        {
            get
            {
                if (COA == 0) return 0;
                // Connected calls over calls made, so the result stays within 0 to 1; for example
                // COA 10 and COS 4 gives 0.4. The guard returns 0 rather than dividing by zero.
                return (float)COS / COA;
            }
        }
        /// <summary>
        /// 视频呼出接通率
        /// </summary>
        public float VCRate
        {
            get
            {
                if (VC == 0) return 0;
                // Connected video calls over video calls made; for example VS 3 and VC 12 gives
                // 0.25. Zero VC returns 0 instead of NaN.
                return (float)VS / VC;
            }
        }
        /// <summary>
        /// 平均通话时长
        /// </summary>
        public float SSAvg
        {
            get
            {
                if (COA == 0) return 0;
                // SS is seconds, so this is average seconds per call made, not per connected call;
                // for example SS 600 and COA 20 gives 30.
                return (float)SS / COA;
            }
        }
        /// <summary>
        /// 通话时长，以TimeSpan来表示
        /// </summary>
        public TimeSpan SSTime
        {
            get
            {
                // SS is taken as a count of seconds.
                return TimeSpan.FromSeconds(SS);
            }
        }
        public string SSTimeS
        {
            get
            {
                // The bounds are exclusive, so exactly 60 minutes (3600 s) formats as "1小时0分钟"
                // and exactly 24 hours as "1天0小时". From 24 hours on only days and hours are
                // shown, so minutes and seconds are dropped.
                if (SSTime.TotalMinutes < 60)
                {
                    return string.Format("{0}分钟{1}秒", SSTime.Minutes, SSTime.Seconds);
                }
                if (SSTime.TotalHours < 24)
                {
                    return string.Format("{0}小时{1}分钟", SSTime.Hours, SSTime.Minutes);
                }
                return string.Format("{0}天{1}小时", SSTime.Days, SSTime.Hours);
            }
        }
        /// <summary>
        /// 视频通话时长
        /// </summary>
        public TimeSpan VSTime
        {
            // VS is declared as the connected video call count, yet it is converted here as
            // seconds.
            get { return TimeSpan.FromSeconds(VS); }
        }
        /// <summary>
        /// 视频话务
        /// </summary>
        public string VSTimeS
        {
            get
            {
                // Same exclusive thresholds as SSTimeS: 3600 s gives "1小时0分钟" and 86400 s gives
                // "1天0小时".
                if (VSTime.TotalMinutes < 60)
                {
                    return string.Format("{0}分钟{1}秒", VSTime.Minutes, VSTime.Seconds);
                }
                if (VSTime.TotalHours < 24)
                {
                    return string.Format("{0}小时{1}分钟", VSTime.Hours, VSTime.Minutes);
                }
                return string.Format("{0}天{1}小时", VSTime.Days, VSTime.Hours);
            }
        }
    }
    /// <summary>
    /// 呼出记录查询结果
    /// </summary>
    [Serializable]
    public class CallHistoryInfo
    {
        /// <summary>
        /// uuid
        /// </summary>
        public string CIN { get; set; }
        /// <summary>
        /// 呼出时间
        /// </summary>
        public string CD { get; set; }
        /// <summary>
        /// 开始通话时间
        /// </summary>
        public string SS { get; set; }
        public string AS { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string ES { get; set; }
        /// <summary>
        /// 通话时长，环呼计算时长，
        /// </summary>
        public int? D { get; set; }
        /// <summary>
        /// 账单时长，radius计算的时长 
        /// </summary>
        public int? B { get; set; }
        /// <summary>
        /// 主叫发起号码入账单中的被叫号码
        /// </summary>
        public string RP { get; set; }
        /// <summary>
        /// 主叫发起号码入账单中的主叫号码
        /// </summary>
        public string RN { get; set; }
        /// <summary>
        /// 挂机原因
        /// </summary>
        public string HC { get; set; }
    }
    /// <summary>
    /// 展示呼出记录查询结果
    /// </summary>
    public class ShowCallHistoryInfo : CallHistoryInfo
    {
        /// <summary>
        /// 中文挂断原因
        /// </summary>
        public string HCCN
        {
            get
            {
                // Matching is case-insensitive through ToUpper; a null HC skips every case and
                // returns null from the default branch.
                switch (HC?.ToUpper())
                {
                    case "INCOMPATIBLE_DESTINATION":
                        {
                            return "不兼容呼叫-488";
                        }
                    case "ORIGINATOR_CANCEL":
                        {
                            return "呼叫取消-487";
                        }
                    case "NORMAL_CLEARING":
                        {
                            return "正常释放";
                        }
                    case "DESTINATION_OUT_OF_ORDER":
                        {
                            return "呼叫禁止-502";
                        }
                    case "NORMAL_UNSPECIFIED":
                        {
                            return "正常释放-480";
                        }
                    case "USER_NOT_REGISTERED":
                        {
                            return "未注册-606";
                        }
                    case "SUBSCRIBER_ABSENT":
                        {
                            return "呼入未注册-480";
                        }
                    case "NORMAL_TEMPORARY_FAILURE":
                        {
                            return "无法接通-503";
                        }
                    default:
                        {
                            // Unlisted codes pass through unchanged, preserving their original
                            // casing.
                            return HC;
                        }
                }
            }
        }
        /// <summary>
        /// 展示通话时长
        /// </summary>
        public string DTime
        {
            get
            {
                // null means no duration was recorded; it is displayed as null, not as zero.
                if (!D.HasValue) return null;
                TimeSpan time = TimeSpan.FromSeconds(D.Value);
                // Same exclusive 60-minute and 24-hour boundaries as the statistics formatters;
                // for example D = 3600 shows "1小时0分钟".
                if (time.TotalMinutes < 60)
                {
                    return string.Format("{0}分钟{1}秒", time.Minutes, time.Seconds);
                }
                if (time.TotalHours < 24)
                {
                    return string.Format("{0}小时{1}分钟", time.Hours, time.Minutes);
                }
                return string.Format("{0}天{1}小时", time.Days, time.Hours);
            }
        }
        /// <summary>
        /// 展示账单时长
        /// </summary>
        public string BTime
        {
            get
            {
                // BTime formats B, the billed duration; D may hold a different value because the
                // two come from different sources.
                if (!B.HasValue) return null;
                // Same formatting and boundary behaviour as DTime.
                TimeSpan time = TimeSpan.FromSeconds(B.Value);
                if (time.TotalMinutes < 60)
                {
                    return string.Format("{0}分钟{1}秒", time.Minutes, time.Seconds);
                }
                if (time.TotalHours < 24)
                {
                    return string.Format("{0}小时{1}分钟", time.Hours, time.Minutes);
                }
                return string.Format("{0}天{1}小时", time.Days, time.Hours);
            }
        }
    }
}
