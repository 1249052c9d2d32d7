/*
 * Covers the category list page, which loads page by page and filters by genre. It also covers the
 * task manager that runs one load per task name, the private end-index rule called through
 * reflection, and NavigationMessage's query parsing. Requests on the shared replacement server are
 * counted by substring, so each test compares counts before and after its own actions rather than
 * totals.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Navigation;
using Recommend.Items;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The category lists load page by page and filter by genre.</summary>
    public class ShowPageTests
    {
        /// <summary>
        /// Counts every request seen so far that contains the fragment.
        /// </summary>
        static int Asked(string part) => PhoneApp.Server.Requests.Count(r => r.Contains(part));

        [Fact]
        public void PagesUntilCompleteThenFiltersByGenre()
        {
            var app = PhoneApp.Start();
            app.Run("tap 中文应用");
            var list = (ListBox)app.Host.Find("batchLoadList");
            Assert.Equal(10, list.Items.Count);
            // The second page brings the list to 15, fewer than a full 10 more. After that, a
            // further scroll sends no chnsoft request.
            app.Run("scroll loadList");
            Assert.Equal(15, list.Items.Count);
            int asked = Asked("act=chnsoft");
            app.Run("scroll loadList");
            Assert.Equal(asked, Asked("act=chnsoft"));
            app.Run("appbar 分类", "select sortList 1");
            Assert.Equal(4, list.Items.Count);
            // Picking a genre restarts paging at start 0, end 10, with cid set.
            Assert.Contains("act=chnsoft&cid=1&start=0&end=10", PhoneApp.Server.Requests.Last(r => r.Contains("Getlist")));
        }

        [Fact]
        public void ManagerRunsOneLoadPerName()
        {
            var app = PhoneApp.Start();
            var first = new LoadListItemTask { TaskName = "like", TaskType = TaskType.QuavaLix, Host = new ListBox() };
            var second = new LoadListItemTask { TaskName = "like", TaskType = TaskType.QuavaLix, Host = new ListBox() };
            var done = new LoadListItemTask { TaskName = "updateNew", Host = new ListBox(), IsCompleted = true };
            int asked = Asked("act=like");
            // Two requests are sent in total. The repeated call on first adds none, and second,
            // which is idle right after its call, loads later with 5 items. A task already marked
            // completed is not loaded.
            LoadListItemTaskManager.FreeLoadTask(first);
            LoadListItemTaskManager.FreeLoadTask(first);
            LoadListItemTaskManager.FreeLoadTask(second);
            LoadListItemTaskManager.FreeLoadTask(done);
            Assert.True(first.IsLoading);
            Assert.False(second.IsLoading);
            app.Host.Settle();
            Assert.Equal(asked + 2, Asked("act=like"));
            Assert.Equal(5, second.Host.Items.Count);
            Assert.Null(done.Host.ItemsSource);
        }

        [Theory]
        [InlineData("", 30)]
        [InlineData("50", 30)]
        [InlineData("25", 25)]
        public void GetEndIndex(string next, int end)
        {
            // Start 20 plus Count 10 gives 30. A numeric NextCode below that (25) caps the end,
            // one above (50) does not, and an empty one leaves 30.
            var task = new LoadListItemTask { Start = 20, Count = 10, NextCode = next };
            // GetEndIndex is private and static, so it is reached through reflection.
            var method = typeof(LoadListItemTaskManager).GetMethod("GetEndIndex", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(end, method.Invoke(null, new object[] { task }));
        }

        [Fact]
        public void NavigationMessageQuery()
        {
            // The empty pairs from the doubled and trailing & are ignored, leaving two parameters.
            var message = new NavigationMessage { TargetUri = new Uri("/Pages/ShowPage.xaml?Type=chnsoft&&id=5&", UriKind.Relative) };
            Assert.Equal(2, message.Params.Count);
            Assert.Equal("chnsoft", message.Params["Type"]);
            Assert.Equal("5", message.Params["id"]);
        }
    }
}
