/*
 * Main window of a phone dialler that calls out either through a SIP account with pjsip or through
 * a cloud call API, and that can work through a phone list read from an Excel sheet. Window_Loaded
 * reads the account file on a worker thread and passes its fields to Register, which either builds
 * the SipManager and its call-state handlers or logs in over HTTP. Keypad clicks, key presses,
 * list-row buttons, the status window and the auto-call thread all reach B_ButtonClick by passing
 * a throwaway Button whose Content names the action. Call progress is shared through CurInvState,
 * Calling, C and CurCI, which background threads poll while every control change goes through
 * Dispatcher.Invoke. Status text for each customer is written into the open workbook in memory and
 * saved back over the same file.
 */
using csipsdk;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using pjsip;
using SolteNix.UI;
using SystemHelper;
using SystemHelper.Entity.AxbCloud;
using SystemHelper.Function;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static System.FormattableString;
using PC = System.Windows.Media.Color;
using WClient = SystemHelper.Function.WebClient;

namespace SolteNix
{
    /// <summary>
    /// Main.xaml 的交互逻辑
    /// </summary>
    public partial class Main : Window
    {
        #region 全局变量
        /// <summary>
        /// SipManager built by Register only for a non-admin SIP login, so handlers that need SIP
        /// check it for null first; any earlier instance is disposed before a new one replaces it.
        /// </summary>
        public SipManager SM;
        /// <summary>
        /// Audio device manager taken from SM's endpoint in Register; speaker volume is pushed
        /// through it as soon as the slider moves, microphone volume only just before a SIP call.
        /// </summary>
        AudDevManager ADM;
        /// <summary>
        /// Holds what the latest makeCall returned; the DISCONNECTED handler compares its ID with
        /// the event's call so that only this call resets the window.
        /// </summary>
        public Call C;
        /// <summary>
        /// Last invite state seen by CallStateChange, stored after that handler's switch has run;
        /// the row-dial thread and the auto-call thread poll it to learn when a call has ended.
        /// </summary>
        public pjsip_inv_state CurInvState;
        /// <summary>
        /// Duration ticker thread; it is aborted when a new call is confirmed and when the call
        /// held in C disconnects.
        /// </summary>
        Thread T;
        /// <summary>
        /// Set after a successful SIP makeCall and cleared on hang-up, on disconnect of C or on a
        /// failed dial; while set, a second dial is refused and keypad digits are also sent as
        /// DTMF.
        /// </summary>
        bool Calling;

        /// <summary>
        /// Filled by B_OpenExcelClick with one entry per sheet row that has a number; the pager and
        /// MoveToNext work over slices of it, never the whole list at once.
        /// </summary>
        List<CusInfo> CIL;//当前呼叫列表
        /// <summary>
        /// Status text for this entry is written to its Row in Sheet, so it must come from the
        /// workbook that is currently loaded.
        /// </summary>
        CusInfo CurCI;//当前呼叫对象
        /// <summary>
        /// Replaced only after a new file has fully opened; all status edits stay in this in-memory
        /// copy until B_SaveToExcelClick writes it out.
        /// </summary>
        IWorkbook Workbook;//文件操作的引用
        /// <summary>
        /// Always sheet 0 of Workbook; both reading and status writes use it.
        /// </summary>
        ISheet Sheet;//当前sheet
        /// <summary>
        /// Column index picked in ExcelSetup; read when the file loads and overwritten with
        /// CreateCell whenever a status is set.
        /// </summary>
        int STA_COL;//当前状态的列

        #endregion

        #region 辅助变量
        /// <summary>
        /// Set by each SIP dial that gets as far as makeCall; while it is blank, redial does
        /// nothing.
        /// </summary>
        string LastNumber = "";//最近的拨打的号码
        /// <summary>
        /// MicVolume follows the slider at once, while LastMicVolume records what was last sent to
        /// ADM, so the device is only touched before a call when the two differ.
        /// </summary>
        uint LastMicVolume = 100;
        uint MicVolume = 100;
        #endregion

        #region 页面设定
        /// <summary>
        /// The list-row button that started the current call; the DISCONNECTED handler restores its
        /// idle look and clears it.
        /// </summary>
        Button CurCallButton;
        /// <summary>
        /// Set only after a workbook has loaded, so saving before any file was opened stops with a
        /// message.
        /// </summary>
        string FilePath;//打开的EXCEL位置
        /// <summary>
        /// One shared player for ringing, hang-up and key tones; each use calls Stop before
        /// changing SoundLocation so the new sound replaces the old one.
        /// </summary>
        static System.Media.SoundPlayer SP;
        /// <summary>
        /// Rows per list page; the page-size menu changes it and the pager handler uses it for
        /// every page.
        /// </summary>
        int MaxPageRow = 50;
        #endregion

        public Main()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Time the current call was confirmed; DateTime.MinValue means no call is connected.
        /// </summary>
        DateTime StartTime = DateTime.MinValue;

        /// <summary>
        /// Registers this window in Global.M and as the application's main window, then does the
        /// disk work on a worker thread so the window stays responsive; Register and InitAccount
        /// touch controls and so run through Dispatcher.Invoke.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Global.M = this;

            Application.Current.MainWindow = this;

