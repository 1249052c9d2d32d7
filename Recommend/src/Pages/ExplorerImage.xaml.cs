/*
 * Full-screen image viewer: on load it takes the Image passed under "image" in the navigation
 * message, shows its source and keeps the view's CompositeTransform, which the gesture handlers
 * scale for pinch and translate for drag. The casts assume viewImage's RenderTransform is a
 * CompositeTransform.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
namespace Recommend.Pages
{
    public partial class ExplorerImage : PhoneApplicationPage
    {
        double scale;
        double scaleX;
        double scaleY;
        Point prePoint;
        /// <summary>
        /// The transform that we will manipulate to do the zooming    
        /// </summary>
        private CompositeTransform renderTransform;
        public ExplorerImage()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                var message = CustomNavigateService.Current.GetMessage();
                Image image = message.Params["image"] as Image;
                viewImage.Source = image.Source;
                renderTransform = (CompositeTransform)viewImage.RenderTransform;
            };
        }

        /// <summary>
        /// Scale is set to the gesture's distance ratio rather than multiplied into the previous
        /// scale, so spreading the fingers to twice their starting distance gives scale 2 whatever
        /// the earlier zoom was; the center is reset to the image middle on each delta.
        /// </summary>
        void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            // keep centered
            renderTransform.CenterX = this.viewImage.ActualWidth / 2;
            renderTransform.CenterY = this.viewImage.ActualHeight / 2;
            // perform zoom
            renderTransform.ScaleX = e.DistanceRatio;
            renderTransform.ScaleY = e.DistanceRatio;
            scaleX = renderTransform.ScaleX;
            scaleY = renderTransform.ScaleY;
        }

        /// <summary>
        /// Each event adds its change since the last event to the running offset, so drags of 10 px
        /// and then 5 px to the right leave TranslateX 15 higher.
        /// </summary>
        void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // set the image's translation
            CompositeTransform transform = (CompositeTransform)viewImage.RenderTransform;
            // translate
            transform.TranslateX = transform.TranslateX + e.HorizontalChange;
            transform.TranslateY = transform.TranslateY + e.VerticalChange;
        }

        void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine(((CompositeTransform)viewImage.RenderTransform).ScaleX);
        }

        void GestureListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            prePoint.X = ((CompositeTransform)viewImage.RenderTransform).ScaleX;
            prePoint.Y = ((CompositeTransform)viewImage.RenderTransform).ScaleY;
        }
    }
}
