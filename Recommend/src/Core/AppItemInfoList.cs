/*
 * Observable list of app entries that UI lists can bind to, with an untyped Args slot that callers
 * may fill.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Recommend.Data;

namespace Recommend.Core
{
    public class AppItemInfoList : ObservableCollection<AppItemInfo>
    {
        public object Args { get; set; }
        /// <summary>
        /// Copies the given items into the new collection.
        /// </summary>
        public AppItemInfoList(IEnumerable<AppItemInfo> list)
            : base(list)
        {

        }
        public AppItemInfoList()
        {

        }
    }
}
