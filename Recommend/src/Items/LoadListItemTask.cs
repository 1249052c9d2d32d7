using System.Windows.Controls;

namespace Recommend.Items
{
    /// <summary>
    /// 应用列表的加载任务，由页面在XAML中作为LoadListItem.Task声明
    /// </summary>
    public class LoadListItemTask
    {
        /// <summary>
        /// 显示结果的列表，由LoadListItem.Task设置；是IBusying时加载中显示忙碌
        /// </summary>
        public ItemsControl Host { get; set; }

        /// <summary>
        /// 任务名称，同名的任务同时只加载一个；推荐列表的act
        /// </summary>
        public string TaskName { get; set; }

        public TaskType TaskType { get; set; }

        /// <summary>
        /// 推荐列表的分类（cid），商店列表的apps或games
        /// </summary>
        public string LoadType { get; set; }

        /// <summary>
        /// 商店列表接在语言后的分类路径
        /// </summary>
        public string Param { get; set; }

        /// <summary>
        /// 商店列表为下一页的标记，推荐列表为应用总数
        /// </summary>
        public string NextCode { get; set; }

        /// <summary>
        /// 每页数量
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 商店列表第一页的数量
        /// </summary>
        public int FirstCount { get; set; }

        /// <summary>
        /// 下一页的起始位置
        /// </summary>
        public int Start { get; set; }

        /// <summary>
        /// 已加载的页数
        /// </summary>
        public int DownLoadCount { get; set; }

        public bool IsCompleted { get; set; }

        public bool IsLoading { get; set; }

        public LoadListItemTask()
        {
            LoadType = "all";
            NextCode = "";
            Count = 10;
            FirstCount = 10;
        }

        /// <summary>
        /// One more page has loaded: Start moves past it, by FirstCount after the first page of a
        /// marketplace list and by Count otherwise.
        /// </summary>
        public void DownPage()
        {
            if (TaskType == TaskType.MarketPlace && DownLoadCount == 0)
            {
                Start += FirstCount;
            }
            else
            {
                Start += Count;
            }
            DownLoadCount++;
        }

        /// <summary>
        /// 回到第一页
        /// </summary>
        public void Clear()
        {
            Start = 0;
            DownLoadCount = 0;
            NextCode = "";
            IsCompleted = false;
        }
    }
}
