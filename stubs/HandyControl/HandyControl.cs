// A stand-in for the HandyControl WPF control library: the few controls YiTranslate uses, plain, no styles.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using HandyControl.Data;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Data
{
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info) { Info = info; }

        public T Info { get; set; }
    }
}

namespace HandyControl.Controls
{
    public class TextBox : System.Windows.Controls.TextBox { }

    /// <summary>A text box that raises SearchStarted with its text on Enter.</summary>
    public class SearchBar : System.Windows.Controls.TextBox
    {
        public event EventHandler<FunctionEventArgs<string>> SearchStarted;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Only Enter starts a search here, and SearchStarted is a plain CLR event; in
            // HandyControl it is a routed event that the bar's search button also raises.
            if (e.Key == Key.Enter) SearchStarted?.Invoke(this, new FunctionEventArgs<string>(Text));
        }
    }

    /// <summary>Shows a message in a small window that closes itself after a few seconds (token is ignored).</summary>
    public static class Growl
    {
        public static void Success(string message, string token) => Show(message);
        public static void Info(string message, string token) => Show(message);
        public static void Warning(string message, string token) => Show(message);
        public static void Error(string message, string token) => Show(message);

        private static void Show(string message)
        {
            var window = new Window
            {
                Content = new TextBlock { Text = message, Margin = new Thickness(16), MaxWidth = 360, TextWrapping = TextWrapping.Wrap },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += (s, e) => { timer.Stop(); window.Close(); };
            window.Show();
            timer.Start();
        }
    }
}
