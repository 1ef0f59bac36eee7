/*
 * Runs the settings window, which switches between a key page and a voice page through radio
 * buttons and can be dragged by pressing anywhere outside the centre grid. When App.engine is set,
 * it listens to SettingLoad's change events. On each change it registers the global hotkeys again
 * on the main window's handle and then saves the settings. The Closing handler cancels the close
 * and hides the window, and Escape and the close button hide it too, so the same instance is shown
 * again by the tray double-click or Normal_Click. Only CloseMenuItem_Click shuts the application
 * down.
 */
using HandyControl.Data;
using log4net.Appender;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace YiTranslate.Views
{
    /// <summary>
    /// SetView.xaml 的交互逻辑
    /// </summary>
    public partial class SetView : Window
    {
        MainWindow mainWindow;

        /// <summary>
        /// Set to 1 once a SetView has been constructed; being static, it is shared by every
        /// instance.
        /// </summary>
        public static int MainLoad;

        /// <summary>
        /// 0 allows dragging the window; 1, set by the centre grid, blocks DragMove in the preview
        /// mouse-move handler.
        /// </summary>
        int Move;
        /// <summary>
        /// Filled by SetViewLoadAsync from application resources; null when the key is missing or
        /// the resource is not a string.
        /// </summary>
        public static string exit_AI_mouse;
        public static string open_the_main_window;

        public NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem closeMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeMenuItem1;
        internal const int HotkeyId = 9000;

        /// <summary>
        /// The press position lets mouse-move tell a drag from a click, and _isDragMoved records
        /// that a drag happened so the next button-up can be swallowed.
        /// </summary>
        private Point _pressedPosition;
        private bool _isDragMoved;

        public SetView(MainWindow mainWindow)
        {
            InitializeComponent();
            // Checking KeyRadio here makes the key page the starting page.
            KeyRadio.IsChecked = true;
            SetViewLoadAsync();
            MainLoad = 1;
            this.mainWindow = mainWindow;
            // The settings events are wired, and KeyRadio shown, only when App.engine exists;
            // without it this window neither registers hotkeys again nor saves on changes.
            if (App.engine != null)
            {
                // 监听静态数据变化事件
                SettingLoad.OnStaticDataChanged += StaticData_OnStaticDataChanged;
                // 可选：监听键值变化事件并实时保存
                SettingLoad.OnStaticDataChangedKey += StaticData_OnStaticDataChangedKey;
                KeyRadio.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 切换页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="selectedOption"></param>
        private void UserControl_OnSelectedOptionChanged(object sender, string selectedOption)
        {
            // Each option change reads the tray strings and the title from the current resources
            // again.
            SetViewLoadAsync();
        }

        /// <summary>
        /// 安全设置页面控件文本
        /// </summary>
        private async void SetViewLoadAsync()
        {
            // TryFindResource returns null for a missing key, and 'as string' gives null for a
            // non-string resource, so these values and the title can become null rather than
            // throwing.
            exit_AI_mouse = Application.Current.TryFindResource("exit_AI_mouse") as string;
            open_the_main_window = Application.Current.TryFindResource("open_the_main_window") as string;
            this.Title = Application.Current.TryFindResource("setting") as string;
        }

        public void SetcontextMenuStrip()
        {
        }

        private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // 处理左键双击事件
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A left double-click toggles between hidden and shown, and other buttons do
                // nothing; Activate brings the window to the front when it is shown.
                if (this.Visibility == Visibility.Visible)
                {
                    this.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                    this.Activate();
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The logo is set once the window handle exists; the pack URI refers to a resource
            // built into the application.
            base.OnSourceInitialized(e);
            // 使用 Pack URI 方案
            YiTransLogoImg.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/YiTranslate.png"));
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
        }

        // 当一个Key值被修改时的事件处理（如果需要单独响应每个Key变化）
        private void StaticData_OnStaticDataChanged(object sender, EventArgs e)
        {
            //注册快捷键
            HotKeyHelper.MainRegisterHotKey(MainWindow.helper.Handle);
            // Hotkeys are registered again on the main window's handle, not this window's, and the
            // settings are then saved.
            SettingLoad.SettingSave();
        }
        /// <summary>
        /// Key changes get the same treatment as other data changes: register the hotkeys again,
        /// then save.
        /// </summary>
        private void StaticData_OnStaticDataChangedKey(object sender, EventArgs e)
        {
            //注册快捷键
            HotKeyHelper.MainRegisterHotKey(MainWindow.helper.Handle);
            SettingLoad.SettingSave();
        }

        /// <summary>
        /// Releases the hook for this window's own handle, read through WindowInteropHelper before
        /// base cleanup runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // 清理钩子
            HotKeyHelper.LogoutHook(new WindowInteropHelper(this).Handle);

            // 这是关闭时会自动调用的，可以释放全局热键
            base.OnClosed(e);
        }

        #region ===== 按钮事件 =====
        // 最小化到托盘
        private void MinimizeToTray()
        {
            // 隐藏窗口
            this.Hide();
        }
        // 处理窗口关闭事件
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 取消关闭，改为最小化到托盘
            e.Cancel = true;
            // The close is cancelled and the window only hidden, so the instance and its event
            // subscriptions stay alive for the next show.
            MinimizeToTray();
        }
        // 托盘菜单项点击事件 - 关闭应用程序
        private void CloseMenuItem_Click(object sender, EventArgs e)
        {
            // 彻底关闭应用程序
            System.Windows.Application.Current.Shutdown();
        }
        // 托盘菜单项点击事件 - 窗口正常显示
        private void Normal_Click(object sender, EventArgs e)
        {
            // 窗口正常显示
            this.Visibility = Visibility.Visible;
            // Activate after making the window visible gives it focus and brings it to the front.
            this.Activate();
        }
        #endregion

        #region 窗体移动事件
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recorded on every left press, including presses on child controls, because the
            // preview event reaches the window first.
            _pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Dragging starts only while the button is down, the pointer has moved since the press
            // and Move is 0; DragMove returns only when the button is released.
            if (e.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this) && Move == 0)
            {
                _isDragMoved = true;
                DragMove();
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a drag, the release is marked handled so child controls do not treat it as a
            // click.
            if (_isDragMoved)
            {
                _isDragMoved = false;
                e.Handled = true;
            }
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region 设置和语言界面切换
        /// <summary>
        /// All three Checked handlers forward to RadioButtonChecked; a sender other than KeyRadio
        /// or VoiceRadio changes nothing there.
        /// </summary>
        private void MouseButton_Checked(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
        }

        private void KeyButton_Checked(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
        }

        private void VoiceButton_Checked(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
        }

        private void RadioButtonChecked(object sender)
        {
            // The inactive page is Hidden, which keeps its layout space, while the unused icon
            // variant is Collapsed; each branch shows the blue icon for the chosen page and the
            // white icon for the other.
            if (sender == KeyRadio)
            {
                KeyView.Visibility = Visibility.Visible;
                keyBlue.Visibility = Visibility.Visible;
                keyWhite.Visibility = Visibility.Collapsed;

                VoiceView.Visibility = Visibility.Hidden;
                chatBlue.Visibility = Visibility.Collapsed;
                chatWhite.Visibility = Visibility.Visible;
            }
            if (sender == VoiceRadio)
            {
                KeyView.Visibility = Visibility.Hidden;
                keyBlue.Visibility = Visibility.Collapsed;
                keyWhite.Visibility = Visibility.Visible;

                VoiceView.Visibility = Visibility.Visible;
                chatBlue.Visibility = Visibility.Visible;
                chatWhite.Visibility = Visibility.Collapsed;
            }

        }
        #endregion

        #region 人工智能鼠标功能窗口相关
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Hides instead of closing so the same window can be shown again.
            this.Hide();
        }

        private void Min_Click(object sender, RoutedEventArgs e)
        {
            // 窗口最小化
            this.WindowState = WindowState.Minimized;
        }

        private void AI_Click(object sender, RoutedEventArgs e)
        {
        }



        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The outer border resets Move on each press outside the centre grid; a press in the
            // grid sets it to 1 and is handled there, so it does not bubble up to this handler.
            Move = 0;
        }

        private void CenterGird_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Move = 1;
            e.Handled = true;
        }

        /// <summary>
        /// Moving over the grid also sets Move to 1, so a drag cannot start there even without a
        /// press there first; only a press on the outer border sets it back to 0.
        /// </summary>
        private void CenterGird_MouseMove(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void AIClick_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void AIClick_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// 按退出键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape hides the window rather than closing it, the same as the close button.
            if (e.Key == Key.Escape)
            {
                this.Hide();
            }
        }
    }
}
