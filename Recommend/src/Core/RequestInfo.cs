namespace Recommend.Core
{
    /// <summary>
    /// 请求信息
    /// </summary>
    public class RequestInfo
    {
        /// <summary>
        /// URL模板，取自DataType，也是ParserFactory选择解析器的依据
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// 填入URL模板的参数
        /// </summary>
        public string[] RequestParams { get; set; }

        /// <summary>
        /// 交给解析器的参数（DataContext.Param）
        /// </summary>
        public object ContextParam { get; set; }

        /// <summary>
        /// The request URL: DataType formatted with RequestParams, or DataType itself when there are
        /// no parameters.
        /// </summary>
        public override string ToString()
        {
            if (RequestParams == null)
            {
                return DataType;
            }
            return string.Format(DataType, RequestParams);
        }
    }
}
