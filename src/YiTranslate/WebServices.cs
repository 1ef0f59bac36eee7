/*
 * Carries the client's calls to its remote services. GetBusinessUrlAsync pings the CN and global
 * API hosts, posts a configuration request to the faster one with the other as fallback, then
 * validates the reply into a list of service URLs. SettingLoad stores those lists, and
 * ToTranslateAsync walks the translation list until one server answers. The same ping sets
 * SettingLoadModel.Area, which later picks the host for the QR-code calls, so those depend on
 * GetBusinessUrlAsync having run first. The remaining methods each wrap one GET or POST, mostly
 * with App.LoginToken as a header. They handle failure differently: some return null, some return
 * a built error object, and some let the exception propagate.
 */
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using YiTranslate;
using YiTranslate.Models;
using static log4net.Appender.FileAppender;

namespace YiTranslate
{
    /// <summary>
    /// Holds no fields; the instance methods keep no state between calls.
    /// </summary>
    class WebServices
    {
        // 主请求方法

        private static async Task<string> RequestWithFallbackAsync(string primaryUrl, string fallbackUrl, string requestBody)
        {
            // Posts the same body to the primary URL first and returns that reply only when
            // IsValidResponse accepts it.
            try
            {
                // 先尝试主接口
                string response = await HttpHelper.DoHttpPostAsync(primaryUrl, requestBody);

                // A reply that IsValidResponse rejects also moves on to the fallback. The
                // fallback's reply is returned without being checked, and an exception from that
                // call reaches the caller.
                if (IsValidResponse(response))
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                // A timeout or any other failure of the primary moves on to the fallback as well.
                MyConsole.WriteLine($"主API请求失败: {ex}\r\n{ex.Message}");
                // 主接口失败，继续尝试备用接口
            }

            // 主接口失败或无效响应，尝试备用接口
            return await HttpHelper.DoHttpPostAsync(fallbackUrl, requestBody);
        }

        // 验证响应有效性
        private static bool IsValidResponse(string response)
        {
            try
            {
                // Unparseable text, or JSON that is not an object, makes Parse throw, which counts
                // as invalid. errCode is compared as text, so both 1 and "1" pass, while 0 or a
                // missing errCode fails.
                var jsonObj = JObject.Parse(response);
                var state = jsonObj["errCode"]?.ToString();
                return state == "1"; // 假设"1"表示成功
            }
            catch
            {
                return false;
            }
        }

        // API响应校验
        private static void ValidateResponse(JObject response)
        {
            // Both exceptions thrown here are caught by GetBusinessUrlAsync, which turns them into
            // a null result.
            if (response["errCode"]?.ToString() != "1")
                throw new ApiException($"API请求失败: {response}");

            if (response["data"] == null)
                throw new InvalidDataException("响应中缺失data节点");
        }

        // 数据处理
        private static List<string> ProcessData(JToken dataNode)
        {
            // For example, {"type":"list","uri":["a","b"]} gives ["a","b"], while {"uri":"a"} or
            // any other type gives ["a"]; a missing uri node throws.
            var uriNode = dataNode["uri"] ?? throw new InvalidDataException("缺失uri节点");

            // A JSON null uri under type list becomes an empty list.
            if (dataNode["type"]?.ToString() == "list")
                return uriNode.ToObject<List<string>>() ?? new List<string>();

            return new List<string> { uriNode.ToString() };
        }

        // 主请求方法
        public static async Task<List<string>> GetBusinessUrlAsync(GetBusinessModel requestModel)
        {
            // Serializes the model, picks the endpoints by ping, posts with fallback, then
            // validates the reply and extracts the data node; any exception along this path,
            // including network or parse errors, yields null.
            try
            {
                // 序列化请求模型
                string requestBody = JsonConvert.SerializeObject(requestModel);
                // The endpoints are recomputed on every call, so each call pings both hosts and
                // may change SettingLoadModel.Area.
                var endpoints = GetApiEndpoints();
                var primaryUrl = endpoints.PrimaryURL;
                var fallbackUrl = endpoints.FallbackURL;
                var rawResponse = await RequestWithFallbackAsync(primaryUrl, fallbackUrl, requestBody);
                var response = JObject.Parse(rawResponse);
                ValidateResponse(response);
                return ProcessData(response["data"]);
            }
            catch (Exception)
            {
                // Callers receive null; for example, SettingLoadModel.toTran ends up null after a
                // failed GetUrlLoadingAsync.
                return null;
            }
        }

