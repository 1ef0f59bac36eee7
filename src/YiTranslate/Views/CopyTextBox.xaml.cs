/*
 * Wraps an inner MainTextBox with a copy button. The Text and TextWrapping dependency properties
 * make both bindable and push each change into the inner box. AppendText, Select and ScrollToEnd
 * pass straight through to that box. The button puts the box's text on the clipboard and shows a
 * temporary tooltip as feedback. The callbacks only flow from property to box, so AppendText
 * changes MainTextBox without changing Text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace YiTranslate.Views
{
    /// <summary>
    /// CopyTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class CopyTextBox : UserControl
    {
        // 使用依赖属性，使 Text 支持数据绑定
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CopyTextBox),
            new PropertyMetadata("", OnTextPropertyChanged));

        /// <summary>
        /// Defaults to NoWrap; each change is copied onto MainTextBox.TextWrapping.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
        DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(CopyTextBox),
        new PropertyMetadata(TextWrapping.NoWrap, OnTextWrappingPropertyChanged));
        /// <summary>
        /// The displayed MainTextBox, which AppendText, Select and ScrollToEnd act on.
        /// </summary>
        private TextBox textBox => MainTextBox;
        public CopyTextBox()
        {
            InitializeComponent();
        }
        public void AppendText(string textData)
        {
            textBox.AppendText(textData);
            
        }
        public void Select(int start, int length)
        {
            textBox.Select(start, length);
        }
        public void ScrollToEnd()
        {
            textBox.ScrollToEnd();
        }


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CopyTextBox control = (CopyTextBox)d;
            // A null value becomes an empty box rather than an error.
            control.MainTextBox.Text = e.NewValue?.ToString() ?? "";
        }


        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        private static void OnTextWrappingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CopyTextBox control = (CopyTextBox)d;
            control.MainTextBox.TextWrapping = (TextWrapping)e.NewValue;
        }






        // 复制按钮点击事件
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty box copies nothing and gives no feedback.
            if (!string.IsNullOrEmpty(MainTextBox.Text))
            {
                try
                {
                    // Clipboard.SetText can throw, for example when another process holds the
                    // clipboard open. The catch reports that in a message box instead of letting
                    // it escape.
                    System.Windows.Clipboard.SetText(MainTextBox.Text);

                    // 给用户视觉反馈
                    ShowCopySuccessFeedback();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"复制失败: {ex.Message}", "错误",
                                   MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        // 复制成功反馈
        private void ShowCopySuccessFeedback()
        {
            // 改变按钮提示
            var originalTooltip = CopyButton.ToolTip;
            CopyButton.ToolTip = "已复制到剪贴板！";

            // 2秒后恢复原始提示
            var timer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            timer.Tick += (s, e) =>
            {
                CopyButton.ToolTip = originalTooltip;
                // Stopping inside the first tick makes the timer fire once, restoring the tooltip
                // after two seconds.
                timer.Stop();
            };
            timer.Start();
        }
    }
}
