using System;

namespace Recommend.Core
{
    /// <summary>
    /// 请求回调参数：成功时Result为解析结果，失败时Exception为解析错误
    /// </summary>
    public class CallBackArgs<T>
    {
        /// <summary>
        /// 解析结果
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// 错误信息，成功时为null
        /// </summary>
        public Exception Exception { get; set; }
    }
}
