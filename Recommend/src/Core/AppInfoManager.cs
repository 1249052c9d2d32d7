/*
 * Builds server and catalog requests for app lists, details, reviews, subjects, search, votes and
 * update checks, and delivers parsed results through callbacks. Each request method fills a
 * RequestInfo with a DataType and positional string parameters and hands it to GetDataContext.
 * GetDataContext downloads the text with WebClient and parses it on a thread-pool thread with the
 * parser that ParserFactory picks for the DataType. It then posts the result or parse error back
 * to the SynchronizationContext captured when the manager was constructed. A failed download never
 * reaches the callback; it is reported only through the static RequestError event.
 */
namespace Recommend.Core
{
    using System;
    using System.Net;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.Threading;

    using Recommend.Data;

    public class AppInfoManager
    {
        static public event EventHandler<RequestErrorEventArgs> RequestError;
        /// <summary>
        /// Captured in the constructor. Construct the manager on a thread that has a
        /// SynchronizationContext, such as the UI thread, since every callback is posted to it.
        /// </summary>
        SynchronizationContext _syncContext;

        public AppInfoManager()
        {
            _syncContext = SynchronizationContext.Current;
        }

        public void GetShowCase(Action<CallBackArgs<AppItemInfo>> callBack)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.ShowCase;
            // Random.Next(0, 99) yields 0 to 98 and is sent as the only parameter, so repeated
            // calls usually produce different request strings.
            int rand = new Random().Next(0, 99);
            info.RequestParams = new string[] { rand.ToString() };
            GetDataContext(info, callBack);
        }


