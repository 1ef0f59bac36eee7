namespace YiTranslate
{
    /// <summary>
    /// 获取全部支持的语种的返回结果Json
    /// </summary>
    public class OfflineLanguageModel
    {
        /// <summary>
        /// 简写语种
        /// </summary>
        public string nameMark { get; set; } = null!;
        /// <summary>
        /// 语种名称
        /// </summary>
        public string offlineLangName { get; set; } = null!;
        /// <summary>
        /// 语音购买点数
        /// </summary>
        public string buyPoint { get; set; } = null!;
        /// <summary>
        /// 购买状态（1：可直接下载，2：需购买才可下载）
        /// </summary>
        public string buyState { get; set; } = null!;
        /// <summary>
        /// 是否下载（true：已下载，false：未下载）
        /// </summary>
        public bool isDownloaded { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public string fileSize { get; set; } = null!;
        /// <summary>
        /// 文件路径。如果是已下载，为文件绝对路径；如果未下载，该值为空
        /// </summary>
        public string filePath { get; set; } = null!;
        /// <summary>
        /// 语言包资源下载地址
        /// </summary>
        public string asrResUrl { get; set; } = null!;
        /// <summary>
        /// 输入语言标记
        /// </summary>
        public string asrCode { get; set; } = null!;
        /// <summary>
        /// 语言包资源压缩包名称
        /// </summary>
        public string asrResName { get; set; } = null!;
    }
}
