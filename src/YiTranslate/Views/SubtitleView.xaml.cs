/*
 * Drives a WPF panel that controls one shared subtitle window in three modes (hidden, floating and
 * full screen) and shows a history list of .docx files. Text comes in through the static
 * TextBoxConcent setter, which raises the static TextBoxInputEvent. Each constructed control
 * subscribes to it and appends new text to the subtitle window on the UI dispatcher. The window is
 * a static instance that SubtitleDisplayShow creates on demand and that is nulled again when it
 * closes, and the mode handlers call SubtitleDisplayShow before touching it. Monitor sizes are
 * captured once in the constructor and later read by the floating placement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Screen = System.Windows.Forms.Screen;

namespace YiTranslate.Views
{
    public partial class SubtitleView : UserControl
    {
        #region Fields

        /// <summary>
        /// Set to 0 by hidden mode, 1 by floating mode and 2 by full-screen mode; it is static, so
        /// every instance and outside code see the same value.
        /// </summary>
        public static int subtitleTypeInt = 0;
        private static string textBoxConcent;
        /// <summary>
        /// Shared by every SubtitleView. It is null until SubtitleDisplayShow runs and goes back to
        /// null when the window closes.
        /// </summary>
        public static SubtitleDisplayView subtitleDisplay;
        private Tool tool = new Tool();
        /// <summary>
        /// Rebuilt by every LoadWordFiles call, so a filter set earlier by SearchBar_TextChanged
        /// does not survive a reload.
        /// </summary>
        private ICollectionView _collectionView;
        /// <summary>
        /// Passed to EnumDisplaySettings in place of a mode index, which asks Win32 for the
        /// monitor's current display mode.
        /// </summary>
        const int ENUM_CURRENT_SETTINGS = -1;
        /// <summary>
        /// Filled by GetScreen in Screen.AllScreens order: index 0 is the first screen reported and
        /// Seq matches the index.
        /// </summary>
        List<DisPlay> disPlayList;
        /// <summary>
        /// The last text appended to the subtitle window, used to skip a value that is set twice in
        /// a row.
        /// </summary>
        string outPutStr = "";

        /// <summary>
        /// 当你输入的时候，引发的事件
        /// </summary>
        public static event Action TextBoxInputEvent;
        /// <summary>
        /// Language codes for the original pane and the two translation panes. An empty or null
        /// value leaves the matching button label unchanged in RefreshLanguageButtons.
        /// </summary>
        public string CurrentLangF { get; set; }
        public string CurrentLangT { get; set; }
        public string CurrentLangT1 { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// 当你输入的时候，调用的函数
        /// </summary>
        public static string TextBoxConcent
        {
            // Assigning a value stores it and then raises the event on the caller's thread, and
            // the handlers switch to the UI dispatcher themselves. The delegate is invoked with no
            // null check, so at least one SubtitleView must have been constructed before the first
            // assignment.
            get { return textBoxConcent; }
            set
            {
                textBoxConcent = value;
                TextBoxInputEvent();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Screens are captured here, once. disPlayList therefore reflects the monitor layout at
        /// construction time, not at the time floating mode is chosen.
        /// </summary>
        public SubtitleView()
        {

            InitializeComponent();
            GetScreen();

            // The static event keeps a reference to this instance, so the control stays subscribed
            // for as long as the event exists.
            TextBoxInputEvent += TextBoxConcentInput;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 显示字幕窗口
        /// </summary>
        public void SubtitleDisplayShow()
        {
            // Creates the window only when none exists; later calls reuse the existing one
            // untouched.
            if (subtitleDisplay == null)
            {
                subtitleDisplay = new SubtitleDisplayView(this);
                // Clearing the static on close lets the next SubtitleDisplayShow build a fresh
                // window instead of using a closed one.
                subtitleDisplay.Closed += (sender, e) =>
                {
                    subtitleDisplay = null;
                };
                // The window is shown with zero size and moved far above the screen. It exists and
                // receives text but stays invisible until a mode handler sizes and places it.
                subtitleDisplay.Width = 0;
                subtitleDisplay.Height = 0;
                subtitleDisplay.Top = -10000;
                subtitleDisplay.Show();
            }

        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 加载WordFile文件夹中的Word文档和创建时间
        /// </summary>
        private void LoadWordFiles(string folderPath)
        {
            // Builds a new list on every call from the top level of the folder only; subfolders
            // are not searched.
            List<FileItemModel> fileItemModelList = new List<FileItemModel>();
            // A missing folder binds an empty list, so the ListView is cleared rather than left
            // showing stale entries.
            if (!Directory.Exists(folderPath))
            {
                _collectionView = CollectionViewSource.GetDefaultView(fileItemModelList);
                FileListView.ItemsSource = _collectionView;
                return;
            }

            string[] files = Directory.GetFiles(folderPath, "*.docx");

            foreach (var file in files)
            {
                FileInfo fileInfo = new FileInfo(file);
                FileItemModel fileItemModel = new FileItemModel();

                fileItemModel.FileName = fileInfo.Name;
                // The creation time is stored as a string in the current culture's format.
                fileItemModel.FileTime = fileInfo.CreationTime.ToString();
                fileItemModel.FilePath = fileInfo.FullName;
                fileItemModelList.Add(fileItemModel);
            }
            _collectionView = CollectionViewSource.GetDefaultView(fileItemModelList);
            FileListView.ItemsSource = _collectionView;
        }

        /// <summary>
        /// Subscribed to the subtitle window's state event in floating mode; it switches the radio
        /// buttons back to floating. Dispatcher.Invoke runs the body synchronously on the UI thread
        /// whichever thread raises the event. Checking floatRtn raises floatRtn_Checked only if it
        /// was not already checked.
        /// </summary>
        private void SetTitle()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                noneScrRtn.IsChecked = false;
                floatRtn.IsChecked = true;
                fullScrRtn.IsChecked = false;
            });
        }

        /// <summary>
        /// Skips a value equal to the previous one, so setting "abc" twice in a row appends it
        /// once. outPutStr is updated even when no window exists, so a repeat of text that arrived
        /// during that time is still skipped later.
        /// </summary>
        private void TextBoxConcentInput()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (outPutStr == TextBoxConcent)
                {
                    return;
                }
                else
                {
                    Console.WriteLine(TextBoxConcent);
                    if (subtitleDisplay != null)
                    {
                        subtitleDisplay.originalText.AppendText(TextBoxConcent);
                        // Putting the caret at the end and then scrolling keeps the newest text in
                        // view.
                        subtitleDisplay.originalText.Select(subtitleDisplay.originalText.Text.Length, 0);
                        subtitleDisplay.originalText.ScrollToEnd();
                    }
                    outPutStr = TextBoxConcent;

                }

            });

        }


        /// <summary>
        /// The border is made visible again because Button_Click collapses it when the popup is
        /// dismissed.
        /// </summary>
        private void SubtitleScreenBtn_Click(object sender, RoutedEventArgs e)
        {
            SubtitleScreenPopup.IsOpen = !SubtitleScreenPopup.IsOpen;
            SubtitleSetBorder.Visibility = Visibility.Visible;
        }

        private void shareBtn_Click(object sender, RoutedEventArgs e)
        {
            ShareBtnPopup.IsOpen = !ShareBtnPopup.IsOpen;
            // The border is made visible again because Button_Click_1 collapses it.
            QRCodeBorder.Visibility = Visibility.Visible;

            Console.WriteLine("按钮xx被点击了" + ShareBtnPopup.IsOpen);
        }

        private void fullScrRtn_Checked(object sender, RoutedEventArgs e)
        {
            // The cast throws if the sender is not a RadioButton, so this handler is only for the
            // mode radio buttons.
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }

            SubtitleDisplayShow();
            subtitleTypeInt = 2;

            // 获取鼠标位置
            System.Drawing.Point mousePosition = System.Windows.Forms.Cursor.Position;
            // 查找鼠标所在的显示器
            mousePosition.X = 0;
            mousePosition.Y = 0;
            // Both coordinates were set to 0 above, so this picks the screen containing the point
            // (0,0), which on Windows is the primary monitor, whatever the cursor position.
            var screen = Screen.AllScreens.FirstOrDefault(screen => screen.Bounds.Contains(mousePosition));

            subtitleDisplay.Width = screen.Bounds.Width;
            subtitleDisplay.Height = screen.Bounds.Height;
            // Sizing to the screen bounds first and then maximizing fills that screen.
            subtitleDisplay.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// 获取屏幕信息
        /// </summary>
        public void GetScreen()
        {
            // Each monitor's real mode resolution (dmPels) is only logged here. The list stores
            // Screen.Bounds, which can differ from the real resolution when the process sees
            // scaled coordinates.
            disPlayList = new List<DisPlay>();
            int i = 0;
            //循环获取屏幕数量
            foreach (Screen s in System.Windows.Forms.Screen.AllScreens)
            {
                ScreenHelper.DEVMODE vDevMode = new ScreenHelper.DEVMODE();
                // Win32 needs dmSize set to the structure size before EnumDisplaySettings fills it
                // in.
                vDevMode.dmSize = (short)Marshal.SizeOf(typeof(ScreenHelper.DEVMODE));

                ScreenHelper.EnumDisplaySettings(s.DeviceName, ENUM_CURRENT_SETTINGS, ref vDevMode);

                Console.WriteLine("Device: " + s.DeviceName);
                Console.WriteLine($"Real Resolution: {vDevMode.dmPelsWidth}x{vDevMode.dmPelsHeight}");
                Console.WriteLine($"Virtual Resolution: {s.Bounds.Width}x{s.Bounds.Height}");


                DisPlay disPlay = new DisPlay();
                disPlay.Seq = i;
                i++;
                disPlay.Width = s.Bounds.Width;
                disPlay.Height = s.Bounds.Height;
                this.disPlayList.Add(disPlay);
            }
        }

        /// <summary>
        /// Places the window on the monitor under the cursor. On the primary screen it sits 10%
        /// from the left and 75% down, divided by TouchSocket.Dpi. For example, with bounds of
        /// 1920x1080 and Dpi 1.5, Left = 192/1.5 = 128 and Top = 810/1.5 = 540.
        /// </summary>
        public void floatRtn_Checked(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButtonChecked(sender);
            }
            SubtitleDisplayShow();
            subtitleDisplay.WindowState = WindowState.Normal;
            System.Drawing.Point mousePosition = System.Windows.Forms.Cursor.Position;
            Console.WriteLine(mousePosition);
            // 查找鼠标所在的显示器
            var screen = Screen.AllScreens.FirstOrDefault(screen => screen.Bounds.Contains(mousePosition));

            double DPI = 0;
            if (screen != null)
            {
                ScreenHelper.DEVMODE vDevMode = new ScreenHelper.DEVMODE();
                vDevMode.dmSize = (short)Marshal.SizeOf(typeof(ScreenHelper.DEVMODE));

                ScreenHelper.EnumDisplaySettings(screen.DeviceName, ENUM_CURRENT_SETTINGS, ref vDevMode);

                if (screen.Primary)
                {
                    subtitleDisplay.Left = (screen.Bounds.Width * 0.1) / YiTranslate.TouchSocket.Dpi;
                    subtitleDisplay.Top = (screen.Bounds.Height * 0.75) / YiTranslate.TouchSocket.Dpi;
                }
                else
                {
                    // The scale of a secondary screen is its bounds width over its real pixel
                    // width. For example, bounds of 1920 and 1920 real pixels give 1.0, and bounds
                    // of 1280 with 1920 real pixels give about 0.667.
                    DPI = (double)screen.Bounds.Size.Width / vDevMode.dmPelsWidth;
                    // A negative cursor X means the secondary screen lies left of the primary.
                    // Left is then set to -0.9 times its real width: for 1920 pixels, -(1920 -
                    // 192) = -1728.
                    if (mousePosition.X < 0)
                    {
                        subtitleDisplay.Left = 0 - ((vDevMode.dmPelsWidth) - (vDevMode.dmPelsWidth * 0.1));
                        subtitleDisplay.Top = (screen.Bounds.Height * 0.75) / DPI;
                    }
                    else
                    {
                        // Reads indexes 0 and 1, so at least two screens must have been captured
                        // in GetScreen. The offset starts at the first screen's width. For
                        // example, with equal widths of 1920 and a scale of 1.0, Left = 1920 + 192
                        // = 2112.
                        if (disPlayList[0].Width == disPlayList[1].Width)
                        {
                            subtitleDisplay.Left = disPlayList[0].Width + (screen.Bounds.Size.Width * 0.1 / DPI);
                            subtitleDisplay.Top = (screen.Bounds.Height * 0.75) / DPI;
                        }
                        else
                        {
                            // With unequal widths, 10% of the second listed screen's width,
                            // scaled, is added to the first screen's width.
                            subtitleDisplay.Left = disPlayList[0].Width + ((disPlayList[1].Width) * (0.1 / DPI));
                            subtitleDisplay.Top = (screen.Bounds.Height * 0.75) / DPI;
                        }
                    }

                }

            }
            // Size is 80% by 24% of the chosen screen's bounds, always divided by TouchSocket.Dpi
            // and not by the per-screen scale. For example, 1920x1080 at 1.5 gives 1024 x 172.8.
            subtitleDisplay.Width = ((screen.Bounds.Width) * 0.8) / YiTranslate.TouchSocket.Dpi;
            subtitleDisplay.Height = ((screen.Bounds.Height) * 0.24) / YiTranslate.TouchSocket.Dpi;

            // Removed first, so repeated floating selections keep a single handler.
            subtitleDisplay.subtitleStateEvent -= SetTitle;
            subtitleDisplay.subtitleStateEvent += SetTitle;

            subtitleDisplay.SuttitleState = 1;

            // Moves the caret to the end after resizing so the latest text stays visible.
            subtitleDisplay.originalText.Select(subtitleDisplay.originalText.Text.Length, 0);
            subtitleDisplay.originalText.ScrollToEnd();

            // Checking standardsRtn raises standardsRtn_Checked, which resets the fonts to 23
            // unless that button was already checked.
            standardsRtn.IsChecked = true;
            subtitleTypeInt = 1;
        }

        public void noneScrRtn_Checked(object sender, RoutedEventArgs e)
        {
            // A null sender is accepted, so this method can be called from code without a radio
            // button.
            if (sender != null)
            {
                if (((RadioButton)sender).IsChecked == true)
                {
                    RadioButtonChecked(sender);
                }
            }
            // The window is kept alive but shrunk and moved off-screen, the same hidden state
            // SubtitleDisplayShow creates, so text keeps building up for a later mode switch.
            SubtitleDisplayShow();
            subtitleDisplay.WindowState = WindowState.Normal;

            subtitleTypeInt = 0;
            subtitleDisplay.Width = 0;
            subtitleDisplay.Height = 0;
            subtitleDisplay.Top = -10000;
        }

        /// <summary>
        /// Each mode has a selected border and an unselected border; this shows the selected one
        /// for the sender's mode and the unselected ones for the other two. A sender that is not
        /// one of the three mode buttons changes nothing.
        /// </summary>
        private void RadioButtonChecked(object sender)
        {
            if (sender == noneScrRtn)
            {
                isNoneScrBorder.Visibility = Visibility.Visible;
                notNoneScrBorder.Visibility = Visibility.Collapsed;

                isFloatBorder.Visibility = Visibility.Collapsed;
                notFloatBorder.Visibility = Visibility.Visible;

                isFullScrBorder.Visibility = Visibility.Collapsed;
                notFullScrBorder.Visibility = Visibility.Visible;
            }
            if (sender == floatRtn)
            {
                isNoneScrBorder.Visibility = Visibility.Collapsed;
                notNoneScrBorder.Visibility = Visibility.Visible;

                isFloatBorder.Visibility = Visibility.Visible;
                notFloatBorder.Visibility = Visibility.Collapsed;

                isFullScrBorder.Visibility = Visibility.Collapsed;
                notFullScrBorder.Visibility = Visibility.Visible;

            }
            if (sender == fullScrRtn)
            {
                isNoneScrBorder.Visibility = Visibility.Collapsed;
                notNoneScrBorder.Visibility = Visibility.Visible;

                isFloatBorder.Visibility = Visibility.Collapsed;
                notFloatBorder.Visibility = Visibility.Visible;

                isFullScrBorder.Visibility = Visibility.Visible;
                notFullScrBorder.Visibility = Visibility.Collapsed;
            }
        }



        private void smallRtn_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the mode handlers, the font handlers do not call SubtitleDisplayShow, so the
            // shared window must already exist. Sizes are 15, 23, 28 and 35 for the four buttons,
            // applied to all three text boxes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                subtitleDisplay.originalText.FontSize = 15;
                subtitleDisplay.translationText.FontSize = 15;
                subtitleDisplay.translationText1.FontSize = 15;
            });
        }

        private void standardsRtn_Checked(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                subtitleDisplay.originalText.FontSize = 23;
                subtitleDisplay.translationText.FontSize = 23;
                subtitleDisplay.translationText1.FontSize = 23;
            });
        }

        private void bigRtn_Checked(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                subtitleDisplay.originalText.FontSize = 28;
                subtitleDisplay.translationText.FontSize = 28;
                subtitleDisplay.translationText1.FontSize = 28;
            });
        }

        private void supBigRtn_Checked(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                subtitleDisplay.originalText.FontSize = 35;
                subtitleDisplay.translationText.FontSize = 35;
                subtitleDisplay.translationText1.FontSize = 35;
            });
        }

        public void clearTextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the original text box decides: when it is empty, nothing is asked and nothing
            // is cleared, even if the translation boxes hold text.
            if (this.OttOriginalTextBox.Text.Length == 0) return;
            string str = Application.Current.TryFindResource("is_confirm_clear_content") as string;
            DialogView dialogView = new DialogView(str);
            dialogView.Owner = App.mainWindow;
            bool? dialogResult = dialogView.ShowDialog();
            // Clearing happens only on an explicit true; closing the dialog gives false or null
            // and keeps the text.
            if (dialogResult == true)
            {
                ClearTecord();
            }

        }

        /// <summary>
        /// Also collapses the second translation column and restores the corner radii that make the
        /// first translation pane the right-hand edge, the same layout as ResetLanguageState.
        /// Unlike that method it keeps CurrentLangF/T/T1, so RefreshLanguageButtons can restore the
        /// labels. The shared subtitle window must exist.
        /// </summary>
        public void ClearTecord()
        {
            this.OttOriginalTextBox.Clear();
            this.OttTranslationTextBox1.Clear();
            this.OttTranslationTextBox2.Clear();
            this.OttTransLangBorder1.CornerRadius = new CornerRadius(0, 16, 0, 0);
            this.OttTransTextBorder1.CornerRadius = new CornerRadius(0, 0, 16, 0);
            this.column3.Width = new GridLength(0, GridUnitType.Star);
            this.OttLanguageDock2.Visibility = Visibility.Collapsed;
            subtitleDisplay.originalText.Clear();
            subtitleDisplay.translationText.Clear();
            subtitleDisplay.translationText1.Clear();
            this.OttOriginalBtn.Content = "";
            this.OttTranslationBtn1.Content = "";
            this.OttTranslationBtn2.Content = "";

        }

        /// <summary>
        /// Setting IsChecked to true raises the matching _Checked handler only if that button was
        /// unchecked, so clicking the current mode's grid again does nothing.
        /// </summary>
        private void noneScrGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            noneScrRtn.IsChecked = true;
            floatRtn.IsChecked = false;
            fullScrRtn.IsChecked = false;
        }

        private void floatGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            noneScrRtn.IsChecked = false;
            floatRtn.IsChecked = true;
            fullScrRtn.IsChecked = false;
        }

        private void fullScrGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            noneScrRtn.IsChecked = false;
            floatRtn.IsChecked = false;
            fullScrRtn.IsChecked = true;
        }


        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The default text is replaced only when InterfaceContent has a non-empty
            // data.delete_file entry; any exception while reading it keeps the default.
            string confirmMessage = "确定删除该文件吗？";
            try
            {
                // 只有指定了 key 才覆盖默认文案
                string? customText = SettingLoadModel.InterfaceContent?["data"]?["delete_file"]?.ToString();
                if (!string.IsNullOrEmpty(customText))
                {
                    confirmMessage = customText;
                }
            }
            catch { /* 保持默认文本 */ }


            DialogView dialogView = new DialogView(confirmMessage)
            {
                Owner = App.mainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The confirmation comes before the row is resolved, so it is shown even if the sender
            // later turns out not to be a row button.
            bool? result = dialogView.ShowDialog();
            if (result != true)
            {
                return; // 用户取消
            }

            var button = sender as Button;
            if (button == null)
                return; // 确保 sender 是 Button

            // The delete button sits inside a row template, so the row's FileItemModel is found by
            // walking up the visual tree to its ListViewItem.
            var listViewItem = FindAncestor<ListViewItem>(button);
            if (listViewItem == null)
                return; // 确保找到 ListViewItem

            var fileItem = listViewItem.DataContext as FileItemModel;
            if (fileItem == null)
                return; // 确保 DataContext 是 FileItemModel

            try
            {
                if (File.Exists(fileItem.FilePath))
                {
                    File.Delete(fileItem.FilePath);
                    Console.WriteLine($"文件 {fileItem.FilePath} 已成功删除。");
                    // Reloading builds a new collection view, which also drops any active search
                    // filter.
                    LoadWordFiles(AppDomain.CurrentDomain.BaseDirectory + "WordFile");
                }
                else
                {
                    MyConsole.WriteLine($"文件 {fileItem.FilePath} 不存在。");
                }
            }
            catch (Exception ex)
            {
                MyConsole.WriteLine("删除文件时发生错误: " + ex.ToString() + "\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Copies the file under its own name into the chosen folder, overwriting a file of the
        /// same name there. Errors are logged and shown in a dialog, and the source file is left as
        /// it was.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;

            var listViewItem = FindAncestor<ListViewItem>(button);
            if (listViewItem == null) return;

            var fileItem = listViewItem.DataContext as FileItemModel;
            if (fileItem == null) return;

            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var targetDirectory = folderBrowserDialog.SelectedPath;
                    var targetFileName = System.IO.Path.GetFileName(fileItem.FilePath);
                    var targetFilePath = System.IO.Path.Combine(targetDirectory, targetFileName);

                    try
                    {
                        System.IO.File.Copy(fileItem.FilePath, targetFilePath, true);
                    }
                    catch (Exception ex)
                    {
                        MyConsole.WriteLine("复制文件时出错: " + ex.ToString() + "\r\n" + ex.Message);
                        ErrorView errorView = new ErrorView("复制文件时出错: " + ex.Message);
                        errorView.ShowDialog();
                    }
                }
            }
        }
        /// <summary>
        /// Matching is case-insensitive because both sides are lowercased. For example, typing
        /// "Meet" matches "Meeting.docx", and an empty box matches every file because Contains("")
        /// is true. Every keystroke replaces the filter and refreshes the view.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 获取TextBox的新文本
            string filterText = SearchBox.Text.ToLower();

            // 设置过滤条件
            _collectionView.Filter = item =>
            {
                var fileItemModel = item as FileItemModel;

                //当是Word类型文件且包含关键词时，显示该文件
                return (fileItemModel is not null)
                && fileItemModel.FileName.ToLower().Contains(filterText);
            };

            // 刷新ICollectionView以应用新的过滤条件
            _collectionView.Refresh();

        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            HistoryStack.Visibility = Visibility.Collapsed;
            SubtitleStack.Visibility = Visibility.Visible;
        }

        private void historyBtn_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("按钮被点击了");

            HistoryStack.Visibility = Visibility.Visible;
            SubtitleStack.Visibility = Visibility.Collapsed;

            // The file list is reloaded every time the history panel opens, so files added since
            // the last visit appear.
            LoadWordFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WordFile"));

        }
        public void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each box's text is followed by CRLF, so "a", "b" and "" give "a\r\nb\r\n\r\n" before
            // being handed to tool.StringToWord.
            string str = OttOriginalTextBox.Text + "\r\n";
            str += OttTranslationTextBox1.Text + "\r\n";
            str += OttTranslationTextBox2.Text + "\r\n";

            tool.StringToWord(str);
        }

        /// <summary>
        /// Checks current itself first, then each visual parent in turn, and returns the first node
        /// of type T or null when the top of the tree is reached.
        /// </summary>
        private T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;

            var listViewItem = FindAncestor<ListViewItem>(button);
            if (listViewItem == null) return;

            var fileItem = listViewItem.DataContext as FileItemModel;
            if (fileItem == null) return;
            try
            {
                // UseShellExecute opens the document with the application the shell associates
                // with its extension.
                if (System.IO.File.Exists(fileItem.FilePath))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = fileItem.FilePath, // 文件路径
                        UseShellExecute = true // 使用操作系统shell来启动程序
                    });
                }
                else
                {
                    DialogView dialogView = new DialogView("File does not exist: " + fileItem.FilePath);
                    dialogView.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ErrorView errorView = new ErrorView("An error occurred when opening the file.: " + ex.Message);
                errorView.ShowDialog();
            }
        }

        /// <summary>
        /// 字幕设置弹窗消失
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SubtitleSetBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 二维码弹窗消失
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            QRCodeBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 点击复制
        /// </summary>
        private async void CopyUrlBtn_Click(object sender, RoutedEventArgs e)
        {
            // The toast closes after 1.5 seconds. Because the handler is async void, the click
            // returns at once and the UI stays responsive during the wait.
            System.Windows.Forms.Clipboard.SetText(urlText.Text);
            var toast = new ToastView(Application.Current.TryFindResource("copy_success") as string);
            toast.Show();
            await Task.Delay(1500);
            toast.Close();
        }
        /// <summary>
        /// 切换语言
        /// </summary>
        public void RefreshLanguageButtons()
        {
            // Each non-empty language code is mapped through FindLanguageReco and then
            // SearchLanguage. Only the text before the first full-width '（' is kept, padded with
            // three spaces on each side, so "X（Y）" becomes "   X   ". A name without '（' is kept
            // whole.
            TouchSocket.WriteLangDebug("RefreshLanguageButtons SettingLoadModel.Language="
                + SettingLoadModel.Language
                + " CurrentLangF=" + CurrentLangF
                + " CurrentLangT=" + CurrentLangT
                + " CurrentLangT1=" + CurrentLangT1);
            if (!string.IsNullOrEmpty(CurrentLangF))
            {
                string[] nameParts = TouchSocket.SearchLanguage(TouchSocket.FindLanguageReco(CurrentLangF)).Split(new char[] { '（' });
                this.OttOriginalBtn.Content = "   " + nameParts[0] + "   ";
            }

            if (!string.IsNullOrEmpty(CurrentLangT))
            {
                string[] nameParts = TouchSocket.SearchLanguage(TouchSocket.FindLanguageReco(CurrentLangT)).Split(new char[] { '（' });
                this.OttTranslationBtn1.Content = "   " + nameParts[0] + "   ";
            }

            if (!string.IsNullOrEmpty(CurrentLangT1))
            {
                string[] nameParts = TouchSocket.SearchLanguage(TouchSocket.FindLanguageReco(CurrentLangT1)).Split(new char[] { '（' });
                this.OttTranslationBtn2.Content = "   " + nameParts[0] + "   ";
            }
        }
        /// <summary>
        /// Clears the stored codes as well as the labels, so a later RefreshLanguageButtons leaves
        /// all three buttons blank until new codes are set. It also returns the layout to a single
        /// translation pane.
        /// </summary>
        public void ResetLanguageState()
        {
            CurrentLangF = "";
            CurrentLangT = "";
            CurrentLangT1 = "";

            // 更新按钮 UI
            OttOriginalBtn.Content = "";
            OttTranslationBtn1.Content = "";
            OttTranslationBtn2.Content = "";

            // 关闭语言翻译区域的视图显示
            column3.Width = new GridLength(0, GridUnitType.Star);
            OttLanguageDock2.Visibility = Visibility.Collapsed;

            // 修改样式为单翻译状态
            OttTransLangBorder1.CornerRadius = new CornerRadius(0, 16, 0, 0);
            OttTransTextBorder1.CornerRadius = new CornerRadius(0, 0, 16, 0);
        }


        #endregion
    }

}
