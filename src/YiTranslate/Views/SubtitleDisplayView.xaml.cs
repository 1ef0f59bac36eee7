/*
 * Runs a floating subtitle window that can be dragged and that sizes its text boxes to fit the
 * window. Its close button either restores it from maximised to a band near the bottom of the
 * screen or shrinks it to zero size. It holds a SubtitleView, passed in or taken from
 * MainWindow.subtitleView, and checks that view's floatRtn or noneScrRtn radio to keep it in step
 * with the mode chosen here. Setting SuttitleState invokes subtitleStateEvent so another object
 * can react.
 */
using ViewModel.Base;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace YiTranslate.Views
{
    /// <summary>
    /// SubtitleDisplayView.xaml 的交互逻辑
    /// </summary>
    public partial class SubtitleDisplayView : Window
    {
        int subtitleState;
        // 语音字幕状态
        public int SuttitleState
        {
            set
            {
                subtitleState = value;
                // The event fires on every assignment, even when the value is unchanged; with no
                // subscriber nothing is called.
                subtitleStateEvent?.Invoke();
            }
            get
            {
                return subtitleState;
            }
        }

        SubtitleView subtitleView;
        public Action subtitleStateEvent;

        public SubtitleDisplayView(SubtitleView subtitleView)
        {
            InitializeComponent();
            this.subtitleView = subtitleView;
        }

        public SubtitleDisplayView(MainWindow mainWindow)
        {
            InitializeComponent();
            this.subtitleView = mainWindow.subtitleView;
        }

        /// <summary>
        /// Drag gate: 1 while the pointer is over the close button, so pressing it does not start
        /// DragMove; 0 after the pointer leaves it.
        /// </summary>
        int Move = 0;

        #region 窗口移动事件
        private Point _pressedPosition;
        private bool _isDragMoved;
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this) && Move == 0)
            {
                _isDragMoved = true;
                DragMove();
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragMoved)
            {
                _isDragMoved = false;
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// 字幕展示关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // From maximised, the window goes back to normal at 10% from the left and 75% down the
            // virtual screen, 80% wide and 24% high, each divided by TouchSocket.Dpi; a 1920×1080
            // virtual screen with Dpi 1 gives Left 192, Top 810, Width 1536, Height 259.2.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                this.Left = System.Windows.Forms.SystemInformation.VirtualScreen.Width * 0.1 / TouchSocket.Dpi;
                this.Top = System.Windows.Forms.SystemInformation.VirtualScreen.Height * 0.75 / TouchSocket.Dpi;
                this.Width = System.Windows.Forms.SystemInformation.VirtualScreen.Width * 0.8 / TouchSocket.Dpi;
                this.Height = System.Windows.Forms.SystemInformation.VirtualScreen.Height * 0.24 / TouchSocket.Dpi;
                // Setting the state to 1 notifies subtitleStateEvent before the text is scrolled.
                this.SuttitleState = 1;
                // The caret goes to the end of the text so ScrollToEnd shows the latest subtitle
                // text.
                this.originalText.Select(this.originalText.Text.Length, 0);
                this.originalText.ScrollToEnd();
                subtitleView.floatRtn.IsChecked = true;
            }
            else
            {
                // Otherwise the window is shrunk to zero size instead of closed, and the view's
                // no-display option is checked.
                this.Width = 0;
                this.Height = 0;
                subtitleView.noneScrRtn.IsChecked = true;
            }

        }


        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.CloseBtn.Visibility = Visibility.Visible;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.CloseBtn.Visibility = Visibility.Collapsed;
        }

        private void CloseBtn_MouseMove(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void CloseBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        public void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A height below 58 is raised to 158 before the boxes are sized.
            if (Height < 58)
            {
                Height = 158;
            }
            // The boxes use 95% of the window: with translationText1 visible, three boxes share
            // the height, otherwise two. Width 1000 and Height 200 give width 950 and heights of
            // 190/3−17 ≈ 46.3 each, or 190/2−15 = 80 each.
            double width = Width * 0.95;
            double height = Height * 0.95;
            if (translationText1.Visibility == Visibility.Visible)
            {
                originalText.Width = width;
                originalText.Height = height / 3 - 17;
                translationText.Width = width;
                translationText.Height = height / 3 - 17;

                translationText1.Width = width;
                translationText1.Height = height / 3 - 17;
            }
            else
            {
                originalText.Width = width;
                originalText.Height = height / 2 - 15;
                translationText.Width = width;
                translationText.Height = height / 2 - 15;
            }
            // The labels take the full window width, not the 95% used for the boxes.
            tranLab.Width = Width;
            tranLab1.Width = Width;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
