/*
 * Checks that a device language code, found with FindLanguageReco and named with SearchLanguage,
 * comes back as that language's name written in the interface language from
 * SettingLoadModel.Language. It runs for seven interface languages, and an empty string must come
 * back when no entry matches.
 */
using Xunit;

namespace YiTranslate.Tests
{
    public class LanguageRecoTests
    {
        [Theory]
        [InlineData("zh", "英语", "日语", "繁体中文", "葡萄牙语")]
        [InlineData("zh-HK", "英語", "日語", "繁體中文", "葡萄牙語")]
        [InlineData("en-US", "English", "Japanese", "Traditional Chinese", "Portuguese")]
        [InlineData("de-DE", "Englisch", "Japanisch", "Chinesisch (traditionell)", "Portugiesisch")]
        [InlineData("ar-AE", "الإنجليزية", "اليابانية", "الصينية التقليدية", "البرتغالية")]
        [InlineData("MN", "Англи хэл", "Япон хэл", "Хятад хэл (уламжлалт)", "Португал хэл")]
        [InlineData("PT-BR", "Inglês", "Japonês", "Chinês tradicional", "Português")]
        public void DeviceCodeGivesTheNameInTheInterfaceLanguage(string ui, string en, string ja, string zhTw, string pt)
        {
            // Read the shipped Asset/lang.txt again, whatever an earlier test left loaded.
            SettingLoadModel.langRecoJson = null;
            // Set before the lookups because the returned name depends on it: "en" gives 英语 under
            // "zh" but Englisch under "de-DE".
            SettingLoadModel.Language = ui;
            string Name(string code) => TouchSocket.SearchLanguage(TouchSocket.FindLanguageReco(code));
            Assert.Equal(en, Name("en"));    // garriraCode
            Assert.Equal(ja, Name("ja-JP")); // mark
            Assert.Equal(zhTw, Name("zh-TW")); // gooleCode
            Assert.Equal(pt, Name("pt-PT")); // prefix of garriraCode
            Assert.Equal("", Name("xx"));
        }
    }
}
