/*
 * Shows the update prompt bound to a new UpdateViewModel; the window can be dragged from any point
 * and closed with its close button or Esc.
 */
using System.Windows;
using System.Windows.Input;

namespace YiTranslate.Views
{
    /// <summary>
    /// UpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateView : Window
    {
        public UpdateView()
        {
            InitializeComponent();
            DataContext = new UpdateViewModel();
        }

        /// <summary>
        /// Swaps the button for the progress bar, which the download command fills.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing the button means it cannot be clicked again while the progress bar is
            // shown.
            downloadBtn.Visibility = Visibility.Collapsed;
            progressBar.Visibility = Visibility.Visible;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        #region 拖动窗体事件

        // 当鼠标按下时，记录下当前的鼠标位置
        private Point _pressedPosition;
        // 是否拖动事件
        private bool _isDragMoved = false;

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Any move away from the press point with the left button held starts DragMove; no
            // control is excluded, so pressing a button and moving drags the window.
            if (e.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this))
            {
                _isDragMoved = true;
                DragMove();
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a drag the release is marked handled so it does not count as a click on the
            // control beneath.
            if (_isDragMoved)
            {
                _isDragMoved = false;
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // 按ESC关闭窗口
            if (e.Key == Key.Escape)
            {
                base.Close();
            }
        }
    }

}
