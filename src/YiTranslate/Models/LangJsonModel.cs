namespace YiTranslate
{
    /// <summary>
    /// 丰富语种和项目接口返回Json参数
    /// </summary>
    internal class LangJsonModel
    {
        /// <summary>
        /// 语言标记
        /// </summary>
        public string sysLang { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        public string sysType { get; set; }
    }
}
