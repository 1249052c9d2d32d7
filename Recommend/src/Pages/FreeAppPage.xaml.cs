/*
 * Marketplace browsing page whose pivot holds one lazily loaded list per item. On its first layout
 * pass it selects the pivot item given by the "Index" navigation parameter. Selecting an item
 * starts that list's first load and hooks further loads to scrolling. On the first pivot item the
 * custom bar button opens a category window in a PopCore popup. A choice there resets the appList
 * task to the chosen catalog path and reloads it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Recommend.Core;
using Recommend.Items;
using Recommend.Converter;
using Microsoft.Phone.Shell;
using Recommend.Controls;
using Recommend.Controls.NewPopup;
namespace Recommend.Pages
{
    public partial class FreeAppPage : PhoneApplicationPage
    {

        /// <summary>
        /// Display names paired with marketplace category paths; each new AppSortWindow is built
        /// from this list.
        /// </summary>
        List<SortInfo> _infos;
        /// <summary>
        /// Null until the sort button is first pressed, and replaced on every press.
        /// </summary>
        PopCore popup;
        AppSortWindow _win;
        public FreeAppPage()
        {
            InitializeComponent();
            this.LayoutUpdated += new EventHandler(FreeAppPage_LayoutUpdated);
            _infos = new List<SortInfo>();
            _infos.Add(new SortInfo("娱乐", "/appCategories/windowsphone.entertainment"));
            _infos.Add(new SortInfo("音乐+视讯", "/appCategories/windowsphone.musicandvideo"));
            _infos.Add(new SortInfo("工具+生产力", "/appCategories/windowsphone.toolsandproductivity"));
            _infos.Add(new SortInfo("生活形态", "/appCategories/windowsphone.lifestyle"));
            _infos.Add(new SortInfo("儿童+家庭", "/appCategories/windowsphone.kidsandfamily"));
            _infos.Add(new SortInfo("新闻+天气", "/appCategories/windowsphone.newsandweather"));
            _infos.Add(new SortInfo("旅游+导航", "/appCategories/windowsphone.travel"));
            _infos.Add(new SortInfo("健康+健身", "/appCategories/windowsphone.healthandfitness"));
            _infos.Add(new SortInfo("相片", "/appCategories/windowsphone.photo"));
            _infos.Add(new SortInfo("社交", "/appCategories/windowsphone.social"));
            _infos.Add(new SortInfo("运动", "/appCategories/windowsphone.sports"));
            _infos.Add(new SortInfo("个人金融", "/appCategories/windowsphone.finance"));
            _infos.Add(new SortInfo("商务", "/appCategories/windowsphone.business"));
            _infos.Add(new SortInfo("书籍+参考工具", "/appCategories/windowsphone.booksandreference"));
            _infos.Add(new SortInfo("教育", "/appCategories/windowsphone.education"));
            _infos.Add(new SortInfo("政治", "/appCategories/windowsphone.governmentpolitics"));

           
            this.Loaded += FreeAppPage_Loaded;
            // _win is created in Loaded, so this relies on Unloaded coming after Loaded. The window
            // is shown in PopCore's popup, which is removed too, so it does not stay over the next page.
            Unloaded += (s, e) =>
            {
                _win.IsAccept = false;
                if (popup != null)
                {
                    popup.RemoveAllPopup();
                }
            };
        }

       

        void FreeAppPage_Loaded(object sender, RoutedEventArgs e)
        {
            // This window only backs the Unloaded handler; the sort button always builds a fresh
            // one.
            _win = new AppSortWindow(_infos);
        }

        

        /// <summary>
        /// LayoutUpdated fires many times. The handler removes itself after the first run; a new
        /// delegate for the same method compares equal, so the removal works. The "Index" text must
        /// parse as an int: "2" selects the third pivot item.
        /// </summary>
        void FreeAppPage_LayoutUpdated(object sender, EventArgs e)
        {
            NavigationMessage message = CustomNavigateService.Current.GetMessage();
            System.Diagnostics.Debug.WriteLine(message.Params["Index"].ToString());
            freePivot.SelectedIndex = Convert.ToInt32(message.Params["Index"].ToString());
            this.LayoutUpdated -= new EventHandler(FreeAppPage_LayoutUpdated);
           
        }




        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            Pivot pivot = sender as Pivot;
            PivotItem item = pivot.SelectedItem as PivotItem;
            LoadListItem listItem = item.Content as LoadListItem;
            // A DownLoadCount of zero marks a list never loaded. Later selections of the same item
            // therefore neither reload it nor subscribe ScrollEnd a second time.
            if (listItem.Task.DownLoadCount == 0)
            {
                listItem.ScrollEnd += new EventHandler<EventArgs>(list_ScrollEnd);
                listItem.Task.TaskType = TaskType.MarketPlace;

                LoadListItemTaskManager.FreeLoadTask(listItem.Task);
            }
        }




        /// <summary>
        /// Reaching the end of a list asks the same task for more items, so paging state lives in
        /// the task.
        /// </summary>
        void list_ScrollEnd(object sender, EventArgs e)
        {
            LoadListItemTask task = (sender as LoadListItem).Task;
            LoadListItemTaskManager.FreeLoadTask(task);
        }

        /// <summary>
        /// Navigation goes through CustomNavigateService, which also carries messages such as the
        /// one read in the layout handler.
        /// </summary>
        void Seach_Click(object sender, EventArgs e)
        {
            NavigationMessage message = new NavigationMessage();
            message.TargetUri = new Uri("/Recommend;component/Pages/SeachPage.xaml", UriKind.Relative);
            CustomNavigateService.Current.Navigate(message);

        }

        void Collect_Click(object sender, EventArgs e)
        {
            NavigationMessage message = new NavigationMessage();
            message.TargetUri = new Uri("/Recommend;component/Pages/CollectPage.xaml", UriKind.Relative);
            CustomNavigateService.Current.Navigate(message);
        }

        private void CustomBarButton_Click(object sender, EventArgs e)
        {
            // The category window applies only to the first pivot item; on other items the button
            // does nothing.
            if (freePivot.SelectedIndex == 0)
            {
                // Removing the old popup first keeps a single category window on screen.
                if (popup != null)
                {
                    popup.RemoveAllPopup();
                    popup = null;
                }
                 _win = new AppSortWindow(_infos);
                
                popup = new PopCore(this);
                PopCore.ShowPopup(_win, 0, 20);
                 // The chosen path becomes the task's Param. NextCode is emptied and a new item
                 // source is attached, so the old category's items and paging state are dropped
                 // before the reload.
                 _win.Selected = (string m) =>
                 {
                     popup.RemoveAllPopup();
                     appList.Task.Param =  m;
                     appList.Task.NextCode = "";
                     appList.Task.Host.ItemsSource = new AppItemInfoList();
                     appList.Task.TaskType = TaskType.MarketPlace;
                     LoadListItemTaskManager.FreeLoadTask(appList.Task);


                 };
                
            }
        }


       
    }



}
