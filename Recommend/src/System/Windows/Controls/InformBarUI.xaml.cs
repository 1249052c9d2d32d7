/*
 * Code-behind of a notification bar. Title and Text read and write the _title and _body text
 * elements directly and hold no state of their own. A tap handled by FlowControl_Tap closes the
 * bar through InformBar.Close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace System.Windows.Controls
{
    public partial class InformBarUI : UserControl
    {
        public InformBarUI()
        {
            InitializeComponent();
        }

        public string Title {
            get {
                return this._title.Text;
            }
            set {
                this._title.Text = value;
            }
        }

        public string Text {
            get
            {
                return this._body.Text;
            }
            set
            {
                this._body.Text = value;
            }
        }

        private void FlowControl_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            InformBar.Close();
        }
    }
}
