/*
 * Lists apps filtered by category: the "all" class or a numbered one. On the first Loaded it takes
 * appList's task, loads the first page, and loads more at each scroll end. The bar button opens a
 * full-screen modal AppSortWindow. An accepted pick clears the task, sets its LoadType to the
 * chosen class and reloads. The back key rejects an open window instead of leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Recommend.Controls;
using Recommend.Core;
using Recommend.Items;
using System.ComponentModel;

namespace Recommend.Pages
{
    public partial class SortPage : PhoneApplicationPage
    {
        /// <summary>
        /// Null until Loaded, which is why the window's Closed handler checks it.
        /// </summary>
        LoadListItemTask _currentTask;

        List<SortInfo> _infos;
        AppSortWindow _win;
        public SortPage()
        {
            InitializeComponent();
            _infos = new List<SortInfo>();
            _infos.Add(new SortInfo("全部", "all"));
            _infos.Add(new SortInfo("游戏", "1"));
            _infos.Add(new SortInfo("娱乐", "2"));
            _infos.Add(new SortInfo("音乐+视频", "3"));
            _infos.Add(new SortInfo("高效工具", "4"));
            _infos.Add(new SortInfo("生活+方式", "5"));
            _infos.Add(new SortInfo("儿童+家庭","6"));
            _infos.Add(new SortInfo("新闻+天气","7"));
            _infos.Add(new SortInfo("旅行+导航","8"));
            _infos.Add(new SortInfo("健康+健身","9"));
            _infos.Add(new SortInfo("照片","10"));
            _infos.Add(new SortInfo("社交","11"));
            _infos.Add(new SortInfo("体育","12"));
            _infos.Add(new SortInfo("个人理财", "13"));
            _infos.Add(new SortInfo("商务", "14"));
            _infos.Add(new SortInfo("电子书", "15"));
            _infos.Add(new SortInfo("教育", "16"));
            _infos.Add(new SortInfo("政治", "17"));
           
            this.Loaded += SortPage_Loaded;
        }

        void SortPage_Loaded(object sender, RoutedEventArgs e)
        {
            _currentTask = appList.Task;
            GetList();
            appList.ScrollEnd += new EventHandler<EventArgs>(appList_ScrollEnd);
            // Loaded can fire again when returning to the page; unsubscribing avoids a second load
            // and a duplicate ScrollEnd handler.
            this.Loaded -= SortPage_Loaded;


        }

        void appList_ScrollEnd(object sender, EventArgs e)
        {
            GetList();
        }


        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (_win != null && _win.IsOpen)
            {
                // Back only rejects the open window. With IsAccept false, the Closed handler skips
                // the reload.
                e.Cancel = true;
                _win.IsAccept = false;
                return;
            }
            base.OnBackKeyPress(e);
        }

        private void CustomBarButton_Click(object sender, EventArgs e)
        {


            if (_win != null && _win.IsOpen)
            {
                // Only one category window is open at a time.
                return;
            }
            _win = new AppSortWindow(_infos);
            _win.Position = new Point(0, 0);
            _win.Style = Application.Current.Resources["ListWindowStyle"] as Style;
            // Sized to the host content so the modal window covers the whole screen.
            _win.Height = Application.Current.Host.Content.ActualHeight;
            _win.Width = Application.Current.Host.Content.ActualWidth;
            _win.IsModel = true;
            // AppSortWindow clears its selection right after a pick, so the pick is kept here and
            // then accepted, which closes the window.
            SortInfo picked = null;
            _win.Selected = (m) => { picked = _win.Info; _win.IsAccept = true; };
            _win.Closed += (s,args) =>
            {
                // All three must hold: a category was picked, the task exists, and the window
                // closed by accepting rather than by back.
                if (picked != null && _currentTask!=null && _win.IsAccept)
                {
                    // The list is given a fresh source and the task is cleared before GetList, so
                    // the new category starts from an empty list.
                    _currentTask.Host.ItemsSource = new AppItemInfoList();
                    
                    _currentTask.LoadType = picked.ClassID;
                    _currentTask.Clear();

                    GetList();
                }
            };
            _win.Show();
            

        }

        void GetList()
        {
            // The task type is set on every request, both for the first load and for each page
            // after it.
            _currentTask.TaskType = TaskType.QuavaLix;
            LoadListItemTaskManager.FreeLoadTask(_currentTask);
        }




    }
}
