/*
 * Throttles image loading. Callers enqueue tasks that pair a BitmapImage with a Uri, and one
 * background thread, started by the static constructor, dequeues them while fewer than LoadCount
 * downloads (4 by default) are in flight. Each download is started on the UI dispatcher. Its open
 * or fail handler decrements the in-flight count and signals the AutoResetEvent so the thread
 * checks the queue again.
 */
using System; 
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Recommend.Core {
   public class ImageLoadTask {
       public BitmapImage ImageSource { get; set; }
       public Uri Uri { get; set; }     
    }
    public static class ImageLoadHelper {
    private static System.Threading.Thread _imageLoadThread;
    private static System.Threading.AutoResetEvent ARE;
    public static int LoadCount { get; set; }
    private static Queue<ImageLoadTask> _Tasks;
    private static int _loadingCount;
    static ImageLoadHelper() {
        _Tasks = new Queue<ImageLoadTask>();
        ImageLoadHelper.LoadCount = 4;
        _loadingCount = 0;
        ARE=new System.Threading.AutoResetEvent(false);
        ImageLoadHelper.Start();                                            
    }
    /// <summary>
    /// Signals only below the limit. At the limit, the Set from the next completion handler wakes
    /// the thread instead.
    /// </summary>
    public static void Add(ImageLoadTask task) {
        lock (_Tasks) _Tasks.Enqueue(task);
        if (_loadingCount < LoadCount) {
            ARE.Set();
        }
    }
   
    /// <summary>
    /// The static constructor already calls this, and starting a thread that is already running
    /// throws ThreadStateException.
    /// </summary>
    public static void Start() {
        if (_imageLoadThread == null) {
            _imageLoadThread = new System.Threading.Thread(LoadImage);
        }
        _imageLoadThread.Start();
    }
    public static void Stop() {
        if (_imageLoadThread.IsAlive) {
            _imageLoadThread.Abort();
        }
    }
    private static void LoadImage() {
        while (true) {
           
            if (_Tasks.Count > 0 && _loadingCount < LoadCount) {
                ImageLoadTask task;
                lock (_Tasks) task = _Tasks.Dequeue();
                // The image belongs to the UI thread, so it is set up there. Setting UriSource
                // starts the download. Its completion handler decrements _loadingCount.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => {
                    task.ImageSource.ImageOpened += ImageSource_ImageOpened;
                    task.ImageSource.ImageFailed += ImageSource_ImageFailed;
                    task.ImageSource.UriSource = task.Uri;
                });
                // Counted on this thread right after posting, possibly before the UI work has run.
                System.Threading.Interlocked.Add(ref _loadingCount, 1);
            } else {
                // With LoadCount at 4 and four downloads in flight, the thread blocks here until a
                // handler drops the count to 3 and sets the event. An auto-reset event stays
                // signaled if Set runs with no waiter.
                ARE.WaitOne();
            }   
        }
    }

    /// <summary>
    /// Frees one in-flight slot and wakes the loader thread.
    /// </summary>
    private static void ImageSource_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e) {
        (sender as System.Windows.Media.Imaging.BitmapImage).ImageFailed -= ImageSource_ImageFailed;
        System.Threading.Interlocked.Add(ref _loadingCount, -1);
        ARE.Set();
    }

    private static void ImageSource_ImageOpened(object sender, System.Windows.RoutedEventArgs e) {
        (sender as System.Windows.Media.Imaging.BitmapImage).ImageOpened -= ImageSource_ImageOpened;
        System.Threading.Interlocked.Add(ref _loadingCount, -1);
        ARE.Set();
    }

}
}
