/*
 * Caches app and review lists in isolated storage in two ways. SaveToIso serializes the first six
 * apps of a list with SharpSerializer into the file "top20", and GetDataFromIso reads that list
 * back. The constructor stores any value under a key in ApplicationSettings and saves, and the
 * static getters read a value back by key, giving null when the key is missing or holds another
 * type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using Polenter.Serialization;
using Recommend.Data;

namespace Recommend.Core.Mangers
{
    public class Top20Cache<T>
    {
        /// <summary>
        /// The value last handed to the constructor.
        /// </summary>
        public T cacheList;
        private object obj = new object();
        public static IsolatedStorageSettings _settings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Copies exactly items 0 to 5, so the list needs at least six entries.
        /// </summary>
        public static void SaveToIso(AppItemInfoList cacheList, AppItemInfo app)
        {
            // When app has the same AppID as item 0 the file is left as it is; a null app always
            // writes.
            if (app != null && cacheList[0].AppID == app.AppID)
            {
                return;
            }
            // The list is serialized into memory first and then copied into the file in one write.
            MemoryStream stream = new MemoryStream();
            SharpSerializer serializer = new SharpSerializer(true);
            List<AppItemInfo> list = new List<AppItemInfo>();
            for (int i = 0; i < 6; i++)
            {
                list.Add(cacheList[i]);
            }
            serializer.Serialize(list, stream);
            Debug.WriteLine(cacheList.Count);
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists("top20"))
            {
                store.DeleteFile("top20");
            }
            using (IsolatedStorageFileStream file = store.CreateFile("top20"))
            {
                file.Write(stream.ToArray(), 0, (int)stream.Length);
            }
        }

        /// <summary>
        /// OpenOrCreate turns a missing file into an empty one, so the first call returns null
        /// instead of throwing.
        /// </summary>
        public static List<AppItemInfo> GetDataFromIso()
        {
            SharpSerializer serializer = new SharpSerializer(true);
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            using (IsolatedStorageFileStream file = store.OpenFile("top20", FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                Debug.WriteLine(file.Length);
                if (file.Length != 0)
                {
                    // The as cast gives null if the file holds something other than a
                    // List<AppItemInfo>.
                    return serializer.Deserialize(file) as List<AppItemInfo>;
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces an existing key or adds a new one, saving settings in both cases.
        /// </summary>
        public Top20Cache(T applist, string cacheName)
        {
            lock (obj)
            {
                cacheList = applist;
                if (_settings.Contains(cacheName))
                {
                    _settings[cacheName] = cacheList;
                    _settings.Save();
                }
                else
                {
                    _settings.Add(cacheName, cacheList);
                    _settings.Save();
                }
            }
        }

        /// <summary>
        /// The as cast gives null when the key holds a value of another type.
        /// </summary>
        public static AppItemInfoList GetTop20Cache(string cacheName)
        {
            if (_settings.Contains(cacheName))
            {
                return _settings[cacheName] as AppItemInfoList;
            }
            return null;
        }

        public static ObservableCollection<QuavaLixItemInfo> GetQuavalixCommentCache(string cacheName)
        {
            if (_settings.Contains(cacheName))
            {
                return _settings[cacheName] as ObservableCollection<QuavaLixItemInfo>;
            }
            return null;
        }

        public static ObservableCollection<QuavaLixSubjectItem> GetSQuavalixSubjectCache(string cacheName)
        {
            if (_settings.Contains(cacheName))
            {
                return _settings[cacheName] as ObservableCollection<QuavaLixSubjectItem>;
            }
            return null;
        }

        public static T GetCache(string cacheName, T cacheList)
        {
            return default(T);
        }
    }
}
