/*
 * Exercises the tile-updating background agent. Some tests run it through the host's agent
 * command, while others drive AppUpdateInfoProxy or TileBackUI directly and pump the UI queue
 * until they report completion. The drawn tile back is checked by reading the image file from
 * isolated storage. Tests that change the shared data file or the process-wide web proxy restore
 * the original in a finally block, so later tests see the usual setup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows.Media.Imaging;
using UpdateTile;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The background agent draws the new-app count onto the pinned tile.</summary>
    public class AgentTests
    {
        /// <summary>
        /// The isolated-storage path of the tile back image, which DrawnImageWidth reads and the
        /// agent output must name.
        /// </summary>
        const string TileImage = "Shared/ShellContent/TileImage.jpg";

        [Fact]
        public void AgentDrawsThreeNewAppsOntoThePinnedTile()
        {
            var app = PhoneApp.Start();
            app.Run("wait 3", "select PanoramaPage 5", "tap UpdteButton");
            var original = File.ReadAllText(PhoneApp.DataFile);
            try
            {
                // Puts three app entries right after the opening apps tag of the data file, so the
                // agent sees three more apps than before.
                File.WriteAllText(PhoneApp.DataFile, original.Replace("<apps>", "<apps>"
                    + "<app id=\"1091\" name=\"新1\" cid=\"2\"/><app id=\"1092\" name=\"新2\" cid=\"2\"/><app id=\"1093\" name=\"新3\" cid=\"2\"/>"));
                var output = app.Run("agent");
                Assert.Contains("[tile] updated /AppMainPage.xaml back=IsoStore:/" + TileImage, output);
                Assert.Contains("[agent] completed", output);
                // The drawn image must exist and be square with a side of 173 pixels.
                Assert.Equal(173, DrawnImageWidth());
            }
            finally
            {
                File.WriteAllText(PhoneApp.DataFile, original);
            }
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        [InlineData(98, true)]
        [InlineData(99, false)]
        public void OnlyOneTo98NewAppsAreDrawn(int newApps, bool drawn)
        {
            var app = PhoneApp.Start();
            app.Run("wait 3");
            // Stores a count that is newApps below 29, so the four cases differ only in this gap:
            // gaps of 1 and 98 expect a drawn image, and gaps of 0 and 99 expect none.
            IsolatedStorageSettings.ApplicationSettings["num"] = 29 - newApps;
            bool completed = false;
            var proxy = new AppUpdateInfoProxy { Completed = () => completed = true };
            proxy.BeginGetUpdate(true);
            Pump(app, () => completed);
            // DrawnImageWidth gives 0 when no file exists and -1 for a non-square image, so either
            // result counts as not drawn.
            Assert.Equal(drawn, DrawnImageWidth() == 173);
        }

        [Fact]
        public void AgentCompletesWhenTheServerCannotBeReached()
        {
            var app = PhoneApp.Start();
            app.Run("wait 3", "select PanoramaPage 5", "tap UpdteButton");
            var online = WebRequest.DefaultWebProxy;
            // Requests go through a proxy at port 1 on the local machine, so the connection fails.
            // DefaultWebProxy is static, which is why the original is put back afterwards.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                Assert.Contains("[agent] completed", app.Run("agent"));
            }
            finally
            {
                WebRequest.DefaultWebProxy = online;
            }
        }

        [Fact]
        public void EveryDrawnTileBackRaisesCompleted()
        {
            var app = PhoneApp.Start();
            int completed = 0;
            // Many draws, since a timer firing before its field is set shows only now and then.
            for (int i = 0; i < 3000; i++) new TileBackUI { Count = i }.Completed += () => completed++;
            // Passes only if all 3000 handlers run before Pump's 20 second limit.
            Pump(app, () => completed == 3000);
        }

        static void Pump(PhoneApp app, Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(20)) app.Host.Settle();
            Assert.True(done());
        }

        static int DrawnImageWidth()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(TileImage)) return 0;
                using (var stream = store.OpenFile(TileImage, FileMode.Open, FileAccess.Read))
                {
                    var bitmap = new BitmapImage();
                    bitmap.SetSource(stream);
                    // Returns -1 for a non-square bitmap, so the callers' comparison with 173
                    // fails.
                    return bitmap.PixelWidth == bitmap.PixelHeight ? bitmap.PixelWidth : -1;
                }
            }
        }
    }
}
