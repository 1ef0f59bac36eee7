/*
 * Offers the interface language choice and applies a new choice across the application. Picking an
 * entry in useLangBox switches the app's resources, stores the choice in SettingLoadModel, reloads
 * server texts and language parameters, refreshes the screenshot, record, office, subtitle and
 * translation views plus the title and tray, and finally rebuilds the combo list in the new
 * language. Because those steps await server calls, _isProcessing and _pendingIdx turn choices
 * made meanwhile into extra passes of one loop instead of parallel runs. The list is first filled
 * on Loaded.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using YiTranslate.Views;

namespace YiTranslate.Views
{
    /// <summary>
    /// VoiceSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceSettingView : UserControl
    {
        private bool isUpdatingComboBox = false;

        public VoiceSettingView()
        {
            InitializeComponent();
            // 加载完成后，执行 UserControl_Loaded 方法
            Loaded += UserControl_Loaded;
            SetVoiceView();
        }

        public delegate void SelectedOptionChangedEventHandler(object sender, string selectedOption);
        /// <summary>
        /// Raised with two empty strings after each applied language, so handlers get no value from
        /// the arguments.
        /// </summary>
        public event SelectedOptionChangedEventHandler OnSelectedOptionChanged;
        /// <summary>
        /// Static, so every subscriber hears it whenever any instance applies a language.
        /// </summary>
        public static event Action BrowserRefreshEvent;
        /// <summary>
        /// The three selection properties bind two-way by default with an empty default; each pass
        /// sets all three to the selected entry's text.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedKeyItem), typeof(string), typeof(VoiceSettingView), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedBottomProperty = DependencyProperty.Register(nameof(SelectedBottomItem), typeof(string), typeof(VoiceSettingView), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedMouseItemProperty = DependencyProperty.Register(nameof(SelectedMouseItem), typeof(string), typeof(VoiceSettingView), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string SelectedKeyItem
        {
            get => (string)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
        public string SelectedBottomItem
        {
            get => (string)GetValue(SelectedBottomProperty);
            set => SetValue(SelectedBottomProperty, value);
        }
        public string SelectedMouseItem
        {
            get => (string)GetValue(SelectedMouseItemProperty);
            set => SetValue(SelectedMouseItemProperty, value);
        }

        /// <summary>
        /// -1 means no choice is waiting; otherwise it is the combo index most recently picked
        /// while a pass was running.
        /// </summary>
        private int _pendingIdx = -1;   // 记录最新候选值
        private bool _isProcessing = false;
        private readonly WebServices webServices = new WebServices();
        private async void useLangBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared selection, as when SetLanguageAsync replaces ItemsSource, must not be
                // applied.
                if (((System.Windows.Controls.ComboBox)sender).SelectedItem == null)
                {
                    return;// 关键：防止无值时覆盖
                }

                // A change during a pass only records its index; the running loop picks it up.
                if (_isProcessing)          // 已有任务在跑
                {
                    _pendingIdx = useLangBox.SelectedIndex;   // 记下最新值
                    return;                               // 丢弃当前事件
                }
                _isProcessing = true;

                // Each pass applies the current selection. Restoring the index in SetLanguageAsync
                // sets _pendingIdx to that index, so the loop stops when it equals Language_Index:
                // applying 3 leaves _pendingIdx at 3 and ends, while a pick of 5 made during the
                // pass is restored instead, leaves _pendingIdx at 5, differs from 3 and runs
                // another pass for 5.
                do
                {
                    _pendingIdx = -1;         // 清空标记
                    string systemLanguage = ((System.Windows.Controls.ComboBox)sender).SelectedItem.ToString();
                    // Index 0 is the follow-system entry: the current culture name, such as
                    // "zh-CN", is mapped to a language index; any other index goes to
                    // App.ChangeLanguage as is, and systemLanguage stays the entry's display text.
                    if (useLangBox.SelectedIndex == 0)
                    {
                        systemLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;
                        App.ChangeLanguage(SettingLoad.SearchLanguage(systemLanguage));
                    }
                    else
                    {
                        App.ChangeLanguage(useLangBox.SelectedIndex);
                    }

                    // Both language settings come from the same lookup of the culture name or
                    // display text; ViewLang keeps the raw combo index.
                    SettingLoadModel.Language = SettingLoad.SearchLanguageToCombox(systemLanguage);
                    SettingLoadModel.ComboxLanguage = SettingLoad.SearchLanguageToCombox(systemLanguage);
                    SettingLoadModel.ViewLang = useLangBox.SelectedIndex;
                    // This await completes before BrowserRefreshEvent fires, so InterfaceContent
                    // already holds the new texts when listeners run.
                    SettingLoadModel.InterfaceContent = await webServices.SelectErrValueAsync(SettingLoadModel.Language);

                    BrowserRefreshEvent?.Invoke();

                    if (useLangBox.SelectedItem != null)
                    {
                        SelectedKeyItem = useLangBox.SelectedItem.ToString();
                        SelectedMouseItem = useLangBox.SelectedItem.ToString();
                        SelectedBottomItem = useLangBox.SelectedItem.ToString();
                    }
                    this.OnSelectedOptionChanged?.Invoke("", "");

                    // Stored before SetLanguageAsync, which reads it to restore the selection
                    // after rebuilding the list; it is the index this pass applied (ViewLang), not
                    // a selection made during the await above.
                    SettingLoadModel.Language_Index = SettingLoadModel.ViewLang;
                    // The parameters are stored in SettingLoadModel, where SetTranslation reads
                    // them, and also handed to the screenshot view.
                    SettingLoadModel.LangParams = await webServices.GetLangParamAsync(SettingLoadModel.Language);
                    App.mainWindow.screenshotView.SetDictationSpeech(SettingLoadModel.LangParams);
                    // Awaited, so the record view's offline list is reloaded before the remaining
                    // views refresh.
                    await App.mainWindow.recordView.ReadOfflineLanguageList();
                    App.mainWindow.officeView.SetDictationSpeech();
                    // 刷新字幕界面的语言按钮列表
                    App.mainWindow.subtitleView.RefreshLanguageButtons();
                    // 刷新翻译界面的语言组合框
                    if (TransferView.ActiveInstance != null)
                    {
                        await TransferView.ActiveInstance.LanguageSetAsync();
                    }

                    // 刷新界面顶部标题
                    string newTitle = Application.Current.TryFindResource("new_title") as string;
                    if (!string.IsNullOrEmpty(newTitle))
                    {
                        App.mainWindow.Title = newTitle;
                    }

                    // 更新托盘菜单项文本
                    App.mainWindow.notifyIcon?.RefreshTrayTitle();

                    // Rebuilds the list in the new language and restores the index; the
                    // SelectionChanged raised there lands in the _isProcessing branch and sets
                    // _pendingIdx.
                    await SetLanguageAsync();


                } while (_pendingIdx >= 0 && SettingLoadModel.Language_Index != _pendingIdx); // 有新候选就再跑一圈
                // Released after the loop, so a selection made after this point starts a new pass
                // of its own.
                _isProcessing = false;      // 做完，释放锁
            }
            catch (Exception ex)
            {
                // Releases the guard so later choices are still handled, then shows the full
                // exception text in a modal dialog.
                _isProcessing = false;
                ErrorView errorView = new ErrorView(ex.ToString());
                errorView.ShowDialog();
            }
        }

        private void SetVoiceView()
        {
        }

        /// <summary>
        /// Fills useLangBox with 19 display names whose positions are the indices passed to
        /// App.ChangeLanguage and saved as ViewLang and Language_Index; missing fields become empty
        /// strings so every position stays fixed.
        /// </summary>
        private async Task SetLanguageAsync()
        {
            // Names come from the server texts for ComboxLanguage; a null reply or missing data
            // leaves the current list and selection untouched and skips the save.
            JObject jObject = await webServices.SelectErrValueAsync(SettingLoadModel.ComboxLanguage);
            if (jObject == null || jObject["data"] == null)
                return ;
            // 安全获取 JObject
            JObject data = (JObject)jObject["data"];

            // 安全获取字段值（避免字段名错误导致访问不存在的属性报错）
            var values = new List<string>
            {
                data["follow_system"]?.ToString() ??"",
                data["langguage_zh"]?.ToString() ?? "",
                data["language_vi"]?.ToString() ?? "",
                data["language_ar"]?.ToString() ?? "",
                data["language_ja"]?.ToString() ?? "",
                data["language_en"]?.ToString() ?? "",
                data["language_it"]?.ToString() ?? "",
                data["language_es"]?.ToString() ?? "",
                data["language_tw"]?.ToString() ?? "",
                data["language_ko"]?.ToString() ?? "",
                data["language_th"]?.ToString() ?? "",
                data["language_ru"]?.ToString() ?? "",
                data["language_fr"]?.ToString() ?? "",
                data["language_pl"]?.ToString() ?? "",
                data["language_mn"]?.ToString() ?? "",
                data["language_tr"]?.ToString() ?? "",
                data["language_nl"]?.ToString() ?? "",
                data["language_ld"]?.ToString() ?? "",
                data["language_br"]?.ToString() ?? ""
            };
            // 设置 ComboBox 数据源
            useLangBox.ItemsSource = values;
            // Restoring the index raises SelectionChanged again; a choice still pending is kept.
            useLangBox.SelectedIndex = _pendingIdx >= 0 ? _pendingIdx : SettingLoadModel.Language_Index;
            // Saves SettingLoadModel, including the language values and index set by the last
            // pass.
            SettingLoad.SettingSave();
        }

        private void SetTranslation()
        {
            // Reads name and nameMark from each item of the LangParams data array; an item missing
            // either field throws on ToString.
            JObject jsonObj = SettingLoadModel.LangParams;
            // 创建结果集合
            var result = new List<TextAndValueModel>();
            foreach (JObject item in (JArray)jsonObj["data"])
            {
                var model = new TextAndValueModel();
                model.RealValue = item["nameMark"].ToString();
                model.DisplayText = item["name"].ToString();
                result.Add(model);
            }
            List<TranslateModel> translateModelLists = new List<TranslateModel>();
            foreach (JObject item in (JArray)jsonObj["data"])
            {
                TranslateModel model = new TranslateModel();
                model.name = item["name"].ToString();
                model.nameMark = item["nameMark"].ToString();
                translateModelLists.Add(model);
            }
        }

        #region 翻译方向下拉框
        private void TranBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void TranBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion

        #region 听翻译下拉框切换事件
        private void LisBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// First fill of the language list once the control is loaded, selecting the saved
        /// Language_Index since no choice is pending yet.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await SetLanguageAsync();
        }

    }
}
