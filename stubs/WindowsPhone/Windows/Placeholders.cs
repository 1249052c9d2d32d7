// Plain stand-in, written for this project, for namespaces the app's files name but take nothing from
// (Clarity page animations); each namespace needs one type to exist.
namespace Clarity.Phone.Controls.Animations
{
    public static class NamespacePlaceholder { }
}

namespace Clarity.Phone.Extensions
{
    public static class NamespacePlaceholder { }
}

namespace WindowsPhone
{
    /// <summary>Clears the UI core's static state on Phone.Reset.</summary>
    internal static class UiReset
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => Phone.OnReset(() =>
        {
            UiThread.Reset();
            System.Windows.Tree.Reset();
            System.Windows.Application.Reset();
            System.Windows.ThemeResources.Reset();
            System.Windows.GenericThemes.Reset();
            System.Windows.Controls.BuiltInTemplates.Reset();
            System.Windows.Markup.XamlReader.Reset();
            System.Windows.Markup.Members.Reset();
            Input.Reset();
        });
    }
}
