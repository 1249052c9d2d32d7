// Plain stand-in for the phone's Silverlight runtime (the UI thread's queue, the dispatcher and its timers on a
// virtual clock), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        Dispatcher() { }

        public bool CheckAccess() => WindowsPhone.UiThread.IsUiThread;

        /// <summary>Posts the action to the UI queue (from any thread).</summary>
        public void BeginInvoke(Action a) => WindowsPhone.UiThread.Post(a);

        public void BeginInvoke(Delegate d, params object[] args) => WindowsPhone.UiThread.Post(() => d.DynamicInvoke(args));
    }

    /// <summary>Ticks on the host's virtual clock (UiThread.Advance), on the UI thread.</summary>
    public class DispatcherTimer
    {
        internal TimeSpan Due;
        internal long Order;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = WindowsPhone.UiThread.Now + (Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1));
            IsEnabled = true;
            WindowsPhone.UiThread.Arm(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            WindowsPhone.UiThread.Disarm(this);
        }

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }
}

namespace WindowsPhone
{
    using System.Windows.Threading;

    /// <summary>
    /// The phone's UI thread for the host: a queue of actions, a SynchronizationContext that posts to it, a virtual
    /// clock for DispatcherTimer, and LayoutUpdated on the shown tree after the queue has run.
    /// </summary>
    public static class UiThread
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> Queue = new Queue<Action>();
        static readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        static Thread _thread;
        static TimeSpan _now;
        static long _order;

        /// <summary>Makes the calling thread the UI thread; resets the queue, the timers and the clock.</summary>
        public static void Install()
        {
            _thread = Thread.CurrentThread;
            Reset();
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
        }

        internal static void Reset()
        {
            lock (Gate)
            {
                Queue.Clear();
                Timers.Clear();
                _now = TimeSpan.Zero;
            }
        }

        internal static bool IsUiThread => _thread == null || _thread == Thread.CurrentThread;

        /// <summary>Queues an action for the UI thread (from any thread).</summary>
        public static void Post(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (Gate)
            {
                Queue.Enqueue(action);
            }
        }

        /// <summary>Runs at once on the UI thread, else posts.</summary>
        internal static void Run(Action action)
        {
            if (IsUiThread) action(); else Post(action);
        }

        public static bool IsIdle
        {
            get { lock (Gate) return Queue.Count == 0; }
        }

        /// <summary>
        /// Runs queued actions (also those queued meanwhile) until the queue is empty, then raises LayoutUpdated on
        /// the shown tree when anything ran or the tree changed, and runs what that queued (a bounded number of
        /// rounds). An exception of an action reaches the caller; the rest stays queued. Returns the actions run.
        /// </summary>
        public static int RunPending()
        {
            int total = 0;
            for (int round = 0; round < 10; round++)
            {
                int ran = 0;
                while (true)
                {
                    Action next;
                    lock (Gate)
                    {
                        if (Queue.Count == 0) break;
                        next = Queue.Dequeue();
                    }
                    ran++;
                    total++;
                    next();
                }
                if (ran == 0 && !Tree.Changed) break;
                Tree.Changed = false;
                Tree.RaiseLayoutUpdated();
            }
            return total;
        }

        /// <summary>The virtual clock; it starts at 0 and moves only through Advance.</summary>
        public static TimeSpan Now
        {
            get { lock (Gate) return _now; }
        }

        /// <summary>Moves the clock forward, firing due timer ticks in time order, each followed by RunPending.</summary>
        public static void Advance(TimeSpan span)
        {
            TimeSpan end;
            lock (Gate) end = _now + span;
            while (true)
            {
                DispatcherTimer next;
                lock (Gate)
                {
                    next = Timers.Where(t => t.Due <= end).OrderBy(t => t.Due).ThenBy(t => t.Order).FirstOrDefault();
                    if (next == null) { _now = end; break; }
                    if (next.Due > _now) _now = next.Due;
                    Timers.Remove(next);
                }
                var due = next.Due;
                next.RaiseTick();
                // A timer still enabled (and not restarted by its handler) ticks again one interval later.
                if (next.IsEnabled && next.Due == due)
                {
                    next.Due = due + (next.Interval > TimeSpan.Zero ? next.Interval : TimeSpan.FromMilliseconds(1));
                    Arm(next);
                }
                RunPending();
                // A reply on its way arrives before the clock moves on: on the phone it takes far less than a tick's seconds.
                if (Phone.PendingWork > 0)
                {
                    var quiet = System.Diagnostics.Stopwatch.StartNew();
                    for (int i = 0; i < 4000 && quiet.ElapsedMilliseconds < 100; i++)
                    {
                        if (Phone.PendingWork > 0 || RunPending() > 0) quiet.Restart();
                        Thread.Sleep(5);
                    }
                }
            }
            RunPending();
        }

        internal static void Arm(DispatcherTimer timer)
        {
            lock (Gate)
            {
                Timers.Remove(timer);
                timer.Order = ++_order;
                Timers.Add(timer);
            }
        }

        internal static void Disarm(DispatcherTimer timer)
        {
            lock (Gate) Timers.Remove(timer);
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    UiThread.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    done.Wait();
                    if (error != null) throw error;
                }
            }

            public override void OperationStarted() => Phone.BeginWork();
            public override void OperationCompleted() => Phone.EndWork();
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
