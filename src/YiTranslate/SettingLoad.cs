/*
 * Moves user preferences between the persisted application settings and static fields on
 * SettingLoadModel and App. SettingLoading copies the stored values in, and SettingSave copies
 * them back and persists them with Save. Two shortcut indexes and two voice key strings live in
 * static properties whose setters raise OnStaticDataChanged or OnStaticDataChangedKey, so
 * listeners learn of changes made during loading as well as later ones. The other static helpers
 * turn a language name or code into a numeric index or a canonical culture code, and a list index
 * into a letter key or modifier text. GetUrlLoadingAsync fetches the translation and speech
 * service URL lists.
 */
using log4net;
using System;
using System.Windows.Input;

namespace YiTranslate
{
    /// <summary>
    /// 用户路径快捷键数据加载
    /// </summary>

    class SettingLoad
    {
        //加载配置
        public void SettingLoading()
        {
            // Language and ComboxLanguage both start from the same stored Language value.
            SettingLoadModel.Language = Properties.Settings.Default.Language;
            SettingLoadModel.ComboxLanguage = Properties.Settings.Default.Language;
            SettingLoadModel.Language_Index = Properties.Settings.Default.Language_Index;
            // These go through the property setters, so OnStaticDataChanged and
            // OnStaticDataChangedKey already fire during loading; OcrKeyItem must be set before
            // WindowKey is derived from it below.
            OcrKeyItem = Properties.Settings.Default.WindowKey_Index;
            OcrLetKeyItem = Properties.Settings.Default.HotKey_Index;
            SettingLoadModel.UserSetting = Properties.Settings.Default.UserSetting;
            SettingLoadModel.UserSetting_Index = Properties.Settings.Default.UserSetting_Index;
            SettingLoadModel.VoiceSetting = Properties.Settings.Default.VoiceSetting;
            SettingLoadModel.VoiceSetting_Index = Properties.Settings.Default.VoiceSetting_Index;
            SettingLoadModel.FromLan = Properties.Settings.Default.FromLan;
            SettingLoadModel.FromLan_Index = Properties.Settings.Default.FromLan_Index;
            SettingLoadModel.SpeechLan = Properties.Settings.Default.SpeechLan;
            SettingLoadModel.SpeechLan_Index = Properties.Settings.Default.SpeechLan_Index;
            SettingLoadModel.ToLan = Properties.Settings.Default.ToLan;
            SettingLoadModel.ToLan_Index = Properties.Settings.Default.ToLan_Index;
            SettingLoadModel.Auto_Index = Properties.Settings.Default.Auto_Index;
            SettingLoadModel.DesktopExe = Properties.Settings.Default.Desktop_Exe;
            SettingLoadModel.ScreenHide = Properties.Settings.Default.Screen_hide;
            // The WindowKey text is recomputed from the stored index rather than read back; for
            // example, index 1 gives "Ctrl+Alt". SettingSave writes the WindowKey string itself.
            SettingLoadModel.WindowKey = GetWindowKeyText(OcrKeyItem);
            SettingLoadModel.HotKey = Properties.Settings.Default.HotKey;
            // The token loaded here is what WebServices sends as X-2FA-Code in its member,
            // language and upload requests.
            App.LoginToken = Properties.Settings.Default.Login_Token;
            // The version always reflects the running assembly, not the stored value; SettingSave
            // then writes this value into the settings.
            SettingLoadModel.version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
 
            // Setting VoiceLetKeyItem raises OnStaticDataChangedKey, and VoiceWinKeyItem below
            // raises OnStaticDataChanged, the same events the shortcut indexes use.
            VoiceLetKeyItem = Properties.Settings.Default.VoiceLetKey;
            SettingLoadModel.ViewLang = Properties.Settings.Default.View_Lang;
            SettingLoadModel.lastDevCode = Properties.Settings.Default.Last_DevCode;

            VoiceWinKeyItem = Properties.Settings.Default.VoiceWinKey;
        }

