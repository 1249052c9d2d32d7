/*
 * Exception type carrying only a message, which the parsers set on DataContext when a server reply
 * can't be read.
 */
using System;

namespace Recommend.Core
{
    /// <summary>
    /// 解析服务器返回内容时的错误
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException(string message)
            : base(message)
        {
        }
    }
}
