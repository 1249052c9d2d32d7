/*
 * Holds one topic's ID, name, image address and description as strings, as filled by the topic
 * list parser.
 */
namespace Recommend.Data
{
    /// <summary>
    /// 专题信息
    /// </summary>
    public class QuavaLixSubjectItem
    {
        public string TopicID { get; set; }
        public string TopicName { get; set; }
        public string TopicImage { get; set; }
        public string TopicDescription { get; set; }
    }
}
