using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace YiTranslate
{
    /// <summary>
    /// 从SettingLoad里拆分成数据结构类
    /// </summary>
    internal class SettingLoadModel
    {
        /// <summary>
        /// Every member is static, so the whole process shares one copy of these settings. The
        /// arrays stay null until assigned, and indexing them earlier throws.
        /// </summary>
        public static LanguageRecoModel[] langRecoJson;

        /// <summary>
        /// Null until assigned, like the array above.
        /// </summary>
        public static OnnxUrlModel[] OnnxConfigJson;

        /// <summary> 选择的语言值  0：中文设置  1：英文设置 </summary>
        public static int ViewLang { get; set; }

        /// <summary>
        /// LoginToken（在线登录）
        /// </summary>
        public static string LoginToken { get; set; } = null!;

        /// <summary>
        /// 用户ID
        /// </summary>
        public static string UserId { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的语言
        /// </summary>
        public static string Language { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的语言的index值
        /// </summary>
        public static int Language_Index { get; set; }

        /// <summary>
        /// 卡片界面各选项选择设置的语言
        /// </summary>
        public static string UserSetting { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的设置语言的index值
        /// </summary>
        public static int UserSetting_Index { get; set; }

        /// <summary>
        /// 卡片界面各选项选择的自动语言类型Index值
        /// </summary>
        public static int Auto_Index { get; set; }

        /// <summary>
        /// 卡片界面各选项选择的语音语言
        /// </summary>
        public static string VoiceSetting { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的语音语言的index值
        /// </summary>
        public static int VoiceSetting_Index { get; set; }

        /// <summary>
        /// 卡片界面各选项选择的源语言
        /// </summary>
        public static string FromLan { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的源语言的index值
        /// </summary>
        public static int FromLan_Index { get; set; }

        /// <summary>
        /// 卡片界面各选项选择的界面语言
        /// </summary>
        public static string SpeechLan { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的界面语言的index值
        /// </summary>
        public static int SpeechLan_Index { get; set; }

        /// <summary>
        /// 卡片界面各选项选择的目标语言
        /// </summary>
        public static string ToLan { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的目标语言的index值
        /// </summary>
        public static int ToLan_Index { get; set; }

        /// <summary>
        /// 地区
        /// </summary>
        public static string Area { get; set; } = null!;

        /// <summary>
        /// 卡片界面各选项选择的源语言的位置
        /// </summary>
        public static int LanSeq { get; set; }

        /// <summary>
        /// 卡片界面各选项选择的目标语言的位置
        /// </summary>
        public static int TranSeq { get; set; }

        /// <summary>
        /// 相关语言参数
        /// </summary>
        public static JObject LangParams { get; set; } = null!;

        /// <summary>
        /// 公司接口语言识别代码
        /// </summary>
        public static string companyListenCode { get; set; } = null!;

        /// <summary>
        /// 讯飞接口中文识别代码
        /// </summary>
        public static string xfListenCode { get; set; } = null!;

        /// <summary>
        /// 微软接口语言识别代码
        /// </summary>
        public static string wrListenCode { get; set; } = null!;

        /// <summary>
        /// 谷歌接口语言识别代码
        /// </summary>
        public static string googleListenCode { get; set; } = null!;

        /// <summary>
        /// 公司接口翻译代码（源语言）
        /// </summary>
        public static string xfTranslateCode_from { get; set; } = null!;

        /// <summary>
        /// 微软接口翻译代码（源语言）
        /// </summary>
        public static string wrTranslateCode_from { get; set; } = null!;

        /// <summary>
        /// 咸牛AI通用翻译接口代码（源语言）
        /// </summary>
        public static string xianiuCode_from { get; set; } = null!;

        /// <summary>
        /// Google翻译代码（源语言）
        /// </summary>
        public static string googleTranslateCode_from { get; set; } = null!;

        /// <summary>
        /// 公司接口翻译代码
        /// </summary>
        public static string companyTranslateCode_from { get; set; } = null!;

        /// <summary>
        /// 公司接口翻译代码（目标语言）
        /// </summary>
        public static string companyTranslateCode_to { get; set; } = null!;

        /// <summary>
        /// 讯飞接口翻译代码（目标语言）
        /// </summary>
        public static string xfTranslateCode_to { get; set; } = null!;

        /// <summary>
        /// 微软接口翻译代码（目标语言）
        /// </summary>
        public static string wrTranslateCode_to { get; set; } = null!;

        /// <summary>
        /// 咸牛AI翻译代码（目标语言）
        /// </summary>
        public static string xianiuCode_to { get; set; } = null!;

        /// <summary>
        /// Google翻译代码（目标语言）
        /// </summary>
        public static string googleTranslateCode_to { get; set; } = null!;

        /// <summary>
        /// 朗读开关
        /// </summary>
        public static bool SpeechToTranOFF { get; set; }

        /// <summary>
        /// 接口内容Json对象（确保丰富的配置）
        /// </summary>
        public static JObject InterfaceContent { get; set; } = null!;

        /// <summary>
        /// null! only silences the nullable warning; the value is still null until something
        /// assigns it.
        /// </summary>
        public static string version { get; set; } = null!;
        /// <summary>
        /// The lists start as null, not as empty lists, so Add or foreach before assignment throws
        /// a NullReferenceException.
        /// </summary>
        public static List<string> toSpeech { get; set; } = null!;
        /// <summary>
        /// Same rule as toSpeech: assign a list before use.
        /// </summary>
        public static List<string> toTran { get; set; } = null!;

        /// <summary>
        /// 最后输入设备代码
        /// </summary>
        public static string lastDevCode { get; set; } = null!;


        /// <summary>
        /// 互动投屏
        /// </summary>
        public static int DesktopExe { get; set; }


        /// <summary>
        /// 隐私护航模式
        /// </summary>
        public static bool ScreenHide { get; set; }

        /// <summary>
        /// 全局窗口激活快捷键
        /// </summary>
        public static string WindowKey { get; set; } = null!;

        /// <summary>
        /// 全局获取语篇快捷键
        /// </summary>
        public static string HotKey { get; set; } = null!;

        /// <summary>
        /// Anyone can read this value, but the internal setter means only this assembly can assign
        /// it.
        /// </summary>
        public static string ComboxLanguage { get; internal set; } = null!;
    }
}