        /// <summary>
        /// 修改配置文件
        /// </summary>
        public static void SettingSave()
        {
            // Copies the in-memory values back field by field; nothing reaches disk until Save at
            // the end, so a value changed after this call stays unsaved until the next call.
            Properties.Settings.Default.WindowKey = SettingLoadModel.WindowKey;
            Properties.Settings.Default.HotKey = SettingLoadModel.HotKey;
            Properties.Settings.Default.Language = SettingLoadModel.Language;
            Properties.Settings.Default.Language_Index = SettingLoadModel.Language_Index;
            // The shortcut indexes come from the static properties, not from SettingLoadModel.
            Properties.Settings.Default.WindowKey_Index = OcrKeyItem;
            Properties.Settings.Default.HotKey_Index = OcrLetKeyItem;
            Properties.Settings.Default.UserSetting = SettingLoadModel.UserSetting;
            Properties.Settings.Default.UserSetting_Index = SettingLoadModel.UserSetting_Index;
            Properties.Settings.Default.VoiceSetting = SettingLoadModel.VoiceSetting;
            Properties.Settings.Default.VoiceSetting_Index = SettingLoadModel.VoiceSetting_Index;
            Properties.Settings.Default.FromLan = SettingLoadModel.FromLan;
            Properties.Settings.Default.FromLan_Index = SettingLoadModel.FromLan_Index;
            Properties.Settings.Default.SpeechLan = SettingLoadModel.SpeechLan;
            Properties.Settings.Default.SpeechLan_Index = SettingLoadModel.SpeechLan_Index;
            Properties.Settings.Default.ToLan = SettingLoadModel.ToLan;
            Properties.Settings.Default.ToLan_Index = SettingLoadModel.ToLan_Index;
            // The version written here is the assembly version set by SettingLoading; if
            // SettingLoading has not run, whatever SettingLoadModel.version holds is saved.
            Properties.Settings.Default.version = SettingLoadModel.version;
            Properties.Settings.Default.Auto_Index = SettingLoadModel.Auto_Index;
            Properties.Settings.Default.Last_DevCode = SettingLoadModel.lastDevCode;
            Properties.Settings.Default.Desktop_Exe = SettingLoadModel.DesktopExe;
            // The login token is persisted with the other settings, so a token obtained after
            // login survives a restart only once SettingSave has run.
            Properties.Settings.Default.Login_Token = App.LoginToken;
            Properties.Settings.Default.View_Lang = SettingLoadModel.ViewLang;
            Properties.Settings.Default.Screen_hide = SettingLoadModel.ScreenHide;
            // Save persists all the assignments above.
            Properties.Settings.Default.Save();


        }

        /// <summary>
        /// 根据配置文件的名称枚举区分目前程序中的语言配置
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static int SearchLanguage(string language)
        {
            // Maps a display name, short code or culture code to the program's language index,
            // with each group of aliases sharing one number; for example, "fr", "fr-FR" and
            // "Français" all give 12. Matching is exact and case-sensitive, so "EN" falls to the
            // default.
            int lag;
            // A null string matches no case label, so it also reaches default without throwing.
            switch (language)
            {
                case "عربي":
                case "ar-AE":
                case "ar":
                    lag = 3;
                    break;
                case "de-DE":
                case "de":
                case "Deutsch":
                    lag = 19;
                    break;
                case "en-US":
                case "en":
                case "English":
                    lag = 5;
                    break;
                case "es-ES":
                case "es":
                case "español":
                    lag = 7;
                    break;
                case "fr-FR":
                case "fr":
                case "Français":
                    lag = 12;
                    break;
                case "it-IT":
                case "it":
                case "Italiano":
                    lag = 6;
                    break;
                case "ja-JP":
                case "日本":
                case "ja":
                    lag = 4;
                    break;
                case "대한민국":
                case "ko-KR":
                case "ko":
                    lag = 9;
                    break;
                case "pl-PL":
                case "pl":
                case "Polski":
                    lag = 13;
                    break;
                case "ru-RU":
                case "ru":
                case "Русский":
                    lag = 11;
                    break;
                case "th-TH":
                case "th":
                case "แบบไทย":
                    lag = 10;
                    break;
                case "vi-VN":
                case "vi":
                case "Tiếng Việt":
                    lag = 2;
                    break;
                case "中文简体":
                case "zh-CN":
                case "zh":
                    lag = 1;
                    break;
                case "中文繁體":
                case "zh-HK":
                case "zh-Hant":
                    lag = 8;
                    break;
                case "MN":
                case "Mongolian":
                    lag = 14;
                    break;
                case "TR":
                case "Turkish":
                    lag = 15;
                    break;
                case "Dutch":
                case "NL":
                    lag = 16;
                    break;
                case "ID":
                case "Indonesian":
                    lag = 17;
                    break;
                case "PT-BR":
                case "PT":
                case "Portuguese":
                    lag = 18;
                    break;
                // Unknown input gives 1, the same index as the simplified Chinese aliases.
                default:
                    lag = 1; break;
            }

            return lag;
        }

