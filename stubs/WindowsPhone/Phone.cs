// Plain stand-in of a host: the link between the phone's classes (this assembly) and the
// program that plays the phone (stubs/PhoneHost). Nothing here is a phone API.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace WindowsPhone
{
    /// <summary>
    /// What the phone shows goes out through Print; what the user answers comes in through
    /// Answer; static state of the stand-in is cleared by Reset when an app starts again.
    /// </summary>
    public static class Phone
    {
        static readonly List<Action> _resets = new List<Action>();
        static int _pendingWork;

        /// <summary>Where printed lines go; the host sets it.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>Answers a message box (ok = true); the host reads the next input line.</summary>
        public static Func<string, bool> Answer = text => true;

        /// <summary>Whether the phone has a network (host command `network on|off`).</summary>
        public static bool NetworkAvailable = true;

        /// <summary>Total memory the phone reports, in bytes.</summary>
        public static long TotalMemory = 512L * 1024 * 1024;

        /// <summary>The assemblies of the running app (app, its libraries, its agent); type lookups by name search these first.</summary>
        public static IList<Assembly> AppAssemblies = new List<Assembly>();

        /// <summary>Set when a background agent calls NotifyComplete.</summary>
        public static bool AgentCompleted;

        /// <summary>Prints one line tagged with what shows it, e.g. "[toast] text".</summary>
        public static void Print(string tag, string text)
        {
            Output("[" + tag + "] " + text);
        }

        /// <summary>Work on its way outside the UI thread (a download, an image fetch).</summary>
        public static int PendingWork
        {
            get { return Volatile.Read(ref _pendingWork); }
        }

        public static void BeginWork()
        {
            Interlocked.Increment(ref _pendingWork);
        }

        public static void EndWork()
        {
            Interlocked.Decrement(ref _pendingWork);
        }

        /// <summary>A class with static state registers how to clear it.</summary>
        public static void OnReset(Action reset)
        {
            lock (_resets) { _resets.Add(reset); }
        }

        /// <summary>Clears the stand-in's static state before an app starts (again) in this process.</summary>
        public static void Reset()
        {
            Action[] resets;
            lock (_resets) { resets = _resets.ToArray(); }
            foreach (var reset in resets) reset();
            AgentCompleted = false;
            Interlocked.Exchange(ref _pendingWork, 0);
        }

        /// <summary>Finds a type by full name in the running app's assemblies, then in every loaded one.</summary>
        public static Type FindType(string fullName)
        {
            foreach (var assembly in AppAssemblies)
            {
                var type = assembly.GetType(fullName);
                if (type != null) return type;
            }
            var own = typeof(Phone).Assembly.GetType(fullName);
            if (own != null) return own;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName);
                if (type != null) return type;
            }
            return null;
        }
    }
}
