/*
 * Passes parameters between pages alongside frame navigation. A NavigationMessage carries a target
 * Uri and a parameter dictionary, filled by callers and from the Uri's query string.
 * CustomNavigateService is a single instance created by StartService. Navigate sends the frame to
 * the target and stores the message in a static slot, which GetMessage returns until the next
 * Navigate replaces it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace System.Windows.Navigation
{
    /// <summary>
    /// 导航消息
    /// </summary>
    public class NavigationMessage
    {
        Dictionary<string, object> _params;
        Uri uri;

        public NavigationMessage()
        {
            _params = new Dictionary<string, object>();
        }

        /// <summary>
        /// 目标页参数
        /// </summary>
        public Dictionary<string, object> Params
        {
            get
            {
                return _params;
            }
        }

        /// <summary>
        /// 目标页路径
        /// </summary>
        public Uri TargetUri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
                // Splits on '?': "/Page.xaml?id=5&a=b=c" yields Params id = "5" and a = "b". Only
                // the text between the first and second '=' of a pair is kept, and values are not
                // URL-decoded.
                var str = value.OriginalString.Split('?');
                if (str.Length > 1)
                {
                    string p = str[1];

                    foreach (string split in p.Split('&'))
                    {
                        if (!String.IsNullOrEmpty(split))
                        {
                            var result = split.Split('=');
                            // Add throws on a key already present, whether it repeats in the query
                            // or was put into Params beforehand; set TargetUri once per message.
                            // A bare key such as "flag" gets an empty value.
                            _params.Add(result[0], result.Length > 1 ? result[1] : "");
                        }
                    }
                } 
            }
        }
    }

    public class CustomNavigateService
    {
       /// <summary>
       /// Static, so it holds the last message across pages; any page reading it gets whatever
       /// Navigate stored most recently.
       /// </summary>
       private static NavigationMessage CurrentMessage;

        private static CustomNavigateService _Current;

        public Frame RootFrame { get; set; }

        public static CustomNavigateService Current
        {
            get
            {
                if (_Current != null)
                    return _Current;
                // Thrown on every access until StartService has run once.
                throw new ArgumentException("服务未启动初始化");
            }
        }

        private CustomNavigateService()
        {
        }

        private static readonly object obj = new object();

        public static CustomNavigateService StartService(Frame frame)
        {
            lock (obj)
            {
                // Only the first call sets the frame; later calls return the existing instance and
                // ignore their frame argument.
                if (_Current == null)
                {
                    _Current = new CustomNavigateService();
                    _Current.RootFrame = frame;
                }
                return _Current;
            }
        }


        public void Navigate(NavigationMessage message)
        {
            if (null != RootFrame)
            {
                if (null != message && message.TargetUri != null)
                {
                    RootFrame.Navigate(message.TargetUri);
                    // The message is stored after RootFrame.Navigate returns.
                    SendMessage(message);

                }
                else
                    throw new ArgumentException("导航Message不合法");
            }
            else
                throw new ArgumentNullException("未设置导航框架实例");
        }

        private static void SendMessage(NavigationMessage message)
        {
            CurrentMessage = message;
        }

        /// <summary>
        /// Returns the same message to every caller; reading it does not clear it.
        /// </summary>
        public NavigationMessage GetMessage()
        {
            return CurrentMessage;
        }
    }
}
