// Plain stand-in for the phone's Silverlight runtime (frame, pages, navigation), written for this project.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml.Linq;
using WindowsPhone;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New = 0, Back = 1, Forward = 2, Refresh = 3 }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        internal NavigationEventArgs(object content, Uri uri, NavigationMode mode) : this(content, uri) { NavigationMode = mode; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public sealed class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public sealed class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    /// <summary>
    /// This NavigationService offers only Navigate, GoBack, CanGoBack and Source. The phone's
    /// NavigationService also has members such as BackStack, RemoveBackEntry and GoForward.
    /// </summary>
    public sealed class NavigationService
    {
        readonly System.Windows.Controls.Frame _frame;
        internal NavigationService(System.Windows.Controls.Frame frame) { _frame = frame; }
        public bool Navigate(Uri source) => _frame.Navigate(source);
        public void GoBack() => _frame.GoBack();
        public bool CanGoBack => _frame.CanGoBack;
        public Uri Source => _frame.Source;
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }

        internal void RaiseNavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);
        internal void RaiseNavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
        internal void RaiseNavigatingFrom(NavigatingCancelEventArgs e) => OnNavigatingFrom(e);
    }

    /// <summary>
    /// Navigation is posted to the UI queue (the caller finishes first). "/Asm;component/Pages/X.xaml?a=b" and
    /// "/Pages/X.xaml?a=b" name the page whose markup (embedded as "Pages/X.xaml") has that x:Class.
    /// </summary>
    public class Frame : ContentControl
    {
        readonly Stack<(Page Page, string Uri)> _back = new Stack<(Page, string)>();
        bool _holdContent;
        string _current;

        public Frame()
        {
            NavigationService = new NavigationService(this);
        }

        internal NavigationService NavigationService { get; private set; }
        public Uri Source => _current == null ? null : new Uri(_current, UriKind.Relative);
        public bool CanGoBack => _back.Count > 0;
        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;

        internal override bool ChildrenShown => _loaded && !_holdContent;

        public bool Navigate(Uri source)
        {
            UiThread.Post(() => Go(Normalize(source.OriginalString), NavigationMode.New, null));
            return true;
        }

        public void GoBack()
        {
            if (_back.Count == 0) throw new InvalidOperationException("There is no page to go back to.");
            UiThread.Post(() =>
            {
                if (_back.Count == 0) return;
                var entry = _back.Peek();
                Go(entry.Uri, NavigationMode.Back, entry.Page);
            });
        }

        /// <summary>Drops "/Asm;component"; keeps the query.</summary>
        static string Normalize(string uri)
        {
            int component = uri.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (component >= 0) uri = uri.Substring(component + ";component".Length);
            return uri.StartsWith("/") ? uri : "/" + uri;
        }

        void Go(string uri, NavigationMode mode, Page back)
        {
            var target = new Uri(uri, UriKind.Relative);
            var old = Content as Page;
            var navigating = new NavigatingCancelEventArgs(target, mode);
            Navigating?.Invoke(this, navigating);
            old?.RaiseNavigatingFrom(navigating);
            if (navigating.Cancel) return;
            Page page = back;
            if (page == null)
            {
                try { page = (Page)Activator.CreateInstance(PageType(uri.Split('?')[0])); }
                catch (Exception e)
                {
                    var error = e is System.Reflection.TargetInvocationException ? e.InnerException : e;
                    var failed = new NavigationFailedEventArgs(target, error);
                    NavigationFailed?.Invoke(this, failed);
                    if (failed.Handled) return;
                    throw new InvalidOperationException("Navigation to " + uri + " failed: " + error.Message, error);
                }
            }
            else _back.Pop();
            var args = new NavigationEventArgs(page, target, mode);
            old?.RaiseNavigatedFrom(args);
            if (old != null && mode == NavigationMode.New) _back.Push((old, _current));
            _current = uri;
            Phone.Print("nav", (mode == NavigationMode.Back ? "back to " : "") + uri);
            page.NavigationService = NavigationService;
            page.NavigationContext = new NavigationContext(Query(uri));
            // The new page is shown (Loaded) only after OnNavigatedTo and Navigated, as on the phone.
            _holdContent = true;
            try { Content = page; }
            finally { _holdContent = false; }
            page.RaiseNavigatedTo(args);
            Navigated?.Invoke(this, args);
            if (_loaded && Content == page) Tree.Enter(page);
        }

        static Dictionary<string, string> Query(string uri)
        {
            var query = new Dictionary<string, string>();
            int mark = uri.IndexOf('?');
            if (mark < 0) return query;
            foreach (var pair in uri.Substring(mark + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                query[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return query;
        }

        /// <summary>The x:Class of the page markup embedded under that path in the app's assemblies.</summary>
        static Type PageType(string path)
        {
            string name = path.TrimStart('/');
            foreach (var assembly in Phone.AppAssemblies)
            {
                using (var stream = assembly.GetManifestResourceStream(name))
                {
                    if (stream == null) continue;
                    string cls = (string)XDocument.Load(stream).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
                    return Phone.FindType(cls) ?? throw new XamlParseException("No class " + cls + " for " + path);
                }
            }
            throw new FileNotFoundException("No page markup " + name + " in the app's assemblies.");
        }
    }
}
