using System;
using Recommend.Core.Parsers;

namespace Recommend.Core
{
    /// <summary>
    /// 解析器工厂
    /// </summary>
    public static class ParserFactory
    {
        /// <summary>
        /// Picks the parser by the request's URL template, one of the DataType constants. The list
        /// type given to Top20InfoParser is the type a vote for such an app sends.
        /// </summary>
        public static ParserBase Create(string dataType)
        {
            switch (dataType)
            {
                case DataType.Top20Info:
                    return new Top20InfoParser(true, "top20");
                case DataType.ShowCase:
                    return new ShowCaseParser();
                case DataType.DetailInfo:
                    return new AppDetailsInfoParser();
                // AppDetailInfo is the same URL as MDetailInfo.
                case DataType.MDetailInfo:
                    return new MAppDetailsInfoParser();
                case DataType.FreeAppInfo:
                case DataType.FreeGameInfo:
                    return new AppInfoParser(false);
                case DataType.Seach:
                    return new AppInfoParser(true);
                case DataType.TopApp:
                    return new TopAppParser();
                case DataType.Apps:
                    return new Top20InfoParser(false, "list");
                case DataType.UpDateAndActive:
                    return new UpDateAndActiveParser();
                case DataType.QuavaLixItem:
                    return new QuavaLixItemParser();
                case DataType.QuavaLixComment:
                    return new QuavaLixCommentParser();
                case DataType.QuavaLixSubject:
                    return new QuavaLixSubjectParser();
                case DataType.QuavaLixSubjectContent:
                    return new QuavalixSubjectItemParser();
                default:
                    throw new ArgumentException("没有此类型的解析器：" + dataType);
            }
        }
    }
}
