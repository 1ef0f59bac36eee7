/*
 * Registers one global hot key for screenshot OCR. When it fires, the code grabs the monitor under
 * the mouse, lets the user drag a rectangle over a full-screen copy of it, and hands the crop to
 * the main window for OCR and translation. MainRegisterHotKey registers the key and hooks a
 * window's message loop once per handle, and WndProc turns the matching WM_HOTKEY into
 * OpenWindowAtMouseScreen. CaptureScreen and SelectArea do the pixel work, and LogoutHook undoes
 * both the registration and the hook. The static capturing flag keeps a second press from starting
 * another capture while one is open.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using YiTranslate.Views;

namespace YiTranslate
{
    /// <summary>
    /// 截图识字全局快捷键与框选截图
    /// </summary>
    public static class HotKeyHelper
    {
        private const int WM_HOTKEY = 0x0312;
        private const uint MOD_ALT = 0x0001;
        private const uint MOD_CONTROL = 0x0002;
        private const uint MOD_SHIFT = 0x0004;

        // 已挂接消息钩子的窗口
        private static readonly HashSet<IntPtr> hookedWindows = new HashSet<IntPtr>();
        /// <summary>
        /// True from the start of a capture until the selection window has closed and the main
        /// window is back; calls made meanwhile return at once.
        /// </summary>
        private static bool capturing;

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 按设置注册（或重新注册）截图快捷键
        /// </summary>
        public static void MainRegisterHotKey(IntPtr hwnd)
        {
            uint modifiers;
            // OcrKeyItem picks the modifiers: 0 is Ctrl+Shift, 1 is Ctrl+Alt, and any other value
            // is plain Ctrl.
            switch (SettingLoad.OcrKeyItem)
            {
                case 0:
                    modifiers = MOD_CONTROL | MOD_SHIFT;
                    break;
                case 1:
                    modifiers = MOD_CONTROL | MOD_ALT;
                    break;
                default:
                    modifiers = MOD_CONTROL;
                    break;
            }
            // The WPF Key from settings is converted to the Win32 virtual-key code RegisterHotKey
            // expects.
            uint key = (uint)KeyInterop.VirtualKeyFromKey(SettingLoad.GetHotKey(SettingLoad.OcrLetKeyItem));
            // Unregistering first makes this a re-registration: the old combination for this id
            // stops firing before the new one is set up after a settings change.
            UnregisterHotKey(hwnd, SetView.HotkeyId);
            // A failure, for example when another program already owns the combination, is only
            // logged, and the hook below is still attached.
            if (!RegisterHotKey(hwnd, SetView.HotkeyId, modifiers, key))
            {
                MyConsole.WriteLine("快捷键注册失败: " + SettingLoad.GetWindowKeyText(SettingLoad.OcrKeyItem) + "+" + SettingLoad.GetHotKey(SettingLoad.OcrLetKeyItem));
            }
            // HashSet.Add returns false for a handle already hooked, so repeated calls add WndProc
            // only once and one key press never starts two captures.
            if (hookedWindows.Add(hwnd))
            {
                HwndSource.FromHwnd(hwnd).AddHook(WndProc);
            }
        }

        /// <summary>
        /// 注销快捷键和消息钩子
        /// </summary>
        public static void LogoutHook(IntPtr hwnd)
        {
            UnregisterHotKey(hwnd, SetView.HotkeyId);
            // The hook is removed only if this class added it; FromHwnd can return null once the
            // window has no HwndSource, hence the null check.
            if (hookedWindows.Remove(hwnd))
            {
                HwndSource.FromHwnd(hwnd)?.RemoveHook(WndProc);
            }
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // wParam carries the id of the hot key that fired, so other hot keys on the same
            // window pass through unhandled.
            if (msg == WM_HOTKEY && wParam.ToInt32() == SetView.HotkeyId)
            {
                handled = true;
                // The capture is started fire-and-forget so the message hook returns immediately;
                // the Task is discarded.
                _ = OpenWindowAtMouseScreen();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 截取鼠标所在屏幕，框选区域后识字并翻译
        /// </summary>
        public static async Task OpenWindowAtMouseScreen()
        {
            if (capturing)
                return;
            capturing = true;
            // The main window is hidden only when the setting asks for it and the window is
            // visible, keeping it out of the screenshot; the same flag decides whether it is shown
            // again.
            bool hide = SettingLoadModel.ScreenHide && App.mainWindow.IsVisible;
            BitmapSource crop;
            try
            {
                if (hide)
                {
                    App.mainWindow.Hide();
                    // 等窗口从屏幕上消失再截图
                    await Task.Delay(300);
                }
                // Only the monitor containing the cursor is captured; Bounds is in physical pixels
                // of the virtual screen, so a monitor left of the primary one has a negative X.
                System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position).Bounds;
                crop = await SelectArea(CaptureScreen(bounds), bounds);
            }
            finally
            {
                // Runs even if capture or selection throws, so the window always comes back and
                // the flag is always cleared.
                if (hide)
                {
                    App.mainWindow.Show();
                }
                capturing = false;
            }
            // A null crop means the selection window closed without a selection, for example after
            // Esc.
            if (crop == null)
                return;
            // The crop is shown in the screenshot view and its tab is selected, then OCR runs and
            // the recognized text is translated, in that order.
            App.mainWindow.screenshotView.Img.Source = crop;
            App.mainWindow.ocrRadBtn.IsChecked = true;
            await App.mainWindow.screenshotView.ToOcr(crop);
            await App.mainWindow.screenshotView.ToTranAsync();
        }

        private static BitmapSource CaptureScreen(System.Drawing.Rectangle bounds)
        {
            // CopyFromScreen copies the on-screen pixels of the bounds to the bitmap's origin at
            // full size.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bounds.Width, bounds.Height))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
                }
                // GetHbitmap creates a GDI object the managed Bitmap does not own, so it is freed
                // with DeleteObject in the finally.
                IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // Freezing makes the source read-only and usable from other threads.
                    source.Freeze();
                    return source;
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
        }

        /// <summary>
        /// 全屏无边框窗口显示截图，拖出矩形后返回裁剪图；Esc 取消返回 null
        /// </summary>
        private static Task<BitmapSource> SelectArea(BitmapSource screen, System.Drawing.Rectangle bounds)
        {
            // The task completes when the window closes, with the crop after a valid drag or with
            // null otherwise; TrySetResult lets the later Closed call do nothing once a crop is
            // set.
            TaskCompletionSource<BitmapSource> result = new TaskCompletionSource<BitmapSource>();
            // 屏幕坐标是物理像素，窗口位置用 WPF 单位
            double dpi = Tool.GetDpiFor();
            Rectangle selection = new Rectangle
            {
                Stroke = Brushes.DeepSkyBlue,
                StrokeThickness = 1,
                Fill = new SolidColorBrush(Color.FromArgb(40, 0, 120, 215))
            };
            Canvas canvas = new Canvas { Background = new ImageBrush(screen) };
            canvas.Children.Add(selection);
            // Window geometry is the monitor bounds divided by the system scale; for example, a
            // 3840-pixel-wide monitor at dpi 1.5 gives Width 2560, so the window exactly covers
            // it.
            Window window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Cursor = Cursors.Cross,
                Left = bounds.X / dpi,
                Top = bounds.Y / dpi,
                Width = bounds.Width / dpi,
                Height = bounds.Height / dpi,
                Content = canvas
            };
            Point start = new Point();
            bool dragging = false;
            // Positions are clamped to the canvas, so dragging beyond the window still yields a
            // rectangle inside the screenshot; for example, X -20 becomes 0.
            Func<MouseEventArgs, Point> position = e =>
            {
                Point p = e.GetPosition(canvas);
                return new Point(Math.Max(0, Math.Min(p.X, canvas.ActualWidth)), Math.Max(0, Math.Min(p.Y, canvas.ActualHeight)));
            };
            canvas.MouseLeftButtonDown += (s, e) =>
            {
                start = position(e);
                dragging = true;
                // Capturing the mouse keeps move and up events coming to the canvas while the
                // pointer is outside it.
                canvas.CaptureMouse();
            };
            canvas.MouseMove += (s, e) =>
            {
                if (!dragging)
                    return;
                Point p = position(e);
                // Left and top take the smaller coordinate and the size takes the absolute
                // difference, so a drag in any direction draws a proper rectangle.
                Canvas.SetLeft(selection, Math.Min(start.X, p.X));
                Canvas.SetTop(selection, Math.Min(start.Y, p.Y));
                selection.Width = Math.Abs(p.X - start.X);
                selection.Height = Math.Abs(p.Y - start.Y);
            };
            canvas.MouseLeftButtonUp += (s, e) =>
            {
                if (!dragging)
                    return;
                dragging = false;
                canvas.ReleaseMouseCapture();
                Point p = position(e);
                // WPF 单位换算回截图像素
                double scaleX = screen.PixelWidth / canvas.ActualWidth;
                double scaleY = screen.PixelHeight / canvas.ActualHeight;
                // For example, a canvas 2560 units wide over a 3840-pixel screenshot gives scaleX
                // 1.5, so a drag from 100 to 300 becomes X 150, Width 300; the int casts truncate.
                Int32Rect area = new Int32Rect((int)(Math.Min(start.X, p.X) * scaleX), (int)(Math.Min(start.Y, p.Y) * scaleY),
                    (int)(Math.Abs(p.X - start.X) * scaleX), (int)(Math.Abs(p.Y - start.Y) * scaleY));
                // Rounding can push the right or bottom edge past the image; clamping keeps the
                // area inside it, as CroppedBitmap needs.
                area.Width = Math.Min(area.Width, screen.PixelWidth - area.X);
                area.Height = Math.Min(area.Height, screen.PixelHeight - area.Y);
                // A click without a drag gives zero size and is ignored, leaving the window open
                // for another try.
                if (area.Width < 1 || area.Height < 1)
                    return;
                CroppedBitmap cropped = new CroppedBitmap(screen, area);
                cropped.Freeze();
                result.TrySetResult(cropped);
                // Closing raises Closed, whose TrySetResult(null) then has no effect because the
                // crop is already set.
                window.Close();
            };
            // Esc closes without a result, so the Closed handler completes the task with null.
            window.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                    window.Close();
            };
            window.Closed += (s, e) => result.TrySetResult(null);
            window.Show();
            // Activate gives the window keyboard focus so the Esc handler receives key presses.
            window.Activate();
            return result.Task;
        }
    }
}
