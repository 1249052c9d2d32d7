/*
 * Code-behind for a user control that only loads its XAML-defined layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Recommend.Controls
{
    public partial class PopupWindow : UserControl
    {
        public PopupWindow()
        {
            InitializeComponent();
        }
    }
}
