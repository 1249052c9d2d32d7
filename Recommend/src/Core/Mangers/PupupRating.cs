using Coding4Fun.Phone.Controls;
using Recommend.Items.QuavalixItem;
using System.Windows;

namespace Recommend.Core.Mangers
{
    /// <summary>
    /// Opens full-size modal popups for the rating prompt and for the introduction. Both methods
    /// build a MessagePrompt with the same fixed 480 by 800 layout and a 200 top margin, and differ
    /// only in the body control they show. The body closes its own popup through the ClosePopUp
    /// callback, because the default buttons are removed. Each call creates and shows a new prompt.
    /// </summary>
    public class PupupRating
    {
        public static void ShowRatingWin()
        {
            var ratingWin = new MessagePrompt();
            // Removes the default buttons, leaving closing to the body through ClosePopUp.
            ratingWin.ActionPopUpButtons.Clear();
            RatingItem ratingItem = new RatingItem();
            // Without this callback, the prompt has no way to close, since it has no buttons left.
            ratingItem.ClosePopUp = () => { ratingWin.Hide(); };
            ratingWin.Margin = new Thickness(0, 200, 0, 0);
            ratingWin.Body = ratingItem;
            ratingWin.BorderThickness = new Thickness(0);
            ratingWin.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            ratingWin.VerticalContentAlignment = VerticalAlignment.Stretch;
            ratingWin.VerticalAlignment = VerticalAlignment.Stretch;
            ratingWin.Height = 800;
            ratingWin.Width = 480;
            ratingWin.Show();
        }
        /// <summary>
        /// Uses the same layout as ShowRatingWin, so any change to one should be mirrored in the
        /// other.
        /// </summary>
        public static void ShowIntro()
        {
            var introWin = new MessagePrompt();
            introWin.ActionPopUpButtons.Clear();
            IntroduceItem introduceItem = new IntroduceItem();
            introduceItem.ClosePopUp = () => { introWin.Hide(); };
            introWin.Margin = new Thickness(0, 200, 0, 0);
            introWin.Body = introduceItem;
            introWin.BorderThickness = new Thickness(0);
            introWin.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            introWin.VerticalContentAlignment = VerticalAlignment.Stretch;
            introWin.VerticalAlignment = VerticalAlignment.Stretch;
            introWin.Height = 800;
            introWin.Width = 480;
            introWin.Show();
        }
    }
}
