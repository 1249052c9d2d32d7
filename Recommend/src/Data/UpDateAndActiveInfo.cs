/*
 * Groups the update, activity and rating-popup flags with the details they refer to. The
 * constructor creates empty detail objects, so both are non-null unless a caller reassigns them.
 */
namespace Recommend.Data
{
    public class UpDateAndActiveInfo
    {
        public bool HasUpDate { get; set; }
        public bool HasActive { get; set; }
        public bool IsPopupRate { get; set; }
        public UpDateInfo UpDateInfo { get; set; }
        public ActiveInfo ActiveInfo { get; set; }

        public UpDateAndActiveInfo()
        {
            this.UpDateInfo = new UpDateInfo();
            this.ActiveInfo = new ActiveInfo();
        }
    }
}
