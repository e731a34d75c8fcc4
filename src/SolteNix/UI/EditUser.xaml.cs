/*
 * Dialog that edits a user's name and password in place. The passed AxbUserInfo is changed only
 * when Save passes validation, and IsSuccess tells the caller, after the window closes, whether
 * that happened.
 */
using SystemHelper.Entity.AxbCloud;
using SystemHelper.Helper;
using System;
using System.Windows;

namespace SolteNix.UI
{
    /// <summary>
    /// EditUser.xaml 的交互逻辑
    /// </summary>
    public partial class EditUser : Window
    {
        AxbUserInfo AUI;
        /// <summary>
        /// Stays false when the window is closed any way other than a valid save.
        /// </summary>
        public bool IsSuccess = false;

        public EditUser(AxbUserInfo AUI)
        {
            this.AUI = AUI;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TB_Name.Text = AUI.Name;
            TB_Password.Text = AUI.Password;

            Title = Title + "：" + AUI.Name;

            // For SIP accounts the password box is read-only, so saving writes back the loaded
            // password, trimmed.
            if (Global.IsSipAccount)
            {
                TB_Password.IsEnabled = false;
                Tips.Visibility = Visibility.Visible;
                TB_Password.Text = AUI.Password;
            }
        }

        private void B_SaveClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TB_Name.Text) || string.IsNullOrWhiteSpace(TB_Password.Text))
            {
                HandyControl.Controls.MessageBox.Error("姓名或者密码不能为空", null);
                return;
            }

            AUI.Name = TB_Name.Text.Trim();
            AUI.Password = TB_Password.Text.Trim();
            IsSuccess = true;
            Close();
        }
    }
}
