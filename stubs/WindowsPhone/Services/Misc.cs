// Plain stand-ins, written for this project, for small phone and library members the app calls: message boxes,
// HttpUtility, DesignerProperties (Silverlight) and Umeng analytics (UmengSDK).
using WindowsPhone;

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    /// <summary>Prints the box, then waits for the user's answer from the host.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, null, MessageBoxButton.OK);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Phone.Print("messagebox", string.IsNullOrEmpty(caption) ? messageBoxText : caption + ": " + messageBoxText);
            bool ok = Phone.Answer(messageBoxText);
            return button == MessageBoxButton.OKCancel && !ok ? MessageBoxResult.Cancel : MessageBoxResult.OK;
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url) => WebUtility.UrlEncode(url);
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>The app never runs inside a designer.</summary>
        public static bool IsInDesignTool => false;
    }
}

namespace UmengSDK
{
    /// <summary>The analytics service is not rebuilt; events are printed.</summary>
    public static class UmengAnalytics
    {
        public static void onEvent(string eventId, string label) => Phone.Print("analytics", eventId + " " + label);
    }
}
