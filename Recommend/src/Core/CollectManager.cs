/*
 * Keeps one lazily created list of collected app items inside the application's isolated storage
 * settings. The constructor reuses the list stored under the key or registers a new empty one.
 * AddItem and Remove change that list and report whether anything changed. Save writes the
 * settings to disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.IO.IsolatedStorage;
using Recommend.Data;
using System.Collections;

namespace Recommend.Core
{
    public class CollectManager
    {
        private const string Key = "MyCollect";
        private IsolatedStorageSettings _settings;
        private ObservableCollection<AppItemInfo> _collectList;
        private static CollectManager _current;
        public IEnumerable List
        {
            get { return _collectList; }
        }
        public static CollectManager Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new CollectManager();
                }
                return _current;
            }
        }

        private CollectManager()
        {
            _settings = IsolatedStorageSettings.ApplicationSettings;
            if (_settings.Contains(Key))
            {
                // The as cast gives null when the stored value is of another type.
                _collectList = _settings[Key] as ObservableCollection<AppItemInfo>;
            }
            else
            {
                _collectList = new ObservableCollection<AppItemInfo>();
                // The same reference is stored, so later additions and removals reach the settings
                // without reassigning the key.
                _settings[Key] = _collectList;
            }
        }

        public bool AddItem(AppItemInfo item)
        {
            // Contains uses the item type's equality, so an equal item already present is not
            // added again and false is returned.
            if (!_collectList.Contains(item))
            {
                _collectList.Add(item);
                return true;
            }
            return false;
        }

        public bool Remove(AppItemInfo item)
        {
            if (_collectList.Contains(item))
            {
                _collectList.Remove(item);
                return true;
            }
            return false;
        }

        public void Save()
        {
            _settings.Save();
        }
    }
}
