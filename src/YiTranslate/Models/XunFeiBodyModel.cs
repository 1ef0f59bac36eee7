/*
 * Shapes a JSON request body as three nested objects. Common holds app_id, business holds the from
 * and to language codes, and data holds the text.
 */
using System.Linq;

namespace YiTranslate
{
    /// <summary>
    /// 讯飞接口Json公用参数
    /// </summary>
    public class XunFeiBodyModel
    {
        public Common common { get; set; } = null!;
        public Business business { get; set; } = null!;
        public Data data { get; set; } = null!;


        public class Common
        {
            public string app_id { get; set; } = null!;
        }
        public class Business
        {
            public string from { get; set; } = null!;
            public string to { get; set; } = null!;
        }
        public class Data
        {
            public string text { get; set; } = null!;
        }
    }
}
