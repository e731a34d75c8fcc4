using System;
using System.Windows;
using System.Windows.Controls;

namespace EQ.UI.Controls
{
    /// <summary>
    /// One button a page of RowCount rows, PageRowCount rows a page.
    /// </summary>
    public partial class PageButtons : UserControl
    {
        public int RowCount;
        public int PageRowCount = 50;

        /// <summary>
        /// Raised with the zero-based first row of the page clicked: (page - 1) * PageRowCount.
        /// </summary>
        public event Action<int> OnClickPageButton;

        public PageButtons()
        {
            InitializeComponent();
        }

        public void InitButtons()
        {
            SP_Buttons.Children.Clear();
            for (int Page = 1; (Page - 1) * PageRowCount < RowCount; Page++)
            {
                Button B = new Button() { Content = Page.ToString(), Tag = (Page - 1) * PageRowCount, Margin = new Thickness(2), Padding = new Thickness(6, 0, 6, 0) };
                B.Click += B_PageClick;
                SP_Buttons.Children.Add(B);
            }
        }

        private void B_PageClick(object sender, RoutedEventArgs e)
        {
            OnClickPageButton?.Invoke((int)(sender as Button).Tag);
        }
    }
}
