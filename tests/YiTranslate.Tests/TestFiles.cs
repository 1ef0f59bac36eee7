/*
 * Makes scratch folders under the temp directory, each named by a fresh GUID, and writes test WAV
 * files that frame a sine tone with silence.
 */
using NAudio.Wave;

namespace YiTranslate.Tests
{
    /// <summary>Scratch folders and WAV files the tests make.</summary>
    static class TestFiles
    {
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "yitranslate-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>16 kHz mono: silence, a tone of toneSeconds, silence.</summary>
        public static string Wav(string path, double toneSeconds)
        {
            var format = WaveFormat.CreateIeeeFloatWaveFormat(16000, 1);
            using var writer = new WaveFileWriter(path, format);
            // Lead is 8000 samples, half a second at 16 kHz; toneSeconds 1.5 gives 24000 tone
            // samples, so 40000 in all.
            int lead = 8000, tone = (int)(toneSeconds * 16000);
            for (int i = 0; i < lead + tone + lead; i++)
                writer.WriteSample(i >= lead && i < lead + tone ? 0.3f * MathF.Sin(i * 0.2f) : 0f);
            return path;
        }
    }
}