        /// <summary>
        /// 获取评测
        /// </summary>
        /// <param name="callBack"></param>
        public void GetQuavaLixComment(Action<CallBackArgs<QuavaLixItemInfo>> callBack, QuavaLixItemInfo item)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.QuavaLixComment;
            // ArticleID is the only request parameter; the whole item is handed to the parser as
            // ContextParam through DataContext.
            info.RequestParams = new string[] { item.ArticleID };
            info.ContextParam = item;
            GetDataContext(info, callBack);
        }


        /// <summary>
        /// 从微软ZUNE AppInfo获取免费应用列表
        /// </summary>
        /// <param name="callBack">返回CallBackArgs<AppItemInfoList></param>
        /// <param name="type">应用或游戏</param>
        /// <param name="lang">如果请求游戏，那么语言应该设置为zh-CN，apps的列表不受语言影响</param>
        /// <param name="size"></param>
        /// <param name="nextcode"></param>
        public void GetFreeAppInfoList(Action<CallBackArgs<AppItemInfoList>> callBack, string type, string lang, int size = 10, string nextcode = "")
        {
            RequestInfo info = new RequestInfo();
            // The check ignores case, so "Apps" or "APPS" selects the app list. Any other value
            // selects games and forces lang to zh-CN. type must be non-null.
            if (type.ToLower() == "apps")
                info.DataType = DataType.FreeAppInfo;
            else
            {
                info.DataType = DataType.FreeGameInfo;
                lang = "zh-CN";
            }
            // A non-empty nextcode gets a trailing "&". With nextcode "abc" and size 10 the
            // parameters are { lang, "abc&", "&cost=free", "&chunkSize=10" }.
            if (nextcode != string.Empty)
                nextcode += "&";
            info.RequestParams = new string[] { lang, nextcode, "&cost=free", "&chunkSize=" + size };
            GetDataContext<AppItemInfoList>(info, callBack);
        }


        /// <summary>
        /// 获取升级动态
        /// </summary>
        /// <param name="callBack"></param>
        public void GetUpDateAndActive(Action<CallBackArgs<UpDateAndActiveInfo>> callBack, string version, string phoneID, string x)
        {
            Debug.WriteLine(version);
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.UpDateAndActive;
            info.RequestParams = new string[] { version, phoneID, x };
            GetDataContext(info, callBack);
        }


        /// <summary>
        /// 从服务器获取精品软件列表
        /// </summary>
        /// <param name="callBack"></param>
        public void GetList(Action<CallBackArgs<AppItemInfoList>> callBack, string act, string cid, int start, int end)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.Apps;
            int rand = new Random().Next(0, 99);
            // Parameters are positional, in this order: act, cid, start, end, then a random value
            // from 0 to 98.
            info.RequestParams = new string[] { act, cid, start.ToString(), end.ToString(), rand.ToString() };
            GetDataContext(info, callBack);
        }

        /// <summary>
        /// 从服务器获取前二十精品
        /// </summary>
        /// <param name="callBack"></param>
        public void GetTop20List(Action<CallBackArgs<AppItemInfoList>> callBack)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.Top20Info;
            int rand = new Random().Next(0, 99);
            info.RequestParams = new string[] { rand.ToString() };
            GetDataContext(info, callBack);
        }

        /// <summary>
        /// 根据APPID从服务器获取应用详细信息
        /// 根据APPID从ZUNE获取应用详细信息
        /// http://catalog.zune.net/v3.2/zh-CN/apps/{0}?clientType=WinMobile%207.1&store=Zest
        /// </summary>
        /// <param name="callBack"></param>
        /// <param name="item"></param>
        public void GetDetailInfo(Action<CallBackArgs<AppItemInfo>> callBack, AppItemInfo item)
        {
            RequestInfo info = new RequestInfo();
            // A Praise of -1 selects the MDetailInfo request with the bare AppID, where null
            // becomes empty. Any other value selects DetailInfo with an "&softid=" prefixed
            // parameter. Either way the item is passed on as ContextParam.
            if (item.Praise != -1)
            {
                info.DataType = DataType.DetailInfo;
                info.RequestParams = new string[] { "&softid=" + item.AppID };
            }
            else
            {
                info.DataType = DataType.MDetailInfo;
                info.RequestParams = new string[] { item.AppID ?? "" };
            }
            info.ContextParam = item;
            GetDataContext(info, callBack);
        }

        /// <summary>
        /// 从服务器获取评测列表
        /// </summary>
        /// <param name="callBack"></param>
        public void GetQuavaLixItemList(Action<CallBackArgs<ObservableCollection<QuavaLixItemInfo>>> callBack)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.QuavaLixItem;
            GetDataContext(info, callBack);
        }

        /// <summary>
        /// 从ZUNE搜寻应用
        /// http://catalog.zune.net/v3.2/zh-CN/apps?q={0}&chunkSize=50&clientType=WinMobile%207.1&store=Zest
        /// </summary>
        /// <param name="callBack"></param>
        /// <param name="key"></param>
        public void SeachAppInfo(Action<CallBackArgs<AppItemInfoList>> callBack, string key)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.Seach;
            // The search key is URL-encoded before it goes into the request.
            info.RequestParams = new string[] { HttpUtility.UrlEncode(key) };
            GetDataContext(info, callBack);
        }

        /// <summary>
        ///  顶和踩
        /// </summary>
        /// <param name="callBack"></param>
        /// <param name="softID"></param>
        /// <param name="topType"></param>
        public void TopApp(Action<CallBackArgs<bool>> callBack, string softID, string topType)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.TopApp;
            // Both parameters carry their own "&name=" prefixes, unlike the bare values used by
            // the subject and review requests.
            info.RequestParams = new string[] { "&softid=" + softID, "&type=" + topType };
            GetDataContext(info, callBack);
        }

        /// <summary>
        /// 获取主题列表
        /// </summary>
        public void GetQuavaLixSubject(Action<CallBackArgs<ObservableCollection<QuavaLixSubjectItem>>> callBack)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.QuavaLixSubject;
            GetDataContext(info, callBack);
        }

        /// <summary>
        /// 根据主题ID获取软件列表
        /// </summary>
        public void GetQuavaLixSubjectItem(Action<CallBackArgs<AppItemInfoList>> callBack, string id)
        {
            RequestInfo info = new RequestInfo();
            info.DataType = DataType.QuavaLixSubjectContent;
            info.RequestParams = new string[] { id };
            GetDataContext(info, callBack);
        }

        private void GetDataContext<T>(RequestInfo info, Action<CallBackArgs<T>> callBack)
        {
            // A new WebClient per request, so concurrent calls share only the captured context and
            // the static event.
            var client = new WebClient();
            client.DownloadStringCompleted += (s, e) =>
            {
                if (e.Error == null)
                {
                    // Parsing is moved onto the thread pool; only the final callback returns to
                    // the captured context.
                    ThreadPool.QueueUserWorkItem((threadargs) =>
                        {
                            // DataContext carries the downloaded text and the request's
                            // ContextParam into the parser, and holds its Result and Exception
                            // afterwards.
                            var context = new DataContext(e.Result, info.ContextParam);
                            ParserBase parser = ParserFactory.Create(info.DataType);
                            try
                            {
                                parser.Parse(context);
                            }
                            catch (Exception ex)
                            {
                                // A parser that throws reports through the callback like any
                                // other parse error.
                                context.Exception = new ParserException(ex.Message);
                            }
                            // With a null callback the response is still parsed, but nothing is
                            // posted.
                            if (null != callBack)
                            {
                                _syncContext.Post(o =>
                                {
                                    if (null == context.Exception)
                                    {
                                        CallBackArgs<T> args = new CallBackArgs<T>();
                                        // The cast assumes the parser for this DataType produces a
                                        // T. A mismatch throws InvalidCastException on the context
                                        // thread, inside the posted delegate.
                                        args.Result = (T)context.Result;
                                        callBack.Invoke(args);
                                    }
                                    else
                                    {
                                        // Error args have Exception set and Result left at its
                                        // default.
                                        CallBackArgs<T> err = new CallBackArgs<T>();
                                        err.Exception = context.Exception;
                                        callBack.Invoke(err);
                                    }
                                }, null);
                            }
                        }
                    );

                }
                else
                {
                    // Raised with this manager as sender even though the event is static, so
                    // subscribers see failures from every instance.
                    if (null != RequestError)
                        RequestError(this, new RequestErrorEventArgs(info.DataType, e.Error, "向服务器发送请求失败!"));
                }
            };
            // info.ToString() must yield an absolute URI, or the Uri constructor throws before any
            // request is sent.
            client.DownloadStringAsync(new Uri(info.ToString(), UriKind.Absolute));
        }

    }
}
