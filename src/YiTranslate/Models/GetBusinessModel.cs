namespace YiTranslate
{
    /// <summary>
    /// 丰富语种和项目接口返回Json参数
    /// </summary>
    internal class GetBusinessModel
    {
        /// <summary>
        /// 语言
        /// </summary>
        public string symbol { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        public string category { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public string project { get; set; }
        /// <summary>
        /// 平台
        /// </summary>
        public string platform { get; set; }
    }
}
