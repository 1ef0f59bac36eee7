/*
 * Exposes methods to a COM client through an automatically generated dual interface, and most of
 * them return constant or computed values. LoginAsync and LogoutAsync change the static login
 * state on App. They then update the audio view and the main window through the WPF dispatcher,
 * because those controls belong to the UI thread. LoginAsync saves the token and settings before
 * it requests user info, and it stores the user id before any UI update.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;

namespace YiTranslate
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class CSharpMethods
    {
        public string Hello(string name)
        {
            return $"Hello {name} from C#!";
        }

        public int Add(int a, int b)
        {
            return a + b;
        }

        /// <summary>
        /// Waits one second without blocking, then upper-cases the input using the current culture:
        /// "abc" yields "Processed: ABC". A null input throws only after the delay.
        /// </summary>
        public async Task<string> ProcessAsync(string input)
        {
            await Task.Delay(1000);
            return $"Processed: {input.ToUpper()}";
        }

        public async Task<string> LoginAsync(string loginToken)
        {
            WebServices webServices = new WebServices();

            App.LoginToken = loginToken;
            SettingLoad.SettingSave();
            JObject userInfo = await webServices.GetUsetInfoAsync();
            // A response without data or data.user_id throws here, before any UI is touched.
            SettingLoadModel.UserId = userInfo["data"]["user_id"].ToString();
            // Awaiting the dispatcher operation means "success" returns only after the labels are
            // filled and the view is shown. A missing nickname, points or minute field throws
            // inside the dispatcher delegate.
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //登录用户信息
                App.audioView.UserText.Text = userInfo["data"]["nickname"].ToString();
                App.audioView.PointsText.Text = userInfo["data"]["points"].ToString();
                App.audioView.MinuteText.Text = userInfo["data"]["available_surplus_minute"].ToString();
                App.audioView.Show();
            }));

            return "success";
        }

        public async Task<string> LogoutAsync()
        {
            App.LoginToken = null;
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                App.audioView.UserText.Text = "";
                App.audioView.PointsText.Text = "0";
                App.audioView.MinuteText.Text = "0";
                App.audioView.Hide();
                //显示登录视图
                App.mainWindow.meetView.Visibility = Visibility.Hidden;
                App.mainWindow.recordView.Visibility = Visibility.Hidden;
                App.mainWindow.loginView.Visibility = Visibility.Visible;
                App.LoginToken = null;
                App.IfLogin = false;
                //刷新二维码
                await App.mainWindow.loginView.AddQRCodeAsync();
            }));

            return "success";
        }

        /// <summary>
        /// Only Id comes from the argument. The other fields are fixed, and CreatedAt is the local
        /// time of the call.
        /// </summary>
        public UserInfo GetUserInfo(int id)
        {
            return new UserInfo
            {
                Id = id,
                Name = "John Doe",
                Email = "john@example.com",
                CreatedAt = DateTime.Now
            };
        }

        public void ShowMessage(string message)
        {
            MessageBox.Show(message, "来自 JavaScript 的消息");
        }

        public string Version => "1.0.0";

        /// <summary>
        /// The exception is thrown and caught inside the method, so the caller gets the string
        /// "Error: " plus its message rather than an exception.
        /// </summary>
        public string ProcessWithException()
        {
            try
            {
                throw new InvalidOperationException("测试异常");
            }
            catch (Exception ex)
            {
                return $"Error: {ex.Message}";
            }
        }
    }
}
