/*
 * Runs the recordings page: it lists each user's audio folders and a recycle bin, plays the
 * selected audio through NAudio, imports audio files, renames and moves recording folders,
 * downloads and deletes offline language packs, and starts online or offline transcription.
 * FilePathLoaded must run before the list, recycle, upload and transfer methods, because all of
 * them build paths from the per-user root it sets under My Music. Selecting a list item stores the
 * audio file and folder paths that playback, transfer and rename then use. The item's
 * TransferState picks the detail panel: 0 not transcribed, 1 transcribed, 2 in progress. The
 * transferIng and isPolling flags keep a second transcription from starting while one runs.
 */
using HandyControl.Controls;
using HandyControl.Data;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using YiTranslate.Models;
using YiTranslateFileEncryptor;
using MediaColor = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace YiTranslate.Views
{
    public partial class RecordView : UserControl
    {
        #region 常量定义

        /// <summary>
        /// FilePathLoaded combines these folder names into &lt;My
        /// Music&gt;\YiTranslate\&lt;UserId&gt;\MyFile, \Recycle and \Model\Onnx, so each user id
        /// gets its own tree of recordings, deleted items and models.
        /// </summary>
        private const string APP_FOLDER_NAME = "YiTranslate";
        private const string MY_FILE_FOLDER = "MyFile";
        private const string RECYCLE_FOLDER = "Recycle";
        private const string MODEL_FOLDER = "Model";
        private const string ONNX_FOLDER = "Onnx";
        /// <summary>
        /// This is the playback timer's tick interval. At 100 ms the slider and current-time label
        /// refresh ten times a second while audio plays.
        /// </summary>
        private const int PROGRESS_UPDATE_INTERVAL_MS = 100;
        private const int BUFFER_SIZE = 8192;
        /// <summary>
        /// This is the step, in seconds, for the back and forward buttons. SeekAudio clamps the
        /// result, so pressing back at 00:00:03 lands on zero rather than on minus two seconds.
        /// </summary>
        private const int SEEK_STEP_SECONDS = 5;
        /// <summary>
        /// The copy-succeeded tooltip stays open this long before its timer closes it.
        /// </summary>
        private const int TOOLTIP_DISPLAY_MS = 1500;
        /// <summary>
        /// After a press on the slider, the pointer must move more than this many pixels
        /// horizontally from the last applied position before further moves count as a drag and
        /// seek continuously.
        /// </summary>
        private const double DRAG_THRESHOLD = 5;

        #endregion

        #region 字段定义

        /// <summary>
        /// This helper object does the folder-size, docx-reading, download, MD5, Word-writing and
        /// uuid-storage work that this view delegates.
        /// </summary>
        private readonly Tool _tool;
        private readonly WavInfoWithAudio _wavInfo;
        private readonly WebServices _webServices;
        /// <summary>
        /// This queue holds pending language-pack downloads. It is guarded by _downloadLock.
        /// AddToDownloadQueue adds entries and ProcessNextInQueue takes one entry per call.
        /// </summary>
        private Queue<DownloadTaskInfo> _downloadQueue = new Queue<DownloadTaskInfo>();
        private readonly object _downloadLock = new object();

        // 路径相关
        private string _appRootPath;
        /// <summary>
        /// These paths stay null until FilePathLoaded runs. The scanners, upload and transfer
        /// methods pass them to Path.Combine and Directory calls, so they need that call first.
        /// </summary>
        private string _myFilePath;
        private string _recyclePath;
        private string _modelPath;
        private string _onnxPath;
        /// <summary>
        /// This is the item's folder, its Name, a dot and its FileFormat, rebuilt by
        /// UpdateContentPanel on each selection. Playback loads it and ToTransferBtn_Click hands it
        /// to TranscribeView.
        /// </summary>
        private string _selectedAudioFilePath;
        /// <summary>
        /// This is the selected item's folder. ToMeetBtn_Click reads the uuid from it, and
        /// RenameFile renames the files inside it and then the folder itself.
        /// </summary>
        private string _selectedAudioFolderPath;

        // 文件列表相关
        public ObservableCollection<FolderItemModel> _fileItems;
        /// <summary>
        /// This is the default view over _fileItems. ReadUserFileAsync sorts it by CreationTime,
        /// newest first, and the search bar sets its Filter. It stays null until the first list
        /// read finishes.
        /// </summary>
        private ICollectionView _fileView;
        /// <summary>
        /// These are the recycle bin items and their view. Both are replaced by each
        /// ReadRecycleFileAsync call, which rebinds RecycleListView to the new view.
        /// </summary>
        private ObservableCollection<FolderItemModel> _recycleBinItems;
        private ICollectionView _recycleView;

        // 语言包相关
        public ObservableCollection<OfflineLanguageModel> _languageItems;
        /// <summary>
        /// This view over the offline language packs is rebuilt on each successful fetch. The
        /// ListView itself binds to the collection directly.
        /// </summary>
        private ICollectionView _languageView;
        public ObservableCollection<OnlineLanguageModel> _onlineLanguageItems;

        // 音频播放相关
        private AudioFileReader _audioFileReader;
        /// <summary>
        /// The device and _audioFileReader are created together in LoadAudioFile and released
        /// together in StopAndCleanupAudio. The playback methods check one or both for null before
        /// use.
        /// </summary>
        private WaveOutEvent _outputDevice;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so PlaybackTimer_Tick can set the slider and
        /// labels directly.
        /// </summary>
        private DispatcherTimer _playbackTimer;
        /// <summary>
        /// This is true only between a successful LoadAudioFile and the next StopAndCleanupAudio.
        /// PlayBtn_Click reloads the selected file whenever it is false.
        /// </summary>
        private bool _isFileLoaded = false;
        /// <summary>
        /// While the left button is held on the slider, the timer tick leaves the slider and label
        /// alone, so the user's position is not overwritten.
        /// </summary>
        private bool _isMouseDown = false;
        /// <summary>
        /// This becomes true once the pointer has moved past DRAG_THRESHOLD while the button is
        /// held. After that, every move seeks to the pointer.
        /// </summary>
        private bool _isDragging = false;
        /// <summary>
        /// When true, PlaybackTimer_Tick skips updating the slider and the current-time label.
        /// </summary>
        private bool _isSeeking = false;
        /// <summary>
        /// This holds the X of the last position applied from the mouse. The move handler measures
        /// the drag threshold against it.
        /// </summary>
        private double _lastMouseX = 0;
        // 下载控制
        private bool _isDownloading = false;

        /// <summary>
        /// isPolling is true while StartPolling's loop runs, and a second StartPolling returns at
        /// once. transferIng is true from the start of a transfer until it finishes or polling
        /// ends, and ToTransferBtn_Click only shows a busy dialog while it is set.
        /// </summary>
        private bool isPolling = false;
        private bool transferIng = false;
        /// <summary>
        /// The offline speech recognizer runs audio through the ONNX model that
        /// OfflineTransferAsync unpacks into _onnxPath.
        /// </summary>
        private SherpaTool sherpaTool=new SherpaTool();
        #endregion

        #region 构造函数

        /// <summary>
        /// The constructor creates the helpers and the playback timer but sets no paths. The owner
        /// must call FilePathLoaded before reading the file or recycle lists.
        /// </summary>
        public RecordView()
        {
            InitializeComponent();
            _tool = new Tool();
            _wavInfo = new WavInfoWithAudio();
            _webServices = new WebServices();
            EnsureDirectoriesExist();
            InitializeAudioPlayer();
        }

        /// <summary>
        /// All paths are built from SettingLoadModel.UserId and cached in fields, so this must run
        /// again after the user changes. For example, user id 42 gives
        /// …\Music\YiTranslate\42\MyFile for recordings.
        /// </summary>
        public void FilePathLoaded()
        {
            _appRootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), APP_FOLDER_NAME, SettingLoadModel.UserId);
            _myFilePath = Path.Combine(_appRootPath, MY_FILE_FOLDER);
            _recyclePath = Path.Combine(_appRootPath, RECYCLE_FOLDER);
            _modelPath = Path.Combine(_appRootPath, MODEL_FOLDER);
            _onnxPath = Path.Combine(_modelPath, ONNX_FOLDER);
        }

        private void EnsureDirectoriesExist()
        {
        }

        #endregion

        #region 文件列表管理

        /// <summary>
        /// This rebuilds the recordings list. The disk scan runs on a worker thread and returns a
        /// plain list. The items are then added, after the await, to a new ObservableCollection on
        /// the calling thread; that thread must be the UI thread because the collection is bound to
        /// FileListView. A missing MyFile folder is created and gives an empty list. Exceptions are
        /// only logged.
        /// </summary>
        public async Task ReadUserFileAsync()
        {
            try
            {
                // Each call creates a fresh collection, so the view, its sort and the ItemsSource
                // are set up again below.
                _fileItems = new ObservableCollection<FolderItemModel>();

                List<FolderItemModel> fileItems = await Task.Run(() =>
                {
                    if (!Directory.Exists(_myFilePath))
                    {
                        Directory.CreateDirectory(_myFilePath);
                        return new List<FolderItemModel>();
                    }

                    // Subfolders are ordered by creation time, newest first. Each subfolder can
                    // produce several items, one per audio file it holds.
                    List<DirectoryInfo> directories = Directory.GetDirectories(_myFilePath)
                    .Select(d => new DirectoryInfo(d))
                        .OrderByDescending(d => d.CreationTime)
                        .ToList();

                    List<FolderItemModel> folderItems = new List<FolderItemModel>();
                    foreach (DirectoryInfo directory in directories)
                    {
                        List<FolderItemModel> items = CreateFolderItemsFromDirectory(directory);
                        folderItems.AddRange(items);
                    }
                    return folderItems;
                });

                // Items are added here, back on the caller's context, rather than inside Task.Run,
                // because changes to a bound collection must happen on the UI thread.
                foreach (FolderItemModel item in fileItems)
                {
                    _fileItems.Add(item);
                }

                // The descending CreationTime sort also applies to items added later. That is why
                // UploadBtn_Click can add its item with the current time and select index 0 to get
                // it.
                _fileView = CollectionViewSource.GetDefaultView(_fileItems);
                _fileView.SortDescriptions.Clear();
                _fileView.SortDescriptions.Add(new SortDescription("CreationTime", ListSortDirection.Descending));
                FileListView.ItemsSource = _fileView;
            }
            catch (Exception ex)
            {
                MyConsole.WriteLine($"读取文件列表失败: {ex.Message}");
            }
        }

        /// <summary>
        /// This turns one recording folder into list items, one per audio file that
        /// GetAudioFilesLinq yields. The items share the folder's path, times and file count. An
        /// exception drops the rest of that folder and returns the items built so far, so one
        /// unreadable folder does not stop the whole scan.
        /// </summary>
        private List<FolderItemModel> CreateFolderItemsFromDirectory(DirectoryInfo dirInfo)
        {
            List<FolderItemModel> items = new List<FolderItemModel>();

            try
            {
                FileInfo[] files = dirInfo.GetFiles();
                long folderSize = _tool.GetDirectorySize(dirInfo);
                // A folder with more than one file counts as transcribed (1), otherwise as not
                // transcribed (0). For example, talk.mp3 plus talk.docx makes two files and state
                // 1, which UpdateContentPanel answers by reading the docx.
                int transferState = files.Length > 1 ? 1 : 0;

                IEnumerable<string> audioFiles = _wavInfo.GetAudioFilesLinq(dirInfo.FullName);

                foreach (string file in audioFiles)
                {
                    AudioInfo audioInfo = AudioMetadataHelper.GetAudioInfo(file);

                    // Name falls back to the folder's name when the audio has no title.
                    // UpdateContentPanel later rebuilds the audio path as Name plus FileFormat, so
                    // the list depends on these matching the file on disk. SizeText is the audio
                    // file's size, not the folder's.
                    items.Add(new FolderItemModel
                    {
                        Name = audioInfo.Title ?? dirInfo.Name,
                        AudioTime = audioInfo.Duration.ToString(@"hh\:mm\:ss"),
                        FullPath = dirInfo.FullName,
                        CreationTime = dirInfo.CreationTime,
                        LastWriteTime = dirInfo.LastWriteTime,
                        FileCount = files.Length,
                        FileFormat = audioInfo.Format,
                        TransferState = transferState,
                        SizeText = FormatFileSize(audioInfo.FileSize)
                    });
                }
            }
            catch (Exception)
            {
            }

            return items;
        }

        /// <summary>
        /// This divides by 1024 until the value is below 1024 or the unit reaches GB, then prints
        /// up to two decimals. For example, 1536 gives "1.5 KB", 5,242,880 gives "5 MB" and 0 gives
        /// "0 B". Anything from 1024 GB upward stays in GB, such as "2048 GB".
        /// </summary>
        private string FormatFileSize(long bytes)
        {
            string[] suffix = { "B", "KB", "MB", "GB" };
            double len = bytes;
            int order = 0;
            while (len >= 1024 && order < suffix.Length - 1)
            {
                order++;
                len = len / 1024;
            }
            return string.Format("{0:0.##} {1}", len, suffix[order]);
        }

        #endregion

        #region 搜索功能

        /// <summary>
        /// The filter is set and refreshed only after the file list has been read at least once.
        /// Before that, _fileView is null and searching does nothing.
        /// </summary>
        private void FileSearchBar_SearchStarted(object sender, FunctionEventArgs<string> e)
        {
            if (_fileView != null)
            {
                _fileView.Filter = FilterFileItems;
                _fileView.Refresh();
            }
        }

        /// <summary>
        /// This is a case-insensitive substring match on Name or FullPath. A blank search text
        /// shows every item. FullPath contains the user's whole folder chain, so a query that
        /// matches part of that chain, such as "MyFile", matches every item.
        /// </summary>
        private bool FilterFileItems(object item)
        {
            if (item is FolderItemModel fileItem)
            {
                if (string.IsNullOrWhiteSpace(SearchBar.Text))
                    return true;

                string searchText = SearchBar.Text.ToLower();
                return (!string.IsNullOrEmpty(fileItem.Name) &&
                       fileItem.Name.ToLower().Contains(searchText)) ||
                       (!string.IsNullOrEmpty(fileItem.FullPath) &&
                       fileItem.FullPath.ToLower().Contains(searchText));
            }
            return true;
        }

        #endregion

        #region 文件操作菜单

        /// <summary>
        /// The text to copy comes from the button's Tag. Buttons whose Tag is not a string do
        /// nothing.
        /// </summary>
        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.Tag is string textToCopy)
                {
                    Clipboard.SetText(textToCopy);
                    HandyControl.Controls.Growl.Success(Application.Current.TryFindResource("copy_succeed") as string, "TIPS");
                    ShowTemporaryTooltip(button, Application.Current.TryFindResource("copy_succeed") as string);
                }
            }
        }

        /// <summary>
        /// This replaces the button's ToolTip with an open one and closes it after
        /// TOOLTIP_DISPLAY_MS. System.Timers.Timer raises Elapsed on a thread-pool thread, so
        /// closing the tip goes through Dispatcher.Invoke, and the one-shot timer disposes itself.
        /// </summary>
        private void ShowTemporaryTooltip(Button button, string message)
        {
            ToolTip tip = new ToolTip
            {
                Content = message,
                IsOpen = true
            };
            button.ToolTip = tip;

            System.Timers.Timer timer = new System.Timers.Timer(TOOLTIP_DISPLAY_MS);
            timer.Elapsed += (s, args) =>
            {
                Dispatcher.Invoke(() => tip.IsOpen = false);
                timer.Stop();
                timer.Dispose();
            };
            timer.Start();
        }

        /// <summary>
        /// A new context menu is built on each click for the row's FolderItemModel, taken from the
        /// button's DataContext, and opened at once. Each menu action captures that row, not the
        /// list's current selection.
        /// </summary>
        private void MoreBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                object dataContext = button.DataContext;

                if (dataContext is FolderItemModel fileItem)
                {
                    ContextMenu contextMenu = new ContextMenu();
                    contextMenu.Style = (Style)FindResource("RoundedContextMenuStyle");

                    AddMenuItem(contextMenu, Application.Current.TryFindResource("open_filepath") as string, () => OpenFileLocation(fileItem));
                    AddMenuItem(contextMenu, Application.Current.TryFindResource("delete") as string, () => DeleteFile(fileItem));

                    button.ContextMenu = contextMenu;
                    button.ContextMenu.IsOpen = true;
                }
            }
        }

        private void AddMenuItem(ContextMenu menu, string header, Action clickAction)
        {
            MenuItem menuItem = new MenuItem { Header = header };
            menuItem.Click += (s, e) => clickAction();
            menu.Items.Add(menuItem);
        }

        /// <summary>
        /// This opens Explorer with the recording folder selected. A folder that no longer exists
        /// is silently ignored.
        /// </summary>
        private void OpenFileLocation(FolderItemModel fileItem)
        {
            if (Directory.Exists(fileItem.FullPath))
            {
                Process.Start("explorer.exe", $"/select, \"{fileItem.FullPath}\"");
            }
        }

        /// <summary>
        /// After confirmation, this moves a recording folder into the recycle folder rather than
        /// deleting it. Playback is stopped and the reader disposed first, as the comment below
        /// notes. If the source is already gone, the item is only dropped from the list, the
        /// recycle list is reloaded and the user is told.
        /// </summary>
        private void DeleteFile(FolderItemModel fileItem)
        {
            DialogView dialogView = new DialogView($"{Application.Current.TryFindResource("sure_delete") as string}:{fileItem.Name}\"?");
            dialogView.Owner = App.mainWindow;
            dialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (dialogView.ShowDialog() != true) return;
            // Windows refuses to move a file the player still holds open
            StopAudio();
            StopAndCleanupAudio();

            if (Directory.Exists(fileItem.FullPath) || File.Exists(fileItem.FullPath))
            {
                // The target name comes from the item's Name. That name may differ from the source
                // folder's own name when Name was taken from the audio title.
                string recycleFilePath = Path.Combine(_recyclePath, fileItem.Name);
                
                if (Directory.Exists(recycleFilePath) || File.Exists(recycleFilePath))
                {
                    // This tries "name (1)", "name (2)" and so on until no file or folder has that
                    // name. GetFileNameWithoutExtension cuts at the last dot, so a Name of "v1.2"
                    // yields candidates "v1 (1)", "v1 (2)".
                    int counter = 1;
                    string baseName = Path.GetFileNameWithoutExtension(fileItem.Name);

                    string newName;
                    do
                    {
                        newName = $"{baseName} ({counter})";
                        recycleFilePath = Path.Combine(_recyclePath, newName);
                        counter++;
                    } while (Directory.Exists(recycleFilePath) || File.Exists(recycleFilePath));
                }

                try
                {
                    if (Directory.Exists(fileItem.FullPath))
                    {
                        Directory.Move(fileItem.FullPath, recycleFilePath);
                    }
                    else
                    {
                        File.Move(fileItem.FullPath, recycleFilePath);
                    }
                    // On success, the row leaves the list and the detail panels are hidden,
                    // because the player and paths no longer point at an existing folder. The
                    // recycle list reload is started without awaiting.
                    _fileItems.Remove(fileItem);
                    FileInfoWrap.Visibility = Visibility.Hidden;
                    ContentStkPanel.Visibility = Visibility.Hidden;
                    ReadRecycleFileAsync();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"移动失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                _fileItems.Remove(fileItem);
                ReadRecycleFileAsync();
                MessageBox.Show("该文件已被删除！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region 文件列表选择

        /// <summary>
        /// Only the first newly selected item is shown. A pure deselection, with nothing added,
        /// leaves the detail panel as it was.
        /// </summary>
        private void FileListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                FolderItemModel selectedItem = e.AddedItems[0] as FolderItemModel;
                if (selectedItem != null)
                {
                    UpdateContentPanel(selectedItem);
                }
            }
        }

        /// <summary>
        /// This shows the detail panel for one item. It rebuilds the audio path, stops and releases
        /// the player so the next Play loads this file, and chooses panels by TransferState. State
        /// 0 shows TrasferStkPanel. State 1 reads "&lt;Name&gt;.docx" from the item's folder into
        /// the text block. State 2 shows TransferingStkPanel. Other values keep the visibilities
        /// set at the top.
        /// </summary>
        private void UpdateContentPanel(FolderItemModel selectedItem)
        {
            ContentStkPanel.Visibility = Visibility.Visible;
            OffLineStkPanel.Visibility = Visibility.Hidden;
            UploadBorder.Visibility = Visibility.Hidden;
            FileInfoWrap.Visibility = Visibility.Visible;  
            TopTextBlk.Visibility = Visibility.Hidden;
            TransferingStkPanel.Visibility = Visibility.Hidden;
            // The dot is added here, so FileFormat must be the extension without its dot. For
            // example, FullPath …\MyFile\talk with Name talk and FileFormat mp3 gives
            // …\MyFile\talk\talk.mp3.
            _selectedAudioFilePath = Path.Combine(selectedItem.FullPath, selectedItem.Name + "." + selectedItem.FileFormat);
            // StopAudio clears the time labels, and StopAndCleanupAudio disposes the device and
            // reader and clears _isFileLoaded. The total time is set again at the end of this
            // method from the item's AudioTime.
            StopAudio();
            StopAndCleanupAudio();
            _selectedAudioFolderPath = selectedItem.FullPath;
            if (selectedItem.TransferState == 0)
            {
                TransferingStkPanel.Visibility = Visibility.Hidden;
                TrasferStkPanel.Visibility = Visibility.Visible;
                TransferDockPanel.Visibility = Visibility.Hidden;            
                FileContentTextBlk.Visibility = Visibility.Hidden;

            }
            else if (selectedItem.TransferState == 1)
            {
                TransferingStkPanel.Visibility = Visibility.Hidden;

                // The transcript is expected under the same base name as the audio. RenameAllFiles
                // keeps that pairing by giving every file in the folder one base name.
                string filePath = Path.Combine(selectedItem.FullPath, selectedItem.Name + ".docx");
                string content = _tool.ReadDocxContent(filePath);
                FileContentTextBlk.Text = content;
                FileContentTextBlk.Visibility = Visibility.Visible;
                TrasferStkPanel.Visibility = Visibility.Hidden;
                TransferDockPanel.Visibility = Visibility.Visible;
            }
            else if (selectedItem.TransferState == 2)
            {    
                TrasferStkPanel.Visibility = Visibility.Hidden; 
                TransferDockPanel.Visibility = Visibility.Hidden;
                FileContentTextBlk.Visibility = Visibility.Hidden;
                TransferingStkPanel.Visibility = Visibility.Visible;
            }
            AudioNameTextBLK.Text = selectedItem.Name;
            txtTotalTime.Text = selectedItem.AudioTime;
        }

        #endregion

        #region 单选按钮处理

        /// <summary>
        /// All three radio handlers act only when the button ends up checked.
        /// HandleRadioButtonChecked then switches on the control's Name.
        /// </summary>
        private void FileRadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton && radioButton.IsChecked == true)
            {
                HandleRadioButtonChecked(radioButton);
            }
        }

        private void RecycleRadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton && radioButton.IsChecked == true)
            {
                HandleRadioButtonChecked(radioButton);
            }
        }

        private void LangRadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton && radioButton.IsChecked == true)
            {
                HandleRadioButtonChecked(radioButton);
            }
        }

        /// <summary>
        /// Switching relies on TogglePanel together with AnimatePanel's delayed collapse. Clicking
        /// Files while Files is open collapses it and stops. With neither list open, the first call
        /// unfolds Files. With Recycle open, the first call collapses Recycle, but Recycle stays
        /// Visible until its animation ends. The second call therefore takes its close-other
        /// branch, which is FileListUnfold here, and opens Files. The recycle case mirrors this.
        /// </summary>
        private async void HandleRadioButtonChecked(RadioButton btn)
        {
            switch (btn.Name)
            {
                case "FileRadBtn":
                    TogglePanel(ref FileListView, ref RecycleListView,
                               RecycleListKeep, FileListUnfold, FileListKeep);
                    if (FileListView.Visibility != Visibility.Collapsed)
                        break;
                    TogglePanel(ref FileListView, ref RecycleListView,
                               FileListUnfold, FileListKeep, FileListUnfold);
                    break;

                case "RecycleRadBtn":
                    TogglePanel(ref RecycleListView, ref FileListView,
                               FileListKeep, RecycleListUnfold, RecycleListKeep);
                    if (RecycleListView.Visibility != Visibility.Collapsed)
                        break;
                    TogglePanel(ref RecycleListView, ref FileListView,
                               RecycleListUnfold, RecycleListKeep, RecycleListUnfold);
                    break;

                case "LangRadBtn":
                    // The language list is fetched without awaiting. The panels switch immediately
                    // and the list fills when the request completes.
                    ReadOfflineLanguageList();
                    TransferingStkPanel.Visibility = Visibility.Hidden;
                    TopTextBlk.Visibility = Visibility.Visible;
                    FileInfoWrap.Visibility = Visibility.Hidden;
                    ContentStkPanel.Visibility = Visibility.Hidden;
                    TrasferStkPanel.Visibility = Visibility.Hidden;
                    OffLineStkPanel.Visibility = Visibility.Visible;
                    UploadBorder.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Exactly one of the three actions runs. Close runs when the main list is Visible.
        /// Close-other runs when the other list is not Collapsed, meaning Visible or Hidden.
        /// Otherwise open runs. The ref parameters are only read.
        /// </summary>
        private void TogglePanel(ref ListView mainPanel, ref ListView otherPanel,
                                Action closeOtherAction, Action openAction, Action closeAction)
        {
            if (mainPanel.Visibility == Visibility.Visible)
            {
                closeAction();
                return;
            }

            if (otherPanel.Visibility != Visibility.Collapsed)
            {
                closeOtherAction();
                return;
            }

            openAction();
        }

        /// <summary>
        /// While the list is open, the radio button's Tag holds the down-chevron image path. The
        /// Keep methods clear it again on collapse.
        /// </summary>
        private void FileListUnfold()
        {
            FileRadBtn.Tag = "/Assets/icon_chevron_select_down_fill@3x (1).png";
            AnimatePanel(FileListView, FileListBorder, true);
        }

        private void FileListKeep()
        {
            FileRadBtn.Tag = "";
            AnimatePanel(FileListView, FileListBorder, false);
        }

        private void RecycleListUnfold()
        {
            RecycleRadBtn.Tag = "/Assets/icon_chevron_select_down_fill@3x (1).png";
            AnimatePanel(RecycleListView, RecycleListBorder, true);
        }

        private void RecycleListKeep()
        {
            RecycleRadBtn.Tag = "";
            AnimatePanel(RecycleListView, RecycleListBorder, false);
        }

        /// <summary>
        /// This animates Height over 0.3 s from the list's current actual height to this control's
        /// height minus 255 when expanding, or to 0 when collapsing. For example, a 900-pixel-high
        /// view expands a list to 645. The border switches at once without animation, and an
        /// expanding list is made Visible before the animation starts.
        /// </summary>
        private void AnimatePanel(ListView listView, Border border, bool expand)
        {
            double targetHeight = expand ? ActualHeight - 255 : 0;
            DoubleAnimation animation = new DoubleAnimation(
                listView.ActualHeight,
                targetHeight,
                TimeSpan.FromSeconds(0.3));

            if (!expand)
            {
                // The list is collapsed only when the collapse animation finishes, so it stays
                // visible while it shrinks.
                animation.Completed += (s, args) =>
                {
                    listView.Visibility = Visibility.Collapsed;
                };
            }
            listView.Visibility = expand ? Visibility.Visible : listView.Visibility;
            listView.BeginAnimation(FrameworkElement.HeightProperty, animation);
            border.Visibility = expand ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 转码功能

        /// <summary>
        /// This switches the main window to the meeting view and passes it the uuid that _tool
        /// reads from the selected folder. StartPolling stores that uuid once an online
        /// transcription finishes.
        /// </summary>
        private void ToMeetBtn_Click(object sender, RoutedEventArgs e)
        {
            App.mainWindow.meetRadBtn.IsChecked = true;
            string uuid = _tool.GetUuidFromFolder(_selectedAudioFolderPath);
            App.mainWindow.meetView.WebViewToPcGoToSearchFile(uuid);
        }

        /// <summary>
        /// While a transcription runs, this shows only an information dialog. Otherwise it computes
        /// expendPoint as ten per started minute of the selected item's AudioTime and opens
        /// TranscribeView with the selected audio path and that number. Nothing opens when no item
        /// is selected.
        /// </summary>
        private void ToTransferBtn_Click(object sender, RoutedEventArgs e)
        {
            if (transferIng)
            {
                DialogView dialogView = new DialogView(Application.Current.TryFindResource("transfering") as string);
                dialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialogView.cancelBtn.Visibility = Visibility.Hidden;
                dialogView.verifyBtn.Width = 239;
                dialogView.verifyBtn.Content = Application.Current.TryFindResource("SURE") as string;
                dialogView.ShowDialog();
            }
            else
            {
                FolderItemModel selectedite = FileListView.SelectedItem as FolderItemModel;
                if (selectedite != null)
                {
                    string timeStr = selectedite.AudioTime;
                    // AudioTime is "hh:mm:ss", as written by CreateFolderItemsFromDirectory and
                    // UploadBtn_Click. For example, 00:12:30 gives 12 minutes, rounded up to 13 by
                    // the nonzero seconds, so expendPoint is 130. 01:00:00 gives 60 minutes and
                    // 600.
                    string[] timeParts = timeStr.Split(':');

                    int hours = int.Parse(timeParts[0]);
                    int minutes = int.Parse(timeParts[1]);
                    int seconds = int.Parse(timeParts[2]);

                    int totalMinutes = hours * 60 + minutes;
                    if (seconds > 0)
                    {
                        totalMinutes += 1;
                    }
                    int expendPoint = totalMinutes * 10;
                    var transcribeView = new TranscribeView(_selectedAudioFilePath, expendPoint);
                    transcribeView.Owner = Application.Current.MainWindow;
                    transcribeView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    transcribeView.Show();
                }
            }
        }

        #endregion

        #region 音频播放功能

        /// <summary>
        /// The timer is created once here and only started and stopped afterwards. Its Tick handler
        /// mirrors the reader's position onto the slider.
        /// </summary>
        private void InitializeAudioPlayer()
        {
            _playbackTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(PROGRESS_UPDATE_INTERVAL_MS)
            };
            _playbackTimer.Tick += PlaybackTimer_Tick;
        }

        /// <summary>
        /// The first press loads the selected file, and later presses toggle between pause and
        /// play. A failed load returns without playing. After a load, the device exists and is not
        /// playing, so the else branch of the state check starts playback.
        /// </summary>
        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_isFileLoaded)
            {
                if (!string.IsNullOrEmpty(_selectedAudioFilePath))
                {
                    if (!LoadAudioFile(_selectedAudioFilePath))
                        return;
                }
            }

            if (_outputDevice != null)
            {
                if (_outputDevice.PlaybackState == PlaybackState.Playing)
                {
                    PauseAudio();
                }
                else
                {
                    PlayAudio();
                }
            }
            else
            {
                if (LoadAudioFile(_selectedAudioFilePath))
                {
                    PlayAudio();
                }
            }
        }

        /// <summary>
        /// This releases any previous player, opens the file and binds the output device to it. It
        /// then sizes the slider in seconds from zero to the file's total time; a 3 min 20 s file
        /// sets Maximum to 200. Any exception leaves _isFileLoaded false and returns false, so
        /// callers skip playback.
        /// </summary>
        private bool LoadAudioFile(string filePath)
        {
            try
            {
                StopAndCleanupAudio();

                _audioFileReader = new AudioFileReader(filePath);
                _outputDevice = new WaveOutEvent();
                _outputDevice.Init(_audioFileReader);
                // The handler is removed again in StopAndCleanupAudio before the device is
                // disposed.
                _outputDevice.PlaybackStopped += OutputDevice_PlaybackStopped;

                TimeSpan totalTime = _audioFileReader.TotalTime;
                sliderProgress.Minimum = 0;
                sliderProgress.Maximum = totalTime.TotalSeconds;
                sliderProgress.Value = 0;
                txtCurrentTime.Text = "00:00:00";
                txtTotalTime.Text = totalTime.ToString(@"hh\:mm\:ss");

                _isFileLoaded = true;
                return true;
            }
            catch (Exception)
            {
                _isFileLoaded = false;
                return false;
            }
        }

        /// <summary>
        /// The timer runs only while playing, so the slider moves only during playback.
        /// </summary>
        private void PlayAudio()
        {
            if (_outputDevice != null && _audioFileReader != null)
            {
                _outputDevice.Play();
                _playbackTimer.Start();
                UpdatePlayButtonState();
            }
        }

        private void PauseAudio()
        {
            if (_outputDevice != null)
            {
                _outputDevice.Pause();
                _playbackTimer.Stop();
                UpdatePlayButtonState();
            }
        }

        /// <summary>
        /// This stops and rewinds to the start but keeps the reader and device, so a later Play
        /// starts from zero. It also blanks both time labels. Callers that switch files rely on
        /// LoadAudioFile or UpdateContentPanel to show the total time again.
        /// </summary>
        private void StopAudio()
        {
            if (_outputDevice != null)
            {
                _outputDevice.Stop();
                _playbackTimer.Stop();

                if (_audioFileReader != null)
                {
                    _audioFileReader.Position = 0;
                }

                sliderProgress.Value = 0;
                txtCurrentTime.Text = "00:00:00";
                txtTotalTime.Text = "00:00:00";
                UpdatePlayButtonState();
            }
        }

        /// <summary>
        /// The pause icon shows while playing and the play icon otherwise, including when no device
        /// exists.
        /// </summary>
        private void UpdatePlayButtonState()
        {
            string imageFileName = (_outputDevice?.PlaybackState == PlaybackState.Playing)
                ? "icon_player_pasue@3x (1).png"
                : "icon_player_play@3x (1).png";

            PlayAudioImg.Source = new BitmapImage(new Uri($"pack://application:,,,/Assets/{imageFileName}"));
        }

        /// <summary>
        /// This releases the device and the reader and clears _isFileLoaded, so the next
        /// PlayBtn_Click reloads from _selectedAudioFilePath. With nothing loaded it only stops the
        /// timer. RenameFile and DeleteFile call it so the folder can be moved.
        /// </summary>
        private void StopAndCleanupAudio()
        {
            _playbackTimer?.Stop();

            if (_outputDevice != null)
            {
                _outputDevice.Stop();
                _outputDevice.PlaybackStopped -= OutputDevice_PlaybackStopped;
                _outputDevice.Dispose();
                _outputDevice = null;
            }

            _audioFileReader?.Dispose();
            _audioFileReader = null;
            _isFileLoaded = false;
        }

        /// <summary>
        /// PlaybackStopped fires when playback ends, including when the file reaches its end. The
        /// handler rewinds through StopAudio, then stops the timer and resets the icon through
        /// Dispatcher.Invoke.
        /// </summary>
        private void OutputDevice_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            StopAudio();

            Dispatcher.Invoke(() =>
            {
                _playbackTimer.Stop();
                UpdatePlayButtonState();
            });
        }

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            SeekAudio(-SEEK_STEP_SECONDS);
        }

        private void ForwardBtn_Click(object sender, RoutedEventArgs e)
        {
            SeekAudio(SEEK_STEP_SECONDS);
        }

        /// <summary>
        /// This moves CurrentTime by the given seconds, clamps it to the range from zero to
        /// TotalTime, and updates the slider and labels. For example, at 00:01:58 in a two-minute
        /// file, forward gives 2:03, which is clamped to 2:00. Exceptions from repositioning are
        /// swallowed.
        /// </summary>
        private void SeekAudio(double seconds)
        {
            if (_audioFileReader == null)
                return;

            try
            {
                TimeSpan newTime = _audioFileReader.CurrentTime.Add(TimeSpan.FromSeconds(seconds));
                newTime = ClampTimeSpan(newTime, TimeSpan.Zero, _audioFileReader.TotalTime);

                _audioFileReader.CurrentTime = newTime;
                sliderProgress.Value = newTime.TotalSeconds;
                UpdateTimeDisplay();

                // Play is called again only when the device was already playing. A paused player
                // stays paused at the new position.
                if (_outputDevice?.PlaybackState == PlaybackState.Playing)
                {
                    _outputDevice.Play();
                }
            }
            catch (Exception)
            {
            }
        }

        private TimeSpan ClampTimeSpan(TimeSpan value, TimeSpan min, TimeSpan max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        /// <summary>
        /// The reader's position is copied onto the slider only while playing and while the user is
        /// not holding the slider, so a drag is not overwritten by the timer.
        /// </summary>
        private void PlaybackTimer_Tick(object sender, EventArgs e)
        {
            if (_audioFileReader != null && _outputDevice != null && !_isMouseDown)
            {
                if (_outputDevice.PlaybackState == PlaybackState.Playing)
                {
                    double currentTime = _audioFileReader.CurrentTime.TotalSeconds;

                    if (!_isSeeking)
                    {
                        sliderProgress.Value = currentTime;
                        txtCurrentTime.Text = _audioFileReader.CurrentTime.ToString(@"hh\:mm\:ss");
                    }
                }
            }
        }

        private void UpdateTimeDisplay()
        {
            if (_audioFileReader != null)
            {
                txtCurrentTime.Text = _audioFileReader.CurrentTime.ToString(@"hh\:mm\:ss");
                txtTotalTime.Text = _audioFileReader.TotalTime.ToString(@"hh\:mm\:ss");
            }
        }

        #endregion

        #region 滑块拖拽功能

        /// <summary>
        /// Pressing on the slider pauses playback and jumps straight to the pressed point. The
        /// release handler resumes playback.
        /// </summary>
        private void sliderProgress_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
            _isDragging = false;

            Console.WriteLine("PreviewMouseLeftButtonDown事件触发");

            if (_outputDevice != null && _outputDevice.PlaybackState == PlaybackState.Playing)
            {
                _outputDevice.Pause();
            }

            Point mousePosition = e.GetPosition(sliderProgress);
            UpdatePositionFromMouse(mousePosition);
        }

        /// <summary>
        /// Until the pointer has moved more than DRAG_THRESHOLD pixels from the last applied X,
        /// moves are ignored. For example, after a press at X=100, moving to 104 does nothing and
        /// moving to 106 starts the drag. From then on, each move seeks to the pointer.
        /// </summary>
        private void sliderProgress_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.LeftButton == MouseButtonState.Pressed)
            {
                if (!_isDragging)
                {
                    double mouseMoved = Math.Abs(e.GetPosition(sliderProgress).X - _lastMouseX);
                    if (mouseMoved > DRAG_THRESHOLD)
                    {
                        _isDragging = true;
                    }
                }

                if (_isDragging)
                {
                    Point mousePosition = e.GetPosition(sliderProgress);
                    UpdatePositionFromMouse(mousePosition);
                }
            }
        }

        /// <summary>
        /// This seeks once more to the release point, plays the device if it is paused, then clears
        /// both flags so the timer updates the slider again.
        /// </summary>
        private void sliderProgress_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
            _isDragging = false;

            if (_outputDevice != null && _outputDevice.PlaybackState == PlaybackState.Playing)
            {
                _outputDevice.Pause();
            }

            Point mousePosition = e.GetPosition(sliderProgress);
            UpdatePositionFromMouse(mousePosition);

            if (_isMouseDown && _outputDevice != null && _outputDevice.PlaybackState == PlaybackState.Paused)
            {
                _outputDevice.Play();
            }

            _isMouseDown = false;
            _isDragging = false;
        }

        /// <summary>
        /// The pointer's X maps linearly onto the range from Minimum to Maximum and is clamped to
        /// that range. For example, X=150 on a 300-pixel slider with Maximum 200 gives 100 seconds,
        /// and a point left of the slider clamps to Minimum. It also records X for the drag
        /// threshold.
        /// </summary>
        private void UpdatePositionFromMouse(Point mousePosition)
        {
            if (_audioFileReader == null)
                return;

            try
            {
                double value = mousePosition.X / sliderProgress.ActualWidth;
                double actualPosition = sliderProgress.Minimum +
                    (value * (sliderProgress.Maximum - sliderProgress.Minimum));
                actualPosition = Math.Max(sliderProgress.Minimum,
                    Math.Min(sliderProgress.Maximum, actualPosition));

                sliderProgress.Value = actualPosition;
                _audioFileReader.CurrentTime = TimeSpan.FromSeconds(actualPosition);

                txtCurrentTime.Text = TimeSpan.FromSeconds(actualPosition)
                    .ToString(@"hh\:mm\:ss");

                _lastMouseX = mousePosition.X;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"更新位置时出错: {ex.Message}");
            }
        }

        /// <summary>
        /// This keeps the current-time label in step with slider changes that do not come from a
        /// held mouse, such as timer ticks or SeekAudio.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_isMouseDown)
            {
                try
                {
                    txtCurrentTime.Text = TimeSpan.FromSeconds(sliderProgress.Value)
                        .ToString(@"hh\:mm\:ss");
                }
                catch
                {
                    // 忽略异常
                }
            }
        }

        #endregion

        #region 回收站功能

        /// <summary>
        /// This runs the same scan as ReadUserFileAsync over the recycle folder. It sets no sort on
        /// the view and selects the first item when any exist. It is called without await after
        /// deletes and restores, and each call builds a new collection and rebinds the list.
        /// </summary>
        public async Task ReadRecycleFileAsync()
        {
            try
            {
                _recycleBinItems = new ObservableCollection<FolderItemModel>();

                List<FolderItemModel> items = await Task.Run(() =>
                {
                    if (!Directory.Exists(_recyclePath))
                    {
                        Directory.CreateDirectory(_recyclePath);
                        return new List<FolderItemModel>();
                    }

                    List<DirectoryInfo> directories = Directory.GetDirectories(_recyclePath)
                    .Select(d => new DirectoryInfo(d))
                        .OrderByDescending(d => d.CreationTime)
                        .ToList();

                    List<FolderItemModel> folderItems = new List<FolderItemModel>();
                    foreach (DirectoryInfo directory in directories)
                    {
                        List<FolderItemModel> recycleItems = CreateFolderItemsFromDirectory(directory);
                        folderItems.AddRange(recycleItems);
                    }
                    return folderItems;
                });

                foreach (FolderItemModel item in items)
                {
                    _recycleBinItems.Add(item);
                }

                _recycleView = CollectionViewSource.GetDefaultView(_recycleBinItems);
                RecycleListView.ItemsSource = _recycleView;

                if (_recycleBinItems.Any())
                {
                    RecycleListView.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                MyConsole.WriteLine($"读取回收站失败: {ex.Message}");
            }
        }

        /// <summary>
        /// This counts 30 days from the given time. TimeSpan.Days truncates, so 29 days 23 hours
        /// left shows 29, and anything under one full day, or already past, gives the expiring
        /// text.
        /// </summary>
        private string CalculateExpireInfo(DateTime deleteTime)
        {
            TimeSpan timeSpan = deleteTime.AddDays(30) - DateTime.Now;
            int remainingDays = timeSpan.Days;

            if (remainingDays <= 0)
            {
                return "即将过期";
            }
            else
            {
                return $"{remainingDays}天后自动删除";
            }
        }

        /// <summary>
        /// After confirmation, this deletes the item's folder and everything in it permanently. A
        /// folder that is already gone is simply removed from the list.
        /// </summary>
        private void RecycleDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            FolderItemModel itemToDelete = GetRecycleItemFromButton(sender);
            if (itemToDelete == null)
                return;

            bool? result = new DialogView($"{Application.Current.TryFindResource("sure_delete") as string}:{itemToDelete.Name}\"?")
            {
                Owner = App.mainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();

            if (result == true)
            {
                if (Directory.Exists(itemToDelete.FullPath))
                {
                    Directory.Delete(itemToDelete.FullPath, true);
                }

                _recycleBinItems.Remove(itemToDelete);
            }
        }

        /// <summary>
        /// This moves an item back into MyFile after confirmation, then reloads both lists without
        /// awaiting. If the source no longer exists, the item is dropped, the recycle list is
        /// reloaded and the user is warned.
        /// </summary>
        private void RecycleRestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            FolderItemModel itemToRestore = GetRecycleItemFromButton(sender);
            if (itemToRestore == null)
                return;

            bool? result = new DialogView($"{Application.Current.TryFindResource("sure_restore") as string}:{itemToRestore.Name}?")
            {
                Owner = App.mainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();

            if (result == true)
            {
                if (!Directory.Exists(itemToRestore.FullPath) && !File.Exists(itemToRestore.FullPath))
                {
                    _recycleBinItems.Remove(itemToRestore);
                    ReadRecycleFileAsync();
                    MessageBox.Show("该文件已被删除，无法恢复！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // As in DeleteFile, the target is named after the item's Name. On a clash, "name
                // (1)", "name (2)" and so on are tried, and the user is told the chosen name
                // before the move.
                string targetPath = Path.Combine(_myFilePath, itemToRestore.Name);
                if (Directory.Exists(targetPath) || File.Exists(targetPath))
                {
                    int counter = 1;
                    string baseName = Path.GetFileNameWithoutExtension(itemToRestore.Name);

                    string newName;
                    do
                    {
                        newName = $"{baseName} ({counter})";
                        targetPath = Path.Combine(_myFilePath, newName);
                        counter++;
                    } while (Directory.Exists(targetPath) || File.Exists(targetPath));

                    MessageBox.Show($"目标位置已存在同名文件，已自动重命名为：{newName}", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }

                try
                {
                    if (Directory.Exists(itemToRestore.FullPath))
                    {
                        Directory.Move(itemToRestore.FullPath, targetPath);
                    }
                    else
                    {
                        File.Move(itemToRestore.FullPath, targetPath);
                    }
                    _recycleBinItems.Remove(itemToRestore);
                    ReadUserFileAsync();
                    ReadRecycleFileAsync();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"恢复失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// This walks up the visual tree from the button to its ListViewItem container and returns
        /// that row's item. It returns null when the sender is not a Button or no container is
        /// found.
        /// </summary>
        private FolderItemModel GetRecycleItemFromButton(object sender)
        {
            if (sender is Button button)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(button);
                while (parent != null && !(parent is ListViewItem))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                if (parent is ListViewItem item)
                {
                    return item.Content as FolderItemModel;
                }
            }
            return null;
        }

        #endregion

        #region 语言包管理

        /// <summary>
        /// This fetches the offline language list for the current UI language and builds one model
        /// per entry. If the response has no data.list, the method returns before binding, so the
        /// list on screen stays as it was. Exceptions, including a list that is not an array, are
        /// swallowed.
        /// </summary>
        public async Task ReadOfflineLanguageList()
        {
            try
            {
                ShowLoadingStatus(true);
                _languageItems = new ObservableCollection<OfflineLanguageModel>();

                JObject response = await _webServices.GetOfflineLanguage(SettingLoadModel.Language);

                if (response?["data"]?["list"] == null)
                    return;

                JArray languageList = (JArray)response["data"]["list"];

                foreach (JToken item in languageList)
                {
                    JObject offlineLanguageItem = (JObject)item;
                    OfflineLanguageModel offlineLanguageModel = CreateOfflineLanguageModel(offlineLanguageItem);
                    _languageItems.Add(offlineLanguageModel);
                }

                _languageView = CollectionViewSource.GetDefaultView(_languageItems);
                LangPackageListView.ItemsSource = _languageItems;
            }
            catch (Exception)
            {
            }
            finally
            {
                ShowLoadingStatus(false);
            }
        }

        /// <summary>
        /// This joins a server entry with the local ONNX config by its mark. With no matching
        /// config, the model has no asr code, URL or file path and counts as not downloaded.
        /// buyState keeps the server's text; a JSON true becomes "True" through JToken.ToString,
        /// which Button_Loaded compares against.
        /// </summary>
        private OfflineLanguageModel CreateOfflineLanguageModel(JObject item)
        {
            string nameMark = item["mark"]?.ToString() ?? string.Empty;

            OnnxUrlModel config = SettingLoadModel.OnnxConfigJson.FirstOrDefault(o => o.nameMark == nameMark);

            return new OfflineLanguageModel
            {
                nameMark = nameMark,
                asrCode = config != null ? config.asr_code : default,
                offlineLangName = item["offlineLangName"]?.ToString() ?? "未知语言",
                buyState = item["buyState"]?.ToString() ?? "false",
                filePath = config != null ? Path.Combine(_modelPath, config.asr_res_name) : string.Empty,
                asrResUrl = config?.asr_res_url ?? string.Empty,
                fileSize = config?.file_size ?? "未知",
                isDownloaded = CheckIfLanguageDownloaded(config?.asr_res_name)
            };
        }

        /// <summary>
        /// A pack counts as downloaded as soon as a file with its resource name exists in the model
        /// folder. Its size and content are not checked.
        /// </summary>
        private bool CheckIfLanguageDownloaded(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;

            string filePath = Path.Combine(_modelPath, fileName);
            return File.Exists(filePath);
        }

        private void ShowLoadingStatus(bool isLoading)
        {
        }

        /// <summary>
        /// Row buttons are shown by state: Buy when not bought, Download when bought and not on
        /// disk, and Delete when bought and on disk. RefreshItemButtons calls this again with a
        /// null event argument after isDownloaded changes.
        /// </summary>
        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is OfflineLanguageModel model)
            {
                switch (button.Name)
                {
                    case "BuyBtn":
                        button.Visibility = model.buyState != "True"
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                        break;

                    case "DownloadBtn":
                        button.Visibility = model.buyState == "True" && !model.isDownloaded
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                        break;

                    case "DeleteBtn":
                        button.Visibility = model.buyState == "True" && model.isDownloaded
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                        break;
                }
            }
        }

        private void BuyBtn_Click(object sender, RoutedEventArgs e)
        {
            BigBuyPackageView bigBuyPackageView = new BigBuyPackageView();
            bigBuyPackageView.Owner = Application.Current.MainWindow;
            bigBuyPackageView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bigBuyPackageView.ShowDialog();
        }

        /// <summary>
        /// Only one download runs at a time. A click during a download shows a wait message and is
        /// dropped rather than queued.
        /// </summary>
        private async void DownloadBtn_Click(object sender, RoutedEventArgs e)
        {
            (Button button, OfflineLanguageModel languageModel, TextBlock progressText) = GetDownloadControls(sender);

            if (button == null || languageModel == null)
                return;
            if (_isDownloading)
            {
                Growl.Info(Application.Current.TryFindResource("download_wait") as string, "");
                return;
            }
            await StartDownload(button, languageModel, progressText);
        }

        /// <summary>
        /// This queues a download, shows the waiting text in the row, and waits on the completion
        /// source until ProcessNextInQueue has run the task and set its result.
        /// </summary>
        private async Task AddToDownloadQueue(Button button, OfflineLanguageModel languageModel, TextBlock progressText)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            lock (_downloadLock)
            {
                _downloadQueue.Enqueue(new DownloadTaskInfo
                {
                    Button = button,
                    LanguageModel = languageModel,
                    ProgressText = progressText,
                    CompletionSource = tcs
                });
            }

            ShowProgress(progressText, Application.Current.TryFindResource("waiting") as string);
            await tcs.Task;
        }

        /// <summary>
        /// This disables the row button and reports progress as a percentage in the row's text
        /// block. On success it marks the model as downloaded and refreshes the row so Delete
        /// replaces Download. On an exception the text shows the failure. _isDownloading is cleared
        /// in finally whatever the outcome.
        /// </summary>
        private async Task StartDownload(Button button, OfflineLanguageModel languageModel, TextBlock progressText)
        {
            _isDownloading = true;

            try
            {
                button.IsEnabled = false;
                ShowProgress(progressText, $"0%");

                // Progress<T> posts each report to the context it was created on. Each report is
                // then queued at Background priority, so text updates give way to input handling.
                Progress<(int progress, long bytesReceived, long totalBytes)> progressReporter =
                    new Progress<(int progress, long bytesReceived, long totalBytes)>(p =>
                    {
                        progressText?.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            progressText.Text = $"{p.progress}%";

                            if (p.progress == 100)
                            {
                                progressText.Text = $"100%";
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    });

                // If this returns false without throwing, neither branch below runs. The text
                // keeps its last percentage, no message is shown, and finally re-enables the
                // button.
                bool success = await _tool.DownloadFileWithProgressAsync(
                    languageModel.asrResUrl,
                    languageModel.filePath,
                    progressReporter);

                if (success)
                {
                    languageModel.isDownloaded = true;
                    button?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RefreshItemButtons(button);
                        HideProgress(progressText);
                    }));

                    Growl.Success($"{Application.Current.TryFindResource("download_succeed")}：{languageModel.offlineLangName}", "");
                }
            }
            catch (Exception ex)
            {
                progressText?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    progressText.Text = Application.Current.TryFindResource("download_fail") as string;
                }));

                Growl.Error($"{Application.Current.TryFindResource("download_fail")}：{ex.Message}", "");
            }
            finally
            {
                button.Dispatcher.BeginInvoke(new Action(() =>
                {
                    button.IsEnabled = true;
                }));

                _isDownloading = false;
            }
        }

        /// <summary>
        /// This takes at most one queued task under the lock and runs it on a worker thread. It
        /// then completes that task's source, so the matching AddToDownloadQueue call returns.
        /// </summary>
        private void ProcessNextInQueue()
        {
            DownloadTaskInfo nextTask = null;

            lock (_downloadLock)
            {
                if (_downloadQueue.Count > 0)
                {
                    nextTask = _downloadQueue.Dequeue();
                }
            }

            if (nextTask != null)
            {
                Task.Run(async () =>
                {
                    await StartDownload(nextTask.Button, nextTask.LanguageModel, nextTask.ProgressText);
                    nextTask.CompletionSource?.SetResult(true);
                });
            }
        }

        /// <summary>
        /// The progress text is the sibling named ProgressText in the button's parent StackPanel.
        /// It is null when the parent is not a StackPanel, and ShowProgress, HideProgress and the
        /// progress callbacks check for null before using it.
        /// </summary>
        private (Button button, OfflineLanguageModel model, TextBlock progressText) GetDownloadControls(object sender)
        {
            if (sender is Button button && button.Tag is OfflineLanguageModel model)
            {
                StackPanel stackPanel = button.Parent as StackPanel;
                TextBlock progressText = stackPanel?.Children.OfType<TextBlock>()
                    .FirstOrDefault(x => x.Name == "ProgressText");

                return (button, model, progressText);
            }
            return (null, null, null);
        }

        private void ShowProgress(TextBlock progressText, string text)
        {
            if (progressText != null)
            {
                progressText.Visibility = Visibility.Visible;
                progressText.Text = text;
            }
        }

        private void HideProgress(TextBlock progressText)
        {
            if (progressText != null)
            {
                progressText.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// After a yes/no prompt, this deletes the pack file and flips the row back to showing
        /// Download. The button is disabled during the synchronous delete and enabled afterwards.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button deleteBtn)
            {
                if (deleteBtn.Tag is OfflineLanguageModel model)
                {
                    if (MessageBox.Show($"{Application.Current.TryFindResource("sure_delete") as string}:\"{model.offlineLangName}\"?",
                        "TIP", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        deleteBtn.IsEnabled = false;

                        if (File.Exists(model.filePath))
                        {
                            File.Delete(model.filePath);
                        }

                        model.isDownloaded = false;
                        RefreshItemButtons(deleteBtn);
                        MessageBox.Show($"{Application.Current.TryFindResource("delete_succeed") as string}：{model.offlineLangName}", "提示");

                        deleteBtn.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// This climbs to the nearest StackPanel ancestor and re-runs Button_Loaded on each Button
        /// directly inside it, so Buy, Download and Delete match the model's new state.
        /// </summary>
        private void RefreshItemButtons(Button currentButton)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(currentButton);
            while (parent != null && !(parent is StackPanel))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent is StackPanel stackPanel)
            {
                foreach (object child in stackPanel.Children)
                {
                    if (child is Button button)
                    {
                        Button_Loaded(button, null);
                    }
                }
            }
        }

        #endregion

        #region 用户界面操作

        private void UserBtn_Click(object sender, RoutedEventArgs e)
        {
            ActionPopup.IsOpen = !ActionPopup.IsOpen;
        }

        /// <summary>
        /// Logging out tells the web view to log out and reloads it, hides this view, and clears
        /// the token and login flag. It then resets the login form and its countdown, shows the
        /// login view, and hides the recorder window if one exists.
        /// </summary>
        private async void LogoutBtn_Click(object sender, RoutedEventArgs e)
        {
            App.mainWindow.meetView.NotifyJavaScriptToLogOut();
            App.mainWindow.meetView.WebViewRefresh();
            this.Visibility = Visibility.Hidden;
            App.LoginToken = null;
            App.IfLogin = false;
            App.mainWindow.loginView.RefreshBtn_Click(null, null);
            App.mainWindow.loginView.PhoneTextBlk.Clear();
            App.mainWindow.loginView.CodeTextBlk.Clear();
            App.mainWindow.loginView.StopCountdown();
            App.mainWindow.loginView.Visibility = Visibility.Visible;
            App.audioView?.Hide();
        }

        private void LessenBtn_Click(object sender, RoutedEventArgs e)
        {
            // Column 1 gets three star shares here and zero in UpstepBtn_Click. Only one of the
            // two buttons is visible at a time.
            GridColumn1.Width = new GridLength(3, GridUnitType.Star);
            LessenBtn.Visibility = Visibility.Hidden;
            UpstepBtn.Visibility = Visibility.Visible;
        }

        private void UpstepBtn_Click(object sender, RoutedEventArgs e)
        {
            GridColumn1.Width = new GridLength(0, GridUnitType.Star);
            LessenBtn.Visibility = Visibility.Visible;
            UpstepBtn.Visibility = Visibility.Hidden;
        }

        #endregion

        #region 文件上传

        /// <summary>
        /// This imports one audio file into its own folder under MyFile. The checks run in order:
        /// the file exists, it is at most 300 MB, the MyFile drive has enough free space, and the
        /// extension is allowed. The file is then copied, not moved, and a new item is added to the
        /// list. When the list has been read, the newest-first sort puts that item at the top,
        /// which selecting index 0 relies on.
        /// </summary>
        private void UploadBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Filter = "音频文件|*.mp3;*.wav;*.wma;*.aac;*.flac;*.ogg|所有文件|*.*",
                    FilterIndex = 1,
                    Multiselect = false,
                    Title = "选择要上传的音频文件（最大300MB）"
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    string selectedFilePath = openFileDialog.FileName;

                    if (!File.Exists(selectedFilePath))
                    {
                        MessageBox.Show("文件不存在！", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    FileInfo sourceFileInfo = new FileInfo(selectedFilePath);

                    // This is 300 × 1024 × 1024 = 314,572,800 bytes. A file of exactly that size
                    // is still accepted.
                    long maxFileSize = 300L * 1024 * 1024;

                    if (sourceFileInfo.Length > maxFileSize)
                    {
                        MessageBox.Show($"{Application.Current.TryFindResource("file_too_big") as string}", "TIPS", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    DriveInfo selectedDrive = new DriveInfo(Path.GetPathRoot(_myFilePath));

                    if (selectedDrive.AvailableFreeSpace < sourceFileInfo.Length)
                    {
                        MessageBox.Show("磁盘空间不足，无法保存文件！", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Extensions are checked after the size and space checks, on the lower-cased
                    // extension, because the "All files" filter lets any file through the dialog.
                    string fileExtension = Path.GetExtension(selectedFilePath).ToLower();
                    string[] allowedExtensions = { ".mp3", ".wav", ".wma", ".aac", ".flac", ".ogg" };

                    if (!allowedExtensions.Contains(fileExtension))
                    {
                        MessageBox.Show("不支持的文件格式！\n支持的格式：MP3, WAV, WMA, AAC, FLAC, OGG",
                                      "格式错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    string fileName = Path.GetFileName(selectedFilePath);
                    // The folder is named after the file without its extension. For example,
                    // talk.mp3 goes to MyFile\talk\talk.mp3, or to MyFile\talk (1)\talk.mp3 when
                    // MyFile\talk already exists.
                    string targetFolderPath = Path.Combine(_myFilePath, Path.GetFileNameWithoutExtension(fileName));
                    string targetFilePath = Path.Combine(targetFolderPath, fileName);
                    int counter = 1;
                    while (Directory.Exists(targetFolderPath) || File.Exists(targetFilePath))
                    {
                        string newFolderName = $"{Path.GetFileNameWithoutExtension(fileName)} ({counter})";
                        targetFolderPath = Path.Combine(_myFilePath, newFolderName);
                        targetFilePath = Path.Combine(targetFolderPath, fileName);
                        counter++;
                    }
                    
                    Directory.CreateDirectory(targetFolderPath);

                    File.Copy(selectedFilePath, targetFilePath, true);
                    FolderItemModel fileItem = new FolderItemModel();
                    AudioInfo audioInfo = AudioMetadataHelper.GetAudioInfo(targetFilePath); 
                    // Name comes from the audio title while the copied file keeps its original
                    // name. UpdateContentPanel looks the file up as Name plus FileFormat.
                    fileItem.Name = audioInfo.Title;
                    fileItem.AudioTime = audioInfo.Duration.ToString(@"hh\:mm\:ss");
                    fileItem.FullPath = targetFolderPath;
                    fileItem.FileFormat = audioInfo.Format;
                    fileItem.TransferState = 0;
                    fileItem.CreationTime = DateTime.Now;
                    fileItem.SizeText = FormatFileSize(audioInfo.FileSize);

                    if (_fileItems == null)
                    {
                        _fileItems = new ObservableCollection<FolderItemModel>();
                    }
                    _fileItems.Add(fileItem);
                    MessageBox.Show($"{Application.Current.TryFindResource("upload_succeed") as string}", "TIPS", MessageBoxButton.OK, MessageBoxImage.Information);
                    FileListView.SelectedIndex = 0;
                }
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("没有权限访问该文件或目录！", "权限错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (IOException ex)
            {
                MessageBox.Show($"文件操作失败：{ex.Message}", "IO错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{Application.Current.TryFindResource("upload_fail") as string}", "TIPS", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region 转码处理方法

        public void LoadOnlineLanguages()
        {

        }

        /// <summary>
        /// This starts a cloud transcription. It marks the selected item as in progress (2), sends
        /// the file's metadata, uploads the file to each URL the server returns using that entry's
        /// headers, and starts polling for each returned task uuid. It returns true once the
        /// uploads are done and polling has started; the transcript arrives later through
        /// StartPolling. Any exception resets the item to 0, clears transferIng and shows an error
        /// dialog.
        /// </summary>
        public async Task<bool> OnlineTransferAsync(string filePath, int langId)
        {
            bool result = false;
            transferIng = true;
            FolderItemModel fileItemModel = null;
            try
            {
                TransferingStkPanel.Visibility = Visibility.Visible;
                ContentStkPanel.Visibility = Visibility.Hidden;
                TrasferStkPanel.Visibility = Visibility.Hidden;
                // This is the item selected at the start. It is passed to StartPolling so the
                // result goes to it even if the selection changes meanwhile.
                fileItemModel = FileListView.SelectedItem as FolderItemModel;
                if (fileItemModel != null)
                {
                    fileItemModel.TransferState = 2;
                }
                WavFileModel wavFileModel = new WavFileModel();

                AudioInfo audioInfo = AudioMetadataHelper.GetAudioInfo(filePath);
                
                List<WavFileModel> wavFileModels = new List<WavFileModel>();
                wavFileModel.file_name = audioInfo.Title;
                wavFileModel.file_size = audioInfo.FileSize;
                wavFileModel.file_md5 = _tool.CalculateMD5(audioInfo.Title);
                // The mime type is "audio/" plus the format, so a Format of wav gives "audio/wav".
                wavFileModel.file_mime = "audio/"+ audioInfo.Format;
                wavFileModel.theme_id = 0;
                wavFileModel.file_lang_id = langId;
                // The duration is sent in whole seconds, truncated; 95.8 seconds becomes 95.
                wavFileModel.file_duration =(int)audioInfo.Duration.TotalSeconds;
                wavFileModels.Add(wavFileModel);
                JObject response = await _webServices.UploadWavInfo(wavFileModels);
                // Each entry in data carries its own upload URL, headers and task uuid. Since the
                // first StartPolling sets isPolling, the calls for any further entries return at
                // once.
                foreach(JObject item in response["data"])
                {
                    string url = item["url"].ToString();
                    JObject headers = (JObject)item["headers"];
                    await _webServices.UploadWavFile(filePath, url, headers);
                    string taskId = item["task_uuid"].ToString();
                    StartPolling(taskId, filePath, fileItemModel);
                }
                result = true;
            }
            catch (Exception ex)
            {
                // 转写未开始轮询，恢复未转写状态，以便重试或重命名
                if (fileItemModel != null)
                {
                    fileItemModel.TransferState = 0;
                }
                transferIng = false;
                var errorView = new ErrorView($"转写失败：{ex.Message}");
                errorView.Owner = Application.Current.MainWindow;
                errorView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                errorView.ShowDialog();
            }

            return result;
        }
        /// <summary>
        /// This polls the server every three seconds until data.file_simple_text is non-empty.
        /// Errors are logged and retried after the same delay. When text arrives, it writes the
        /// Word document next to the audio, sets the item to 1, and shows the text if that item is
        /// still selected and the language panel is hidden. It then refreshes points and minutes
        /// and stores the uuid in the audio's folder.
        /// </summary>
        public async void StartPolling(string uuid, string audioFilePath, FolderItemModel fileItem)
        {
            // Only one poll loop runs at a time. A second call made while polling returns at once
            // without polling its uuid. The result goes to the given file and item, not to
            // whatever is selected when it arrives.
            if (isPolling) return;

            isPolling = true;
            int pollCount = 0;

            while (isPolling)
            {
                try
                {
                    pollCount++;
                    Console.WriteLine($"第{pollCount}次轮询");

                    var result = await _webServices.GetUploadFileContent(uuid);

                    // Missing data or text gives null, which keeps the loop going.
                    var content = result["data"]?["file_simple_text"]?.ToString();

                    if (!string.IsNullOrEmpty(content))
                    {
                        isPolling = false;

                        // 使用 await 等待文档转换完成
                        await Task.Run(() => _tool.AudioStringToWord(content, audioFilePath));

                        if (fileItem != null)
                        {
                            fileItem.TransferState = 1;
                            App.mainWindow.meetView.NotifyJavaScript();
                        }
                        // These panel changes apply whatever is selected. Only the text fill below
                        // checks the selection and the language panel.
                        TransferingStkPanel.Visibility = Visibility.Hidden;
                        ContentStkPanel.Visibility = Visibility.Visible;
                        TransferDockPanel.Visibility = Visibility.Visible;
                        if (OffLineStkPanel.Visibility != Visibility.Visible && FileListView.SelectedItem == fileItem)
                        {
                            FileContentTextBlk.Visibility = Visibility.Visible;
                            TrasferStkPanel.Visibility = Visibility.Hidden; 
                            TransferDockPanel.Visibility = Visibility.Visible;
                            FileContentTextBlk.Text = content;
                        }
                        JObject jObject = await _webServices.GetUsetInfoAsync();
                        // The recorder window may be closed; the uuid below is saved either way.
                        if (jObject["errCode"].ToString() == "0" && App.audioView != null)
                        {
                            App.audioView.PointsText.Text = jObject["data"]["points"].ToString();
                            App.audioView.MinuteText.Text = jObject["data"]["available_surplus_minute"].ToString();
                        }
                        // The uuid is stored in the audio's folder. ToMeetBtn_Click later reads it
                        // with GetUuidFromFolder.
                        _tool.SaveUuidToFolder(Path.GetDirectoryName(audioFilePath), uuid);
                        Console.WriteLine("获取到内容，停止轮询");
                        break;
                    }

                    // Three seconds pass between polls, so a ten-minute wait makes about 200
                    // requests.
                    await Task.Delay(3000);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"轮询出错: {ex.Message}");
                    await Task.Delay(3000);
                }
                finally
                {
                    // This finally runs after every loop pass; transferIng goes back to false only
                    // when polling has ended, so no second job starts while this one polls.
                    if (!isPolling)
                    {
                        transferIng = false;
                    }
                }
            }
        }

        /// <summary>
        /// This transcribes locally. It decrypts the downloaded model file into a zip beside it,
        /// extracts the zip into the Onnx folder, runs the recognizer on the audio with the pack's
        /// asr code, shows the text, and writes the Word document. The item moves from 2 to 1 on
        /// success or back to 0 on failure. transferIng covers the whole call, and finally deletes
        /// the zip and the Onnx folder.
        /// </summary>
        public async Task<bool> OfflineTransferAsync(string filePath, string asrCode, string modelFilePath)
        {
            string textResult;
            string fileModelName = string.Empty;
            bool result = false;
            transferIng = true;
            ContentStkPanel.Visibility = Visibility.Hidden;
            TransferingStkPanel.Visibility = Visibility.Visible;
            TrasferStkPanel.Visibility = Visibility.Hidden;
            FolderItemModel fileItemModel = FileListView.SelectedItem as FolderItemModel;
            if (fileItemModel != null)
            {
                fileItemModel.TransferState = 2;
            }
            try
            {
                // Path.Combine with a single argument returns that argument. The output is the
                // same path with ".zip" appended; for example, model.bin gives model.bin.zip.
                FileInfo inputFile = new FileInfo(Path.Combine(modelFilePath));
                FileInfo outputFile = new FileInfo(Path.Combine(modelFilePath + ".zip"));

                #region 打印文件详细信息
                // Reading the input file's Length throws when the file does not exist. The catch
                // below turns that into the failure dialog before any decryption happens.
                Console.WriteLine("========== 输入文件信息 ==========");
                Console.WriteLine($"文件路径: {inputFile.FullName}");
                Console.WriteLine($"文件名: {inputFile.Name}");
                Console.WriteLine($"文件大小: {inputFile.Length} 字节 ({inputFile.Length / 1024.0:F2} KB)");
                Console.WriteLine($"是否存在: {inputFile.Exists}");
                Console.WriteLine($"创建时间: {inputFile.CreationTime}");
                Console.WriteLine($"最后修改时间: {inputFile.LastWriteTime}");
                Console.WriteLine($"目录: {inputFile.DirectoryName}");

                Console.WriteLine($"========== 输出文件信息 ==========");
                Console.WriteLine($"文件路径: {outputFile.FullName}");
                Console.WriteLine($"文件名: {outputFile.Name}");
                Console.WriteLine($"文件大小: {(outputFile.Exists ? outputFile.Length : 0)} 字节 ({(outputFile.Exists ? outputFile.Length : 0) / 1024.0:F2} KB)");
                Console.WriteLine($"是否存在: {outputFile.Exists}");
                Console.WriteLine($"创建时间: {outputFile.CreationTime}");
                Console.WriteLine($"最后修改时间: {outputFile.LastWriteTime}");
                Console.WriteLine($"目录: {outputFile.DirectoryName}"); 
                #endregion

                FileEncryptor encryptor = new FileEncryptor();
                // DecryptFile writes outputFile. ExtractZipFile then unpacks it into _onnxPath,
                // the folder FileToSherpaAsync is given to load the model from.
                encryptor.DecryptFile("<model-file-key>", inputFile, outputFile);
                ZipExtractor zipExtractor = new ZipExtractor();
                zipExtractor.ExtractZipFile(outputFile.FullName, _onnxPath);
                fileModelName = inputFile.FullName;
                #region 离线转码
                textResult = await sherpaTool.FileToSherpaAsync(filePath, asrCode, _onnxPath);
                #endregion
                // The text panel is only filled while the language-pack panel is not shown and the
                // transcribed item is still selected, so finishing does not overwrite another view.
                if (OffLineStkPanel.Visibility != Visibility.Visible && FileListView.SelectedItem == fileItemModel)
                {
                    FileContentTextBlk.Visibility = Visibility.Visible;
                    TrasferStkPanel.Visibility = Visibility.Hidden;
                    TransferDockPanel.Visibility = Visibility.Visible;
                    FileContentTextBlk.Text = textResult;
                }

                // The state becomes 1 even when the text is empty. In that case no Word document
                // is written.
                if (fileItemModel != null)
                {
                    fileItemModel.TransferState = 1;
                }

                if (!string.IsNullOrEmpty(textResult))
                {
                    await Task.Run(() => _tool.AudioStringToWord(textResult, filePath));
                }
                result = true;
            }
            catch (Exception ex)
            {
                // 转写失败时恢复未转写状态，以便重试或重命名
                if (fileItemModel != null)
                {
                    fileItemModel.TransferState = 0;
                }
                ErrorView errorView = new ErrorView(Application.Current.TryFindResource("transfer_fail") as string);
                errorView.Owner = Application.Current.MainWindow;
                errorView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                errorView.ShowDialog();
            }
            finally
            {
                // Panels are reset only when the language panel is not on screen, so a finishing
                // job does not cover it. On failure, both transfer panels are hidden.
                if (OffLineStkPanel.Visibility != Visibility.Visible)
                {
                    if (result)
                    {
                        TransferingStkPanel.Visibility = Visibility.Hidden;
                        ContentStkPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        TransferingStkPanel.Visibility = Visibility.Hidden;
                        TrasferStkPanel.Visibility = Visibility.Hidden;
                    }
                }
                transferIng = false;
                // File.Delete does not throw for a missing file, so a failure before decryption
                // still reaches the Onnx folder cleanup.
                File.Delete(Path.Combine(modelFilePath + ".zip"));
                if (Directory.Exists(_onnxPath))
                {
                    Directory.Delete(_onnxPath, true);
                }
            }

            return result;
        }

        #endregion
        #region 文件名编辑功能

        /// <summary>
        /// This saves the current name for cancel and comparison, makes the box writable and
        /// highlights it, then focuses it and selects all its text.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            _originalText = AudioNameTextBLK.Text;
            AudioNameTextBLK.IsReadOnly = false;
            AudioNameTextBLK.Background = new SolidColorBrush(MediaColor.FromArgb(50, 0, 122, 204));
            AudioNameTextBLK.BorderBrush = new SolidColorBrush(MediaColor.FromArgb(255, 0, 122, 204));
            AudioNameTextBLK.BorderThickness = new Thickness(1);
            AudioNameTextBLK.Focus();
            AudioNameTextBLK.SelectAll();
        }

        /// <summary>
        /// Enter commits and Escape cancels, but only while editing. Marking the key as handled
        /// keeps it from reaching other handlers.
        /// </summary>
        private void AudioNameTextBLK_KeyDown(object sender, KeyEventArgs e)
        {
            if (AudioNameTextBLK.IsReadOnly == false)
            {
                if (e.Key == Key.Return)
                {
                    CompleteEdit();
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    CancelEdit();
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// This is the name before editing started. It is restored on cancel, on blank input and on
        /// failure, and replaced by the new name after a successful rename.
        /// </summary>
        private string _originalText;
        /// <summary>
        /// This commits the edit. Renaming is refused while the selected item is in state 2,
        /// because the running transcription writes its document using the old path. Blank input
        /// restores the old name, and an unchanged name only leaves edit mode.
        /// </summary>
        private void CompleteEdit()
        {
            FolderItemModel selectedItem = FileListView.SelectedItem as FolderItemModel;
            if (selectedItem != null && selectedItem.TransferState == 2)
            {
                Growl.Warning(Application.Current.TryFindResource("transfering") as string, "");
                AudioNameTextBLK.Text = _originalText; 
                ExitEditMode();
                return;
            }
            string newFileName = AudioNameTextBLK.Text.Trim();

            if (string.IsNullOrWhiteSpace(newFileName))
            {
                AudioNameTextBLK.Text = _originalText;
                Growl.Warning("文件名不能为空", "");
            }
            else if (newFileName != _originalText)
            {
                if (RenameFile(newFileName))
                {
                    FolderItemModel currentSelectedItem = FileListView.SelectedItem as FolderItemModel;
                    if (currentSelectedItem != null)
                    {
                        currentSelectedItem.Name = newFileName;
                        // The folder now carries the new name directly under MyFile, and the files
                        // inside share that base name. UpdateContentPanel therefore finds the
                        // audio again from Name plus FileFormat.
                        currentSelectedItem.FullPath = Path.Combine(_myFilePath, newFileName);
                        FileListView.Items.Refresh();
                        // ReloadData reselects the same index, so SelectionChanged does not set the new paths
                        UpdateContentPanel(currentSelectedItem);
                    }

                    _originalText = newFileName;
                    Growl.Success($"重命名成功: {newFileName}", "");
                }
                else
                {
                    AudioNameTextBLK.Text = _originalText;
                }
            }

            ExitEditMode();
        }

        private void CancelEdit()
        {
            AudioNameTextBLK.Text = _originalText;
            ExitEditMode();
        }

        private void ExitEditMode()
        {
            AudioNameTextBLK.IsReadOnly = true;
            AudioNameTextBLK.Background = Brushes.Transparent;
            AudioNameTextBLK.BorderBrush = Brushes.Transparent;
            AudioNameTextBLK.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// This returns false with an error message on any failure, and on success reselects the
        /// item through ReloadData. The player is released first so no file in the folder is held
        /// open.
        /// </summary>
        private bool RenameFile(string newFileName)
        {
            try
            {
                Console.WriteLine($"编辑按钮点击，文件路径: {_selectedAudioFilePath}");
                // Windows refuses to move a file the player still holds open
                StopAudio();
                StopAndCleanupAudio();

                // The files are renamed first, while the old folder path is still valid. Only
                // after that is the folder itself renamed. If a file or the folder cannot be
                // renamed, the files already renamed get their old names back and the rename fails.
                BatchRenameResult renameResult = RenameAllFiles(_selectedAudioFolderPath, newFileName);
                try
                {
                    if (!renameResult.Success)
                    {
                        throw new IOException(renameResult.ErrorMessage);
                    }
                    RenameFolder(_selectedAudioFolderPath, newFileName);
                }
                catch
                {
                    foreach (RenamedFileInfo file in renameResult.RenamedFiles.Where(f => f.Success))
                    {
                        // Rollback uses the old folder path. That path is still valid here,
                        // because either RenameAllFiles failed or RenameFolder threw before moving
                        // anything.
                        File.Move(Path.Combine(_selectedAudioFolderPath, file.NewName), Path.Combine(_selectedAudioFolderPath, file.OldName));
                    }
                    throw;
                }
                ReloadData();
                return true;
            }
            catch (Exception ex)
            {
                Growl.Error($"重命名失败: {ex.Message}", "");
                return false;
            }
        }


        /// <summary>
        /// Losing focus commits the same way Enter does. After a commit the box is read-only, so a
        /// later loss of focus does nothing.
        /// </summary>
        private void AudioNameTextBLK_LostFocus(object sender, RoutedEventArgs e)
        {
            if (AudioNameTextBLK.IsReadOnly == false)
            {
                CompleteEdit();
            }
        }

        /// <summary>
        /// This is the outcome of RenameAllFiles. RenamedFiles records every attempted file, and
        /// its Success flag tells the rollback in RenameFile which moves to undo.
        /// </summary>
        public class BatchRenameResult
        {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
            public int TotalCount { get; set; }
            public int SuccessCount { get; set; }
            public int FailedCount { get; set; }
            public List<RenamedFileInfo> RenamedFiles { get; set; } = new List<RenamedFileInfo>();
        }

        public class RenamedFileInfo
        {
            public string OldName { get; set; }
            public string NewName { get; set; }
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// 重命名文件夹下的所有文件
        /// </summary>
        /// <param name="folderPath">文件夹路径</param>
        /// <param name="newBaseName">新的文件名基础名称（不包含扩展名）</param>
        public static BatchRenameResult RenameAllFiles(string folderPath, string newBaseName)
        {
            BatchRenameResult result = new BatchRenameResult();

            try
            {
                if (!Directory.Exists(folderPath))
                {
                    result.Success = false;
                    result.ErrorMessage = $"文件夹不存在: {folderPath}";
                    return result;
                }

                if (string.IsNullOrWhiteSpace(newBaseName))
                {
                    result.Success = false;
                    result.ErrorMessage = "新文件名基础名称不能为空";
                    return result;
                }

                // Every file gets newBaseName plus its own extension, so talk.mp3 and talk.docx
                // become meeting.mp3 and meeting.docx. If two files share an extension, both map
                // to the same name; the second move then fails and is recorded as failed.
                string[] files = Directory.GetFiles(folderPath);
                result.TotalCount = files.Length;

                // An empty folder counts as success, with a message set anyway.
                if (result.TotalCount == 0)
                {
                    result.Success = true;
                    result.ErrorMessage = "文件夹中没有文件";
                    return result;
                }

                // Sorting only fixes the order of the attempts. It also decides which of two
                // same-extension files keeps the new name.
                List<string> sortedFiles = files.OrderBy(f => f).ToList();

                for (int i = 0; i < sortedFiles.Count; i++)
                {
                    string oldFilePath = sortedFiles[i];
                    string extension = Path.GetExtension(oldFilePath);
                    string newFileName = $"{newBaseName}{extension}";
                    string newFilePath = Path.Combine(folderPath, newFileName);

                    try
                    {
                        // File.Move fails when the target name already exists, such as a stray
                        // meeting.mp3. That file is counted as failed and the others are still
                        // attempted.
                        File.Move(oldFilePath, newFilePath);
                        result.SuccessCount++;
                        result.RenamedFiles.Add(new RenamedFileInfo
                        {
                            OldName = Path.GetFileName(oldFilePath),
                            NewName = newFileName,
                            Success = true
                        });
                    }
                    catch (Exception ex)
                    {
                        result.FailedCount++;
                        result.RenamedFiles.Add(new RenamedFileInfo
                        {
                            OldName = Path.GetFileName(oldFilePath),
                            NewName = newFileName,
                            Success = false,
                            ErrorMessage = ex.Message
                        });
                    }
                }

                // Any single failure makes the whole batch unsuccessful. RenameFile then throws
                // and undoes the moves that did succeed.
                result.Success = result.FailedCount == 0;
                if (!result.Success)
                {
                    result.ErrorMessage = $"部分文件重命名失败，成功: {result.SuccessCount}, 失败: {result.FailedCount}";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorMessage = $"重命名失败: {ex.Message}";
            }

            return result;
        }

        /// <summary>
        /// This reapplies the current selection, by index when it is in range, otherwise by the
        /// item itself.
        /// </summary>
        private void ReloadData()
        {
            object currentlySelected = FileListView.SelectedItem;
            int currentIndex = FileListView.SelectedIndex;

            if(currentIndex < _fileItems.Count && currentIndex >= 0)
            {
                FileListView.SelectedIndex = currentIndex;
            }
            else if (currentlySelected != null && _fileItems.Contains(currentlySelected))
            {
                FileListView.SelectedItem = currentlySelected;
            }
        }

        /// <summary>
        /// This returns the path itself when no file has that name. Otherwise it appends _1, _2 and
        /// so on before the extension until a name is free; for example, report.docx becomes
        /// report_1.docx.
        /// </summary>
        public static string GetUniqueFilePath(string filePath)
        {
            if (!File.Exists(filePath))
                return filePath;

            string directory = Path.GetDirectoryName(filePath);
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);

            int counter = 1;
            string newFilePath;

            do
            {
                string newFileName = $"{fileNameWithoutExt}_{counter}{extension}";
                newFilePath = Path.Combine(directory, newFileName);
                counter++;
            } while (File.Exists(newFilePath));

            return newFilePath;
        }

        /// <summary>
        /// 重命名文件夹名称
        /// </summary>
        /// <param name="folderPath">原文件夹路径（包含原文件夹名）</param>
        /// <param name="newFolderName">新文件夹名称</param>
        public void RenameFolder(string folderPath, string newFolderName)
        {
            try
            {
                if (!Directory.Exists(folderPath))
                {
                    throw new DirectoryNotFoundException($"文件夹不存在: {folderPath}");
                }

                // The folder is renamed under the same parent, and an existing target is refused
                // before anything moves. Errors are logged and rethrown so RenameFile can roll
                // back the file renames.
                string parentDirectory = Path.GetDirectoryName(folderPath);

                string newFolderPath = Path.Combine(parentDirectory, newFolderName);

                if (Directory.Exists(newFolderPath))
                {
                    throw new IOException($"目标文件夹已存在: {newFolderPath}");
                }

                Directory.Move(folderPath, newFolderPath);

                Console.WriteLine($"文件夹重命名成功: {Path.GetFileName(folderPath)} -> {newFolderName}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"重命名失败: {ex.Message}");
                throw;
            }
        }
        #endregion

        /// <summary>
        /// This holds one queued download: the row's button and progress text, the language model,
        /// and the completion source that ProcessNextInQueue sets after StartDownload returns.
        /// </summary>
        private class DownloadTaskInfo
        {
            public Button Button { get; set; }
            public OfflineLanguageModel LanguageModel { get; set; }
            public TextBlock ProgressText { get; set; }
            public TaskCompletionSource<bool> CompletionSource { get; set; }
        }
    }
}
