using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Recommend.Controls;

using Recommend.Core;

#if WINDOWS_PHONE
using Microsoft.Phone.Net.NetworkInformation;
#endif

namespace Recommend.Items
{
    using Data;
    public partial class LoadListItem : UserControl
    {
        LoadListItemTask _task;
        public BatchLoadListBox List
        {
            get
            {
                return batchLoadList;
            }
        }

        public event EventHandler<EventArgs> ScrollEnd;

        public LoadListItemTask Task
        {
            get
            {
                return _task;
            }
            set
            {
                _task = value;
                _task.Host = List;
            }
        }

        public string LoadType { get; set; }
        public string ListName{get;set;}

        public LoadListItem()
        {
            InitializeComponent();

            Loaded += LoadListItem_Loaded;
            batchLoadList.ScrollEnd += new EventHandler<EventArgs>(list_ScrollEnd);
            batchLoadList.ScrollStateChanged += new EventHandler<EventArgs>(batchLoadList_ScrollStateChanged);
        }



        void LoadListItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = _task;
        }

        void batchLoadList_ScrollStateChanged(object sender, EventArgs e)
        {
            if (batchLoadList.IsScrolling)
                VisualStateManager.GoToState(this, "Opened", true);
            else
                VisualStateManager.GoToState(this, "Closed", true);
        }

        void list_ScrollEnd(object sender, EventArgs e)
        {
            if (ScrollEnd != null)
                ScrollEnd(this, new EventArgs());
        }

        private void batchLoadList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as ListBox;
            if (list.SelectedIndex != -1)
            {
                if (list.Name == "umeng")
                {
                    (list.SelectedItem as AppItemInfo).Umeng = "umeng";
                }
                NavigationMessage message = new NavigationMessage();

                message.Params.Add("AppItemInfo", list.SelectedItem);
                message.TargetUri = new Uri("/Recommend;component/Pages/AppInfoPage.xaml", UriKind.Relative);
                CustomNavigateService.Current.Navigate(message);
                list.SelectedIndex = -1;
            }
        }
    }
}
