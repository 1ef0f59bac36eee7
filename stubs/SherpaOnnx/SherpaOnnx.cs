// A stand-in for the sherpa-onnx speech recognizer (its native library is not served here): the types SherpaTool uses.
// The VAD segments speech by short-time energy; the recognizer checks its model files and returns a text saying
// what it is and how long the segment is, not the words.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SherpaOnnx
{
    /// <summary>
    /// bufferSizeInSeconds is ignored, and the model file is only checked for existence. The
    /// sherpa-onnx detector instead loads the Silero model and sizes its buffer from that argument.
    /// </summary>
    public struct SileroVadModelConfig
    {
        public string Model;
        public float MinSpeechDuration;
        public float MinSilenceDuration;
    }

    public struct VadModelConfig
    {
        public SileroVadModelConfig SileroVad;
        public int SampleRate;
    }

    public class SpeechSegment
    {
        public int Start;
        public float[] Samples;
    }

    public class VoiceActivityDetector : IDisposable
    {
        private const double Threshold = 0.01; // RMS of a frame counted as speech
        private readonly int frame, minSpeech, minSilence;
        private readonly List<float> pending = new List<float>();
        private readonly Queue<SpeechSegment> segments = new Queue<SpeechSegment>();
        private List<float> speech;
        private int speechStart, silence, position;

        public VoiceActivityDetector(VadModelConfig config, float bufferSizeInSeconds)
        {
            if (!File.Exists(config.SileroVad.Model)) throw new FileNotFoundException("VAD model not found: " + config.SileroVad.Model, config.SileroVad.Model);
            frame = config.SampleRate / 50; // 20 ms
            minSpeech = (int)(config.SileroVad.MinSpeechDuration * config.SampleRate);
            minSilence = (int)(config.SileroVad.MinSilenceDuration * config.SampleRate);
        }

        public void AcceptWaveform(float[] samples)
        {
            pending.AddRange(samples);
            int n = 0;
            for (; n + frame <= pending.Count; n += frame) Step(pending.GetRange(n, frame));
            pending.RemoveRange(0, n);
        }

        private void Step(List<float> f)
        {
            bool loud = Math.Sqrt(f.Sum(s => (double)s * s) / f.Count) > Threshold;
            if (speech == null)
            {
                if (loud) { speech = new List<float>(f); speechStart = position; silence = 0; }
            }
            else
            {
                speech.AddRange(f);
                silence = loud ? 0 : silence + f.Count;
                if (silence >= minSilence) End();
            }
            position += f.Count;
        }

        private void End()
        {
            int length = speech.Count - silence;
            if (length >= minSpeech) segments.Enqueue(new SpeechSegment { Start = speechStart, Samples = speech.GetRange(0, length).ToArray() });
            speech = null;
        }

        public void Flush()
        {
            if (pending.Count > 0) Step(new List<float>(pending));
            pending.Clear();
            if (speech != null) End();
        }

        public bool IsEmpty() => segments.Count == 0;
        public SpeechSegment Front() => segments.Peek();
        public void Pop() => segments.Dequeue();
        /// <summary>
        /// Does nothing here, whereas the sherpa-onnx detector releases its native object on
        /// Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public struct OfflineSenseVoiceModelConfig
    {
        public string Model;
        public int UseInverseTextNormalization;
    }

    public struct OfflineWhisperModelConfig
    {
        public string Encoder;
        public string Decoder;
    }

    public struct OfflineParaformerModelConfig
    {
        public string Model;
    }

    public struct OfflineTransducerModelConfig
    {
        public string Encoder;
        public string Decoder;
        public string Joiner;
    }

    public struct OfflineModelConfig
    {
        public OfflineSenseVoiceModelConfig SenseVoice;
        public OfflineWhisperModelConfig Whisper;
        public OfflineParaformerModelConfig Paraformer;
        public OfflineTransducerModelConfig Transducer;
        public string Tokens;
        public int NumThreads;
        public string Provider;
    }

    public struct FeatureConfig
    {
        public int SampleRate;
        public int FeatureDim;
    }

    public struct OfflineRecognizerConfig
    {
        public FeatureConfig FeatConfig;
        public OfflineModelConfig ModelConfig;
        public string DecodingMethod;
    }

    public class OfflineRecognizerResult
    {
        public string Text;
    }

    public class OfflineStream : IDisposable
    {
        internal readonly List<float> Samples = new List<float>();
        internal int SampleRate;

        public OfflineRecognizerResult Result { get; internal set; }

        public void AcceptWaveform(int sampleRate, float[] samples)
        {
            SampleRate = sampleRate;
            Samples.AddRange(samples);
        }

        public void Dispose() { }
    }

    public class OfflineRecognizer : IDisposable
    {
        /// <summary>
        /// Only file existence is checked, and NumThreads, Provider, DecodingMethod and FeatConfig
        /// are never read. sherpa-onnx loads and runs the models with these settings.
        /// </summary>
        public OfflineRecognizer(OfflineRecognizerConfig config)
        {
            var m = config.ModelConfig;
            var files = new[] { m.SenseVoice.Model, m.Whisper.Encoder, m.Whisper.Decoder, m.Paraformer.Model,
                m.Transducer.Encoder, m.Transducer.Decoder, m.Transducer.Joiner }.Where(f => !string.IsNullOrEmpty(f));
            foreach (var file in files.Append(m.Tokens))
            {
                if (!File.Exists(file)) throw new FileNotFoundException("Model file not found: " + file, file);
            }
        }

        public OfflineStream CreateStream() => new OfflineStream();

        public void Decode(OfflineStream stream)
        {
            double seconds = stream.SampleRate > 0 ? (double)stream.Samples.Count / stream.SampleRate : 0;
            stream.Result = new OfflineRecognizerResult
            {
                Text = string.Format(CultureInfo.InvariantCulture, "[stand-in recognizer] {0:0.0} s of speech", seconds)
            };
        }

        public void Dispose() { }
    }
}
