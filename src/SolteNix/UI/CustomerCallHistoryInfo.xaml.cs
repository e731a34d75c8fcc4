/*
 * Hosts three tab pages in one tab control and fills the selected tab with a child view that is
 * created on first use, refreshing its data on every switch. Flag records which page is showing.
 * The Initialized handler picks the start page from Global.IsAdmin, and the SelectionChanged
 * handler sets Flag from the tab header text. Both then call LoadData, which looks only at Flag
 * and the currently selected tab.
 */
using SystemHelper.Entity.InsidePart;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolteNix.UI
{
    /// <summary>
    /// CustomerCallHistoryInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerCallHistoryInfo : UserControl
    {

        /// <summary>
        /// Each child view is created on first use and kept, so later switches reuse the same
        /// instance and only call its LoadData again.
        /// </summary>
        CH_AccountInfo CHA;
        CH_DataWatch CHD;
        CH_CallHistory CHC;

        string Flag = "DataWatch";
        CallArgument CA = new CallArgument() { IsCount = true, ST = DateTime.Now.ToString("yyyy-MM-dd"), ET = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59" };

        public CustomerCallHistoryInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each branch puts its view into whichever TabItem is currently selected, so Flag and the
        /// selected tab must agree before this is called.
        /// </summary>
        public void LoadData()
        {
            if (Flag == "AccountInfo")
            {
                if (CHA == null)
                {
                    CHA = new CH_AccountInfo();
                }

                CHA.LoadData();

                (TC_Content.SelectedItem as TabItem).Content = CHA;
            }

            if (Flag == "DataWatch")
            {
                if (CHD == null)
                {
                    CHD = new CH_DataWatch();
                }

                CHD.LoadData();

                (TC_Content.SelectedItem as TabItem).Content = CHD;
            }

            if(Flag == "CallHistory")
            {
                if(CHC == null)
                {
                    CHC = new CH_CallHistory();
                }

                CHC.LoadData(true);

                (TC_Content.SelectedItem as TabItem).Content = CHC;
            }
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            if (Global.IsAdmin)
            {
                TI_AccountInfo.Visibility = Visibility.Visible;
                TI_AccountInfo.IsSelected = true;
                Flag = "AccountInfo";
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the tab's space in the header row while hiding
                // it from the user.
                TI_AccountInfo.Visibility = Visibility.Hidden;
                TI_DataWatch.IsSelected = true;
                Flag = "DataWatch";
            }

            LoadData();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is TabControl TC)
            {
                if (TC.SelectedItem != null)
                {
                    TabItem TI = TC.SelectedItem as TabItem;

                    // Header strings must match the XAML headers exactly, including the leading
                    // and trailing spaces. Comparing against Flag first means that selecting the
                    // page already shown does not reload it.
                    if (TI.Header.ToString() == " 账户信息 ")
                    {
                        if (Flag != "AccountInfo")
                        {
                            Flag = "AccountInfo";
                            LoadData();
                        }
                    }

                    if (TI.Header.ToString() == " 数据总览 ")
                    {
                        if (Flag != "DataWatch")
                        {
                            Flag = "DataWatch";
                            LoadData();
                        }
                    }

                    if(TI.Header.ToString() == " 通话记录 ")
                    {
                        if(Flag != "CallHistory")
                        {
                            Flag = "CallHistory";
                            LoadData();
                        }
                    }
                }
            }
        }
    }
}