        /// <summary>
        /// 根据配置文件的名称枚举区分目前程序中的语言配置
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static string SearchLanguageToCombox(string language)
        {
            // Uses the same alias groups as SearchLanguage but returns one canonical code per
            // group; for example, "pl" becomes "pl-PL". A language added to one switch needs the
            // same group in the other to keep index and code consistent.
            string lag;
            switch (language)
            {
                case "عربي":
                case "ar-AE":
                case "ar":
                    lag = "ar-AE";
                    break;
                case "de-DE":
                case "de":
                case "Deutsch":
                    lag = "de-DE";
                    break;
                case "en-US":
                case "en":
                case "English":
                    lag = "en-US";
                    break;
                case "es-ES":
                case "es":
                case "español":
                    lag = "es-ES";
                    break;
                case "fr-FR":
                case "fr":
                case "Français":
                    lag = "fr-FR";
                    break;
                case "it-IT":
                case "it":
                case "Italiano":
                    lag = "it-IT";
                    break;
                case "ja-JP":
                case "日本":
                case "ja":
                    lag = "ja-JP";
                    break;
                case "대한민국":
                case "ko-KR":
                case "ko":
                    lag = "ko-KR";
                    break;
                case "pl-PL":
                case "pl":
                case "Polski":
                    lag = "pl-PL";
                    break;
                case "ru-RU":
                case "ru":
                case "Русский":
                    lag = "ru-RU";
                    break;
                case "th-TH":
                case "th":
                case "แบบไทย":
                    lag = "th-TH";
                    break;
                case "vi-VN":
                case "vi":
                case "Tiếng Việt":
                    lag = "vi-VN";
                    break;
                case "中文简体":
                case "zh-CN":
                case "zh":
                    // This group maps to the bare "zh" rather than to "zh-CN".
                    lag = "zh";
                    break;
                case "中文繁體":
                case "zh-HK":
                case "zh-Hant":
                    lag = "zh-HK";
                    break;
                case "MN":
                case "Mongolian":
                    lag = "MN";
                    break;
                case "TR":
                case "Turkish":
                    lag = "TR";
                    break;
                case "Dutch":
                case "NL":
                    lag = "NL";
                    break;
                case "ID":
                case "Indonesian":
                    lag = "ID";
                    break;
                case "PT-BR":
                case "PT":
                case "Portuguese":
                    // "PT" and "Portuguese" both normalize to "PT-BR".
                    lag = "PT-BR";
                    break;
                default:
                    // Unknown or null input falls back to "zh", matching SearchLanguage's default
                    // index 1.
                    lag = "zh"; break;
            }

            return lag;
        }




        public async System.Threading.Tasks.Task GetUrlLoadingAsync()
        {
            // The two fetches run one after the other. Each pings the API hosts and posts a
            // request through GetBusinessUrlAsync, and a failure leaves the corresponding list
            // null instead of throwing.
            SettingLoadModel.toTran = await WebServices.GetBusinessUrlAsync(
                new GetBusinessModel() { symbol = "f-trans", category = "uri", project = "win", platform = "AI-Model" });

            // The speech list is requested with the same fields; only the symbol differs.
            SettingLoadModel.toSpeech = await WebServices.GetBusinessUrlAsync(
                new GetBusinessModel() { symbol = "f-stt", category = "uri", project = "win", platform = "AI-Model" });
        }



