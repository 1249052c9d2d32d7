/*
 * Shows a busy indicator: IsBusying true makes the control visible and starts the busying
 * storyboard, and false collapses it and stops the animation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Recommend.Controls
{
	public partial class BusyingControl : UserControl
	{
		bool _isBusy;
		public bool IsBusying
		{
			get
			{
				return _isBusy;
			}
			set
			{
				_isBusy = value;
				// Setting the same value again still runs Begin or Stop again.
				if (value)
				{
					this.Visibility = System.Windows.Visibility.Visible;
					this.busying.Begin();
				}
				else
				{
					this.Visibility = System.Windows.Visibility.Collapsed;
					this.busying.Stop();
				}
			}
		}
		public BusyingControl()
		{
			// Required to initialize variables
			InitializeComponent();
		}
	}
}
