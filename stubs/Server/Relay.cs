// A stand-in for the vendor's WebSocket relay (contract: the program's TouchSocket.cs): rooms joined by broadcast.join;
// each broadcast.send goes to the room's other members in the envelope the client checks.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn;

class Relay
{
    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly ConcurrentDictionary<string, ConcurrentDictionary<Peer, bool>> rooms = new();

    record Peer(WebSocket Socket, SemaphoreSlim SendLock);

    public async Task Handle(HttpContext ctx)
    {
        if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
        var peer = new Peer(await ctx.WebSockets.AcceptWebSocketAsync(), new SemaphoreSlim(1));
        var buffer = new byte[8192];
        var message = new MemoryStream();
        try
        {
            while (true)
            {
                var r = await peer.Socket.ReceiveAsync(buffer, ctx.RequestAborted);
                if (r.MessageType == WebSocketMessageType.Close) { await Send(peer, null); break; }
                message.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage) continue;
                if (r.MessageType == WebSocketMessageType.Text) await OnMessage(peer, Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);
            }
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException) { }  // vanished client
        finally
        {
            foreach (var room in rooms.Values) room.TryRemove(peer, out _);
        }
    }

    async Task OnMessage(Peer from, string text)
    {
        JsonNode msg;
        try { msg = JsonNode.Parse(text); } catch (JsonException) { return; }
        string path = msg?["path"]?.ToString(), roomId = msg?["roomId"]?.ToString();
        if (roomId == null) return;
        var room = rooms.GetOrAdd(roomId, _ => new());
        if (path == "broadcast.join") room[from] = true;
        if (path != "broadcast.send") return;
        var frame = Encoding.UTF8.GetBytes(new JsonObject
        {
            ["errCode"] = 0, ["type"] = "message", ["path"] = "broadcast.send",
            ["roomId"] = msg["roomId"].DeepClone(), ["data"] = msg["data"]?.DeepClone()
        }.ToJsonString(Json));
        foreach (var peer in room.Keys.Where(p => p != from))
            if (!await Send(peer, frame)) room.TryRemove(peer, out _);
    }

    // Sends one text frame, or the close reply when frame is null; false when the peer is gone.
    static async Task<bool> Send(Peer peer, byte[] frame)
    {
        await peer.SendLock.WaitAsync();
        try
        {
            if (frame == null) await peer.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            else await peer.Socket.SendAsync(frame, WebSocketMessageType.Text, true, CancellationToken.None);
            return true;
        }
        catch (Exception e) when (e is WebSocketException or ObjectDisposedException) { return false; }
        finally { peer.SendLock.Release(); }
    }
}
