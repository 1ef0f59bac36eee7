namespace YiTranslate
{
    /// <summary>
    /// 翻译请求; the lowercase names are the JSON keys.
    /// </summary>
    public class ToTranModel
    {
        public string text { get; set; }
        public string source { get; set; }
        public string target { get; set; }
    }
}
