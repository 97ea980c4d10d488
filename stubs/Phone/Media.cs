// Stand-in for Silverlight's System.Windows.Media on the phone: colours, brushes and bitmaps.
// Bitmaps hold 32-bit ARGB ints; JPEG encoding and scaling are handed to SkiaSharp.
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using SkiaSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
    }

    public class Brush { }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// The colour is dropped: this brush keeps no Color, whereas Silverlight's SolidColorBrush
        /// holds it in its Color property.
        /// </summary>
        public SolidColorBrush(Color color) { }
    }

    public class ImageSource { }

    public class Transform { }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None }

    public class BitmapImage : ImageSource
    {
        public BitmapCreateOptions CreateOptions { get; set; }
    }

    public class WriteableBitmap : ImageSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        // Renders the element, an Image, at its Width and Height: its source scaled to that size.
        public WriteableBitmap(UIElement element, Transform transform)
            : this(Scaled((Image)element))
        {
        }

        internal WriteableBitmap(SKBitmap bitmap)
            : this(bitmap.Width, bitmap.Height)
        {
            Marshal.Copy(bitmap.GetPixels(), Pixels, 0, Pixels.Length);
            bitmap.Dispose();
        }

        public int[] Pixels { get; }
        public int PixelWidth { get; }
        public int PixelHeight { get; }

        // Little-endian BGRA bytes are the ARGB ints as they stand.
        internal SKBitmap ToSkia()
        {
            var bitmap = new SKBitmap(new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul));
            Marshal.Copy(Pixels, 0, bitmap.GetPixels(), Pixels.Length);
            return bitmap;
        }

        internal static SKBitmap Scale(SKBitmap bitmap, double width, double height)
        {
            var size = new SKImageInfo((int)Math.Round(width), (int)Math.Round(height), SKColorType.Bgra8888, SKAlphaType.Premul);
            using (bitmap)
                return bitmap.Resize(size, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
        }

        /// <summary>
        /// The constructor's transform never gets here, and any source other than a WriteableBitmap
        /// fails the cast; Silverlight's constructor renders any element with the transform
        /// applied.
        /// </summary>
        private static SKBitmap Scaled(Image image) => Scale(((WriteableBitmap)image.Source).ToSkia(), image.Width, image.Height);
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using var scaled = WriteableBitmap.Scale(bitmap.ToSkia(), targetWidth, targetHeight);
            scaled.Encode(targetStream, SKEncodedImageFormat.Jpeg, quality);
        }
    }
}
