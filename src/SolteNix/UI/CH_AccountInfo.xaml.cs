/*
 * Loads account data for an admin on a background task and shows it in one of two panels, chosen
 * by Global.IsSipAccount. Both branches end by binding a list of AxbUserInfo to CS_DataGridRoot,
 * so the grid and its row buttons serve either kind of account. Every server reply is checked
 * through ApiResult.ErrorCode. Failures inside the try hide LC_Loading on the UI thread. Loading
 * also fills Global.UserInfoDIC, shared state that maps an account key to display text. Row
 * buttons copy credentials or open EditUser, save the change to the matching server and then call
 * LoadData again to refresh.
 */
using HandyControl.Controls;
using Newtonsoft.Json;
using SolteNix.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SystemHelper.Entity.AxbCloud;
using System.Xml.Serialization;

namespace SolteNix.UI
{
    /// <summary>
    /// CH_AccountInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CH_AccountInfo : UserControl
    {

        public CH_AccountInfo()
        {
            InitializeComponent();
        }

        public void LoadData()
        {
            // The indicator is set before the task starts, and the branches below hide it again
            // once data is bound or a call fails.
            LC_Loading.Visibility = Visibility.Visible;
            // The body runs off the UI thread, which is why every control access below goes
            // through Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (Global.IsAdmin)
                    {
                        if (!Global.IsSipAccount)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                SP_AccountInfo_SIP.Visibility = Visibility.Collapsed;
                                SP_AccountInfo_Axb.Visibility = Visibility.Visible;
                            });

                            // This requests the user list for the company whose id is
                            // Global.UserID.
                            Global.ApiResult ARL = Global.SendToAxbServer("GetCompanyUserList", "CompanyID=" + Global.UserID, "aaa");
                            if (ARL.ErrorCode != 0)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    HandyControl.Controls.MessageBox.Error(ARL.ErrorMsg, "登录失败");
                                    LC_Loading.Visibility = Visibility.Collapsed;
                                });
                                // Throwing sends control to the catch at the end, which shows a
                                // second error box and hides the indicator again.
                                throw new Exception(ARL.ErrorMsg);
                            }
                            List<AxbUserInfo> AUIL = JsonConvert.DeserializeObject<List<AxbUserInfo>>(ARL.Data.ToString());
                            // The key is the cloud user id as text and the value is Phone and Name
                            // joined by a bar, so id 7 with Phone "100" and Name "A" gives "7" →
                            // "100|A". A null list leaves the dictionary null, and duplicate ids
                            // make ToDictionary throw into the catch below.
                            Global.UserInfoDIC = (AUIL)?.ToDictionary(J => J.AxbCloudUserID.ToString(), J => J.Phone + "|" + J.Name);

                            // ARL is reused for the second request, so the earlier reply is no
                            // longer reachable after this line.
                            ARL = Global.SendToAxbServer("GetCompanyInfo", "CompanyID=" + Global.UserID, "aaa");
                            if (ARL.ErrorCode != 0)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    HandyControl.Controls.MessageBox.Error(ARL.ErrorMsg, "登录失败");
                                    LC_Loading.Visibility = Visibility.Collapsed;
                                });
                                throw new Exception(ARL.ErrorMsg);
                            }
                            AxbCompanyInfo ACI = JsonConvert.DeserializeObject<AxbCompanyInfo>(ARL.Data.ToString());
                            this.Dispatcher.Invoke(() =>
                            {
                                SP_AccountInfo_Axb.DataContext = ACI;
                                // The grid is bound to the same list that filled UserInfoDIC.
                                CS_DataGridRoot.DataContext = AUIL;
                                LC_Loading.Visibility = Visibility.Collapsed;
                            });
                        }
                        else
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                SP_AccountInfo_SIP.Visibility = Visibility.Visible;
                                SP_AccountInfo_Axb.Visibility = Visibility.Collapsed;
                            });
                            // Without Global.UP, the SIP panel stays visible but empty and no
                            // login is tried.
                            if (Global.UP == null)
                            {
                                this.Dispatcher.Invoke(() => LC_Loading.Visibility = Visibility.Collapsed);
                                return;
                            }
                            //登陆SIP服务端
                            Global.ApiResult ARL = Global.LoginSipServer();
                            // SIP failures return after one message instead of throwing, so these
                            // paths show a single error box.
                            if (ARL.ErrorCode != 0)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    HandyControl.Controls.MessageBox.Error(ARL.ErrorMsg, "失败");
                                    LC_Loading.Visibility = Visibility.Collapsed;
                                });
                                return;
                            }
                            //获取子账户信息
                            ARL = Global.GetFromSipServer("User");
                            if (ARL.ErrorCode != 0)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    HandyControl.Controls.MessageBox.Error(ARL.ErrorMsg, "失败");
                                    LC_Loading.Visibility = Visibility.Collapsed;
                                });
                                return;
                            }
                            List<Entity.Extension> AUIL = JsonConvert.DeserializeObject<List<Entity.Extension>>(ARL.Data.ToString());
                            // The key is A and the value is N. Duplicate A values throw, and that
                            // exception, like a null list, ends in the catch below.
                            Global.UserInfoDIC = AUIL.ToDictionary(J => J.A, J => J.N);
                            //获取自身账户信息
                            ARL = Global.GetFromSipServer("User/GetAccountInfo");
                            if (ARL.ErrorCode != 0)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    HandyControl.Controls.MessageBox.Error(ARL.ErrorMsg, "失败");
                                    LC_Loading.Visibility = Visibility.Collapsed;
                                });
                                return;
                            }
                            // The reply is a list, but only its first entry is shown.
                            List<SystemHelper.Entity.CommServer.VOS.VosCustomerInfo> VCIL = JsonConvert.DeserializeObject<List<SystemHelper.Entity.CommServer.VOS.VosCustomerInfo>>(ARL.Data.ToString());
                            //整合成统一格式
                            List<AxbUserInfo> AUILL = new List<AxbUserInfo>();
                            foreach (var item in AUIL)
                            {
                                // A, N and P are copied into Phone, Name and Password, so the copy
                                // and edit handlers can read the same fields for SIP rows.
                                AUILL.Add(new AxbUserInfo { Phone = item.A, Name = item.N, Password = item.P });
                            }
                            this.Dispatcher.Invoke(() =>
                            {
                                // FirstOrDefault gives null for an empty list, which leaves the
                                // panel without data.
                                SP_AccountInfo_SIP.DataContext = VCIL.FirstOrDefault();
                                CS_DataGridRoot.DataContext = AUILL;
                                LC_Loading.Visibility = Visibility.Collapsed;
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This catches deserialization errors and the exceptions thrown above, and
                    // shows the message under a load-failure title.
                    this.Dispatcher.Invoke(() =>
                    {
                        HandyControl.Controls.MessageBox.Error(ex.Message, "加载账户信息失败");
                        LC_Loading.Visibility = Visibility.Collapsed;
                    });
                }
            });
        }

        private void B_CopyPassword_Click(object sender, RoutedEventArgs e)
        {
            AxbUserInfo AUI = ((System.Windows.Controls.Button)sender).Tag as AxbUserInfo;
            // Because of the "as" cast, AUI is null when Tag holds anything other than an
            // AxbUserInfo, and then this line throws.
            Clipboard.SetDataObject($"帐号：【{AUI.Phone}】，密码：【{AUI.Password}】");
            HandyControl.Controls.MessageBox.Success("复制成功", "成功");
        }

        private void B_ChangeUser_Click(object sender, RoutedEventArgs e)
        {
            AxbUserInfo AUI = ((System.Windows.Controls.Button)sender).Tag as AxbUserInfo;
            // Setting Owner ties the modal dialog to Global.M, and ShowDialog blocks until it
            // closes.
            EditUser EU = new EditUser(AUI)
            {
                Owner = Global.M
            };
            EU.ShowDialog();
            if (EU.IsSuccess)
            {
                Global.ApiResult ARL = null;
                // SIP accounts get the three fields repacked as an Extension; other accounts send
                // the whole AxbUserInfo with IsAdmin=false.
                if (Global.IsSipAccount)
                {
                    Entity.Extension UI = new Entity.Extension
                    {
                        A = AUI.Phone,
                        N = AUI.Name,
                        P = AUI.Password,
                    };
                    ARL = Global.SendToSipServer<string>("User", JsonConvert.SerializeObject(UI));
                }
                else
                { 
                    ARL = Global.SendToAxbServer("ChangeUserInfo", "IsAdmin=false", JsonConvert.SerializeObject(AUI));
                }
                // On failure the error is shown and the grid is not reloaded.
                if (ARL.ErrorCode != 0)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        return HandyControl.Controls.MessageBox.Error(ARL.ErrorMsg, "失败");
                    });
                    return;
                }

                HandyControl.Controls.MessageBox.Success("修改成功", "成功");
                // Reloading fetches the list from the server again, so the grid shows what the
                // server stored rather than the local object.
                LoadData();
            }
        }
    }
}