        // App.config ApiCnUrl / ApiGlobalUrl override the vendor's API hosts.
        private static string ApiBase(bool cn) => System.Configuration.ConfigurationManager.AppSettings[cn ? "ApiCnUrl" : "ApiGlobalUrl"] ?? (cn ? "https://api-cn.example" : "https://api-global.example");

        /// <summary>
        /// Orders the two config endpoints so that the host with the lower ping average is primary
        /// and the other is the fallback.
        /// </summary>
        private static (string PrimaryURL, string FallbackURL) GetApiEndpoints()
        {
            var tool = new Tool();
            string host1 = new Uri(ApiBase(true)).Host;
            string host2 = new Uri(ApiBase(false)).Host;
            string fastHost = "";

            // Both values are handed to tool.PingAddressAsync for each host.
            int ipCount = 4;
            int timeout = 1000;

            var res1 = tool.PingAddressAsync(host1,ipCount, timeout);
            var res2 = tool.PingAddressAsync(host2, ipCount, timeout);

            // The hosts are compared only when both averages are non-negative; otherwise fastHost
            // stays empty and Area keeps its previous value.
            if (res1.AvgTime >= 0 && res2.AvgTime >= 0)
            {
                double diff = Math.Abs(res1.AvgTime - res2.AvgTime);
                // The comparison is strict, so equal averages pick host2: averages of 30 and 30
                // choose the global host and set Area to "US".
                fastHost = res1.AvgTime < res2.AvgTime ? host1 : host2;
                if (fastHost == host1)
                {
                    SettingLoadModel.Area = "CN";
                }
                else
                {
                    SettingLoadModel.Area = "US";
                }
            }



            // An empty fastHost, left by a failed ping, also lands in the else branch and makes
            // the global host primary.
            if (fastHost == host1)
            {
                return (
                    PrimaryURL: ApiBase(true) + "/api/base/config",
                    FallbackURL: ApiBase(false) + "/api/base/config"
                );
            }
            else
            {
                return (
                   PrimaryURL: ApiBase(false) + "/api/base/config",
                    FallbackURL: ApiBase(true) + "/api/base/config"
                );
            }

        }


