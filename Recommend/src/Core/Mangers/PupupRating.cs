using Coding4Fun.Phone.Controls;
using Recommend.Items.QuavalixItem;
using System.Windows;

namespace Recommend.Core.Mangers
{
    /// <summary>
    /// Both methods show a 480 by 800 prompt with no buttons, shifted 200 pixels down, with the
    /// given control as its body.
    /// </summary>
    public class PupupRating
    {
        public static void ShowRaingWin()
        {
            var ratingWin = new MessagePrompt();
            // Removes the default buttons, leaving closing to the body through ColsedPopUp.
            ratingWin.ActionPopUpButtons.Clear();
            RatingItem a = new RatingItem();
            // The callback captures this prompt, so each body hides the prompt that shows it.
            a.ColsedPopUp = () => { ratingWin.Hide(); };
            ratingWin.Margin = new Thickness(0, 200, 0, 0);
            ratingWin.Body = a;
            ratingWin.BorderThickness = new Thickness(0);
            ratingWin.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            ratingWin.VerticalContentAlignment = VerticalAlignment.Stretch;
            ratingWin.VerticalAlignment = VerticalAlignment.Stretch;
            ratingWin.Height = 800;
            ratingWin.Width = 480;
            ratingWin.Show();
        }
        public static void ShowIntro()
        {
            var ratingWin = new MessagePrompt();
            ratingWin.ActionPopUpButtons.Clear();
            IntroduceItem a = new IntroduceItem();
            a.ColsedPopUp = () => { ratingWin.Hide(); };
            ratingWin.Margin = new Thickness(0, 200, 0, 0);
            ratingWin.Body = a;
            ratingWin.BorderThickness = new Thickness(0);
            ratingWin.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            ratingWin.VerticalContentAlignment = VerticalAlignment.Stretch;
            ratingWin.VerticalAlignment = VerticalAlignment.Stretch;
            ratingWin.Height = 800;
            ratingWin.Width = 480;
            ratingWin.Show();
        }
    }
}
