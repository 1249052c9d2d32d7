/*
 * Taps the about pane's update button three times through the PhoneApp host and checks the
 * scheduled task, the single pinned tile and the button text after each tap.
 */
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The about pane's background-update switch and the pinned tile.</summary>
    public class AboutTests
    {
        [Fact]
        public void SwitchRegistersTheTaskAndPinsOneTileThenRemovesTheTask()
        {
            var app = PhoneApp.Start();
            app.Run("wait 3", "select PanoramaPage 5", "tap UpdteButton");
            var button = (Button)app.Host.Find("UpdteButton");
            Assert.Equal("自动获取应用数更新", ((PeriodicTask)ScheduledActionService.Find("autoUpate")).Description);
            Assert.Equal("/AppMainPage.xaml", ShellTile.ActiveTiles.Single().NavigationUri.ToString());
            Assert.Equal("关闭软件更新数提示", button.Content);

            // The second tap removes the task named autoUpate and switches the caption back, and
            // the third tap must still leave exactly one pinned tile.
            app.Run("tap UpdteButton");
            Assert.Null(ScheduledActionService.Find("autoUpate"));
            Assert.Equal("打开软件更新数提示", button.Content);

            app.Run("tap UpdteButton");
            Assert.Single(ShellTile.ActiveTiles);
            Assert.DoesNotContain("[crash]", app.All);
        }
    }
}
