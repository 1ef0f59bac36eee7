namespace YiTranslate
{
    /// <summary>
    /// 卡片界面中选择的语言都对应在讯飞和微软接口上的代码
    /// </summary>
    public class TranslateModel
    {
        /// <summary>
        /// 系统语言标记
        /// </summary>
        public string sysLanguage { get; set; } = null!;

        /// <summary>
        /// 卡片界面中选择的语言简写
        /// </summary>
        public string nameMark { get; set; } = null!;

        /// <summary>
        /// 卡片界面中选择的语言名称
        /// </summary>
        public string name { get; set; } = null!;

        /// <summary>
        /// 对应的讯飞听见接口代码
        /// </summary>
        public string xfListen { get; set; } = null!;

        /// <summary>
        /// 对应的微软听见接口代码
        /// </summary>
        public string wrListen { get; set; } = null!;

        /// <summary>
        /// 对应的讯飞翻译接口代码
        /// </summary>
        public string xfTranslate { get; set; } = null!;

        /// <summary>
        /// 对应的微软翻译接口代码
        /// </summary>
        public string wrTranslate { get; set; } = null!;

        /// <summary>
        /// 对应的咸牛翻译接口代码
        /// </summary>
        public string xnCode { get; set; } = null!;

        /// <summary>
        /// 使用的翻译接口方式：0代表随机，1代表平台，2代表微软，3代表讯飞，4代表咸牛，5代表Google
        /// </summary>
        public string method { get; set; } = null!;

        /// <summary>
        /// 本机IP地址
        /// </summary>
        public string ip { get; set; } = null!;
    }
}
