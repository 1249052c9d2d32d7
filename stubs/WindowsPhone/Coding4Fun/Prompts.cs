// Plain stand-in for Coding4Fun.Phone.Controls (toast and message prompts), written for this project.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Coding4Fun.Phone.Controls
{
    /// <summary>Shows its message as a toast line; it is gone at once.</summary>
    public class ToastPrompt : Control
    {
        public string Message { get; set; }

        public void Show() => WindowsPhone.Phone.Print("toast", Message);
    }

    /// <summary>A prompt shown in a popup with its Body in the shown tree.</summary>
    public class MessagePrompt : Control
    {
        readonly Popup _popup = new Popup();
        object _body;

        public MessagePrompt()
        {
            var ok = new Button { Content = "ok" };
            ok.Click += (s, e) => Hide();
            ActionPopUpButtons = new List<Button> { ok };
        }

        public List<Button> ActionPopUpButtons { get; set; }
        public string Title { get; set; }

        public object Body
        {
            get { return _body; }
            set { Disown(_body as UIElement); _body = value; Adopt(value as UIElement); }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                var list = new List<UIElement>();
                if (_body is UIElement body && body._parent == this) list.Add(body);
                list.AddRange(ActionPopUpButtons.Where(b => b._parent == this));
                return list;
            }
        }

        /// <summary>Opens the prompt and prints its title and the texts of its body.</summary>
        public void Show()
        {
            foreach (var button in ActionPopUpButtons) Adopt(button);
            _popup.Child = this;
            _popup.IsOpen = true;
            WindowsPhone.Phone.Print("prompt", "shown: " + (Title ?? ""));
            foreach (var text in Texts(_body as UIElement)) WindowsPhone.Phone.Print("prompt", text);
        }

        public void Hide()
        {
            if (!_popup.IsOpen) return;
            _popup.IsOpen = false;
            _popup.Child = null;
            WindowsPhone.Phone.Print("prompt", "hidden");
        }

        static IEnumerable<string> Texts(UIElement e)
        {
            if (e == null) yield break;
            if (e is TextBlock block && !string.IsNullOrEmpty(block.Text)) yield return block.Text;
            else if (e is ContentControl control && control.Content is string content) yield return content;
            foreach (var child in e.VisualChildren.ToList())
                foreach (var text in Texts(child)) yield return text;
        }
    }
}
