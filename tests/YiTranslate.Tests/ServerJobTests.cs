/*
 * Runs the program's web calls against the server started by StandInServerFixture. The calls
 * covered are the start-up URL lookup with fallback, QR-code and SMS sign-in, translation over a
 * server list, the WebSocket relay and a pack download with progress. The fixture is shared by the
 * class, while each test gets a new instance. That instance's constructor points both API settings
 * back at the server, since an earlier test may leave them on a dead address.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace YiTranslate.Tests
{
    /// <summary>Start, sign-in, translation and pack download against the stand-in server.</summary>
    public class ServerJobTests : IClassFixture<StandInServerFixture>
    {
        /// <summary>
        /// Loopback port 1, used as a server that does not answer.
        /// </summary>
        const string Dead = "http://127.0.0.1:1";
        readonly StandInServerFixture server;

        public ServerJobTests(StandInServerFixture server)
        {
            this.server = server;
            StandInServerFixture.SetAppSetting("ApiCnUrl", server.Url);
            StandInServerFixture.SetAppSetting("ApiGlobalUrl", server.Url);
        }

        /// <summary>
        /// Fetches the base URL list, which is null when neither ApiCnUrl nor ApiGlobalUrl answers.
        /// </summary>
        static Task<List<string>> BaseUrls() =>
            WebServices.GetBusinessUrlAsync(new GetBusinessModel { symbol = "desktop-app", category = "uri" });

        [Fact]
        public async Task StartGetsTheBaseUrlsFromTheSecondHostWhenTheFirstFails()
        {
            Assert.Equal(new[] { server.Url }, await BaseUrls());

            // With ApiCnUrl dead, the same list still comes from ApiGlobalUrl.
            StandInServerFixture.SetAppSetting("ApiCnUrl", Dead);
            Assert.Equal(new[] { server.Url }, await BaseUrls());

            StandInServerFixture.SetAppSetting("ApiGlobalUrl", Dead);
            Assert.Null(await BaseUrls());
        }

        [Fact]
        public async Task QrCodeSignInReachesATokenOnceScanned()
        {
            var web = new WebServices();
            JObject created = await web.GetLoginQRCode();
            string qrCode = created["data"]["qrCode"].ToString();
            byte[] png = Convert.FromBase64String(created["data"]["codeImage"].ToString());
            // The decoded image must begin with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png.Take(4));
            Assert.Equal("NEW", (await web.GetQRCodeState(qrCode))["data"]["qrCodeState"].ToString());

            // This test endpoint marks the QR code as scanned, the step a phone would take, so the
            // next state read gives OK and an access token.
            await server.Http.PostAsync(server.Url + "/test/scan?qrCode=" + qrCode, null);
            JObject state = await web.GetQRCodeState(qrCode);
            Assert.Equal("OK", state["data"]["qrCodeState"].ToString());

            JObject signed = await web.GetLoginToken(state["data"]["appLoginVo"]["accessToken"].ToString());
            Assert.False(string.IsNullOrEmpty(signed["data"]["token"]?.ToString()));
        }

        [Fact]
        public async Task SmsSignInTakesOnlyTheCodeSent()
        {
            var web = new WebServices();
            await web.GetPhoneNumLoginCode("13800000000");
            // The code the server generated is read from its test endpoint, and the wrong code is
            // picked so that it always differs from it.
            string code = JObject.Parse(await server.Http.GetStringAsync(server.Url + "/test/sms?account=13800000000"))["data"]["code"].ToString();

            JObject wrong = await web.PhoneNumLogin("13800000000", code == "000000" ? "111111" : "000000");
            Assert.NotEqual("0", wrong["errCode"].ToString());

            JObject signed = await web.PhoneNumLogin("13800000000", code);
            Assert.Equal("0", signed["errCode"].ToString());
            Assert.False(string.IsNullOrEmpty(signed["data"]["token"].ToString()));
        }

        [Fact]
        public async Task TranslationGoesToTheTranslationServerAndFailsToTheSentinel()
        {
            // Loads the URL settings from the server so Translation has servers to call; that
            // server answers with the text prefixed by the target code in brackets.
            await new SettingLoad().GetUrlLoadingAsync();
            Assert.Equal("[en-US] 你好", await TranslateFactory.Translation("你好", "zh-CN", "en-US"));
            Assert.Equal("[zh-CN] hello", await TranslateFactory.TranslationScanpen("hello", "en", "zh-CN"));

            // The first server that answers gives the translation; a dead one is passed over.
            SettingLoadModel.toTran = new List<string> { server.Url, Dead };
            Assert.Equal("[en-US] 你好", await TranslateFactory.Translation("你好", "zh-CN", "en-US"));
            SettingLoadModel.toTran = new List<string> { Dead, server.Url };
            Assert.Equal("[en-US] 你好", await TranslateFactory.Translation("你好", "zh-CN", "en-US"));

            SettingLoadModel.toTran = new List<string> { Dead };
            // When no server answers, Translation returns this fixed sentinel instead of throwing.
            Assert.Equal("!@#$%^&*()", await TranslateFactory.Translation("你好", "zh-CN", "en-US"));
        }

        [Fact]
        public async Task WebSocketSendsItsFirstMessageAndReturnsWhileTheSocketIsOpen()
        {
            // Swaps http for ws, keeping host and port, and appends the relay path.
            string relay = "ws" + server.Url.Substring(4) + "/wss";
            var received = new TaskCompletionSource<string>();
            using var socket = new System.Net.WebSockets.ClientWebSocket();
            Task<string> connect = new YiTranslate.WebSocket().ConnectToWebSocket(relay,
                "{\"path\":\"broadcast.join\",\"roomId\":\"ws-test\"}", m => received.TrySetResult(m), socket);
            // The 5-second bound makes a connect call that never returns fail the test instead of
            // hanging it; "1" must come back while the socket stays open.
            Assert.Same(connect, await Task.WhenAny(connect, Task.Delay(5000)));
            Assert.Equal("1", await connect);

            using var peer = new System.Net.WebSockets.ClientWebSocket();
            await peer.ConnectAsync(new Uri(relay), CancellationToken.None);
            byte[] hello = System.Text.Encoding.UTF8.GetBytes("{\"path\":\"broadcast.send\",\"roomId\":\"ws-test\",\"data\":\"hi\"}");
            // The peer resends every 100 ms, at most 50 times, until the callback fires, so the
            // test does not depend on when the join took effect on the server.
            for (int i = 0; i < 50 && !received.Task.IsCompleted; i++)
            {
                await peer.SendAsync(hello, System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);
                await Task.WhenAny(received.Task, Task.Delay(100));
            }
            Assert.Contains("\"hi\"", await received.Task);
        }

        /// <summary>
        /// Records reports synchronously in call order. Progress&lt;T&gt; would post them to the
        /// thread pool, where neither their order nor their arrival before the assertions is
        /// guaranteed.
        /// </summary>
        class Recorder : IProgress<(int progress, long bytesReceived, long totalBytes)>
        {
            public readonly List<(int progress, long bytesReceived, long totalBytes)> Seen = new();
            public void Report((int progress, long bytesReceived, long totalBytes) value) => Seen.Add(value);
        }

        [Fact]
        public async Task OfflinePackDownloadReportsProgressAndWritesTheFile()
        {
            string path = Path.Combine(TestFiles.NewFolder(), "Model", "asr-zh-CN.bin");
            var progress = new Recorder();
            Assert.True(await new Tool().DownloadFileWithProgressAsync(server.Url + "/packs/asr-zh-CN.bin", path, progress));

            // Reports must start at 0 and end at 100, and the last total must equal the written
            // file's length. Sorting the percentages must also leave them unchanged, so they never
            // go down.
            Assert.Equal(0, progress.Seen.First().progress);
            Assert.Equal(100, progress.Seen.Last().progress);
            Assert.Equal(progress.Seen.Last().totalBytes, new FileInfo(path).Length);
            Assert.Equal(progress.Seen.Select(p => p.progress).OrderBy(p => p), progress.Seen.Select(p => p.progress));
        }
    }
}
