/*
 * Takes an image from a file dialog, a drag-and-drop or a caller passing a bitmap, and shows it.
 * It then runs OCR into OriginalBlk and translates that text into TranBlk, using the languages
 * picked in the fromLan and toLan combo boxes. SetDictationSpeech fills those combo boxes from a
 * JSON language list, and both translation paths stop until it has, because they return when
 * either box has no TranslateModel selected. SetDictationSpeech and the toLan selection handler
 * share the _isInitializing flag, so repopulating the lists does not start translations. Results
 * can be copied to the clipboard or passed to Tool for saving.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace YiTranslate.Views
{
    /// <summary>
    /// ScreenshotView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenshotView : UserControl
    {
        /// <summary>
        /// The one Tool instance serves both OCR in ToOcr and saving in Save_Click.
        /// </summary>
        private Tool tool = new Tool();
        /// <summary>
        /// True only while SetDictationSpeech rebuilds the combo boxes; setting SelectedIndex there
        /// raises SelectionChanged, and this flag makes toLan_SelectionChanged ignore those events.
        /// </summary>
        private bool _isInitializing;

        public ScreenshotView()
        {
            InitializeComponent();
            // Drag-and-drop is enabled on the whole control: DragEnter offers a copy and Drop
            // takes the first dropped file.
            this.AllowDrop = true;
            this.Drop += Border_Drop;
            this.DragEnter += Border_DragEnter;
            // Builds the hint shown next to the button as a space, then the modifier and key names
            // from SettingLoad joined by '+' inside parentheses.
            KeyText.Text = " (" + SettingLoad.GetWindowKeyText(SettingLoad.OcrKeyItem) + "+" + SettingLoad.GetHotKey(SettingLoad.OcrLetKeyItem) + ")";
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            //复制; the clipboard call throws on empty text
            if (!string.IsNullOrEmpty(TranBlk.Text))
            {
                System.Windows.Forms.Clipboard.SetText(TranBlk.Text);
            }
        }

        /// <summary>
        /// Passes the current translation text to Tool.StringToWord as it is, even when empty.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            //保存
            tool.StringToWord(TranBlk.Text);
        }

        private void Border_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the Copy effect; other data keeps the default effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
        }

        private void Border_Drop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            // Only the first file is used, and a file whose extension is not an image type is
            // ignored without any message.
            if (files != null && files.Length > 0)
            {
                string filePath = files[0];
                if (IsImageFile(filePath))
                {
                    DisplayImage(filePath); // 处理图片文件
                }
            }
        }

        /// <summary>
        /// The dialog filter lists jpg, jpeg, png, bmp and gif; cancelling the dialog leaves the
        /// current image and texts unchanged.
        /// </summary>
        private void UploadImgBtn_Click(object sender, RoutedEventArgs e)
        {
            // 创建一个OpenFileDialog对象
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // 设置文件过滤器
            openFileDialog.Filter = "图片文件|*.jpg;*.jpeg;*.png;*.bmp;*.gif";

            // 设置对话框的标题
            openFileDialog.Title = "选择一张图片";

            // 显示对话框并获取结果
            bool? result = openFileDialog.ShowDialog();

            // 如果用户选择了图片并点击了"打开"按钮
            if (result == true)
            {
                string filename = openFileDialog.FileName;
                LoadImage(filename);
            }
        }

        private async void ScrennBtn_Click(object sender, RoutedEventArgs e)
        {
            await HotKeyHelper.OpenWindowAtMouseScreen();
        }

        private async void To_Tran_Click(object sender, RoutedEventArgs e)
        {
            var source = fromLan.SelectedValue as TranslateModel;
            var target = toLan.SelectedValue as TranslateModel;
            // Unlike ToTranAsync, this button translates even when OriginalBlk is empty; it only
            // requires both languages to be selected.
            if (source == null || target == null) return;
            TranBlk.Text = await TranslateFactory.Translation(OriginalBlk.Text, source.nameMark, target.nameMark);
        }

        /// <summary>
        /// 选语言时翻译
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void toLan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isInitializing)
                return;
            // Changing the target language translates the current OCR text again at once;
            // ToTranAsync returns early when there is none.
            await ToTranAsync();
        }

        /// <summary>
        /// 把图片识图
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        public async Task ToOcr(BitmapSource bitmapSource)
        {
            // The upload button is hidden before OCR starts, and nothing in this control shows it
            // again.
            UploadImgBtn.Visibility = Visibility.Collapsed;
            // OriginalBlk holds whatever ImgToOCRAsync returns, and ToTranAsync reads its source
            // text from there.
            OriginalBlk.Text = await tool.ImgToOCRAsync(bitmapSource);
        }

        /// <summary>
        /// 加载图片展示
        /// </summary>
        /// <param name="filePath"></param>
        private async void LoadImage(string filePath)
        {
            try
            {
                // BeginInit and EndInit bracket the property settings; with OnLoad the whole image
                // is decoded at EndInit, so the file is not held open afterwards.
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(filePath);
                bitmap.CacheOption = BitmapCacheOption.OnLoad; // 立即加载图片
                bitmap.EndInit();

                // 将图片显示在控件内
                Img.Source = bitmap;

                // OCR must finish before translation because ToTranAsync reads OriginalBlk, which
                // ToOcr fills; an exception in either step also lands in the catch below.
                await ToOcr(bitmap);
                await ToTranAsync();
            }
            catch (Exception ex)
            {
                // A path that new Uri rejects, an unreadable image, or a failure in OCR or
                // translation all end here as a message box.
                MessageBox.Show("加载图片失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 拖拽打开文件
        /// </summary>
        /// <param name="filePath"></param>
        private async void DisplayImage(string filePath)
        {
            // Same steps as LoadImage, reached from a drop instead of the file dialog; only the
            // error text differs.
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(filePath);
                bitmap.CacheOption = BitmapCacheOption.OnLoad; // 立即加载图片
                bitmap.EndInit();

                // 将图片显示在控件内
                Img.Source = bitmap;
                await ToOcr(bitmap);
                await ToTranAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法加载图片: " + ex.Message);
            }
        }

        /// <summary>
        /// 翻译识别出的文本
        /// </summary>
        /// <returns></returns>
        public async Task ToTranAsync()
        {
            // Empty OCR text means there is nothing to translate, so the call returns without
            // touching TranBlk or the upload button.
            if (OriginalBlk.Text == "")
                return;

            UploadImgBtn.Visibility = Visibility.Collapsed;

            // 获取选择的语言
            var source = fromLan.SelectedValue as TranslateModel;
            var target = toLan.SelectedValue as TranslateModel;
            // Until SetDictationSpeech has filled the combo boxes, SelectedValue is not a
            // TranslateModel, so translation is skipped.
            if (source == null || target == null) return;

            // The nameMark codes, not the display names, go to TranslateFactory as source and
            // target.
            TranBlk.Text = await TranslateFactory.Translation(OriginalBlk.Text, source.nameMark, target.nameMark);
        }

        /// <summary>
        /// 获取语言列表
        /// </summary>
        /// <param name="LangParams"></param>
        public void SetDictationSpeech(JObject LangParams)
        {
            try
            {
                // A null object or one without a 'data' key leaves the lists as they are.
                if (LangParams != null && LangParams["data"] != null)
                {
                    // Set before any selection change below and cleared at the end and in the
                    // catch, so an exception cannot leave the selection handler disabled.
                    _isInitializing = true;
                    // 保存当前选择的语言
                    var currentFromLang = (fromLan.SelectedItem as TranslateModel)?.nameMark;
                    var currentToLang = (toLan.SelectedItem as TranslateModel)?.nameMark;

                    List<TranslateModel> modelLists = new List<TranslateModel>();
                    // The casts expect 'data' to be a JSON array of objects; any other shape
                    // throws and is logged by the catch.
                    foreach (JToken item in (JArray)LangParams["data"])
                    {
                        var jobj = (JObject)item;
                        modelLists.Add(new TranslateModel()
                        {
                            name = jobj["name"]?.ToString() ?? string.Empty,
                            nameMark = jobj["nameMark"]?.ToString() ?? string.Empty
                        });
                    }

                    // 自定义"全部"列表
                    List<TranslateModel> listAll = new List<TranslateModel>();
                    // The source list has three fixed entries with fixed codes, whose names come
                    // from positions 0, 5 and 1 of the received list. A list with fewer than six
                    // entries throws here, before either ItemsSource is set, so both boxes stay
                    // unchanged.
                    listAll.Add(new TranslateModel() { name = modelLists[0].name, nameMark = "zh-CN" });
                    listAll.Add(new TranslateModel() { name = modelLists[5].name, nameMark = "en-US" });
                    listAll.Add(new TranslateModel() { name = modelLists[1].name, nameMark = "zh-CN-HK" });

                    // 绑定数据源
                    fromLan.ItemsSource = listAll;
                    fromLan.DisplayMemberPath = "name";
                    fromLan.SelectedValue = "nameMark";
                    // Index 0 is set as a default; the loops below can override it.
                    fromLan.SelectedIndex = 0;

                    toLan.ItemsSource = modelLists;
                    toLan.DisplayMemberPath = "name";
                    toLan.SelectedValue = "nameMark";
                    toLan.SelectedIndex = 0;

                    // 优先选择英语作为目标语言
                    for (int i = 0; i < modelLists.Count; i++)
                    {
                        // The first entry with code en-US becomes the target; if there is none,
                        // the target stays at index 0.
                        if (modelLists[i].nameMark == "en-US")
                        {
                            toLan.SelectedIndex = i;
                            break;
                        }
                    }

                    // A previous source is restored only if its code is in the new list, for
                    // example a previous en-US is found at index 1 of the three fixed entries;
                    // otherwise the default stays.
                    if (!string.IsNullOrEmpty(currentFromLang))
                    {
                        for (int i = 0; i < fromLan.Items.Count; i++)
                        {
                            if ((fromLan.Items[i] as TranslateModel)?.nameMark == currentFromLang)
                            {
                                fromLan.SelectedIndex = i;
                                break;
                            }
                        }
                    }

                    // A previous target code still present overrides the en-US default: if it now
                    // sits at index 3 of the new list, index 3 is selected.
                    if (!string.IsNullOrEmpty(currentToLang))
                    {
                        for (int i = 0; i < toLan.Items.Count; i++)
                        {
                            if ((toLan.Items[i] as TranslateModel)?.nameMark == currentToLang)
                            {
                                toLan.SelectedIndex = i;
                                break;
                            }
                        }
                    }

                    _isInitializing = false;
                }
            }
            catch (Exception e)
            {
                _isInitializing = false;
                // Errors are only logged; the user sees no message.
                MyConsole.WriteLine(e.ToString() + "\r\n" + e.Message);
                return;
            }
        }


        private bool IsImageFile(string filePath)
        {
            // The extension is lower-cased so .PNG matches. This check also accepts .tiff, which
            // the dialog filter does not list, and a path without an extension gives an empty
            // string and false.
            string extension = System.IO.Path.GetExtension(filePath).ToLower();
            return extension == ".jpg" || extension == ".jpeg" || extension == ".png" ||
                   extension == ".bmp" || extension == ".gif" || extension == ".tiff";
        }

        private void HideViewCheck_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is written straight into SettingLoadModel.ScreenHide; this
            // control keeps no copy of it.
            SettingLoadModel.ScreenHide = (bool)HideViewCheck.IsChecked;
        }
    }
}
