/*
 * Carries the account, password, code and sign type fields of a login request.
 */
namespace YiTranslate.Models
{
    internal class LoginWebModel
    {
        public string account { get; set; }
        public string password { get; set; }
        public string code { get; set; }
        public string sign_type { get; set; }
    }
}
