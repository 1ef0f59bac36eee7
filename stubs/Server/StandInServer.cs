// A stand-in for the vendor's HTTP API and download host, answering the program's calls in WebServices.
// State lives in memory. Sign-in, translation and transcription answer from the request; billing
// answers unpaid unless a test sets it through /test/*. files/ holds the stand-in pages (the meeting
// page at /, the phone at /phone.html) and the update files.
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;
using QRCoder;

namespace StandIn;

public static class StandInServer
{
    // The offline language packs (mark, name); the program's Asset/onnxUrl.txt lists the same marks.
    static readonly string[][] OfflineLangs = [["zh-CN", "中文"], ["en-US", "English"], ["ja-JP", "日本語"]];

    // Translation targets; ScreenshotView reads [0], [1] and [5] as Simplified Chinese, Traditional Chinese, English.
    static readonly string[][] LangParams = [["中文简体", "zh-CN"], ["中文繁體", "zh-CN-HK"], ["日本語", "ja-JP"],
        ["한국어", "ko-KR"], ["Français", "fr-FR"], ["English", "en-US"], ["Español", "es-ES"], ["Deutsch", "de-DE"], ["Русский", "ru-RU"]];

    // Interface strings: key|English|Chinese. The language-menu names equal SettingLoad.SearchLanguageToCombox's.
    static readonly string[] Strings = """
        SURE|OK|确定
        action|Action|操作
        auto_send|Auto send|自动发送
        check_network|Please check the network|请检查网络
        clear_records|Clear records|清空记录
        conn|Connect|连接
        conn_error|Connection failed|连接失败
        conn_frequently|Too many connection attempts, try again later|连接过于频繁，请稍后再试
        connecting|Connecting...|连接中...
        connection_success|Connected|连接成功
        device_code|Device code|设备码
        device_not_connected|Device not connected|设备未连接
        disconnect|Disconnect|断开连接
        enter_device_code|Enter the device code|请输入设备码
        equipment_code|Equipment code|设备编码
        exit_AI_mouse|Exit|退出
        extra_large|Extra large|特大
        floating_casting|Floating captions|悬浮投屏
        function_description|Function description|功能说明
        history|History|历史记录
        how_to_disconnect|How to disconnect|如何断开连接
        how_to_use|How to use|使用方法
        input_and_translation|Input and translation|输入并翻译
        input_example|Input example|输入示例
        is_fullscreen_subtitles|Full-screen subtitles|全屏字幕
        is_link_copied|Link copied|链接已复制
        is_qr_code_scanning|Scan the QR code|扫码查看
        is_save|Save?|是否保存？
        is_subtitle_sharing_enabled|Subtitle sharing enabled|已开启字幕分享
        large|Large|大
        mode_description|Mode description|模式说明
        name|Name|名称
        no_casting|No casting|不投屏
        not_online|Device not online|设备不在线
        open_the_main_window|Open the main window|打开主界面
        original_mode|Original mode|原文模式
        original_translation_mode|Original and translation|原文+译文模式
        record_date|Record date|记录日期
        save|Save|保存
        select_casting_method|Select the casting method|选择投屏方式
        setting|Settings|设置
        share_subtitles|Share subtitles|分享字幕
        small|Small|小
        standard|Standard|标准
        subtitle_settings|Subtitle settings|字幕设置
        subtitle_size|Subtitle size|字幕大小
        trans_subtitles|Translated subtitles|翻译字幕
        translation_example|Translation example|翻译示例
        translation_mode|Translation mode|翻译模式
        view_code|View code|查看设备码
        voice_input|Voice input|语音输入
        voice_key_usage|Voice key usage|语音键用法
        new_title|YiTranslate|YiTranslate
        world_freetalk|YiTranslate|YiTranslate
        delete_file|Delete file|删除文件
        follow_system|Follow system|跟随系统
        langguage_zh|中文简体|中文简体
        language_vi|Tiếng Việt|Tiếng Việt
        language_ar|عربي|عربي
        language_ja|日本|日本
        language_en|English|English
        language_it|Italiano|Italiano
        language_es|español|español
        language_tw|中文繁體|中文繁體
        language_ko|대한민국|대한민국
        language_th|แบบไทย|แบบไทย
        language_ru|Русский|Русский
        language_fr|Français|Français
        language_pl|Polski|Polski
        language_mn|Mongolian|Mongolian
        language_tr|Turkish|Turkish
        language_nl|Dutch|Dutch
        language_ld|Indonesian|Indonesian
        language_br|Portuguese|Portuguese
        """.Split('\n');

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        });
        var app = builder.Build();
        string packKey = app.Configuration["PackKey"] ?? "<model-file-key>";

        var qrCodes = new ConcurrentDictionary<string, (string AccessToken, DateTime Created)>();  // accessToken "" until scanned
        var accessTokens = new ConcurrentDictionary<string, string>();  // accessToken -> account
        var smsCodes = new ConcurrentDictionary<string, string>();  // account -> last code sent
        var tokens = new ConcurrentDictionary<string, string>();  // token -> account
        var users = new ConcurrentDictionary<string, int>();  // account -> user id
        var tasks = new ConcurrentDictionary<string, (JsonNode File, long Received)>();  // task_uuid -> prepared file
        var bought = new ConcurrentDictionary<string, bool>();  // marks set bought by a test
        int points = 0;
        var pointsLock = new object();

        string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}";
        IResult Ok(object data) => Results.Json(new { errCode = 0, data });
        IResult Fail(int code, string msg) => Results.Json(new { errCode = code, msg });
        string SignIn(string account)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = account;
            users.TryAdd(account, 10000 + users.Count);
            return token;
        }

        app.UseWebSockets();
        app.Map("/wss", new Relay().Handle);
        var files = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "files"));
        app.UseDefaultFiles(new DefaultFilesOptions { FileProvider = files });
        app.UseStaticFiles(new StaticFileOptions { FileProvider = files, ServeUnknownFileTypes = true });

        // Base config (errCode 1 is success here): every symbol gets this server's own base.
        app.MapPost("/api/base/config", (HttpRequest r) => Results.Json(new { errCode = 1, data = new { type = "list", uri = new[] { Base(r) } } }));
        app.MapGet("/selectErr", (string language = null) =>
        {
            int col = language?.StartsWith("zh") == true ? 2 : 1;
            return Results.Json(new { errCode = 1, data = Strings.Select(l => l.Trim().Split('|')).ToDictionary(p => p[0], p => p[col]) });
        });
        app.MapPost("/selectLangParam", () => Results.Json(new { errCode = 1, data = LangParams.Select(l => new { name = l[0], nameMark = l[1] }) }));

        // QR login: a code stays NEW until /test/scan marks it scanned, then login-action answers OK;
        // after two minutes it is INVALID.
        app.MapGet("/ist/app/scan-login/created-code", () =>
        {
            string qrCode = Guid.NewGuid().ToString("N");
            qrCodes[qrCode] = ("", DateTime.UtcNow);
            return Ok(new { qrCode, codeImage = Convert.ToBase64String(PngByteQRCodeHelper.GetQRCode(qrCode, QRCodeGenerator.ECCLevel.M, 5)) });
        });
        app.MapPost("/ist/app/scan-login/login-action", async (HttpRequest r) =>
        {
            string qrCode = (await Body(r))?["qrCode"]?.ToString() ?? "";
            if (!qrCodes.TryGetValue(qrCode, out var code) || DateTime.UtcNow - code.Created > TimeSpan.FromMinutes(2))
                return Ok(new { qrCodeState = "INVALID" });
            string accessToken = code.AccessToken;
            return accessToken == "" ? Ok(new { qrCodeState = "NEW" }) : Ok(new { qrCodeState = "OK", appLoginVo = new { accessToken } });
        });

        // Sign-in by the QR access token or by phone + the last SMS code sent to that phone.
        app.MapPost("/recording/member/sign", async (HttpRequest r) =>
        {
            var b = await Body(r);
            string account = b?["account"]?.ToString() ?? "", code = b?["code"]?.ToString();
            if (b?["sign_type"]?.ToString() == "scan")
                return accessTokens.TryGetValue(account, out string owner) ? Ok(new { token = SignIn(owner) }) : Fail(401, "unknown access token");
            return code != null && smsCodes.TryGetValue(account, out string sent) && sent == code ? Ok(new { token = SignIn(account) }) : Fail(401, "wrong code");
        });
        app.MapPost("/recording/member/sign/sms", async (HttpRequest r) =>
        {
            string account = (await Body(r))?["account"]?.ToString() ?? "";
            smsCodes[account] = Random.Shared.Next(100000, 1000000).ToString();
            app.Logger.LogInformation("SMS code for {Account}: {Code}", account, smsCodes[account]);
            return Ok(new { });
        });
        app.MapGet("/recording/member/info", (HttpRequest r) =>
        {
            if (!tokens.TryGetValue(r.Headers["X-2FA-Code"].ToString(), out string account)) return Fail(401, "not signed in");
            int id = users[account];
            return Ok(new { user_id = id, nickname = account, points, available_surplus_minute = points / 10 });
        });
        app.MapGet("/recording/member/language", () =>
            Ok(new { list = OfflineLangs.Select(l => new { mark = l[0], offlineLangName = l[1], buyState = bought.ContainsKey(l[0]) }) }));
        app.MapGet("/recording/lang/list", () => Ok(OfflineLangs.Select((l, i) => new { lang_id = i + 1, locale_name = l[1] })));

        // Online transcription: prepare charges 10 points per started minute of each file and hands out
        // an upload URL per file; the transcript describes the upload.
        app.MapPost("/recording/file/upload/prepare", async (HttpRequest r) =>
        {
            var wavs = (await Body(r))?.AsArray() ?? [];
            int cost = wavs.Sum(f => (((int?)f?["file_duration"] ?? 0) + 59) / 60 * 10);
            lock (pointsLock)
            {
                if (points < cost) return Fail(402, "not enough points");
                points -= cost;
            }
            return Ok(wavs.Select(f =>
            {
                string uuid = Guid.NewGuid().ToString("N");
                tasks[uuid] = (f.DeepClone(), -1);
                return new { url = Base(r) + "/upload/" + uuid, headers = new Dictionary<string, string> { ["x-task-uuid"] = uuid }, task_uuid = uuid };
            }).ToList());
        });
        app.MapPut("/upload/{uuid}", async (string uuid, HttpRequest r) =>
        {
            if (!tasks.TryGetValue(uuid, out var t)) return Fail(404, "no such task");
            var bytes = new MemoryStream();
            await r.Body.CopyToAsync(bytes);
            tasks[uuid] = (t.File, bytes.Length);
            return Results.Json(new { });
        });
        app.MapGet("/recording/file/get/{uuid}", (string uuid) =>
        {
            if (!tasks.TryGetValue(uuid, out var t)) return Fail(404, "no such task");
            string text = t.Received < 0 ? "" : $"{t.File["file_name"]}: {t.File["file_size"]} bytes, {t.File["file_duration"]} s ({t.Received} bytes received)";
            return Ok(new { file_simple_text = text });
        });

        // Translation: names the target language and carries the text.
        app.MapPost("/text", async (HttpRequest r) =>
        {
            var b = await Body(r);
            return Ok(new { text = $"[{b?["target"]}] {b?["text"]}" });
        });

        app.MapGet("/packs/{name}", (string name) => Results.File(Packs.Build(name, packKey), "application/octet-stream", name));

        // Test-only switches.
        app.MapPost("/test/scan", (string qrCode) =>
        {
            if (!qrCodes.TryGetValue(qrCode, out var code)) return Fail(404, "no such code");
            string accessToken = Guid.NewGuid().ToString("N");
            accessTokens[accessToken] = "qr" + qrCode[..8];
            qrCodes[qrCode] = code with { AccessToken = accessToken };
            return Ok(new { accessToken });
        });
        app.MapPost("/test/buy", (HttpRequest r) =>
        {
            if (!string.IsNullOrEmpty(r.Query["mark"])) bought[r.Query["mark"]] = true;
            if (int.TryParse(r.Query["points"], out int p)) lock (pointsLock) points = p;
            return Ok(new { });
        });
        app.MapGet("/test/sms", (string account) => smsCodes.TryGetValue(account, out string code) ? Ok(new { code }) : Fail(404, "no code sent"));
        return app;
    }

    // Reads a request body as UTF-8 JSON whatever its Content-Type; null when empty.
    static async Task<JsonNode> Body(HttpRequest r)
    {
        string text = await new StreamReader(r.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
    }
}
