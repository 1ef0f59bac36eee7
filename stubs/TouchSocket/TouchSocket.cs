// A replacement for the TouchSocket library: the WebSocket client YiTranslate uses, over System.Net.WebSockets.ClientWebSocket.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;
using TouchSocket.Http;
using TouchSocket.Sockets;

namespace TouchSocket.Core
{
    public interface IRegistrator
    {
        Action<string> Logger { get; set; }
    }

    public class TouchSocketConfig : IRegistrator
    {
        public string RemoteIPHost { get; set; }
        public Action<string> Logger { get; set; }

        /// <summary>
        /// Runs the action on the config itself, so Logger is the only thing a registration can
        /// set; in TouchSocket the action receives a dependency-injection container.
        /// </summary>
        public TouchSocketConfig ConfigureContainer(Action<IRegistrator> action)
        {
            action(this);
            return this;
        }
    }

    public static class RegistratorExtensions
    {
        public static IRegistrator AddConsoleLogger(this IRegistrator registrator)
        {
            registrator.Logger = Console.WriteLine;
            return registrator;
        }
    }
}

namespace TouchSocket.Sockets
{
    public static class TouchSocketConfigExtensions
    {
        public static TouchSocketConfig SetRemoteIPHost(this TouchSocketConfig config, string host)
        {
            config.RemoteIPHost = host;
            return config;
        }
    }

    public class ClosedEventArgs : EventArgs
    {
        public ClosedEventArgs(string message) { Message = message; }

        public string Message { get; }
    }

    public delegate Task ClosedEventHandler<TClient>(TClient client, ClosedEventArgs e);
}

namespace TouchSocket.Http
{
    public class WSDataFrame
    {
        public WSDataFrame(WebSockets.WSDataType opcode, byte[] payload) { Opcode = opcode; Payload = payload; }

        public WebSockets.WSDataType Opcode { get; }
        public byte[] Payload { get; }

        public string ToText() => Encoding.UTF8.GetString(Payload);
    }

    public class WSDataFrameEventArgs : EventArgs
    {
        public WSDataFrameEventArgs(WSDataFrame dataFrame) { DataFrame = dataFrame; }

        public WSDataFrame DataFrame { get; }

        /// <summary>There is no plugin chain here: nothing follows.</summary>
        public Task InvokeNext() => Task.CompletedTask;
    }

    public delegate Task WSDataFrameEventHandler<TClient>(TClient client, WSDataFrameEventArgs e);
}

namespace TouchSocket.Http.WebSockets
{
    /// <summary>WebSocket opcodes (RFC 6455).</summary>
    public enum WSDataType
    {
        Continuation = 0, Text = 1, Binary = 2,
        Reserved_0 = 3, Reserved_1 = 4, Reserver_2 = 5, Reserver_3 = 6, Reserver_4 = 7,
        Close = 8, Ping = 9, Pong = 10
    }

    /// <summary>Raises Received once per whole message; Closed when the connection drops (not on Close/CloseAsync).</summary>
    public class WebSocketClient
    {
        private TouchSocketConfig config;
        private ClientWebSocket socket;
        private bool closing;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public WSDataFrameEventHandler<WebSocketClient> Received { get; set; }
        public ClosedEventHandler<WebSocketClient> Closed { get; set; }
        public bool Online => socket?.State == WebSocketState.Open;

        public Task SetupAsync(TouchSocketConfig config)
        {
            this.config = config;
            return Task.CompletedTask;
        }

        public async Task ConnectAsync(int millisecondsTimeout)
        {
            socket = new ClientWebSocket();
            closing = false;
            using (var cts = new CancellationTokenSource(millisecondsTimeout))
            {
                await socket.ConnectAsync(new Uri(config.RemoteIPHost), cts.Token);
            }
            config.Logger?.Invoke("WebSocket connected: " + config.RemoteIPHost);
            _ = ReceiveLoopAsync(socket);
        }

        public async Task SendAsync(string text)
        {
            await sendLock.WaitAsync();
            try
            {
                await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally
            {
                sendLock.Release();
            }
        }

        public void Close()
        {
            closing = true;
            socket?.Abort();
        }

        public Task CloseAsync(string msg)
        {
            closing = true;
            return socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, msg, CancellationToken.None);
        }

        private async Task ReceiveLoopAsync(ClientWebSocket ws)
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            string reason = "closed by the server";
            try
            {
                while (true)
                {
                    var r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    var frame = new WSDataFrame(r.MessageType == WebSocketMessageType.Text ? WSDataType.Text : WSDataType.Binary, message.ToArray());
                    message.SetLength(0);
                    try
                    {
                        if (Received != null) await Received(this, new WSDataFrameEventArgs(frame));
                    }
                    catch (Exception ex)
                    {
                        config.Logger?.Invoke("WebSocket Received handler failed: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                reason = ex.Message;
            }
            config.Logger?.Invoke("WebSocket disconnected: " + reason);
            if (!closing && Closed != null) await Closed(this, new ClosedEventArgs(reason));
        }
    }
}
