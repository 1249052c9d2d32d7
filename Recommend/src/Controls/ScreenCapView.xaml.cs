/*
 * Exposes the XAML-defined imageList Pivot through List, giving outside code direct access to it.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Recommend.Controls
{
    public partial class ScreenCapView : UserControl
    {
        public Pivot List
        {
            get { return imageList; }
        }
        public ScreenCapView()
        {
            InitializeComponent();
        }
    }
}
