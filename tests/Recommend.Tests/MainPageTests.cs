/*
 * Checks the main page's top-20 pane against both the server and its isolated-storage cache. The
 * file also covers the title colour converter, the Top20Cache trimming rule, and the OnlyGetNum
 * baseline kept under "num". It then tests the update/activity parser together with the rating
 * prompt that follows. Tests that use the default fresh start get an empty isolated store. The
 * second start in the first test keeps the store so that the cache is visible. GetNum and the
 * parser test wait on the app's asynchronous callbacks and timed behaviour.
 */
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Recommend.Core;
using Recommend.Core.Mangers;
using Polenter.Serialization;
using Recommend.Data;
using UpdateTile;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The app starts on its main page, whose panes fill from the server and the caches.</summary>
    public class MainPageTests
    {
        [Fact]
        public void TopPaneShowsTheServersTop20AndTheNextStartShowsTheCacheFirst()
        {
            var app = PhoneApp.Start();
            app.Run("select PanoramaPage 1");
            var list = (ListBox)app.Host.Find("appList");
            // A first start shows all 20 items the server returns.
            Assert.Equal(20, list.Items.Count);
            Assert.Contains("天天跑酷", app.Run("show"));
            app.Run("quit");

            int asked = PhoneApp.Server.Requests.Count(r => r.Contains("act=top20"));
            // fresh: false keeps the store the first run wrote. The list shows the 6 cached items,
            // and right after start no new top20 request has been counted.
            var again = PhoneApp.Start(fresh: false);
            Assert.Equal(6, ((ListBox)again.Host.Find("appList")).Items.Count);
            Assert.Equal(asked, PhoneApp.Server.Requests.Count(r => r.Contains("act=top20")));
        }
    
        [Fact]
        public void TitleColorIsTheSixteenBitColour()
        {
            PhoneApp.Start();
            var converter = (System.Windows.Data.IValueConverter)System.Windows.Application.Current.Resources["TitleColorConverter"];
            // 63488 is 0xF800, which in 5-6-5 RGB sets all five red bits and no green or blue
            // bits, giving pure red.
            Assert.Equal(System.Windows.Media.Colors.Red, ((System.Windows.Media.SolidColorBrush)converter.Convert("63488", null, null, null)).Color);
        }

        [Fact]
        public void Top20CacheKeepsSixAndSkipsAnUnchangedFirst()
        {
            PhoneApp.Start();
            // Builds eight items with ids "1" to "8", each named with the prefix plus its id.
            AppItemInfoList List(string prefix) => new AppItemInfoList(Enumerable.Range(1, 8).Select(i => new AppItemInfo { AppID = "" + i, Name = prefix + i }));
            // With no previous first item, only 6 of the 8 are stored.
            Top20Cache<AppItemInfoList>.SaveToIso(List("a"), null);
            Assert.Equal(6, Cached().Count);
            // The passed item has id "1", the same as the new list's first. The save is skipped,
            // so the file still holds the "a" list and item 1 is "a2".
            Top20Cache<AppItemInfoList>.SaveToIso(List("b"), new AppItemInfo { AppID = "1" });
            Assert.Equal("a2", ((dynamic)Cached()[1]).Name);
        }

        // Read with the serializer: the items are of the app's own (separately loaded) types.
        static IList Cached()
        {
            // Opens the file the cache wrote under the name "top20". FileMode.Open throws if that
            // file is missing.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile("top20", FileMode.Open))
                return (IList)new SharpSerializer(true).Deserialize(file);
        }

        [Fact]
        public void OnlyGetNumBaselineThenDifference()
        {
            PhoneApp.Start();
            var settings = IsolatedStorageSettings.ApplicationSettings;
            // On an empty store, the first call records a baseline of 29 in "num" and reports "0".
            Assert.Equal("0", GetNum());
            Assert.Equal(29, settings["num"]);
            settings["num"] = 26;
            // With "num" set back to 26, the call reports 29 − 26 = 3 and stores 29 again.
            Assert.Equal("3", GetNum());
            Assert.Equal(29, settings["num"]);
        }

        /// <summary>
        /// Returns the value UpdateCompleted received, or null if nothing arrives within 500 × 10
        /// ms.
        /// </summary>
        static string GetNum()
        {
            string got = null;
            new OnlyGetNum { UpdateCompleted = x => got = x }.GetNum();
            for (int i = 0; i < 500 && got == null; i++) Thread.Sleep(10);
            return got;
        }

        [Theory]
        [InlineData(1, 1, 0)]
        [InlineData(0, 0, 1)]
        public void UpDateAndActiveParserFlags(int score, int update, int active)
        {
            var app = PhoneApp.Start();
            var context = new DataContext($"<data><isscore>{score}</isscore><softUpadte><updateStatus>{update}</updateStatus><noticTitle/><noticContent/>"
                + $"</softUpadte><softActivity><activityStatus>{active}</activityStatus><activityID>7</activityID><activityTitle/><activityContent/><activityLink/></softActivity></data>");
            new UpDateAndActiveParser().Parse(context);
            app.Host.Settle();
            var info = (UpDateAndActiveInfo)context.Result;
            Assert.Equal(update == 1, info.HasUpDate);
            Assert.Equal(active == 1, info.HasActive);
            // ID is 7 only when the activity flag is 1 and 0 otherwise, so with activity off the
            // id in the reply is not kept.
            Assert.Equal(active * 7, info.ActiveInfo.ID);
            // The rating prompt must not appear within the first wait of 49. It appears after one
            // more only when isscore is 1.
            Assert.DoesNotContain("评个分", app.Run("wait 49"));
            Assert.Equal(score == 1, app.Run("wait 1").Contains("评个分"));
        }
    }
}
