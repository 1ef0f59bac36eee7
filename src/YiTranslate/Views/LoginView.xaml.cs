/*
 * Runs the login panel, which offers QR-code login and phone-number login with a verification
 * code. Assigning GetQRcode raises StartPollingEvent, and OnQRCodeStateChange, subscribed in the
 * constructor, then polls that code's state until it is confirmed, cancelled or invalid; a newer
 * code makes older loops stop. Both login paths store App.LoginToken, set App.IfLogin and call
 * LoginSuccessAsync, which hides this view, loads the user's profile and refreshes the record
 * views. A one-second DispatcherTimer drives the 60-second countdown on the get-code button, while
 * the checkbox, text and Enter-key handlers decide when login is allowed.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace YiTranslate.Views
{
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Mirrors AgreeCheck so the text-change handlers can test the agreement without reading
        /// the checkbox.
        /// </summary>
        bool agreeBool = false;
        private string qrCode;
        public event Action<string> StartPollingEvent;
        /// <summary>
        /// The code is stored before the event is raised, so the new loop and all older loops
        /// compare against it; assigning the same value again still starts another loop.
        /// </summary>
        public string GetQRcode
        {
            get { return qrCode; }
            set
            {
                qrCode = value;
                StartPollingEvent?.Invoke(GetQRcode); // 使用事件触发轮询
            }
        }

        private WebServices webServices = new WebServices();
        private DispatcherTimer _countdownTimer; // 定时器（UI线程触发）
        private int _remainingSeconds = 60; // 初始倒计时时间

        public LoginView()
        {
            InitializeComponent();
            InitializeTimer(); // 初始化定时器

            // Subscribed before the first code is requested so that code gets polled; the request
            // below is not awaited, so the view appears before the image arrives.
            StartPollingEvent += OnQRCodeStateChange;

            //添加二维码
            _ = AddQRCodeAsync();
        }

        

        //查看登录二维码
        public async Task AddQRCodeAsync()
        {
            // The overlay and image are reset before the request; a null reply leaves the previous
            // image and code in place.
            ScanSucceedBorder.Visibility = Visibility.Hidden;
            QRCodeImg.Visibility = Visibility.Visible;
            JObject jsonObject = await webServices.GetLoginQRCode();
            if (jsonObject != null)
            {
                if (jsonObject["data"].SelectToken("codeImage") != null)
                {
                    // The code is assigned before the image is decoded, so polling starts first; a
                    // reply without data.codeImage changes nothing.
                    GetQRcode = jsonObject["data"]["qrCode"].ToString();
                    QRCodeImg.Source = Tool.Base64ToBitmapImage(jsonObject["data"]["codeImage"].ToString());
                }
            }
        }
        //登录成功后判断
        private async Task LoginSuccessAsync()
        {
            // The meeting view gets the new token and reloads, then this view hides and whichever
            // of the record or meeting views has its radio button checked is shown.
            App.mainWindow.meetView.NotifyJavaScriptToLogin(App.LoginToken);
            App.mainWindow.meetView.WebViewRefresh();
            this.Visibility = Visibility.Hidden;
            if (App.mainWindow.recordRadBtn.IsChecked == true) { App.mainWindow.recordView.Visibility = Visibility.Visible; }
            if (App.mainWindow.meetRadBtn.IsChecked == true) { App.mainWindow.meetView.Visibility = Visibility.Visible; }
            WebServices webServices = new WebServices();
            JObject jsonObject = await webServices.GetUsetInfoAsync();//获取用户ID
            // A missing response or a missing errCode ends here like any other error code.
            if (jsonObject?["errCode"]?.ToString() != "0")
            {
                return;
            }

            // The profile fills both the record view and the audio window, which is created on
            // first login and reused afterwards.
            SettingLoadModel.UserId = jsonObject["data"]["user_id"].ToString();//存储UserID
            if (App.audioView == null) { App.audioView = new AudioView(); }
            App.mainWindow.recordView.FilePathLoaded();
            App.mainWindow.recordView.UserText.Text = jsonObject["data"]["nickname"].ToString();
            App.audioView.UserText.Text = jsonObject["data"]["nickname"].ToString();
            App.audioView.PointsText.Text = jsonObject["data"]["points"].ToString();
            App.audioView.MinuteText.Text = jsonObject["data"]["available_surplus_minute"].ToString();

            App.audioView.Show();
            App.audioView.Activate();
            
            App.mainWindow.recordView.ContentStkPanel.Visibility = Visibility.Hidden; // 隐藏音频内容
            App.mainWindow.recordView.TransferingStkPanel.Visibility = Visibility.Hidden; // 隐藏"正在生成记录"
            App.mainWindow.recordView.TopTextBlk.Visibility = Visibility.Hidden; // 隐藏"录音"标签
            App.mainWindow.recordView.FileInfoWrap.Visibility = Visibility.Hidden; // 隐藏文件信息
            App.mainWindow.recordView.ContentStkPanel.Visibility = Visibility.Hidden; // 隐藏"音频内容"
            App.mainWindow.recordView.TrasferStkPanel.Visibility = Visibility.Hidden; // 隐藏"正在翻译"
            App.mainWindow.recordView.OffLineStkPanel.Visibility = Visibility.Hidden; // 隐藏离线内容
            App.mainWindow.recordView.UploadBorder.Visibility = Visibility.Hidden; // 隐藏"上传"按钮
            
            //读取用户文件、回收站文件和离线语言列表
            await App.mainWindow.recordView.ReadUserFileAsync();
            // Each read is awaited before the next starts: user files, then recycled files, then
            // the offline language list.
            await App.mainWindow.recordView.ReadRecycleFileAsync();

            await App.mainWindow.recordView.ReadOfflineLanguageList();
        }
        //验证码登录
        private async void CodeLogin()
        {
            // Async void, so callers return before the reply. A null reply does nothing; errCode
            // "0" with data.token logs in, errCode "0" without a token does nothing, and any other
            // errCode shows a modal failure dialog.
            string phoneNumber = PhoneTextBlk.Text;
            string codeNumber = CodeTextBlk.Text;
            JObject loginReply = await webServices.PhoneNumLogin(phoneNumber, codeNumber);
            if (loginReply != null)
            {
                if (loginReply["errCode"].ToString() == "0")
                {
                    JToken dataItem = loginReply["data"];
                    if (dataItem.SelectToken("token") != null)
                    {
                        App.LoginToken = dataItem["token"].ToString();
                        App.IfLogin = true;
                        await LoginSuccessAsync();
                    }
                }
                else
                {
                    // The dialog shows only its confirm button, set to width 239 with the SURE
                    // resource text; ShowDialog blocks until it closes.
                    DialogView dialogView = new DialogView("登录失败，请重试。");
                    dialogView.Owner = App.mainWindow;
                    dialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialogView.cancelBtn.Visibility = Visibility.Hidden;
                    dialogView.verifyBtn.Width = 239;
                    dialogView.verifyBtn.Content = Application.Current.TryFindResource("SURE") as String;
                    dialogView.ShowDialog();
                }
            }
        }
        //获取验证码
        private async void GetLoginCode()
        {
            string phoneNumber = PhoneTextBlk.Text;
            // Only an 11-digit number asks for a code, and only then does GetCodeBtn_Click start
            // the countdown.
            if (phoneNumber.Length == 11)
            {
                await webServices.GetPhoneNumLoginCode(phoneNumber);
            }
        }

        /// <summary>
        /// One loop runs per assigned code; each round is a state request plus an 800 ms wait, so a
        /// 200 ms request polls about once a second. Awaits resume on the UI thread, so the cases
        /// update controls directly.
        /// </summary>
        public async void OnQRCodeStateChange(string QRCode)
        {
            bool shouldContinue = true;

            while (shouldContinue)
            {
                try
                {
                    var stateReply = await webServices.GetQRCodeState(QRCode);
                    await Task.Delay(800);
                    // A refresh has replaced this code, so its states no longer belong on screen.
                    if (QRCode != qrCode) break;
                    // A null reply or one without data.qrCodeState skips the switch and simply
                    // polls again.
                    if (stateReply != null)
                    {
                        if (stateReply["data"]?.SelectToken("qrCodeState") != null)
                        {
                            string state = stateReply["data"]["qrCodeState"]?.ToString();

                            // A break here leaves only the switch; the loop ends through
                            // shouldContinue turning false, the stale-code check above, or the
                            // exception handler.
                            switch (state)
                            {
                                case "OK"://登录成功

                                    Console.WriteLine("状态为OK");
                                    // Without a token from this exchange the used code is shown as
                                    // invalid, so the user can refresh it, and no login happens.
                                    var jsonObject = await webServices.GetLoginToken(stateReply["data"]["appLoginVo"]["accessToken"]?.ToString());
                                    string token = jsonObject?.SelectToken("data.token")?.ToString();
                                    // Cleared before the token check so both the failure and the
                                    // success path end the loop.
                                    shouldContinue = false;
                                    if (string.IsNullOrEmpty(token))
                                    {
                                        InvalidBorder.Visibility = Visibility.Visible;
                                        break;
                                    }
                                    Console.WriteLine("登录成功");
                                    App.LoginToken = token;
                                    App.IfLogin = true;
                                    await LoginSuccessAsync();
                                    break;

                                case "CANCEL":
                                    Console.WriteLine("状态为CANCEL");
                                    shouldContinue = false;
                                    break;

                                case "INVALID":
                                    Console.WriteLine("状态为INVALID");
                                    InvalidBorder.Visibility = Visibility.Visible; // 显示二维码失效提示
                                    shouldContinue = false; // 停止轮询线程
                                    break;

                                case "NEW":
                                    // NEW and SCAN keep the loop running: SCAN swaps the image for
                                    // the scan-succeeded overlay, and NEW hides that overlay
                                    // again.
                                    Console.WriteLine("状态为NEW");
                                    ScanSucceedBorder.Visibility = Visibility.Hidden; // 隐藏扫码成功提示
                                    break;

                                case "SCAN":
                                    QRCodeImg.Visibility = Visibility.Hidden; // 隐藏二维码
                                    ScanSucceedBorder.Visibility = Visibility.Visible; // 显示扫码成功提示
                                    Console.WriteLine("状态为SCAN");
                                    break;

                                default:
                                    // An unrecognised state keeps polling, the same as a null
                                    // reply.
                                    Console.WriteLine("未知状态: " + state);
                                    continue;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from a request or the token exchange ends this loop; polling
                    // resumes only when a new code is assigned, as the refresh button does.
                    Console.WriteLine("查询二维码状态出错: " + ex.Message);
                    shouldContinue = false;
                }
            }

            Console.WriteLine("二维码状态轮询结束");
        }

        public void StopCountdown()
        {
            // The button text is left as is; on the final tick UpdateButtonText has already set
            // the get_code text.
            _countdownTimer.Stop();
            GetCodeBtn.IsEnabled = true;
        }

        #region 输入框检测(CheckBox, TextChanged, KeyDown)

        //只允许数字
        private void NumberOnlyTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 检查输入的字符是否是数字
            if (!char.IsDigit(e.Text, e.Text.Length - 1))
            {
                // Only the last character of the composed text is tested; marking the event
                // handled drops the input before it reaches the box.
                e.Handled = true; // 如果不是数字，设置 Handled 为 true 以阻止输入
            }
        }

        // 处理粘贴事件
        private void NumberOnlyTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted text must be all ASCII digits: "13800" passes, while "138 00", "138a" and an
            // empty string are rejected; non-text data is always refused.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
        // 验证文本是否全部是数字
        private bool IsTextAllowed(string text)
        {
            return Regex.IsMatch(text, "^[0-9]+$");
        }
        // 切换到扫码登录方式
        private void CutQRLoginBtn_Click(object sender, RoutedEventArgs e)
        {
            // 切换面板显示，隐藏验证码登录面板，显示二维码登录面板
            PhoneLoginStkPanel.Visibility = Visibility.Hidden;
            CodeStkPanel.Visibility = Visibility.Visible;
        }
        // 倒计时定时器逻辑
        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            // Starting from 60, the sixtieth tick reaches 0, so the button shows the get_code text
            // and is enabled again.
            _remainingSeconds--; // 每次倒计时减少1秒
            UpdateButtonText();

            if (_remainingSeconds <= 0)
            {
                StopCountdown(); // 停止倒计时
            }
        }
        // 启动倒计时
        private void StartCountdown()
        {
            // Resetting to 60 restarts the full count; the disabled button blocks another request
            // meanwhile, and the immediate text update shows the 60 without waiting a second for
            // the first tick.
            _remainingSeconds = 60; // 重置为60秒
            GetCodeBtn.IsEnabled = false;  // 禁止按钮点击
            _countdownTimer.Start(); // 启动定时器
            UpdateButtonText(); // 初始化按钮文字
        }

        // 更新按钮文字
        private void UpdateButtonText()
        {
            if (_remainingSeconds > 0)
            {
                // With 45 seconds left this reads "45S" followed by the refresh resource text.
                GetCodeBtn.Content = string.Format("{0}S{1}", _remainingSeconds, Application.Current.TryFindResource("refresh") as String);
            }
            else
            {
                GetCodeBtn.Content = Application.Current.TryFindResource("get_code") as String;
            }
        }

        // 初始化定时器
        private void InitializeTimer()
        {
            // Tick runs on the UI thread, so the handler can touch GetCodeBtn directly; the timer
            // must exist before StartCountdown or StopCountdown runs.
            _countdownTimer = new DispatcherTimer();
            _countdownTimer.Interval = TimeSpan.FromSeconds(1); // 每秒触发
            _countdownTimer.Tick += CountdownTimer_Tick; // 绑定定时器触发事件
        }

        // 获取验证码按钮
        private void GetCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            // GetLoginCode is not awaited and its reply is not read, so the countdown starts at
            // once for any 11-character number, whatever the request returns.
            GetLoginCode();
            if (PhoneTextBlk.Text.Length == 11)
            {
                StartCountdown();
            }
        }
        // 登录按钮
        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            CodeLogin();
        }

        // 切换到验证码登录
        private void CutLoginBtn_Click(object sender, RoutedEventArgs e)
        {
            PhoneLoginStkPanel.Visibility = Visibility.Visible;
            CodeStkPanel.Visibility = Visibility.Hidden;
        }
        //刷新按钮
        public async void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            //添加二维码
            await AddQRCodeAsync();
            ScanSucceedBorder.Visibility = Visibility.Hidden;
            InvalidBorder.Visibility = Visibility.Hidden;
            QRCodeImg.Visibility = Visibility.Visible;
        }

        //CheckBox
        private void AgreeCheck_Click(object sender, RoutedEventArgs e)
        {
            // The same rule holds in all three handlers: login is enabled only when the box is
            // checked and both fields hold at least one character.
            this.agreeBool = this.AgreeCheck.IsChecked.Value;
            if (agreeBool == true && PhoneTextBlk.Text.Length > 0 && CodeTextBlk.Text.Length > 0)
            {
                LoginBtn.IsEnabled = true;
            }
            else
            {
                LoginBtn.IsEnabled = false;
            }
        }
        // 电话号码
        private void PhoneTextBlk_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (agreeBool == true && PhoneTextBlk.Text.Length > 0 && CodeTextBlk.Text.Length > 0)
            {
                LoginBtn.IsEnabled = true;
            }
            else
            {
                LoginBtn.IsEnabled = false;
            }
        }
        //验证码
        private void CodeTextBlk_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (agreeBool == true && PhoneTextBlk.Text.Length > 0 && CodeTextBlk.Text.Length > 0)
            {
                LoginBtn.IsEnabled = true;
            }
            else
            {
                LoginBtn.IsEnabled = false;
            }
        }
        //回车键登录
        private void PhoneTextBlk_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in either field goes through HandleEnterKey.
            if (e.Key == Key.Return)
            {
                HandleEnterKey();
            }
        }
        //回车键登录
        private void CodeTextBlk_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                HandleEnterKey();
            }
        }

        private void HandleEnterKey()
        {
            // Trimmed values are checked, so a field of only spaces gets a toast here even though
            // its untrimmed length enabled the button.
            string phoneNumber = PhoneTextBlk.Text.Trim();
            string code = CodeTextBlk.Text.Trim();

            if (string.IsNullOrEmpty(phoneNumber))
            {
                ToastWindows.Show("请输入用户名", 2, 280, 300);
                PhoneTextBlk.Focus();
                return;
            }

            if (string.IsNullOrEmpty(code))
            {
                ToastWindows.Show("请输入验证码", 2, 280, 320);
                CodeTextBlk.Focus();
                return;
            }

            // 表单验证通过，执行登录逻辑
            if (LoginBtn.IsEnabled == true)
            {
                // Testing LoginBtn.IsEnabled reuses the agreement and non-empty rule set by the
                // handlers above.
                CodeLogin();
            }
        }
        private void AgreeBtn_Click(object sender, RoutedEventArgs e)
        {
            UserAgreementView userAgreementView;
            // Area "CN" picks the Chinese page and title; any other value, null included, gets the
            // English ones.
            if (SettingLoadModel.Area == "CN")
            {
                userAgreementView = new UserAgreementView("https://www.vendor.example/html/app/pc/cn/useragreement.html", "用户协议");
            }
            else
            {
                userAgreementView = new UserAgreementView("https://www.vendor.example/html/app/pc/en/useragreement.html", "User Agreement");
            }

            // Opened as a modal owned by the application's main window and centred on it;
            // PrivacyBtn_Click repeats this pattern for the privacy pages.
            userAgreementView.Owner = Application.Current.MainWindow;
            userAgreementView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            userAgreementView.ShowDialog();
        }

        private void PrivacyBtn_Click(object sender, RoutedEventArgs e)
        {
            UserAgreementView userAgreementView;
            if (SettingLoadModel.Area == "CN")
            {
                userAgreementView = new UserAgreementView("https://www.vendor.example/html/app/pc/cn/privacy.html", "隐私政策");
            }
            else
            {
                userAgreementView = new UserAgreementView("https://www.vendor.example/html/app/pc/en/privacy.html", "Privacy Policy");
            }

            userAgreementView.Owner = Application.Current.MainWindow;
            userAgreementView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            userAgreementView.ShowDialog();
        }
        #endregion
    }
}
