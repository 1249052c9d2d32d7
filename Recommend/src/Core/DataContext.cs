/*
 * Carries one parse job: the input text goes in as Context, an optional Param rides along, and a
 * parser fills either Result or Exception, so callers check Exception before reading Result.
 */
using System;
using System.Windows;
namespace Recommend.Core
{
    /// <summary>
    /// 数据上下文
    /// </summary>
    public class DataContext
    {
        /// <summary>
        /// 上下文,准备对这些上下文进行操作（xml字符串）
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// 处理后的结果（ObservableCollection）
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// 处理过程中的参数（当时是一个集合）
        /// </summary>
        public object Param { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public ParserException Exception { get; set; }

        public DataContext(string context)
        {
            this.Context = context;
        }

        /// <summary>
        /// With the one-argument constructor Param stays null.
        /// </summary>
        public DataContext(string context, object param)
        {
            this.Context = context;
            this.Param = param;
        }
    }
}
