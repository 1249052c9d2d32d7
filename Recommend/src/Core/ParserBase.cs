/*
 * Subclasses read context.Context and report back through Result or Exception on the same object,
 * since Parse returns nothing.
 */
using System.Windows;
namespace Recommend.Core
{
    /// <summary>
    /// 解析器基类
    /// </summary>
    public abstract class ParserBase
    {
        public abstract void Parse(DataContext context);
    }
}
