/*
 * Holds a category's display name and class id, which can be set through the constructor or
 * afterwards.
 */
namespace Recommend
{
    public class SortInfo
    {
        public string Name { set; get; }

        public string ClassID { set; get; }

        public SortInfo()
        {
        }

        public SortInfo(string name, string classId)
        {
            this.Name = name;
            this.ClassID = classId;
        }
    }
}
