/*
 * Hosts the main window of a WPF app that talks to a device over a TouchSocket WebSocket and
 * switches between input, OCR, subtitle, record and meeting views. Window_Loaded does the start-up
 * work in order: it hooks the text event, loads the icon, connects with a ten-second cap, starts
 * the update check, shows the tray icon, registers hotkeys and loads the language and ONNX lists
 * from files. The static Binput flag is shared by view switching, the five-second keep-alive timer
 * and BreakConnAsync. Closing the window only parks it off screen, the tray handlers bring it
 * back, and CloseMenuItem_Click is the path that ends the app.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using YiTranslate.Views;

namespace YiTranslate;

public partial class MainWindow : Window
{
    /// <summary>
    /// Static flag read by Window_Loaded, RadioButtonChecked and ReConnectAsync; BreakConnAsync
    /// clears it. While true, the input and subtitle tabs show their working views instead of
    /// connView, and each timer tick sends a keep-alive.
    /// </summary>
    public static bool Binput = false;

    /// <summary>
    /// Set to 0 by the input tab and to 1 by the subtitle, record and meeting tabs; the OCR tab
    /// leaves the previous value in place.
    /// </summary>
    public static int Mode;
    public static SetView setView = null;
    public static System.Windows.Interop.WindowInteropHelper helper;
    public static int ModeType;
    public DialogView dialogView;
    internal NotifyIcon notifyIcon;
    public bool ConnIngBool = false;
    public bool breakConnIngBool = false;
    /// <summary>
    /// Built once in Window_Loaded, and App.AppNameType decides which of two packed images it
    /// loads.
    /// </summary>
    public static BitmapImage bitmap;
    /// <summary>
    /// Raised synchronously by the TextBoxConcent setter; Window_Loaded attaches
    /// TextBoxConcentInput to it.
    /// </summary>
    public static event Action TextBoxInputEvent;
    /// <summary>
    /// Static System.Timers.Timer whose interval is set to 5000 ms in the constructor. Its Elapsed
    /// handler runs off the UI thread, which is why ReConnectAsync marshals UI work through the
    /// Dispatcher.
    /// </summary>
    public static Timer reConnTimer = new Timer();
    public static String exit_AI_mouse;
    public static String open_the_main_window;
    public static String setting;
    private static String textBoxConcent;
    /// <summary>
    /// 1 while the pointer is over a Border wired to Border_MouseEnter, 0 otherwise; a nonzero
    /// value stops window dragging in Window_PreviewMouseMove.
    /// </summary>
    private int Move = 0;
    /// <summary>
    /// Pointer position at the last left press; comparing against it keeps a plain click from
    /// starting a drag.
    /// </summary>
    private Point _pressedPosition;
    /// <summary>
    /// Set when DragMove starts, so the matching mouse-up can be swallowed.
    /// </summary>
    private bool _isDragMoved = false;

    /// <summary>
    /// Checks ModeRtn by default, replaces real closing with the Window_Closing park handler, and
    /// attaches the keep-alive handler to the shared timer.
    /// </summary>
    public MainWindow()
    {
        TouchSocket.WriteLangDebug("MainWindow 构造函数开始");
        InitializeComponent();
        TouchSocket.WriteLangDebug("MainWindow 构造函数结束");
        officeView.ModeRtn.IsChecked = true;
        this.Closing += Window_Closing;
        reConnTimer.Elapsed += ReConnectAsync;
        reConnTimer.Interval = 5000;
    }

    /// <summary>
    /// Static text channel into the voice-input box. Every assignment stores the value and then
    /// raises TextBoxInputEvent at once, so each value is appended rather than replacing the box:
    /// setting "ab" and then "c" leaves "abc" at the end of the text.
    /// </summary>
    public static string TextBoxConcent
    {
        get => textBoxConcent;
        set
        {
            textBoxConcent = value;
            TextBoxInputEvent.Invoke();
        }
    }

    /// <summary>
    /// Appends the latest TextBoxConcent through the text box's Dispatcher, since the setter may
    /// run on a non-UI thread. Invoke blocks the caller until the append is done, and the caret is
    /// then moved past the last character and scrolled into view.
    /// </summary>
    private void TextBoxConcentInput()
    {
        officeView.voiceInput.Dispatcher.Invoke(() =>
        {
            officeView.voiceInput.MainTextBox.AppendText(TextBoxConcent);
            officeView.voiceInput.MainTextBox.Select(officeView.voiceInput.MainTextBox.Text.Length, 0);
            officeView.voiceInput.MainTextBox.ScrollToEnd();
        });
    }

    /// <summary>
    /// Start-up sequence for the window. Because the method is async void, the catch block handles
    /// every failure: it writes the message to the console, and any steps after the failing one are
    /// skipped.
    /// </summary>
    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            TouchSocket.WriteLangDebug("MainWindow Window_Loaded 开始");
            InputRadBtn.IsChecked = true;
            officeView.originalChenk.IsChecked = true;
            TouchSocket.AutoInput = true;
            // Attached before the socket exists, so text sent by the socket during or after
            // connecting already has a handler.
            TextBoxInputEvent += TextBoxConcentInput;
            ShortcutsMgt shortcutsMgt = new ShortcutsMgt();
            bitmap = new BitmapImage();
            bitmap.BeginInit();
            if (App.AppNameType == 0)
            {
                bitmap.UriSource = new System.Uri("pack://application:,,,/Assets/YiTranslate.png");
            }
            else
            {
                bitmap.UriSource = new System.Uri("pack://application:,,,/Assets/WorldFreeTalk.png");
            }

            bitmap.EndInit();
            // The socket receives this window so that it can call back into it.
            App.touchSocket = new TouchSocket(this);
            TouchSocket.WriteLangDebug("MainWindow 开始 WebSocket 连接");
            Task<bool> wsTask = App.touchSocket.ConnWebScoketAsync();
            // Races the connection against a 10000 ms delay. If the delay wins, the status is
            // recorded as false and load goes on, and the result of the still-running connection
            // task is ignored.
            if (await Task.WhenAny(wsTask, Task.Delay(10000)) == wsTask)
            {
                App.touchSocketConnStatus = await wsTask;
            }
            else
            {
                App.touchSocketConnStatus = false;
            }

            AppUpdate appUpdate = new AppUpdate();
            appUpdate.Update();
            notifyIcon = new NotifyIcon();
            notifyIcon.Show();
            versionText.Text = SettingLoadModel.version;
            // Pre-fills the connection view with the device code that was saved last.
            connView.devCodeCbItem.Content = SettingLoadModel.lastDevCode;
            // Hotkeys are registered only when App.engine exists. By the Loaded event the window
            // has an HWND, so helper.Handle is valid.
            if (App.engine != null)
            {
                helper = new System.Windows.Interop.WindowInteropHelper(this);
                HotKeyHelper.MainRegisterHotKey(helper.Handle);
            }
            AddLanguage();
            AddOnnxConfig();
            officeView.SetDictationSpeech(); // 模式二设置听写语言
            screenshotView.SetDictationSpeech(SettingLoadModel.LangParams); // 模式三设置听写语言
            // The device-code text is shown only if a connection had already set Binput to true by
            // this point.
            if (Binput)
            {
                eqCodeTextBlk.Visibility = Visibility.Visible;
            }
            else
            {
                eqCodeTextBlk.Visibility = Visibility.Collapsed;
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception.Message.ToString());
        }
    }

    /// <summary>
    /// Fills SettingLoadModel.langRecoJson from lang.txt, which TouchSocket.FindLangTxtPath
    /// locates. Property names match without regard to case. A missing file, a JSON null or any
    /// exception each leaves an empty array, so after this method the field is never null.
    /// </summary>
    private void AddLanguage()
    {
        try
        {
            String langPath = TouchSocket.FindLangTxtPath();
            TouchSocket.WriteLangDebug(
                $"AddLanguage BaseDirectory={AppDomain.CurrentDomain.BaseDirectory} 候选路径命中={(string.IsNullOrEmpty(langPath) ? "未找到" : langPath)}");
            if (!string.IsNullOrEmpty(langPath))
            {
                String langInfo = System.IO.File.ReadAllText(langPath);
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                };
                // The null-coalescing fallback covers a file whose whole content is the JSON
                // literal null.
                SettingLoadModel.langRecoJson =
                    JsonSerializer.Deserialize<LanguageRecoModel[]>(langInfo, options) ?? Array.Empty<LanguageRecoModel>();
                TouchSocket.WriteLangDebug($"AddLanguage 成功，加载语言条数={SettingLoadModel.langRecoJson.Length}");
            }
            else
            {
                SettingLoadModel.langRecoJson = Array.Empty<LanguageRecoModel>();
                TouchSocket.WriteLangDebug("AddLanguage 未找到 lang.txt");
            }
        }
        catch (Exception exception)
        {
            SettingLoadModel.langRecoJson = Array.Empty<LanguageRecoModel>();
            Console.WriteLine(exception.Message.ToString());
            TouchSocket.WriteLangDebug("AddLanguage 异常=" + exception.Message);
        }
    }

    /// <summary>
    /// Reads Asset/onnxUrl.txt under the base directory into SettingLoadModel.OnnxConfigJson, using
    /// default, case-sensitive name matching. On a missing file or bad JSON the exception is only
    /// written to the console, and the field keeps whatever value it had before.
    /// </summary>
    private void AddOnnxConfig()
    {
        try
        {
            String onnxPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Asset", "onnxUrl.txt");
            String onnxUrlInfo = System.IO.File.ReadAllText(onnxPath);
            SettingLoadModel.OnnxConfigJson =
                JsonSerializer.Deserialize<OnnxUrlModel[]>(onnxUrlInfo);
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception.Message.ToString());
        }
    }

    /// <summary>
    /// Tears down the device session. If the subtitle view holds text, a modal dialog first offers
    /// to save it, and a true result calls the subtitle save handler. Next it clears Binput, waits
    /// 500 ms, returns every view to the disconnected layout, clears the subtitle state, saves
    /// settings and sends "quit" with the device code. The finally block resets the TouchSocket
    /// flags and the retry counter even when a step throws.
    /// </summary>
    public async void BreakConnAsync()
    {
        try
        {
            if (subtitleView.OttOriginalTextBox.Text.Length > 0)
            {
                DialogView? dialogview = new DialogView(Application.Current.TryFindResource("is_save") as string)
                {
                    Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner,
                };
                if (dialogview.ShowDialog() == true)
                {
                    subtitleView.SaveBtn_Click(null, null);
                }
            }

            // Cleared before the delay, so timer ticks that land during the wait stop sending
            // keep-alives.
            Binput = false;
            await Task.Delay(500);
            connView.devCodeCbItem.Content = SettingLoadModel.lastDevCode;
            connView.connBtn.IsEnabled = true;
            //在线模式下隐藏
            officeView.originalChenk.Visibility = Visibility.Collapsed;
            officeView.translateChenk.Visibility = Visibility.Collapsed;
            officeView.bothCheck.Visibility = Visibility.Collapsed;
            officeView.ScanLangStackPanel.Visibility = Visibility.Collapsed;
            officeView.ModeRtn.Content = Application.Current.TryFindResource("mode_description") as string;
            EqLineBorder.Visibility = Visibility.Collapsed;
            eqCodeTextBlk.Visibility = Visibility.Collapsed;
            connView.Visibility = Visibility.Visible;
            officeView.Visibility = Visibility.Collapsed;
            ConnStateTextBlk.Text = Application.Current.TryFindResource("device_not_connected") as string;
            eqCodeTextBlk.Text = "";
            breakConnBtn.IsEnabled = false;
            connView.connBtn.Content = Application.Current.TryFindResource("conn") as string;
            breakConnBtn.Visibility = Visibility.Collapsed;
            EqCanvas.Visibility = Visibility.Collapsed;
            subtitleView.OttOriginalTextBox.Clear();
            subtitleView.OttTranslationTextBox1.Clear();
            subtitleView.OttTranslationTextBox2.Clear();
            subtitleView.noneScrRtn.IsChecked = true;
            subtitleView.ClearTecord();
            subtitleView.ResetLanguageState();
            subtitleView.ClearTecord();
            InputRadBtn.IsChecked = true;
            // Settings are written before the network sends, so a failing send cannot stop them
            // from being saved.
            SettingLoad.SettingSave();
            await App.touchSocket.SendMessageAsync("quit", connView.devCode.Text);
            await App.touchSocket.SendMessageAsync("quit", connView.devCode.Text);
        }
        catch (Exception exception)
        {
            MyConsole.WriteLine("BreakConnAsync 异常: " + exception.Message);
        }
        finally
        {
            TouchSocket.AllowAddBool = false;
            TouchSocket.OutPutBool = false;
            // Restarts the keep-alive countdown. ReConnectAsync takes one off on each 5-second
            // tick, so 4 ticks, about 20 seconds, bring it to zero.
            TouchSocket.BreakConnInt = 4;
            breakConnIngBool = false;
        }
    }

    /// <summary>
    /// Undoes the off-screen parking done by Window_Closing and Close_OnClick: it puts the window
    /// back in the taskbar at 100,100, restores the normal state and brings it to the front.
    /// </summary>
    public void RestoreWindow()
    {
        this.ShowInTaskbar = true;
        this.Left = 100; // 恢复原来的位置
        this.Top = 100; // 恢复原来的位置
        this.WindowState = WindowState.Normal;
        this.Activate(); // 激活窗口，将其置于前台
    }

    /// <summary>
    /// Timer tick, running on a thread-pool thread. While Binput is set, it sends "1" with the
    /// device code through the UI dispatcher, because the code is read from a control. The async
    /// lambda makes Invoke return at its first await, so the counter is decremented without waiting
    /// for the send.
    /// </summary>
    private void ReConnectAsync(object sender, ElapsedEventArgs e)
    {
        try
        {
            if (Binput)
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    await App.touchSocket.SendMessageAsync("1", connView.devCode.Text);
                });
                TouchSocket.BreakConnInt--;
                Console.WriteLine("还剩多少呢0.0..." + TouchSocket.BreakConnInt);
                // Only the tick that lands exactly on zero logs here. Later ticks take the counter
                // below zero without logging again, and this method never resets it.
                if (TouchSocket.BreakConnInt == 0)
                {
                    Application.Current.Dispatcher.Invoke(() => { Console.WriteLine("检测不到啦"); });
                }
            }
        }
        catch (Exception exception)
        {
           MyConsole.WriteLine("ReConnectAsync 异常: " + exception.Message);
        }
    }

    private void Border_MouseEnter(object sender, MouseEventArgs e)
    {
        Move = 1;
    }

    private void Border_MouseLeave(object sender, MouseEventArgs e)
    {
        Move = 0;
    }

    /// <summary>
    /// Stored so that Window_PreviewMouseMove can tell a real drag from a press with no movement.
    /// </summary>
    private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _pressedPosition = e.GetPosition(this);
    }

    /// <summary>
    /// Starts a window drag only while the left button is down, the pointer has moved since the
    /// press, and the pointer is not over a Move-flagged border. DragMove blocks until the button
    /// is released, so the flag is already set when the mouse-up arrives.
    /// </summary>
    private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (Mouse.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this))
        {
            if (Move == 0)
            {
                _isDragMoved = true;
                this.DragMove();
            }
        }
    }

    /// <summary>
    /// Marks the release that ends a drag as handled, so child controls under the pointer do not
    /// take it as a click.
    /// </summary>
    private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (_isDragMoved)
        {
            _isDragMoved = false;
            //处理mouseup事件
            e.Handled = true;
        }
    }

    /// <summary>
    /// Cancels every close request. The window is restored to normal state, removed from the
    /// taskbar and moved to -10000,-10000, so it stays alive for the tray icon to bring back.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        this.ShowInTaskbar = false;
        this.WindowState = WindowState.Normal; // 还原状态
        this.Left = -10000; // 移出屏幕
        this.Top = -10000; // 移出屏幕
    }

    /// <summary>
    /// Waits 500 ms and then starts BreakConnAsync without awaiting it; that method handles its own
    /// errors.
    /// </summary>
    public async void BreakConn_OnClick(object sender, RoutedEventArgs e)
    {
        await Task.Delay(500);
        BreakConnAsync();
    }

    #region Window区域

    /// <summary>
    /// Shows or hides the device panel canvas each time it is clicked.
    /// </summary>
    private void EqNameBtn_Click(object sender, RoutedEventArgs e)
    {
        if (EqCanvas.Visibility == Visibility.Visible)
        {
            EqCanvas.Visibility = Visibility.Collapsed;
        }
        else
        {
            EqCanvas.Visibility = Visibility.Visible;
        }
    }

    #endregion

    #region 侧边栏

    /// <summary>
    /// Each sidebar handler passes the clicked radio button to RadioButtonChecked, and only when it
    /// is actually checked.
    /// </summary>
    private void InputRadBtn_Checked(object sender, RoutedEventArgs e)
    {
        if (((RadioButton)sender).IsChecked == true)
        {
            RadioButtonChecked(sender);
        }
    }

    private void ocrRadBtn_Checked(object sender, RoutedEventArgs e)
    {
        if (((RadioButton)sender).IsChecked == true)
        {
            RadioButtonChecked(sender);
        }
    }

    private void subtitleRadbtn_Checked(object sender, RoutedEventArgs e)
    {
        if (((RadioButton)sender).IsChecked == true)
        {
            RadioButtonChecked(sender);
        }
    }

    private async void recordRadBtn_Checked(object sender, RoutedEventArgs e)
    {
        if (((RadioButton)sender).IsChecked == true)
        {
            RadioButtonChecked(sender);
        }
    }

    /// <summary>
    /// Switches to the meeting view first. If App.LoginToken is null, it then fetches user info,
    /// and an errCode other than "0" stops there, leaving the view switched. Otherwise it reuses or
    /// creates the single AudioView, fills in nickname, points and remaining minutes, and brings it
    /// forward.
    /// </summary>
    private async void meetRadBtn_Checked(object sender, RoutedEventArgs e)
    {
        if (((RadioButton)sender).IsChecked == true)
        {
            RadioButtonChecked(sender);
            if (App.LoginToken == null)
            {
                WebServices webServices = new WebServices();
                JObject jObject = await webServices.GetUsetInfoAsync();
                if (jObject["errCode"].ToString() != "0")
                {
                    return;
                }

                if (App.audioView == null)
                {
                    App.audioView = new AudioView();
                    // Clearing the shared reference on Closed lets the next request build a fresh
                    // window instead of touching a closed one.
                    App.audioView.Closed += (o, even) => { App.audioView = null; };
                }
                App.audioView.UserText.Text = jObject["data"]["nickname"].ToString();
                App.audioView.PointsText.Text = jObject["data"]["points"].ToString();
                App.audioView.MinuteText.Text = jObject["data"]["available_surplus_minute"].ToString();
                App.audioView.Show();
                App.audioView.Activate();
            }
        }
    }

    /// <summary>
    /// Keeps at most one AudioView: it creates one when none is open, and otherwise activates the
    /// existing one and restores it from minimized.
    /// </summary>
    private void meetBtn_Click(object sender, RoutedEventArgs e)
    {
        if (App.audioView == null)
        {
            App.audioView = new AudioView();
            App.audioView.Closed += (o, even) => { App.audioView = null; };
            App.audioView.Show();
        }
        else
        {
            App.audioView.Activate();
            App.audioView.WindowState = WindowState.Normal;
            App.audioView.Show();
        }
    }

    #endregion

    #region 右上角

    /// <summary>
    /// Parks the window the same way Window_Closing does and also hides the device canvas. The
    /// state is restored to Normal first, since Left and Top only move the window's normal-state
    /// placement.
    /// </summary>
    private void Close_OnClick(object sender, RoutedEventArgs e)
    {
        this.WindowState = WindowState.Normal; // 还原状态
        EqCanvas.Visibility = Visibility.Collapsed;
        this.ShowInTaskbar = false;
        this.Left = -10000; // 移出屏幕
        this.Top = -10000; // 移出屏幕
    }

    private void Min_OnClick(object sender, RoutedEventArgs e)
    {
        this.WindowState = WindowState.Minimized; // 最小化窗口
    }

    /// <summary>
    /// Opens the settings window as a single instance. The static setView is cleared on Closed, so
    /// a later click builds a new one, and an open one is activated and un-minimized.
    /// </summary>
    private void Set_OnClick(object sender, RoutedEventArgs e)
    {
        if (setView == null)
        {
            setView = new SetView(this);
            setView.Closed += (o, even) => { setView = null; };
            setView.Show();
        }
        else
        {
            setView.Activate();
            setView.Show();
            setView.WindowState = WindowState.Normal;
        }
    }

    #endregion

    #region 视图区域

    /// <summary>
    /// Central view switch for the sidebar. Each branch sets the visibility of every content view
    /// and of every enabled/disabled icon pair, so only the chosen tab looks active. The input and
    /// subtitle tabs fall back to connView while Binput is false, and the record and meeting tabs
    /// show loginView when App.IfLogin is false. The OCR tab always shows screenshotView and does
    /// not touch Mode.
    /// </summary>
    private void RadioButtonChecked(object sender)
    {
        if (sender == InputRadBtn)
        {
            Mode = 0;
            if (Binput)
            {
                officeView.Visibility = Visibility.Visible;
                connView.Visibility = Visibility.Collapsed;
            }
            else
            {
                officeView.Visibility = Visibility.Collapsed;
                connView.Visibility = Visibility.Visible;
            }

            connFailView.Visibility = Visibility.Collapsed;
            subtitleView.Visibility = Visibility.Collapsed;
            loginView.Visibility = Visibility.Collapsed;
            screenshotView.Visibility = Visibility.Collapsed;
            recordView.Visibility = Visibility.Collapsed;
            meetView.Visibility = Visibility.Collapsed;
            inputEnableImg.Visibility = Visibility.Visible;
            intputNotEnableImg.Visibility = Visibility.Collapsed;
            ocrEnableImg.Visibility = Visibility.Collapsed;
            ocrNoEnableImg.Visibility = Visibility.Visible;
            subEnableImg.Visibility = Visibility.Collapsed;
            subNoEnableImg.Visibility = Visibility.Visible;
            meetRadEnableImg.Visibility = Visibility.Collapsed;
            meetRadNoEnableImg.Visibility = Visibility.Visible;
            recordRadEnableImg.Visibility = Visibility.Collapsed;
            recordRadNoEnableImg.Visibility = Visibility.Visible;
        }

        if (sender == ocrRadBtn)
        {
            connView.Visibility = Visibility.Collapsed;
            connFailView.Visibility = Visibility.Collapsed;
            officeView.Visibility = Visibility.Collapsed;
            subtitleView.Visibility = Visibility.Collapsed;
            loginView.Visibility = Visibility.Collapsed;
            screenshotView.Visibility = Visibility.Visible;
            meetView.Visibility = Visibility.Collapsed;
            recordView.Visibility = Visibility.Collapsed;
            inputEnableImg.Visibility = Visibility.Collapsed;
            intputNotEnableImg.Visibility = Visibility.Visible;
            ocrEnableImg.Visibility = Visibility.Visible;
            ocrNoEnableImg.Visibility = Visibility.Collapsed;
            subEnableImg.Visibility = Visibility.Collapsed;
            subNoEnableImg.Visibility = Visibility.Visible;
            meetRadEnableImg.Visibility = Visibility.Collapsed;
            meetRadNoEnableImg.Visibility = Visibility.Visible;
            recordRadEnableImg.Visibility = Visibility.Collapsed;
            recordRadNoEnableImg.Visibility = Visibility.Visible;
        }

        if (sender == subtitleRadbtn)
        {
            Mode = 1;
            if (Binput)
            {
                subtitleView.Visibility = Visibility.Visible;
                connView.Visibility = Visibility.Collapsed;
            }
            else
            {
                subtitleView.Visibility = Visibility.Collapsed;
                connView.Visibility = Visibility.Visible;
            }

            connFailView.Visibility = Visibility.Collapsed;
            officeView.Visibility = Visibility.Collapsed;
            loginView.Visibility = Visibility.Collapsed;
            screenshotView.Visibility = Visibility.Collapsed;
            meetView.Visibility = Visibility.Collapsed;
            recordView.Visibility = Visibility.Collapsed;
            inputEnableImg.Visibility = Visibility.Collapsed;
            intputNotEnableImg.Visibility = Visibility.Visible;
            ocrEnableImg.Visibility = Visibility.Collapsed;
            ocrNoEnableImg.Visibility = Visibility.Visible;
            subEnableImg.Visibility = Visibility.Visible;
            subNoEnableImg.Visibility = Visibility.Collapsed;
            meetRadEnableImg.Visibility = Visibility.Collapsed;
            meetRadNoEnableImg.Visibility = Visibility.Visible;
            recordRadEnableImg.Visibility = Visibility.Collapsed;
            recordRadNoEnableImg.Visibility = Visibility.Visible;
        }

        if (sender == recordRadBtn)
        {
            Mode = 1;
            connView.Visibility = Visibility.Collapsed;
            connFailView.Visibility = Visibility.Collapsed;
            officeView.Visibility = Visibility.Collapsed;
            subtitleView.Visibility = Visibility.Collapsed;
            screenshotView.Visibility = Visibility.Collapsed;
            meetView.Visibility = Visibility.Collapsed;
            if (App.IfLogin)
            {
                recordView.Visibility = Visibility.Visible;
            }
            else
            {
                loginView.Visibility = Visibility.Visible;
            }

            inputEnableImg.Visibility = Visibility.Collapsed;
            intputNotEnableImg.Visibility = Visibility.Visible;
            ocrEnableImg.Visibility = Visibility.Collapsed;
            ocrNoEnableImg.Visibility = Visibility.Visible;
            subEnableImg.Visibility = Visibility.Collapsed;
            subNoEnableImg.Visibility = Visibility.Visible;
            meetRadEnableImg.Visibility = Visibility.Collapsed;
            meetRadNoEnableImg.Visibility = Visibility.Visible;
            recordRadEnableImg.Visibility = Visibility.Visible;
            recordRadNoEnableImg.Visibility = Visibility.Collapsed;
        }

        if (sender == meetRadBtn)
        {
            Mode = 1;
            connView.Visibility = Visibility.Collapsed;
            connFailView.Visibility = Visibility.Collapsed;
            officeView.Visibility = Visibility.Collapsed;
            subtitleView.Visibility = Visibility.Collapsed;
            screenshotView.Visibility = Visibility.Collapsed;
            recordView.Visibility = Visibility.Collapsed;
            if (App.IfLogin)
            {
                meetView.Visibility = Visibility.Visible;
            }
            else
            {
                loginView.Visibility = Visibility.Visible;
            }

            inputEnableImg.Visibility = Visibility.Collapsed;
            intputNotEnableImg.Visibility = Visibility.Visible;
            ocrEnableImg.Visibility = Visibility.Collapsed;
            ocrNoEnableImg.Visibility = Visibility.Visible;
            subEnableImg.Visibility = Visibility.Collapsed;
            subNoEnableImg.Visibility = Visibility.Visible;
            meetRadEnableImg.Visibility = Visibility.Visible;
            meetRadNoEnableImg.Visibility = Visibility.Collapsed;
            recordRadEnableImg.Visibility = Visibility.Collapsed;
            recordRadNoEnableImg.Visibility = Visibility.Visible;
        }
    }

    #endregion

    /// <summary>
    /// Tray-menu version of Set_OnClick with the same single-instance rule. Unlike Set_OnClick, it
    /// does not reset the window state of an existing settings window.
    /// </summary>
    internal void OpenSetView_Click(object sender, EventArgs e)
    {
        if (setView == null)
        {
            setView = new SetView(this);
            setView.Closed += (o, even) => { setView = null; };
            setView.Show();
        }
        else
        {
            setView.Activate();
            setView.Show();
        }
    }

    /// <summary>
    /// Exit path used from the tray menu. It starts closing the socket without awaiting, saves
    /// settings and then shuts down the application.
    /// </summary>
    internal void CloseMenuItem_Click(object sender, EventArgs e)
    {
        App.touchSocket.CloseAsync();
        SettingLoad.SettingSave();
        Application.Current.Shutdown();
    }

    /// <summary>
    /// Tray "show" action: makes the window visible and moves it back on screen.
    /// </summary>
    internal void Normal_Click(object sender, EventArgs e)
    {
        this.Visibility = Visibility.Visible;
        RestoreWindow();
    }

    internal void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            // A left double-click on the tray icon toggles between hidden and shown; a closed window
            // (moved off screen and out of the taskbar) is brought back and activated.
            if (this.Visibility == Visibility.Visible && this.ShowInTaskbar)
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Visibility = Visibility.Visible;
                RestoreWindow();
            }
        }
    }

    /// <summary>
    /// Copies the voice-input text through the WinForms clipboard, and only when the box is not
    /// empty.
    /// </summary>
    internal void CopyBtn_Click(object sender, RoutedEventArgs e)
    {
        if (officeView.voiceInput.MainTextBox.Text.Length > 0)
        {
            System.Windows.Forms.Clipboard.SetText(officeView.voiceInput.MainTextBox.Text);
        }
    }

    /// <summary>
    /// Copies the auto-input checkbox state into the static TouchSocket.AutoInput switch.
    /// </summary>
    internal void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        TouchSocket.AutoInput = officeView.AutoInputCheck.IsChecked.Value;
    }

    /// <summary>
    /// Returns to the connection view with the connect button enabled and its caption reset.
    /// </summary>
    private void affirm_OnClick(object sender, RoutedEventArgs e)
    {
        connView.connBtn.IsEnabled = true;
        connView.Visibility = Visibility.Visible;
        officeView.Visibility = Visibility.Collapsed;
        connView.connBtn.Content = Application.Current.TryFindResource("conn") as string;
    }

    internal void FunctionRtn_Checked(object sender, RoutedEventArgs e)
    {
        // Acts only on FunctionRtn, swapping the mode-declaration panel for the
        // function-explanation panel.
        if (((RadioButton)sender).IsChecked == true && sender == officeView.FunctionRtn)
        {
            officeView.FunctionExplainBorder.Visibility = Visibility.Visible;
            officeView.ModeDeclarationBorder.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Toggles the sidebar between a 33-pixel collapsed strip and a 73-pixel full panel. Any width
    /// other than 33, including the starting one, collapses it; in both states ShowBtn stays
    /// visible, sized 28 or 65, so the sidebar can be toggled back.
    /// </summary>
    private void ShowBtn_Click(object sender, RoutedEventArgs e)
    {
        if (this.SidebarBorder.Width != 33)
        {
            this.SidebarBorder.Width = 33;
            this.RadBtnWrapPenel.Visibility = Visibility.Collapsed;
            this.EqNameBtn.Visibility = Visibility.Collapsed;
            this.YiTransLogoImg.Visibility = Visibility.Collapsed;
            this.ShowBtn.Visibility = Visibility.Visible;
            this.ShowBtn.Width = 28;
            this.ShowBtn.Height = 28;
        }
        else
        {
            this.SidebarBorder.Width = 73;
            this.RadBtnWrapPenel.Visibility = Visibility.Visible;
            this.EqNameBtn.Visibility = Visibility.Visible;
            this.YiTransLogoImg.Visibility = Visibility.Visible;
            this.ShowBtn.Visibility = Visibility.Visible;
            this.ShowBtn.Width = 65;
            this.ShowBtn.Height = 65;
        }
    }

    /// <summary>
    /// Toggles between maximized and normal and swaps the button image to match. The normal branch
    /// also resets any rotation on the image and sets the icon width to 24, against 20 when
    /// maximized.
    /// </summary>
    private void MaxBtn_Click(object sender, RoutedEventArgs e)
    {
        if (this.WindowState == WindowState.Normal)
        {
            this.WindowState = WindowState.Maximized;
            MaxImg.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/icon_copy@2x.png"));
            MaxImg.Width = 20;
        }
        else
        {
            this.WindowState = WindowState.Normal;
            MaxImg.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/icon／tscy／最大化@2x.png"));
            MaxImg.RenderTransform = new RotateTransform(0);
            MaxImg.Width = 24;
        }
    }

    private void SidebarBorder_MouseEnter(object sender, MouseEventArgs e)
    {
    }

    private void SidebarBorder_MouseLeave(object sender, MouseEventArgs e)
    {
    }
}
