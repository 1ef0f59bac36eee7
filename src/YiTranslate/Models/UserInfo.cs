/*
 * Plain record of a user's id, name, email and creation time.
 */
using System;

namespace YiTranslate
{
    /// <summary>
    /// 返回给网页的用户信息
    /// </summary>
    public class UserInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
