/*
 * Checks SettingLoad's two lookups for the interface language. Each culture name and each menu
 * label must lead SearchLanguage to the same dictionary index and SearchLanguageToCombox to the
 * same language code, and a name matching no row falls back to index 1 and "zh".
 */
using Xunit;

namespace YiTranslate.Tests
{
    public class InterfaceLanguageTests
    {
        // App.ChangeLanguage's index -> dictionary (and the code the server's selectErr takes), with a
        // culture name and the label the language menu shows.
        [Theory]
        [InlineData(1, "zh", "zh-CN", "中文简体")]
        [InlineData(2, "vi-VN", "vi", "Tiếng Việt")]
        [InlineData(3, "ar-AE", "ar", "عربي")]
        [InlineData(4, "ja-JP", "ja", "日本")]
        [InlineData(5, "en-US", "en", "English")]
        [InlineData(6, "it-IT", "it", "Italiano")]
        [InlineData(7, "es-ES", "es", "español")]
        [InlineData(8, "zh-HK", "zh-Hant", "中文繁體")]
        [InlineData(9, "ko-KR", "ko", "대한민국")]
        [InlineData(10, "th-TH", "th", "แบบไทย")]
        [InlineData(11, "ru-RU", "ru", "Русский")]
        [InlineData(12, "fr-FR", "fr", "Français")]
        [InlineData(13, "pl-PL", "pl", "Polski")]
        [InlineData(14, "MN", "MN", "Mongolian")]
        [InlineData(15, "TR", "TR", "Turkish")]
        [InlineData(16, "NL", "NL", "Dutch")]
        [InlineData(17, "ID", "ID", "Indonesian")]
        [InlineData(18, "PT-BR", "PT", "Portuguese")]
        [InlineData(19, "de-DE", "de", "Deutsch")]
        public void CultureAndLabelMapToTheDictionaryAndCode(int index, string code, string culture, string label)
        {
            // Every row is checked from both sides, so a culture and a label that drifted apart
            // would fail: for row 8, both "zh-Hant" and "中文繁體" must give 8 and "zh-HK".
            Assert.Equal(index, SettingLoad.SearchLanguage(culture));
            Assert.Equal(index, SettingLoad.SearchLanguage(label));
            Assert.Equal(code, SettingLoad.SearchLanguageToCombox(culture));
            Assert.Equal(code, SettingLoad.SearchLanguageToCombox(label));
        }

        [Fact]
        public void UnknownLanguageFallsBackToChinese()
        {
            // An unmatched name such as "xx-YY" does not throw; both lookups give the first row,
            // Chinese.
            Assert.Equal(1, SettingLoad.SearchLanguage("xx-YY"));
            Assert.Equal("zh", SettingLoad.SearchLanguageToCombox("xx-YY"));
        }
    }
}
