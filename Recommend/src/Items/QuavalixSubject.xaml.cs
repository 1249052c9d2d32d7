/*
 * WPF user control whose constructor only builds its layout from its XAML markup.
 */
using System.Windows.Controls;

namespace Recommend.Items {
    
    public partial class QuavalixSubject : UserControl {
        
        public QuavalixSubject() {
            InitializeComponent();
        }
    }
}
