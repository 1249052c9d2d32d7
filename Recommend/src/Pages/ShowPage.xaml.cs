/*
 * Shows a paged list of apps for the category type passed through the custom navigation service,
 * with a popup for filtering by app sort. On the first layout pass whose navigation message
 * carries a "Type" parameter, the page takes the list control's task, sets the title and loads the
 * first batch. Reaching the scroll end loads more through the same task. Picking a sort resets the
 * list and reloads it. Any open sort popup is removed when the page is left.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Recommend.Items;
using Recommend.Controls;
using Recommend.Core;
using Recommend.Data;
using Recommend.Controls.NewPopup;
using System.Windows.Navigation;

namespace Recommend.Pages
{
    public partial class ShowPage : PhoneApplicationPage
    {
        /// <summary>
        /// The loadList control's task, shared by GetList, sort selection and scroll loading. It is
        /// null until the first handled layout pass, so those paths must not run before then.
        /// </summary>
        private LoadListItemTask _currentTask;
       private List<SortInfo> _infos;

        public ShowPage()
        {
            InitializeComponent();
            // Each entry pairs a display label with the value that sort selection assigns to the
            // task's LoadType.
            _infos = new List<SortInfo>();
            _infos.Add(new SortInfo("全部", "all"));
            _infos.Add(new SortInfo("游戏", "1"));
            _infos.Add(new SortInfo("娱乐", "2"));
            _infos.Add(new SortInfo("音乐+视频","3"));
            _infos.Add(new SortInfo("高效工具","4"));
            _infos.Add(new SortInfo("生活+方式","5"));
            _infos.Add(new SortInfo("儿童+家庭","6"));
            _infos.Add(new SortInfo("新闻+天气","7"));
            _infos.Add(new SortInfo("旅行+导航","8"));
            _infos.Add(new SortInfo("健康+健身","9"));
            _infos.Add(new SortInfo("照片","10"));
            _infos.Add(new SortInfo("社交","11"));
            _infos.Add(new SortInfo("体育","12"));
            _infos.Add(new SortInfo("个人理财","13"));
            _infos.Add(new SortInfo("商务","14"));
            _infos.Add(new SortInfo("电子书","15"));
            _infos.Add(new SortInfo("教育","16"));
            _infos.Add(new SortInfo("政治","17"));
            LayoutUpdated += new EventHandler(ShowPage_LayoutUpdated);

        }

        /// <summary>
        /// LayoutUpdated fires repeatedly. This handler does nothing until the message has a "Type"
        /// parameter, then unsubscribes, so setup and the first load run only once.
        /// </summary>
        private void ShowPage_LayoutUpdated(object sender, EventArgs e)
        {
            ///判断当前页面需要做什么
            ///第一步：根据传入的类型显示不同的页面，显示对应个应用列表
            NavigationMessage currentMSg= CustomNavigateService.Current.GetMessage();
            if (currentMSg.Params.ContainsKey("Type"))
            {
                    _currentTask = loadList.Task;
                //判断当前页面类型显示对应的应用列表
                string taskname = currentMSg.Params["Type"].ToString();
                //如果是diy则显示装机软件
                    if (taskname == "diysoft")
                    {
                        loadList.batchLoadList.Name = "umeng";
                    }
                    _currentTask.TaskName = taskname;
                    //根据不同的类型显示不同的标题
                    ShowTile(taskname);
                    GetList();
                    LayoutUpdated -= ShowPage_LayoutUpdated;                
            }
        }

        private void ShowTile(string tile)
        {
            switch (tile)
            {
                case "diysoft":
                    TileTextBlock.Text = "装机必备";
                    break;
                case "chnsoft":
                    TileTextBlock.Text = "中文应用&游戏";
                    break;
                case "mianfei":
                    TileTextBlock.Text = "限时免费";
                    break;
                case "updateNew":
                    TileTextBlock.Text = "最新更新";
                    break;
                case "like":
                    TileTextBlock.Text = "最受欢迎";
                    break;
                default:
                    TileTextBlock.Text = "青木爱应用";
                    break;
            }
        }

        private void ShowPage_ScrollEnd(object sender, EventArgs e)
        {
            GetList();
        }

        /// <summary>
        /// Both the first page and every scroll-end page go through here: the task is marked
        /// QuavaLix and handed to LoadListItemTaskManager.FreeLoadTask.
        /// </summary>
        private void GetList()
        {
            _currentTask.TaskType = TaskType.QuavaLix;
            LoadListItemTaskManager.FreeLoadTask(_currentTask);
        }

        private void GotoItem(string type)
        {
         
        }

        /// <summary>
        /// 选择应用类型后要复位列表
        /// </summary>
        private AppSortWindow _win;
        PopCore popup;
        /// <summary>
        /// Any earlier popup is removed first so repeated taps do not stack sort windows.
        /// </summary>
        private void GotoSortPage(object sender, EventArgs e)
        {
            if (popup!= null)
            {
                popup.RemoveAllPopup();
                popup = null;
            }
             _win = new AppSortWindow(_infos);             
                popup = new PopCore(this);
                PopCore.ShowPopup(_win, 0, 20);
            // On selection the popup closes and the host's items are replaced with a new empty
            // AppItemInfoList. The task is then cleared before GetList loads again with the chosen
            // LoadType m.
            _win.Selected = new Action<string>((m) =>
            {
                popup.RemoveAllPopup();
                _currentTask.Host.ItemsSource = new AppItemInfoList();
                _currentTask.LoadType = m;
                _currentTask.Clear();
                GetList();
            });
        }

        /// <summary>
        /// Removes any open sort popup before the page is left.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (popup != null)
            {
                popup.RemoveAllPopup();
            }
        }
    }
}
