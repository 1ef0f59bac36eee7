/*
 * Shows a modal error window. The message constructor fills in the error text, the localized
 * headings and the button label, and the confirm and close buttons both just close it. Dragging
 * works as in DialogView, but nothing in this class sets Move, so any press-and-move starts a
 * drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace YiTranslate.Views
{
    /// <summary>
    /// ErrorView.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorView : Window
    {

        int Move = 0;
        Point _pressedPosition;
        bool _isDragMoved = false;
        /// <summary>
        /// Leaves the texts as the XAML defines them.
        /// </summary>
        public ErrorView()
        {
            InitializeComponent();
            
        }
        public ErrorView(string message)
        {
            InitializeComponent();
            this.errorText.Text = message;
            this.errReportText.Text = System.Windows.Application.Current.TryFindResource("error_report") as string;//"程序出现异常：
            this.errContentText.Text = System.Windows.Application.Current.TryFindResource("error_content") as string;//"程序异常：
            this.confirmBtn.Content = Application.Current.TryFindResource("SURE") as string;//"确定
        }
     


        //关闭窗体
        private void confirmBtn_Click(object sender, RoutedEventArgs e)
        {
            base.Close();

        }

        //关闭窗体
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        //窗体拖拽
        private void Window_PreviewMouseLeftBucttonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove returns only when the button is released, so the flag is still set when the
            // up handler runs. That handler then marks the release handled.
            if (Mouse.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this) && Move == 0)
            {
                _isDragMoved = true;
                this.DragMove();
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragMoved)
            {
                _isDragMoved = false;
                // Prevent further handling of the MouseLeftButtonUp event
                e.Handled = true;
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Uses the image held in MainWindow's static bitmap. It is read when the native window
            // is created, before the window is shown.
            YiTransLogoImg.Source = MainWindow.bitmap;
        }
    }
}
