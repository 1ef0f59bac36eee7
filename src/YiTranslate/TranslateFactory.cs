using System.Threading.Tasks;

namespace YiTranslate
{
    /// <summary>
    /// 翻译入口; both hand on to the translation server.
    /// </summary>
    public static class TranslateFactory
    {
        public static Task<string> Translation(string text, string fromNameMark, string toNameMark)
        {
            return WebServices.ToTranslateAsync(text, fromNameMark, toNameMark);
        }

        /// <summary>
        /// 扫描笔翻译: the source is the pen's language code.
        /// </summary>
        public static Task<string> TranslationScanpen(string text, string fromXnCode, string toNameMark)
        {
            return WebServices.ToTranslateAsync(text, fromXnCode, toNameMark);
        }
    }
}
