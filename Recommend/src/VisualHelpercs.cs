/*
 * Extension helpers for finding parts of an element. One walks the element's rendered descendants
 * for the first one of a given type, and the other picks a visual state group by name; both give
 * null when nothing matches.
 */
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Recommend
{
    public static class VisualHelpercs
    {
        public static T GetTemplateElement<T>(this DependencyObject ui) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(ui); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(ui, i);
                if (child is T)
                {
                    return child as T;
                }
                // Searching a child's subtree before its next sibling makes the search
                // depth-first, so the first match in tree order wins; ui itself is never tested.
                T found = GetTemplateElement<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public static VisualStateGroup GetVisualStateGroup(this FrameworkElement ui, string name)
        {
            IList groups = VisualStateManager.GetVisualStateGroups(ui);
            foreach (object item in groups)
            {
                VisualStateGroup group = item as VisualStateGroup;
                if (group.Name == name)
                {
                    return group;
                }
            }
            return null;
        }
    }
}
