/*
 * Checks that picking category 1 in the sort page's window reloads its list from start 0. It also
 * checks how FlyWindow's Closing handler can veto a close. While the handler cancels, setting
 * IsAccept still sets State but leaves the window open. Once the handler stops cancelling, the
 * next change closes the window with State Cancel.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Recommend.Controls;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The sort page reloads its list with the category picked in its window.</summary>
    public class SortPageTests
    {
        [Fact]
        public void PickedCategoryReloadsTheList()
        {
            var app = PhoneApp.Start();
            app.Run("select PanoramaPage 4", "select moduleList 5");
            var list = (ListBox)app.Host.Find("batchLoadList");
            Assert.Equal(10, list.Items.Count);
            app.Run("appbar 分类", "select sortList 1");
            // The reloaded list holds category 1's 7 items in place of the previous 10.
            Assert.Equal(7, list.Items.Count);
            Assert.Contains("act=sort&cid=1&start=0", PhoneApp.Server.Requests.Last(r => r.Contains("Getlist")));
        }

        [Fact]
        public void FlyWindowClosing()
        {
            var app = PhoneApp.Start();
            // The style comes from the app's resources, so the app is started first.
            var win = new FlyWindow { Style = (Style)Application.Current.Resources["ListWindowStyle"] };
            win.Show();
            bool cancel = true;
            win.Closing += (s, e) => e.Cancel = cancel;
            win.IsAccept = true;
            // State is recorded even though the handler cancelled the close.
            Assert.Equal(CloseState.OK, win.State);
            Assert.True(win.IsOpen);
            cancel = false;
            win.IsAccept = false;
            app.Host.Settle();
            Assert.Equal(CloseState.Cancel, win.State);
            Assert.False(win.IsOpen);
        }
    }
}
