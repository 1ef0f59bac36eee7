/*
 * Builds an AudioInfo for one audio file: title, format and size come from the path and the file
 * system, and the duration comes from opening the file with NAudio.
 */
using NAudio.Wave;
using System.IO;

namespace YiTranslate
{
    /// <summary>
    /// 读取音频文件信息
    /// </summary>
    public static class AudioMetadataHelper
    {
        public static AudioInfo GetAudioInfo(string path)
        {
            AudioInfo info = new AudioInfo
            {
                Title = Path.GetFileNameWithoutExtension(path),
                Format = Path.GetExtension(path).TrimStart('.'),
                FileSize = new FileInfo(path).Length
            };
            // The reader is opened only to read TotalTime and is disposed at once, so the file is
            // not held open.
            using (AudioFileReader reader = new AudioFileReader(path))
            {
                info.Duration = reader.TotalTime;
            }
            return info;
        }
    }
}
