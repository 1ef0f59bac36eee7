/*
 * Lets the user choose online or offline transcription and a language for one audio file, then
 * hands the file to the main window's record view and closes. The constructor stores the file path
 * and point cost, makes offline the default mode, and on Loaded requests language lists through
 * WebServices. The two radio handlers swap the language combo box between the server's online list
 * and the record view's offline items, and the shared transferType field tells TransferBtn_Click
 * which route to take. Drag handlers let the window be moved by pressing anywhere except the
 * controls that set Move.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

namespace YiTranslate.Views
{
    /// <summary>
    /// TranscribeView.xaml 的交互逻辑
    /// </summary>
    public partial class TranscribeView : Window
    {
        private string filePath = string.Empty;
        private WebServices webServices = new WebServices();
        private List<OnlineLanguageModel> onlineLanguageList = new List<OnlineLanguageModel>();
        public TranscribeView(string filePath, int expendPoint)
        {
            InitializeComponent();
            
            this.filePath = filePath;
            ExpendPointTextBlk.Text = expendPoint.ToString();

            // 在开启离线数据库读取
            this.Loaded += async (s, e) => await LoadOfflineLanguagesAsync();
            // Offline is the mode shown as selected when the window opens.
            LocalTransferRadio.IsChecked = true;
        }

        #region 专属方法
        private async void TransferBtn_Click(object sender, RoutedEventArgs e)
        {
            // _isProcessing blocks a second click while an awaited transfer is still running.
            if (_isProcessing) // 防止重复点击
                return;
            // A visible download panel means the chosen offline package is not ready, so the click
            // does nothing.
            if (DownloadStkPanel.Visibility == Visibility.Visible) return;
            _isProcessing = true;
            try
            {
                // Online route: SelectedValue is the langId string because SelectedValuePath is
                // "langId", and it is parsed to int; a null selection or a non-numeric id throws,
                // which the catch below reports. The return still runs the finally block, so the
                // window closes once the transfer ends.
                if (transferType == 0)
                {
                    var langId = LangCombox.SelectedValue.ToString();
                    // The window is only hidden while the transfer runs; it is closed in finally
                    // after the await completes.
                    this.Visibility = Visibility.Collapsed;
                    await App.mainWindow.recordView.OnlineTransferAsync(filePath, int.Parse(langId));
                    return;
                }
                // The offline route needs an OfflineLanguageModel item; any other selection skips
                // the transfer and the window just closes.
                if (LangCombox.SelectedItem is OfflineLanguageModel selected)
                {
                    // 隐藏当前转写界面
                    this.Visibility = Visibility.Collapsed;
                    // Writes the model's ASR code and path, and whether that path exists as a file
                    // or as a directory, to the console before starting.
                    Console.WriteLine($"========== 离线语言模型信息 ==========");
                    Console.WriteLine($"ASR Code: {selected.asrCode}");
                    Console.WriteLine($"文件路径: {selected.filePath}");
                    Console.WriteLine($"路径是否存在: {File.Exists(selected.filePath)}");
                    Console.WriteLine($"是否为目录: {System.IO.Directory.Exists(selected.filePath)}");
                    await App.mainWindow.recordView.OfflineTransferAsync(filePath, selected.asrCode, selected.filePath);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from parsing the id or from the transfer itself, is shown in a
                // modal ErrorView before the window closes.
                ErrorView errorView = new ErrorView($"执行转写任务时发生错误: {ex.Message}");
                errorView.ShowDialog();
            }
            finally
            {
                // Runs on every path past the two guards, including the early return and the error
                // case, so every accepted click ends with the window closed.
                this.Close();
            }
        }
        #endregion

        #region 通用事件
        /// <summary>
        /// Mouse position at press time; moving away from it with the button held starts a drag.
        /// </summary>
        private Point _pressedPosition;
        private bool _isDragMoved = false;
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Move is 1 while the pointer is over a mode border, the language box or the transfer
            // button, so pressing there and moving does not drag the window.
            if (e.LeftButton == MouseButtonState.Pressed &&
                _pressedPosition != e.GetPosition(this) && Move == 0)
            {
                _isDragMoved = true;
                DragMove();
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a drag the release is marked handled so it does not reach the control under
            // the pointer as a click.
            if (_isDragMoved)
            {
                _isDragMoved = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Set to 1 by the MouseEnter handlers below and back to 0 by their MouseLeave handlers.
        /// </summary>
        int Move = 0;
        private void OnlineTransferBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void OnlineTransferBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        private void LocalTransferBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void LocalTransferBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        private void LangCombox_MouseEnter(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void LangCombox_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }
        #endregion
        private void TransferBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        private void TransferBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        bool _isProcessing = false;
        #region 转写方式选择相关
        /// <summary>
        /// 加载在线语言列表
        /// </summary>
        public async Task<List<OnlineLanguageModel>> LoadOnlineLanguagesAsync()
        {
            try
            {
                // The online list is requested for the ComboxLanguage setting.
                JObject response = await webServices.GetOnlineLanguage(SettingLoadModel.ComboxLanguage);

                // A null response or one without data gives an empty list.
                if (response?["data"] == null)
                {
                    return new List<OnlineLanguageModel>();
                }
                // Each data item becomes a model; a missing lang_id becomes an empty string, which
                // int.Parse in TransferBtn_Click would reject, and a missing locale_name gets the
                // fallback name. A data value that is not an array fails the cast and lands in the
                // catch.
                return ((JArray)response["data"]).Select(item => new OnlineLanguageModel
                {
                    langId = item["lang_id"]?.ToString() ?? string.Empty,
                    localeName = item["locale_name"]?.ToString() ?? "未知语言"
                }).ToList();
            }
            catch (Exception ex)
            {
                // Errors are logged to the console and an empty list is returned, so callers never
                // get null.
                Console.WriteLine($"加载在线语言列表失败: {ex.Message}");
                return new List<OnlineLanguageModel>();
            }
        }
        int transferType = 0;//转写方式，0代表在线转写，1代表离线识别

        private async void OnlineTransferRadio_Checked(object sender, RoutedEventArgs e)
        {
            // 对选择框赋值
            transferType = 0;
            // 在线转写不需要下载离线包
            DownloadStkPanel.Visibility = Visibility.Collapsed;
            // 460 is the height without the download panel; LangCombox_SelectionChanged switches
            // to 480 when the panel shows.
            MainBorder.Height = 460;
            // 预加载在线语言列表
            if (onlineLanguageList.Count == 0)
            {
                // Fetched only while the cached list is empty, so an empty or failed load is
                // retried the next time online mode is picked.
                onlineLanguageList = await LoadOnlineLanguagesAsync();
            }
            // 等待列表期间已切换到离线转写时，不覆盖离线列表
            if (transferType != 0) return;
            LangCombox.ItemsSource = onlineLanguageList;
            LangCombox.DisplayMemberPath = "localeName";
            LangCombox.SelectedValuePath = "langId";
            // Selecting the first item raises SelectionChanged, which leaves the panel alone
            // because online items are not OfflineLanguageModel.
            LangCombox.SelectedIndex = 0;
        }

        private void LocalTransferRadio_Checked(object sender, RoutedEventArgs e)
        {
            // 对选择框赋值
            transferType = 1;
            // Binds the record view's offline language items directly; each yields nameMark as its
            // selected value.
            LangCombox.ItemsSource = App.mainWindow.recordView._languageItems;
            LangCombox.DisplayMemberPath = "offlineLangName"; // 指定要显示的字段
            LangCombox.SelectedValuePath = "nameMark";
            LangCombox.SelectedIndex = 0; // 可选：默认选择第一项
        }

        private async Task<List<OfflineLanguageModel>> LoadOfflineLanguagesAsync()
        {
            try
            {
                await LoadOnlineLanguagesAsync();
                // Offline packages are requested for the Language setting, which can differ from
                // the ComboxLanguage used for the online list.
                JObject language = await webServices.GetOfflineLanguage(SettingLoadModel.Language);

                if (language?["data"]?["list"] == null)
                {
                    return new List<OfflineLanguageModel>();
                }
                // Keeps entries whose buyState text is not exactly "true"; a missing mark or name
                // becomes an empty string or the fallback name.
                var languageList = ((JArray)language["data"]["list"]).Where(item => item["buyState"]?.ToString() != "true")
                    .Select(item => new OfflineLanguageModel
                    {
                        nameMark = item["mark"]?.ToString() ?? string.Empty,
                        offlineLangName = item["offlineLangName"]?.ToString() ?? "未知语言"
                    }).ToList();

                return languageList;
            }
            catch (Exception ex)
            {
                // Any failure, including a data.list that is not an array, is logged and yields an
                // empty list.
                Console.WriteLine($"加载离线语言列表失败: {ex.Message}");
                return new List<OfflineLanguageModel>();
            }
        }

        /// <summary>
        /// Clicking anywhere on a mode border checks its radio button, which raises that radio's
        /// Checked event.
        /// </summary>
        private void OnlineTransferBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OnlineTransferRadio.IsChecked = true;
        }

        private void LocalTransferBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LocalTransferRadio.IsChecked = true;
        }
        #endregion

        private void LangCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LangCombox.SelectedItem is OfflineLanguageModel selected)
            {
                // The download panel stays hidden only when the package file exists and buyState
                // is "True"; otherwise it is shown, the window grows to 480, and TransferBtn_Click
                // refuses to run.
                if (System.IO.File.Exists(selected.filePath) && selected.buyState == "True")
                {
                    DownloadStkPanel.Visibility = Visibility.Collapsed;
                    MainBorder.Height = 460;
                }
                else
                {
                    DownloadStkPanel.Visibility = Visibility.Visible;
                    MainBorder.Height = 480;
                }
            }
        }

        private void GoDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sends the user to the record view's offline package panel: reloads the offline list,
            // shows the top text and offline panel, hides the file info, content, transfer and
            // upload panels, then closes this window.
            App.mainWindow.recordView.ReadOfflineLanguageList();
            App.mainWindow.recordView.TopTextBlk.Visibility = Visibility.Visible;
            App.mainWindow.recordView.FileInfoWrap.Visibility = Visibility.Collapsed;
            App.mainWindow.recordView.ContentStkPanel.Visibility = Visibility.Collapsed;
            App.mainWindow.recordView.TrasferStkPanel.Visibility = Visibility.Collapsed;
            App.mainWindow.recordView.OffLineStkPanel.Visibility = Visibility.Visible;
            App.mainWindow.recordView.UploadBorder.Visibility = Visibility.Collapsed;
            this.Close();
        }
    }
}
