// Plain stand-in for the phone's own record of pinned tiles and scheduled actions, written for this project.
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.Json;

namespace WindowsPhone
{
    /// <summary>
    /// Tiles the app created and actions it scheduled, kept in the file "__PhoneState" of the isolated store so
    /// they last across app starts. Callers hold Gate around Load ... Save.
    /// </summary>
    internal sealed class PhoneState
    {
        const string FileName = "__PhoneState";
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
        public static readonly object Gate = new object();

        public List<TileState> Tiles = new List<TileState>();
        public List<Microsoft.Phone.Scheduler.PeriodicTask> Actions = new List<Microsoft.Phone.Scheduler.PeriodicTask>();

        public static PhoneState Load()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return new PhoneState();
                using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    try { return JsonSerializer.Deserialize<PhoneState>(stream, Options) ?? new PhoneState(); }
                    catch (JsonException) { return new PhoneState(); }
                }
            }
        }

        public void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(FileName))
                JsonSerializer.Serialize(stream, this, Options);
        }
    }

    internal sealed class TileState
    {
        public string NavigationUri, Title, BackgroundImage, BackTitle, BackContent, BackBackgroundImage;
        public int? Count;
    }
}
