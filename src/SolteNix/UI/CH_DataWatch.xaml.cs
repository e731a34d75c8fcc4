using System;
using System.Windows.Controls;
using SystemHelper.Entity.InsidePart;

namespace SolteNix.UI
{
    /// <summary>
    /// CH_DataWatch.xaml 的交互逻辑
    /// </summary>
    public partial class CH_DataWatch : UserControl
    {
        public CH_DataWatch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads today's statistics, from midnight to 23:59:59, a row for each account and day.
        /// </summary>
        public void LoadData()
        {
            CallArgument CA = new CallArgument() { IsCount = true, ST = DateTime.Now.ToString("yyyy-MM-dd"), ET = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59" };
            Global.LoadCallData<ShowCallStatisticsInfo>(LC_Loading, "GetCallStatistics", CA, SCSIL =>
            {
                DG_DataWatch.DataContext = SCSIL;
            });
        }
    }
}
