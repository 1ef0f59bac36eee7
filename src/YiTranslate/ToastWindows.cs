/*
 * Shows short toast messages over the main window using one shared Popup, built once in the static
 * constructor and reused by every Show call. Each call sets the text, positions the popup relative
 * to App.mainWindow, opens it and starts a timer whose tick closes it, so a new toast replaces the
 * visible text. The popup keeps its last placement and offsets between calls. Calls belong on the
 * UI thread, since the timer and controls are created on whichever thread first touches the class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace YiTranslate
{
    public static class ToastWindows
    {
        /// <summary>
        /// Single popup shared by all toasts; StaysOpen false also lets a click outside close it
        /// before the timer does.
        /// </summary>
        private static Popup _popup;
        private static TextBlock _textBlock;
        /// <summary>
        /// Closes the popup when it fires and stops itself, so each start gives one close; Show
        /// sets its interval before starting it.
        /// </summary>
        private static DispatcherTimer _timer;

        static ToastWindows()
        {
            _textBlock = new TextBlock
            {
                Background = new SolidColorBrush(Color.FromArgb(220, 50, 50, 50)),
                Foreground = Brushes.White,
                Padding = new Thickness(15, 8, 15, 8),
                FontSize = 14,
                MaxWidth = 300,
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            var border = new Border
            {
                Child = _textBlock,
                Background = new SolidColorBrush(Color.FromArgb(220, 50, 50, 50)),
                CornerRadius = new CornerRadius(5),
                Effect = new DropShadowEffect
                {
                    Color = Colors.Black,
                    BlurRadius = 10,
                    Opacity = 0.3
                }
            };

            _popup = new Popup
            {
                Child = border,
                Placement = PlacementMode.Center,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Fade,
                StaysOpen = false
            };

            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            _timer.Tick += (s, e) =>
            {
                _popup.IsOpen = false;
                _timer.Stop();
            };
        }

        /// <summary>
        /// 显示toast提示
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="durationSeconds">显示持续时间(秒)</param>
        /// <param name="placement">位置: "center"(默认), "top", "bottom", "topleft", "topright", "bottomleft", "bottomright"</param>
        public static void Show(string message, double durationSeconds = 2, string placement = "center")
        {
            // Throws when the main window is not set, since every placement is computed against
            // it.
            if (App.mainWindow == null)
            {
                throw new InvalidOperationException("请先调用Initialize方法初始化主窗口");
            }

            _textBlock.Text = message;
            _popup.PlacementTarget = App.mainWindow;

            // A null placement throws here, while an unrecognized string matches no case and
            // leaves the previous placement and offsets in effect.
            switch (placement.ToLower())
            {
                case "center":
                    // Center and plain top/bottom do not reset the offsets, so values set by a
                    // corner case or the offset overload carry over.
                    _popup.Placement = PlacementMode.Center;
                    break;
                case "top":
                    _popup.Placement = PlacementMode.Top;
                    break;
                case "bottom":
                    _popup.Placement = PlacementMode.Bottom;
                    break;
                case "topleft":
                    _popup.Placement = PlacementMode.Top;
                    _popup.HorizontalOffset = 10;
                    _popup.VerticalOffset = 10;
                    break;
                case "topright":
                    _popup.Placement = PlacementMode.Top;
                    // Offset from the left by the window width minus 320: on an 800-wide window
                    // the toast starts 480 in.
                    _popup.HorizontalOffset = App.mainWindow.ActualWidth - 320;
                    _popup.VerticalOffset = 10;
                    break;
                case "bottomleft":
                    // Relative to the window's top-left: on a 600-high window the toast's top is
                    // 500 down, 100 above the bottom edge.
                    _popup.Placement = PlacementMode.Relative;
                    _popup.HorizontalOffset = 10;
                    _popup.VerticalOffset = App.mainWindow.ActualHeight - 100;
                    break;
                case "bottomright":
                    _popup.Placement = PlacementMode.Relative;
                    _popup.HorizontalOffset = App.mainWindow.ActualWidth - 320;
                    _popup.VerticalOffset = App.mainWindow.ActualHeight - 100;
                    break;
            }

            _popup.IsOpen = true;
            // The interval is set from durationSeconds on every call, so the default of 2 applies
            // only when the caller passes nothing.
            _timer.Interval = TimeSpan.FromSeconds(durationSeconds);
            _timer.Start();
        }

        /// <summary>
        /// 显示toast提示到主窗口的指定位置
        /// </summary>
        /// <param name="message">提示文本</param>
        /// <param name="durationSeconds">显示持续时间(秒)</param>
        /// <param name="horizontalOffset">水平偏移(从主窗口左侧开始)</param>
        /// <param name="verticalOffset">垂直偏移(从主窗口顶部开始)</param>
        public static void Show(string message, double durationSeconds, double horizontalOffset, double verticalOffset)
        {
            if (App.mainWindow == null)
            {
                throw new InvalidOperationException("请先调用Initialize方法初始化主窗口");
            }

            _textBlock.Text = message;
            _popup.PlacementTarget = App.mainWindow;
            
            // 相对主窗口左上角的偏移量定位
            _popup.Placement = PlacementMode.Relative;
            _popup.HorizontalOffset = horizontalOffset;
            _popup.VerticalOffset = verticalOffset;

            _popup.IsOpen = true;
            _timer.Interval = TimeSpan.FromSeconds(durationSeconds);
            _timer.Start();
        }
    }
}
