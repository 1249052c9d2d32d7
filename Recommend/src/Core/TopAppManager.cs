/*
 * Keeps track of which apps the user has liked and which activation IDs have been seen, both in
 * the application's isolated storage settings, and parses the XML reply to a like request. TopApp
 * checks CanTop, sends the request through AppInfoManager and records the app at once without
 * waiting for the reply. A second call for the same app therefore returns false even if the first
 * request failed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Recommend.Core;
using Recommend.Data;
using System.IO.IsolatedStorage;
using System.Windows;

namespace Recommend.Core
{
    /// <summary>
    /// 点赞APP管理器
    /// </summary>
    public static class TopAppManager
    {
        const string TopKey = "Top";

        static Dictionary<string, bool> _appTops;

        static IsolatedStorageSettings _settings;

        static IsolatedStorageSettings _activeSettings;

        /// <summary>
        /// 点赞一个APP。如果已经点过赞不会再点。
        /// </summary>
        /// <param name="appID"></param>
        public static bool TopApp(string appID, string type)
        {
            if (CanTop(appID))
            {
                AppInfoManager manager = new AppInfoManager();
                manager.TopApp((args) =>
                {
                    if (args.Exception == null)
                    {
                        if (args.Result)
                        {
                            InformBar.ShowText((string)Application.Current.Resources["Prasie_OK_String"], TimeSpan.FromSeconds(2), EffectType.ToRight);
                        }
                        else
                        {
                            InformBar.ShowText((string)Application.Current.Resources["Prasie_Error_String"], TimeSpan.FromSeconds(2), EffectType.Base);
                        }
                    }

                }, appID, type);

                _appTops[appID] = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否已经点过赞了
        /// </summary>
        /// <param name="appID"></param>
        static bool CanTop(string appID)
        {
            // The dictionary is loaded on first use. A new one is put into the settings by
            // reference, so the entries TopApp adds later end up in the stored object.
            if (_appTops == null)
            {
                _settings = IsolatedStorageSettings.ApplicationSettings;
                if (!_settings.Contains(TopKey))
                {
                    _appTops = new Dictionary<string, bool>();
                    _settings[TopKey] = _appTops;
                }
                else
                {
                    _appTops = _settings[TopKey] as Dictionary<string, bool>;
                }
            }


            return !_appTops.ContainsKey(appID);

        }

        /// <summary>
        /// 今天是否需要激活！
        /// </summary>
        /// <param name="activeID"></param>
        /// <returns></returns>
        public static bool CanActive(string activeID)
        {
            // Returns true when the ID is already recorded. The first time an ID is seen, it is
            // added, the settings are saved and false is returned, so each ID yields false exactly
            // once.
            _activeSettings = IsolatedStorageSettings.ApplicationSettings;
            if (_activeSettings.Contains(activeID))
            {
                return true;
            }

            _activeSettings.Add(activeID, true);
            _activeSettings.Save();

            return false;
        }
    }

    /// <summary>
    /// 点赞解析器
    /// </summary>
    public class TopAppParser : ParserBase
    {
        public override void Parse(DataContext context)
        {
            XDocument content = XDocument.Parse(context.Context);
            var root = content.Root;
            try
            {
                // Result is true only when the status element reads ok. A missing status element
                // throws inside the try and leaves Result unset, while malformed XML throws from
                // Parse before the try.
                if (root.Element("status").Value == "ok")
                {
                    context.Result = true;
                }
                else
                {
                    context.Result = false;
                }
            }
            catch
            {

            }

        }

    }
}
