// Plain stand-in for the phone's bitmap classes (System.Windows.Media.Imaging), written for this project;
// decoding, resizing and JPEG writing are handed on to SixLabors.ImageSharp.
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using WindowsPhone;

namespace System.Windows.Media.Imaging
{
    /// <summary>A bitmap with its decoded pixels; nothing is ever drawn.</summary>
    public class BitmapSource : ImageSource
    {
        internal volatile Image<Rgba32> Bitmap;

        public int PixelWidth => Bitmap?.Width ?? 0;
        public int PixelHeight => Bitmap?.Height ?? 0;

        /// <summary>Decodes the stream at once, from its current position.</summary>
        public void SetSource(Stream streamSource) => Bitmap = SixLabors.ImageSharp.Image.Load<Rgba32>(streamSource ?? throw new ArgumentNullException(nameof(streamSource)));
    }

    /// <summary>
    /// Setting UriSource loads the image: an http(s) address is fetched in the background (a plain http one through
    /// the proxy http_proxy names); a relative address names a file of the installed app folder (the current
    /// directory) and is read at once. ImageOpened or ImageFailed follows on the UI thread.
    /// </summary>
    public sealed class BitmapImage : BitmapSource
    {
        Uri _uriSource;

        public BitmapImage() { }

        public BitmapImage(Uri uriSource) => UriSource = uriSource;

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        public Uri UriSource
        {
            get { return _uriSource; }
            set
            {
                _uriSource = value;
                if (value == null) return;
                if (value.IsAbsoluteUri && (value.Scheme == Uri.UriSchemeHttp || value.Scheme == Uri.UriSchemeHttps))
                {
                    Phone.BeginWork();
                    Task.Run(() => Load(() => Fetch(value))).ContinueWith(_ => Phone.EndWork());
                }
                else
                    Load(() => File.ReadAllBytes(LocalPath(value)));
            }
        }

        void Load(Func<byte[]> read)
        {
            Exception error = null;
            try { Bitmap = SixLabors.ImageSharp.Image.Load<Rgba32>(read()); }
            catch (Exception e) { error = e; }
            Action raise = () =>
            {
                if (error == null) ImageOpened?.Invoke(this, new RoutedEventArgs());
                else ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs { ErrorException = error });
            };
            Deployment.Current.Dispatcher.BeginInvoke(raise);
        }

        /// <summary>A plain http address goes through the proxy http_proxy names at the time of the request.</summary>
        static byte[] Fetch(Uri uri)
        {
            if (!Phone.NetworkAvailable) throw new WebException("The network is not available.");
            string proxy = uri.Scheme == Uri.UriSchemeHttp ? Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") : null;
            var handler = new HttpClientHandler();
            if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new WebProxy(proxy);
            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
                return client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
        }

        /// <summary>"/Resources/x.png", "Resources/x.png" and "/Recommend;component/Resources/x.png" name the same file.</summary>
        static string LocalPath(Uri uri)
        {
            if (uri.IsAbsoluteUri)
                return uri.IsFile ? uri.LocalPath : throw new NotSupportedException("Unsupported image address: " + uri.OriginalString);
            string path = uri.OriginalString.Split('?', '#')[0];
            int component = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (component >= 0) path = path.Substring(component + ";component/".Length);
            return Path.Combine(Directory.GetCurrentDirectory(), Uri.UnescapeDataString(path.TrimStart('/')));
        }
    }

    /// <summary>A bitmap whose pixels can be saved; made from another bitmap or, blank, from an element's size.</summary>
    public sealed class WriteableBitmap : BitmapSource
    {
        /// <summary>Copies the size and pixels (a bitmap not loaded yet gives a blank 1x1 one).</summary>
        public WriteableBitmap(BitmapSource source) => Bitmap = (source ?? throw new ArgumentNullException(nameof(source))).Bitmap?.Clone() ?? new Image<Rgba32>(1, 1);

        /// <summary>Blank pixels of the element's Width x Height (else its actual size, else 1); nothing is rendered.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            var framework = element as FrameworkElement;
            Bitmap = new Image<Rgba32>(Extent(framework?.Width, framework?.ActualWidth), Extent(framework?.Height, framework?.ActualHeight));
        }

        public WriteableBitmap(int pixelWidth, int pixelHeight) => Bitmap = new Image<Rgba32>(pixelWidth, pixelHeight);

        static int Extent(double? set, double? actual)
        {
            double size = set > 0 ? set.Value : actual > 0 ? actual.Value : 1;
            return Math.Max(1, (int)Math.Round(size));
        }
    }

    public static class Extensions
    {
        /// <summary>Writes a JPEG of targetWidth x targetHeight (the pixels are resized); orientation is ignored.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (targetStream == null) throw new ArgumentNullException(nameof(targetStream));
            using (var resized = bitmap.Bitmap.Clone(context => context.Resize(targetWidth, targetHeight)))
                resized.SaveAsJpeg(targetStream, new JpegEncoder { Quality = Math.Clamp(quality, 1, 100) });
        }
    }
}