            new Thread(() =>
            {
                if (!Directory.Exists(Global.LoadConfPath))
                {
                    Directory.CreateDirectory(Global.LoadConfPath);
                }
                // With no conf.dat in the config folder the user is sent to account setup, which
                // closes this window, so the worker returns without logging in.
                if (Directory.GetFiles(Global.LoadConfPath, "conf.dat").Length == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        InitAccount();
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                    return;
                }

                // The decrypted text is split on '|' into fields: Register uses indexes 0 to 2 for
                // the account, 3 for the account type ("SIP" or another value) and 4 for the admin
                // flag ("1" means admin).
                Global.UP = Global.AESDecrypt(File.ReadAllText(Global.FilePath, Encoding.UTF8)).Split('|');
                // Any field count other than five is repaired, on disk and in memory, to the first
                // three fields plus type "SIP" and admin "0", so Register can always index up to
                // 4.
                if (Global.UP.Length != 5)
                {
                    File.WriteAllText(Global.FilePath, Global.AESEncrypt(Global.UP[0] + "|" + Global.UP[1] + "|" + Global.UP[2] + "|" + "SIP" + "|" + "0"), Encoding.UTF8);
                    Global.UP = new string[] { Global.UP[0], Global.UP[1], Global.UP[2], "SIP", "0" };
                }

                Dispatcher.Invoke(() =>
                {
                    // Runs on the UI thread because Register sets tab visibility, sliders and
                    // status text directly.
                    Register(Global.UP);
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }).Start();
            // Created on the UI thread while the config worker may still be running; the
            // call-state sounds and key tones all use this single instance.
            SP = new System.Media.SoundPlayer();

            // The pager reports a start offset; for example start 100 with MaxPageRow 50 binds
            // list entries 100 to 149 and scrolls back to the first of them.
            PB_PageButtons.OnClickPageButton += (start) =>
            {
                LV_SimpleCRM.DataContext = CIL.Skip(start).Take(MaxPageRow);
                LV_SimpleCRM.ScrollIntoView(LV_SimpleCRM.Items[0]);
            };
        }

        /// <summary>
        /// Tears down SIP through Dispose, opens the AddAccount window and closes this one; used on
        /// first run, after a failed login and from both account menu items.
        /// </summary>
        private void InitAccount()
        {
            Dispose();
            AddAccount AddAccount = new AddAccount();
            AddAccount.Show();
            Close();
        }

        /// <summary>
        /// Logs in from the config fields. A SIP non-admin account gets a fresh SipManager with
        /// call-state handlers and audio set-up; a SIP admin gets only the history view; any other
        /// type logs in through two HTTP requests. Any exception is logged, shown and sends the
        /// user back to account setup.
        /// </summary>
        private void Register(string[] NP)
        {
            try
            {
                if (NP == null)
                {
                    return;
                }

                // Stays until an account-state event or the HTTP result replaces it.
                B_Status.Content = "登录中";

                // Admin accounts see only the call-history tab; the keypad and quick-call tabs are
                // hidden and no calls can be placed from them.
                Global.IsAdmin = NP[4] == "1";
                if (NP[3] == "SIP")
                {
                    Global.IsSipAccount = true;
                    if (Global.IsAdmin)
                    {
                        TI_Keybord.Visibility = Visibility.Collapsed;
                        TI_FastCall.Visibility = Visibility.Collapsed;
                        TI_CallHistory.IsSelected = true;
                    }
                    else
                    {
                        TI_Keybord.Visibility = Visibility.Visible;
                        TI_FastCall.Visibility = Visibility.Visible;
                        TI_Keybord.IsSelected = true;
                        SP_MicVol.IsEnabled = true;
                        SP_SpkVol.IsEnabled = true;

                        // An earlier manager is disposed before a new endpoint is built.
                        if (SM != null)
                        {
                            SM.Dispose();
                            SM = null;
                        }
                        EpConfig ec = SipManager.initEndpoint();
                        // The user agent sent by the endpoint carries the assembly version after
                        // the product name.
                        ec.uaConfig.userAgent = "SolteNix v" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        // The UI dispatcher's thread is handed to the manager; the handlers below
                        // still marshal every control change through Dispatcher.Invoke.
                        SM = new SipManager(Application.Current.Dispatcher.Thread, ec);
                        SM.AccountStateChange += (s, e) =>
                        {
                            // A registration status of 300 (PJSIP_SC_MULTIPLE_CHOICES) or above
                            // counts as failure and shows the failure tray icon; any lower status
                            // counts as logged in.
                            if (e.State >= pjsip_status_code.PJSIP_SC_MULTIPLE_CHOICES)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    B_Status.Content = "登录失败";
                                    TI_Taskbar.IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SolteNix;component/icon/wb.ico"));
                                }, System.Windows.Threading.DispatcherPriority.Normal);
                                return;
                            }
                            Dispatcher.Invoke(() =>
                            {
                                B_Status.Content = "已登录";
                                TI_Taskbar.IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SolteNix;component/icon/c.ico"));
                            }, System.Windows.Threading.DispatcherPriority.Normal);
                        };
                        SM.CallMediaStateChange += (s, e) =>
                        {

                        };
                        SM.CallStateChange += (s, e) =>
                        {
                            // Maps each invite state to status text and sounds; CurInvState is
                            // only updated after the matching case has finished, so pollers see
                            // the new state after this work is done.
                            switch (e.State)
                            {
                                case pjsip_inv_state.PJSIP_INV_STATE_NULL:
                                    Dispatcher.Invoke(() =>
                                    {
                                        B_Status.Content = "已登录";
                                    }, System.Windows.Threading.DispatcherPriority.Normal);
                                    break;
                                case pjsip_inv_state.PJSIP_INV_STATE_CALLING:
                                    Dispatcher.Invoke(() =>
                                    {
                                        B_Status.Content = "正在呼叫";
                                        // The number being dialled is shown beside the status
                                        // while ringing.
                                        B_Status.Tag = TB_CallNumber.Text.Trim();
                                    }, System.Windows.Threading.DispatcherPriority.Normal);
                                    // Waits half a second before playing the ringing sound; this
                                    // pause happens on whichever thread raised the event, before
                                    // CurInvState is updated.
                                    Thread.Sleep(500);
                                    SP.Stop();
                                    SP.SoundLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds/ringing.wav");
                                    SP.Play();
                                    break;
                                case pjsip_inv_state.PJSIP_INV_STATE_INCOMING:
                                    Dispatcher.Invoke(() =>
                                    {
                                        B_Status.Content = "有电话呼入";
                                    }, System.Windows.Threading.DispatcherPriority.Normal);
                                    break;
                                case pjsip_inv_state.PJSIP_INV_STATE_CONFIRMED:
                                    // Recorded before the ticker starts so the first tick measures
                                    // from confirmation.
                                    StartTime = DateTime.Now;
                                    Dispatcher.Invoke(() =>
                                    {
                                        B_Status.Content = "正在通话";
                                    }, System.Windows.Threading.DispatcherPriority.Normal);
                                    // An older ticker is stopped so only one thread writes the
                                    // duration.
                                    if (T != null && T.IsAlive)
                                    {
                                        T.Abort();
                                    }
                                    T = new Thread(() =>
                                    {
                                        try
                                        {
                                            // Every 500 ms the elapsed time since StartTime is
                                            // shown as hh:mm:ss; for example 75 seconds after
                                            // confirmation the tag reads 00:01:15. Abort ends the
                                            // loop through the empty catch.
                                            while (true)
                                            {
                                                var Cur = DateTime.Now - StartTime;
                                                Dispatcher.Invoke(() =>
                                                {
                                                    B_Status.Tag = string.Format("{0:00}:{1:00}:{2:00}", Cur.Hours, Cur.Minutes, Cur.Seconds);
                                                }, System.Windows.Threading.DispatcherPriority.Normal);
                                                Thread.Sleep(500);
                                            }
                                        }
                                        catch (ThreadAbortException)
                                        {

                                        }
                                    });
                                    T.Start();
                                    break;
                                case pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED:
                                    CallInfo ci = e.Call.getInfo();
                                    int code = ci.lastStatusCode;
                                    Dispatcher.Invoke(() =>
                                    {
                                        // Only the call held in C resets the window; a disconnect
                                        // of any other call is ignored here.
                                        if (C != null && C.ID == e.Call.ID)
                                        {
                                            if (T != null && T.IsAlive)
                                            {
                                                T.Abort();
                                            }
                                            Calling = false;
                                            B_Status.Content = "已挂机";
                                            // Keeps the "正在断开媒体..." note that B_CallNumberClick
                                            // sets while it is clearing an old call; any other
                                            // tag, such as the duration, is cleared.
                                            if (B_Status.Tag?.ToString() != "正在断开媒体...")
                                            {
                                                B_Status.Tag = null;
                                            }
                                            if (CurCI != null)
                                            {
                                                // An entry that already has a status keeps it; an
                                                // empty one is marked "已呼叫" both in memory and in
                                                // its sheet row.
                                                if (string.IsNullOrEmpty(CurCI.STA?.Trim()))
                                                {
                                                    CurCI.STA = "已呼叫";
                                                    Sheet.GetRow(CurCI.Row).CreateCell(STA_COL).SetCellValue(CurCI.STA);
                                                }
                                            }
                                            B_Call.Content = "呼叫";
                                            TB_CallNumber.Text = "";
                                            B_Call.Foreground = Brushes.Black;
                                            // The row button that started this call goes back to
                                            // its idle glyph and green colour so it can start a
                                            // call again.
                                            if (CurCallButton != null)
                                            {
                                                CurCallButton.Content = "\uE61D";
                                                CurCallButton.Foreground = new SolidColorBrush((PC)ColorConverter.ConvertFromString("#FF24B135"));//绿色
                                                CurCallButton = null;
                                            }
                                            // Marks that no call is connected any more.
                                            if (StartTime != DateTime.MinValue)
                                            {
                                                StartTime = DateTime.MinValue;
                                            }
                                            SP.Stop();
                                            SP.SoundLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds/hangup.wav");
                                            SP.Play();
                                        }
                                    }, System.Windows.Threading.DispatcherPriority.Normal);
                                    break;
                            }
                            CurInvState = e.State;
                        };
                        SM.IncomingCall += (s, e) =>
                        {

                        };
                        // Any earlier accounts are cleared, then one is added from fields 0 and 1
                        // and from field 2 split at ':' into its text part and an integer port; a
                        // field 2 without a colon or with a non-numeric port throws and lands in
                        // the catch below.
                        SM.Accounts.Clear();
                        SM.addAccount(NP[0], NP[1], NP[2].Split(':')[0], int.Parse(NP[2].Split(':')[1]));

                        // The device manager is fetched after the account exists; the microphone
                        // gets the stored MicVolume and both sliders are set to match.
                        ADM = ((Endpoint)SM.Endpoint).audDevManager();
                        ADM.setInputVolume(MicVolume);
                        S_MicVol.Value = MicVolume;
                        S_SpkVol.Value = 100;
                    }
                }
                else
                {
                    // Non-SIP accounts cannot mute or set volume, and any SIP manager from before
                    // is disposed.
                    Global.IsSipAccount = false;
                    SP_MicVol.IsEnabled = false;
                    SP_SpkVol.IsEnabled = false;
                    if (SM != null)
                    {
                        SM.Dispose();
                        SM = null;
                    }
                    WClient WC = new WClient();
                    WC.Encoding = Encoding.UTF8;
                    // First request fetches a value in Data; it is passed with a JSON list of
                    // field 0 and field 1 run through Global.GetMD5Code to Global.EncryptString,
                    // and the result is posted to Login/AxbUserLogin with the admin flag.
                    Global.ApiResult AR = JsonConvert.DeserializeObject<Global.ApiResult>(WC.DownloadString(Properties.Settings.Default.ApiUrl + "Login"));
                    // A non-zero ErrorCode shows the failure and then throws, so the outer catch
                    // logs it and returns to account setup.
                    if (AR.ErrorCode != 0)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            B_Status.Content = "登录失败";
                            TI_Taskbar.IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SolteNix;component/icon/wb.ico"));
                        }, System.Windows.Threading.DispatcherPriority.Normal);
                        HandyControl.Controls.MessageBox.Error(AR.ErrorMsg, "登录失败");
                        throw new Exception(AR.ErrorMsg);
                    }
                    string result = Global.EncryptString(AR.Data.ToString(), JsonConvert.SerializeObject(new List<string>()
                        {
                            NP[0],
                            Global.GetMD5Code(NP[1], "MD5:")
                        }));
                    AR = JsonConvert.DeserializeObject<Global.ApiResult>(WC.UploadString(string.Format("{0}Login/AxbUserLogin?IsAdmin={1}", Properties.Settings.Default.ApiUrl, Global.IsAdmin), result));
                    if (AR.ErrorCode != 0)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            B_Status.Content = "登录失败";
                            TI_Taskbar.IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SolteNix;component/icon/wb.ico"));
                        }, System.Windows.Threading.DispatcherPriority.Normal);
                        HandyControl.Controls.MessageBox.Error(AR.ErrorMsg, "登录失败");
                        throw new Exception(AR.ErrorMsg);
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                            B_Status.Content = "已登录";
                            TI_Taskbar.IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/SolteNix;component/icon/c.ico"));
                        }, System.Windows.Threading.DispatcherPriority.Normal);
                    }

                    // The second response's Data is read as company info for admins and as user
                    // info otherwise; both fill Global.Secret, UserID and UserName, and UserID is
                    // what cloud calls send in B_ButtonClick.
                    if (Global.IsAdmin)
                    {
                        TI_Keybord.Visibility = Visibility.Collapsed;
                        TI_FastCall.Visibility = Visibility.Collapsed;
                        TI_CallHistory.IsSelected = true;
                        AxbCompanyInfo ACI = JsonConvert.DeserializeObject<AxbCompanyInfo>(AR.Data.ToString());
                        Global.Secret = ACI.Password;
                        Global.UserID = ACI.CompanyID;
                        Global.UserName = ACI.CompanyNameCHS;
                    }
                    else
                    {
                        TI_Keybord.Visibility = Visibility.Visible;
                        TI_FastCall.Visibility = Visibility.Visible;
                        TI_Keybord.IsSelected = true;
                        AxbUserInfo AUI = JsonConvert.DeserializeObject<AxbUserInfo>(AR.Data.ToString());
                        Global.Secret = AUI.Password;
                        Global.UserID = AUI.AxbCloudUserID;
                        Global.UserName = AUI.Name;
                    }
                }
                // After either login path the cached user info is dropped and the call-history
                // control is replaced by a fresh instance under WB_root.
                Global.UserInfoDIC = null;
                if (CCHI != null)
                {
                    WB_root.Children.Remove(CCHI);
                    CCHI = null;
                }
                CCHI = new CustomerCallHistoryInfo();
                WB_root.Children.Add(CCHI);
            }
            catch (Exception ex)
            {
                // Every login failure, including a thrown API error, ends here and reopens account
                // setup.
                Global.WriteLog("Register", ex);
                HandyControl.Controls.MessageBox.Error(ex.Message, "登录失败");
                InitAccount();
            }
        }

        private void Title_DragMove(object sender, MouseButtonEventArgs e)
        {
            // Dragging only while the left button is held avoids DragMove throwing for other
            // buttons.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Minimising also hides the taskbar button; the tray icon's double-click is the way back.
        /// </summary>
        private void B_MinimizedClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
            this.ShowInTaskbar = false;
        }

        private void TaskbarIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Toggles between minimised and normal; restoring shows the taskbar button again and
            // activates the window, minimising hides it.
            WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
            if (WindowState == WindowState.Normal)
            {
                ShowInTaskbar = true;
                this.Activate();
            }
            if (WindowState == WindowState.Minimized)
            {
                ShowInTaskbar = false;
            }
        }

        private void MI_EditAccountClick(object sender, RoutedEventArgs e)
        {
            InitAccount();
        }

        private void MI_AlwaysTopClick(object sender, RoutedEventArgs e)
        {
            // The top-most icon turns sea green while the window stays on top and grey otherwise.
            Topmost = !Topmost;
            TB_TopMost.Foreground = Topmost ? Brushes.SeaGreen : Brushes.Gray;
        }

        private void MI_ViewOurSiteClick(object sender, RoutedEventArgs e)
        {
            Process.Start(Properties.Settings.Default.SiteUrl);
        }
        /// <summary>
        /// Hangs up every endpoint call if C is still in a live state, then disposes SM; SM keeps
        /// its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (C != null && SM != null)
            {
                if (C.State != pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED && C.State != pjsip_inv_state.PJSIP_INV_STATE_NULL)
                {
                    SM.Endpoint.hangupAllCalls();
                }
            }
            if (SM != null)
            {
                SM.Dispose();
            }
        }

        /// <summary>
        /// After closing, every process with this process's name is killed, which includes this
        /// process and any other running copy.
        /// </summary>
        private void MI_ExitClick(object sender, RoutedEventArgs e)
        {
            Dispose();
            this.Close();
            Process[] ps = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            foreach (Process item in ps)
            {
                item.Kill();
            }
        }

        /// <summary>
        /// Central action handler: the button's Content text picks the action. Keyboard, list,
        /// status-window and auto-call code pass a new Button with the wanted text and a null
        /// event, so this text is the only thing they depend on. Errors outside the dial block are
        /// only logged.
        /// </summary>
        private void B_ButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Button B = sender as Button;
                if (B != null)
                {
                    switch (B.Content.ToString())
                    {
                        case "0":
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                        case "7":
                        case "8":
                        case "9":
                        case "*":
                        case "#":
                        case "+":
                            // Each digit plays a key tone and is appended to the number; during a
                            // SIP call it is also sent as DTMF on C, except "+", which is never
                            // sent.
                            SP.Stop();
                            SP.SoundLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds/digits.wav");
                            SP.Play();
                            TB_CallNumber.Text += B.Content;
                            if (Calling && C != null && B.Content.ToString() != "+")
                            {
                                CallSendDtmfParam SDP = new CallSendDtmfParam();
                                SDP.digits = B.Content.ToString();
                                C.sendDtmf(SDP);
                            }
                            break;
                        // Redial puts the last SIP number back and runs the dial action through
                        // this same handler.
                        case "重播":
                            if (LastNumber.Trim().Length > 0)
                            {
                                TB_CallNumber.Text = LastNumber;
                                B_ButtonClick(new Button() { Content = "呼叫" }, null);
                            }
                            break;
                        case "清除":
                            TB_CallNumber.Text = "";
                            break;
                        case "呼叫":
                            {
                                // Dial path. SIP accounts refuse a second call while Calling is
                                // set; cloud accounts go straight to CallTheNumber.
                                try
                                {
                                    if (Global.IsSipAccount)
                                    {
                                        if (SM == null)
                                        {
                                            return;
                                        }

                                        if (Calling)
                                        {
                                            return;
                                        }
                                        // If the default account is not registered with status
                                        // 200, it is asked to register again before dialling.
                                        if ((int)SM.DefaultAccount.getInfo().regStatus != 200)
                                        {
                                            SM.DefaultAccount.Register();
                                        }
                                        // Microphone volume is applied lazily here rather than on
                                        // every slider move.
                                        if (LastMicVolume != MicVolume)
                                        {
                                            LastMicVolume = MicVolume;
                                            ADM.setInputVolume(LastMicVolume);
                                        }
                                        // A blank number does nothing; after makeCall the main
                                        // button switches to hang-up in orange-red.
                                        if (TB_CallNumber.Text.Trim().Length > 0)
                                        {
                                            C = SM.DefaultAccount.makeCall(TB_CallNumber.Text.Trim());
                                            Calling = true;
                                            LastNumber = TB_CallNumber.Text.Trim();
                                            B_Call.Content = "挂断";
                                            B_Call.Foreground = Brushes.OrangeRed;
                                        }
                                    }
                                    else
                                    {
                                        // Cloud calls send the logged-in UserID with the trimmed
                                        // number; CallTheNumber runs synchronously on the calling
                                        // thread.
                                        AxbCallInfo ACI = new AxbCallInfo()
                                        {
                                            UserID = Global.UserID,
                                            PhoneNumber = TB_CallNumber.Text.Trim()
                                        };
                                        CallTheNumber(ACI);
                                    }
                                }
                                catch (RumtimeException exx)
                                {
                                    // Known pjsip status codes get fixed messages and any other
                                    // code shows the exception's reason; code 70010 also hangs up
                                    // each call in SM.Calls before the general hang-up below.
                                    string Msg = "";
                                    if (exx.status == 450002)
                                    {
                                        Msg = "耳机或者麦克风设备被移除或占用。";
                                    }
                                    else if (exx.status == 420006)
                                    {
                                        Msg = "没有检测到可用的耳机或者麦克风设备。\r\n如果已重新插入耳机及麦克风，请重启本软件再试。";
                                    }
                                    else if (exx.status == 420008)
                                    {
                                        Msg = "麦克风音量设置失败！";
                                    }
                                    else if (exx.status == 70010)
                                    {
                                        Msg = "同时发出的呼叫过多，请稍后";
                                        foreach (Call item in SM.Calls.Values)
                                        {
                                            item.hangup();//当断开连接失败的时候重新挂机，不然会一直包504

                                        }
                                    }
                                    else
                                    {
                                        Msg = exx.reason;
                                    }

                                    // The reason is shown beside the status, Calling is cleared so
                                    // the user can dial again, and the error is logged and shown.
                                    B_Status.Tag = "呼叫失败：" + Msg;
                                    Calling = false;
                                    Global.WriteLog("B_ButtonClick", exx);
                                    SM.Endpoint.hangupAllCalls();//当出现异常的时候挂机这个才能正常使用，不然下次就会正在使用
                                    HandyControl.Controls.MessageBox.Error(Msg, "呼叫失败");
                                }
                                catch (Exception ex)
                                {
                                    // Other failures mark the status, clear Calling and
                                    // re-register the default account if it is not at status 200.
                                    B_Status.Tag = "呼叫失败";
                                    Calling = false;
                                    if ((int)SM.DefaultAccount.getInfo().regStatus != 200)
                                    {
                                        SM.DefaultAccount.Register();
                                    }
                                    Global.WriteLog("B_ButtonClick", ex);
                                }
                            }
                            break;
                        case "挂断":
                            {
                                // Cloud logins have no SipManager, so hang-up does nothing for
                                // them.
                                if (SM == null)
                                {
                                    return;
                                }
                                // Hangs up C and then every endpoint call, and resets the button
                                // and Calling at once instead of waiting for the DISCONNECTED
                                // event.
                                if (C != null)
                                {
                                    C.hangup();
                                }
                                SM.Endpoint.hangupAllCalls();
                                B_Call.Content = "呼叫";
                                B_Call.Foreground = Brushes.Black;
                                Calling = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.WriteLog("B_ButtonClick", ex);
            }
        }

        public void CallTheNumber(AxbCallInfo ACI)
        {
            // Marks the request as a cloud call whenever the login is not a SIP account.
            ACI.IsAxbCall = !Global.IsSipAccount;
            // Background timer that sets the status to "已就绪" three seconds later whatever the
            // outcome, so the result set below stays visible only briefly; this local T is
            // separate from the ticker field.
            Thread T = new Thread(() =>
            {
                Thread.Sleep(3000);
                if (Dispatcher != null)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        B_Status.Content = "已就绪";
                    }));
                }
            });
            T.Start();
            //API返回的代码：
            //0成功，
            //-1异常
            //-2未登录
            //其他业务错误
            Global.ApiResult AR = Global.SendToAxbServer("CallTheNumber", null, JsonConvert.SerializeObject(ACI));
            if (AR.ErrorCode == -2)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    B_Status.Content = "未登录";
                }));
                return;
            }
            if (AR.ErrorCode != 0)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    B_Status.Content = AR.ErrorMsg;
                }));
                return;
            }
            // On success Data is shown only if it is a string, otherwise the status becomes blank.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                B_Status.Content = AR.Data as string;
            }));
        }

        /// <summary>
        /// Keyboard shortcuts for the keypad; each key is turned into the same text a keypad button
        /// would carry.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys only act while the keypad tab is active, so typing in other tabs never dials or
            // hangs up.
            if (!IsKeybordFace)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.Cancel:
                // Escape and Cancel hang up, Return dials and Clear empties the number; Tab and
                // LineFeed are ignored.
                case Key.Escape:
                    {
                        B_ButtonClick(new Button() { Content = "挂断" }, null);
                    }
                    break;
                case Key.Tab:
                    break;
                case Key.LineFeed:
                    break;
                case Key.Clear:
                    {
                        B_ButtonClick(new Button() { Content = "清除" }, null);
                    }
                    break;
                case Key.Return:
                    {
                        B_ButtonClick(new Button() { Content = "呼叫" }, null);
                    }
                    break;
                case Key.Back:
                case Key.Delete:
                    {
                        // Removes the last character, for example "1380" becomes "138"; the check
                        // uses the trimmed text, so a number of only spaces is left as it is.
                        if (TB_CallNumber.Text.Trim().Length > 0)
                        {
                            TB_CallNumber.Text = TB_CallNumber.Text.Remove(TB_CallNumber.Text.Length - 1, 1);
                        }
                    }
                    break;
                case Key.Add: B_ButtonClick(new Button() { Content = "+" }, null); break;
                case Key.Multiply: B_ButtonClick(new Button() { Content = "*" }, null); break;
                case Key.D0: B_ButtonClick(new Button() { Content = "0" }, null); break;
                case Key.D1: B_ButtonClick(new Button() { Content = "1" }, null); break;
                case Key.D2: B_ButtonClick(new Button() { Content = "2" }, null); break;
                case Key.D3: B_ButtonClick(new Button() { Content = "3" }, null); break;
                case Key.D4: B_ButtonClick(new Button() { Content = "4" }, null); break;
                case Key.D5: B_ButtonClick(new Button() { Content = "5" }, null); break;
                case Key.D6: B_ButtonClick(new Button() { Content = "6" }, null); break;
                case Key.D7: B_ButtonClick(new Button() { Content = "7" }, null); break;
                case Key.D8: B_ButtonClick(new Button() { Content = "8" }, null); break;
                case Key.D9: B_ButtonClick(new Button() { Content = "9" }, null); break;
                case Key.NumPad0: B_ButtonClick(new Button() { Content = "0" }, null); break;
                case Key.NumPad1: B_ButtonClick(new Button() { Content = "1" }, null); break;
                case Key.NumPad2: B_ButtonClick(new Button() { Content = "2" }, null); break;
                case Key.NumPad3: B_ButtonClick(new Button() { Content = "3" }, null); break;
                case Key.NumPad4: B_ButtonClick(new Button() { Content = "4" }, null); break;
                case Key.NumPad5: B_ButtonClick(new Button() { Content = "5" }, null); break;
                case Key.NumPad6: B_ButtonClick(new Button() { Content = "6" }, null); break;
                case Key.NumPad7: B_ButtonClick(new Button() { Content = "7" }, null); break;
                case Key.NumPad8: B_ButtonClick(new Button() { Content = "8" }, null); break;
                case Key.NumPad9: B_ButtonClick(new Button() { Content = "9" }, null); break;
                case Key.V:
                    {
                        // Only exactly Ctrl+V pastes; the clipboard text replaces the whole number
                        // rather than being appended.
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                        {
                            TB_CallNumber.Text = Clipboard.GetText();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Checked means muted: the current call stops sending microphone audio; with no call or no
        /// SipManager nothing happens.
        /// </summary>
        private void CB_MICChecked(object sender, RoutedEventArgs e)
        {
            if (SM == null)
            {
                return;
            }
            if (C != null)
            {
                C.stopTransmit();
            }
        }

        /// <summary>
        /// Unchecking resumes sending on the current call only.
        /// </summary>
        private void CB_MICUnChecked(object sender, RoutedEventArgs e)
        {
            if (SM == null)
            {
                return;
            }
            if (C != null)
            {
                C.startTransmit();
            }
        }

        /// <summary>
        /// Checked stops received audio on the current call; unchecking resumes it.
        /// </summary>
        private void CB_SPKChecked(object sender, RoutedEventArgs e)
        {
            if (SM == null)
            {
                return;
            }
            if (C != null)
            {
                C.stopRecieve();
            }
        }

        private void CB_SPKUnChecked(object sender, RoutedEventArgs e)
        {
            if (SM == null)
            {
                return;
            }
            if (C != null)
            {
                C.startRecieve();
            }
        }

        private void S_MicVolChange(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only stores the value; ADM gets it at the next SIP dial when it differs from
            // LastMicVolume.
            MicVolume = (uint)S_MicVol.Value;
        }

        private void S_SpkVolChange(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Speaker volume goes to the device at once; the SM check keeps cloud logins, which
            // have no device manager, away from ADM.
            if (SM == null)
            {
                return;
            }
            ADM.setOutputVolume((uint)S_SpkVol.Value);
        }

        //Excel start
        private void B_CallNumberClick(object sender, RoutedEventArgs e)
        {
            // Handler for the call button in each list row; the button's Content doubles as its
            // state.
            Button B = sender as Button;
            // A button showing the in-call glyph hangs up and returns to the idle glyph in green.
            if (B.Content.ToString() == "\uE655")//中止
            {
                B_ButtonClick(new Button() { Content = "挂断" }, null);
                B.Content = "\uE61D";
                B.Foreground = new SolidColorBrush((PC)ColorConverter.ConvertFromString("#FF24B135"));
                return;
            }
            if (B.DataContext != null)
            {
                CusInfo CI = B.DataContext as CusInfo;
                // The worker waits for any earlier call to end, asking for a hang-up and showing
                // "正在断开媒体..." once a second until CurInvState is DISCONNECTED or NULL.
                new Thread(() =>
                {
                    while (CurInvState != pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED && CurInvState != pjsip_inv_state.PJSIP_INV_STATE_NULL)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            B_ButtonClick(new Button() { Content = "挂断" }, null);
                            B_Status.Tag = "正在断开媒体...";
                        }, System.Windows.Threading.DispatcherPriority.Normal);
                        Thread.Sleep(1000);
                    }
                    // CurCI is switched before dialling so the DISCONNECTED handler writes status
                    // to the new row.
                    CurCI = CI;
                    Dispatcher.Invoke(() =>
                    {
                        long _Phone;
                        // Only numbers of 5 to 15 characters that parse as long are dialled; for
                        // example an 11-character number is called and the button switches to its
                        // in-call look, while a 3-character one is skipped with no message.
                        if (CurCI.N.Length >= 5 && CurCI.N.Length <= 15 && long.TryParse(CurCI.N, out _Phone))
                        {
                            TB_CallNumber.Text = CurCI.N;
                            B_ButtonClick(new Button() { Content = "呼叫" }, null);
                            B.Content = "\uE655";
                            B.Foreground = Brushes.OrangeRed;
                            CurCallButton = B;
                        }
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }).Start();
            }
        }

        private void B_OpenExcelClick(object sender, RoutedEventArgs e)
        {
            // Lets the user pick one Excel file, then asks ExcelSetup which columns and first row
            // to read.
            Microsoft.Win32.OpenFileDialog OFD = new Microsoft.Win32.OpenFileDialog();
            OFD.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            OFD.Title = Title + " 打开Excel文件";
            OFD.Multiselect = false;
            OFD.Filter = "(Excel文件|*.xls;*.xlsx";
            if (OFD.ShowDialog(this) == true)
            {
                string FilePath = OFD.FileName;
                ExcelSetup ES = new ExcelSetup();
                ES.Owner = this;
                ES.ShowDialog();
                // If ExcelSetup was left without starting the read, nothing is loaded.
                if (ES.IsStartRead)
                {
                    // Position holds zero-based indexes: 0, 1 and 2 are the columns read into CN,
                    // C and N, 3 is the status column and 4 the first data row.
                    int[] P = ES.Position;
                    new Thread(() =>
                    {
                        Dispatcher.Invoke(() =>
                        {
                            B_Status.Tag = "文件打开中...";
                        }, System.Windows.Threading.DispatcherPriority.Normal);
                        IWorkbook NewWorkbook;
                        try
                        {
                            // The file is opened for reading with ReadWrite sharing, so it can be
                            // read while another program holds it open if that program allows it.
                            using (FileStream FS = System.IO.File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                // Names ending in .xls are read as the older binary format and any
                                // other name as the newer XML format.
                                if (FilePath.ToLower().EndsWith(".xls"))//97-03版本
                                {
                                    NewWorkbook = new HSSFWorkbook(FS);
                                }
                                else
                                {
                                    NewWorkbook = new XSSFWorkbook(FS);//07版
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The sharing error is recognised by its Chinese system message text;
                            // every other failure is reported as an unrecognised format.
                            if (ex.Message.Contains("正由另一进程使用"))
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    HandyControl.Controls.MessageBox.Error("文件打开失败：文件已被其他软件锁定，请关闭后再试。", "提示");
                                    B_Status.Tag = "文件已被其他软件锁定，请关闭后再试。";
                                }, System.Windows.Threading.DispatcherPriority.Normal);
                            }
                            else
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    HandyControl.Controls.MessageBox.Error("文件打开失败：无法识别的Excel格式。", "提示");
                                    B_Status.Tag = "文件打开失败：无法识别的Excel格式。";
                                }, System.Windows.Threading.DispatcherPriority.Normal);
                            }

                            return;
                        }
                        // The old workbook and status column stay in use until the new file has
                        // loaded, so a failed open leaves them as they were.
                        Workbook?.Close();
                        Workbook = NewWorkbook;
                        STA_COL = P[3];
                        this.FilePath = FilePath;
                        CIL = new List<CusInfo>();
                        Sheet = Workbook.GetSheetAt(0);
                        // LastRowNum is the last row index, so one is added to get a count; for
                        // example 199 gives 200 rows.
                        int LastRowNum = Sheet.LastRowNum + 1;//加了1才是真正的行数
                        // Works out to 1 / LastRowNum, the progress fraction per row; with 200
                        // rows it is 0.005, so at row 100 the bar gets 0.5 and shows 32 of 64
                        // circles filled.
                        double ReadBuff = 100.0 / LastRowNum / 100.0;

                        // IDs count only kept rows, so they run 1, 2, 3 without gaps, while Row
                        // keeps the sheet index used later to write status back.
                        int CustomerID = 1;
                        for (int i = P[4]; i < LastRowNum; i++)
                        {
                            // Rows that are missing or whose number cell is empty are skipped;
                            // kept numbers have every "-" removed.
                            if (Sheet.GetRow(i)?.GetCell(P[2]) != null && Sheet.GetRow(i).GetCell(P[2]).ToString() != "")
                            {
                                CusInfo CI = new CusInfo()
                                {
                                    ID = CustomerID++,
                                    CN = Sheet.GetRow(i).GetCell(P[0])?.ToString(),
                                    C = Sheet.GetRow(i).GetCell(P[1])?.ToString(),
                                    N = Sheet.GetRow(i).GetCell(P[2])?.ToString().Replace("-", ""),
                                    STA = Sheet.GetRow(i).GetCell(STA_COL)?.ToString(),
                                    Row = i
                                };

                                CIL.Add(CI);

                                // Progress is posted on row indexes that are multiples of 100 and
                                // only when that row is kept.
                                if (i % 100 == 0)
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        B_Status.Tag = "正在读取：" + GetProcessString(64, ReadBuff * i);
                                    }, System.Windows.Threading.DispatcherPriority.Normal);
                                }
                            }
                        }


                        // Once reading ends, the pager gets the kept-row count and the list shows
                        // the first page.
                        Dispatcher.Invoke(() =>
                        {
                            B_Status.Tag = "读取完成，已去除号码为空的数据。";
                            PB_PageButtons.RowCount = CIL.Count();
                            PB_PageButtons.InitButtons();
                            LV_SimpleCRM.DataContext = CIL.Take(MaxPageRow);
                        }, System.Windows.Threading.DispatcherPriority.Normal);
                    }).Start();
                }
            }
        }

        /// <summary>
        /// Writes the whole in-memory workbook, status cells included, over the opened file.
        /// </summary>
        private void B_SaveToExcelClick(object sender, RoutedEventArgs e)
        {
            lock (locker)
            {
                // A missing or renamed file stops the save with a message rather than creating a
                // new file.
                if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
                {
                    HandyControl.Controls.MessageBox.Error("文件已被删除或者更改了名字。", "提示");
                    return;
                }

                try
                {
                    B_Status.Tag = "正在保存";
                    // FileMode.Create truncates the file before writing, and other programs may
                    // only read it meanwhile.
                    using (FileStream FileStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        Workbook.Write(FileStream);
                    }
                    B_Status.Tag = "保存成功";
                }
                catch (Exception ex)
                {
                    HandyControl.Controls.MessageBox.Error("保存失败:" + ex.Message, "提示");
                    Global.WriteLog("GetNewThread", ex);
                }
            }
        }

        /// <summary>
        /// Serialises saves from the save button and from the auto-call thread's final save.
        /// </summary>
        readonly Object locker = new Object();//添加锁 

        /// <summary>
        /// Opens the status window for the selected row, from which the user sets statuses, dials,
        /// steps to the next entry or runs automatic calling.
        /// </summary>
        private void B_CallStartClick(object sender, RoutedEventArgs e)
        {
            // Needs a selected row, which becomes CurCI.
            if (LV_SimpleCRM.SelectedItem == null || LV_SimpleCRM.SelectedIndex == -1)
            {
                HandyControl.Controls.MessageBox.Warning("请选择一行来开始执行操作", "提示");
                return;
            }
            CurCI = LV_SimpleCRM.SelectedItem as CusInfo;
            SetCallStatus SCS = new SetCallStatus();
            Thread T = null;
            SCS.Owner = this;
            // The status window docks to the right of the main window, and moving it drags the
            // main window along.
            SCS.Left = Left + this.ActualWidth;
            SCS.Top = Top;
            SCS.LocationChanged += (s, ea) =>
            {
                Left = SCS.Left - this.ActualWidth;
                Top = SCS.Top;
            };
            // Each status picked in the window is stored on CurCI and written into its sheet row.
            SCS.OnStatusChanged += (s, ea) =>
            {
                string Status = ea as string;
                if (CurCI != null)
                {
                    CurCI.STA = Status;
                    Sheet.GetRow(CurCI.Row).CreateCell(STA_COL).SetCellValue(CurCI.STA);
                }
            };
            // Dials the current entry and shows it in the status window.
            SCS.OnCallClick += () =>
            {
                Dispatcher.Invoke(() =>
                {
                    TB_CallNumber.Text = CurCI.N;
                    SCS.DataContext = CurCI;
                    B_ButtonClick(new Button() { Content = "呼叫" }, null);
                }, System.Windows.Threading.DispatcherPriority.Normal);
            };
            // T is shared by the start and stop handlers of this one window, so stop aborts the
            // thread that start created.
            SCS.OnStartAutoCallClick += (s) =>
            {
                T = GetNewThread(SCS);
                T.Start();
            };
            SCS.OnStopAutoCallClick += (s) =>
            {
                if (T != null && T.IsAlive)
                {
                    T.Abort();
                }
            };
            // For SIP, hanging up is enough: a running auto-call loop sees the ended state and
            // moves on; for cloud calls the next entry is selected and dialled directly.
            SCS.OnNextCallClick += (s) =>
            {
                if (Global.IsSipAccount)//sip分机，通过挂机实现下一个
                {
                    B_ButtonClick(new Button() { Content = "挂断" }, null);
                }
                else//云呼叫，通过选中下一个实现对象
                {
                    // At the page end MoveToNext keeps CurCI, so nothing is dialled again.
                    if (!MoveToNext())
                    {
                        return;
                    }
                    Dispatcher.Invoke(() =>
                    {
                        TB_CallNumber.Text = CurCI.N;
                        SCS.DataContext = CurCI;
                        B_ButtonClick(new Button() { Content = "呼叫" }, null);
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }
            };
            // Keypad buttons in the status window run through the same handler as the main keypad.
            SCS.OnKeyClick += (s) =>
            {
                B_ButtonClick(s, null);
            };
            // Modal, so this method returns only when the status window closes.
            SCS.ShowDialog();
        }

        /// <summary>
        /// Builds the auto-call loop. It dials CurCI, then polls CurInvState about every 300 ms;
        /// when a call ends it moves to the next valid entry and dials again, and it stops at the
        /// end of the page or when aborted.
        /// </summary>
        private Thread GetNewThread(SetCallStatus SCS)
        {
            return new Thread(() =>
            {
                try
                {
                    DateTime Start = DateTime.Now;
                    Dispatcher.Invoke(() =>
                    {
                        TB_CallNumber.Text = CurCI.N;
                        SCS.DataContext = CurCI;
                        B_ButtonClick(new Button() { Content = "呼叫" }, null);
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                    bool GoOn = true;
                    while (GoOn)
                    {

                        // A call still ringing after 40 seconds is hung up when the window's
                        // no-answer option is on.
                        if (CurInvState == pjsip_inv_state.PJSIP_INV_STATE_CALLING || CurInvState == pjsip_inv_state.PJSIP_INV_STATE_EARLY)
                        {
                            if ((DateTime.Now - Start).TotalSeconds > 40 && SCS.AutoNext40SNoAns)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    B_ButtonClick(new Button() { Content = "挂断" }, null);

                                }, System.Windows.Threading.DispatcherPriority.Normal);
                                // The row becomes "无人接听" only if it was empty or just "已呼叫", so a
                                // status picked by the user is kept.
                                if (string.IsNullOrEmpty(CurCI.STA) || CurCI.STA == "已呼叫")
                                {
                                    CurCI.STA = "无人接听";
                                    Sheet.GetRow(CurCI.Row).CreateCell(STA_COL).SetCellValue(CurCI.STA);
                                }
                                Thread.Sleep(300);
                            }
                        }
                        // A NULL state triggers a hang-up before the check below treats the call
                        // as ended.
                        if (CurInvState == pjsip_inv_state.PJSIP_INV_STATE_NULL)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                B_ButtonClick(new Button() { Content = "挂断" }, null);

                            }, System.Windows.Threading.DispatcherPriority.Normal);
                        }
                        Thread.Sleep(300);

                        if (CurInvState == pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED
                            || CurInvState == pjsip_inv_state.PJSIP_INV_STATE_NULL)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                // MoveToNext runs on the UI thread because it changes the list;
                                // Invoke waits, so GoOn is already updated when it is read below.
                                if (!MoveToNext())
                                {
                                    GoOn = false;
                                    SCS.B_StopAutoCallClick(null, null);
                                }
                            }, System.Windows.Threading.DispatcherPriority.Normal);
                            if (GoOn)
                            {
                                // Waits one second before dialling the next entry.
                                Thread.Sleep(1000);
                                Dispatcher.Invoke(() =>
                                {
                                    TB_CallNumber.Text = CurCI.N;
                                    SCS.DataContext = CurCI;
                                    B_ButtonClick(new Button() { Content = "呼叫" }, null);
                                }, System.Windows.Threading.DispatcherPriority.Normal);
                            }
                            // Restarts the 40-second no-answer clock for the new call.
                            Start = DateTime.Now;
                        }
                    }
                }
                catch (ThreadAbortException ex)
                {
                    // Abort from the stop button lands here, shows that automatic calling stopped
                    // and logs it.
                    Dispatcher.Invoke(() =>
                    {
                        B_Status.Tag = "已停止自动呼叫";
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                    Global.WriteLog("GetNewThread", ex);
                }
                finally
                {
                    // However the loop ends, the workbook is saved through the same locked save as
                    // the button.
                    Dispatcher.Invoke(() =>
                    {
                        B_SaveToExcelClick(null, null);
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }

            });
        }
        /// <summary>
        /// Steps CurCI forward through the current page only, selecting and scrolling to each
        /// entry, until it finds a dialable number; returns false at the last row of the page.
        /// </summary>
        private bool MoveToNext()
        {
            while (true)
            {
                int Position = LV_SimpleCRM.Items.IndexOf(CurCI);

                // With 50 rows on the page, an entry at index 49 has nothing after it, so the loop
                // warns and returns false.
                if (Position + 1 >= LV_SimpleCRM.Items.Count)
                {
                    B_Status.Tag = "当前页已呼叫完毕！";
                    HandyControl.Controls.MessageBox.Warning("当前页已呼叫完毕！", "提示");
                    return false;
                }
                else
                {
                    CurCI = LV_SimpleCRM.Items[Position + 1] as CusInfo;
                    LV_SimpleCRM.SelectedItem = CurCI;
                    LV_SimpleCRM.ScrollIntoView(CurCI);
                    long _Phone;
                    // Entries are only accepted with 5 to 14 characters that parse as long; any
                    // other entry is passed over and the loop tries the next one.
                    if (CurCI.N.Length >= 5 && CurCI.N.Length < 15 && long.TryParse(CurCI.N, out _Phone))
                    {
                        break;
                    }
                }

            }
            return true;
        }

        //Excel end

        private void MI_PageSizeChangeClick(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag holds the new page size; the pager is rebuilt and the list goes
            // back to the first page, or is cleared if no file is loaded.
            MenuItem MI = sender as MenuItem;
            MaxPageRow = int.Parse(MI.Tag.ToString());
            PB_PageButtons.PageRowCount = MaxPageRow;
            PB_PageButtons.InitButtons();
            LV_SimpleCRM.DataContext = CIL?.Take(MaxPageRow);
        }

        /// <summary>
        /// Builds a text bar of Length circles followed by the percentage. CurPercent is a fraction
        /// from 0 to 1. For example, Length 64 and 0.5 give WhiteCircleCount 32, which fills 32
        /// circles and leaves 32 hollow, then appends " 50.0%".
        /// </summary>
        private string GetProcessString(int Length, double CurPercent)
        {
            double WhiteCircleCount = Length * CurPercent;
            StringBuilder SB = new StringBuilder();
            for (int i = 0; i < Length; i++)
            {
                // The comparison is against a fraction, so any partial circle counts as filled;
                // for example 64 × 0.01 = 0.64 fills the first circle.
                if (i < WhiteCircleCount)
                {
                    SB.Append('●');
                }
                else
                {
                    SB.Append('○');
                }
            }
            // The percentage uses the "P1" format of the current culture, so 0.5 becomes 50.0% in
            // cultures that place the sign after the number.
            return SB.Append(' ').ToString() + CurPercent.ToString("P1");
        }

        /// <summary>
        /// True only while the keypad tab is active; Window_KeyDown ignores keys otherwise.
        /// </summary>
        bool IsKeybordFace;
        /// <summary>
        /// The call-history control, replaced after every login by Register.
        /// </summary>
        CustomerCallHistoryInfo CCHI;
        private void TI_KeybordChecked(object sender, RoutedEventArgs e)
        {
            IsKeybordFace = true;
        }

        private void TI_FastCallClick(object sender, RoutedEventArgs e)
        {
            IsKeybordFace = false;
        }

        private void TI_CallHistoryClick(object sender, RoutedEventArgs e)
        {
            // Leaving the keypad turns shortcuts off, and the history tab reloads its data each
            // time it is clicked.
            IsKeybordFace = false;
            if (CCHI != null)
            {
                CCHI.LoadData();
            }
        }

        private void B_ChangeAccountClick(object sender, RoutedEventArgs e)
        {
            // Switching account goes through the same teardown and setup window as editing it.
            InitAccount();
        }
    }
}
