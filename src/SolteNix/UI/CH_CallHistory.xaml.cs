using System.Windows;
using System.Windows.Controls;
using SystemHelper.Entity.InsidePart;

namespace SolteNix.UI
{
    /// <summary>
    /// CH_CallHistory.xaml 的交互逻辑
    /// </summary>
    public partial class CH_CallHistory : UserControl
    {
        const int PageSize = 50;
        /// <summary>
        /// How many records come before the page shown, newest first.
        /// </summary>
        int Skip;

        public CH_CallHistory()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads a page of call records: true starts from the first page, false takes the next.
        /// </summary>
        public void LoadData(bool FromFirstPage)
        {
            Skip = FromFirstPage ? 0 : Skip + PageSize;
            CallHistoryArgument CHA = new CallHistoryArgument() { Skip = Skip, Take = PageSize };
            Global.LoadCallData<ShowCallHistoryInfo>(LC_Loading, "GetCallHistory", CHA, SCHIL =>
            {
                DG_CallHistory.DataContext = SCHIL;
            });
        }

        private void B_NextPageClick(object sender, RoutedEventArgs e)
        {
            LoadData(false);
        }

        private void B_PlayClick(object sender, RoutedEventArgs e)
        {
            ShowCallHistoryInfo SCHI = (sender as Button).Tag as ShowCallHistoryInfo;
            if (string.IsNullOrEmpty(SCHI.RP))
            {
                HandyControl.Controls.MessageBox.Warning("该通话没有录音", "提示");
                return;
            }
            new RecordPlay(SCHI) { Owner = Global.M }.Show();
        }
    }
}
