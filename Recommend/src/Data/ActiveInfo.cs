/*
 * Holds one activity notice: its id, title, text and link.
 */
namespace Recommend.Data
{
    public class ActiveInfo
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Link { get; set; }
    }

}
