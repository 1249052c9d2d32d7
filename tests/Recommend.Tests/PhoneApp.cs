/*
 * Sets up one replacement catalog server for the whole test run and routes the app's HTTP traffic
 * to it. It also wraps a phone host whose printed lines are collected into Output. The static
 * constructor copies catalog.xml to a temp file so the server works on its own copy, then starts
 * the server. It points the http_proxy variable, HttpClient's default proxy and WebRequest's
 * default proxy at that server. The server and isolated store are shared, so the assembly
 * attribute turns off parallel tests. Start wipes the store unless told not to, and Run returns
 * only lines printed after it was called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Recommend.Tests
{
    /// <summary>
    /// Starts the app on the phone host against the replacement server, as a user would, and
    /// keeps what the phone printed.
    /// </summary>
    public sealed class PhoneApp
    {
        public static readonly CatalogServer.Server Server;
        public static readonly string DataFile;
        static readonly string AppFolder = AppContext.BaseDirectory;

        static PhoneApp()
        {
            // A GUID in the name gives each run its own copy of the data file.
            DataFile = Path.Combine(Path.GetTempPath(), "catalog-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppFolder, "catalog.xml"), DataFile);
            Server = new CatalogServer.Server(DataFile);
            // Start returns the port the server listens on, which is appended to the loopback
            // address.
            var address = "http://127.0.0.1:" + Server.Start();
            Environment.SetEnvironmentVariable("http_proxy", address);
            var proxy = new WebProxy(address);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
        }

        public readonly List<string> Output = new List<string>();
        public readonly PhoneHost.Host Host;

        PhoneApp()
        {
            // The host's line callback locks Output, as do the readers below.
            Host = new PhoneHost.Host(AppFolder, line => { lock (Output) Output.Add(line); });
        }

        /// <summary>Starts the app; a first start begins with an empty isolated store, as after install.</summary>
        public static PhoneApp Start(bool fresh = true)
        {
            // fresh defaults to true, so tests get an install-like empty store unless they pass
            // false.
            if (fresh) Wipe();
            var app = new PhoneApp();
            app.Host.Start();
            return app;
        }

        /// <summary>Types lines into the phone and returns what it printed meanwhile.</summary>
        public string Run(params string[] lines)
        {
            // Lines printed before this call are skipped, and only those added from here on are
            // joined with newlines.
            int from = Output.Count;
            Host.Run(lines);
            lock (Output) return string.Join("\n", Output.Skip(from));
        }

        public string All
        {
            get { lock (Output) return string.Join("\n", Output); }
        }

        public static void Wipe()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Removes top-level files first, then each directory recursively.
                foreach (var file in store.GetFileNames("*")) store.DeleteFile(file);
                foreach (var dir in store.GetDirectoryNames("*")) DeleteDirectory(store, dir);
            }
        }

        /// <summary>
        /// Isolated storage deletes only empty directories, so a directory's files and
        /// subdirectories are removed before the directory itself.
        /// </summary>
        static void DeleteDirectory(IsolatedStorageFile store, string dir)
        {
            foreach (var file in store.GetFileNames(dir + "/*")) store.DeleteFile(dir + "/" + file);
            foreach (var sub in store.GetDirectoryNames(dir + "/*")) DeleteDirectory(store, dir + "/" + sub);
            store.DeleteDirectory(dir);
        }
    }
}
