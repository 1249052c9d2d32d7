/*
 * A user control with no logic of its own; InitializeComponent loads its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Recommend.Items.QuavalixItem
{
    public partial class QuavalixSubItem : UserControl
    {
        public QuavalixSubItem()
        {
            InitializeComponent();
        }
    }
}
