// Plain stand-in for the phone's IsolatedStorageSettings, written for this project.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using WindowsPhone;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's key/value settings, kept in the file "__ApplicationSettings" of the isolated store. Each value is
    /// stored as its type name and JSON text and is made again as its own type the first time it is read, so
    /// entries whose types are not loaded (the agent runs without the app's assembly) are written back untouched.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static readonly object Gate = new object();
        static IsolatedStorageSettings _application;

        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly Dictionary<string, JsonNode> _stored = new Dictionary<string, JsonNode>();

        IsolatedStorageSettings() { }

        /// <summary>Read from the isolated store on first access.</summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (Gate) { return _application ??= Load(); }
            }
        }

        /// <summary>Host (app start): forgets the loaded settings, so the next access reads the file again.</summary>
        public static void Reset()
        {
            lock (Gate) { _application = null; }
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (JsonNode.Parse(stream) is JsonObject entries)
                        foreach (var pair in entries) settings._stored[pair.Key] = pair.Value?.DeepClone();
                }
            }
            return settings;
        }

        public bool Contains(string key)
        {
            lock (_values) { return _values.ContainsKey(key) || _stored.ContainsKey(key); }
        }

        /// <summary>A missing key throws KeyNotFoundException.</summary>
        public object this[string key]
        {
            get
            {
                lock (_values)
                {
                    if (_values.TryGetValue(key, out var value)) return value;
                    if (!_stored.TryGetValue(key, out var node)) throw new KeyNotFoundException("The key is not in the settings: " + key);
                    value = TypedJson.FromNode(node);
                    _stored.Remove(key);
                    return _values[key] = value;
                }
            }
            set
            {
                lock (_values)
                {
                    _stored.Remove(key);
                    _values[key] = value;
                }
            }
        }

        /// <summary>A key already present throws ArgumentException.</summary>
        public void Add(string key, object value)
        {
            lock (_values)
            {
                if (Contains(key)) throw new ArgumentException("An entry with the same key already exists: " + key);
                _values.Add(key, value);
            }
        }

        public bool Remove(string key)
        {
            lock (_values) { return _values.Remove(key) | _stored.Remove(key); }
        }

        /// <summary>Writes every entry to the isolated store.</summary>
        public void Save()
        {
            string text;
            lock (_values)
            {
                var entries = new JsonObject();
                foreach (var pair in _stored) entries[pair.Key] = pair.Value?.DeepClone();
                foreach (var pair in _values) entries[pair.Key] = TypedJson.ToNode(pair.Value);
                text = entries.ToJsonString();
            }
            lock (Gate)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var writer = new StreamWriter(store.CreateFile(FileName))) writer.Write(text);
            }
        }
    }
}
