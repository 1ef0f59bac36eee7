/*
 * Message-only exception type for an interface reply that reports failure.
 */
using System;

namespace YiTranslate
{
    /// <summary>
    /// 接口返回失败
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message) { }
    }
}
