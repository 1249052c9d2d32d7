using System.ComponentModel;

namespace Recommend.Data
{
    /// <summary>
    /// 应用信息
    /// </summary>
    public class AppItemInfo : INotifyPropertyChanged
    {
        private int _praise;

        /// <summary>
        /// 应用名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 应用ID（本站softid或商店ID）
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        public double Score { get; set; }

        /// <summary>
        /// 价格，限时免费的应用为负的原价
        /// </summary>
        public double Free { get; set; }

        /// <summary>
        /// 赞的数量，商店的应用为-1
        /// </summary>
        public int Praise
        {
            get
            {
                return _praise;
            }
            set
            {
                _praise = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Praise"));
                }
            }
        }

        /// <summary>
        /// 图标地址
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// 标题颜色
        /// </summary>
        public string TitleColor { get; set; }

        /// <summary>
        /// 所在列表的类型，点赞时发送
        /// </summary>
        public string ListType { get; set; }

        /// <summary>
        /// 应用介绍
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 点评
        /// </summary>
        public string SoftComment { get; set; }

        /// <summary>
        /// 截图地址，以";"分隔
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 为"umeng"时下载发送统计事件
        /// </summary>
        public string Umeng { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public AppItemInfo()
        {
        }

        /// <summary>
        /// 同一AppID即同一应用，收藏中不重复
        /// </summary>
        public override bool Equals(object obj)
        {
            AppItemInfo other = obj as AppItemInfo;
            return other != null && AppID == other.AppID;
        }

        public override int GetHashCode()
        {
            return AppID == null ? 0 : AppID.GetHashCode();
        }
    }
}
