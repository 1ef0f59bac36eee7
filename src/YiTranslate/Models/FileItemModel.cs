using System;

namespace YiTranslate
{
    /// <summary>
    /// 声音文件Model
    /// </summary>
    class FileItemModel
    {
        /// <summary>
        /// 声音文件名称
        /// </summary>
        public string FileName { get; set; } = null!;
        /// <summary>
        /// 声音文件创建日期
        /// </summary>
        public string FileTime { get; set; } = null!;
        /// <summary>
        /// 声音文件路径
        /// </summary>
        public string FilePath { get; set; } = null!;
        /// <summary>
        /// 声音文件时长
        /// </summary>
        public long FileLength { get; set; }
        /// <summary>
        /// 声音文件时长，大致时间
        /// </summary>
        public TimeSpan FileDuration { get; set; }
    }
}
