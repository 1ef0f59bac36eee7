using System;
using System.Configuration;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace YiTranslate.Views
{
    /// <summary>
    /// Hosts the meeting web page (appSetting MeetUrl). The page calls CSharpMethods as the host
    /// object "csharp"; the program tells the page about login, logout and files by web messages.
    /// </summary>
    public partial class MeetingView : UserControl
    {
        public MeetingView()
        {
            InitializeComponent();
            // A change of the interface language reloads the page.
            VoiceSettingView.BrowserRefreshEvent += WebViewRefresh;
            InitWebViewAsync();
        }

        private async void InitWebViewAsync()
        {
            try
            {
                await webView.EnsureCoreWebView2Async();
                webView.CoreWebView2.AddHostObjectToScript("csharp", new CSharpMethods());
                // A message posted just before a reload lands in the page being unloaded, so every
                // newly loaded page is told the sign-in state again.
                webView.CoreWebView2.NavigationCompleted += (sender, e) =>
                {
                    if (App.IfLogin)
                        NotifyJavaScriptToLogin(App.LoginToken);
                };
                webView.Source = new Uri(ConfigurationManager.AppSettings["MeetUrl"]);
            }
            catch (Exception exception)
            {
                MyConsole.WriteLine("MeetingView 初始化异常: " + exception.Message);
            }
        }

        // Messages sent before the web view is ready are dropped.
        private void PostMessage(JObject message)
        {
            webView.CoreWebView2?.PostWebMessageAsJson(message.ToString(Formatting.None));
        }

        public void NotifyJavaScriptToLogin(string token)
        {
            PostMessage(new JObject { ["type"] = "login", ["token"] = token });
        }

        public void NotifyJavaScriptToLogOut()
        {
            PostMessage(new JObject { ["type"] = "logout" });
        }

        /// <summary>
        /// Tells the page that a transcription has finished.
        /// </summary>
        public void NotifyJavaScript()
        {
            PostMessage(new JObject { ["type"] = "notify" });
        }

        public void WebViewToPcGoToSearchFile(string uuid)
        {
            PostMessage(new JObject { ["type"] = "goToSearchFile", ["uuid"] = uuid });
        }

        public void WebViewRefresh()
        {
            webView.CoreWebView2?.Reload();
        }
    }
}
