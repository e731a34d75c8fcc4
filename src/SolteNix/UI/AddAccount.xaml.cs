using System.IO;
using System.Text;
using System.Windows;

namespace SolteNix.UI
{
    /// <summary>
    /// AddAccount.xaml 的交互逻辑
    /// </summary>
    public partial class AddAccount : Window
    {
        public AddAccount()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fields start from the saved account, when there is one, so the user edits it.
            if (Global.UP != null)
            {
                TB_Account.Text = Global.UP[0];
                PB_Password.Password = Global.UP[1];
                TB_Server.Text = Global.UP[2];
                CB_Type.SelectedIndex = Global.UP[3] == "SIP" ? 0 : 1;
                CB_Admin.IsChecked = Global.UP[4] == "1";
            }
        }

        private void B_SaveClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TB_Account.Text) || string.IsNullOrWhiteSpace(PB_Password.Password))
            {
                HandyControl.Controls.MessageBox.Error("账号或者密码不能为空", null);
                return;
            }

            // The five '|' fields that Main.Window_Loaded reads back: account, password, server,
            // type and admin.
            string UP = string.Join("|", TB_Account.Text.Trim(), PB_Password.Password.Trim(), TB_Server.Text.Trim(), CB_Type.SelectedIndex == 0 ? "SIP" : "AXB", CB_Admin.IsChecked == true ? "1" : "0");
            File.WriteAllText(Global.FilePath, Global.AESEncrypt(UP), Encoding.UTF8);
            new Main().Show();
            Close();
        }
    }
}
