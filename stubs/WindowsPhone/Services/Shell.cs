// Plain stand-in for the phone's shell classes (Microsoft.Phone.Shell: tiles, system tray), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WindowsPhone;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }
        public Uri BackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    /// <summary>
    /// A tile on the start screen. ActiveTiles lists only the tiles the app created with Create (the primary tile
    /// is left out); tiles last across app starts.
    /// </summary>
    public sealed class ShellTile
    {
        ShellTile(string navigationUri)
        {
            NavigationUri = new Uri(navigationUri, UriKind.RelativeOrAbsolute);
        }

        public Uri NavigationUri { get; private set; }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get
            {
                lock (PhoneState.Gate) { return PhoneState.Load().Tiles.Select(t => new ShellTile(t.NavigationUri)).ToList(); }
            }
        }

        /// <summary>A tile for the same address already pinned throws InvalidOperationException.</summary>
        public static void Create(Uri navigationUri, ShellTileData initialData) => Change(navigationUri.OriginalString, initialData, true);

        /// <summary>Changes the parts of the tile the data sets.</summary>
        public void Update(ShellTileData data) => Change(NavigationUri.OriginalString, data, false);

        static void Change(string navigationUri, ShellTileData data, bool create)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var standard = data as StandardTileData ?? new StandardTileData { Title = data.Title };
            lock (PhoneState.Gate)
            {
                var state = PhoneState.Load();
                var tile = state.Tiles.FirstOrDefault(t => t.NavigationUri == navigationUri);
                if (create && tile != null) throw new InvalidOperationException("Tiles can only be created once for each navigation address.");
                if (!create && tile == null) throw new InvalidOperationException("The tile is no longer pinned.");
                if (create) state.Tiles.Add(tile = new TileState { NavigationUri = navigationUri });
                tile.Title = standard.Title ?? tile.Title;
                tile.Count = standard.Count ?? tile.Count;
                tile.BackgroundImage = standard.BackgroundImage?.OriginalString ?? tile.BackgroundImage;
                tile.BackTitle = standard.BackTitle ?? tile.BackTitle;
                tile.BackContent = standard.BackContent ?? tile.BackContent;
                tile.BackBackgroundImage = standard.BackBackgroundImage?.OriginalString ?? tile.BackBackgroundImage;
                state.Save();
            }
            WindowsPhone.Phone.Print("tile", (create ? "created " : "updated ") + navigationUri
                + (standard.Title != null ? " title=" + standard.Title : "")
                + (standard.Count != null ? " count=" + standard.Count : "")
                + (standard.BackgroundImage != null ? " background=" + standard.BackgroundImage.OriginalString : "")
                + (standard.BackTitle != null ? " backtitle=" + standard.BackTitle : "")
                + (standard.BackContent != null ? " backcontent=" + standard.BackContent : "")
                + (standard.BackBackgroundImage != null ? " back=" + standard.BackBackgroundImage.OriginalString : ""));
        }
    }

    /// <summary>The status bar: only the progress indicator's text is shown (printed).</summary>
    public static class SystemTray
    {
        static ProgressIndicator _progressIndicator;

        public static ProgressIndicator ProgressIndicator
        {
            get { return _progressIndicator; }
            set
            {
                _progressIndicator = value;
                // The text is printed only when an indicator is assigned here, so later changes to
                // its Text print nothing, unlike the phone's tray, which shows them as they
                // happen.
                if (!string.IsNullOrEmpty(value?.Text)) WindowsPhone.Phone.Print("tray", value.Text);
            }
        }

        /// <summary>Whether the page shows the status bar; nothing is drawn.</summary>
        public static void SetIsVisible(DependencyObject element, bool isVisible) { }

        /// <summary>
        /// Opacity is ignored in this stub, whereas the phone's SystemTray applies it to the status
        /// bar.
        /// </summary>
        public static void SetOpacity(DependencyObject element, double opacity) { }
    }

    public class ProgressIndicator : DependencyObject
    {
        public string Text { get; set; }
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public double Value { get; set; }
    }
}
