/*
 * Row type for the language table. It holds one language's codes for each translation and speech
 * service, plus its display name in each interface language, all as strings.
 */
namespace YiTranslate
{
    /// <summary>
    /// One row of Asset/lang.txt: a language's codes on each service and its name in each
    /// interface language. Read by System.Text.Json, so the names are the JSON keys.
    /// </summary>
    public class LanguageRecoModel
    {
        /// <summary>
        /// System.Text.Json matches keys case-sensitively by default, so a JSON key must equal the
        /// property name exactly unless the reader's options say otherwise; a key missing from a
        /// row leaves its property null.
        /// </summary>
        public string garriraCode { get; set; }
        public string mark { get; set; }
        public string gooleCode { get; set; }
        public string nuanceCode { get; set; }
        public string baiduCode { get; set; }
        public string baiduSpeech { get; set; }
        public string offlineSpeech { get; set; }
        public string googleSpeech { get; set; }
        public string xunfeiSpeech { get; set; }
        public string youdaoSpeech { get; set; }
        public string sysatixSpeechCode { get; set; }
        public string languageNameAr { get; set; }
        public string languageName2 { get; set; }
        public string languageName3 { get; set; }
        public string languageName4 { get; set; }
        public string languageName5 { get; set; }
        public string languageName6 { get; set; }
        public string languageName7 { get; set; }
        public string languageName8 { get; set; }
        public string languageName9 { get; set; }
        public string languageName10 { get; set; }
        public string languageName11 { get; set; }
        public string languageName12 { get; set; }
        public string languageName13 { get; set; }
        public string languageNameMn { get; set; }
        public string languageNameNl { get; set; }
        public string languageNameIn { get; set; }
        public string languageNamePl { get; set; }
        public string languageNamePt { get; set; }
        public string languageNameTr { get; set; }
    }
}
