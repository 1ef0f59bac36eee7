/*
 * Records audio from a chosen input device into a WAV file under the user's Music folder and adds
 * the finished recording to the main window's file list. A click handler calls StartRecording,
 * which builds a WaveInEvent and a WaveFileWriter; captured buffers arrive in
 * WaveIn_DataAvailable, which writes them, checks the size limits and may warn or stop. Stopping
 * or cancelling asks the device to stop and resets the controls, while the teardown (disposing,
 * deleting a cancelled file, listing a kept one, restarting after the size limit) happens later in
 * WaveIn_RecordingStopped. A 100 ms DispatcherTimer turns the bytes written into the elapsed time
 * shown, and the rest of the window handles the compact and full layouts, the device list
 * animation and dragging.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;

namespace YiTranslate.Views
{
    public partial class AudioView : Window
    {
        #region 常量定义

        /// <summary>
        /// Together with AUDIO_CHANNELS this gives NAudio's default 16-bit PCM format, so one
        /// second of audio is 44100 samples × 2 bytes × 1 channel = 88200 bytes; the time display
        /// and the size limits below rest on that rate.
        /// </summary>
        private const int AUDIO_SAMPLE_RATE = 44100;
        private const int AUDIO_CHANNELS = 1;
        /// <summary>
        /// Each DataAvailable call carries about 100 ms of audio, roughly 8820 bytes at the rate
        /// above, so writes, flushes and size checks happen about ten times a second.
        /// </summary>
        private const int AUDIO_BUFFER_MS = 100;
        private const int UPDATE_TIMER_INTERVAL_MS = 100; // 更新间隔
        /// <summary>
        /// Window heights for the compact and full layouts, set directly by MinBtn_Click and
        /// ToMaxBtn_Click.
        /// </summary>
        private const double MIN_WINDOW_HEIGHT = 56;
        private const double MAX_WINDOW_HEIGHT = 450;
        /// <summary>
        /// Heights that AnimateBorderHeight moves AudioBorder between: 113 while recording so the
        /// time row fits, 63 when idle.
        /// </summary>
        private const double MIN_AUDIO_BORDER_HEIGHT = 63;
        private const double MAX_AUDIO_BORDER_HEIGHT = 113;
        /// <summary>
        /// At 88200 bytes per second this limit is reached after about 314572800 / 88200 ≈ 3567
        /// seconds, a little under an hour of audio; the 280MB warning comes at about 3329 seconds.
        /// </summary>
        private const long MAX_FILE_SIZE_BYTES = 300L * 1024 * 1024; // 300MB
        private const long WARNING_SIZE_BYTES = 280L * 1024 * 1024; // 280MB警告阈值
        /// <summary>
        /// Text shown in both size dialogs; it has to be kept in step with MAX_FILE_SIZE_BYTES by
        /// hand.
        /// </summary>
        private const string MAX_FILE_SIZE_DISPLAY = "300MB";
        #endregion

        #region 私有字段
        private WaveInEvent _waveIn;
        private WaveFileWriter _writer;
        /// <summary>
        /// Set equal to _outputFilePath in InitializeOutputFile; DeleteTempFile removes the file at
        /// this path when a recording is cancelled.
        /// </summary>
        private string _tempFilePath;
        private string _outputFilePath;
        private string _lastWavFilePath; // 记录最近一次生成的WAV文件完整路径
        /// <summary>
        /// Measures wall-clock time from start to stop, including paused stretches, unlike the
        /// on-screen time, which is derived from bytes actually written.
        /// </summary>
        System.Diagnostics.Stopwatch stopwatch;        
        /// <summary>
        /// Set true in StartRecording and cleared by CleanupResources and the finally in
        /// WaveIn_RecordingStopped, not by StopRecording, so StartRecording refuses to run between
        /// a stop request and the device's stopped event.
        /// </summary>
        private bool _isRecording;
        private bool _isCancelled;
        /// <summary>
        /// While true, captured buffers are discarded rather than written, so the device keeps
        /// running but the file and the displayed time stop growing.
        /// </summary>
        private bool _isPaused;
        private long _currentFileSize = 0;
        /// <summary>
        /// These two flags make the limit dialog and the warning fire at most once per recording;
        /// StartRecording resets both.
        /// </summary>
        private bool _sizeLimitReached = false;
        private bool _warningShown = false;
        private bool _restartAfterStop = false; // 达到大小限制后，旧录音停止时再开始新的录音

        /// <summary>
        /// Follows the selected row of DeviceListView and is read only when InitializeWaveIn builds
        /// the next WaveInEvent, so changing devices mid-recording takes effect on the next
        /// recording.
        /// </summary>
        private int _selectedDeviceNumber;
        private List<AudioInputDevice> _audioDevices;
        private DispatcherTimer _updateTimer;
        private int _windowDragMode = 0; // 0 允许拖拽窗口，1 鼠标位于指定区域内，不拖拽窗口

        public TimeSpan Duration { get; private set; }
        public bool IsRecording { get; private set; }

        /// <summary>
        /// Field initializer, so SettingLoadModel.UserId is read once when the window is
        /// constructed; recording folders and the list refresh both live under
        /// MyMusic/YiTranslate/&lt;UserId&gt;/MyFile.
        /// </summary>
        private string _musicBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "YiTranslate", SettingLoadModel.UserId);
        private readonly Tool _tool = new Tool();
        private readonly WavInfoWithAudio _wavInfoWithAudio = new WavInfoWithAudio();

        #endregion
        #region 拖拽
        private Point _pressedPosition;
        /// <summary>
        /// Set once a press turns into a window drag so Window_PreviewMouseLeftButtonUp can swallow
        /// the release and buttons under the cursor are not clicked.
        /// </summary>
        private bool _isDragMoved = false;
        #endregion
        public AudioView()
        {
            InitializeComponent();
            // Devices are loaded first; selecting index 0 there fires
            // DeviceListView_SelectionChanged, which fills _selectedDeviceNumber with the first
            // device before any recording can start.
            InitializeAudioDevices();
            InitializeTimer();
            LanguageCombox.SelectedIndex = 0;

            // 初始化时更新大小显示
            UpdateFileSizeDisplay();
        }

        #region 窗口与UI事件

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 将窗口定位到主窗口右侧
            PositionWindowNextToMain();            
            SizeToContent = SizeToContent.WidthAndHeight;            
        }

        private void PositionWindowNextToMain()
        {
            // Without a main window the window keeps its default position; otherwise its left edge
            // is placed at the main window's right edge, top edges aligned.
            if (App.mainWindow != null)
            {
                // 计算主窗口的右边缘位置
                this.Left = App.mainWindow.Left + App.mainWindow.Width;
                this.Top = App.mainWindow.Top;                
            }
        }
        #endregion

        #region 设备初始化
        private void InitializeAudioDevices()
        {
            try
            {
                _audioDevices = new List<AudioInputDevice>();
                // Device numbers are the WaveIn indexes 0 to DeviceCount-1, stored so a list row
                // maps straight back to the DeviceNumber a WaveInEvent needs.
                for (int waveInDevice = 0; waveInDevice < WaveInEvent.DeviceCount; waveInDevice++)
                {
                    var deviceInfo = WaveInEvent.GetCapabilities(waveInDevice);
                    _audioDevices.Add(new AudioInputDevice
                    {
                        DeviceNumber = waveInDevice,
                        Name = deviceInfo.ProductName,
                        Channels = deviceInfo.Channels
                    });
                }

                // The list binds to a default collection view over _audioDevices; ExpandDeviceList
                // later sizes the list from the count of this same list.
                DeviceListView.ItemsSource = CollectionViewSource.GetDefaultView(_audioDevices);
                DeviceListView.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ShowError("加载音频设备失败: " + ex.Message);
            }
        }

        private void InitializeTimer()
        {
            // Runs on the UI thread for the window's lifetime (OnClosed stops it) and refreshes
            // the time text only while a recording is running and not paused.
            _updateTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(UPDATE_TIMER_INTERVAL_MS)
            };
            _updateTimer.Tick += UpdateTimer_Tick;
            _updateTimer.Start();
        }
        #endregion

        #region 录音控制
        private void StartRecording()
        {
            // Also blocks a new start while an earlier recording is still waiting for its
            // RecordingStopped event.
            if (_isRecording) return;

            try
            {
                // 重置大小监控状态
                _currentFileSize = 0;
                // Size state is per recording; without this reset a second recording would inherit
                // the first one's flags and never warn or hit the limit again.
                _sizeLimitReached = false;
                _warningShown = false;
                
                // The WaveInEvent has to exist before the writer, because InitializeOutputFile
                // takes its WaveFormat for the WAV header.
                InitializeWaveIn();
                InitializeOutputFile();

                _waveIn.StartRecording();
                // The stopwatch starts only after the device has started, so the Duration taken in
                // StopRecording excludes setup time.
                stopwatch = Stopwatch.StartNew();
                MinCanCelBtn.Visibility = Visibility.Visible;

                _isRecording = true;
                _isPaused = false;
                PasueImg.Visibility = Visibility.Visible;
                ContinueImg.Visibility = Visibility.Collapsed;


                UpdateUIRecordingStarted();
                Console.WriteLine("录音已开始");
            }
            catch (Exception ex)
            {
                ShowError("开始录音失败: " + ex.Message);
                // If the device or the file could not be opened, this disposes whatever was
                // created and clears _isRecording so the next click can try again.
                CleanupResources();
            }
        }

        private void InitializeWaveIn()
        {
            // 44100 Hz mono from the device picked in the list, delivered in 100 ms buffers.
            _waveIn = new WaveInEvent
            {
                DeviceNumber = _selectedDeviceNumber,
                WaveFormat = new WaveFormat(AUDIO_SAMPLE_RATE, AUDIO_CHANNELS),
                BufferMilliseconds = AUDIO_BUFFER_MS
            };

            // Both handlers are attached to this instance only; CleanupResources disposes it and
            // the next recording builds a fresh one.
            _waveIn.DataAvailable += WaveIn_DataAvailable;
            _waveIn.RecordingStopped += WaveIn_RecordingStopped;
        }

        private void InitializeOutputFile()
        {
            // Each recording gets its own timestamped folder; _outputFolderPath keeps that folder
            // because RefreshFileList stores it as the list item's FullPath.
            _outputFilePath = GenerateOutputFilePath();
            _tempFilePath = _outputFilePath;
            _outputFolderPath = System.IO.Path.GetDirectoryName(this._outputFilePath);
            //创建目录
           if(!Directory.Exists(this._outputFolderPath))
            {
                Directory.CreateDirectory(_outputFolderPath);
            }
            // The writer creates the file immediately and holds it open until CleanupResources
            // disposes it.
            _writer = new WaveFileWriter(_outputFilePath, _waveIn.WaveFormat);
        }

        private void StopRecording()
        {
            if (_waveIn == null) return;

            try
            {
                // 避免出现音频无法结束问题(这会触发RecordingStopped事件)
                _waveIn.StopRecording();

                // The controls are reset right away, while the writer stays open until
                // WaveIn_RecordingStopped disposes it.
                UpdateUIAfterStop();
                stopwatch?.Stop();
                // Duration is the wall-clock length of the recording, pauses included; it falls
                // back to zero when no stopwatch exists.
                this.Duration= stopwatch?.Elapsed ?? TimeSpan.Zero;
                MinCanCelBtn.Visibility = Visibility.Collapsed;
                Console.WriteLine("录音已停止");
            }
            catch (Exception ex)
            {
                ShowError("停止录音失败: " + ex.Message);
            }
        }

        private void CancelRecording()
        {
            // Nothing to cancel before a recording starts or after its device has been released.
            if (!_isRecording || _waveIn == null)
                return;
            
            // The prompt text comes from the application resource key sure_cancel_record; closing
            // the dialog without confirming leaves the recording running.
            var dialog = new DialogView(Application.Current.TryFindResource("sure_cancel_record") as string + " ？");
           
            if (dialog.ShowDialog() != true)
                return;
            
            // The flag must be set before the stop request: WaveIn_RecordingStopped reads it to
            // delete the file instead of listing it, and WaveIn_DataAvailable stops writing as
            // soon as it sees it.
            try
            {
                //  标记为已取消
                _isCancelled = true;

                // 立即停止录音
                _waveIn.StopRecording();

                UpdateUIAfterCancel();

                Console.WriteLine("录音已取消");
            }
            catch (Exception ex)
            {
                ShowError("取消录音失败: " + ex.Message);
            }
        }

        private void TogglePause()
        {
            // Pausing only flips the flag and swaps the pause and continue icons; the device keeps
            // capturing, WaveIn_DataAvailable drops buffers while the flag is set, the timer stops
            // updating the text, and the stopwatch keeps running.
            _isPaused = !_isPaused;
            if(_isPaused)
            {
                PasueImg.Visibility = System.Windows.Visibility.Collapsed;
                ContinueImg.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                PasueImg.Visibility = System.Windows.Visibility.Visible;
                ContinueImg.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 生成本次录制的WAV文件完整路径
        /// </summary>
        /// <returns></returns>
        private string GenerateOutputFilePath()
        {

            // The same timestamp names both the folder and the file, giving
            // MyFile/<yyMMdd_HHmmss>/<yyMMdd_HHmmss>.wav under _musicBasePath; the folder is
            // created here, before the writer opens the file.
            string yyMMdd_HHmmss = DateTime.Now.ToString("yyMMdd_HHmmss");
            string folder_path = Path.Combine(_musicBasePath, "MyFile", yyMMdd_HHmmss);
            Directory.CreateDirectory(folder_path);
            _lastWavFilePath = Path.Combine(folder_path, yyMMdd_HHmmss + ".wav");
            return _lastWavFilePath;
        }
        
        /// <summary>
        /// 检查文件大小并处理达到限制的情况
        /// </summary>
        private void CheckFileSizeAndHandle()
        {
            // Called from WaveIn_DataAvailable after every written buffer; returns when the writer
            // has already been disposed.
            if (_writer == null)
                return;
            
            // WaveFileWriter.Length counts the audio data bytes written so far, the same unit as
            // the limits.
            _currentFileSize = _writer.Length;
            
            // 更新大小显示
            UpdateFileSizeDisplay();
            
            // 检查是否达到最大大小
            if (_currentFileSize >= MAX_FILE_SIZE_BYTES && !_sizeLimitReached)
            {
                // The flag is set first so the limit is handled once per recording; because of the
                // else-if, a buffer that crosses both thresholds at once triggers only the limit,
                // never the warning.
                _sizeLimitReached = true;
                HandleFileSizeLimitReached();
            }
            // 检查是否超过警告阈值
            else if (_currentFileSize >= WARNING_SIZE_BYTES && !_warningShown && !_sizeLimitReached)
            {
                // Example: once 293601280 bytes (280MB) are written, the warning opens once; it
                // cannot fire after the limit has been handled.
                _warningShown = true;
                ShowSizeWarning();
            }
        }
        
        /// <summary>
        /// 处理文件大小达到限制
        /// </summary>
        private void HandleFileSizeLimitReached()
        {
    
            // Invoke, unlike the BeginInvoke used elsewhere, blocks the capture thread until the
            // user answers, so no further buffers are written while this dialog is open. The
            // recording is stopped whichever button is chosen; Yes only schedules a restart.
            if (_waveIn != null && _isRecording)
            {
                this.Dispatcher.Invoke(() =>
                {
                    var result = MessageBox.Show(
                        $"录音文件已达到 {MAX_FILE_SIZE_DISPLAY} 限制，已自动停止录音。\n\n是否要开启新的录音？",
                        "文件大小限制",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Information);
                    
                    // 停止录音
                    StopRecording();
                    
                    // 如果用户选择开启新的录音
                    if (result == MessageBoxResult.Yes)
                    {
                        // 旧录音的停止事件尚未执行，新的录音在 WaveIn_RecordingStopped 中开始
                        _restartAfterStop = true;
                    }
                });
            }
        }
        
        /// <summary>
        /// 显示接近限制的警告
        /// </summary>
        private void ShowSizeWarning()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Example: with 290MB written, (314572800 − 304087040) / 1048576 = 10.00 MB
                // remaining. The value uses _currentFileSize when the dispatcher runs, which may
                // be a little larger than when the warning was triggered.
                double remainingMB = (MAX_FILE_SIZE_BYTES - _currentFileSize) / (1024.0 * 1024.0);
                
                // 创建自定义窗口
                var warningWindow = new Window
                {
                    Title = "接近大小限制",
                    Width = 400,
                    Height = 200,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = this,
                    WindowStyle = WindowStyle.ToolWindow,
                    ResizeMode = ResizeMode.NoResize
                };
                
                // A modal tool window owned by this one, built in code: a heading, the current,
                // remaining and maximum sizes, and a button that closes it.
                var stackPanel = new StackPanel { Margin = new Thickness(20) };
                
                var icon = new TextBlock
                {
                    Text = "⚠️ 接近文件大小限制",
                    FontSize = 16,
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush(Colors.Orange),
                    Margin = new Thickness(0, 0, 0, 10)
                };
                stackPanel.Children.Add(icon);
                
                var message = new TextBlock
                {
                    Text = $"当前文件大小：{_currentFileSize / (1024.0 * 1024.0):F2}MB\n" +
                           $"剩余空间：{remainingMB:F2}MB\n" +
                           $"最大限制：{MAX_FILE_SIZE_DISPLAY}",
                    Margin = new Thickness(0, 0, 0, 15)
                };
                stackPanel.Children.Add(message);
                
                var button = new Button
                {
                    Content = "知道了",
                    Width = 100,
                    Height = 30,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                button.Click += (s, e) => warningWindow.Close();
                stackPanel.Children.Add(button);
                
                warningWindow.Content = stackPanel;
                // BeginInvoke lets the capture thread go on writing while the dialog is open.
                warningWindow.ShowDialog();
            }));
        }
        
        /// <summary>
        /// 更新文件大小显示
        /// </summary>
        private void UpdateFileSizeDisplay()
        {
       
        }

        #endregion

        #region 录音事件处理
        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                // Buffers are written only while not cancelled, not paused and while the writer
                // exists; after CleanupResources has set _writer to null, late buffers are
                // dropped.
                if (!_isCancelled && !_isPaused && _writer != null)
                {
                    _writer.Write(e.Buffer, 0, e.BytesRecorded);
                    // Flushing after each buffer keeps the WAV header and the file on disk
                    // current, so _writer.Length and the size checks reflect everything captured
                    // so far.
                    _writer.Flush();
                    
                    // 检查文件大小
                    CheckFileSizeAndHandle();
                }
                // 如果被取消，立即停止录音
                else if (_isCancelled)
                {
                    // A buffer arriving after cancel is not written and asks the device to stop
                    // again.
                    _waveIn?.StopRecording();
                }
            }
            catch (Exception ex)
            {
                // 写入失败（如磁盘已满）时丢弃之后的数据，停止录音并告知用户
                _isPaused = true;
                // Setting _isPaused first makes every following buffer skip the write while the
                // stop and the error message are queued to the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    StopRecording();
                    ShowError("写入录音失败: " + ex.Message);
                }));
            }
        }

        private void WaveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            try
            {
                // Disposing the writer completes and closes the WAV file; this must come before
                // DeleteTempFile, which cannot remove a file that is still open, and before
                // RefreshFileList reads the file's metadata.
                CleanupResources();

                if (_isCancelled)
                {
                    //已经取消不进行持久化
                    DeleteTempFile();
                }
                else
                {
                    //刷新文件列表
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        //主窗口文件列表刷新
                        RefreshFileList();
                        // 设备出错（如麦克风被拔出）时录音已停止，恢复界面并提示
                        if (e.Exception != null)
                        {
                            // When the device stopped on its own, no button click reset the
                            // controls, so they are reset here before the message.
                            UpdateUIAfterStop();
                            MinCanCelBtn.Visibility = Visibility.Collapsed;
                            ShowError("录音已停止: " + e.Exception.Message);
                        }
                    }));                    
                }
            }
            catch (Exception ex)
            {
                // 在后台线程中不能显示UI错误
            }
            finally
            {
                // Runs on every path, including cancel and failure, so the next StartRecording is
                // not blocked.
                _isRecording = false;
                _isCancelled = false;
                if (_restartAfterStop)
                {
                    _restartAfterStop = false;
                    // The restart is queued to the dispatcher and so runs after this handler
                    // returns; StartRecording then creates a new device, folder and file with a
                    // new timestamp.
                    this.Dispatcher.BeginInvoke(new Action(StartRecording));
                }
            }
        }
        #endregion

        #region 定时器更新
        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // The same checks as for writing: ticks while paused or between recordings leave the
            // last shown time in place.
            if (_isRecording && _writer != null && !_isPaused)
            {
                UpdateRecordingTime();
            }
        }

        private void UpdateRecordingTime()
        {
            long fileLength = _writer.Length;
            int averageBytesPerSecond = _waveIn.WaveFormat.AverageBytesPerSecond;
            Console.WriteLine($"已写入字节数: {fileLength}, 每秒字节数: {averageBytesPerSecond}");
            if (averageBytesPerSecond > 0)
            {
                // Time comes from bytes written rather than the clock, so paused spans don't
                // count. Example: 882000 bytes / 88200 bytes per second = 10 s, shown as 00:00:10.
                TimeSpan duration = TimeSpan.FromSeconds((double)fileLength / averageBytesPerSecond);
                Console.WriteLine($"当前录音时长: {duration}");
                string timeStr = duration.ToString(@"hh\:mm\:ss");
                TimeText.Text = timeStr;
                MinTimeText.Text = timeStr;
            }
        }
        #endregion

        #region UI更新方法

        private void DeviceListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection can be cleared, in which case the previous device number stays in use.
            if (DeviceListView.SelectedItem is AudioInputDevice selectedDevice)
            {
                _selectedDeviceNumber = selectedDevice.DeviceNumber;
            }
        }

        private void UpdateUIRecordingStarted()
        {
            // Grows AudioBorder so the time row fits; UpdateUIAfterStop and UpdateUIAfterCancel
            // shrink it back and hide the same controls this shows.
            AnimateBorderHeight(MAX_AUDIO_BORDER_HEIGHT);
            TimeWrap.Visibility = Visibility.Visible;
            StartRecordBtn.Visibility = Visibility.Collapsed;
            EndRecordBtn.Visibility = Visibility.Visible;
            MinStartRecordBtn.Visibility = Visibility.Collapsed;
            MinEndRecordBtn.Visibility = Visibility.Visible;

        }

        private void UpdateUIAfterStop()
        {
            AnimateBorderHeight(MIN_AUDIO_BORDER_HEIGHT);
            TimeWrap.Visibility = Visibility.Collapsed;
            StartRecordBtn.Visibility = Visibility.Visible;
            EndRecordBtn.Visibility = Visibility.Collapsed;
            MinStartRecordBtn.Visibility = Visibility.Visible;
            MinEndRecordBtn.Visibility = Visibility.Collapsed;

            ResetTimeDisplay();
        }

        private void UpdateUIAfterCancel()
        {
            AnimateBorderHeight(MIN_AUDIO_BORDER_HEIGHT);
            TimeWrap.Visibility = Visibility.Collapsed;
            StartRecordBtn.Visibility = Visibility.Visible;
            EndRecordBtn.Visibility = Visibility.Collapsed;
            MinStartRecordBtn.Visibility = Visibility.Visible;
            MinEndRecordBtn.Visibility = Visibility.Collapsed;

            ResetTimeDisplay();
        }

        /// <summary>
        /// Each call replaces the border's running height animation, so a quick stop after start
        /// animates from the current height to the new target over 0.3 s.
        /// </summary>
        private void AnimateBorderHeight(double targetHeight)
        {
            var animation = new DoubleAnimation(
                targetHeight,
                TimeSpan.FromSeconds(0.3)
            );
            AudioBorder.BeginAnimation(Border.HeightProperty, animation);
        }

        private void ResetTimeDisplay()
        {
            // Same format as UpdateRecordingTime writes, so both the full and the compact time
            // text restart from zero.
            string defaultTime = "00:00:00";
            TimeText.Text = defaultTime;
            MinTimeText.Text = defaultTime;
        }
        #endregion

        #region 文件夹管理
        private string _outputFolderPath;
        
        /// <summary>
        /// 刷新主窗口文件列表
        /// </summary>
        private void RefreshFileList()
        {
            try
            {
                // MyFile holds one timestamped folder per recording; if it is missing there is
                // nothing to list, so it is created and the method returns without adding an item.
                string fileDirectory = Path.Combine(_musicBasePath, "MyFile");
                if (!Directory.Exists(fileDirectory))
                {
                    // 确保录音文件目录存在
                    Directory.CreateDirectory(fileDirectory);
                    return;
                }

                Models.FolderItemModel item = new Models.FolderItemModel() ;
                // Metadata is read from the finished file, which CleanupResources has already
                // closed; FullPath is the recording's folder, not the WAV file, and that folder is
                // what OpenFileBtn_Click opens.
                AudioInfo audio = AudioMetadataHelper.GetAudioInfo(this._outputFilePath);
                item.Name = audio.Title;
                item.AudioTime = audio.Duration.ToString(@"hh\:mm\:ss");
                item.FullPath = this._outputFolderPath;
                item.FileFormat = audio.Format;
                item.TransferState = 0; // 新建的未转换
                item.CreationTime = DateTime.Now;
                item.SizeText =FormatFileSize(audio.FileSize);
                // The new item is appended to the recording view's collection on the main window;
                // the dispatcher call in WaveIn_RecordingStopped keeps this on the UI thread.
                App.mainWindow.recordView._fileItems.Add(item);
            }
            catch(Exception ex)
            {
                ShowError("刷新文件列表失败: " + ex.Message);
            }
        }
        string FormatFileSize(long bytes)
        {
            string[] suffixes = { "B", "KB", "MB", "GB" };
            double len = bytes;
            int order = 0;
            // Divides by 1024 until the value is under 1024 or GB is reached. Example: 5000000
            // bytes → 4882.8 KB → 4.77 MB, formatted with up to two decimals as "4.77 MB".
            while (len >= 1024 && order < suffixes.Length - 1)
            {
                order++;
                len = len / 1024;
            }
            return string.Format("{0:0.##} {1}", len, suffixes[order]);
        }

        /// <summary>
        /// Builds a list item from an existing recording folder rather than from the latest file:
        /// counts its files and subfolders, sizes it through _tool, and returns null if the folder
        /// can't be read.
        /// </summary>
        private Models.FolderItemModel CreateFolderItem(string directoryPath)
        {
            try
            {
                var dirInfo = new DirectoryInfo(directoryPath);
                var files = dirInfo.GetFiles();
                var subFolders = dirInfo.GetDirectories();

                // 计算目录大小
                long totalSize = 0;
                // A failing size calculation leaves the size at 0 rather than dropping the item.
                try
                {
                    totalSize = _tool.GetDirectorySize(dirInfo);
                }
                catch 
                {                    
                }

                // A folder with more than one file gets TransferState 1, a single file 0, the same
                // value RefreshFileList gives a new recording.
                int transferState = (files.Length > 1) ? 1 : 0;

                AudioInfo audio = AudioMetadataHelper.GetAudioInfo(directoryPath);
                // AudioTime comes from the Duration of the last recording made in this window, not
                // from the folder's audio.
                var item = new Models.FolderItemModel
                {
                    Name = dirInfo.Name,
                    AudioTime = Duration.ToString(@"hh\:mm\:ss"),
                    FullPath = dirInfo.FullName,
                    CreationTime = dirInfo.CreationTime,
                    LastWriteTime = dirInfo.LastWriteTime,
                    FileCount = files.Length,
                    FolderCount = subFolders.Length,
                    FileFormat = audio.Format,
                    TransferState = transferState,
                    SizeText = _tool.FormatSize(totalSize)
                };

                return item;
            }
            catch 
            {                
                return null;
            }
        }
        #endregion

        #region 资源清理

        private void CleanupResources()
        {
            try
            {
                // The writer is disposed before the device so its WAV file is completed; both
                // fields are nulled so timer ticks and WaveIn_DataAvailable see no writer and skip
                // their work.
                _writer?.Dispose();
                _writer = null;

                _waveIn?.Dispose();
                _waveIn = null;

                _isRecording = false;
            }
            catch (Exception ex)
            {
                // 清理资源时出错，不影响主流程
            }
        }

        private void DeleteTempFile()
        {
            try
            {
                // Only the file of the current recording is removed, and nothing happens if it
                // does not exist. Directory.Delete throws on a folder that still has content, and
                // the empty catch then leaves that folder in place.
                if (File.Exists(_tempFilePath))
                {
                    File.Delete(_tempFilePath);
                    // 同时删除本次录音创建的时间戳文件夹（仅在为空时）
                    Directory.Delete(Path.GetDirectoryName(_tempFilePath));
                }
            }
            catch 
            {                
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stops the tick loop and releases the device and writer so neither the capture device
            // nor the WAV file is held after the window closes.
            base.OnClosed(e);
            _updateTimer?.Stop();
            CleanupResources();
        }

        #endregion

        #region 按钮点击事件处理
        /// <summary>
        /// Full and compact layouts have paired buttons that call the same methods, so recording
        /// behaviour lives in those methods alone.
        /// </summary>
        private void StartRecordBtn_Click(object sender, RoutedEventArgs e)
        {
            StartRecording();
        }
        private void MinStartRecordBtn_Click(object sender, RoutedEventArgs e)
        {
            StartRecording();
        }

        private void EndRecordBtn_Click(object sender, RoutedEventArgs e)
        {
            StopRecording();
        }

        private void MinEndRecordBtn_Click(object sender, RoutedEventArgs e)
        {
            StopRecording();
        }

        private void CanCelBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelRecording();
        }

        private void MinCanCelBtn_Click(object sender, RoutedEventArgs e)
        {
            CancelRecording();
        }

        private void PauseBtn_Click(object sender, RoutedEventArgs e)
        {
            TogglePause();
        }

        /// <summary>
        /// Switches to the compact strip at a fixed 365 × 56; ToMaxBtn_Click restores the full
        /// panel at 320 × 450.
        /// </summary>
        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            this.MinWrapPanel.Visibility = System.Windows.Visibility.Visible;
            this.MaxStatckPancel.Visibility = System.Windows.Visibility.Collapsed;
            this.Width = 365;
            this.BeginAnimation(Window.HeightProperty, null);
            this.Height = MIN_WINDOW_HEIGHT;
        }

        private void ToMaxBtn_Click(object sender, RoutedEventArgs e)
        {
            this.MaxStatckPancel.Visibility = System.Windows.Visibility.Visible;
            this.MinWrapPanel.Visibility = System.Windows.Visibility.Collapsed;
            this.Width = 320;
            this.BeginAnimation(Window.HeightProperty, null);
            this.Height = MAX_WINDOW_HEIGHT;
        }

        /// <summary>
        /// 收缩展开读取音频设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MicToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            // The list's Visibility doubles as the open or closed state; CollapseDeviceList sets
            // Collapsed only when its animation completes.
            if (DeviceListView.Visibility == Visibility.Collapsed)
            {
                //展开
                ExpandDeviceList();
            }
            else
            {
                //折叠
                CollapseDeviceList();
            }
        }

        private void ExpandDeviceList()
        {
            DeviceListView.Visibility = Visibility.Visible;          
            MicTogglieBtnImg.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/icon_chevron_select_up_fill@3x.png"));
            // Each device row is taken as 51 pixels; example: with 3 devices the list grows from 0
            // to 153 and the window grows by 153 from its current height.
            double targetHeight = 51 * _audioDevices.Count;            
            AnimateElementHeight(DeviceListView,0, targetHeight);
            AnimateWindowHeight(this.Height,targetHeight+this.Height);
        }


        /// <summary>
        /// 收缩
        /// </summary>
        private void CollapseDeviceList()
        {          
            MicTogglieBtnImg.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/icon_chevron_select_down_fill@3x.png"));
            // Uses the same 51-per-device height as ExpandDeviceList so the window shrinks by
            // exactly what expanding added.
            double targetHeight =51 * _audioDevices.Count;            
            var animation = new DoubleAnimation(
                               fromValue: targetHeight,
                               toValue: 0,
                               TimeSpan.FromSeconds(0.3)
                              );
            // Visibility is switched only after the animation, so the list stays visible while it
            // shrinks, and MicToggleBtn_Click treats it as open until then.
            animation.Completed += (s, args) => { DeviceListView.Visibility = Visibility.Collapsed; };                       
            DeviceListView.BeginAnimation(Border.HeightProperty, animation);            // 窗口高度动画
            AnimateWindowHeight(this.Height, this.Height-targetHeight);
        }

        private void AnimateElementHeight(FrameworkElement element, double from, double to)
        {
            var animation = new DoubleAnimation(
                fromValue: from,
                toValue: to,
                TimeSpan.FromSeconds(0.3)
            );
            // Border.HeightProperty is the shared FrameworkElement.HeightProperty, so this works
            // on any element passed in.
            element.BeginAnimation(Border.HeightProperty, animation);
        }

        private void AnimateWindowHeight(double from, double to)
        {
            var animation = new DoubleAnimation(
                fromValue: from,
                toValue: to,
                TimeSpan.FromSeconds(0.3)
            );
            // The animation keeps holding Height after it ends, so MinBtn_Click and ToMaxBtn_Click
            // clear it before they set Height.
            this.BeginAnimation(Window.HeightProperty, animation);
        }
        private void OpenFileBtn_Click(object sender, RoutedEventArgs e)
        {            
            // The button sits inside a list row, so its ListViewItem is found by walking up the
            // visual tree and the row's DataContext gives the folder item; anything else is
            // ignored.
            var button = sender as Button;
            if (button != null)
            {
                var item = FindAncestor<ListViewItem>(button)?.DataContext ;
                if (item is Models.FolderItemModel model)
                {
                    try
                    {                            
                        // The folder path is handed to Process.Start; a failure is reported in an
                        // error box instead of escaping the click handler.
                        Process.Start(model.FullPath);
                    }
                    catch (Exception ex)
                    {
                        ShowError("打开文件夹失败: " + ex.Message);
                    }
                }
            }            
        }
        private void BuyPackageBtn_Click(object sender, RoutedEventArgs e)
        {
            var accountView = new BuyPackageView();
            accountView.ShowDialog();
        }
        #endregion
        #region 鼠标拖拽
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press position is kept so a move event with the button down but no change in
            // position does not start a drag.
            this._pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Drag only outside the areas marked by the MouseEnter handlers below; DragMove then
            // runs until the button is released.
            if (Mouse.LeftButton == MouseButtonState.Pressed && this._pressedPosition != e.GetPosition(this) && this._windowDragMode == 0)
            {
                this._isDragMoved = true;
                this.DragMove();
            }
        }
        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this._isDragMoved)
            {
                this._isDragMoved = false;
                // Marking the release handled after a drag keeps buttons under the cursor from
                // treating it as a click.
                e.Handled = true;
            }
        }
        #endregion 
        
        #region 鼠标指定区域不拖拽

        private void MicBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering these areas sets mode 1 so pressing there, for example to pick a device,
            // does not move the window; leaving restores dragging.
            this._windowDragMode = 1;            
        }

        private void MicBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            this._windowDragMode = 0;            
        }
        private void AudioBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            this._windowDragMode = 1;            
        }

        private void AudioBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            this._windowDragMode = 0;            
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            this._windowDragMode = 1;            
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this._windowDragMode = 0;            
        }

      
        #endregion
        #region 工具方法
        /// <summary>
        /// Walks up VisualTreeHelper parents from current, returning the first element of type T,
        /// current itself included, or null when the root is passed without a match.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }



        /// <summary>
        /// Shows a modal error box on the UI thread; callers running on the capture thread go
        /// through the Dispatcher before reaching it.
        /// </summary>
        private void ShowError(string message)
        {
            MessageBox.Show(message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion
    }
}
