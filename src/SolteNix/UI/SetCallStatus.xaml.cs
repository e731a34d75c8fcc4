/*
 * Call-control window whose six radio buttons mirror the STA status of its CusInfo DataContext and
 * whose buttons raise events for the owner to act on. With a SIP account, the start button begins
 * an auto task that blocks closing until it is stopped. Otherwise the layout is reshaped for
 * manual calling, and the start button calls the current number and then locks for one second.
 * AutoNext40SNoAns follows the checkbox for the owner to read.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SolteNix.UI
{
    /// <summary>
    /// SetCallStatus.xaml 的交互逻辑
    /// </summary>
    public partial class SetCallStatus : Window
    {
        /// <summary>
        /// 是否已经启动了自动任务
        /// </summary>
        bool IsStartedAutoCall = false;

        /// <summary>
        /// 40s自动下一个
        /// </summary>
        public bool AutoNext40SNoAns = true;

        public SetCallStatus()
        {
            InitializeComponent();

            DataContextChanged += (object s, DependencyPropertyChangedEventArgs e) =>
            {
                // The DataContext is expected to be a CusInfo. Known status strings check their
                // matching button, and any other value unchecks all six so no stale status stays
                // selected. Checking a button this way raises its Checked event just as a user
                // click would.
                if (e.NewValue != null)
                {
                    switch ((e.NewValue as CusInfo).STA)
                    {
                        case "已接听":
                            RB_State1.IsChecked = true;
                            break;
                        case "通话中":
                            RB_State2.IsChecked = true;
                            break;
                        case "无人接听":
                            RB_State3.IsChecked = true;
                            break;
                        case "挂断":
                            RB_State4.IsChecked = true;
                            break;
                        case "空号":
                            RB_State5.IsChecked = true;
                            break;
                        case "错号":
                            RB_State6.IsChecked = true;
                            break;
                        default:
                            RB_State1.IsChecked = false;
                            RB_State2.IsChecked = false;
                            RB_State3.IsChecked = false;
                            RB_State4.IsChecked = false;
                            RB_State5.IsChecked = false;
                            RB_State6.IsChecked = false;
                            break;
                    }
                }
            };

            // Without a SIP account, the auto-task controls and keypad are hidden, and the
            // next-call button is resized, shifted and relabelled as 'call next'.
            if (!Global.IsSipAccount)
            {
                B_StopAutoCall.Visibility = Visibility.Hidden;
                CB_40SAutoNext.Visibility = Visibility.Hidden;
                B_Keybord.Visibility = Visibility.Hidden;
                B_StartAutoCall.Content = "呼叫当前号码";
                B_NextCall.Height = 85;
                B_NextCall.Margin = new Thickness(10, 0, 0, 0);
                B_NextCall.Content = "呼叫下一个";
            }
        }

        /// <summary>
        /// 状态更改事件
        /// </summary>
        public event Action<object, object> OnStatusChanged;

        /// <summary>
        /// 开始自动任务事件
        /// </summary>
        public event Action<object> OnStartAutoCallClick;

        /// <summary>
        /// 停止自动任务事件
        /// </summary>
        public event Action<object> OnStopAutoCallClick;

        /// <summary>
        /// 手动呼叫
        /// </summary>
        public event Action OnCallClick;

        /// <summary>
        /// 下一个呼叫事件
        /// </summary>
        public event Action<object> OnNextCallClick;

        /// <summary>
        /// 按键发送
        /// </summary>
        public event Action<object> OnKeyClick;

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton Rb = sender as RadioButton;
            // Passes the button's Content as the new status rather than an index.
            OnStatusChanged?.Invoke(this, Rb.Content);
        }

        private void B_StartAutoCallClick(object sender, RoutedEventArgs e)
        {
            //启用SIP账号才能自动任务
            if (Global.IsSipAccount)
            {
                // Marks the task as running before raising the event, so Window_Closing refuses to
                // close from then on; the stop button is enabled only after subscribers have run.
                IsStartedAutoCall = true;
                B_StartAutoCall.IsEnabled = false;
                OnStartAutoCallClick?.Invoke(this);
                B_StopAutoCall.IsEnabled = true;
                B_NextCall.Content = "挂断/下一个";
            }
            else
            {
                B_StartAutoCall.IsEnabled = false;
                OnCallClick?.Invoke();

                // The one-second delay blocks repeat clicks. The continuation runs off the UI
                // thread, so re-enabling goes through the dispatcher.
                Task.Delay(1000).ContinueWith(T =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        return B_StartAutoCall.IsEnabled = true;
                    });
                });
            }
        }

        /// <summary>
        /// Public, so the owner can stop the task from code as well as from the button. It reverses
        /// the start handler's flag and button states and sets the next button back to hang up.
        /// </summary>
        public void B_StopAutoCallClick(object sender, RoutedEventArgs e)
        {
            IsStartedAutoCall = false;
            B_StopAutoCall.IsEnabled = false;
            OnStopAutoCallClick?.Invoke(this);
            B_StartAutoCall.IsEnabled = true;
            B_NextCall.Content = "挂断";
        }

        private void B_NextCallClick(object sender, RoutedEventArgs e)
        {
            OnNextCallClick?.Invoke(this);
        }

        private void B_40SAutoNextChecked(object sender, RoutedEventArgs e)
        {
            AutoNext40SNoAns = true;
        }

        private void B_40SAutoNextUnchecked(object sender, RoutedEventArgs e)
        {
            AutoNext40SNoAns = false;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsStartedAutoCall)
            {
                HandyControl.Controls.MessageBox.Warning("请先停止自动任务！", "提示");
                // Cancelling keeps the window open while an auto task runs; stopping first clears
                // IsStartedAutoCall.
                e.Cancel = true;
            }
        }

        private void B_ButtonClick(object sender, RoutedEventArgs e)
        {
            // Passes the clicked key button itself, so the listener reads which key was pressed
            // from it.
            OnKeyClick?.Invoke(sender);
        }
    }
}
