/*
 * Holds the title and text of an available update.
 */
namespace Recommend.Data
{
    public class UpDateInfo
    {
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
