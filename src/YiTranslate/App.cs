/*
 * Handles application startup plus a set of helpers used around it. OnStartup first enforces a
 * single instance with a named mutex and a named event. It then hooks global exception handlers,
 * loads settings, server URLs and language data, applies a UI language dictionary, shows the main
 * window, and finally builds the PaddleOCR engine into static fields that other code reads. Both
 * exception handlers append to one crash log and throttle popups per message through one shared
 * dictionary. The remaining classes list audio files and describe devices through NAudio, extract
 * zip archives while keeping entries inside the target folder, wrap a ClientWebSocket with a
 * background receive loop, and check a remote XML version against SettingLoadModel.version before
 * downloading and launching an installer.
 */
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using PaddleOCRSharp;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using YiTranslate.Views;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;

namespace YiTranslate
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 全局标识，0：YIT，其他：WFT
        /// </summary>
        public static int AppNameType = 1;
        /// <summary>
        /// 全局变量OCR添加
        /// </summary>
        public static PaddleOCRSharp.PaddleOCREngine engine = null;
        /// <summary>
        /// OCRLoading builds this only while it is still null, so a config assigned earlier is kept
        /// and its paths are checked as given.
        /// </summary>
        public static OCRModelConfig config = null;

        /// <summary>
        /// Filled in OnStartup from WebServices.GetBusinessUrlAsync, after SettingLoading has run
        /// and before GetUrlLoadingAsync is awaited.
        /// </summary>
        public static List<string> UrlList;
        public static OCRParameter OCRParameter;
        public static bool IfLogin;
        public static TouchSocket touchSocket;
        /// <summary>
        /// Assigned only once startup reaches window creation; the wake-up callback tests it for
        /// null because a second launch can signal before then.
        /// </summary>
        public static MainWindow mainWindow = null;

        public static AudioView audioView;

        public static bool touchSocketConnStatus;

        public static ErrorView errorView;

        public static OCRResult ocrResult;

        /// <summary>
        /// XmlConfigurator.Configure runs partway through OnStartup, after the first network
        /// awaits, so log calls made before that point use log4net's unconfigured state.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(App));
        //✅ 全局唯一变量，保存当前登录用户 Token
        public static string LoginToken { get; set; }
        // 记录上次弹窗时间：Key=异常消息，Value=上次弹窗时间
        private static readonly Dictionary<string, DateTime> _unobservedPopupThrottle = new Dictionary<string, DateTime>();

        /// <summary>
        /// 相同异常消息的弹窗间隔（分钟）
        /// </summary>
        private const int UnobservedThrottleMinutes = 1;

        /// <summary>
        /// The mutex uses this name, and the wake-up event uses it with an "_Event" suffix; the
        /// "Global\" prefix puts both in the machine-wide kernel namespace, so a launch in another
        /// session also sees them.
        /// </summary>
        private const string AppGuid = "Global\\MyUniqueAppID-12345-6789";

        /// <summary>
        /// This is async void, so the first await in the try block hands control back to WPF and
        /// the rest of startup resumes later on the UI thread; any exception after that point is
        /// caught only by the local catch.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Pins the working directory to the executable's folder so relative file paths,
                // such as the installer download target, resolve there even when launched from
                // elsewhere; a failure here is ignored.
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }
            catch { }
            // 使用 Mutex 确保只运行一个实例
            bool createdNew;
            // With initiallyOwned true, createdNew is true only for the process that created the
            // name; the mutex is kept in a static field so its handle stays referenced for the
            // life of the process.
            _mutex = new Mutex(true, AppGuid, out createdNew);

            if (!createdNew)
            {
                // 如果已经有一个实例在运行，通知它显示主窗口
                try
                {
                    // The second launch signals the event created by the first; if the first has
                    // not created it yet, OpenExisting throws, the error is swallowed, and this
                    // launch exits without waking anything.
                    EventWaitHandle existingEvent = EventWaitHandle.OpenExisting($"{AppGuid}_Event");
                    existingEvent.Set();
                }
                catch (Exception)
                {
                }

                // 退出当前实例
                Current.Shutdown();
                // Shutdown does not stop this method, so this return keeps the rest of startup,
                // and a second main window, from running.
                return;
            }

            // 监听事件，等待已存在实例的通知
            _eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, $"{AppGuid}_Event");

            // The event is AutoReset and executeOnlyOnce is false, so the wait re-arms after each
            // signal and every later launch restores the window again; the callback runs on a pool
            // thread, so it goes through Dispatcher.Invoke before touching WPF objects.
            ThreadPool.RegisterWaitForSingleObject(_eventWaitHandle, (state, timedOut) =>
            {
                // 当事件被触发时，显示主窗口
                Dispatcher.Invoke(() =>
                {
                    if (mainWindow != null)
                    {
                        mainWindow.RestoreWindow();
                        // 直接调用RestoreWindow方法，不需要类型转换
                    }
                });
            }, null, Timeout.Infinite, false);
            // The base call raises the Startup event, and it runs only after the single-instance
            // check has passed.
            base.OnStartup(e);
            // 程序启动
            WebServices webServices = new WebServices();
            #region 全局异常捕获
            // 1) 捕获 UI 线程未处理异常 (Dispatcher)
            DispatcherUnhandledException += App_DispatcherUnhandledException;

            // 2) 捕获 async/void 或未被 await 的「新任务」抛出的异常
            //    注意：这仅能拦截没有被 await/watch 的 Task 异常，
            //          若已 await 或已注册 ContinueWith 手动捕捉，则不会走到这里
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            #endregion
            //获取可用Url
            try
            {
                // Describes the endpoint query for the desktop app URIs; it is sent only after
                // settings have loaded on the next lines.
                GetBusinessModel getBusinessModel = new GetBusinessModel { symbol = "desktop-app", category = "uri" };

                SettingLoad settingLoad = new SettingLoad();
                // Runs synchronously before the first await, so it completes before the URL fetch
                // and the SettingLoadModel reads below.
                settingLoad.SettingLoading();

                UrlList = await WebServices.GetBusinessUrlAsync(getBusinessModel);
                SettingLoadModel.Language = SettingLoad.SearchLanguageToCombox(SettingLoadModel.Language);
                // ComboxLanguage is computed from Language after the previous line has already
                // replaced Language with its converted value, so swapping these two lines changes
                // the result.
                SettingLoadModel.ComboxLanguage = SettingLoad.SearchLanguageToCombox(SettingLoadModel.Language);
                await settingLoad.GetUrlLoadingAsync();

                // **读取 log4net.config**
                XmlConfigurator.Configure();

                //语言参数
                SettingLoadModel.LangParams = await webServices.GetLangParamAsync(SettingLoadModel.Language);
                // These awaits run one after another, so the main window appears only after every
                // network round trip above has finished.
                SettingLoadModel.InterfaceContent = await webServices.SelectErrValueAsync(SettingLoadModel.Language);

                Console.WriteLine("应用程序启动");

                // 根据是否有特殊语言设置语言
                if (SettingLoadModel.ViewLang == 0)
                {
                    // ViewLang 0 means the system culture is used: the culture name is mapped to
                    // an index by SearchLanguage; any other ViewLang is passed straight through as
                    // the index.
                    ChangeLanguage(SettingLoad.SearchLanguage(CultureInfo.CurrentCulture.Name));
                }
                else
                {
                    ChangeLanguage(SettingLoadModel.ViewLang);
                }

                // 显示主窗口
                mainWindow = new MainWindow();
                // The window is shown before OCR initialisation, so a slow or failing OCR setup
                // does not keep the UI from appearing; until then engine is still null.
                mainWindow.Show();

                // 窗口加载后刷新标题和托盘标题
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued at Loaded priority, so this runs after the window's load work; the
                    // title changes only when the merged language dictionary supplies a non-empty
                    // "new_title".
                    if (mainWindow != null)
                    {
                        string title = Current.TryFindResource("new_title") as string;
                        if (!string.IsNullOrEmpty(title))
                        {
                            mainWindow.Title = title;
                        }
                        if (mainWindow.notifyIcon != null)
                        {
                            // Refreshes the tray text in the same pass so it matches the language
                            // dictionary applied above.
                            mainWindow.notifyIcon.RefreshTrayTitle();
                        }
                    }
                }), DispatcherPriority.Loaded);

                // **最后调用 OCRLoading() 方法**
                OCRLoading();
            }
            catch (Exception ex)
            {
                // Any failure before this point lands here, including network errors; if it
                // happens before the window is created, this error view is the only window shown.
                new ErrorView("应用程序启动时发生错误：" + ex.Message + ex.ToString() + ex.Source.ToString() + ex.InnerException).Show();
            }
        }

        // 添加新的OCRLoading方法
        private void OCRLoading()
        {
            // The first missing model path throws, ErrorView reports it, and engine, OCRParameter
            // and ocrResult keep their previous values.
            try
            {
                // 使用程序所在目录
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                // 2. 设置当前工作目录（这会影响默认的DLL搜索）
                Environment.CurrentDirectory = baseDir;

                // 3. 设置PaddleOCR的DLL路径
                EngineBase.PaddleOCRdllPath = baseDir;
                if (config == null)
                {
                    config = new OCRModelConfig();

                    // 使用绝对路径
                    string modelBase = baseDir;
                    // Each model path is built under base\inference, so base C:\App gives
                    // C:\App\inference\ch_PP-OCRv4_det_infer.
                    config.det_infer = Path.Combine(modelBase, "inference", "ch_PP-OCRv4_det_infer");
                    config.rec_infer = Path.Combine(modelBase, "inference", "ch_PP-OCRv4_rec_infer");
                    config.cls_infer = Path.Combine(modelBase, "inference", "ch_ppocr_mobile_v2.0_cls_infer");
                    config.keys = Path.Combine(modelBase, "inference", "ppocr_keys.txt");
                }

                // 验证模型目录是否存在
                if (!Directory.Exists(config.det_infer))
                {
                    // The three model directories and the keys file are checked before the engine
                    // is constructed, so a missing one is reported by its path.
                    throw new DirectoryNotFoundException($"检测模型目录不存在: {config.det_infer}");
                }
                if (!Directory.Exists(config.rec_infer))
                {
                    throw new DirectoryNotFoundException($"识别模型目录不存在: {config.rec_infer}");
                }
                if (!Directory.Exists(config.cls_infer))
                {
                    throw new DirectoryNotFoundException($"分类模型目录不存在: {config.cls_infer}");
                }
                if (!File.Exists(config.keys))
                {
                    throw new FileNotFoundException($"字典文件不存在: {config.keys}");
                }

                OCRParameter = new OCRParameter();
                // The engine is created from the checked config and a default OCRParameter; other
                // code reads both through these static fields.
                engine = new PaddleOCREngine(config, OCRParameter);
                ocrResult = new OCRResult();
            }
            catch (Exception ex)
            {
                new ErrorView("OCR初始化失败: " + ex.Message).Show();
            }
        }

        /// <summary>
        /// Removes only merged dictionaries whose Source string starts with "language/"
        /// (case-insensitive), which leaves dictionaries with other or null sources in place, and
        /// then adds the dictionary chosen by index.
        /// </summary>
        public static void ChangeLanguage(int index)
        {
            // 先清空当前所有自定义资源字典（可根据需求调整移除条件）
            var dictsToRemove = Current.Resources.MergedDictionaries
                .Where(d => d.Source != null && d.Source.OriginalString != null && d.Source.OriginalString.StartsWith("language/", StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (var d in dictsToRemove)
                Current.Resources.MergedDictionaries.Remove(d);

            // Setting Source on this new dictionary loads the XAML file that the chosen case
            // names.
            var languageDict = new ResourceDictionary();
            switch (index)
            {
                case 1:
                    languageDict.Source = new Uri("language/zh.xaml", UriKind.Relative);
                    break;
                case 2:
                    languageDict.Source = new Uri("language/vi-VN.xaml", UriKind.Relative);
                    break;
                case 3:
                    languageDict.Source = new Uri("language/ar-AE.xaml", UriKind.Relative);
                    break;
                case 4:
                    languageDict.Source = new Uri("language/ja-JP.xaml", UriKind.Relative);
                    break;
                case 5:
                    // Example: index 5 maps to language/en-US.xaml; indices 1 through 19 each map
                    // to one file.
                    languageDict.Source = new Uri("language/en-US.xaml", UriKind.Relative);
                    break;
                case 6:
                    languageDict.Source = new Uri("language/it-IT.xaml", UriKind.Relative);
                    break;
                case 7:
                    languageDict.Source = new Uri("language/es-ES.xaml", UriKind.Relative);
                    break;
                case 8:
                    languageDict.Source = new Uri("language/zh-HK.xaml", UriKind.Relative);
                    break;
                case 9:
                    languageDict.Source = new Uri("language/ko-KR.xaml", UriKind.Relative);
                    break;
                case 10:
                    languageDict.Source = new Uri("language/th-TH.xaml", UriKind.Relative);
                    break;
                case 11:
                    languageDict.Source = new Uri("language/ru-RU.xaml", UriKind.Relative);
                    break;
                case 12:
                    languageDict.Source = new Uri("language/fr-FR.xaml", UriKind.Relative);
                    break;
                case 13:
                    languageDict.Source = new Uri("language/pl-PL.xaml", UriKind.Relative);
                    break;
                case 14:
                    languageDict.Source = new Uri("language/MN.xaml", UriKind.Relative);
                    break;
                case 15:
                    languageDict.Source = new Uri("language/TR.xaml", UriKind.Relative);
                    break;
                case 16:
                    languageDict.Source = new Uri("language/NL.xaml", UriKind.Relative);
                    break;
                case 17:
                    languageDict.Source = new Uri("language/ID.xaml", UriKind.Relative);
                    break;
                case 18:
                    languageDict.Source = new Uri("language/PT-BR.xaml", UriKind.Relative);
                    break;
                case 19:
                    languageDict.Source = new Uri("language/de-DE.xaml", UriKind.Relative);
                    break;
                default:
                    // An index outside 1–19 adds no dictionary.
                    return; // 如果传入非法index则不更改
            }

            // Adding the dictionary last gives its keys precedence, because WPF searches merged
            // dictionaries from the last one added backwards.
            Current.Resources.MergedDictionaries.Add(languageDict);
        }

        #region 全局异常处理和解决多开问题
        /// <summary>
        /// 当前实例是否拥有Mutex
        /// </summary>
        private static Mutex _mutex;

        /// <summary>
        /// 事件等待句柄，用于唤醒已运行的实例
        /// </summary>
        private static EventWaitHandle _eventWaitHandle;

        // 1) Dispatcher 层面的未处理异常
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // 先把异常写入本地 crash_log.txt
            try
            {
                // The crash log lives in a subfolder of the user's roaming AppData; the folder is
                // created if missing and entries are appended, so earlier crashes are kept.
                var logFile = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "DraroVel",
                    "crash_log.txt"
                );
                Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                // Each entry has a header line with local time and the handler tag, then the full
                // exception text, then a blank line.
                var content = "==== " + DateTime.Now
                              + " [DispatcherUnhandledException] ====\r\n"
                              + e.Exception.ToString() + "\r\n\r\n";
                File.AppendAllText(logFile, content);
            }
            catch
            {
                // 日志写入失败，不做处理
            }

            // 再尝试弹窗（1 分钟限流）
            string msg = e.Exception.Message ?? "";
            // The throttle key is the message text; a null message becomes "", so all such
            // messages share one key.
            DateTime now = DateTime.Now;

            bool canShow;
            // Locked because the task handler, which can run off the UI thread, uses the same
            // dictionary.
            lock (_unobservedPopupThrottle)
            {
                // Example: a message shown at 10:00:00 that comes again at 10:00:40 (0.67 min,
                // which is ≤ 1) is suppressed and its time is not updated; at 10:01:05 (1.08 min)
                // it is shown and the time resets. Entries are never removed, so there is one per
                // distinct message.
                if (_unobservedPopupThrottle.TryGetValue(msg, out var lastTime)
                    && (now - lastTime).TotalMinutes <= UnobservedThrottleMinutes)
                {
                    canShow = false;
                }
                else
                {
                    _unobservedPopupThrottle[msg] = now;
                    canShow = true;
                }
            }

            // Handled is set whether or not the dialog appears, so suppressed repeats are
            // swallowed too and the application keeps running.
            if (canShow)
            {
                MessageBox.Show(msg);
            }

            // 防止程序退出
            e.Handled = true;
        }

        /// <summary>
        /// 全局线程异常处理（1 分钟相同消息只弹一次，且记录崩溃日志）
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(
            object sender,
            UnobservedTaskExceptionEventArgs e)
        {
            // The AggregateException can wrap several faults; each inner exception is logged and
            // throttled on its own.
            foreach (var ex in e.Exception.InnerExceptions)
            {
                // 1) 先把异常写入本地 crash_log.txt
                try
                {
                    var logFile = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        "DraroVel",
                        "crash_log.txt"
                    );
                    Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                    var content = "==== " + DateTime.Now
                                  + " [UnobservedTaskException] ====\r\n"
                                  + ex.ToString() + "\r\n\r\n";
                    File.AppendAllText(logFile, content);
                }
                catch
                {
                    // 日志写入失败，不做处理
                }

                // 2) 再尝试弹窗（仍然带 1 分钟限流）
                string msg = ex.Message ?? "";
                // This follows the same rule as the Dispatcher handler and uses the same
                // dictionary, so text shown by either handler is suppressed in both for one
                // minute.
                DateTime now = DateTime.Now;

                bool canShow;
                lock (_unobservedPopupThrottle)
                {
                    if (_unobservedPopupThrottle.TryGetValue(msg, out var lastTime)
                        && (now - lastTime).TotalMinutes <= UnobservedThrottleMinutes)
                    {
                        canShow = false;
                    }
                    else
                    {
                        _unobservedPopupThrottle[msg] = now;
                        canShow = true;
                    }
                }

                if (canShow)
                {
                    // Raised on the finalizer thread: the dialog is queued, not waited for.
                    Current.Dispatcher.BeginInvoke(() =>
                    {
                        // ShowDialog blocks only inside the queued UI-thread callback, not the
                        // thread that raised the event.
                        var win = new YiTranslate.Views.ErrorView(msg);
                        win.ShowDialog();
                    });
                }
            }

            // Marks the exception as observed, so the runtime does not escalate it after this
            // handler returns.
            e.SetObserved();
        }

        // 用于窗口唤醒的Windows API
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        /// <summary>
        /// These Win32 calls restore and raise another process's main window.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// SW_SHOWNORMAL (1) activates the window and restores it if it is minimized or maximized.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;

        private static void HandleRunningInstance(Process instance)
        {
            // ShowWindowAsync posts the show request and does not wait for the target window to
            // process it.
            ShowWindowAsync(instance.MainWindowHandle, SW_SHOWNORMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        /// <summary>
        /// Returns the first other process with the same process name whose main module path equals
        /// this assembly's location after forward slashes become backslashes; the comparison is
        /// case-sensitive, and it returns null when none matches.
        /// </summary>
        private static Process RuningInstance()
        {
            var currentProcess = Process.GetCurrentProcess();
            var processes = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (var process in processes)
            {
                if (process.Id != currentProcess.Id && Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                {
                    return process;
                }
            }

            return null;
        }
        #endregion

        private void Application_Startup(object sender, StartupEventArgs e)
        {

        }
    }

    /// <summary>
    /// Audio helpers built on NAudio: listing audio files, reading a file's duration and format,
    /// and describing capture devices.
    /// </summary>
    internal class WavInfoWithAudio
    {
        public List<string> GetAudioFilesLinq(string folderPath)
        {
            // A missing folder gives an empty list rather than an exception.
            if (!Directory.Exists(folderPath))
                return new List<string>();
            // 声明常用音频扩展名集合（不区分大小写）
            var audioExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".mp3", ".wav", ".wma", ".aac", ".flac",
            ".ogg", ".m4a", ".opus", ".amr", ".aiff",
            ".ape", ".dsd", ".dff", ".mka", ".mpc",
            ".tta", ".wv", ".mid", ".midi", ".ac3"
        };

            // LINQ链式查询
            var audioFiles = Directory
                .EnumerateFiles(folderPath, "*.*", SearchOption.AllDirectories)
                .Where(file => audioExtensions.Contains(Path.GetExtension(file)))
                .OrderBy(file => Path.GetFileName(file)) // 按文件名排序
                .ToList();
            // The search covers all subfolders, and extensions match case-insensitively through
            // the set's comparer (".MP3" matches). Files are ordered by file name alone, so files
            // with the same name in different folders sit together and keep their enumeration
            // order, because OrderBy is stable.
            return audioFiles;
        }

        /// <summary>
        /// 获取WAV文件时长
        /// </summary>
        /// <param name="filePath">WAV文件路径</param>
        /// <returns>返回时长，失败时抛出异常</returns>
        public TimeSpan GetWavDuration(string filePath)
        {
            try
            {
                // AudioFileReader opens any format it supports; the reader is disposed after
                // TotalTime is read, and failures are rethrown with the original as the inner
                // exception.
                using (var reader = new NAudio.Wave.AudioFileReader(filePath))
                {
                    return reader.TotalTime;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("获取WAV时长失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取WAV详细信息
        /// </summary>
        public NAudio.Wave.WaveFileReader GetWavDetailInfo(string filePath)
        {
            // The first reader is used only for printing and is disposed; a second reader is
            // opened for the return value, and the caller must dispose it.
            using (var reader = new NAudio.Wave.WaveFileReader(filePath))
            {
                Console.WriteLine($"时长: {reader.TotalTime}");
                Console.WriteLine($"采样率: {reader.WaveFormat.SampleRate} Hz");
                Console.WriteLine($"位深度: {reader.WaveFormat.BitsPerSample} bit");
                Console.WriteLine($"声道数: {reader.WaveFormat.Channels}");
                Console.WriteLine($"总样本数: {reader.SampleCount}");
                Console.WriteLine($"文件大小: {new FileInfo(filePath).Length} bytes");
            }
            return new NAudio.Wave.WaveFileReader(filePath);
        }
        /// <summary>
        /// 获取系统默认输入设备ID
        /// </summary>
        public string GetDefaultInputDeviceId()
        {
            var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
            // Asks for the default capture (input) endpoint for the Console role and returns its
            // ID string.
            var defaultDevice = enumerator.GetDefaultAudioEndpoint(
                NAudio.CoreAudioApi.DataFlow.Capture,
                NAudio.CoreAudioApi.Role.Console);
            return defaultDevice?.ID;
        }

        /// <summary>
        /// 获取指定设备的详细信息
        /// </summary>
        public AudioDeviceDetails GetDeviceDetails(string deviceId)
        {
            var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
            // Resolves the device by the ID string, for example one returned by
            // GetDefaultInputDeviceId.
            var device = enumerator.GetDevice(deviceId);

            if (device == null)
                return null;

            // Volume turns the 0..1 master scalar into a percentage (0.35 gives 35); a missing
            // endpoint volume or mix format falls back to 0, or to false for IsMuted.
            return new AudioDeviceDetails
            {
                Id = device.ID,
                Name = device.FriendlyName,
                State = device.State,
                Volume = (device.AudioEndpointVolume?.MasterVolumeLevelScalar * 100) ?? 0,
                IsMuted = device.AudioEndpointVolume?.Mute ?? false,
                DataFlow = device.DataFlow,
                Channels = device.AudioClient?.MixFormat?.Channels ?? 0,
                SampleRate = device.AudioClient?.MixFormat?.SampleRate ?? 0,
            };
        }
    }

    public class ZipExtractor
    {
        /// <summary>
        /// 解压ZIP文件到指定目录
        /// </summary>
        /// <param name="zipFilePath">ZIP文件路径</param>
        /// <param name="extractPath">解压目标目录</param>
        public void ExtractZipFile(string zipFilePath, string extractPath)
        {
            // 验证文件是否存在
            if (!File.Exists(zipFilePath))
            {
                // Thrown before the try block, so the caller gets FileNotFoundException itself,
                // not the wrapped exception.
                throw new FileNotFoundException("ZIP文件不存在: " + zipFilePath);
            }

            // 确保目标目录存在
            Directory.CreateDirectory(extractPath);

            // This ExtractToDirectory overload does not overwrite, so an existing target file
            // makes it throw; every failure is rethrown wrapped with the original as the inner
            // exception.
            try
            {
                // 解压整个ZIP文件
                System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, extractPath);
                Console.WriteLine("解压完成: " + zipFilePath + " -> " + extractPath);
            }
            catch (Exception ex)
            {
                throw new Exception("解压失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 解压ZIP文件并返回详细信息
        /// </summary>
        public List<string> ExtractZipWithDetails(string zipFilePath, string extractPath)
        {
            if (!File.Exists(zipFilePath))
            {
                throw new FileNotFoundException("ZIP文件不存在: " + zipFilePath);
            }

            Directory.CreateDirectory(extractPath);
            List<string> extractedFiles = new List<string>();
            // The root becomes a full path with a trailing separator, so the prefix test cannot
            // accept a sibling: with root C:\out\, a path in C:\out2 fails the check.
            string extractRoot = Path.GetFullPath(extractPath);
            if (!extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                extractRoot += Path.DirectorySeparatorChar;
            }

            try
            {
                using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(zipFilePath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        try
                        {
                            string destinationPath = Path.Combine(extractPath, entry.FullName);
                            // Checked before anything is written; an entry such as "../x.txt"
                            // resolves outside the root and throws, and the per-entry catch logs
                            // it and skips it.
                            EnsureInsideRoot(extractRoot, destinationPath, entry.FullName);

                            // 目录条目只创建目录
                            if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                            {
                                // Entry names ending in a separator are directory entries, so only
                                // the folder is created and nothing is added to the result list.
                                Directory.CreateDirectory(destinationPath);
                                continue;
                            }
                            string destinationDir = Path.GetDirectoryName(destinationPath);

                            if (!string.IsNullOrEmpty(destinationDir))
                            {
                                Directory.CreateDirectory(destinationDir);
                            }

                            // Overwrites existing files; only file entries written without error
                            // are recorded in the returned list.
                            entry.ExtractToFile(destinationPath, true);
                            extractedFiles.Add(destinationPath);

                            Console.WriteLine($"解压: {entry.FullName} ({entry.Length} 字节)");
                        }
                        catch (Exception entryEx)
                        {
                            // A failing entry is logged and skipped and the loop goes on, so the
                            // result lists only the files actually written.
                            Console.WriteLine("解压失败 " + entry.FullName + ": " + entryEx.Message);
                        }
                    }
                }

                return extractedFiles;
            }
            catch (Exception ex)
            {
                // This outer catch covers archive-level failures such as OpenRead on a file that
                // is not a valid zip.
                throw new Exception("解压失败: " + ex.Message, ex);
            }
        }

        private static void EnsureInsideRoot(string extractRoot, string destinationPath, string entryName)
        {
            string fullPath = Path.GetFullPath(destinationPath);
            // The second test accepts a path equal to the root without its trailing separator,
            // such as an entry that resolves to the extraction folder itself.
            if (!fullPath.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(fullPath + Path.DirectorySeparatorChar, extractRoot, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("条目路径超出解压目录: " + entryName);
            }
        }

        /// <summary>
        /// 验证ZIP文件完整性
        /// </summary>
        public static bool ValidateZipFile(string zipFilePath)
        {
            // Opens every entry and makes one read of up to 1024 bytes from each; any exception
            // gives false, and an archive with no entries gives true.
            try
            {
                using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(zipFilePath))
                {
                    // 尝试读取每个条目来验证完整性
                    foreach (var entry in archive.Entries)
                    {
                        using (var entryStream = entry.Open())
                        {
                            // 读取前1KB来验证
                            byte[] buffer = new byte[1024];
                            // Only this first read is made, so the check covers opening each entry
                            // and decoding its start, not its full data.
                            entryStream.Read(buffer, 0, buffer.Length);
                        }
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }

    internal class WebSocket
    {
        public delegate void ReceiveDelegate(string receivedMessage);
        /// <summary>
        /// Connects only when the socket is still in state None, so a socket that was already used
        /// returns "0" and nothing is sent; "1" means it opened, the receive loop started and the
        /// send was attempted.
        /// </summary>
        public async Task<string> ConnectToWebSocket(string url, string send, ReceiveDelegate receiveDelegate, ClientWebSocket clientWebSocket)
        {
            string status = "0";
            try
            {

                // A malformed url throws here and is caught below, so the method returns "0".
                Uri serverUri = new Uri(url);

                if (clientWebSocket.State == WebSocketState.None) // 仅在尚未连接时连接
                {
                    await clientWebSocket.ConnectAsync(serverUri, CancellationToken.None);
                    if (clientWebSocket.State == WebSocketState.Open) // 正确状态检查
                    {
                        Console.WriteLine("WebSocket连接成功");
                        status = "1";
                        // 监听消息（循环接收）; the loop runs until the socket closes, so it is not awaited
                        _ = Receive(receiveDelegate, clientWebSocket);

                        // The receive loop is started before the first send, so a reply to this
                        // message is not missed.
                        await SendDataToServer(send, clientWebSocket);
                    }
                    else
                    {
                        Console.WriteLine("WebSocket连接断开");
                    }

                }

            }
            catch (Exception ex)
            {
                MyConsole.WriteLine("WebSocket出现问题：" + ex.ToString() + "\r\n" + ex.Message);
            }
            return status;
        }

        private async Task Receive(ReceiveDelegate receiveDelegate, ClientWebSocket clientWebSocket)
        {
            try
            {
                // Each ReceiveAsync fills at most this 102400-byte buffer and EndOfMessage is not
                // checked, so a longer text message reaches the delegate as several separate
                // pieces.
                var buffer = new byte[1024 * 100];
                while (clientWebSocket.State == WebSocketState.Open) // 持续监听未关闭state
                {
                    var result = await clientWebSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    // Binary and close frames are not passed on; after a close frame the state
                    // leaves Open and the loop ends.
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        // 解析服务器消息
                        string receivedMessage = Encoding.UTF8.GetString(buffer, 0, result.Count);

                        receiveDelegate(receivedMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                MyConsole.WriteLine("WebSocket出现问题：" + ex.ToString() + "\r\n" + ex.Message);
                // On any receive error the socket is asked to close normally, which ends this loop
                // for good.
                await clientWebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", CancellationToken.None);
            }
        }

        /// <summary>
        /// Sends the whole string as one UTF-8 text frame; a null socket or one that is not Open is
        /// only logged, and nothing is thrown to the caller.
        /// </summary>
        public static async Task SendDataToServer(string data, ClientWebSocket clientWebSocket)
        {
            try
            {
                byte[] bytesToSend = Encoding.UTF8.GetBytes(data);
                // 检查连接有效性
                if (clientWebSocket != null && clientWebSocket.State == WebSocketState.Open)
                {
                    await clientWebSocket.SendAsync(new ArraySegment<byte>(bytesToSend),
                    WebSocketMessageType.Text,
                    endOfMessage: true,
                    CancellationToken.None);
                }
                else
                {
                    Console.WriteLine("连接断开");
                }
            }
            catch (Exception ex)
            {
                MyConsole.WriteLine("WebSocket出现问题：" + ex.ToString() + "\r\n" + ex.Message);
            }

        }

        public static async Task DisconnectAsync(ClientWebSocket webSocket)
        {
            if (webSocket == null)
                return;

            // Only an Open socket is closed; sockets in other states are left as they are, and
            // none is disposed here.
            if (webSocket.State == WebSocketState.Open)
            {
                await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", CancellationToken.None);
                Console.WriteLine("WebSocket 已断开连接");
            }
        }

    }

    /// <summary>
    /// Each property setter raises PropertyChanged every time, even when the value does not change.
    /// </summary>
    internal class UpdateViewModel : NotificationObject
    {
        private string tagValue;
        public string TagValue { get => tagValue; set { tagValue = value; RaisePropertyChanged("TagValue"); } }

        private string updateValue;
        public string UpdateValue { get => updateValue; set { updateValue = value; RaisePropertyChanged("UpdateValue"); } }
        private double progressValue;
        public double ProgressValue { get => progressValue; set { progressValue = value; RaisePropertyChanged("ProgressValue"); } }
        private string downLoadValue;
        public string DownLoadValue { get => downLoadValue; set { downLoadValue = value; RaisePropertyChanged("DownLoadValue"); } }
        private string toDownLoad;
        public string ToDownLoad { get => toDownLoad; set { toDownLoad = value; RaisePropertyChanged("ToDownLoad"); } }

        public DelegateCommand CloseWindowButCommand { get; set; }

        public DelegateCommand DownLoadCommand { get; set; }

        /// <summary>
        /// Runs from DownLoadCommand. The Progress object is created here on the UI thread, so its
        /// callback, and the bound properties it sets, run back on that thread.
        /// </summary>
        public async void DownLoad(object parameter)
        {
            //使用wpf绑定的方式来提示用户，明确什么时候该进行等待操作
            UpdateValue = (Application.Current.TryFindResource("updating") as string);
            TagValue = (Application.Current.TryFindResource("please_wait") as string);
            IProgress<int> progress = new Progress<int>(value =>
            {
                // 更新进度条的值
                ProgressValue = value;
                // Example: a report of 42 produces the "downloading_now" text followed by "42%".
                ToDownLoad = (Application.Current.TryFindResource("downloading_now") as string) + value.ToString() + "%";
            });

            //建议用 Task.Run 来异步执行可能会有一定费时的操作，比如说网络下载更新包也好，文件拷贝也好
            await Task.Run(() =>
            {
                // UpdateProgress is async void, so this Task.Run completes once it reaches its
                // first await while the download carries on.
                UpdateProgress(progress);
            });
        }

        private async void UpdateProgress(IProgress<int> progress)
        {
            string downloadUrl = string.Empty;
            string downloadPath = string.Empty;

            // AppNameType 0 selects one installer name and any other value selects the other; the
            // base address comes from the UpdateUrl app setting, or a built-in default when it is
            // absent.
            if (App.AppNameType == 0)
            {
                downloadUrl = (System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://downloads.example/app") + "/ChatTranslate.msi";
                // This relative path resolves against the working directory, which OnStartup set
                // to the executable's folder.
                downloadPath = "ChatTranslate.msi";
            }
            else
            {
                downloadUrl = (System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://downloads.example/app") + "/WorldFreetalk.msi";
                downloadPath = "WorldFreetalk.msi";
            }

            using (WebClient webClient = new WebClient())
            {
                // 监听下载进度
                webClient.DownloadProgressChanged += (sender, e) =>
                {
                    // WebClient reports a 0–100 percentage, which goes straight to the progress
                    // callback.
                    progress.Report(e.ProgressPercentage);
                };

                try
                {
                    // 开始下载
                    await webClient.DownloadFileTaskAsync(new Uri(downloadUrl), downloadPath);

                    // Once the file is fully downloaded it is opened through the shell, and the
                    // app shuts down through the Dispatcher because this code may not be on the UI
                    // thread.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = downloadPath,
                        UseShellExecute = true
                    });

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Application.Current.Shutdown();
                    });
                }
                catch (Exception ex)
                {
                    // Download or launch failures are only logged, so the view keeps its last
                    // progress text.
                    MyConsole.WriteLine(ex.ToString() + "\r\n" + ex.Message);
                }
            }
        }

        private async void UpdateText()
        {
            // Fetches the remote update XML and sets UpdateValue only when the remote version is
            // newer than SettingLoadModel.version.
            string url = (System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://downloads.example/app") + "/AppAutoUpdater.xml";
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        string xmlContent = await response.Content.ReadAsStringAsync();
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, loading does not fetch any external DTD or entity.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(xmlContent);

                        XmlNode root = xmlDoc.DocumentElement;
                        XmlNode versionNode;
                        if (App.AppNameType == 0)
                        {
                            // SelectSingleNode with a bare name finds a direct child of the root
                            // element; a missing node leaves UpdateValue unchanged.
                            versionNode = root.SelectSingleNode("yytVersion");
                        }
                        else
                        {
                            versionNode = root.SelectSingleNode("zysVersion");
                        }

                        // System.Version compares component by component: "2.1.0" beats "2.0.9",
                        // and "2.1" counts as lower than "2.1.0" because a missing build number
                        // compares as less. An unparseable string on either side shows no message.
                        if (versionNode != null && Version.TryParse(versionNode.InnerText, out Version newVersion) &&
                            Version.TryParse(SettingLoadModel.version, out Version currentVersion) &&
                            newVersion > currentVersion)
                        {
                            UpdateValue = (Application.Current.TryFindResource("deetected_a_new_version") as string) + " for Windows V" + versionNode.InnerText;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MyConsole.WriteLine(ex.ToString() + "\r\n" + ex.Message);
                }
            }
        }
        public UpdateViewModel()
        {
            // Started without awaiting, so the properties below are set first and UpdateValue may
            // change later once the check finishes.
            UpdateText();
            // 读取配置文件
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

            TagValue = (Application.Current.TryFindResource("current_version") as string) + " V" + SettingLoadModel.version;
            ToDownLoad = Application.Current.TryFindResource("download_the_latest_version") as string;
            // 绑定下载的命令
            DownLoadCommand = new DelegateCommand();
            // The command runs DownLoad with its parameter, which DownLoad does not use.
            DownLoadCommand.ExecuteAction = new Action<object>(DownLoad);
        }
    }

    class AppUpdate
    {
        /// <summary>
        /// Same fetch, node choice and version comparison as UpdateText, but it opens an UpdateView
        /// only when the remote version is newer; otherwise nothing is shown, and errors are only
        /// logged.
        /// </summary>
        public async void Update()
        {
            string url = (System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://downloads.example/app") + "/AppAutoUpdater.xml";
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        string xmlContent = await response.Content.ReadAsStringAsync();
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(xmlContent);

                        XmlNode root = xmlDoc.DocumentElement;

                        XmlNode versionNode;
                        if (App.AppNameType == 0)
                        {
                            versionNode = root.SelectSingleNode("yytVersion");
                        }
                        else
                        {
                            versionNode = root.SelectSingleNode("zysVersion");
                        }

                        if (versionNode != null && Version.TryParse(versionNode.InnerText, out Version newVersion) &&
                            Version.TryParse(SettingLoadModel.version, out Version currentVersion) &&
                            newVersion > currentVersion)
                        {
                            // The window title comes from the "application_update" resource in the
                            // active language dictionary.
                            var updateView = new UpdateView
                            {
                                Title = App.Current.TryFindResource("application_update") as string
                            };
                            updateView.Show();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MyConsole.WriteLine(ex.ToString() + "\r\n" + ex.Message);
                }
            }
        }
    }
}
