/*
 * PageItemInfo holds the display data for one navigation tile. PageItemInfoList builds a fixed set
 * of six tiles. Each tile pairs a title with a navigation name and an image at
 * "/Resources/Images/PagePng/Page{i}.jpg".
 */
using System;
using System.Collections.ObjectModel;

namespace Recommend.Data
{
    public class PageItemInfo
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { set; get; }

        /// <summary>
        /// 消息十
        /// </summary>
        public string Message { set; get; }

        /// <summary>
        /// 提示
        /// </summary>
        public string Notification { set; get; }

        /// <summary>
        /// 是否显示提示
        /// </summary>
        public bool DisplayNotification { set; get; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string Uri { set; get; }

        /// <summary>
        /// This holds a name such as "Uri_FreeAppPage", not a URI. The name is resolved elsewhere.
        /// </summary>
        public string NavigateUriName { set; get; }
    }

    public class PageItemInfoList : ObservableCollection<PageItemInfo>
    {
        public PageItemInfoList()
        {
            string[] names = new string[] { "装机必备", "中文软件", "免费软件", "免费游戏", "限时免费", "程序分类" };
            string[] urls = new string[] { "Uri_DiySoftPage", "Uri_ChinaAppPage", "Uri_FreeAppPage", "Uri_FreeGamePage", "Uri_XianShiPage", "Uri_SortPage" };
            // The count of 6 must match both array lengths. For example, i = 2 yields the title
            // "免费软件", the name "Uri_FreeAppPage" and the image "Page2.jpg". Message, Notification
            // and DisplayNotification are left at their defaults.
            for (int i = 0; i < 6; i++)
            {
                this.Add(new PageItemInfo()
                {
                    Title = names[i],
                    NavigateUriName = urls[i],
                    Uri = "/Resources/Images/PagePng/Page" + i + ".jpg",
                });
            }
        }
    }
}
