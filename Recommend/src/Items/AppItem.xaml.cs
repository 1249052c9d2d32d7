/*
 * Code-behind whose constructor only loads the control's XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
namespace Recommend.Items
{
    public partial class AppItem : UserControl
    {
        public AppItem()
        {
            InitializeComponent();
        }
    }
}
