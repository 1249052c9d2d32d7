using System.Linq;
using System.Windows.Controls;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>J1: the app starts on its main page, whose panes fill from the server and the caches.</summary>
    public class MainPageTests
    {
        [Fact]
        public void TopPaneShowsTheServersTop20AndTheNextStartShowsTheCacheFirst()
        {
            var app = PhoneApp.Start();
            app.Run("select PanoramaPage 1");
            var list = (ListBox)app.Host.Find("appList");
            Assert.Equal(20, list.Items.Count);
            Assert.Contains("天天跑酷", app.Run("show"));
            app.Run("quit");

            int asked = PhoneApp.Server.Requests.Count(r => r.Contains("act=top20"));
            var again = PhoneApp.Start(fresh: false);
            Assert.Equal(6, ((ListBox)again.Host.Find("appList")).Items.Count);
            Assert.Equal(asked, PhoneApp.Server.Requests.Count(r => r.Contains("act=top20")));
        }
    }
}
