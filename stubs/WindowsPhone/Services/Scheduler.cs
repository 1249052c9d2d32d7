// Plain stand-in for the phone's scheduler (Microsoft.Phone.Scheduler), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsPhone;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name) => Name = string.IsNullOrEmpty(name) ? throw new ArgumentNullException(nameof(name)) : name;

        public string Name { get; private set; }
        public string Description { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime ExpirationTime { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsScheduled { get; internal set; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name) { }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name) { }
    }

    /// <summary>The registered actions (periodic tasks) last across app starts.</summary>
    public static class ScheduledActionService
    {
        /// <summary>The action registered under name, or null.</summary>
        public static ScheduledAction Find(string name) => GetActions<ScheduledAction>().FirstOrDefault(a => a.Name == name);

        /// <summary>Every registered action of type T (the host finds the agent's task here).</summary>
        public static IEnumerable<T> GetActions<T>() where T : ScheduledAction
        {
            lock (PhoneState.Gate)
            {
                var actions = PhoneState.Load().Actions;
                actions.ForEach(a => a.IsScheduled = true);
                return actions.OfType<T>().ToList();
            }
        }

        /// <summary>A name already registered throws InvalidOperationException.</summary>
        public static void Add(ScheduledAction action)
        {
            lock (PhoneState.Gate)
            {
                var state = PhoneState.Load();
                if (state.Actions.Any(a => a.Name == action.Name))
                    throw new InvalidOperationException("A scheduled action named '" + action.Name + "' already exists.");
                if (action.ExpirationTime == default(DateTime)) action.ExpirationTime = DateTime.Now.AddDays(14);
                state.Actions.Add((PeriodicTask)action);
                state.Save();
                action.IsScheduled = true;
            }
            WindowsPhone.Phone.Print("scheduler", "added " + action.Name + ": " + action.Description);
        }

        /// <summary>A name not registered throws InvalidOperationException.</summary>
        public static void Remove(string name)
        {
            lock (PhoneState.Gate)
            {
                var state = PhoneState.Load();
                if (state.Actions.RemoveAll(a => a.Name == name) == 0)
                    throw new InvalidOperationException("No scheduled action named '" + name + "' exists.");
                state.Save();
            }
            WindowsPhone.Phone.Print("scheduler", "removed " + name);
        }
    }

    public abstract class BackgroundAgent
    {
        /// <summary>The agent's run is over.</summary>
        protected void NotifyComplete()
        {
            WindowsPhone.Phone.Print("agent", "completed");
            WindowsPhone.Phone.AgentCompleted = true;
        }

        /// <summary>The agent cannot go on; the run ends too.</summary>
        protected void Abort()
        {
            WindowsPhone.Phone.Print("agent", "aborted");
            WindowsPhone.Phone.AgentCompleted = true;
        }
    }

    /// <summary>The host creates the agent class the manifest names and calls OnInvoke by reflection.</summary>
    public abstract class ScheduledTaskAgent : BackgroundAgent
    {
        protected virtual void OnInvoke(ScheduledTask task) { }
    }
}
