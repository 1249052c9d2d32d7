// Plain stand-in for the phone's Silverlight runtime (storyboards and visual states), written for this project.
// No animation timing: a storyboard sets each animation's final value at once and completes through the UI queue.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using WindowsPhone;

namespace System.Windows.Media.Animation
{
    public enum EasingMode { EaseOut = 0, EaseIn = 1, EaseInOut = 2 }

    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
        /// <summary>
        /// Ease returns its input unchanged for every EasingMode and subclass in this stub, unlike
        /// Silverlight, where it maps the time through the function's curve as EasingMode directs.
        /// </summary>
        public double Ease(double normalizedTime) => normalizedTime;
    }

    public sealed class BackEase : EasingFunctionBase { public double Amplitude { get; set; } = 1; }
    public sealed class CircleEase : EasingFunctionBase { }

    public abstract class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal string TargetName;
        internal PropertyPath TargetProperty;

        public Duration Duration { get; set; }
        public event EventHandler Completed;

        /// <summary>The value the animation ends with, or UnsetValue.</summary>
        internal virtual object FinalValue => DependencyProperty.UnsetValue;

        internal void CompleteLater() => UiThread.Post(() => Completed?.Invoke(this, EventArgs.Empty));
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        /// <summary>
        /// By is never read here, and with only From set the end value is From; in Silverlight a By
        /// animation ends at its start plus By, and a From-only animation ends at the property's
        /// base value.
        /// </summary>
        internal override object FinalValue => To ?? From ?? DependencyProperty.UnsetValue;
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public IList Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline timeline, DependencyObject target) => timeline.Target = target;
        public static DependencyObject GetTarget(Timeline timeline) => timeline.Target;
        public static void SetTargetName(Timeline element, string name) => element.TargetName = name;
        public static string GetTargetName(Timeline element) => element.TargetName;
        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.TargetProperty = path;
        public static PropertyPath GetTargetProperty(Timeline element) => element.TargetProperty;

        /// <summary>Sets every animation's final value on its target, then raises Completed through the UI queue.</summary>
        public void Begin()
        {
            foreach (var child in Children.OfType<Timeline>().ToList())
            {
                if (child is Storyboard inner) { inner.Begin(); continue; }
                var target = child.Target ?? Find(child, child.TargetName) ?? Target ?? Find(this, TargetName);
                var path = child.TargetProperty ?? TargetProperty;
                object value = child.FinalValue;
                if (target != null && path != null && value != DependencyProperty.UnsetValue) Apply(target, path, value);
                child.CompleteLater();
            }
            CompleteLater();
        }

        /// <summary>
        /// Stop does nothing in this stub, so the values Begin wrote stay; in Silverlight, Stop
        /// returns the animated properties to their values from before the storyboard ran.
        /// </summary>
        public void Stop() { }

        static DependencyObject Find(Timeline timeline, string name) => name == null ? null : timeline._scope?.Find(name) as DependencyObject;

        static void Apply(DependencyObject target, PropertyPath path, object value)
        {
            var steps = path.Steps;
            object obj = target;
            // "Popup.VerticalOffset" without parentheses names the target's own property through its type.
            if (steps.Length == 2 && steps[0].Owner == null && IsTypeOf(target, steps[0].Name)) steps = new[] { (steps[0].Name, steps[1].Name) };
            for (int i = 0; i < steps.Length - 1; i++)
                if (!Members.TryGetPath(obj, steps[i].Owner, steps[i].Name, out obj) || obj == null) return;
            var last = steps[steps.Length - 1];
            var d = obj as DependencyObject;
            var dp = d == null ? null : Members.Dp(obj.GetType(), last.Name) ?? Members.Dp(Members.OwnerType(last.Owner), last.Name);
            if (dp != null) d.SetLayer(dp, DependencyObject.LocalLayer, XamlConvert.Coerce(value, dp.PropertyType));
            else Members.SetProperty(obj, last.Name, value);
        }

        static bool IsTypeOf(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.Name == name) return true;
            return false;
        }
    }
}

namespace System.Windows
{
    public sealed class VisualStateChangedEventArgs : EventArgs
    {
        internal VisualStateChangedEventArgs(VisualState oldState, VisualState newState, Control control) { OldState = oldState; NewState = newState; Control = control; }
        public VisualState OldState { get; private set; }
        public VisualState NewState { get; private set; }
        public Control Control { get; private set; }
    }

    [ContentProperty("Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }

    [ContentProperty("States")]
    public class VisualStateGroup : DependencyObject
    {
        public string Name { get; set; }
        public IList States { get; } = new List<VisualState>();
        public VisualState CurrentState { get; internal set; }
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanging;
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanged;

        internal void RaiseChanging(VisualStateChangedEventArgs e) => CurrentStateChanging?.Invoke(this, e);
        internal void RaiseChanged(VisualStateChangedEventArgs e) => CurrentStateChanged?.Invoke(this, e);
    }

    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList), typeof(VisualStateManager), null);

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            var groups = obj.GetValue(VisualStateGroupsProperty) as IList;
            if (groups == null) obj.SetValue(VisualStateGroupsProperty, groups = new List<VisualStateGroup>());
            return groups;
        }

        /// <summary>
        /// Looks for the state in the groups of the control's template root (or a user control's content root):
        /// CurrentStateChanging is raised at once, the state's storyboard begins, CurrentStateChanged follows
        /// through the UI queue. Going to the current state does nothing and returns true.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            var root = control._templateRoot ?? (control as UserControl)?.Content as FrameworkElement ?? (control as ContentControl)?.Content as FrameworkElement;
            if (root == null) return false;
            foreach (var group in GetVisualStateGroups(root).OfType<VisualStateGroup>())
            {
                var state = group.States.OfType<VisualState>().FirstOrDefault(s => s.Name == stateName);
                if (state == null) continue;
                if (group.CurrentState == state) return true;
                var args = new VisualStateChangedEventArgs(group.CurrentState, state, control);
                group.RaiseChanging(args);
                group.CurrentState = state;
                // The state's storyboard starts whatever useTransitions says, and no
                // VisualTransition storyboard plays; Silverlight runs a matching transition first
                // when useTransitions is true.
                state.Storyboard?.Begin();
                UiThread.Post(() => group.RaiseChanged(args));
                return true;
            }
            return false;
        }
    }
}
