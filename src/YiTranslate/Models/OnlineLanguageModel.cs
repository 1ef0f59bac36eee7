namespace YiTranslate
{
    /// <summary>
    /// 获取语音识别支持的语言的返回结果Json
    /// </summary>
    public class OnlineLanguageModel
    {
        /// <summary>
        /// 语音识别语种标记
        /// </summary>
        public string langId { get; set; }
        /// <summary>
        /// 语种名称
        /// </summary>
        public string localeName { get; set; }
    }
}
