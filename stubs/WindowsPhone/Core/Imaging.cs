// Stand-in for Silverlight's System.Windows.Media.Imaging: pictures decoded and encoded through
// SkiaSharp; http pictures downloaded (through the phone's proxy), package pictures read from the
// app's assembly.
using System.IO;
using System.Net.Http;
using System.Windows.Controls;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    [Flags]
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    public abstract class BitmapSource : ImageSource
    {
        internal SKBitmap Bitmap;
        public int PixelWidth { get { return Bitmap?.Width ?? 0; } }
        public int PixelHeight { get { return Bitmap?.Height ?? 0; } }

        public void SetSource(Stream streamSource)
        {
            var ms = new MemoryStream();
            streamSource.CopyTo(ms);
            ms.Position = 0;
            var bitmap = SKBitmap.Decode(ms);
            if (bitmap == null) throw new Exception("The picture could not be decoded.");
            Bitmap = bitmap;
        }
    }

    public class BitmapImage : BitmapSource
    {
        static readonly HttpClient http = new HttpClient();
        Uri uriSource;
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        /// <summary>
        /// CreateOptions is stored but never read, so each UriSource set starts loading at once.
        /// Silverlight defers loading under DelayCreation.
        /// </summary>
        public BitmapCreateOptions CreateOptions { get; set; }
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                if (value == null) return;
                var dispatcher = Dispatcher;
                if (value.IsAbsoluteUri && value.Scheme.StartsWith("http"))
                {
                    http.GetByteArrayAsync(value).ContinueWith(t => dispatcher.BeginInvoke(() =>
                    {
                        if (uriSource != value) return;
                        if (t.IsFaulted) Failed(t.Exception.InnerException);
                        else Open(new MemoryStream(t.Result));
                    }));
                }
                else
                {
                    var s = Markup.XamlLoader.OpenPackageFile(value.OriginalString);
                    dispatcher.BeginInvoke(() =>
                    {
                        if (s == null) Failed(new FileNotFoundException(value.OriginalString));
                        else Open(s);
                    });
                }
            }
        }

        void Open(Stream s)
        {
            try { SetSource(s); }
            catch (Exception e) { Failed(e); return; }
            ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        void Failed(Exception e) { ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs { OriginalSource = this, ErrorException = e }); }
    }

    public class WriteableBitmap : BitmapSource
    {
        int[] pixels;

        public WriteableBitmap(BitmapSource source)
        {
            Bitmap = source.Bitmap?.Copy(SKColorType.Bgra8888) ?? new SKBitmap(1, 1);
        }

        /// <summary>Renders the element plainly: its size filled with its solid background, if any.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            // The transform argument is ignored here, whereas Silverlight applies it when
            // rendering the element.
            var fe = element as FrameworkElement;
            Bitmap = new SKBitmap(Math.Max(1, (int)fe.ActualWidth), Math.Max(1, (int)fe.ActualHeight));
            var brush = (element as Panel)?.Background as SolidColorBrush;
            var c = brush?.Color ?? Colors.Transparent;
            Bitmap.Erase(new SKColor(c.R, c.G, c.B, c.A));
        }

        /// <summary>The pixels as ARGB integers, row by row.</summary>
        public int[] Pixels
        {
            get
            {
                if (pixels == null)
                {
                    // Values come from unpremultiplied colours, whereas Silverlight's Pixels hold
                    // premultiplied ARGB. For example, half-transparent red reads as 0x80FF0000
                    // here but 0x80800000 in Silverlight.
                    pixels = new int[PixelWidth * PixelHeight];
                    for (int y = 0; y < PixelHeight; y++)
                        for (int x = 0; x < PixelWidth; x++)
                            pixels[y * PixelWidth + x] = (int)(uint)Bitmap.GetPixel(x, y);
                }
                return pixels;
            }
        }

        internal SKBitmap Current()
        {
            if (pixels == null) return Bitmap;
            var b = new SKBitmap(PixelWidth, PixelHeight);
            for (int i = 0; i < pixels.Length; i++) b.SetPixel(i % PixelWidth, i / PixelWidth, new SKColor((uint)pixels[i]));
            return b;
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var b = bitmap.Current();
            if (b.Width != targetWidth || b.Height != targetHeight)
                b = b.Resize(new SKImageInfo(targetWidth, targetHeight), SKSamplingOptions.Default);
            using (var image = SKImage.FromBitmap(b))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                data.SaveTo(targetStream);
        }
    }
}
