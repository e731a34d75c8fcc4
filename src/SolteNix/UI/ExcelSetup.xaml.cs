/*
 * Dialog that reads five 1-based position numbers from text boxes and marks each box red or gray
 * by whether it parses. It stores them 0-based in Position and, only when all five are positive,
 * sets IsStartRead and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SolteNix.UI
{
    /// <summary>
    /// ExcelSetup.xaml 的交互逻辑
    /// </summary>
    public partial class ExcelSetup : System.Windows.Window
    {
        /// <summary>
        /// Stays false unless the dialog closes through a valid start click, so closing any other
        /// way leaves it false.
        /// </summary>
        public bool IsStartRead = false;
        /// <summary>
        /// Holds the five inputs as 0-based indexes, in the order CN, C, N, STA, R.
        /// </summary>
        public int[] Position;
        public ExcelSetup()
        {
            InitializeComponent();
        }

        private void B_StartReadClick(object sender, RoutedEventArgs e)
        {
            int cn, c, n, sta, r;
            // A failed TryParse leaves the value at 0, which the positivity check below rejects.
            if (!int.TryParse(TB_CN.Text.Trim(), out cn))
            {
                TB_CN.BorderBrush = Brushes.Red;
            }
            else
            {
                TB_CN.BorderBrush = Brushes.Gray;
            }
            if (!int.TryParse(TB_C.Text.Trim(), out c))
            {
                TB_C.BorderBrush = Brushes.Red;
            }
            else
            {
                TB_C.BorderBrush = Brushes.Gray;

            }
            if (!int.TryParse(TB_N.Text.Trim(), out n))
            {
                TB_N.BorderBrush = Brushes.Red;
            }
            else
            {
                TB_N.BorderBrush = Brushes.Gray;
            }
            if (!int.TryParse(TB_STA.Text.Trim(), out sta))
            {
                TB_STA.BorderBrush = Brushes.Red;
            }
            else
            {
                TB_STA.BorderBrush = Brushes.Gray;
            }
            if (!int.TryParse(TB_R.Text.Trim(), out r))
            {
                TB_R.BorderBrush = Brushes.Red;
            }
            else
            {
                TB_R.BorderBrush = Brushes.Gray;
            }

            // Filled even when input is invalid, for example blank text gives 0 and so -1, so it
            // is meaningful only when IsStartRead is true.
            Position = new int[] { cn - 1, c - 1, n - 1, sta - 1, r - 1 };

            if (cn > 0 && c > 0 && n > 0 && sta > 0 && r > 0)
            {
                IsStartRead = true;
                Close();
            }
            else
            {
                // The window stays open so the user can correct the values and click again.
                HandyControl.Controls.MessageBox.Error("位置必须大于0", "错误");

            }
        }
    }
}
