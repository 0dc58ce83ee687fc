// Stand-in for the outside EditableImage PNG encoder the calnoNo SDK saves pictures with: pixels
// set one by one, encoded as PNG through SkiaSharp.
using System.IO;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public class EditableImage
    {
        readonly SKBitmap bitmap;

        public EditableImage(int width, int height) { bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul); }

        public void SetPixel(int col, int row, byte red, byte green, byte blue, byte alpha)
        {
            bitmap.SetPixel(col, row, new SKColor(red, green, blue, alpha));
        }

        public Stream GetStream()
        {
            var ms = new MemoryStream();
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100)) data.SaveTo(ms);
            ms.Position = 0;
            return ms;
        }
    }
}
