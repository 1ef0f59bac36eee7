namespace YiTranslate
{
    /// <summary>
    /// 用于修改Wav文件的头里信息
    /// </summary>
    public class WavFileModel
    {
        /// <summary>
        /// 语种名称
        /// </summary>
        public string file_name { get; set; } = null!;
        /// <summary>
        /// 语言包大小
        /// </summary>
        public long file_size { get; set; }
        /// <summary>
        /// 语言包的MD5
        /// </summary>
        public string file_md5 { get; set; } = null!;
        /// <summary>
        /// WAV语种标记
        /// </summary>
        public string file_mime { get; set; } = null!;
        /// <summary>
        /// 主题ID
        /// </summary>
        public int theme_id { get; set; }
        /// <summary>
        /// 语种ID
        /// </summary>
        public int file_lang_id { get; set; }
        /// <summary>
        /// 语音时长
        /// </summary>
        public int file_duration { get; set; }
    }
}
