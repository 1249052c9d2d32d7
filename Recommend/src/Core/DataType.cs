/*
 * Holds request URL templates as string constants, to be filled through composite format
 * placeholders such as {0}. Templates without placeholders are used as they stand.
 */
namespace Recommend.Core {
    public struct DataType {
        /// <summary>
        /// {0} takes a query fragment appended after act=top20.
        /// </summary>
        public const string Top20Info = "http://www.appcatalog.example/newbeslephonela/app/Getlist.php?act=top20&{0}";
        public const string ShowCase = "http://www.appcatalog.example/newbeslephonela/app/Getlist.php?act=show";
       
        public const string DetailInfo = "http://www.appcatalog.example/newbeslephonela/app/getsoftinfo.php?{0}";
        /// <summary>
        /// Same text as AppDetailInfo. {0} is the path segment after apps/.
        /// </summary>
        public const string MDetailInfo = "http://catalog.zune.net/v3.2/zh-CN/apps/{0}?clientType=WinMobile%207.1&store=Zest";

        /// <summary>
        /// Four slots: {0} is the path segment before /apps, and {1} sits directly before orderBy,
        /// so it must carry its own trailing separator. {2} and {3} follow downloadRank.
        /// </summary>
        public const string FreeAppInfo = "http://catalog.zune.net/v3.2/{0}/apps?{1}orderBy=downloadRank{2}{3}&clientType=WinMobile%207.1&store=Zest&store=";
        /// <summary>
        /// Same four slots as FreeAppInfo, but {2} and {3} come after the client type.
        /// </summary>
        public const string FreeGameInfo = "http://catalog.zune.net/v3.2/{0}/appCategories/windowsphone.games/apps?{1}orderBy=downloadRank&clientType=WinMobile%207.1{2}{3}";

        public const string TopApp = "http://www.appcatalog.example/newbeslephonela/app/softmanage.php?{0}&action=ratecount{1}";
        public const string AppDetailInfo = "http://catalog.zune.net/v3.2/zh-CN/apps/{0}?clientType=WinMobile%207.1&store=Zest";

        /// <summary>
        /// {0} is the search text and is placed raw into the query, so it needs URL escaping.
        /// Results come in chunks of 50.
        /// </summary>
        public const string Seach = "http://catalog.zune.net/v3.2/zh-CN/apps?q={0}&chunkSize=50&clientType=WinMobile%207.1&store=Zest";

        /// <summary>
        /// Five slots, in order: act, cid, start, end and rand.
        /// </summary>
        public const string Apps = "http://www.appcatalog.example/newbeslephonela/app/Getlist.php?act={0}&cid={1}&start={2}&end={3}&rand={4}";

        public const string UpDateAndActive = "http://www.appcatalog.example/newbeslephonela/app/updateNotice.php?version={0}&phoneid={1}&channelid={2}";
        #region 星评

        public const string QuavaLixItem="http://www.appcatalog.example/plus/getpingce.php";
        /// <summary>
        /// {0} is the id query value.
        /// </summary>
        public const string QuavaLixComment = "http://www.appcatalog.example/plus/pingce_no.php?id={0}";
        public const string QuavaLixSubject="http://www.appcatalog.example/newbeslephonela/app/GetTopic.php?act=gettopic";
        /// <summary>
        /// {0} is the tid query value.
        /// </summary>
        public const string QuavaLixSubjectContent = "http://www.appcatalog.example/newbeslephonela/app/GetTopic.php?act=getapp&tid={0}";
        #endregion
    }
}
