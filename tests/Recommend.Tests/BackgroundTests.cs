/*
 * Covers the background picker. One test picks and confirms a picture, then restarts and finds it
 * as the frame background. The other test checks how BackgroudManger handles an unknown mode and a
 * duplicate mode key.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xunit;

namespace Recommend.Tests
{
    /// <summary>The background picture is picked, confirmed, and kept for the next start.</summary>
    public class BackgroundTests
    {
        [Fact]
        public void ConfirmedPictureIsSavedAndIsTheBackgroundOfTheNextStart()
        {
            var app = PhoneApp.Start();
            // A cancelled chooser on a page that was left does not take the next pick.
            var output = app.Run("wait 3", "appbar 更换背景", "appbar 媒体库", "photo", "back", "appbar 更换背景", "appbar 媒体库",
                "photo Resources/Images/BackgroundImage/4.jpg", "select imageList 1", "select imageList 2", "appbar 确定");
            Assert.Contains("[nav] back to /Pages/AppMainPage.xaml", output);
            Assert.DoesNotContain("[crash]", output);
            app.Run("quit");
            // The confirmed picture is saved as beijing.jpg in isolated storage, and quitting must
            // not remove it.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) Assert.True(store.FileExists("beijing.jpg"));

            // fresh: false starts again and keeps the stored data. The background must be that
            // saved picture: its bitmap has no UriSource, is 480 pixels wide and is drawn at
            // opacity 0.5.
            var brush = (ImageBrush)PhoneApp.Start(fresh: false).Host.Frame.Background;
            var bitmap = (BitmapImage)brush.ImageSource;
            Assert.Null(bitmap.UriSource);
            Assert.Equal(480, bitmap.PixelWidth);
            Assert.Equal(0.5, brush.Opacity);
        }

        [Fact]
        public void UnknownModeDoesNothingAndAKeyIsAddedOnce()
        {
            PhoneApp.Start();
            // 相机 is not a mode that was added, since ModeList holds only 媒体库, so GetImage must not
            // raise ImageSelected.
            var manager = new BackgroudManger(new Frame()) { Mode = "相机" };
            bool raised = false;
            manager.ImageSelected += (s, e) => raised = true;
            manager.GetImage();
            Assert.False(raised);
            // Adding an existing mode key again throws ArgumentException and leaves ModeList with
            // a single entry.
            Assert.Throws<ArgumentException>(() => manager.AddSelectImage<MediaSelectImage>("媒体库"));
            Assert.Equal(new[] { "媒体库" }, manager.ModeList);
        }
    }
}
