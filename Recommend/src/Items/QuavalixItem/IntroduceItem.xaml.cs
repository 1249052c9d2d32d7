/*
 * Panel that moves to its "VisualState" visual state with transitions once loaded; its button
 * calls ClosePopUp, set by whoever hosts it, and does nothing when none is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Recommend.Items.QuavalixItem
{
    public partial class IntroduceItem : UserControl
    {
        public Action ClosePopUp { get; set; }

        public IntroduceItem()
        {
            InitializeComponent();
            this.Loaded += (s, e) =>
            {
                VisualStateManager.GoToState(this, "VisualState", true);
            };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (ClosePopUp != null)
            {
                ClosePopUp();
            }
        }
    }
}
