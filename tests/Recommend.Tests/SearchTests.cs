/*
 * Runs a search from the free apps page and checks its batches of 6. The first batch shows 6, and
 * a scroll brings the rest to make 9 and shows the end notice. A new search resets the list to 6,
 * and a scroll then adds 6 more. The second test checks that the query text is form-encoded into
 * the q parameter of the request the replacement server receives.
 */
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>Search from FreeAppPage; results come in batches of 6.</summary>
    public class SearchTests
    {
        [Fact]
        public void SearchShowsSixThenTheRestAndTheEndNotice()
        {
            var app = PhoneApp.Start();
            app.Run("tap 完全免费", "appbar 搜索", "type seachText photo", "key seachText Enter");
            var list = (ListBox)app.Host.Find("seachList");
            Assert.Equal(6, list.Items.Count);
            app.Run("scroll seachList", "wait 4.5");
            Assert.Equal(9, list.Items.Count);
            Assert.Contains("已经到底部！", app.Run("show"));
            // A new query replaces the old results rather than appending to them.
            app.Run("type seachText e", "key seachText Enter");
            Assert.Equal(6, list.Items.Count);
            app.Run("scroll seachList");
            Assert.Equal(12, list.Items.Count);
        }

        [Fact]
        public void SearchTextIsUrlEncodedIntoQ()
        {
            int from = PhoneApp.Server.Requests.Count;
            // A space becomes + and & becomes %26. The loop below polls up to 200 × 25 ms = 5 s
            // for any new request.
            new Core.AppInfoManager().SeachAppInfo(null, "photo & more");
            for (int i = 0; i < 200 && PhoneApp.Server.Requests.Count == from; i++) Thread.Sleep(25);
            Assert.Contains(PhoneApp.Server.Requests.Skip(from), r => r.Contains("?q=photo+%26+more&"));
        }
    }
}
