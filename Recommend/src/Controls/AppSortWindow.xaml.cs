/*
 * A FlyWindow that lists the given SortInfo items; picking one passes its ClassID to the Selected
 * callback, then clears the selection so the same item can be picked again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Recommend.Controls
{
    public partial class AppSortWindow : FlyWindow
    {
        public SortInfo Info { get { return sortList.SelectedItem as SortInfo; } }

        public Action<string> Selected;

        public AppSortWindow(List<SortInfo> list)
        {
            InitializeComponent();
            sortList.ItemsSource = list;
        }


        private void sortList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sortList.SelectedIndex != -1)
            {
                var info = sortList.SelectedItem as SortInfo;
                if (this.Selected != null)
                {
                    Selected(info.ClassID);
                }

                // Resetting to -1 raises this handler again, and the guard above ignores that
                // second call.
                sortList.SelectedIndex = -1;

            }
        }
    }
}
