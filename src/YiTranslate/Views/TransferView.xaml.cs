/*
 * Drives the main transfer window. On load it connects the socket, then fetches the region,
 * business URLs, language lists and interface strings, fills every label from those strings and
 * shows the tray icon. Pairing runs through Conn_OnClick: it joins a room by device code, sends a
 * request and waits 2.5 seconds for TouchSocket.CanConn to become true. BreakConnAsync reverses
 * that and resets the UI. Text assigned to the static TextBoxConcent property is appended to
 * voiceInput through TextBoxInputEvent. Window_Closing cancels every close, so
 * CloseMenuItem_Click, which calls Application.Shutdown, is the way the app ends.
 */
using HandyControl.Controls;
using HandyControl.Data;
using log4net.Plugin;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Timer = System.Timers.Timer;
using Window = System.Windows.Window;
using System.Windows.Documents;
using YTranslateAI.Views;
using Clipboard = System.Windows.Forms.Clipboard;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using DataObject = System.Windows.DataObject;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Path = System.IO.Path;
using ButtonBase = System.Windows.Controls.Primitives.ButtonBase;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using System.Text.Json;
using System.Runtime.Versioning;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace YiTranslate.Views
{
    public partial class TransferView
    {

        #region 全局变量
        /// <summary>
        /// Used by SetDictationSpeechAsync. Window_Loaded declares its own local WebServices, which
        /// hides this field inside that method.
        /// </summary>
        private WebServices webServices = new WebServices();
        /// <summary>
        /// Raised by the TextBoxConcent setter without a null check. TextBoxConcentInput is
        /// attached in OnSourceInitialized, and that must happen before any text is assigned.
        /// </summary>
        public static event Action TextBoxInputEvent;
        /// <summary>
        /// BreakConnAsync sets this to false. While it is true, ReConnectAsync sends a "1" message
        /// each tick and counts down BreakConnInt, LanguageSetAsync shows the device code line, and
        /// RadioButtonChecked switches the disconnect and subtitle panels.
        /// </summary>
        public static bool Binput;
        /// <summary>
        /// Set in the constructor. OnClosed clears it only while it still points at the closing
        /// window, so a newer instance is not wiped out by an older one.
        /// </summary>
        public static TransferView ActiveInstance;
        public static SetView setView;
        /// <summary>
        /// Static, so every instance shares it. Each constructor run adds another ReConnectAsync
        /// handler and sets the interval to 5000 ms. BreakConnAsync disables it.
        /// </summary>
        public static System.Timers.Timer reConnTimer = new System.Timers.Timer();
        /// <summary>
        /// Created in Window_Loaded only when App.engine is non-null; it supplies the window handle
        /// used for hot key registration.
        /// </summary>
        public static WindowInteropHelper helper;
        /// <summary>
        /// Set to 0 for the voice input tab and 1 for either subtitle tab. Choosing the OCR tab
        /// keeps whatever value was there before.
        /// </summary>
        public static int Mode;
        /// <summary>
        /// Holds 0, 1 or 2 for the original, translation and both options; the three radio handlers
        /// near the end of the class set it.
        /// </summary>
        internal static int ModeType;
        public DialogView dialogView;
        /// <summary>
        /// Created in Window_Loaded. Conn_OnClick, BreakConnAsync, ReConnectAsync and
        /// CloseMenuItem_Click all use this one static socket, so it must exist before any of them
        /// run.
        /// </summary>
        public static TouchSocket touchSocket;
        /// <summary>
        /// Created in Window_Loaded before LanguageSetAsync, which calls RefreshTrayTitle on it
        /// first without a null check.
        /// </summary>
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Built in OnSourceInitialized from one of two pack resources, chosen by App.AppNameType,
        /// and shown as the window logo.
        /// </summary>
        public static BitmapImage bitmap;
        /// <summary>
        /// fromLan and toLan are set by the combos' SelectionChanged handlers. Setting
        /// SelectedIndex in SetDictationSpeechAsync raises those handlers, so both get a value as
        /// soon as the list loads.
        /// </summary>
        public static TranslateModel fromLan;   // 来源语言
        public static TranslateModel toLan;     // 目标语言
        /// <summary>
        /// Guard flag for Conn_OnClick; it is true while a connect attempt is running.
        /// </summary>
        public bool ConnIngBool;
        /// <summary>
        /// Only ever reset to false, in the finally block of BreakConnAsync.
        /// </summary>
        public bool breakConnIngBool;
        /// <summary>
        /// These three strings are filled from InterfaceContent in LanguageSetAsync and stay null
        /// until that method has run once.
        /// </summary>
        public static string exit_AI_mouse;//退出AI纠错模式
        public static string open_the_main_window;//打开主窗口
        public static string setting;//打开设置窗口

        /// <summary>
        /// Created on first use of the class and reused by every transBtn_Click instead of being
        /// rebuilt.
        /// </summary>
        public static BrowserView browserView = new BrowserView();

        /// <summary>
        /// Result of the last ConnWebScoketAsync call. Conn_OnClick retries the socket connection
        /// only while this is false.
        /// </summary>
        private bool touchSocketConnStatus;
        #endregion
        /// <summary>
        /// Selects the mode tab so its panel starts visible and styled. Hooks Closing so Close
        /// hides the window, and attaches ReConnectAsync to the shared timer at 5000 ms.
        /// </summary>
        public TransferView()
        {
            InitializeComponent();
            ActiveInstance = this;
            ModeRtn.IsChecked = true;
            ModeDeclarationBorder.Visibility = System.Windows.Visibility.Visible;
            ApplyTransferTabSelection();
            Closing += Window_Closing;
            reConnTimer.Elapsed += ReConnectAsync;
            reConnTimer.Interval = 5000;
        }
        /// <summary>
        /// Runs once the window handle exists, before Loaded. It checks the default tab and output
        /// option and turns on TouchSocket.AutoInput. It also attaches the append handler, so the
        /// handler is in place before any TextBoxConcent assignment can arrive.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            InputRadBtn.IsChecked = true;
            originalChenk.IsChecked = true;
            TouchSocket.AutoInput = true;
            TextBoxInputEvent += TextBoxConcentInput;
            //注册快捷键组合
            ShortcutsMgt ksm = new ShortcutsMgt();
            //添加图标
            bitmap = new BitmapImage();
            // BeginInit and EndInit bracket the UriSource assignment, so the image loads once with
            // the chosen source.
            bitmap.BeginInit();
            if (App.AppNameType == 0)
            {
                bitmap.UriSource = new Uri("pack://application:,,,/Assets/YiTranslate.png");
            }
            else
            {
                bitmap.UriSource = new Uri("pack://application:,,,/Assets/WorldFreeTalk.png");
            }

            bitmap.EndInit();
            YiTransLogoImg.Source = bitmap;
        }

        /// <summary>
        /// Startup sequence, where order matters. The socket connects first; then the region code,
        /// settings, business URLs, language parameters and interface strings are fetched.
        /// LanguageSetAsync can only read its keys after InterfaceContent is loaded, and it needs
        /// the tray icon, which is created just before it.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化套接字
            touchSocket = new TouchSocket(App.mainWindow);
            //先尝试读取连接

            touchSocketConnStatus = await touchSocket.ConnWebScoketAsync();

            WebServices webServices = new WebServices();

            SettingLoad settingLoad = new SettingLoad();

            // GetIpArea is called synchronously, and its "countryCode" value is stored before
            // SettingLoading runs.
            SettingLoadModel.Area = webServices.GetIpArea()["countryCode"].ToString();

            settingLoad.SettingLoading();

            // Business URLs for the desktop app go into App.UrlList; GetUrlLoadingAsync runs after
            // them further down.
            App.UrlList = await WebServices.GetBusinessUrlAsync(
                new GetBusinessModel { symbol = "desktop-app", category = "uri" });

            SettingLoadModel.LangParams = await webServices.GetLangParamAsync(SettingLoadModel.Language);

            // InterfaceContent holds the translated UI strings under "data". LanguageSetAsync and
            // every dialog in this class read their text from it.
            SettingLoadModel.InterfaceContent = await webServices.SelectErrValueAsync(SettingLoadModel.Language);

            // A missing or malformed Asset/lang.txt is not fatal: the catch falls back to an empty
            // array. A JSON literal null also becomes an empty array through the ?? operator, so
            // langRecoJson is never null after this block.
            try
            {
                var jsonText = System.IO.File.ReadAllText(
                    System.IO.Path.Combine(
                        AppDomain.CurrentDomain.BaseDirectory,
                        "Asset",
                        "lang.txt"));

                SettingLoadModel.langRecoJson =
                    System.Text.Json.JsonSerializer.Deserialize<LanguageRecoModel[]>(jsonText)
                    ?? Array.Empty<LanguageRecoModel>();
            }
            catch (Exception ex)
            {
                SettingLoadModel.langRecoJson = Array.Empty<LanguageRecoModel>();
                Console.WriteLine("lang.txt 加载失败：" + ex.Message);
            }

            await settingLoad.GetUrlLoadingAsync();

            //自动更新
            AppUpdate appUpdate = new AppUpdate();
            appUpdate.Update();

            //托盘图标
            notifyIcon = new NotifyIcon();
            notifyIcon.Show();
            //界面设置为当前语言
            await LanguageSetAsync();
            //显示当前软件版本
            versionText.Text = SettingLoadModel.version;

            // 默认加载历史设备码
            devCodeCbItem.Content = SettingLoadModel.lastDevCode;

            // Hot keys are registered only when App.engine is set. The helper is kept in a static
            // field so the handle stays reachable.
            if (App.engine != null)
            {
                helper = new WindowInteropHelper(this);
                HotKeyHelper.MainRegisterHotKey(helper.Handle);
            }



        }
        /// <summary>
        /// 窗口关闭事件给折叠方法
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 阻止窗口关闭，转为折叠
            e.Cancel = true;
            // Because e.Cancel keeps the window alive, collapsing it leaves it ready to be shown
            // again by Normal_Click or a tray double click.
            this.Visibility = Visibility.Collapsed;
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // The static pointer is cleared only if no newer instance has replaced it.
            if (ActiveInstance == this)
                ActiveInstance = null;
        }
        /// <summary>
        /// 修改 UI 文本
        /// </summary>
        /// <returns></returns>
        #region 修改UI文本
        public async Task LanguageSetAsync()
        {
            //托盘图标
            notifyIcon.RefreshTrayTitle();

            // Every key read through the plain indexer must exist under "data". A missing key
            // makes the JObject indexer return null, the following ToString throws, and the method
            // ends before the later labels and the panel reset run.
            connBtn.Content = SettingLoadModel.InterfaceContent["data"]["conn"].ToString();
            viewCode.Text = SettingLoadModel.InterfaceContent["data"]["view_code"].ToString();
            enterDeviceCode.Text = SettingLoadModel.InterfaceContent["data"]["enter_device_code"].ToString();
            inputLab.Content = SettingLoadModel.InterfaceContent["data"]["device_code"].ToString();
            connError.Text = SettingLoadModel.InterfaceContent["data"]["conn_error"].ToString();
            checkNetwork.Text = SettingLoadModel.InterfaceContent["data"]["check_network"].ToString();
            affirm.Content = SettingLoadModel.InterfaceContent["data"]["SURE"].ToString();
            VoiceInputText.Text = SettingLoadModel.InterfaceContent["data"]["voice_input"].ToString();
            AutoInputText.Text = SettingLoadModel.InterfaceContent["data"]["auto_send"].ToString();
            breakConnBtn.Content = SettingLoadModel.InterfaceContent["data"]["disconnect"].ToString();
            FunctionRtn.Content = SettingLoadModel.InterfaceContent["data"]["function_description"].ToString();
            ModeRtn.Content = SettingLoadModel.InterfaceContent["data"]["mode_description"].ToString();
            HowToUse.Text = SettingLoadModel.InterfaceContent["data"]["how_to_use"].ToString();
            HowToDisconnect.Text = SettingLoadModel.InterfaceContent["data"]["how_to_disconnect"].ToString();
            connectionSuccess.Text = SettingLoadModel.InterfaceContent["data"]["connection_success"].ToString();
            voiceKeyUsage.Text = SettingLoadModel.InterfaceContent["data"]["voice_key_usage"].ToString();
            originalMode.Text = SettingLoadModel.InterfaceContent["data"]["original_mode"].ToString();
            translationMode.Text = SettingLoadModel.InterfaceContent["data"]["translation_mode"].ToString();
            originalTranslationMode.Text = SettingLoadModel.InterfaceContent["data"]["original_translation_mode"].ToString();
            inputExample.Text = SettingLoadModel.InterfaceContent["data"]["input_example"].ToString();
            translationExample.Text = SettingLoadModel.InterfaceContent["data"]["translation_example"].ToString();
            inputAndTranslation.Text = SettingLoadModel.InterfaceContent["data"]["input_and_translation"].ToString();
            // The device code label is rebuilt from the current devCode text and shown only while
            // Binput is true.
            eqCodeTextBlk.Text = SettingLoadModel.InterfaceContent["data"]["equipment_code"].ToString() + "：" + devCode.Text;
            if (Binput)
            {
                eqCodeTextBlk.Visibility = Visibility.Visible;
            }
            else
            {
                eqCodeTextBlk.Visibility = Visibility.Collapsed;
            }
            // These strings are cached in static fields so they can be read without a window
            // instance.
            exit_AI_mouse = SettingLoadModel.InterfaceContent["data"]["exit_AI_mouse"].ToString();
            open_the_main_window = SettingLoadModel.InterfaceContent["data"]["open_the_main_window"].ToString();
            setting = SettingLoadModel.InterfaceContent["data"]["setting"].ToString();
            ConnStateTextBlk.Text = SettingLoadModel.InterfaceContent["data"]["device_not_connected"].ToString();


            // 1. 本地资源优先
            var localized = System.Windows.Application.Current.TryFindResource("new_title") as string;
            if (!string.IsNullOrEmpty(localized))
            {
                Title = localized;
            }
            else
            {
                // 2. 没有本地资源 → 根据品牌选服务器字段
                if (App.AppNameType == 0) // YiTranslate
                {
                    Title = SettingLoadModel.InterfaceContent["data"]?["new_title"]?.ToString() ?? Title;
                }
                else // 其他品牌
                {
                    Title = SettingLoadModel.InterfaceContent["data"]?["world_freetalk"]?.ToString() ?? Title;
                }
            }

            // Refreshed a second time because Title may have just changed.
            notifyIcon?.RefreshTrayTitle();

            // The subtitle view's labels come from the same string table. Some keys, such as
            // "history" and "subtitle_settings", each fill two controls.
            subtitleView.SubTranText.Text = SettingLoadModel.InterfaceContent["data"]["trans_subtitles"].ToString();
            subtitleView.historyTextBlock.Text = SettingLoadModel.InterfaceContent["data"]["history"].ToString();
            subtitleView.historyText.Text = SettingLoadModel.InterfaceContent["data"]["history"].ToString();
            subtitleView.nameText.Text = SettingLoadModel.InterfaceContent["data"]["name"].ToString();
            subtitleView.recordDateText.Text = SettingLoadModel.InterfaceContent["data"]["record_date"].ToString();
            subtitleView.actionText.Text = SettingLoadModel.InterfaceContent["data"]["action"].ToString();
            subtitleView.clearText.Text = SettingLoadModel.InterfaceContent["data"]["clear_records"].ToString();
            subtitleView.shareText.Text = SettingLoadModel.InterfaceContent["data"]["share_subtitles"].ToString();
            subtitleView.subtitleText.Text = SettingLoadModel.InterfaceContent["data"]["subtitle_settings"].ToString();
            subtitleView.saveText.Text = SettingLoadModel.InterfaceContent["data"]["save"].ToString();
            subtitleView.sharingText.Text = SettingLoadModel.InterfaceContent["data"]["is_subtitle_sharing_enabled"].ToString();
            subtitleView.scanCodeText.Text = SettingLoadModel.InterfaceContent["data"]["is_qr_code_scanning"].ToString();
            subtitleView.copyConnText.Text = SettingLoadModel.InterfaceContent["data"]["is_link_copied"].ToString();
            subtitleView.titleSetText.Text = SettingLoadModel.InterfaceContent["data"]["subtitle_settings"].ToString();
            subtitleView.choiceWayText.Text = SettingLoadModel.InterfaceContent["data"]["select_casting_method"].ToString();
            subtitleView.noneScrText.Text = SettingLoadModel.InterfaceContent["data"]["no_casting"].ToString();
            subtitleView.floatText.Text = SettingLoadModel.InterfaceContent["data"]["floating_casting"].ToString();
            subtitleView.fullScrText.Text = SettingLoadModel.InterfaceContent["data"]["is_fullscreen_subtitles"].ToString();
            subtitleView.titleSizeText.Text = SettingLoadModel.InterfaceContent["data"]["subtitle_size"].ToString();
            subtitleView.smallText.Text = SettingLoadModel.InterfaceContent["data"]["small"].ToString();
            subtitleView.StandardText.Text = SettingLoadModel.InterfaceContent["data"]["standard"].ToString();
            subtitleView.bigText.Text = SettingLoadModel.InterfaceContent["data"]["large"].ToString();
            subtitleView.veryBigText.Text = SettingLoadModel.InterfaceContent["data"]["extra_large"].ToString();
            // Reloads both language combos for the current interface language before the layout
            // reset below.
            await SetDictationSpeechAsync();

            // Ends by returning the panel to its unconnected layout with the mode tab selected, so
            // every language switch also resets the tab highlight.
            BottomBorder.Visibility = Visibility.Collapsed;
            devCode.IsEnabled = true;
            setBtn.Visibility = Visibility.Visible;
            ModeRtn.IsChecked = true;
            ModeDeclarationBorder.Visibility = Visibility.Visible;
            FunctionExplainBorder.Visibility = Visibility.Collapsed;
            ApplyTransferTabSelection();
        }
        /// <summary>
        /// 默认加载语言
        /// </summary>
        private async System.Threading.Tasks.Task SetDictationSpeechAsync()
        {
            // Any failure, whether from the network or a missing JSON field, is shown in a modal
            // ErrorView instead of propagating, so LanguageSetAsync carries on after it.
            try
            {
                var langParams = await webServices.GetLangParamAsync(SettingLoadModel.Language);

                List<TranslateModel> langList = new List<TranslateModel>();

                // Each entry in "data" must be a JObject with "name" and "nameMark"; the foreach
                // cast throws for any other token type.
                foreach (JObject jsobject in langParams["data"])
                {
                    TranslateModel model = new TranslateModel();
                    model.name = jsobject["name"].ToString();
                    model.nameMark = jsobject["nameMark"].ToString();
                    langList.Add(model);
                }
                fromCombo.ItemsSource = langList;
                fromCombo.DisplayMemberPath = "name";
                fromCombo.SelectedValue = "nameMark";
                // Both combos share one list instance. From defaults to the first entry and To to
                // the second, so for a list [A, B, C] the starting pair is A to B. Setting
                // SelectedIndex raises SelectionChanged, which updates fromLan and toLan.
                fromCombo.SelectedIndex = 0;

                toCombo.ItemsSource = langList;
                toCombo.DisplayMemberPath = "name";
                toCombo.SelectedValue = "nameMark";
                toCombo.SelectedIndex = 1;
            }
            catch (Exception exc)
            {
                ErrorView errorView = new YiTranslate.Views.ErrorView(exc.Message);
                errorView.ShowDialog();
            }
        }
        #endregion
        #region 连接相关事件

        /// <summary>
        /// 连接按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Conn_OnClick(object sender, RoutedEventArgs e)
        {
            // connStarted records whether this click took ownership of ConnIngBool. The finally
            // block clears the flag only for that click, never for a click turned away by the
            // guard.
            bool connStarted = false;
            try
            {
                // If the startup connection attempt failed, the socket is reconnected on demand
                // here.
                if (!touchSocketConnStatus)
                {

                    touchSocketConnStatus = await touchSocket.ConnWebScoketAsync();
                }

                // ConnIngBool guards against a second click while a connect is in progress. The
                // finally block of the click that set it clears it, including on an early return or
                // an exception; a rejected click leaves it set.
                if (ConnIngBool)
                {
                    // The turned-away click gets a one-button dialog: the cancel button is hidden
                    // and the confirm button is widened to 239 to fill its place.
                    dialogView = new DialogView(SettingLoadModel.InterfaceContent["data"]["conn_frequently"].ToString());
                    dialogView.Owner = this;
                    dialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;// 设置弹窗在主窗口的中心位置
                    dialogView.cancelBtn.Visibility = Visibility.Collapsed;
                    dialogView.verifyBtn.Width = 239;
                    dialogView.verifyBtn.Content = SettingLoadModel.InterfaceContent["data"]["SURE"].ToString();
                    dialogView.ShowDialog();
                    connBtn.Content = SettingLoadModel.InterfaceContent["data"]["conn"].ToString();
                    connBtn.IsEnabled = true;

                    return;
                }
                connBtn.IsEnabled = false;
                ConnIngBool = true;
                connStarted = true;
                // CanConn is cleared before the request goes out. Only a change made outside this
                // method during the 2.5 second wait below lets the attempt succeed.
                TouchSocket.CanConn = false;
                EqCanvas.Visibility = Visibility.Collapsed;
                // Characters that are not letters or digits are stripped, so "12 34-56" becomes
                // "123456". Input made only of symbols becomes "", and the method returns at the
                // next line.
                var RemoveText = RemoveSpacesAndSymbols(devCode.Text).Trim();
                if (RemoveText == "")
                    return;
                connBtn.Content = SettingLoadModel.InterfaceContent["data"]["connecting"].ToString();

                // The cleaned code is written back, so the box shows exactly what is sent.
                devCode.Text = RemoveText;
                //启动连接
                if (await touchSocket.JoinWebScoketRoom(devCode.Text) == "1")
                {
                    // The loop body runs exactly once (i goes from 0 to 0). It sends "request_add"
                    // with the code, stores the code in TouchSocket.CurrentDevCode, then waits
                    // without blocking the UI.
                    for (int i = 0; i < 1; i++)
                    {
                        //await 异步发送请求
                        await touchSocket.SendMessageAsync("request_add", devCode.Text);
                        TouchSocket.CurrentDevCode = devCode.Text;

                        Console.WriteLine("1、是否收到设备连接响应" + TouchSocket.CanConn.ToString());
                        //等待2.5秒 异步等待，不阻塞UI线程
                        await Task.Delay(2500);
                        // If CanConn is still false after the wait, the device is reported
                        // offline. ConnIngBool is cleared before ShowDialog, so the guard is not
                        // held while the modal dialog is open.
                        if (!TouchSocket.CanConn)
                        {
                            dialogView = new DialogView(SettingLoadModel.InterfaceContent["data"]["not_online"].ToString());
                            dialogView.Owner = this;
                            dialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;// 设置弹窗在主窗口的中心位置
                            dialogView.cancelBtn.Visibility = Visibility.Collapsed;
                            dialogView.verifyBtn.Width = 239;
                            dialogView.verifyBtn.Content = SettingLoadModel.InterfaceContent["data"]["SURE"].ToString();
                            ConnIngBool = false;
                            dialogView.ShowDialog();
                            connBtn.Content = SettingLoadModel.InterfaceContent["data"]["conn"].ToString();
                            connBtn.IsEnabled = true;
                            return;
                        }
                    }

                }
                else
                {
                    // Any JoinWebScoketRoom result other than "1" switches to the failure panel;
                    // affirm_OnClick brings the connect panel back.
                    connBtn.IsEnabled = false;
                    connBorder.Visibility = Visibility.Collapsed;
                    failConnBorder.Visibility = Visibility.Visible;
                }
                Console.WriteLine("3、连接方法执行完毕");
            }
            catch (Exception ex)
            {
                // Exceptions lead to the same failure panel as a rejected room join.
                MyConsole.WriteLine(ex.Message);
                connBtn.IsEnabled = false;
                connBorder.Visibility = Visibility.Collapsed;
                failConnBorder.Visibility = Visibility.Visible;
            }
            finally
            {
                if (connStarted)
                {
                    ConnIngBool = false;
                }
            }

        }

        /// <summary>
        /// Tears down a connection. It optionally saves the subtitle text, clears Binput, resets
        /// every connected-state control and the subtitle view, saves settings and sends "quit" for
        /// the current code. Because it is async void, callers cannot await it, so its exceptions
        /// are caught here.
        /// </summary>
        public async void BreakConnAsync()
        {
            try
            {
                //判断是否需要保存
                if (subtitleView.OttOriginalTextBox.Text.Length > 0)
                {
                    // The save prompt appears only when there is subtitle text. SaveBtn_Click runs
                    // only on an explicit true result, so dismissing the dialog skips saving.
                    var dialog = new DialogView(SettingLoadModel.InterfaceContent["data"]["is_save"].ToString());
                    dialog.Owner = this;
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner; // 设置弹窗在主窗口的中心位置
                    var res = dialog.ShowDialog();
                    if (res == true)
                    {
                        subtitleView.SaveBtn_Click(null, null);
                    }
                }
                // Binput is cleared before the 500 ms delay, so a ReConnectAsync tick during the
                // delay already skips sending.
                Binput = false;
                await Task.Delay(500);
                devCodeCbItem.Content = SettingLoadModel.lastDevCode;
                connBtn.IsEnabled = true;
                tranImg.Visibility = Visibility.Collapsed;
                originalChenk.Visibility = Visibility.Collapsed;
                translateChenk.Visibility = Visibility.Collapsed;
                bothCheck.Visibility = Visibility.Collapsed;
                fromBorder.Visibility = Visibility.Collapsed;
                toCombo.Visibility = Visibility.Collapsed;
                ModeRtn.Content = SettingLoadModel.InterfaceContent["data"]["mode_description"].ToString();
                // Stops the shared timer so no further ticks arrive.
                reConnTimer.Enabled = false;
                EqLineBorder.Visibility = Visibility.Collapsed;
                voiceInput.Clear();
                eqCodeTextBlk.Visibility = Visibility.Collapsed;
                connBorder.Visibility = Visibility.Visible;
                breakConnBorder.Visibility = Visibility.Collapsed;
                ConnStateTextBlk.Text = SettingLoadModel.InterfaceContent["data"]["device_not_connected"].ToString();
                eqCodeTextBlk.Text = "";
                breakConnBtn.IsEnabled = false;
                connBtn.Content = SettingLoadModel.InterfaceContent["data"]["conn"].ToString();
                breakConnBtn.Visibility = Visibility.Collapsed;
                EqCanvas.Visibility = Visibility.Collapsed;
                subtitleView.OttOriginalTextBox.Clear();
                subtitleView.OttTranslationTextBox1.Clear();
                subtitleView.OttTranslationTextBox2.Clear();
                subtitleView.noneScrRtn.IsChecked = true;
                subtitleView.ClearTecord();

                subtitleView.ResetLanguageState();

                subtitleView.ClearTecord();
                subtitleRadbtn.Visibility = Visibility.Collapsed;
                InputRadBtn.Visibility = Visibility.Collapsed;
                SettingLoad.SettingSave();
                // "quit" is sent after the UI reset and the settings save, so a send failure lands
                // in the catch without undoing either.
                await touchSocket.SendMessageAsync("quit", devCode.Text);
                await touchSocket.SendMessageAsync("quit", devCode.Text);
            }
            catch (Exception ex)
            {
                ErrorView errorView = new ErrorView(ex.Message);
                errorView.ShowDialog();
            }
            finally
            {
                // Runs on success or failure. It clears the TouchSocket flags and restores
                // BreakConnInt to 4, the count ReConnectAsync decrements.
                TouchSocket.AllowAddBool = false;
                TouchSocket.OutPutBool = false;
                TouchSocket.BreakConnInt = 4;
                breakConnIngBool = false;
            }
        }
        #endregion
        /// <summary>
        /// 输出到左侧窗口的事件,静态类使用
        /// </summary>
        private static string textBoxConcent;
        /// <summary>
        /// 输出到左侧窗口的事件,静态类使用
        /// </summary>
        /// <returns></returns>
        public static string TextBoxConcent
        {
            get
            {
                return textBoxConcent;
            }
            set
            {
                // Assigning stores the text and raises TextBoxInputEvent synchronously. Since the
                // handler uses Dispatcher.Invoke, a caller on another thread waits until the text
                // is appended. Assigning the same text twice appends it twice.
                textBoxConcent = value;
                TextBoxInputEvent();
            }
        }
        #region 输入的方法
        /// <summary>
        /// 处理输入的方法,用于TouchSocket输出左边
        /// </summary>
        private void TextBoxConcentInput()
        {
            // 在输入框尾部追加信息
            voiceInput.Dispatcher.Invoke(() =>
            {
                // Runs on the UI thread through Invoke, so the assignment may come from any
                // thread. Text is appended, not replaced, so voiceInput collects every fragment
                // until BreakConnAsync clears it.
                voiceInput.AppendText(TextBoxConcent);

                // 将光标移动到末尾，便于快速阅读最新输出
                voiceInput.Select(voiceInput.Text.Length, 0);
                // 自动滚动到最后一行
                voiceInput.ScrollToEnd();
            });
        }
        #endregion
        #region 失去连接监听事件
        private static int i;

        /// <summary>
        /// Elapsed handler for reConnTimer. System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, so the socket send goes through the dispatcher. Nothing happens while Binput is
        /// false.
        /// </summary>
        private void ReConnectAsync(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (Binput)
                {
                    // Invoke receives the async lambda as an Action and returns when the lambda
                    // reaches its first await. The decrement below does not wait for the send, and
                    // errors thrown inside the lambda after that point do not reach this catch.
                    Application.Current.Dispatcher.Invoke(async () =>
                    {
                        await touchSocket.SendMessageAsync("1", devCode.Text);

                    });

                    // Counts down once per connected tick. Starting from 4, the value
                    // BreakConnAsync leaves, it reaches 0 on the fourth tick, about 20 seconds at
                    // the 5000 ms interval.
                    TouchSocket.BreakConnInt--;
                    if (TouchSocket.BreakConnInt == 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                        });

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so one failed tick does not stop the timer.
                MyConsole.WriteLine("ReConnectAsync 异常: " + ex.Message);
            }
        }


        /// <summary>
        /// Sends a blocking ping to the host. On Success it hides BottomBorder and starts a connect
        /// through Conn_OnClick on the UI thread. On any other status or an exception it shows
        /// BottomBorder.
        /// </summary>
        private void CheckPing(string host)
        {
            using (Ping ping = new Ping())
            {
                try
                {
                    PingReply reply = ping.Send(host);
                    if (reply.Status == IPStatus.Success)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            BottomBorder.Visibility = Visibility.Collapsed;
                            Conn_OnClick(null, null);
                        });
                        Console.WriteLine($"Ping to {host} successful: Time = {reply.RoundtripTime} ms");
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            BottomBorder.Visibility = Visibility.Visible;
                        });
                        Console.WriteLine($"Ping to {host} failed: {reply.Status}");
                    }
                }
                catch (Exception exc)
                {
                    // exc.ToString() puts the full exception, stack trace included, into the
                    // dialog.
                    ErrorView errorView = new ErrorView(exc.ToString());
                    errorView.ShowDialog();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        BottomBorder.Visibility = Visibility.Visible;
                    });

                }
            }
        }
        #endregion

        /// <summary>
        /// Cursor position at the last left press, relative to the window. Moving to any other
        /// position with the button held starts a drag.
        /// </summary>
        private Point _pressedPosition;
        private bool _isDragMoved;
        #region 移动UI窗口事件
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only while Move is 0, that is, while the pointer is not over a control
            // whose MouseMove handler set Move to 1, so dragging inside those controls does not
            // move the window. DragMove returns only after the button is released.
            if (Mouse.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this) && Move == 0)
            {
                _isDragMoved = true;
                DragMove();
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a drag, the button-up is marked handled so child controls do not treat it as
            // the end of a click.
            if (_isDragMoved)
            {
                _isDragMoved = false;
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// 0 lets window dragging start and 1 blocks it. The MouseMove handlers below set 1 and the
        /// MouseLeave handlers set it back to 0.
        /// </summary>
        private int Move = 0;//判断鼠标是否在禁用移动状态
        private void voiceInput_MouseMove(object sender, MouseEventArgs e)
        {
            Move = 1; //设备码输入框
        }

        private void SubtitleBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        private void voiceInput_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;

        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void SubtitleBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Move = 1;
        }


        private void Border_MouseMove_1(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        private void Border_MouseLeave_1(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        /// <summary>
        /// SetView is kept as a single instance in the static setView. The Closed handler nulls the
        /// field, so the next click builds a fresh window instead of showing a closed one.
        /// </summary>
        private void OpenSetView_Click(object sender, EventArgs e)
        {
            if (setView == null)
            {
                setView = new SetView(App.mainWindow);
                setView.Closed += (s, even) => { setView = null; };
                setView.Show();
            }
            else
            {
                setView.Activate();
                setView.Show();
            }
        }

        /// <summary>
        /// CloseAsync is started without awaiting, settings are saved, and Application.Shutdown
        /// ends the app. This is the exit path, since Window_Closing cancels every close.
        /// </summary>
        private void CloseMenuItem_Click(object sender, EventArgs e)
        {
            //断开
            touchSocket.CloseAsync();
            SettingLoad.SettingSave();
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// 打开主窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Normal_Click(object sender, EventArgs e)
        {

            // Restores a window that Window_Closing collapsed or the tray toggle hid.
            Visibility = Visibility.Visible;

            this.Activate();
        }

        /// <summary>
        /// 双击NotifyIcon触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only left double clicks toggle. A visible window is hidden; any other state, Hidden
            // or Collapsed, is made visible and activated.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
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


        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            EqCanvas.Visibility = Visibility.Collapsed;
            // Close goes through Window_Closing, which cancels it and collapses the window, so
            // this button hides rather than exits.
            this.Close();
        }

        private void Min_OnClick(object sender, RoutedEventArgs e)
        {
            EqCanvas.Visibility = Visibility.Collapsed;
            WindowState = WindowState.Minimized;
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Skips the clipboard call when there is no text.
            if (voiceInput.Text.Length > 0)
            {
                Clipboard.SetText(voiceInput.Text);
            }
        }
        /// <summary>
        /// 勾选自动输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Copies the checkbox state into the static TouchSocket.AutoInput. Reading .Value
            // requires the checkbox not to be in the indeterminate state.
            TouchSocket.AutoInput = AutoInputCheck.IsChecked.Value;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void BreakConn_OnClickAsync(object sender, RoutedEventArgs e)
        {
            // Waits 500 ms, then starts BreakConnAsync without awaiting it, since that method is
            // async void.
            await Task.Delay(500);
            BreakConnAsync();
        }
        /// <summary>
        /// 失败提示框确认事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void affirm_OnClick(object sender, RoutedEventArgs e)
        {
            // Undoes the failure panel that Conn_OnClick shows and re-enables connect.
            connBtn.IsEnabled = true;
            connBorder.Visibility = Visibility.Visible;
            failConnBorder.Visibility = Visibility.Collapsed;
            connBtn.Content = SettingLoadModel.InterfaceContent["data"]["conn"].ToString();
        }

        /// <summary>
        /// Same single-instance pattern as OpenSetView_Click, but it also restores a minimized
        /// SetView to Normal.
        /// </summary>
        private void Set_OnClick(object sender, RoutedEventArgs e)
        {
            if (setView == null)
            {
                setView = new SetView(App.mainWindow);
                setView.Closed += (s, even) => { setView = null; };
                setView.Show();
            }
            else
            {
                setView.Activate();
                setView.Show();
                setView.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Opens SetView the same way as Set_OnClick, then checks its KeyRadio after Show in both
        /// branches.
        /// </summary>
        private void OCR_OnClick(object sender, RoutedEventArgs e)
        {
            if (setView == null)
            {
                setView = new SetView(App.mainWindow);
                setView.Closed += (s, even) => { setView = null; };
                setView.Show();
                setView.KeyRadio.IsChecked = true;
            }
            else
            {
                setView.Activate();
                setView.Show();
                setView.WindowState = WindowState.Normal;
                setView.KeyRadio.IsChecked = true;
            }
        }

        /// <summary>
        /// Acts only when FunctionRtn itself is the checked sender: it shows the function panel,
        /// hides the mode panel and restyles the tabs.
        /// </summary>
        private void FunctionRtn_Checked(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.RadioButton)sender).IsChecked == true)
            {
                if (sender == FunctionRtn)
                {
                    FunctionExplainBorder.Visibility = Visibility.Visible;
                    ModeDeclarationBorder.Visibility = Visibility.Collapsed;
                    ApplyTransferTabSelection();
                }
            }
        }

        private void ModeRtn_Checked(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.RadioButton)sender).IsChecked == true)
            {
                if (sender == ModeRtn)
                {
                    FunctionExplainBorder.Visibility = Visibility.Collapsed;
                    ModeDeclarationBorder.Visibility = Visibility.Visible;
                    ApplyTransferTabSelection();
                }
            }
        }


        /// <summary>
        /// Highlights whichever of ModeRtn and FunctionRtn is checked with fixed brushes, and
        /// clears the local Background and Foreground of the other so its style values apply again.
        /// If neither is checked, nothing changes.
        /// </summary>
        private void ApplyTransferTabSelection()
        {
            var selectedBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C8E4FF"));
            var selectedForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1890FF"));

            if (ModeRtn.IsChecked == true)
            {
                ModeRtn.Background = selectedBackground;
                ModeRtn.Foreground = selectedForeground;
                FunctionRtn.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
                FunctionRtn.ClearValue(System.Windows.Controls.Control.ForegroundProperty);
            }
            else if (FunctionRtn.IsChecked == true)
            {
                FunctionRtn.Background = selectedBackground;
                FunctionRtn.Foreground = selectedForeground;
                ModeRtn.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
                ModeRtn.ClearValue(System.Windows.Controls.Control.ForegroundProperty);
            }
        }

        /// <summary>
        /// Toggles the device info popup. RadioButtonChecked, Window_MouseDown, DockPanel_MouseDown
        /// and the window buttons collapse it again.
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

        /// <summary>
        /// Forwards to RadioButtonChecked with the sender, which identifies the tab by reference
        /// comparison.
        /// </summary>
        private void InputRadBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
        }

        private void ocrRadBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
        }

        private void meetRadBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
        }

        private void subtitleRadbtn_Checked(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
        }

        /// <summary>
        /// 封装按钮选中事件
        /// </summary>
        /// <param name="Rtn"></param>
        private void RadioButtonChecked(object Rtn)
        {
            // Each branch shows one enabled image and the other three disabled images. For
            // example, OCR shows ocrEnableImg and the disabled images of the input, subtitle and
            // meeting tabs.
            EqCanvas.Visibility = Visibility.Collapsed;
            //语音
            if (Rtn == InputRadBtn)
            {
                // Voice input sets Mode to 0. While connected it shows the disconnect panel, hides
                // the subtitle panel and unchecks the floating subtitle option.
                Mode = 0;
                if (Binput == true)
                {
                    breakConnBorder.Visibility = Visibility.Visible;
                    SubtitleBorder.Visibility = Visibility.Collapsed;
                    subtitleView.floatRtn.IsChecked = false;
                }

                inputEnableImg.Visibility = Visibility.Visible;
                intputNotEnableImg.Visibility = Visibility.Collapsed;
                ocrEnableImg.Visibility = Visibility.Collapsed;
                ocrNoEnableImg.Visibility = Visibility.Visible;
                subEnableImg.Visibility = Visibility.Collapsed;
                subNoEnableImg.Visibility = Visibility.Visible;
                meetRadEnableImg.Visibility = Visibility.Collapsed;
                meetRadNoEnableImg.Visibility = Visibility.Visible;
            }
            //OCR
            if (Rtn == ocrRadBtn)
            {
                inputEnableImg.Visibility = Visibility.Collapsed;
                intputNotEnableImg.Visibility = Visibility.Visible;
                ocrEnableImg.Visibility = Visibility.Visible;
                ocrNoEnableImg.Visibility = Visibility.Collapsed;
                subEnableImg.Visibility = Visibility.Collapsed;
                subNoEnableImg.Visibility = Visibility.Visible;
                meetRadEnableImg.Visibility = Visibility.Collapsed;
                meetRadNoEnableImg.Visibility = Visibility.Visible;

            }

            //现场字幕
            if (Rtn == subtitleRadbtn)
            {
                // Live subtitles set Mode to 1 and, while connected, show SubtitleBorder in place
                // of the disconnect panel.
                Mode = 1;
                if (Binput == true)
                {
                    breakConnBorder.Visibility = Visibility.Collapsed;
                    SubtitleBorder.Visibility = Visibility.Visible;
                }
                inputEnableImg.Visibility = Visibility.Collapsed;
                intputNotEnableImg.Visibility = Visibility.Visible;
                ocrEnableImg.Visibility = Visibility.Collapsed;
                ocrNoEnableImg.Visibility = Visibility.Visible;
                subEnableImg.Visibility = Visibility.Visible;
                subNoEnableImg.Visibility = Visibility.Collapsed;
                meetRadEnableImg.Visibility = Visibility.Collapsed;
                meetRadNoEnableImg.Visibility = Visibility.Visible;
            }

            //会议字幕
            if (Rtn == meetRadBtn)
            {
                // Meeting subtitles also set Mode to 1, but while connected they hide both panels.
                Mode = 1;
                if (Binput == true)
                {
                    breakConnBorder.Visibility = Visibility.Collapsed;
                    SubtitleBorder.Visibility = Visibility.Collapsed;
                }
                inputEnableImg.Visibility = Visibility.Collapsed;
                intputNotEnableImg.Visibility = Visibility.Visible;
                ocrEnableImg.Visibility = Visibility.Collapsed;
                ocrNoEnableImg.Visibility = Visibility.Visible;
                subEnableImg.Visibility = Visibility.Collapsed;
                subNoEnableImg.Visibility = Visibility.Visible;
                meetRadEnableImg.Visibility = Visibility.Visible;
                meetRadNoEnableImg.Visibility = Visibility.Collapsed;
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Enter acts like the connect button, but only while connBtn is enabled, so the same
            // length rule and guard apply.
            if (e.Key == Key.Return)
            {
                if (connBtn.IsEnabled)
                {
                    Conn_OnClick(null, null);
                }

            }
        }

        private void devCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Enables connect only when the trimmed code has more than five characters: "12345"
            // keeps it disabled, "123456" enables it.
            connBtn.IsEnabled = devCode.Text.Trim().Length > 5;
        }


        private string RemoveSpacesAndSymbols(string input)
        {
            // Keeps only characters for which char.IsLetterOrDigit is true, which includes
            // non-ASCII letters and digits. An empty or all-symbol string returns "".
            return new string(input.Where(char.IsLetterOrDigit).ToArray());
        }

        private void inputLab_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hides the placeholder label and moves focus to the input.
            inputLab.Visibility = Visibility.Hidden;
            devCode.Focus();
        }

        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            EqCanvas.Visibility = Visibility.Collapsed;
        }

        //COMBOX输入框文本改变事件
        private void InputComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Refreshes the item list once more than one non-space character is typed. The Return
            // key is left out of the button-state update below.
            if (!string.IsNullOrEmpty(devCode.Text) && devCode.Text.Trim().Length > 1)
            {
                FilterComboBoxItems();
            }

            if (e.Key != Key.Return)
            {
                if (devCode.Text.Trim().Length > 5)
                {
                    connBtn.IsEnabled = true;
                }
                else
                {
                    connBtn.IsEnabled = false;
                }

            }

        }
        //COMBOX输入框下拉框弹开事件，弹开后取消选中并把光标放回文本框内
        private void InputComboBox_DropDownOpened(object sender, System.EventArgs e)
        {
            // Finds the editable text box by its template part name. Select(0, 0) leaves no
            // selection, with the caret at the start; if the template has no such part, the method
            // stops there.
            var textBox = ((System.Windows.Controls.ComboBox)sender).Template.FindName("PART_EditableTextBox", (System.Windows.Controls.ComboBox)sender) as System.Windows.Controls.TextBox;
            textBox?.Select(0, 0); // 将选择取消

            if (textBox == null)
                return;
            textBox.Focus(); //直接定义光标位置
        }

        /// <summary>
        /// 对ComboBox里的选项进行过滤
        /// </summary>
        private void FilterComboBoxItems()
        {
            // Makes every item visible. The cast requires each entry to be a ComboBoxItem, as
            // devCodeCbItem is.
            for (int i = 0; i < devCode.Items.Count; i++)
            {
                ((System.Windows.Controls.ComboBoxItem)devCode.Items[i]).Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The three options are kept mutually exclusive by hand and map to ModeType 0 (original),
        /// 1 (translation) and 2 (both).
        /// </summary>
        private void originalRad_Checked(object sender, RoutedEventArgs e)
        {
            originalChenk.IsChecked = true;
            translateChenk.IsChecked = false;
            bothCheck.IsChecked = false;
            ModeType = 0;
        }

        private void translateRad_Checked(object sender, RoutedEventArgs e)
        {
            originalChenk.IsChecked = false;
            translateChenk.IsChecked = true;
            bothCheck.IsChecked = false;
            ModeType = 1;
        }

        private void botohRad_Checked(object sender, RoutedEventArgs e)
        {
            originalChenk.IsChecked = false;
            translateChenk.IsChecked = false;
            bothCheck.IsChecked = true;
            ModeType = 2;
        }

        private void devCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking the saved item enables connect regardless of length and copies its content
            // into the text. That content is the value Window_Loaded and BreakConnAsync take from
            // SettingLoadModel.lastDevCode.
            connBtn.IsEnabled = true;
            devCode.Text = devCodeCbItem.Content as string;
        }
        #region 处理判断鼠标点击位置

        //点击窗口空余处时隐藏设备信息弹出框
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //当鼠标光标不在设备信息框内时才隐藏
            if (!EqCanvas.IsMouseOver)
            {
                // Collapses the device popup unless the pointer is over it, so clicks inside it
                // keep it open.
                EqCanvas.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region 选择不同的翻译方式 识别目的地语言和方式
        //识别语言的选择
        private void fromCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast expects SelectedValue to be the TranslateModel item itself; fromLan becomes
            // null when nothing is selected.
            fromLan = (TranslateModel)fromCombo.SelectedValue;
        }

        #endregion

        private void AI_Click(object sender, RoutedEventArgs e)
        {
        }

        //设备码只能输入数字
        private void devCode_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Blocks any text input that contains a non-digit: "7" passes, while "a" or "7a" is
            // rejected because the pattern matches anywhere in the text.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void transBtn_Click(object sender, RoutedEventArgs e)
        {
            // The shared static browserView is shown with its title cleared each time.
            browserView.Title = "";
            browserView.Show();
        }
        //目标语言的选择
        private void toCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same cast as the source combo; toLan becomes null when nothing is selected.
            toLan = (TranslateModel)toCombo.SelectedValue;
        }
    }
}
