namespace YiTranslate
{
    /// <summary>
    /// 离线语音合成使用的Json数据结构
    /// </summary>
    public class OnnxUrlModel
    {
        /// <summary>
        /// 简写语种
        /// </summary>
        public string nameMark { get; set; } = null!;
        /// <summary>
        /// 机器翻译语种标记
        /// </summary>
        public string trans_code { get; set; } = null!;
        /// <summary>
        /// 语音识别语种标记
        /// </summary>
        public string asr_code { get; set; } = null!;
        /// <summary>
        /// 语音合成语种标记
        /// </summary>
        public string tts_code { get; set; } = null!;
        /// <summary>
        /// 机器翻译模型名称
        /// </summary>
        public string trans_res_name { get; set; } = null!;
        /// <summary>
        /// 机器翻译模型下载地址
        /// </summary>
        public string trans_res_url { get; set; } = null!;
        /// <summary>
        /// 语音识别模型名称
        /// </summary>
        public string asr_res_name { get; set; } = null!;
        /// <summary>
        /// 语音识别模型下载地址
        /// </summary>
        public string asr_res_url { get; set; } = null!;
        /// <summary>
        /// 语音合成模型名称
        /// </summary>
        public string tts_res_name { get; set; } = null!;
        /// <summary>
        /// 语音合成模型下载地址
        /// </summary>
        public string tts_res_url { get; set; } = null!;
        /// <summary>
        /// 语言名称
        /// </summary>
        public string language_name { get; set; } = null!;
        /// <summary>
        /// 语言本土名称
        /// </summary>
        public string language_native_name { get; set; } = null!;
        /// <summary>
        /// 语言英文名称
        /// </summary>
        public string language_english_name { get; set; } = null!;
        /// <summary>
        /// 展示顺序，从小到大
        /// </summary>
        public int display_order { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public string file_size { get; set; } = null!;
    }
}
