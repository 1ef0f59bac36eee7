/*
 * Transcribes an audio or video file to text on a background thread using sherpa-onnx.
 * FileToSherpaAsync checks that the process is 64-bit and that the file exists.
 * ProcessAudioWithVAD then decodes the file with NAudio, turns it into 16 kHz mono and streams it
 * through a Silero voice activity detector. Each speech segment the detector emits goes to
 * RecognizeSegment, which decodes it with an offline recognizer built by CreateRecognizerConfig
 * for the chosen model type. Non-empty segment texts are joined with spaces, and failures come
 * back as message strings rather than exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SherpaOnnx;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace YiTranslate
{
    public class SherpaTool
    {
        /// <summary>
        /// 将文件或视频转换为文本
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="modelPath">模型路径</param>
        /// <returns>文本</returns>
        public async Task<string> FileToSherpaAsync(string filePath, string modelType, string modelPath, IProgress<int> progress = null)
        {
            // A pointer size other than 8 bytes means a 32-bit process; the message is returned
            // without touching SherpaOnnx.
            if (IntPtr.Size != 8)
            {
                return "错误：SherpaOnnx 必须在 x64 模式下运行。请在 Visual Studio 项目属性中取消勾选“首选 32 位”。";
            }

            return await Task.Run(() =>
            {
                try {
                    if (!File.Exists(filePath))
                    {
                        return "文件不存在";
                    }
                    return ProcessAudioWithVAD(filePath, modelType, modelPath, progress);
                }catch(Exception ex) {
                    return "识别失败: " + ex.Message;
                }
            }).ConfigureAwait(false);
        }

        private string ProcessAudioWithVAD(string filePath, string modelType, string modelPath, IProgress<int> progress = null)
        {
            // 1. 初始化 VAD 配置
            var vadConfig = new VadModelConfig();
            // The VAD model must sit in the same folder as the recognizer model; without it
            // processing stops with FileNotFoundException, which the caller turns into a failure
            // string.
            string vadModelPath = Path.Combine(modelPath, "silero_vad.onnx");
            if (!File.Exists(vadModelPath))
            {
                throw new FileNotFoundException("未在模型目录找到 silero_vad.onnx");
            }

            vadConfig.SileroVad.Model = vadModelPath;
            vadConfig.SileroVad.MinSpeechDuration = 0.25f;
            vadConfig.SileroVad.MinSilenceDuration = 0.5f;
            vadConfig.SampleRate = 16000;

            // 2. 初始化识别器配置
            var recConfig = CreateRecognizerConfig(modelType, modelPath);

            var results = new List<string>();

            using (var vad = new VoiceActivityDetector(vadConfig, 60f))
            using (var recognizer = new OfflineRecognizer(recConfig))
            using (var audioFile = new AudioFileReader(filePath))
            {
                // VAD 需要 16kHz 单声道，且必须是 float32 输入
                var resampler = new WdlResamplingSampleProvider(audioFile.ToMono(), 16000);

                float[] buffer = new float[8000]; // 每次处理 0.5秒 数据 (16000 * 0.5)
                int samplesRead;
                
                long totalSamples = 0;
                // 统一时长计算逻辑：使用 TotalTime 属性
                double totalTime = audioFile.TotalTime.TotalSeconds;
                // Expected sample count for progress, taken from the reported duration: a 30 s
                // file gives 480000, so after 24000 samples have been read the report is 5.
                double totalExpectedSamples = totalTime * 16000;

                while ((samplesRead = resampler.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // A short final read leaves values from the previous chunk in the buffer tail,
                    // so only the filled part is copied and passed on.
                    float[] currentChunk = samplesRead == buffer.Length ? buffer : buffer.Take(samplesRead).ToArray();
                    
                    // 送入 VAD 进行活动检测
                    vad.AcceptWaveform(currentChunk);

                    // 提取已经切分好的有效语音段
                    while (!vad.IsEmpty())
                    {
                        SpeechSegment segment = vad.Front();
                        string segmentText = RecognizeSegment(segment.Samples, recognizer);
                        if (!string.IsNullOrWhiteSpace(segmentText))
                        {
                            results.Add(segmentText);
                        }
                        vad.Pop();
                    }

                    totalSamples += samplesRead;

                    // 报告进度（基于已读取的样本数）
                    if (progress != null)
                    {
                        int percent = (int)((totalSamples * 100) / totalExpectedSamples);
                        progress.Report(percent);
                    }
                }

                // 处理流结束后残留在 VAD 缓冲区的数据
                vad.Flush();
                while (!vad.IsEmpty())
                {
                    SpeechSegment segment = vad.Front();
                    string segmentText = RecognizeSegment(segment.Samples, recognizer);
                    if (!string.IsNullOrWhiteSpace(segmentText))
                    {
                        results.Add(segmentText);
                    }
                    vad.Pop();
                }
            }

            return string.Join(" ", results);
        }

        private string RecognizeSegment(float[] samples, OfflineRecognizer recognizer)
        {
            // Empty segments yield null, which the callers' whitespace check discards.
            if (samples == null || samples.Length == 0) return null;

            // 确保数据在托管内存中稳定
            GCHandle handle = GCHandle.Alloc(samples, GCHandleType.Pinned);
            try
            {
                // Each segment gets a fresh stream, so segments are decoded independently, with no
                // context carried between them.
                using (var stream = recognizer.CreateStream())
                {
                    // 处理 wave 数据
                    stream.AcceptWaveform(16000, samples);
                    recognizer.Decode(stream);
                    return stream.Result?.Text?.Trim();
                }
            }
            finally
            {
                if (handle.IsAllocated) handle.Free();
            }
        }

        private OfflineRecognizerConfig CreateRecognizerConfig(string modelType, string modelPath)
        {
            var config = new OfflineRecognizerConfig();
            config.ModelConfig.NumThreads = 2;
            config.ModelConfig.Provider = "cpu";
            config.DecodingMethod = "greedy_search";

            string mPath = Path.GetFullPath(modelPath);

            // 根据模型文件夹的文件名进行映射
            switch (modelType.ToLower())
            {
                case "c01": // SenseVoice 综合模型
                    config.ModelConfig.SenseVoice.Model = Path.Combine(mPath, "model.onnx");
                    config.ModelConfig.Tokens = Path.Combine(mPath, "tokens.txt");
                    config.ModelConfig.SenseVoice.UseInverseTextNormalization = 1;
                    break;

                case "c03": // Whisper 模型
                    // 注意：Whisper 使用的是专用的 Encoder 和 Decoder 文件
                    config.ModelConfig.Whisper.Encoder = Path.Combine(mPath, "encoder.onnx");
                    config.ModelConfig.Whisper.Decoder = Path.Combine(mPath, "decoder.onnx");
                    config.ModelConfig.Tokens = Path.Combine(mPath, "tokens.txt");
                    break;

                case "c02": // Paraformer 模型
                    config.ModelConfig.Paraformer.Model = Path.Combine(mPath, "model.onnx");
                    config.ModelConfig.Tokens = Path.Combine(mPath, "tokens.txt");
            
                    // 特征配置
                    config.FeatConfig = new FeatureConfig 
                    { 
                        SampleRate = 16000, 
                        FeatureDim = 80 
                    };
                    break;

                
                default: // 默认 Transducer 模式
                    config.ModelConfig.Transducer.Encoder = Path.Combine(mPath, "encoder.onnx");
                    config.ModelConfig.Transducer.Decoder = Path.Combine(mPath, "decoder.onnx");
                    config.ModelConfig.Transducer.Joiner = Path.Combine(mPath, "joiner.onnx");
                    config.ModelConfig.Tokens = Path.Combine(mPath, "tokens.txt");
                    break;
            }

            return config;
        }

    }
}
