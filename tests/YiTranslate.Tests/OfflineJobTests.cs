/*
 * Runs the offline path end to end: a zip of model files is encrypted with AES, then decrypted by
 * FileEncryptor, unpacked by ZipExtractor and transcribed by SherpaTool. Tool's Word export and
 * AudioMetadataHelper are also checked against generated WAV files. Each test works in its own
 * folder from TestFiles.NewFolder, except the screenshot test, which uses the shared WordFile
 * folder under the base directory.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using YiTranslateFileEncryptor;

namespace YiTranslate.Tests
{
    /// <summary>Offline transcription, Word export and recording import, as RecordView joins them.</summary>
    public class OfflineJobTests
    {
        /// <summary>
        /// Text whose SHA-256 hash is the AES key; Transcribe passes the same text to DecryptFile.
        /// </summary>
        const string PackKey = "<model-file-key>";

        /// <summary>
        /// Writes the random IV in clear ahead of the ciphertext, which is the layout DecryptFile
        /// must read back for the transcription tests to pass.
        /// </summary>
        static void EncryptPack(string zipPath, string packPath)
        {
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(PackKey));
            using var output = File.Create(packPath);
            output.Write(aes.IV);
            using var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write);
            using var input = File.OpenRead(zipPath);
            input.CopyTo(crypto);
        }

        /// <summary>
        /// Each file holds only the word model. That is enough because the recognizer used here
        /// checks that the model files exist, not what they contain.
        /// </summary>
        static string Pack(string dir, params string[] files)
        {
            string content = Path.Combine(dir, "content");
            Directory.CreateDirectory(content);
            foreach (string f in files) File.WriteAllText(Path.Combine(content, f), "model");
            ZipFile.CreateFromDirectory(content, Path.Combine(dir, "pack.zip"));
            string pack = Path.Combine(dir, "asr-zh-CN.bin");
            EncryptPack(Path.Combine(dir, "pack.zip"), pack);
            return pack;
        }

        static async Task<string> Transcribe(string dir, string pack)
        {
            // The pack is decrypted to a .zip beside it and then unpacked into an Onnx folder,
            // which FileToSherpaAsync receives as its model folder.
            var zip = new FileInfo(pack + ".zip");
            new FileEncryptor().DecryptFile(PackKey, new FileInfo(pack), zip);
            string onnx = Path.Combine(dir, "Onnx");
            new ZipExtractor().ExtractZipFile(zip.FullName, onnx);
            string wav = TestFiles.Wav(Path.Combine(dir, "meeting.wav"), 1.5);
            return await new SherpaTool().FileToSherpaAsync(wav, "c01", onnx);
        }

        [Fact]
        public async Task DownloadedPackIsDecryptedUnpackedAndTranscribes()
        {
            string dir = TestFiles.NewFolder();
            string pack = Pack(dir, "silero_vad.onnx", "model.onnx", "tokens.txt");
            string text = await Transcribe(dir, pack);
            // The pattern accepts any length from 1.0 to 1.9 s, so it does not pin exactly how
            // many samples the detector keeps.
            Assert.Matches(@"^\[stand-in recognizer\] 1\.\d s of speech$", text);
        }

        [Fact]
        public async Task PackWithoutTokensGivesTheFailureText()
        {
            string dir = TestFiles.NewFolder();
            // Without tokens.txt the recognizer's constructor throws FileNotFoundException, yet
            // FileToSherpaAsync must return a text starting with 识别失败 instead of throwing.
            string text = await Transcribe(dir, Pack(dir, "silero_vad.onnx", "model.onnx"));
            Assert.StartsWith("识别失败", text);
        }

        [Fact]
        public void TranscriptSavedBesideTheRecordingIsReadBack()
        {
            string folder = TestFiles.NewFolder();
            string audio = TestFiles.Wav(Path.Combine(folder, "会议 1.wav"), 0.5);
            var tool = new Tool();
            // The two lines, split on \n, come back joined by Environment.NewLine, and the .docx
            // takes the recording's name, space included.
            tool.AudioStringToWord("第一行\n第二行", audio);
            // RecordView reads <folder>/<name>.docx
            Assert.Equal("第一行" + Environment.NewLine + "第二行", tool.ReadDocxContent(Path.Combine(folder, "会议 1.docx")));
            // A missing document reads as an empty string, not an exception.
            Assert.Equal("", tool.ReadDocxContent(Path.Combine(folder, "missing.docx")));
        }

        [Fact]
        public void ScreenshotTextSavedToWordFileHistory()
        {
            string history = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WordFile");
            // Files already in WordFile are set aside so that only the document this call writes
            // counts, and exactly one new file must appear.
            var before = Directory.Exists(history) ? Directory.GetFiles(history, "*.docx") : Array.Empty<string>();
            var tool = new Tool();
            tool.StringToWord("translated text");
            string saved = Assert.Single(Directory.GetFiles(history, "*.docx").Except(before));
            Assert.Equal("translated text", tool.ReadDocxContent(saved));
        }

        [Fact]
        public void ImportedRecordingGivesItsMetadata()
        {
            string path = TestFiles.Wav(Path.Combine(TestFiles.NewFolder(), "interview.wav"), 1);
            AudioInfo info = AudioMetadataHelper.GetAudioInfo(path);
            // The title is the file name without its extension.
            Assert.Equal("interview", info.Title);
            Assert.Equal("wav", info.Format);
            Assert.Equal(2.0, info.Duration.TotalSeconds, 2);
            Assert.Equal(new FileInfo(path).Length, info.FileSize);
        }
    }
}
