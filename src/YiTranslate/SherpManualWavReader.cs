/*
 * Loads an audio file through NAudio as a flat array of float samples and shapes it for a speech
 * recognizer that expects 16 kHz mono. ReadWavFileForSherpa checks that the file exists, prints
 * the source format via CheckAudioFormat and reads every sample. It then passes the array through
 * ConvertToMono when there is more than one channel, and through ResampleAudio when the rate is
 * not 16000. Downmixing runs before resampling, so the resampler sees one value per time step. The
 * returned rate is 16000 whenever resampling ran, otherwise it is the file's own rate.
 */
using System;
using System.IO;
using NAudio.Wave;

namespace YiTranslate
{
    public class SherpManualWavReader
    {
        public static (int sampleRate, float[] samples) ReadWavFileForSherpa(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("音频文件不存在: " + filePath);

            // 使用 NAudio 读取音频文件
            using (var reader = new AudioFileReader(filePath))
            {
                // 获取音频格式信息
                CheckAudioFormat(reader.WaveFormat, filePath, reader.TotalTime);

                // 读取所有音频数据
                float[] samples = new float[reader.Length / (reader.WaveFormat.BitsPerSample / 8)];
                int samplesRead = reader.Read(samples, 0, samples.Length);

                // 调整数组大小到实际读取的样本数
                if (samplesRead < samples.Length)
                {
                    Array.Resize(ref samples, samplesRead);
                }

                // 如果是多声道，转换为单声道
                if (reader.WaveFormat.Channels > 1)
                {
                    samples = ConvertToMono(samples, reader.WaveFormat.Channels);
                }

                // 检查采样率，Sherpa通常需要16kHz
                if (reader.WaveFormat.SampleRate != 16000)
                {
                    samples = ResampleAudio(samples, reader.WaveFormat.SampleRate, 16000);
                    return (16000, samples);
                }

                return (reader.WaveFormat.SampleRate, samples);
            }
        }


        private static void CheckAudioFormat(WaveFormat format, string filePath, TimeSpan duration)
        {
            Console.WriteLine($"文件: {Path.GetFileName(filePath)}");
            Console.WriteLine($"  采样率: {format.SampleRate}Hz");
            Console.WriteLine($"  声道数: {format.Channels}");
            Console.WriteLine($"  位深度: {format.BitsPerSample}-bit");
            Console.WriteLine($"  时长: {duration:hh\\:mm\\:ss}");

            if (format.SampleRate != 16000)
            {
                Console.WriteLine("  提示: 建议使用 16kHz 采样率以获得最佳识别效果");
            }

            if (format.Channels != 1)
            {
                Console.WriteLine("  提示: 检测到多声道音频，将自动转换为单声道");
            }
        }

        private static float[] ConvertToMono(float[] interleavedSamples, int channels)
        {
            if (channels == 1) return interleavedSamples;

            // Averages each frame of interleaved values: stereo [L0,R0,L1,R1] gives
            // [(L0+R0)/2,(L1+R1)/2], and a trailing incomplete frame is dropped by the integer
            // division.
            int monoLength = interleavedSamples.Length / channels;
            float[] monoSamples = new float[monoLength];

            // 简单平均各声道
            for (int i = 0; i < monoLength; i++)
            {
                float sum = 0;
                for (int channel = 0; channel < channels; channel++)
                {
                    sum += interleavedSamples[i * channels + channel];
                }
                monoSamples[i] = sum / channels;
            }

            Console.WriteLine($"已将 {channels} 声道音频转换为单声道");
            return monoSamples;
        }

        private static float[] ResampleAudio(float[] samples, int sourceRate, int targetRate)
        {
            if (sourceRate == targetRate) return samples;

            // Linear interpolation at fractional source positions: converting 44100 to 16000 gives
            // ratio 2.75625, so 1000 samples become 362, and output 1 reads position 2.75625,
            // blending samples 2 and 3 with weights 0.24375 and 0.75625.
            double ratio = (double)sourceRate / targetRate;
            int newLength = (int)(samples.Length / ratio);
            float[] resampled = new float[newLength];

            // 线性插值重采样
            for (int i = 0; i < newLength; i++)
            {
                double sourceIndex = i * ratio;
                int index1 = (int)Math.Floor(sourceIndex);
                // Clamped so the last output position never reads past the end; in that case
                // index2 equals index1.
                int index2 = Math.Min(index1 + 1, samples.Length - 1);
                double fraction = sourceIndex - index1;

                resampled[i] = (float)(samples[index1] * (1 - fraction) + samples[index2] * fraction);
            }

            Console.WriteLine($"已将音频从 {sourceRate}Hz 重采样到 {targetRate}Hz");
            return resampled;
        }
    }
}
