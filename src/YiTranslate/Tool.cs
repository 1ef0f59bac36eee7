/*
 * Groups unrelated helpers: ping timing, folder size and size formatting, Word reading and
 * writing, uuid files in task folders, downloads with progress, MD5, OCR of images, and QR and
 * Base64 image decoding. It also reads the system DPI scale and types text into the focused window
 * with SendInput. The class holds only constants, so instance methods share no state.
 * ImgToOCRAsync depends on the engine App loads.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using QRCoder;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace YiTranslate
{
    /// <summary>
    /// Ping的结果: AvgTime is the mean round trip in ms, negative when no reply came.
    /// </summary>
    public class PingResult
    {
        public double AvgTime { get; set; }
    }

    /// <summary>
    /// 工具类. WPF types stay inside the methods that use them, so the others run without WPF.
    /// </summary>
    public class Tool
    {
        /// <summary>
        /// Extension of the single file that holds a task folder's uuid.
        /// </summary>
        private const string UUID_EXTENSION = ".uuid";

        /// <summary>
        /// Pings the host count times and waits for the answers (despite the name).
        /// </summary>
        public PingResult PingAddressAsync(string host, int count, int timeoutMs)
        {
            // total sums successful round trips only, so timeouts do not lower the average; for
            // example, replies of 10 and 30 ms plus one timeout give 20.
            long total = 0;
            int replies = 0;
            // A PingException, such as an unresolvable host, ends the loop; replies gathered so
            // far still count.
            try
            {
                using (Ping ping = new Ping())
                {
                    for (int i = 0; i < count; i++)
                    {
                        PingReply reply = ping.Send(host, timeoutMs);
                        if (reply.Status == IPStatus.Success)
                        {
                            total += reply.RoundtripTime;
                            replies++;
                        }
                    }
                }
            }
            catch (PingException)
            {
            }
            // A count of 0 or no successful reply gives -1.
            return new PingResult { AvgTime = replies > 0 ? (double)total / replies : -1 };
        }

        public long GetDirectorySize(DirectoryInfo dir)
        {
            // Sums the lengths of every file in the folder and all its subfolders.
            return dir.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        public string FormatSize(long bytes)
        {
            string[] suffixes = { "B", "KB", "MB", "GB" };
            double len = bytes;
            int order = 0;
            // Divides by 1024 until below 1024 or at GB; for example, 1536000 bytes gives 1500 KB,
            // then "1.46 MB", while larger sizes stay in GB.
            while (len >= 1024 && order < suffixes.Length - 1)
            {
                order++;
                len = len / 1024;
            }
            return string.Format("{0:0.##} {1}", len, suffixes[order]);
        }

        /// <summary>
        /// 读取Word文档的文字, one line per paragraph; "" when the file is missing.
        /// </summary>
        public string ReadDocxContent(string docxPath)
        {
            if (!File.Exists(docxPath))
                return "";
            // Opened read-only; only top-level paragraphs of the body are read, so text inside
            // tables is not included.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docxPath, false))
            {
                return string.Join(Environment.NewLine, doc.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => p.InnerText));
            }
        }

        /// <summary>
        /// 保存为Word文档 in WordFile under the program folder, named after the current time.
        /// </summary>
        public void StringToWord(string text)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WordFile");
            Directory.CreateDirectory(folder);
            // The millisecond timestamp keeps names apart for saves in different milliseconds, and
            // the hyphens avoid colons, which file names cannot hold.
            WriteDocx(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".docx"), text);
        }

        /// <summary>
        /// 转写结果保存为Word文档 beside the audio, with the audio's name.
        /// </summary>
        public void AudioStringToWord(string text, string audioFilePath)
        {
            // ChangeExtension swaps the audio extension, so talk.mp3 becomes talk.docx in the same
            // folder.
            WriteDocx(Path.ChangeExtension(audioFilePath, ".docx"), text);
        }

        private static void WriteDocx(string path, string text)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                // Text is split on \n after turning \r\n into \n, so each line, empty ones
                // included, becomes one paragraph; Space Preserve keeps leading and trailing
                // spaces.
                doc.AddMainDocumentPart().Document = new Document(new Body(text.Replace("\r\n", "\n").Split('\n')
                    .Select(line => new Paragraph(new Run(new Text(line) { Space = SpaceProcessingModeValues.Preserve })))));
            }
        }

        /// <summary>
        /// The task uuid lives in a file of its own extension, so renaming the folder's files keeps it.
        /// </summary>
        public void SaveUuidToFolder(string folderPath, string uuid)
        {
            // An existing .uuid file of any name is reused, so the folder keeps a single one;
            // otherwise a new one is named after the folder, so folder Task1 gets Task1.uuid.
            string path = Directory.GetFiles(folderPath, "*" + UUID_EXTENSION).FirstOrDefault()
                ?? Path.Combine(folderPath, Path.GetFileName(folderPath) + UUID_EXTENSION);
            File.WriteAllText(path, uuid);
        }

        public string GetUuidFromFolder(string folderPath)
        {
            string path = Directory.GetFiles(folderPath, "*" + UUID_EXTENSION).FirstOrDefault();
            // With no .uuid file the result is an empty string; otherwise it is the file's whole
            // text.
            return path == null ? "" : File.ReadAllText(path);
        }

        /// <summary>
        /// 下载文件, reporting 0-100. The file appears at destPath only when complete.
        /// </summary>
        public async Task<bool> DownloadFileWithProgressAsync(string url, string destPath, IProgress<(int progress, long bytesReceived, long totalBytes)> progress)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destPath));
            // Data goes to a .part file first, and the overwriting File.Move puts it at destPath
            // only after the full body is written.
            string tempPath = destPath + ".part";
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed rather
            // than buffered whole; EnsureSuccessStatusCode throws on a non-2xx status before
            // anything is written.
            using (HttpResponseMessage response = await HttpHelper.Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                // Without a Content-Length, total is -1 and percent stays 0 until the final report
                // of 100.
                long total = response.Content.Headers.ContentLength ?? -1;
                long received = 0;
                int lastPercent = 0;
                progress?.Report((0, 0, total));
                using (Stream input = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (FileStream output = File.Create(tempPath))
                {
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                        received += read;
                        // For example, 512000 of 2048000 bytes gives 25; reports go out only when
                        // the percent changes and stays below 100, so 100 is reported once, after
                        // the move.
                        int percent = total > 0 ? (int)(received * 100 / total) : 0;
                        if (percent != lastPercent && percent < 100)
                        {
                            lastPercent = percent;
                            progress?.Report((percent, received, total));
                        }
                    }
                }
                File.Move(tempPath, destPath, true);
                progress?.Report((100, received, total));
            }
            // Reaching here means success; failures surface as exceptions, never as false.
            return true;
        }

        public string CalculateMD5(string input)
        {
            // Lowercase hex of the MD5 of the UTF-8 bytes, 32 characters long.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        /// <summary>
        /// 图片识别文字 with the OCR engine App loaded.
        /// </summary>
        public Task<string> ImgToOCRAsync(BitmapSource image)
        {
            // Encoding happens on the calling thread, and only the byte array is handed to the
            // thread pool, so the engine never touches the WPF image.
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                byte[] pngBytes = stream.ToArray();
                return Task.Run(() => App.engine.DetectText(pngBytes).Text);
            }
        }

        public ImageSource GetQRCodeImage(string text)
        {
            // Error correction level Q and 20 pixels per module; the PNG bytes are decoded into a
            // frozen image.
            return ToBitmapImage(new PngByteQRCode(QRCodeGenerator.GenerateQrCode(text, QRCodeGenerator.ECCLevel.Q)).GetGraphic(20));
        }

        public static ImageSource Base64ToBitmapImage(string base64)
        {
            return ToBitmapImage(Convert.FromBase64String(base64));
        }

        private static BitmapImage ToBitmapImage(byte[] bytes)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image needs the stream no
            // further; Freeze makes it usable from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            image.Freeze();
            return image;
        }

        [DllImport("user32.dll")]
        private static extern uint GetDpiForSystem();

        /// <summary>
        /// 系统缩放倍率 (system DPI / 96); 1.0 where user32 is missing.
        /// </summary>
        public static double GetDpiFor()
        {
            // The import is resolved on first call, so a missing user32 surfaces here as
            // DllNotFoundException.
            try
            {
                // For example, 144 DPI, which is 150% scaling, gives 1.5.
                return GetDpiForSystem() / 96.0;
            }
            catch (DllNotFoundException)
            {
                return 1.0;
            }
        }

        private const uint INPUT_KEYBOARD = 1;
        private const uint KEYEVENTF_KEYUP = 0x0002;
        private const uint KEYEVENTF_UNICODE = 0x0004;

        [StructLayout(LayoutKind.Sequential)]
        private struct KEYBDINPUT
        {
            /// <summary>
            /// wVk stays 0 for Unicode input, and the character goes in wScan.
            /// </summary>
            public ushort wVk;
            public ushort wScan;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        /// <summary>
        /// Win32 INPUT with the keyboard member; the padding gives the union MOUSEINPUT's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct INPUT
        {
            public uint type;
            public KEYBDINPUT ki;
            private int pad1;
            private int pad2;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);

        /// <summary>
        /// 把文字输入到当前窗口, each character as a Unicode key press and release.
        /// </summary>
        public static void OutputText(string text)
        {
            // Each char yields a down and an up event, so "ab" becomes four inputs; a character
            // outside the BMP is sent as its two UTF-16 surrogates.
            INPUT[] inputs = text.SelectMany(c => new[]
            {
                new INPUT { type = INPUT_KEYBOARD, ki = new KEYBDINPUT { wScan = c, dwFlags = KEYEVENTF_UNICODE } },
                new INPUT { type = INPUT_KEYBOARD, ki = new KEYBDINPUT { wScan = c, dwFlags = KEYEVENTF_UNICODE | KEYEVENTF_KEYUP } }
            }).ToArray();
            // cbSize must equal the native INPUT size for the call to be accepted; all events go
            // in one call, so other input is not inserted between them.
            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf<INPUT>());
        }
    }
}
