/*
 * Keeps a WebSocket connection to a relay room and turns incoming JSON text frames into WPF UI
 * changes, simulated keyboard input and text in a floating subtitle window. ConnWebScoketAsync
 * builds a fresh client, reattaches the receive delegate and the Closed handler, then connects. A
 * dropped connection starts a two-second DispatcherTimer whose tick reconnects and, when
 * CurrentDevCode is set, rejoins that room and re-sends "request_add". Each text frame goes
 * through MessageHandleAsync, which filters on errCode and type and then runs four handlers over
 * the "data" object in a fixed order: text output, device behavior, font size and subtitle window
 * type. Static fields such as EqType, CanConn and AutoInput are shared state read by
 * OutPutTextAsync, and language codes become display names through a table loaded lazily from
 * lang.txt.
 */
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using TouchSocket.Core;
using TouchSocket.Http;
using TouchSocket.Http.WebSockets;
using TouchSocket.Sockets;
using YiTranslate.Views;

namespace YiTranslate
{
    /// <summary>
    /// One instance is tied to a single MainWindow, and every handler writes to that window's views
    /// through the WPF dispatcher. Most flags are static, so they hold for the whole process rather
    /// than for one instance.
    /// </summary>
    public class TouchSocket
    {
        /// <summary>
        /// Used here only to render the QR code image for the share link when a device is accepted.
        /// </summary>
        private Tool tool = new Tool();
        /// <summary>
        /// Incoming frames are parsed with these settings, so comments inside a payload are skipped
        /// and no line positions are kept on the parsed tokens.
        /// </summary>
        private static readonly JsonLoadSettings JsonSetting = new JsonLoadSettings()
        {
            CommentHandling = CommentHandling.Ignore,
            LineInfoHandling = LineInfoHandling.Ignore
        };
        /// <summary>
        /// The room that ReconnectTimer_Tick rejoins after a reconnect; when it is null or empty,
        /// the reconnect only restores the socket.
        /// </summary>
        public static string CurrentDevCode { get; set; }

        /// <summary>
        /// A new instance replaces this on every ConnWebScoketAsync call, so the Received delegate
        /// and the Closed handler must be attached again to each new object.
        /// </summary>
        public WebSocketClient client;
        private MainWindow view;
        /// <summary>
        /// Reset to 4 whenever a device message carries behavior "1".
        /// </summary>
        public static int BreakConnInt = 4;
        /// <summary>
        /// Set on allow_add: 0 for a "translator" device and 1 for a "scanpen" device.
        /// OutPutTextAsync and the funcType "0" path of HandleMessageTypeAsync branch on it.
        /// </summary>
        public static int EqType = 0;
        /// <summary>
        /// Set to true whenever a text or translation payload is handled.
        /// </summary>
        public static bool OutPutBool;
        /// <summary>
        /// When true, OutPutTextAsync types text through simulated key input; when false, it
        /// assigns the text to MainWindow.TextBoxConcent instead.
        /// </summary>
        public static bool AutoInput = true;
        /// <summary>
        /// Incremented once per non-empty text frame and used only to number console log lines.
        /// </summary>
        private static int messageCount = 0;
        /// <summary>
        /// Latched to true by the first allow_add message. While it stays true, later allow_add
        /// messages return before any UI is touched, so the connect sequence runs once.
        /// </summary>
        public static bool CanConn;    //允许加入远程
        public static bool AllowAddBool = false;
        //获取系统屏幕缩放倍率
        public static double Dpi = Tool.GetDpiFor();
        /// <summary>
        /// A DispatcherTimer, so Tick runs on the UI thread. It is started only by OnClientClosed
        /// or by a failed reconnect attempt.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _reconnectTimer;
        /// <summary>
        /// Guards against overlapping reconnect attempts, because the tick handler awaits the
        /// connection and another tick could fire in the meantime.
        /// </summary>
        private bool _isReconnecting;
        /// <summary>
        /// Creates an initial client and wires its receive delegate but does not connect. Going
        /// online needs ConnWebScoketAsync, which discards this first client.
        /// </summary>
        public TouchSocket(MainWindow view)
        {
            client = new WebSocketClient();
            this.view = view;
            ReceivedMessage();
            // Created stopped, so no reconnect happens until a close event or a failed attempt
            // starts it.
            _reconnectTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = System.TimeSpan.FromSeconds(2)
            };
            _reconnectTimer.Tick += ReconnectTimer_Tick;
        }

        /// <summary>
        /// Returns true once the connect finishes within 5000 ms and false on any exception, and
        /// mirrors the result into App.touchSocketConnStatus. Success also stops any pending
        /// reconnect timer.
        /// </summary>
        public async Task<bool> ConnWebScoketAsync()
        {
            try
            {
                // The previous client is closed and detached from OnClientClosed. Errors are
                // swallowed so a broken old client cannot block a new connection.
                if (client != null)
                {
                    try
                    {
                        client.Close();
                        client.Closed -= OnClientClosed;
                    }
                    catch { }
                }

                // ReceivedMessage must run after this assignment, because it installs the Received
                // delegate on whatever object the client field holds at that moment.
                client = new WebSocketClient();
                ReceivedMessage();
                // Hooked before connecting, so a drop at any later point reaches OnClientClosed
                // and starts the reconnect cycle.
                client.Closed += OnClientClosed;
                // The address comes from the "RelayUrl" app setting when present, otherwise from
                // the built-in default. The logger is registered inside the container setup.
                await client.SetupAsync(new TouchSocketConfig()//载入配置     
                    .SetRemoteIPHost(System.Configuration.ConfigurationManager.AppSettings["RelayUrl"] ?? "ws://chat.subtitle-relay.example/wss") //设置连接地址和端口
                    .ConfigureContainer(a =>//容器的配置顺序应该在最前面
                    {
                       a.AddConsoleLogger();//添加一个控制台日志注入（注意：在maui中控制台日志不可用）
                    }));
                // A timeout or refusal throws, so control jumps to the catch below and false is
                // returned.
                await client.ConnectAsync(5000);
                App.touchSocketConnStatus = true;
                // Stopping here means a manual connect also cancels any retry already scheduled.
                _reconnectTimer.Stop();
                return true;
            }
            catch (System.Exception ex)
            {
                App.touchSocketConnStatus = false;
                return false;
            }
        }

