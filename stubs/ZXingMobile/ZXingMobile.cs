// Stand-in of ZXing.Net.Mobile for Android: the scanner's init and a BarcodeWriter that renders
// the ZXing.Net encoding into an Android Bitmap.
using Android.Graphics;
using SkiaSharp;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static Android.App.Application Application { get; private set; }

        public static void Initialize(Android.App.Application application) => Application = application;
    }

    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
        public BarcodeWriter()
        {
            Renderer = new BitmapRenderer();
        }
    }

    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        /// <summary>
        /// Colours are fixed to black and white here; the library's renderer has settable colours.
        /// </summary>
        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var bitmap = new SKBitmap(matrix.Width, matrix.Height);
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    bitmap.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
            return Bitmap.CreateBitmap(bitmap);
        }
    }
}
