/*
 * Tests favourites through the UI across a restart, and tests CollectManager's add and remove
 * rules directly.
 */
using System.Linq;
using System.Windows.Controls;
using Recommend.Core;
using Recommend.Data;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>Favourites, kept across starts.</summary>
    public class CollectTests
    {
        [Fact]
        public void FavouritesSurviveARestart()
        {
            var app = PhoneApp.Start();
            app.Run("tap 中文应用", "select batchLoadList 0", "appbar 收藏", "back", "select batchLoadList 1", "appbar 收藏", "back", "back",
                "tap 完全免费", "appbar 收藏");
            // Two apps were collected from the list, so the favourites list must hold two items
            // before one is deleted.
            Assert.Equal(2, ((ListBox)app.Host.Find("collectList")).Items.Count);
            app.Run("tap 删除", "back", "back", "back", "ok");

            var again = PhoneApp.Start(fresh: false);
            again.Run("tap 完全免费", "appbar 收藏");
            // Item names are read by reflection from the list's items after the restart.
            var names = ((ListBox)again.Host.Find("collectList")).Items.Cast<object>().Select(i => i.GetType().GetProperty("Name").GetValue(i));
            Assert.Equal(new object[] { "水果消消乐" }, names);
        }

        [Fact]
        public void CollectManagerAddsOnceAndRemovesOnlyWhatItHolds()
        {
            PhoneApp.Start();
            var item = new AppItemInfo { AppID = "1001" };
            Assert.True(CollectManager.Current.AddItem(item));
            // A different object with the same AppID is refused, so duplicates are found by AppID.
            Assert.False(CollectManager.Current.AddItem(new AppItemInfo { AppID = "1001" }));
            Assert.False(CollectManager.Current.Remove(new AppItemInfo { AppID = "1002" }));
            Assert.True(CollectManager.Current.Remove(item));
            // Removing an id that is not held returns false, and removing an item twice succeeds
            // only the first time.
            Assert.False(CollectManager.Current.Remove(item));
        }
    }
}