        //快捷键赋值
        public static Key GetHotKey(int index)
        {
            // Indexes 0 to 25 map in order to the letters A to Z; for example, 2 gives Key.C and
            // 25 gives Key.Z.
            switch (index)
            {
                case 0:
                    return Key.A;
                case 1:
                    return Key.B;
                case 2:
                    return Key.C;
                case 3:
                    return Key.D;
                case 4:
                    return Key.E;
                case 5:
                    return Key.F;
                case 6:
                    return Key.G;
                case 7:
                    return Key.H;
                case 8:
                    return Key.I;
                case 9:
                    return Key.J;
                case 10:
                    return Key.K;
                case 11:
                    return Key.L;
                case 12:
                    return Key.M;
                case 13:
                    return Key.N;
                case 14:
                    return Key.O;
                case 15:
                    return Key.P;
                case 16:
                    return Key.Q;
                case 17:
                    return Key.R;
                case 18:
                    return Key.S;
                case 19:
                    return Key.T;
                case 20:
                    return Key.U;
                case 21:
                    return Key.V;
                case 22:
                    return Key.W;
                case 23:
                    return Key.X;
                case 24:
                    return Key.Y;
                case 25:
                    return Key.Z;

            }
            // Any other index, including a negative one, gives Key.None.
            return Key.None;
        }

        public static string GetWindowKeyText(int index)
        {
            // Turns a modifier index into display text: 0 is "Ctrl+Shift", 1 is "Ctrl+Alt", and 2
            // or any other value is "Ctrl".
            switch (index)
            {
                case 0:
                    return "Ctrl+Shift";
                case 1:
                    return "Ctrl+Alt";
                case 2:
                    return "Ctrl";
            }
            return "Ctrl";
        }

        /// <summary>
        /// Shared by OcrKeyItem and VoiceWinKeyItem, so a subscriber cannot tell which of them
        /// changed.
        /// </summary>
        public static event EventHandler OnStaticDataChanged;
        /// <summary>
        /// Starts at 0, which is "Ctrl+Shift", until SettingLoading assigns the stored index.
        /// </summary>
        private static int ocrKeyItem = 0;
        public static int OcrKeyItem
        {
            get { return ocrKeyItem; }
            set
            {
                // The event fires on every assignment, even when the new value equals the old one.
                ocrKeyItem = value;
                //顺延是设计出来通知静态属性值发生变化的事件
                if (OnStaticDataChanged != null)
                {
                    // The sender is null because the property is static.
                    OnStaticDataChanged(null, EventArgs.Empty);

                }
            }
        }
        /// <summary>
        /// Shared by OcrLetKeyItem and VoiceLetKeyItem.
        /// </summary>
        public static event EventHandler OnStaticDataChangedKey;
        private static int ocrLetKeyItem = 0;
        /// <summary>
        /// Holds the selected letter index, which SettingSave writes as HotKey_Index; assign
        /// through this property rather than the field so listeners are notified.
        /// </summary>
        public static int OcrLetKeyItem
        {
            get { return ocrLetKeyItem; }
            set
            {
                ocrLetKeyItem = value;
                //顺延是设计出来通知静态属性值发生变化的事件
                if (OnStaticDataChangedKey != null)
                {
                    OnStaticDataChangedKey(null, EventArgs.Empty);
                }
            }
        }





        /// <summary>
        /// Backing storage for VoiceWinKeyItem; assigning it directly changes the value without
        /// raising any event.
        /// </summary>
        public static string voiceWinKey
        {
            set;
            get;
        }
        public static string VoiceWinKeyItem
        {
            get { return voiceWinKey; }
            set
            {
                voiceWinKey = value;
                //顺延是设计出来通知静态属性值发生变化的事件
                if (OnStaticDataChanged != null)
                {
                    OnStaticDataChanged(null, EventArgs.Empty);

                }
            }
        }
        /// <summary>
        /// A plain property: changing it raises no event.
        /// </summary>
        public static int VoiceWinKeyIndex
        {
            set;
            get;
        }

        /// <summary>
        /// Backing storage for VoiceLetKeyItem; setting it directly is likewise silent.
        /// </summary>
        public static string voiceLetKey
        {
            set;
            get;
        }

        public static string VoiceLetKeyItem
        {
            get { return voiceLetKey; }
            set
            {
                voiceLetKey = value;
                //顺延是设计出来通知静态属性值发生变化的事件
                if (OnStaticDataChangedKey != null)
                {
                    OnStaticDataChangedKey(null, EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Also a plain property with no change notification.
        /// </summary>
        public static int VoiceLetKeyIndex
        {
            set;
            get;
        }

    }

}
