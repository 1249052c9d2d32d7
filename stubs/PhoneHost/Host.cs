// Plain stand-in of the phone itself, written for this project: it installs an app folder, starts
// the app's App class on a UI thread with a virtual clock, takes one typed command a line and
// prints what the phone would show. Tests drive the same class in-process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace PhoneHost
{
    public class Host
    {
        readonly string _appFolder;
        readonly Action<string> _output;
        readonly Queue<string> _script = new Queue<string>();
        XElement _manifest;

        /// <summary>Reads the next input line: a command, or the answer to a message box.</summary>
        public Func<string> ReadLine;

        public PhoneApplicationFrame Frame { get; private set; }
        public Application App { get; private set; }
        public IList<Assembly> Assemblies { get; private set; }
        public bool IsRunning { get; private set; }

        public Host(string appFolder, Action<string> output)
        {
            _appFolder = Path.GetFullPath(appFolder);
            _output = output;
            ReadLine = () => _script.Count > 0 ? _script.Dequeue() : null;
        }

        void Print(string tag, string text)
        {
            _output("[" + tag + "] " + text);
        }

        /// <summary>Installs the app folder and starts the app as the phone does.</summary>
        public void Start()
        {
            Phone.Reset();
            Phone.Output = _output;
            Phone.Answer = text =>
            {
                var answer = (ReadLine() ?? "cancel").Trim();
                Print("answer", answer);
                return answer.Equals("ok", StringComparison.OrdinalIgnoreCase);
            };
            UiThread.Install();
            Directory.SetCurrentDirectory(_appFolder);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("Shared/ShellContent");
            }
            _manifest = XElement.Load(Path.Combine(_appFolder, "Properties", "WMAppManifest.xml"));
            Assemblies = LoadAppAssemblies();
            Phone.AppAssemblies = Assemblies;
            var appType = Assemblies.SelectMany(a => a.GetTypes()).First(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
            IsRunning = true;
            Print("app", "started " + appType.FullName);
            Guard(() =>
            {
                App = (Application)Activator.CreateInstance(appType);
                Frame = App.RootVisual as PhoneApplicationFrame;
                var startPage = _manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
                Frame.Navigate(new Uri("/" + startPage.TrimStart('/'), UriKind.Relative));
            });
            Settle();
        }

        /// <summary>
        /// The app, its libraries and its agent are loaded afresh for each start, as the phone
        /// starts a new process; the phone's own classes are shared with the host.
        /// </summary>
        IList<Assembly> LoadAppAssemblies()
        {
            var context = new AppLoadContext(_appFolder);
            var list = new List<Assembly>();
            foreach (var file in Directory.GetFiles(_appFolder, "*.dll"))
            {
                if (Path.GetFileNameWithoutExtension(file) == "WindowsPhone" || !UsesPhone(file)) continue;
                list.Add(context.LoadFromAssemblyPath(file));
            }
            return list;
        }

        static bool UsesPhone(string file)
        {
            try
            {
                using (var stream = File.OpenRead(file))
                using (var pe = new PEReader(stream))
                {
                    if (!pe.HasMetadata) return false;
                    var md = pe.GetMetadataReader();
                    return md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == "WindowsPhone");
                }
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }

        class AppLoadContext : AssemblyLoadContext
        {
            readonly string _folder;

            public AppLoadContext(string folder) : base("app")
            {
                _folder = folder;
            }

            protected override Assembly Load(AssemblyName name)
            {
                var file = Path.Combine(_folder, name.Name + ".dll");
                if (name.Name == "WindowsPhone" || !File.Exists(file) || !UsesPhone(file)) return null;
                return LoadFromAssemblyPath(file);
            }
        }

        /// <summary>Runs one or more lines: commands, and the answers to message boxes they raise.</summary>
        public void Run(params string[] lines)
        {
            foreach (var line in lines) _script.Enqueue(line);
            while (IsRunning && _script.Count > 0) Execute(_script.Dequeue());
        }

        /// <summary>Runs what the phone still has to do: the UI queue and the requests on their way.</summary>
        public void Settle()
        {
            var watch = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                int ran = 0;
                Guard(() => ran = UiThread.RunPending());
                if (ran > 0 || Phone.PendingWork > 0 || !UiThread.IsIdle) quiet.Restart();
                else if (quiet.ElapsedMilliseconds > 150) return;
                Thread.Sleep(5);
            }
        }

        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Print("crash", e.GetType().Name + ": " + e.Message + " at " + (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim());
            }
        }

        public void Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "show": ShowPage(); break;
                case "tap": WithTarget(arg, e => { if (!Input.Tap(e)) Print("host", "nothing answers a tap on " + arg); }); break;
                case "select":
                    {
                        var space = arg.LastIndexOf(' ');
                        WithTarget(space > 0 ? arg.Substring(0, space) : arg, e => Input.Select(e, int.Parse(arg.Substring(space + 1))),
                            e => e.GetType().GetProperty("SelectedIndex") != null);
                        break;
                    }
                case "type":
                    {
                        var p = arg.Split(new[] { ' ' }, 2);
                        WithTarget(p[0], e => Input.Type(e, p.Length > 1 ? p[1] : ""));
                        break;
                    }
                case "key":
                    {
                        var p = arg.Split(' ');
                        WithTarget(p[0], e => Input.Key(e, Enum.Parse<System.Windows.Input.Key>(p.Length > 1 ? p[1] : "Enter")));
                        break;
                    }
                case "scroll": WithTarget(arg, e => { if (!Input.Scroll(e)) Print("host", arg + " does not scroll"); }); break;
                case "pinch":
                    {
                        var p = arg.Split(' ');
                        WithTarget(p[0], e => Input.Pinch(e, double.Parse(p[1], CultureInfo.InvariantCulture)));
                        break;
                    }
                case "drag":
                    {
                        var p = arg.Split(' ');
                        WithTarget(p[0], e => Input.Drag(e, double.Parse(p[1], CultureInfo.InvariantCulture), double.Parse(p[2], CultureInfo.InvariantCulture)));
                        break;
                    }
                case "appbar":
                    Guard(() =>
                    {
                        if (!(Frame.Content is PhoneApplicationPage page) || !Input.AppBar(page, arg)) Print("host", "no app-bar item " + arg);
                    });
                    break;
                case "back":
                    Guard(() =>
                    {
                        if (!Frame.HandleBackKey()) Close();
                    });
                    break;
                case "wait":
                    Guard(() => UiThread.Advance(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture))));
                    break;
                case "network":
                    Phone.NetworkAvailable = arg != "off";
                    if (!Phone.NetworkAvailable && !(WebRequest.DefaultWebProxy is NoNetwork)) _online = WebRequest.DefaultWebProxy;
                    WebRequest.DefaultWebProxy = Phone.NetworkAvailable ? _online ?? WebRequest.DefaultWebProxy : new NoNetwork();
                    Print("host", "network " + (Phone.NetworkAvailable ? "on" : "off"));
                    break;
                case "shake": Guard(() => Microsoft.Devices.Sensors.Accelerometer.Shake()); break;
                case "photo": Guard(() => Microsoft.Phone.Tasks.PhotoChooserTask.Answer(arg.Length > 0 ? Path.GetFullPath(arg, StartFolder) : null)); break;
                case "agent": RunAgent(); break;
                case "quit": Close(); break;
                default: Print("host", "unknown command: " + parts[0]); break;
            }
            if (IsRunning) Settle();
        }

        IWebProxy _online;

        /// <summary>With the network off, every request of the app fails, as on the phone.</summary>
        class NoNetwork : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) { throw new WebException("no network", WebExceptionStatus.ConnectFailure); }
            public bool IsBypassed(Uri host) { return false; }
        }

        /// <summary>The folder the host was started from, for paths the user types.</summary>
        public string StartFolder = Directory.GetCurrentDirectory();

        /// <summary>Closes the app as the phone does: application settings are saved.</summary>
        public void Close()
        {
            if (!IsRunning) return;
            // Close saves the settings and does not itself raise a closing event, whereas the
            // phone raises the Closing event of PhoneApplicationService before it ends the app.
            Guard(() => IsolatedStorageSettings.ApplicationSettings.Save());
            IsRunning = false;
            Print("app", "closed");
        }

        /// <summary>Runs the background agent the manifest names, while its periodic task is registered.</summary>
        void RunAgent()
        {
            // The agent runs here only when the agent command asks for it, in the app's own
            // process and with the app's loaded assemblies, whereas the phone schedules periodic
            // agents itself and runs them in a separate process.
            var agent = _manifest.Descendants().FirstOrDefault(e => e.Name.LocalName == "BackgroundServiceAgent");
            if (agent == null)
            {
                Print("agent", "the app has no background agent");
                return;
            }
            var name = agent.Attribute("Name").Value;
            if (Microsoft.Phone.Scheduler.ScheduledActionService.Find(name) == null)
            {
                Print("agent", name + " is not registered");
                return;
            }
            var type = Assemblies.First(a => a.GetName().Name == agent.Attribute("Source").Value).GetType(agent.Attribute("Type").Value);
            Phone.AgentCompleted = false;
            Print("agent", "invoked " + type.FullName);
            Guard(() =>
            {
                var instance = Activator.CreateInstance(type);
                type.GetMethod("OnInvoke", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Invoke(instance, new object[] { Microsoft.Phone.Scheduler.ScheduledActionService.Find(name) });
            });
            var watch = Stopwatch.StartNew();
            while (!Phone.AgentCompleted && watch.Elapsed < TimeSpan.FromSeconds(20)) Settle();
            if (!Phone.AgentCompleted) Print("agent", "did not complete");
        }

        void WithTarget(string target, Action<UIElement> action, Func<UIElement, bool> prefer = null)
        {
            var element = Find(target, prefer);
            if (element == null)
            {
                Print("host", "no element " + target);
                return;
            }
            Guard(() => action(element));
        }

        /// <summary>The shown roots: open popups (on top) first, then the page.</summary>
        IEnumerable<UIElement> Roots()
        {
            foreach (var popup in VisualTreeHelper.GetOpenPopups().Reverse())
                if (popup.Child != null) yield return popup.Child;
            if (Frame?.Content is UIElement page) yield return page;
        }

        static IEnumerable<DependencyObject> Walk(DependencyObject root)
        {
            yield return root;
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
                foreach (var d in Walk(VisualTreeHelper.GetChild(root, i)))
                    yield return d;
        }

        static bool Shown(DependencyObject d)
        {
            for (var e = d as UIElement; e != null; e = VisualTreeHelper.GetParent(e) as UIElement)
                if (e.Visibility != Visibility.Visible) return false;
            return true;
        }

        /// <summary>
        /// An element by x:Name, by its visible text, or as "Type" / "Type#N" (the N-th shown
        /// element of that type, from 1).
        /// </summary>
        public UIElement Find(string target, Func<UIElement, bool> prefer = null)
        {
            var all = Roots().SelectMany(Walk).OfType<UIElement>().ToList();
            var named = all.Where(e => e is FrameworkElement f && f.Name == target).ToList();
            if (named.Count > 0) return named.FirstOrDefault(prefer ?? (e => true)) ?? named[0];
            var texted = all.Where(Shown).FirstOrDefault(e => TextOf(e) == target);
            if (texted != null) return texted;
            var hash = target.LastIndexOf('#');
            var typeName = hash > 0 ? target.Substring(0, hash) : target;
            var index = hash > 0 && int.TryParse(target.Substring(hash + 1), out var n) ? n : 1;
            return all.Where(Shown).Where(e => e.GetType().Name == typeName).Skip(index - 1).FirstOrDefault();
        }

        /// <summary>The text an element shows of its own.</summary>
        public static string TextOf(object e)
        {
            switch (e)
            {
                case TextBlock t: return t.Text;
                case TextBox t: return t.Text;
                case AutoCompleteBox a: return a.Text;
                case ContentControl c when c.Content is string s: return s;
                case Image i: return (i.Source as System.Windows.Media.Imaging.BitmapImage)?.UriSource?.ToString();
                default: return null;
            }
        }

        /// <summary>Prints the current page: its named elements, list items, popups and app bar.</summary>
        public void ShowPage()
        {
            Guard(() =>
            {
                var page = Frame.Content as PhoneApplicationPage;
                Print("page", page == null ? "(none)" : page.GetType().FullName);
                var sb = new StringBuilder();
                foreach (var popup in VisualTreeHelper.GetOpenPopups())
                    if (popup.Child != null) Describe(popup.Child, sb, "  popup: ");
                if (page != null) Describe(page, sb, "  ");
                if (page?.ApplicationBar != null)
                {
                    foreach (var b in page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>())
                        sb.Append("  appbar button: ").Append(b.Text).Append(b.IsEnabled ? "" : " (disabled)").Append('\n');
                    foreach (var m in page.ApplicationBar.MenuItems.OfType<ApplicationBarMenuItem>())
                        sb.Append("  appbar menu: ").Append(m.Text).Append('\n');
                }
                foreach (var l in sb.ToString().TrimEnd('\n').Split('\n')) _output(l);
            });
        }

        void Describe(DependencyObject root, StringBuilder sb, string indent)
        {
            if (root is UIElement u && u.Visibility != Visibility.Visible) return;
            var name = (root as FrameworkElement)?.Name;
            if (root is ListBoxItem || root is ContentPresenter && VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(root)) is ItemsPresenter)
            {
                sb.Append(indent).Append("- ").Append(string.Join(" | ", Texts(root))).Append('\n');
                return;
            }
            var selected = root.GetType().GetProperty("SelectedIndex")?.GetValue(root);
            if (!string.IsNullOrEmpty(name))
            {
                sb.Append(indent).Append(name).Append(": ").Append(root.GetType().Name);
                var text = TextOf(root);
                if (text != null) sb.Append(" \"").Append(text).Append('"');
                if (selected != null) sb.Append(" selected ").Append(selected);
                if (root is ItemsControl ic) sb.Append(" items ").Append(ic.Items.Count);
                if (root is ProgressBar p) sb.Append(p.IsIndeterminate ? " busy" : " idle");
                if (root == System.Windows.Input.FocusManager.GetFocusedElement()) sb.Append(" (focus)");
                sb.Append('\n');
                indent += "  ";
            }
            else if (root is TextBlock tb && !string.IsNullOrEmpty(tb.Text))
                sb.Append(indent).Append('"').Append(tb.Text).Append("\"\n");
            if (root is Pivot || root is Panorama)
            {
                // Only the selected pane is on screen; the others show their headers.
                var panes = Walk(root).Where(d => d is PivotItem || d is PanoramaItem).ToList();
                for (int i = 0; i < panes.Count; i++)
                {
                    var pane = panes[i];
                    var header = pane.GetType().GetProperty("Header")?.GetValue(pane);
                    sb.Append(indent).Append(i == (int)selected ? "* " : "- ").Append(header is string h ? h : "pane " + i).Append('\n');
                    if (i == (int)selected) DescribeChildren(pane, sb, indent + "  ");
                }
                return;
            }
            DescribeChildren(root, sb, indent);
        }

        void DescribeChildren(DependencyObject root, StringBuilder sb, string indent)
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++) Describe(VisualTreeHelper.GetChild(root, i), sb, indent);
        }

        /// <summary>The shown texts inside an element, in tree order.</summary>
        public static IEnumerable<string> Texts(DependencyObject root)
        {
            return Walk(root).Where(Shown).Select(TextOf).Where(t => !string.IsNullOrEmpty(t));
        }
    }
}
