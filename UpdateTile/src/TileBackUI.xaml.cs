/*
 * A tile-sized control that shows a count and, each time Count is set, lays itself out at 173 by
 * 173 and then raises Completed on the UI thread. This gives the caller a point at which the new
 * text can be captured. The delay comes from a one-shot timer whose tick is passed back through
 * the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;
namespace UpdateTile
{
    public partial class TileBackUI : UserControl
    {
        public TileBackUI()
        {
            InitializeComponent();
            
        }
        public int Count
        {
            get { return Convert.ToInt32(_countText.Text); }
            set {
                _countText.Text = value.ToString();
                UpDateUI();
                
            }
        }


        public event Action Completed;
        private Timer _timer;

        public void UpDate()
        {
           
            this.ApplyTemplate();//强制  Apply   CustomControlTemplate 　
            // Calls the layout overrides directly at 173 by 173, the tile size used for the
            // snapshot, because CreatImage never adds the control to a visible tree.
            this.MeasureOverride(new Size(173, 173));
            this.ArrangeOverride(new Size(173, 173));
        }

        void UpDateUI()
        {
            UpDate();
            // Started only once the field is set, since the callback disposes the timer through it
            // on its first tick, so Completed is raised once per Count set.
            _timer = new Timer((object args) =>
                                   {
                                       _timer.Dispose();
                                       // The tick runs on a thread-pool thread, so Completed is
                                       // queued to the UI thread, where handlers can render the
                                       // control.
                                       Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                                                     {

                                                                                         if (Completed != null)
                                                                                         {
                                                                                             Completed(); 
    
                                                                                         }
                                                                                     });
 
                                   }, null, Timeout.Infinite, 20);
            // A due time of zero makes the first tick fire at once.
            _timer.Change(0, 20);
        }
    }
}
