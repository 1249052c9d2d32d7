// Plain stand-in for the phone's launchers and choosers (Microsoft.Phone.Tasks), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications = 1, Music = 2 }

    public enum TaskResult { None = 0, OK = 1, Cancel = 2 }

    /// <summary>Opens the store page of an app; with no identifier, of this app.</summary>
    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; } = MarketplaceContentType.Applications;

        public void Show() => WindowsPhone.Phone.Print("task", "marketplace detail " + (string.IsNullOrEmpty(ContentIdentifier) ? "(this app)" : ContentIdentifier));
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show() => WindowsPhone.Phone.Print("task", "marketplace review");
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show() => WindowsPhone.Phone.Print("task", "browser " + Uri?.OriginalString);
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(TaskResult taskResult) => TaskResult = taskResult;

        public TaskResult TaskResult { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult(TaskResult taskResult) : base(taskResult) { }

        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }

    /// <summary>
    /// Shows the picture picker; it completes when the host calls PhotoChooserTask.Answer with a file path (or
    /// null: cancelled). Completed is raised on the UI thread.
    /// </summary>
    public sealed class PhotoChooserTask
    {
        static readonly List<PhotoChooserTask> Waiting = new List<PhotoChooserTask>();

        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            lock (Waiting) { if (!Waiting.Contains(this)) Waiting.Add(this); }
            WindowsPhone.Phone.Print("task", "photo chooser");
        }

        /// <summary>Host: the user picks the file at path, or cancels (null). False when no chooser is shown.</summary>
        public static bool Answer(string path)
        {
            PhotoChooserTask[] tasks;
            lock (Waiting) { tasks = Waiting.ToArray(); }
            if (tasks.Length == 0) return false;
            byte[] bytes = path == null ? null : File.ReadAllBytes(path);
            lock (Waiting) { Waiting.RemoveAll(t => Array.IndexOf(tasks, t) >= 0); }
            foreach (var task in tasks)
            {
                var result = bytes == null ? new PhotoResult(TaskResult.Cancel)
                    : new PhotoResult(TaskResult.OK) { ChosenPhoto = new MemoryStream(bytes, false), OriginalFileName = Path.GetFullPath(path) };
                Action complete = () => task.Completed?.Invoke(task, result);
                Deployment.Current.Dispatcher.BeginInvoke(complete);
            }
            return true;
        }

        internal static void Forget()
        {
            lock (Waiting) { Waiting.Clear(); }
        }
    }
}
