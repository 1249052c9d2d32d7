// Plain stand-in for the phone's Silverlight runtime, written for this project: the registration that clears the UI
// core's static state.
namespace WindowsPhone
{
    /// <summary>Clears the UI core's static state on Phone.Reset.</summary>
    internal static class UiReset
    {
#pragma warning disable CA2255 // registered once, when the assembly loads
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
#pragma warning restore CA2255
    }
}