        /// <summary>
        /// Marks the connection down and starts the timer, so the first retry comes about 2 seconds
        /// after the drop.
        /// </summary>
        private Task OnClientClosed(object sender, System.EventArgs e)
        {
            App.touchSocketConnStatus = false;
            MyConsole.WriteLine("WebSocket 连接断开，启动自动重连（每 2 秒）");
            _reconnectTimer.Start();
            return Task.CompletedTask;
        }

        /// <summary>
        /// An async void event handler. The timer is stopped first so no tick fires while the
        /// connect is awaited. It is restarted only when the attempt fails, which gives retries
        /// every 2 seconds until one succeeds.
        /// </summary>
        private async void ReconnectTimer_Tick(object sender, System.EventArgs e)
        {
            _reconnectTimer.Stop();
            // If an attempt is already in flight, this tick returns and leaves the timer stopped.
            // The in-flight attempt restarts it only if that attempt fails.
            if (_isReconnecting) return;
            _isReconnecting = true;
            try
            {
                bool ok = await ConnWebScoketAsync();
                if (ok)
                {
                    // With a remembered device code, the room is joined first and then
                    // "request_add" is broadcast into that same room.
                    if (!string.IsNullOrEmpty(CurrentDevCode))
                    {
                        await JoinWebScoketRoom(CurrentDevCode);
                        await SendMessageAsync("request_add", CurrentDevCode);
                        MyConsole.WriteLine("WebSocket 自动重连成功，已重新加入设备房间: " + CurrentDevCode);
                    }
                    else
                    {
                        MyConsole.WriteLine("WebSocket 自动重连成功");
                    }
                }
                else
                {
                    _reconnectTimer.Start();
                }
            }
            finally
            {
                // Cleared in finally so an exception during the rejoin cannot leave reconnects
                // blocked for good.
                _isReconnecting = false;
            }
        }
        /// <summary> 
        /// websocket 订阅服务
        /// </summary>
        public async Task<string> JoinWebScoketRoom(string roomId)
        {
            string result = "1";
            try
            {
                var model = new JoinRoomModel() { type = "message", path = "broadcast.join", roomId = roomId };
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                Console.WriteLine("发送信息:" + json);
                await client.SendAsync(json);   //将会调用ReceivedMessage函数
            }
            catch (Exception ex)
            {
                MyConsole.WriteLine("连接时发生异常: " + ex.ToString() + "\r\n" + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Replaces the client's Received delegate, so it must be called again for each new client.
        /// Only text frames are handed on for processing, and every frame is passed to the next
        /// handler in the chain.
        /// </summary>
        public void ReceivedMessage()
        {
            client.Received = async (c, e) =>
            {
                switch (e.DataFrame.Opcode)
                {
                    case WSDataType.Text:
                        // MessageHandleAsync is async void and is not awaited. InvokeNext
                        // therefore runs while the message is still being handled, and its errors
                        // are dealt with inside that method.
                        MessageHandleAsync(e.DataFrame.ToText());
                        break;
                    case WSDataType.Continuation:
                        break;
                    case WSDataType.Binary:
                        break;
                    case WSDataType.Close:
                        break;
                    case WSDataType.Ping:
                        break;
                    case WSDataType.Pong:
                        break;
                    case WSDataType.Reserved_0:
                        break;
                    case WSDataType.Reserved_1:
                        break;
                    case WSDataType.Reserver_2:
                        break;
                    case WSDataType.Reserver_3:
                        break;
                    case WSDataType.Reserver_4:
                        break;
                    default:
                        break;
                }
                await e.InvokeNext();
            };
        }
        /// <summary>
        /// Wraps content as data.behavior with device "computer" and broadcasts it to the room.
        /// When the client is missing or offline, it returns silently without throwing.
        /// </summary>
        public async Task SendMessageAsync(string content, string roomId)
        {
            try
            {
                if (client == null || !client.Online)
                {
                    Console.WriteLine("错误：WebSocket客户端未初始化或未连接");
                    return;
                }
                // The "computer" device tag matters on the way back: HandleDeviceBehavior's
                // quit/clear check skips that device, so an echo of this client's own broadcast
                // does not cause a disconnect.
                var data = new Data()
                {
                    device = "computer",
                    behavior = content,
                };

                RoomMessaeModel model = new RoomMessaeModel()
                {
                    type = "message",
                    path = "broadcast.send",
                    roomId = roomId,
                    data = data,
                };
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                Console.WriteLine("发送信息:" + json);
                await client.SendAsync(json);   //将会调用ReceivedMessage函数

            }
            catch (Exception ex)
            {
                MyConsole.WriteLine("发送消息失败: " + ex.ToString() + "\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// async void, so callers cannot await the close. It acts only when the client is online,
        /// and any error is logged rather than thrown.
        /// </summary>
        public async void CloseAsync()
        {
            try
            {
                if (client != null && client.Online)
                {
                    await client.CloseAsync("关闭");
                }
            }
            catch (Exception ex)
            {
                MyConsole.WriteLine("关闭连接失败: " + ex.ToString() + "\r\n" + ex.Message);
            }
        }
        /// <summary>
        /// Handles one text frame. It skips empty strings, parses the JSON and accepts only frames
        /// whose errCode reads "0" and whose type is "message". It then passes the "data" object to
        /// the four handlers.
        /// </summary>
        private async void MessageHandleAsync(string message)
        {
            try
            {
                if (message != "")
                {
                    Console.WriteLine("第" + (++messageCount).ToString() + "条信息:" + message);
                    //接收websocket数据
                    JObject msgObject = JObject.Parse(message, JsonSetting);
                    // errCode is compared through ToString, so both a numeric 0 and the string "0"
                    // pass. Example: {"errCode":0,"type":"message","data":{...}} is accepted,
                    // while errCode 1 returns here. A frame with errCode "0" and no type key fails
                    // on the null token and lands in the catch block.
                    if (!msgObject.ContainsKey("errCode") || msgObject["errCode"].ToString() != "0" || msgObject["type"].ToString() != "message") return;
                    JToken data = msgObject["data"];
                    if (data == null) return;

                    // Text output is awaited first, so its 200 ms delays and typed input finish
                    // before the behavior, font size and title type handlers run on the same data.
                    await HandleMessageTypeAsync(data);
                    HandleDeviceBehavior(data);
                    HandleFontSize(data);
                    HandleTitleType(data);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from HandleDeviceBehavior never reach this block. As an async void
                // method, it raises them on the synchronization context instead of back to this
                // caller.
                Console.WriteLine("========== TouchSocket 消息处理异常 ==========");
                Console.WriteLine("异常消息: " + ex.Message);
                Console.WriteLine("异常堆栈: " + ex.StackTrace);
                if (ex.InnerException != null)
                {
                    Console.WriteLine("内部异常: " + ex.InnerException.Message);
                    Console.WriteLine("内部堆栈: " + ex.InnerException.StackTrace);
                }
                Console.WriteLine("==============================================");
            }
        }

        /// <summary>
        /// Runs only when "textStatus" exists; its value is never checked. funcType "0" sends
        /// text_f and text_t to the typing path. Any other or missing funcType appends original,
        /// first and second translations to the history boxes and the floating subtitle window.
        /// </summary>
        private async Task HandleMessageTypeAsync(JToken json)
        {
            // 调试打印：收到客户端数据
            try
            {
                Console.WriteLine("========== 收到客户端数据 ==========");
                Console.WriteLine("funcType    : " + (json.SelectToken("funcType")?.ToString() ?? "null"));
                Console.WriteLine("textStatus  : " + (json.SelectToken("textStatus")?.ToString() ?? "null"));
                Console.WriteLine("textType    : " + (json.SelectToken("textType")?.ToString() ?? "null"));
                Console.WriteLine("lang_f      : " + (json.SelectToken("lang_f")?.ToString() ?? "null"));
                Console.WriteLine("text_f      : " + (json.SelectToken("text_f")?.ToString() ?? "null"));
                Console.WriteLine("lang_t      : " + (json.SelectToken("lang_t")?.ToString() ?? "null"));
                Console.WriteLine("text_t      : " + (json.SelectToken("text_t")?.ToString() ?? "null"));
                Console.WriteLine("lang_t1     : " + (json.SelectToken("lang_t1")?.ToString() ?? "null"));
                Console.WriteLine("text_t1     : " + (json.SelectToken("text_t1")?.ToString() ?? "null"));
                // The language table may still be null here, because it is loaded lazily by the
                // first FindLanguageReco call below.
                Console.WriteLine("langRecoJson.Count: " + (SettingLoadModel.langRecoJson?.Length.ToString() ?? "null"));
                Console.WriteLine("SettingLoadModel.Language: " + (SettingLoadModel.Language ?? "null"));
                Console.WriteLine("====================================");
            }
            catch (System.Exception dbgEx)
            {
                Console.WriteLine("调试打印异常: " + dbgEx.Message);
            }
            if (json.SelectToken("textStatus") != null)
            {
                // In this branch text_f is output before text_t, each after a 200 ms pause, and
                // both use funType 0.
                if (json.SelectToken("funcType") != null && json["funcType"].ToString() == "0")
                {
                    if (json.SelectToken("text_f") != null)
                    {
                        OutPutBool = true;
                        await Task.Delay(200);
                        // For a scan pen, the source label shows the localized name up to the
                        // full-width parenthesis, so "Name（Region）" displays as "Name". The raw
                        // lang_f is stored before typing so the translation in OutPutTextAsync
                        // uses this message's source code.
                        if (EqType == 1)
                        {
                            string lang_f = json.SelectToken("lang_f")?.ToString() ?? "";
                            // If the code is not found, SearchLanguage returns "" and Split yields
                            // a single empty part, so the label is cleared. This branch has no
                            // "unknown language" fallback.
                            string inputLangStr = SearchLanguage(FindLanguageReco(lang_f));
                            string[] inputLangParts = inputLangStr.Split('（');
                            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                view.officeView.fromText.Text = inputLangParts[0];
                            });
                            OfficeView.fromLan.xnCode = lang_f;
                        }
                        // A missing textType counts as "0". Only "both" adds a Shift+Enter after
                        // the text in translator mode.
                        await OutPutTextAsync((json.SelectToken("textType")?.ToString() ?? "0"), 0, json["text_f"].ToString());
                    }
                    if (json.SelectToken("text_t") != null)
                    {
                        OutPutBool = true;
                        await Task.Delay(200);
                        await OutPutTextAsync((json.SelectToken("textType")?.ToString() ?? "0"), 0, json["text_t"].ToString());
                    }
                }
                else
                {
                    // Subtitle path. Each present text piece is appended to its history box with
                    // its language label, then all pieces are passed together to OutPutTextAsync.
                    string originaStr = "", tranStr1 = "", tranStr2 = "";
                    OutPutBool = true;
                    if (json.SelectToken("text_f") != null)
                    {
                        await Task.Delay(200);
                        originaStr += json["text_f"].ToString();
                        string lang_f = json.SelectToken("lang_f")?.ToString() ?? "";
                        string inputLangStr = SearchLanguage(FindLanguageReco(lang_f));
                        // An unresolved code is written to the debug log file and shown with a
                        // fixed placeholder name, so the button never goes blank.
                        if (string.IsNullOrEmpty(inputLangStr))
                        {
                            WriteLangDebug($"原文语言名未解析 langCode=\"{lang_f}\" 当前langRecoJson.Count={SettingLoadModel.langRecoJson?.Length ?? -1}");
                            inputLangStr = "未知语言";
                        }
                        string[] inputLangParts = inputLangStr.Split('（');
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            // The remembered codes live on the subtitle view, and CurrentLangT1
                            // decides the two-or-three-column layout further down.
                            view.subtitleView.CurrentLangF = lang_f;
                            view.subtitleView.OttOriginalBtn.Content = "   " + inputLangParts[0] + "   ";
                            view.subtitleView.OttOriginalTextBox.AppendText(originaStr);
                            // Moving the caret to the end before ScrollToEnd keeps the newest text
                            // in view even after the user has clicked inside the box.
                            view.subtitleView.OttOriginalTextBox.Select(view.subtitleView.OttOriginalTextBox.Text.Length, 0);
                            view.subtitleView.OttOriginalTextBox.ScrollToEnd();
                        });
                    }
                    if (json.SelectToken("text_t") != null)
                    {
                        await Task.Delay(200);
                        tranStr1 += json["text_t"].ToString();
                        string lang_t = json.SelectToken("lang_t")?.ToString() ?? "";
                        string tranLangStr1 = SearchLanguage(FindLanguageReco(lang_t));
                        if (string.IsNullOrEmpty(tranLangStr1))
                        {
                            WriteLangDebug($"译文1语言名未解析 langCode=\"{lang_t}\" 当前langRecoJson.Count={SettingLoadModel.langRecoJson?.Length ?? -1}");
                            tranLangStr1 = "未知语言";
                        }
                        string[] tranLangParts1 = tranLangStr1.Split('（');
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            view.subtitleView.CurrentLangT = lang_t;
                            view.subtitleView.OttTranslationBtn1.Content = "   " + tranLangParts1[0] + "   ";
                            view.subtitleView.OttTranslationTextBox1.AppendText(tranStr1);
                            view.subtitleView.OttTranslationTextBox1.Select(view.subtitleView.OttTranslationTextBox1.Text.Length, 0);
                            view.subtitleView.OttTranslationTextBox1.ScrollToEnd();
                        });
                    }

                    // Any text_t1 switches to three columns. Column 3 gets 5* width and the first
                    // translation borders lose their rounded corners so they meet the second
                    // column flush.
                    if (json.SelectToken("text_t1") != null)
                    {
                        await Task.Delay(200);
                        tranStr2 += json["text_t1"].ToString();
                        string lang_t1 = json.SelectToken("lang_t1")?.ToString() ?? "";
                        string tranLangStr2 = SearchLanguage(FindLanguageReco(lang_t1));
                        if (string.IsNullOrEmpty(tranLangStr2))
                        {
                            WriteLangDebug($"译文2语言名未解析 langCode=\"{lang_t1}\" 当前langRecoJson.Count={SettingLoadModel.langRecoJson?.Length ?? -1}");
                            tranLangStr2 = "未知语言";
                        }
                        string[] tranLangParts2 = tranLangStr2.Split('（');
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            view.subtitleView.CurrentLangT1 = lang_t1;
                            view.subtitleView.OttTranslationBtn2.Content = "   " + tranLangParts2[0] + "   ";
                            view.subtitleView.OttTranslationTextBox2.AppendText(tranStr2);
                            view.subtitleView.OttTranslationTextBox2.Select(view.subtitleView.OttTranslationTextBox2.Text.Length, 0);
                            view.subtitleView.OttTranslationTextBox2.ScrollToEnd();
                            // 翻译2数据到达：显示语言行，调整列宽和框圆角
                            view.subtitleView.column3.Width = new System.Windows.GridLength(5, System.Windows.GridUnitType.Star);
                            view.subtitleView.OttLanguageDock2.Visibility = System.Windows.Visibility.Visible;
                            view.subtitleView.OttTransLangBorder1.CornerRadius = new System.Windows.CornerRadius(0);
                            view.subtitleView.OttTransTextBorder1.CornerRadius = new System.Windows.CornerRadius(0);
                        });
                    }
                    else if (string.IsNullOrEmpty(json.SelectToken("lang_t1")?.ToString() ?? "") && !string.IsNullOrEmpty(view.subtitleView.CurrentLangT1))
                    {
                        // 数据清空：清除历史框里翻译2的语言显示
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            view.subtitleView.CurrentLangT1 = "";
                            view.subtitleView.OttTranslationBtn2.Content = "";
                            // 恢复翻译1框的圆角
                            view.subtitleView.OttTransLangBorder1.CornerRadius = new System.Windows.CornerRadius(0, 16, 0, 0);
                            view.subtitleView.OttTransTextBorder1.CornerRadius = new System.Windows.CornerRadius(0, 0, 16, 0);
                            // 隐藏翻译2语言行，调整列宽
                            view.subtitleView.column3.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Star);
                            view.subtitleView.OttLanguageDock2.Visibility = System.Windows.Visibility.Collapsed;
                        });
                    }
                    else if (string.IsNullOrEmpty(view.subtitleView.CurrentLangT1))
                    {
                        // 只有原文+翻译1：确保 column3 为 0，OttLanguageDock2 隐藏
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            view.subtitleView.OttTransLangBorder1.CornerRadius = new System.Windows.CornerRadius(0, 16, 0, 0);
                            view.subtitleView.OttTransTextBorder1.CornerRadius = new System.Windows.CornerRadius(0, 0, 16, 0);
                            view.subtitleView.column3.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Star);
                            view.subtitleView.OttLanguageDock2.Visibility = System.Windows.Visibility.Collapsed;
                        });
                    }
                    // Three strings are passed only when text_t1 arrived, which is when
                    // OutPutTextAsync writes into translationText1. Window_SizeChanged(null, null)
                    // is called after each visibility change so the subtitle window lays itself
                    // out again.
                    if (tranStr2 != "")
                    {
                        await OutPutTextAsync("", 1, originaStr, tranStr1, tranStr2);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (SubtitleView.subtitleDisplay.translationText1.Visibility != Visibility.Visible)
                            {
                                SubtitleView.subtitleDisplay.translationText1.Visibility = Visibility.Visible;
                                SubtitleView.subtitleDisplay.tranLab1.Visibility = Visibility.Visible;
                                SubtitleView.subtitleDisplay.Window_SizeChanged(null, null);
                            }
                        });
                    }
                    else if (string.IsNullOrEmpty(json.SelectToken("lang_t1")?.ToString() ?? "") && !string.IsNullOrEmpty(view.subtitleView.CurrentLangT1))
                    {
                        // 数据清空：隐藏参考翻译区域
                        await OutPutTextAsync("", 1, originaStr, tranStr1);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (SubtitleView.subtitleDisplay.translationText1.Visibility == Visibility.Visible)
                            {
                                SubtitleView.subtitleDisplay.translationText1.Visibility = Visibility.Collapsed;
                                SubtitleView.subtitleDisplay.tranLab1.Visibility = Visibility.Collapsed;
                                SubtitleView.subtitleDisplay.Window_SizeChanged(null, null);
                            }
                        });
                    }
                    else if (string.IsNullOrEmpty(view.subtitleView.CurrentLangT1))
                    {
                        // 没有翻译2数据，不管什么都强制隐藏参考翻译
                        await OutPutTextAsync("", 1, originaStr, tranStr1);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (SubtitleView.subtitleDisplay.translationText1.Visibility == Visibility.Visible)
                            {
                                SubtitleView.subtitleDisplay.translationText1.Visibility = Visibility.Collapsed;
                                SubtitleView.subtitleDisplay.tranLab1.Visibility = Visibility.Collapsed;
                                SubtitleView.subtitleDisplay.Window_SizeChanged(null, null);
                            }
                        });
                    }
                    else
                    {
                        // Reached when a second translation is remembered but this message has no
                        // text_t1. An empty third string keeps translationText1 visible and
                        // unchanged.
                        await OutPutTextAsync("", 1, originaStr, tranStr1, tranStr2 ?? "");
                    }
                    originaStr = "";
                    tranStr1 = "";
                    tranStr2 = "";
                }
            }
        }

        /// <summary>
        /// Two independent checks on the same message. A quit or clear from any device other than
        /// "computer" triggers a disconnect. A device message with behavior "1" or "allow_add"
        /// updates flags and, for allow_add, runs the connect UI.
        /// </summary>
        private async void HandleDeviceBehavior(JToken json)
        {
            if (json.SelectToken("device") != null && json["device"].ToString() != "computer")
            {
                if (json["behavior"]?.ToString() == "quit" || json["behavior"]?.ToString() == "clear")
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // breakConnIngBool is read and set on the UI thread, so repeated
                        // quit/clear messages return while a disconnect is already under way.
                        if (view.breakConnIngBool) return;
                        view.breakConnIngBool = true;
                        if (MainWindow.Binput)
                        {
                            view.dialogView = new DialogView(System.Windows.Application.Current.TryFindResource("device_disconnected") as string);
                            view.dialogView.Owner = view;
                            view.dialogView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            view.dialogView.cancelBtn.Visibility = System.Windows.Visibility.Collapsed;
                            view.dialogView.verifyBtn.Width = 239;
                            view.dialogView.verifyBtn.Content = System.Windows.Application.Current.TryFindResource("SURE") as string;
                            // The disconnect runs before ShowDialog, because ShowDialog blocks
                            // until the user closes the notice.
                            view.BreakConn_OnClick(null, null);
                            view.dialogView.ShowDialog();
                        }
                        else
                        {
                            view.BreakConn_OnClick(null, null);
                        }
                    });
                }
            }
            // Checked even after a quit/clear was handled above, but those behaviors match none of
            // the branches below.
            if (json.SelectToken("device") != null)
            {
                if (json["behavior"]?.ToString() == "1")
                {
                    BreakConnInt = 4;//4设置断开连接标志
                }
                else if (json["behavior"]?.ToString() == "allow_add")
                {
                    if (CanConn) return;
                    else CanConn = true;
                    // The device name picks EqType and shows or hides the scan-pen mode controls.
                    // Any other device name leaves EqType as it was and still goes through the
                    // rest of the connect steps.
                    if (json["device"].ToString() == "translator")
                    {
                        EqType = 0;
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            view.officeView.originalChenk.Visibility = System.Windows.Visibility.Collapsed;
                            view.officeView.translateChenk.Visibility = System.Windows.Visibility.Collapsed;
                            view.officeView.bothCheck.Visibility = System.Windows.Visibility.Collapsed;
                            view.officeView.ScanLangStackPanel.Visibility = System.Windows.Visibility.Collapsed;

                            view.officeView.originalRad.IsEnabled = false;
                            view.officeView.translateRad.IsEnabled = false;
                            view.officeView.botohRad.IsEnabled = false;

                        });
                    }
                    else if (json["device"].ToString() == "scanpen")
                    {
                        EqType = 1;
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            view.officeView.ModeRtn.Content = System.Windows.Application.Current.TryFindResource("mode_selection") as string;
                            view.officeView.originalChenk.Visibility = System.Windows.Visibility.Visible;
                            view.officeView.translateChenk.Visibility = System.Windows.Visibility.Visible;
                            view.officeView.bothCheck.Visibility = System.Windows.Visibility.Visible;
                            view.officeView.ScanLangStackPanel.Visibility = System.Windows.Visibility.Visible;

                            view.officeView.originalRad.IsEnabled = true;
                            view.officeView.translateRad.IsEnabled = true;
                            view.officeView.botohRad.IsEnabled = true;

                        });
                    }

                    // Binput set to true makes a later quit/clear show the disconnect dialog
                    // instead of disconnecting silently.
                    MainWindow.Binput = true;
                    MainWindow.reConnTimer.Enabled = true;
                    // Invoke with an async lambda returns that lambda's Task, which is awaited
                    // here. The "add" broadcast goes to the room named by the typed device code,
                    // and the UI switches to the connected state after that send completes.
                    await System.Windows.Application.Current.Dispatcher.Invoke(async () =>
                    {
                        await SendMessageAsync("add", view.connView.devCode.Text);
                        view.connView.Visibility = Visibility.Collapsed;
                        view.EqLineBorder.Visibility = Visibility.Visible;
                        view.eqCodeTextBlk.Visibility = Visibility.Visible;
                        view.ConnStateTextBlk.Text = System.Windows.Application.Current.TryFindResource("is_device_connected") as string;
                        view.eqCodeTextBlk.Text = (System.Windows.Application.Current.TryFindResource("equipment_code") as string) + "：" + view.connView.devCode.Text;
                        view.breakConnBtn.Visibility = Visibility.Visible;
                        view.breakConnBtn.IsEnabled = true;
                        view.connView.connBtn.IsEnabled = false;
                        // The share link and its QR image are built from the same device code, and
                        // that code is stored as lastDevCode.
                        view.subtitleView.urlText.Text = "https://www.subtitle-relay.example/page/?code=" + view.connView.devCode.Text;
                        view.subtitleView.urlImg.Source = tool.GetQRCodeImage("https://www.subtitle-relay.example/page/?code=" + view.connView.devCode.Text);
                        SettingLoadModel.lastDevCode = view.connView.devCode.Text;
                    });

                    // typeRoom "2" switches to subtitle mode (Mode 1) with the floating option
                    // selected. "1" or a missing typeRoom switches to office mode (Mode 0). Any
                    // other value leaves the mode unchanged.
                    if (json.SelectToken("typeRoom") != null)
                    {
                        if (json["typeRoom"].ToString() == "2")
                        {
                            MainWindow.Mode = 1;
                            Console.WriteLine("2、进入演讲同传");
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {

                                view.subtitleRadbtn.IsChecked = true;
                                view.officeView.Visibility = Visibility.Collapsed;
                                view.subtitleView.Visibility = Visibility.Visible;
                                view.subtitleView.QRCodeBorder.Visibility = Visibility.Collapsed;
                                view.subtitleView.SubtitleSetBorder.Visibility = Visibility.Collapsed;
                                view.subtitleView.HistoryStack.Visibility = Visibility.Collapsed;
                                view.subtitleView.SubtitleStack.Visibility = Visibility.Visible;
                                view.subtitleView.floatRtn.IsChecked = true;
                            });
                        }
                        else if (json["typeRoom"].ToString() == "1")
                        {
                            MainWindow.Mode = 0;
                            Console.WriteLine("进入智能办公");
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                view.InputRadBtn.IsChecked = true;
                                view.officeView.Visibility = Visibility.Visible;
                            });
                        }

                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MainWindow.Mode = 0;
                            Console.WriteLine("进入智能办公");
                            // This inner Invoke is already on the dispatcher thread, so it runs
                            // inline right away.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                view.InputRadBtn.IsChecked = true;
                                view.officeView.Visibility = Visibility.Visible;
                            });
                        });
                    }

                }
            }

        }

        /// <summary>
        /// Maps fontsize "0" to "3" onto the small, standard, big and extra-big radio buttons. Any
        /// other value is ignored.
        /// </summary>
        private void HandleFontSize(JToken json)
        {
            if (json.SelectToken("fontsize") != null)
            {
                switch (json["fontsize"].ToString())
                {
                    case "0":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            view.subtitleView.smallRtn.IsChecked = true;
                        });
                        break;
                    case "1":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            view.subtitleView.standardsRtn.IsChecked = true;
                        });
                        break;
                    case "2":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            view.subtitleView.bigRtn.IsChecked = true;
                        });
                        break;
                    case "3":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            view.subtitleView.supBigRtn.IsChecked = true;
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// titleType "0" hides the subtitle window by sizing it to 0×0 instead of closing it, "1"
        /// restores it to normal size and "2" maximizes it. Each case first calls
        /// SubtitleDisplayOff so the window exists before its properties are set.
        /// </summary>
        private void HandleTitleType(JToken json)
        {
            if (json.SelectToken("titleType") != null)
            {
                switch (json["titleType"].ToString())
                {
                    case "0":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            SubtitleDisplayOff(view);
                            SubtitleView.subtitleTypeInt = 0;
                            SubtitleView.subtitleDisplay.Width = 0;
                            SubtitleView.subtitleDisplay.Height = 0;
                            view.subtitleView.noneScrRtn.IsChecked = true;
                        });
                        break;
                    case "1":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            SubtitleDisplayOff(view);
                            SubtitleView.subtitleTypeInt = 1;
                            SubtitleView.subtitleDisplay.WindowState = WindowState.Normal;
                            view.subtitleView.floatRtn.IsChecked = true;
                        });
                        break;
                    case "2":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            SubtitleDisplayOff(view);
                            SubtitleView.subtitleTypeInt = 2;
                            System.Drawing.Point mousePosition = System.Windows.Forms.Cursor.Position;
                            mousePosition.X = 0;
                            mousePosition.Y = 0;
                            System.Windows.Forms.Screen targetScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(screen =>
                                screen.Bounds.Contains(mousePosition)
                            );
                            SubtitleView.subtitleDisplay.WindowState = WindowState.Maximized;
                            view.subtitleView.fullScrRtn.IsChecked = true;
                        });
                        break;
                }
            }
        }
        #region 模拟按键输入


        /// <summary>
        /// funType 0 sends text[0] to the focused application or to TextBoxConcent. Any other
        /// funType appends text[0] to the original box, text[1] to the translation box and, when
        /// given, text[2] to translationText1. Callers must pass at least one string for funType 0
        /// and at least two otherwise, or indexing throws.
        /// </summary>
        public static async Task OutPutTextAsync(string textType, int funType, params string[] text)
        {
            if (funType == 0)
            {
                if (AutoInput)
                {
                    // Translator devices output the received text as it is. Scan pens follow
                    // MainWindow.ModeType, where 0 gives the original, 1 the translation and 2
                    // both.
                    if (EqType == 0)
                    {
                        Tool.OutputText(text[0]);
                        if (textType == "both")
                        {
                            // Shift is held down around Enter, so the key sent is Shift+Enter
                            // rather than a plain Enter.
                            KeyDownHelper.ShiftKeyPressDown();
                            KeyDownHelper.EnterKeyPress();
                            KeyDownHelper.ShiftKeyPressUp();
                        }
                    }
                    else
                    {
                        switch (MainWindow.ModeType)
                        {
                            case 0:
                                Tool.OutputText(text[0]);
                                break;
                            case 1:
                                // Uses the source code stored from lang_f in
                                // HandleMessageTypeAsync and the chosen target language.
                                string str = await TranslateFactory.TranslationScanpen(text[0], OfficeView.fromLan.xnCode, OfficeView.toLan.nameMark);//翻译
                                Tool.OutputText(str);
                                break;
                            case 2:
                                // Example with ModeType 2 and text "hello": "hello" is typed, then
                                // Shift+Enter, then the translated string, then another
                                // Shift+Enter.
                                Tool.OutputText(text[0]);
                                KeyDownHelper.ShiftKeyPressDown();
                                KeyDownHelper.EnterKeyPress();
                                KeyDownHelper.ShiftKeyPressUp();
                                str = await TranslateFactory.TranslationScanpen(text[0], OfficeView.fromLan.xnCode, OfficeView.toLan.nameMark);//翻译
                                Tool.OutputText(str);
                                KeyDownHelper.ShiftKeyPressDown();
                                KeyDownHelper.EnterKeyPress();
                                KeyDownHelper.ShiftKeyPressUp();
                                break;
                        }
                    }
                }
                else
                {
                    // Without auto input, the pieces are assigned to MainWindow.TextBoxConcent one
                    // at a time, in the same order the typing path uses, with "\n" standing in for
                    // Shift+Enter.
                    if (EqType == 0)
                    {
                        MainWindow.TextBoxConcent = text[0];
                        if (textType == "both")
                        {
                            MainWindow.TextBoxConcent = "\n";
                        }
                    }
                    else
                    {
                        switch (MainWindow.ModeType)
                        {
                            case 0:
                                MainWindow.TextBoxConcent = text[0];
                                break;
                            case 1:
                                MainWindow.TextBoxConcent = await TranslateFactory.TranslationScanpen(text[0], OfficeView.fromLan.xnCode, OfficeView.toLan.nameMark);//翻译
                                break;
                            case 2:
                                MainWindow.TextBoxConcent = text[0];
                                MainWindow.TextBoxConcent = "\n";
                                MainWindow.TextBoxConcent = await TranslateFactory.TranslationScanpen(text[0], OfficeView.fromLan.xnCode, OfficeView.toLan.nameMark);//翻译
                                MainWindow.TextBoxConcent = "\n";
                                break;
                        }
                    }
                }
            }
            else//同传模式输出文本
            {
                // Runs synchronously on the UI thread. If the subtitle window does not exist, the
                // text is dropped.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (SubtitleView.subtitleDisplay != null)
                    {
                        // Only a three-string call writes to the second translation row.
                        // Two-string calls leave that row as it was.
                        if (text.Length == 3)
                        {
                            SubtitleView.subtitleDisplay.translationText1.AppendText(text[2]);
                            SubtitleView.subtitleDisplay.translationText1.Select(SubtitleView.subtitleDisplay.translationText1.Text.Length, 0);
                            SubtitleView.subtitleDisplay.translationText1.ScrollToEnd();
                        }
                        SubtitleView.subtitleDisplay.originalText.AppendText(text[0]);
                        SubtitleView.subtitleDisplay.originalText.Select(SubtitleView.subtitleDisplay.originalText.Text.Length, 0);
                        SubtitleView.subtitleDisplay.originalText.ScrollToEnd();
                        SubtitleView.subtitleDisplay.translationText.AppendText(text[1]);
                        SubtitleView.subtitleDisplay.translationText.Select(SubtitleView.subtitleDisplay.translationText.Text.Length, 0);
                        SubtitleView.subtitleDisplay.translationText.ScrollToEnd();
                    }

                });
            }
        }
        #endregion

        /// <summary>
        /// Creates and shows the subtitle window when none exists and does nothing otherwise. The
        /// Closed handler clears the static reference, so the next call builds a fresh window.
        /// </summary>
        private static void SubtitleDisplayOff(MainWindow view)
        {
            if (SubtitleView.subtitleDisplay == null)
            {
                SubtitleView.subtitleDisplay = new SubtitleDisplayView(view);
                SubtitleView.subtitleDisplay.Closed += (sender, e) =>
                {
                    SubtitleView.subtitleDisplay = null; // 将引用清空
                };
                SubtitleView.subtitleDisplay.Show();
            }
        }

        /// <summary>
        /// 将调试信息写入文档目录下的文件，便于离线分析语言匹配问题。
        /// </summary>
        public static void WriteLangDebug(string msg)
        {
            try
            {
                var documentsDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                var logPath = Path.Combine(documentsDir, "lang_debug_log.txt");
                File.AppendAllText(logPath, $"[{DateTime.Now:HH:mm:ss}] {msg}\n");
            }
            catch { }
        }

        /// <summary>
        /// 在多个候选位置查找 lang.txt，找到第一个存在的路径。
        /// </summary>
        public static string FindLangTxtPath()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string[] candidates = {
                Path.Combine(baseDir, "Asset", "lang.txt"),
                Path.Combine(baseDir, "Assets", "lang.txt"),
                Path.Combine(baseDir, "lang.txt"),
                Path.Combine(AppContext.BaseDirectory, "Asset", "lang.txt"),
                Path.Combine(AppContext.BaseDirectory, "Assets", "lang.txt"),
                Path.Combine(AppContext.BaseDirectory, "lang.txt")
            };
            foreach (var c in candidates)
            {
                if (File.Exists(c)) return c;
            }
            // 最后尝试从进程模块路径推断
            try
            {
                // Getting the main module can throw, which is why this fallback sits inside its
                // own try block.
                string exeDir = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                if (!string.IsNullOrEmpty(exeDir))
                {
                    string[] exeCandidates = {
                        Path.Combine(exeDir, "Asset", "lang.txt"),
                        Path.Combine(exeDir, "Assets", "lang.txt"),
                        Path.Combine(exeDir, "lang.txt")
                    };
                    foreach (var c in exeCandidates)
                    {
                        if (File.Exists(c)) return c;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// 确保 SettingLoadModel.langRecoJson 已加载；若尚未加载则从 lang.txt 读取。
        /// </summary>
        private static void EnsureLangRecoLoaded()
        {
            // An empty table counts as not loaded. If lang.txt is missing or unreadable, every
            // lookup searches for the file again and logs the attempt.
            if (SettingLoadModel.langRecoJson != null && SettingLoadModel.langRecoJson.Length > 0)
                return;
            try
            {
                string txtPath = FindLangTxtPath();
                WriteLangDebug($"EnsureLangRecoLoaded BaseDirectory={AppDomain.CurrentDomain.BaseDirectory} 候选路径命中={(txtPath ?? "未找到")}");
                if (!string.IsNullOrEmpty(txtPath))
                {
                    string jsonStr = File.ReadAllText(txtPath);
                    // Property names are matched case-insensitively, so JSON keys do not need to
                    // match the model's casing. A null result becomes an empty array.
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                    SettingLoadModel.langRecoJson = System.Text.Json.JsonSerializer.Deserialize<LanguageRecoModel[]>(jsonStr, options)
                                                 ?? Array.Empty<LanguageRecoModel>();
                }
                else
                {
                    SettingLoadModel.langRecoJson = Array.Empty<LanguageRecoModel>();
                }
                WriteLangDebug($"EnsureLangRecoLoaded 加载语言条数={SettingLoadModel.langRecoJson.Length}");
            }
            catch (Exception ex)
            {
                // Any read or parse error leaves an empty table instead of null, so callers can
                // iterate it without a null check.
                SettingLoadModel.langRecoJson = Array.Empty<LanguageRecoModel>();
                WriteLangDebug($"EnsureLangRecoLoaded 异常：{ex.Message}");
            }
        }

        /// <summary>
        /// 按 langCode 匹配 lang.txt 条目，先精确匹配各字段，再模糊匹配。
        /// </summary>
        internal static LanguageRecoModel FindLanguageReco(string langCode)
        {
            EnsureLangRecoLoaded();
            var languages = SettingLoadModel.langRecoJson ?? Array.Empty<LanguageRecoModel>();
            if (string.IsNullOrEmpty(langCode))
                return null;
            langCode = langCode.Trim();

            // 按优先级依次尝试精确匹配各字段
            LanguageRecoModel result = null;
            // Priority order for exact matching. A match on an earlier field wins even if a later
            // field of a different entry also matches.
            Func<LanguageRecoModel, string>[] fields = new Func<LanguageRecoModel, string>[]
            {
                m => m.garriraCode,
                m => m.mark,
                m => m.gooleCode,    // 谷歌语言代码
                m => m.nuanceCode,   // 国外语音转写（Nuance）
                m => m.baiduCode,    // 百度翻译语言代码
                m => m.baiduSpeech,  // 百度语音转写
                m => m.offlineSpeech, // 国内语音转写
                m => m.googleSpeech, // 谷歌语音转写
                m => m.xunfeiSpeech, // 讯飞语音转写
                m => m.youdaoSpeech, // 有道语音转写
                m => m.sysatixSpeechCode,
            };
            foreach (var field in fields)
            {
                // Within one field, the first entry in file order wins. Empty field values are
                // skipped, so a blank entry never matches.
                result = languages.FirstOrDefault(item => !string.IsNullOrEmpty(field(item))
                    && string.Equals(field(item), langCode, StringComparison.OrdinalIgnoreCase));
                if (result != null)
                {
                    return result;
                }
            }
            // 兜底：语言代码前半部分匹配（如 zh-xx -> zh）
            result = languages.FirstOrDefault(item => !string.IsNullOrEmpty(item.garriraCode)
                && (langCode.StartsWith(item.garriraCode + "-", StringComparison.OrdinalIgnoreCase)
                    || item.garriraCode.StartsWith(langCode + "-", StringComparison.OrdinalIgnoreCase)));
            if (result == null && !string.IsNullOrEmpty(langCode))
                WriteLangDebug($"未匹配 langCode=\"{langCode}\" 当前langRecoJson.Count={SettingLoadModel.langRecoJson?.Length ?? -1}");
            return result;
        }
        /// <summary>
        /// Picks the language name column that matches the UI language in
        /// SettingLoadModel.Language, and returns "" for a null entry. Example: with "fr-FR" it
        /// returns languageName8; if that is empty, or the UI language is not listed, it falls back
        /// to languageName2, then mark, then garriraCode.
        /// </summary>
        internal static string SearchLanguage(LanguageRecoModel languageRecoRef)
        {
            Console.WriteLine("SearchLanguage 调用: languageReco = " + (languageRecoRef == null ? "null (未在 lang.txt 中匹配到语言!)" : "非null, garriraCode=" + languageRecoRef.garriraCode + ", mark=" + languageRecoRef.mark));
            if (languageRecoRef == null)
            {
                return "";
            }
            else
            {
                string str = "";
                LanguageRecoModel recoResult = languageRecoRef;
                switch (SettingLoadModel.Language)
                {
                    case "ar-AE":
                        str = recoResult.languageNameAr;
                        break;
                    case "de-DE":
                        str = recoResult.languageName6;
                        break;
                    case "en-US":
                        str = recoResult.languageName3;
                        break;
                    case "es-ES":
                        str = recoResult.languageName11;
                        break;
                    case "fr-FR":
                        str = recoResult.languageName8;
                        break;
                    case "it-IT":
                        str = recoResult.languageName12;
                        break;
                    case "ja-JP":
                        str = recoResult.languageName4;
                        break;
                    case "ko-KR":
                        str = recoResult.languageName5;
                        break;
                    case "MN":
                        str = recoResult.languageNameMn;
                        break;
                    case "NL":
                        str = recoResult.languageNameNl;
                        break;
                    case "ID":
                        str = recoResult.languageNameIn;
                        break;
                    case "pl-PL":
                        str = recoResult.languageNamePl;
                        break;
                    case "PT-BR":
                        str = recoResult.languageNamePt;
                        break;
                    case "ru-RU":
                        str = recoResult.languageName9;
                        break;
                    case "th-TH":
                        str = recoResult.languageName10;
                        break;
                    case "TR":
                        str = recoResult.languageNameTr;
                        break;
                    case "vi-VN":
                        str = recoResult.languageName13;
                        break;
                    case "zh":
                        str = recoResult.languageName2;
                        break;
                    case "zh-HK":
                        str = recoResult.languageName7;
                        break;
                }
                // The fallback chain means any matched entry with at least one of these fields
                // filled never shows an empty label.
                if (string.IsNullOrEmpty(str))
                    str = recoResult.languageName2 ?? recoResult.mark ?? recoResult.garriraCode ?? "";
                return str;
            }
        }
    }
}
