/*
 * Holds one audio file's name without extension, its extension without the dot, its duration and
 * its size in bytes.
 */
using System;

namespace YiTranslate
{
    /// <summary>
    /// 音频文件信息
    /// </summary>
    public class AudioInfo
    {
        public string Title { get; set; }
        public string Format { get; set; }
        public TimeSpan Duration { get; set; }
        public long FileSize { get; set; }
    }
}