        /// <summary>
        /// 调取翻译
        /// </summary>
        /// <param name="text"></param>
        /// <param name="soure"></param>
        /// <param name="traget"></param>
        /// <returns></returns>
        public static async Task<string> ToTranslateAsync(string text, string soure, string traget)
        {
            // Starts empty, so an empty toTran list returns string.Empty; after failed attempts
            // with no success, it holds the fixed failure marker string.
            string translate = string.Empty;
            try
            {
                // A null toTran, left by a failed URL fetch, throws here and is caught by the
                // outer handler, which returns the marker.
                foreach (string url in SettingLoadModel.toTran)
                {
                    // A failing server (error or exception) leaves the sentinel and the next one is tried;
                    // the first that answers gives the translation.
                    try
                    {
                        // Each list entry is a base URL; the text path and query string are
                        // appended to it.
                        string requestUrl = url + "/text?app_key=YOUR_APP_KEY";
                        TouchSocket.WriteLangDebug($"ToTranslateAsync 请求: url={url} soure={soure} traget={traget} textLen={text?.Length ?? 0}");
                        string json = JsonConvert.SerializeObject(
                            new ToTranModel { text = text, source = soure, target = traget }
                        );
                        TouchSocket.WriteLangDebug("ToTranslateAsync body=" + json);
                        // 15s 超时保护
                        var httpTask = HttpHelper.DoTranslatePostAsync(requestUrl, json);
                        // Whichever task finishes first wins: if 15000 ms pass before the HTTP
                        // task completes, a TimeoutException moves on to the next URL, and the
                        // HTTP task itself is not cancelled.
                        var timeoutTask = Task.Delay(15000);
                        string httppost;
                        if (await Task.WhenAny(httpTask, timeoutTask) == httpTask)
                            httppost = await httpTask;
                        else
                            throw new TimeoutException("ToTranslateAsync timeout after 15s");
                        JObject jsonObj = JObject.Parse(httppost);
                        // Success here is errCode "0", not the "1" that IsValidResponse uses; a
                        // reply without errCode makes ToString throw, and it is handled as a
                        // failed server.
                        if (jsonObj["errCode"].ToString() == "0")
                        {
                            translate = jsonObj["data"]["text"].ToString();
                            TouchSocket.WriteLangDebug($"ToTranslateAsync 成功: resultLen={translate?.Length ?? 0}");
                            break;
                        }
                        else
                        {
                            translate = "!@#$%^&*()";
                            TouchSocket.WriteLangDebug($"ToTranslateAsync 失败: errCode={jsonObj["errCode"]}");
                        }
                    }
                    catch (Exception ex)
                    {
                        translate = "!@#$%^&*()";
                        TouchSocket.WriteLangDebug("ToTranslateAsync 异常: " + ex.GetType().Name + " - " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                translate = "!@#$%^&*()";
                TouchSocket.WriteLangDebug("ToTranslateAsync 异常: " + ex.GetType().Name + " - " + ex.Message);
            }

            return translate;

        }


        /// <summary>
        /// 获取报错信息
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<JObject> SelectErrValueAsync(string language)
        {
            string html = string.Empty;
            // Tries each URL in App.UrlList in order and stops at the first reply with errCode
            // "1".
            foreach (string url in App.UrlList)
            {
                html = await HttpHelper.Http_GetAsync(url + "/selectErr" + "?language=" + language, "Text/html;charset=UTF-8");
                if (IsValidResponse(html))
                {
                    break;
                }
            }


            // If no reply passes, the last one is parsed anyway, and a non-JSON reply throws to
            // the caller.
            return JObject.Parse(html);
        }

        /// <summary>
        /// 获取用户IP所属区域
        /// </summary>
        /// <returns></returns>
        public JObject GetIpArea()
        {
            try
            {
                // A blocking call; any failure, including an unparseable reply, returns null.
                string html = HttpHelper.Http_Get("http://ip-area.example/api/ip/index", "Text/html;charset=UTF-8");
                return JObject.Parse(html);
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Ocr服务
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>
        public async Task<JObject> GetOcrAsync(string base64)
        {

            // Base64 text uses only letters, digits, '+', '/' and '=', so concatenating it into
            // the JSON string needs no escaping.
            string json = "{\r\n  \"Text\":\" " + base64 + "\"\r\n}\r\n";
            string result = await HttpHelper.DoHttpPostAsync("http://ocr.example:8080/GoogleOcr", json);
            // Wrapping the raw reply as the value of data lets any JSON value, such as an array,
            // be parsed as a JObject.
            result = "{\"data\":" + result + "}";
            return JObject.Parse(result);


        }



        /// <summary>
        /// 获取多语言配置文件
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetLangParamAsync(string ipArea)
        {
            string html = string.Empty;
            LangJsonModel model = new LangJsonModel();
            string lang = string.Empty;

            // The request names the caller's area and a fixed system type, serialized once as the
            // body for every URL tried.
            model.sysLang = ipArea;
            model.sysType = "window";
            lang = JsonConvert.SerializeObject(model);
            // Stops at the first reply with errCode "1"; otherwise the last reply is used.
            foreach (string url in App.UrlList)
            {
                 html = await HttpHelper.DoHttpPostAsync(url + "/selectLangParam", lang);

                 if (IsValidResponse(html))
                {

                    break;
                }
            }
            // 去除可能存在的空白字符
            if (string.IsNullOrWhiteSpace(html))
                return new JObject();

            // An empty or whitespace-only reply has already been answered with an empty JObject;
            // trimming lets a reply padded with whitespace still pass the brace check.
            html = html.Trim();
            // 验证是否以{开头和}结尾
            if (html.StartsWith("{") && html.EndsWith("}"))
            {
                // Text that starts and ends with braces can still be malformed, in which case
                // Parse throws to the caller.
                return JObject.Parse(html);
            }
            else
            {
                // A reply that is not an object becomes an object with an error field instead of
                // an exception.
                return new JObject { ["error"] = "无效的JSON格式" };
            }

        }


        /// <summary>
        /// 获取登录二维码
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetLoginQRCode()
        {
            // The host follows SettingLoadModel.Area, which GetApiEndpoints sets from the ping
            // result; any value other than "CN", including one never set, selects the global host.
            string url = "";
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Accept-Language", "en");
            headers.Add("env", "ios/COM.SYSATIX.TRANSLATOR/1.1.1");
            if(SettingLoadModel.Area=="CN")
            {
                url = ApiBase(true);
            }
            else
            {
                url= ApiBase(false);
            }
            // There is no try block, so network errors or a non-JSON reply propagate to the
            // caller.
            string html = await HttpHelper.Http_GetAsync(url+ "/ist/app/scan-login/created-code?sourceCode=fdkner",
                                                   headers, "Text/html;charset=UTF-8");

            return JObject.Parse(html);
        }

        /// <summary>
        /// 判断二维码状态
        /// </summary>
        /// <param name="QRCode"></param>
        /// <returns></returns>

        public async Task<JObject> GetQRCodeState(string QRCode)
        {
            string url = "";
            QRCodeModel qrCodeModel = new QRCodeModel();
            // The QR code is sent back as JSON, with the same headers used to create it.
            qrCodeModel.qrCode = QRCode;
            string jsonstr = Newtonsoft.Json.JsonConvert.SerializeObject(qrCodeModel);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Accept-Language", "en");
            headers.Add("env", "ios/COM.SYSATIX.TRANSLATOR/1.1.1");
            if (SettingLoadModel.Area == "CN")
            {
                url = ApiBase(true);
            }
            else
            {
                url = ApiBase(false);
            }
            string html = await HttpHelper.DoHttpPostAsync(url + "/ist/app/scan-login/login-action",
                                                   jsonstr, headers);


            return JObject.Parse(html);

        }

        /// <summary>
        /// 根据二维码返回的AccessToken,获取登录状态
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetLoginToken(string accessToken)
        {
            // If MeetUrl is missing from AppSettings, the null concatenates as empty and only the
            // path remains.
            string url = System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/member/sign";
            
            
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Uses the same sign endpoint as PhoneNumLogin; here the account field carries the
            // access token and sign_type is "scan".
            LoginWebModel loginWeb = new LoginWebModel();
            loginWeb.account = accessToken;
            loginWeb.sign_type = "scan";
            string jsonstr = Newtonsoft.Json.JsonConvert.SerializeObject(loginWeb);
            string html = await HttpHelper.DoHttpPostAsync(url, jsonstr, headers);

            return JObject.Parse(html);
        }

        /// <summary>
        /// 上传Wav文件信息
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> UploadWavInfo(List<WavFileModel> wavFileModel)
        {
            string html = string.Empty;
            // The whole list is serialized as one JSON array and sent with the login token as
            // X-2FA-Code.
            html = await HttpHelper.DoHttpPostAsync(System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/file/upload/prepare", JsonConvert.SerializeObject(wavFileModel), new Dictionary<string, string>
            {

        {"X-2FA-Code", App.LoginToken},
        { "Accept-Lang", "zh" }
    });
            return JObject.Parse(html);
        }

        /// <summary>
        /// 上传Wav文件内容
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> UploadWavFile(string filePath, string url, JObject headers)
        {
            string html = string.Empty;
            // The target URL and headers come from the caller and are passed straight to the
            // upload helper.
            html = await HttpHelper.HttpUploadFile(url, filePath, headers);
            return JObject.Parse(html);
        }

        /// <summary>
        /// 获取文件转换状态
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public async Task<JObject> GetUploadFileContent(string uuid)
        {
            string html = string.Empty;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Accept-Lang", "zh");
            headers.Add("X-2FA-Code", App.LoginToken);
            // The uuid is appended to the path as is, without encoding.
            html = await HttpHelper.Http_GetAsync(System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/file/get/" + uuid,
                                                                                                   headers, "Text/html;charset=UTF-8");
            return JObject.Parse(html);
        }
        /// <summary>
        /// 手机号登录
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> PhoneNumLogin(string phoneNum, string code)
        {
            string html = string.Empty;
            string url = System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/member/sign";
            LoginWebModel loginModel = new LoginWebModel();
            loginModel.account = phoneNum;
            loginModel.password = "";
            loginModel.code = code;
            // Uses sign_type "phone" with the SMS code and an empty password.
            loginModel.sign_type = "phone";
            string jsonstr = Newtonsoft.Json.JsonConvert.SerializeObject(loginModel);
            html = await HttpHelper.DoHttpPostAsync(url, jsonstr);

            return JObject.Parse(html);

        }
        /// <summary>
        /// 获取登录验证码
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <returns></returns>
        public async Task<JObject> GetPhoneNumLoginCode(string phoneNum)
        {
            string html = string.Empty;
            string url = System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/member/sign/sms";

            // The anonymous object serializes to a body with a single account field.
            string jsonstr = Newtonsoft.Json.JsonConvert.SerializeObject(new { account = phoneNum });
            html = await HttpHelper.DoHttpPostAsync(url, jsonstr);


            return JObject.Parse(html);
        }
        /// <summary>
        /// 获取登录方式
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetLoginType()
        {
            string html = string.Empty;
            // Sent without the login token, unlike the member info and language calls.
            html = await HttpHelper.Http_GetAsync(System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/member/auth",
                                                                                               "Text/html;charset=UTF-8");
            return JObject.Parse(html);
        }

        private JObject CreateErrorResponse(string message, string errorCode)
        {
            // Gives callers the same errCode and data keys that a server reply has, so code
            // reading errCode sees "403", "PARSE_ERROR" or "SYSTEM_ERROR" instead of an exception;
            // the timestamp is local time.
            return new JObject
            {
                ["success"] = false,
                ["errCode"] = errorCode,
                ["error_message"] = message,
                ["data"] = null,
                ["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
        }

        /// <summary>
        /// 菜单中查询剩余次数
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetUsetInfoAsync()
        {

            // Failure is reported, not thrown: an empty reply becomes code "403", unparseable JSON
            // "PARSE_ERROR", and anything else "SYSTEM_ERROR". The JsonReaderException handler
            // must stay before the general one.
            try
            {
                string url = System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/member/info";

                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("X-2FA-Code", App.LoginToken);

                string html = await HttpHelper.Http_GetAsync(url, headers, "Text/html;charset=UTF-8");

                // 首先检查响应是否为空
                if (string.IsNullOrEmpty(html))
                {
                    return CreateErrorResponse("API返回空值或403错误", "403");
                }

                // 尝试解析JSON
                return JObject.Parse(html);
            }
            catch (JsonReaderException jsonEx)
            {
                // 返回一个表示解析失败的结构化错误
                return CreateErrorResponse($"JSON解析失败: {jsonEx.Message}", "PARSE_ERROR");
            }
            catch (Exception ex)
            {
                return CreateErrorResponse($"调用API异常: {ex.Message}", "SYSTEM_ERROR");
            }
        }
        /// <summary>
        /// 菜单中获取离线模型
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetOfflineLanguage(string language)
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // Only the part before the first '-' is sent, so "zh-CN" gives "zh"; a value
                // without '-' is sent whole, and a null language throws and becomes a SYSTEM_ERROR
                // object.
                headers.Add("Accept-Language", language.Split('-')[0]);
                headers.Add("X-2FA-Code", App.LoginToken);
                string url = System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/member/language";

                string html = await HttpHelper.Http_GetAsync(url, headers, "Text/html;charset=UTF-8");

                // 首先检查响应是否为空
                if (string.IsNullOrEmpty(html))
                {
                    return CreateErrorResponse("API返回空值或403错误", "403");
                }

                // 尝试解析JSON
                return JObject.Parse(html);

            }
            catch (JsonReaderException jsonEx)
            {
                // 返回一个表示解析失败的结构化错误
                return CreateErrorResponse($"JSON解析失败: {jsonEx.Message}", "PARSE_ERROR");
            }
            catch (Exception ex)
            {
                return CreateErrorResponse($"调用API异常: {ex.Message}", "SYSTEM_ERROR");
            }
        }

        /// <summary>
        /// 菜单中获取在线模型
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetOnlineLanguage(string language)
        {
            try
            {
                string html = string.Empty;
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // This call sends the language as Accept-Lang, while the offline call uses
                // Accept-Language.
                headers.Add("Accept-Lang", language.Split('-')[0]);
                headers.Add("X-2FA-Code", App.LoginToken);
                string url = System.Configuration.ConfigurationManager.AppSettings["MeetUrl"] + "/recording/lang/list";
                html = await HttpHelper.Http_GetAsync(url, headers, "Text/html;charset=UTF-8");

                // 首先检查响应是否为空
                if (string.IsNullOrEmpty(html))
                {
                    return CreateErrorResponse("API返回空值或403错误", "403");
                }

                // 尝试解析JSON
                return JObject.Parse(html);
            }
            catch (JsonReaderException jsonEx)
            {
                // 返回一个表示解析失败的结构化错误
                return CreateErrorResponse($"JSON解析失败: {jsonEx.Message}", "PARSE_ERROR");
            }
            catch (Exception ex)
            {
                return CreateErrorResponse($"调用API异常: {ex.Message}", "SYSTEM_ERROR");
            }
        }

        /// <summary>
        /// 下载地址二维码
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> GetDownQRCode()
        {
            string url = "";
            try
            {
                // The host is chosen by Area, as in the QR login calls; unlike those calls,
                // failures here return an error object.
                if (SettingLoadModel.Area == "CN")
                {
                    url = ApiBase(true);
                }
                else
                {
                    url = ApiBase(false);
                }
                string html = await HttpHelper.Http_GetAsync(url + "/ist/app/resource/qrcode/down-code",
                                                                              "Text/html;charset=UTF-8");

                return JObject.Parse(html);
            }
            catch (Exception ex)
            {
                return CreateErrorResponse($"调用API异常: {ex.Message}", "SYSTEM_ERROR");
            }
        }
    }


}
