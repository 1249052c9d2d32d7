/*
 * Holds one review: ID, title, time, image address and score, all as strings, plus the body XAML
 * and the reviewed app's softid.
 */
namespace Recommend.Data
{
    /// <summary>
    /// 评测信息
    /// </summary>
    public class QuavaLixItemInfo
    {
        public string ArticleID { get; set; }
        public string ArticleTitle { get; set; }
        public string ArticleTime { get; set; }
        public string ArticleImageUri { get; set; }
        public string ArticleScore { get; set; }

        /// <summary>
        /// 评测正文，Paragraph的XAML
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 评测应用的softid
        /// </summary>
        public string Tag { get; set; }
    }
}
