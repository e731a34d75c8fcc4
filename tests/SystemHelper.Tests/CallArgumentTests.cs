/*
 * Sets raw fields on the call entity types and asserts what their derived members compute,
 * including unknown, empty and zero input.
 */
using System;
using SystemHelper.Entity.InsidePart;
using SystemHelper.Entity.WorkPart;
using Xunit;

namespace SystemHelper.Tests
{
    public class CallArgumentTests
    {
        [Fact]
        public void ShowCallHistoryInfoNamesCausesAndFormatsDurations()
        {
            Assert.Equal("正常释放", new ShowCallHistoryInfo { HC = "normal_clearing" }.HCCN);
            // An unknown code comes back unchanged rather than empty.
            Assert.Equal("Busy_Here", new ShowCallHistoryInfo { HC = "Busy_Here" }.HCCN);

            Assert.Null(new ShowCallHistoryInfo().DTime);
            // 75 = 60 + 15; at 3600 and 86400 only the two largest units show, the smaller one as
            // 0.
            Assert.Equal("1分钟15秒", new ShowCallHistoryInfo { D = 75 }.DTime);
            Assert.Equal("1小时0分钟", new ShowCallHistoryInfo { D = 3600 }.DTime);
            Assert.Equal("1天0小时", new ShowCallHistoryInfo { D = 86400 }.DTime);
        }

        [Fact]
        public void ShowCallStatisticsInfoRatesConnectedOverMade()
        {
            ShowCallStatisticsInfo None = new ShowCallStatisticsInfo { COA = 0, COS = 0, SS = 0 };
            // All zero gives 0 instead of dividing by zero.
            Assert.Equal(0, None.COARate);
            Assert.Equal(0, None.SSAvg);

            ShowCallStatisticsInfo Day = new ShowCallStatisticsInfo { COA = 10, COS = 4, SS = 3600, VC = 4, VS = 1 };
            // 0.4 = 4 / 10, 0.25 = 1 / 4 and 360 = 3600 / 10.
            Assert.Equal(0.4f, Day.COARate);
            Assert.Equal(0.25f, Day.VCRate);
            Assert.Equal(360f, Day.SSAvg);
            Assert.Equal("1小时0分钟", Day.SSTimeS);
        }

        [Fact]
        public void GetListInfoArgumentStartDateTravelsAsText()
        {
            GetListInfoArgument GLIA = new GetListInfoArgument { StartDate = new DateTime(2026, 12, 13, 15, 4, 5) };
            // Seconds are kept in the text, so the round trip below gives back an equal DateTime.
            Assert.Equal("2026-12-13 15:04:05", GLIA.startdate);

            GetListInfoArgument Back = new GetListInfoArgument { startdate = GLIA.startdate };
            Assert.Equal(GLIA.StartDate, Back.StartDate);
        }
    }
}
