/*
 * Shows the voice-input and scan-pen panel. SetDictationSpeech fills both language combo boxes
 * from SettingLoadModel.LangParams and the labels from SettingLoadModel.InterfaceContent, so it
 * has to run after those are loaded. The combo handlers store the picked languages in the static
 * fromLan and toLan, which other code can read. The mode radio buttons write MainWindow.ModeType,
 * while the copy, auto-send and function controls forward their events to App.mainWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace YiTranslate.Views
{
    /// <summary>
    /// The voice-input / scan-pen panel of MainWindow, lifted from TransferView. The copy button,
    /// auto-send check box and function tab run MainWindow's handlers.
    /// </summary>
    public partial class OfficeView : UserControl
    {
        /// <summary>
        /// Static, so every OfficeView shares the same pair; each stays null until its combo first
        /// raises SelectionChanged.
        /// </summary>
        internal static TranslateModel fromLan;   // 来源语言
        internal static TranslateModel toLan;     // 目标语言

        public OfficeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 默认加载语言
        /// </summary>
        public void SetDictationSpeech()
        {
            try
            {
                List<TranslateModel> langList = new List<TranslateModel>();
                // If LangParams or its "data" is null, or an entry lacks "name" or "nameMark",
                // this throws before either combo is set, and the catch below reports it.
                foreach (JObject jsobject in SettingLoadModel.LangParams["data"])
                {
                    TranslateModel model = new TranslateModel();
                    model.name = jsobject["name"].ToString();
                    model.nameMark = jsobject["nameMark"].ToString();
                    langList.Add(model);
                }
                // Source defaults to the first language and target to the second; the
                // selection handlers set fromLan and toLan.
                fromCombo.ItemsSource = langList;
                fromCombo.SelectedIndex = 0;
                // Both combos take the same list instance, so they always offer the same
                // languages.
                toCombo.ItemsSource = langList;
                toCombo.SelectedIndex = 1;

                // The labels come from the server text, which is loaded once the language is set.
                JToken data = SettingLoadModel.InterfaceContent?["data"];
                // Without interface text the labels keep whatever they already show, but the combo
                // boxes above are already filled.
                if (data == null) return;
                // A missing key gives a null Text, so that label shows empty instead of failing.
                VoiceInputText.Text = data["voice_input"]?.ToString();
                AutoInputText.Text = data["auto_send"]?.ToString();
                FunctionRtn.Content = data["function_description"]?.ToString();
                HowToUse.Text = data["how_to_use"]?.ToString();
                HowToDisconnect.Text = data["how_to_disconnect"]?.ToString();
                connectionSuccess.Text = data["connection_success"]?.ToString();
                voiceKeyUsage.Text = data["voice_key_usage"]?.ToString();
                originalMode.Text = data["original_mode"]?.ToString();
                translationMode.Text = data["translation_mode"]?.ToString();
                originalTranslationMode.Text = data["original_translation_mode"]?.ToString();
                inputExample.Text = data["input_example"]?.ToString();
                translationExample.Text = data["translation_example"]?.ToString();
                inputAndTranslation.Text = data["input_and_translation"]?.ToString();
            }
            catch (Exception exc)
            {
                // Any failure opens a modal error window and then returns, leaving whatever was
                // set before the failure in place.
                ErrorView errorView = new ErrorView(exc.Message);
                errorView.ShowDialog();
            }
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passes on this control's own sender, so MainWindow's handler receives the button
            // inside OfficeView, not one of its own; App.mainWindow must already be set.
            App.mainWindow.CopyBtn_Click(sender, e);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            App.mainWindow.CheckBox_Click(sender, e);
        }

        private void FunctionRtn_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.FunctionRtn_Checked(sender, e);
        }

        private void ModeRtn_Checked(object sender, RoutedEventArgs e)
        {
            // Switches the help area from the function explanation to the mode declaration.
            FunctionExplainBorder.Visibility = Visibility.Collapsed;
            ModeDeclarationBorder.Visibility = Visibility.Visible;
        }

        private void originalRad_Checked(object sender, RoutedEventArgs e)
        {
            // The check boxes mirror the chosen radio button, so exactly one of the three ends up
            // checked.
            originalChenk.IsChecked = true;
            translateChenk.IsChecked = false;
            bothCheck.IsChecked = false;
            // ModeType is 0 for original, 1 for translation and 2 for both.
            MainWindow.ModeType = 0;
        }

        private void translateRad_Checked(object sender, RoutedEventArgs e)
        {
            originalChenk.IsChecked = false;
            translateChenk.IsChecked = true;
            bothCheck.IsChecked = false;
            MainWindow.ModeType = 1;
        }

        private void botohRad_Checked(object sender, RoutedEventArgs e)
        {
            originalChenk.IsChecked = false;
            translateChenk.IsChecked = false;
            bothCheck.IsChecked = true;
            MainWindow.ModeType = 2;
        }

        //识别语言的选择
        private void fromCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives a null SelectedItem, which makes fromLan null.
            fromLan = (TranslateModel)fromCombo.SelectedItem;
        }

        //目标语言的选择
        private void toCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            toLan = (TranslateModel)toCombo.SelectedItem;
        }
    }
}
