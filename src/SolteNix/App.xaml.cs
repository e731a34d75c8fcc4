/*
 * Enforces a single running copy of the program and, on startup, checks a server for a newer
 * version without blocking the window. OnStartup kills any other process with the same name before
 * the base startup runs. Application_Startup then checks for a newer version on a background
 * thread and goes back to the UI thread only to ask the user. Exceptions from the UI thread are
 * logged and swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using HandyControl.Controls;
using Newtonsoft.Json;
using SystemHelper.Function;

namespace SolteNix
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 异常拦截处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;//把 Handled 属性设为true，表示此异常已处理，程序可以继续运行，不会强制退出      
            // The label identifies the source in the log, and the dispatcher carries on with its
            // next message.
            Global.WriteLog("全局异常拦截器", e.Exception);
        }
        /// <summary>
        /// 轻听客户端
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The name comes from the main module's file name without its extension, so any copy
            // of the same executable matches.
            foreach (var item in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.ModuleName)))
            {
                // The Id check keeps the current process alive, so a new launch replaces whatever
                // copy was already running.
                if (item.Id != Process.GetCurrentProcess().Id)
                {
                    item.Kill();
                }
            }
            //在此执行父类方法，不然加载启动画面时会直接关闭窗体
            base.OnStartup(e);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The download runs on its own thread, so a slow or unreachable server does not delay
            // the first window.
            new Thread(() =>
            {
                try
                {
                    string JSON = (new WebClient() { Encoding=System.Text.Encoding.UTF8 }).DownloadString(SolteNix.Properties.Settings.Default.ApiUrl + "downloadfile/CheckRenraFenVersion");
                    AppUpgradeInfo AUI = JsonConvert.DeserializeObject<AppUpgradeInfo>(JSON);
                    if (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version < AUI.NewVersion)
                    {
                        // The message box must be shown on the UI thread, and Invoke holds this
                        // worker until the user answers.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (HandyControl.Controls.MessageBox.Show("有新的版本 " + AUI.NewVersionStr + " 可用，点击是将前往官网下载？", "新版本", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                Process.Start(SolteNix.Properties.Settings.Default.SiteUrl);
                                // Shutdown only follows a Yes answer; No leaves the running
                                // program untouched.
                                this.Shutdown();
                            }
                        }), DispatcherPriority.Normal);
                    
                    }
                }
                catch (Exception ex)
                {
                    // An unreachable update server must not end the program from this thread.
                    Global.WriteLog("Application_Startup", ex);
                }
            }).Start();
        }
    }
}
