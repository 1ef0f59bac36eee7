/*
 * Shows the shortcut settings panel and copies the user's choices into the static settings in
 * SettingLoad and SettingLoadModel. The constructor fills the modifier and letter lists and
 * selects the stored positions. Changing SelectedKeyItem reloads the localized labels and rebuilds
 * the side-key list. Selection handlers store the chosen text or index, and the two capture-key
 * handlers also rewrite the hotkey label on the main window's screenshot view. Writes guarded by
 * SetView.MainLoad are skipped while it is 0, so selections made in code at such a time are not
 * stored.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace YiTranslate.Views
{
    public partial class KeySettingView : UserControl
    {
        public KeySettingView()
        {
            this.InitializeComponent();
            KeySettingLoad();
        }
        
        /// <summary>
        /// Setting this to a value different from the current one runs OnSelectedItemChanged, which
        /// is how the labels and side-key list get refreshed; the default is an empty string, so
        /// assigning "" first does nothing.
        /// </summary>
        public string SelectedKeyItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        // 使用方法组而非 lambda
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, as WPF requires, and d is the view whose property changed.
            // Each label and its "1" twin get the same resource text, and a missing key leaves the
            // label empty.
            var control = (KeySettingView)d;
            control.keyboard.Content = Application.Current.TryFindResource("FAST_SETTINGS") as string;
            control.keyboard1.Content = Application.Current.TryFindResource("FAST_SETTINGS") as string;
            control.screenshot.Content = Application.Current.TryFindResource("div_aiSc") as string;
            control.screenshot1.Content = Application.Current.TryFindResource("div_aiSc") as string;
            control.mouse.Content = Application.Current.TryFindResource("one_Mouse_key_settings") as string;
            control.mouse1.Content = Application.Current.TryFindResource("one_Mouse_key_settings") as string;
            control.sideBond.Content = Application.Current.TryFindResource("one_div_key") as string;
            control.sideBond1.Content = Application.Current.TryFindResource("one_div_key") as string;
            
            // The list is rebuilt on each change so its text follows the loaded resources; the
            // real values "0" and "1" are what SettingLoadModel.UserSetting receives.
            List<TextAndValueModel> SideViewItem = new List<TextAndValueModel>
            {
                new TextAndValueModel(Application.Current.TryFindResource("SCREENSHOT") as string, "0"),
                new TextAndValueModel(Application.Current.TryFindResource("div_tra") as string, "1")
            };
            control.SideKeyBox.ItemsSource = SideViewItem;
            control.SideKeyBox.DisplayMemberPath = "DisplayText";
            control.SideKeyBox.SelectedValuePath = "RealValue";
            // Restores the stored side-key choice by position, so 0 is the entry with real value
            // "0"; assigning it raises SelectionChanged like a user pick.
            control.SideKeyBox.SelectedIndex = SettingLoadModel.UserSetting_Index;
        }
        

        // 依赖属性：PropertyChanged 回调使用方法组
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                "SelectedKeyItem",
                typeof(string),
                typeof(KeySettingView),
                new PropertyMetadata("", OnSelectedItemChanged)); // ★ 方法组，非 lambda


        //  快捷设置
        public void KeySettingLoad()
        {
            // OcrKeyItem is a position in this list, so 0 selects "Ctrl+Shift" and 2 selects
            // "Ctrl"; reordering the list changes what saved settings mean.
            List<string> keyOptions = new List<string> { "Ctrl+Shift", "Ctrl+Alt", "Ctrl" };
            captureBox.ItemsSource = keyOptions;
            captureBox.SelectedIndex = SettingLoad.OcrKeyItem;
            
            List<string> items = new List<string>();
            // OcrLetKeyItem is likewise a position: 0 is "A" and 25 is "Z".
            items.AddRange(new string[]
            {
                "A", "B", "C", "D", "E", "F", "G", "H", "I", "J",
                "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                "U", "V", "W", "X", "Y", "Z"
            });
            letterBox.ItemsSource = items;
            letterBox.SelectedIndex = SettingLoad.OcrLetKeyItem;
        }

        //窗口截图快捷键
        private void captureBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is saved before the label is rebuilt from both stored indexes, so the
            // label pairs the new modifier with the current letter; with results "Ctrl" and "Q" it
            // reads " (Ctrl+Q)".
            if (captureBox.SelectedValue != null && SetView.MainLoad != 0)
            {
                SettingLoadModel.WindowKey = captureBox.SelectedValue.ToString();
                SettingLoad.OcrKeyItem = captureBox.SelectedIndex;
                App.mainWindow.screenshotView.KeyText.Text = " (" + SettingLoad.GetWindowKeyText(SettingLoad.OcrKeyItem) + "+" + SettingLoad.GetHotKey(SettingLoad.OcrLetKeyItem).ToString() + ")";
            }
        }

        //键盘首字母选择
        private void letterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirror of the modifier handler: the new letter is paired with the stored modifier in
            // the same label.
            if (letterBox.SelectedValue != null && SetView.MainLoad != 0)
            {
                SettingLoadModel.HotKey = letterBox.SelectedValue.ToString();
                SettingLoad.OcrLetKeyItem = letterBox.SelectedIndex;
                App.mainWindow.screenshotView.KeyText.Text = " (" + SettingLoad.GetWindowKeyText(SettingLoad.OcrKeyItem) + "+" + SettingLoad.GetHotKey(SettingLoad.OcrLetKeyItem).ToString() + ")";
            }
        }

        private void captureBox_Selected(object sender, RoutedEventArgs e)
        {
            
        }

        //侧键设置
        private void sideKeyBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //侧键集成设置
            var comBox = sender as ComboBox;
            // The real value is saved without the MainLoad check, while the index below is saved
            // only when MainLoad is non-zero.
            if (comBox != null && comBox.SelectedValue != null)
            {
                SettingLoadModel.UserSetting = comBox.SelectedValue.ToString();
            }
            
            if (SideKeyBox.SelectedValue != null && SetView.MainLoad != 0)
            {
                SettingLoadModel.UserSetting_Index = SideKeyBox.SelectedIndex;
            }
        }

        //语音输入快捷键选择
        private void voiceInputBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comBox = sender as ComboBox;
            // A cleared selection leaves VoiceSetting unchanged.
            if (comBox != null && comBox.SelectedValue != null)
            {
                SettingLoadModel.VoiceSetting = comBox.SelectedValue.ToString();
            }
        }

        //物理按键选择
        private void CbKey1_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comBox = sender as ComboBox;
            if (comBox != null)
            {
                // The item's text is stored here, its position only when MainLoad is non-zero;
                // CbKey2 follows the same pattern for the second key.
                SettingLoad.VoiceWinKeyItem = comBox.SelectedItem.ToString();
            }

            if (comBox.SelectedValue != null && SetView.MainLoad != 0)
            {
                SettingLoad.VoiceWinKeyIndex = comBox.SelectedIndex;
            }
        }

        //物理按键选择
        private void CbKey2_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comBox = sender as ComboBox;
            if (comBox != null)
            {
                SettingLoad.VoiceLetKeyItem = comBox.SelectedItem.ToString();
            }

            if (comBox.SelectedValue != null && SetView.MainLoad != 0)
            {
                SettingLoad.VoiceLetKeyIndex = comBox.SelectedIndex;
            }
        }

        private void CbLan_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


    }
}
