using System.Windows.Media.Imaging;
using Xunit;

namespace SketchEffect.Tests
{
    public class EffectsTests
    {
        private static int Rgb(int r, int g, int b) => unchecked((int)0xFF000000) | r << 16 | g << 8 | b;

        private static void Source(params int[] pixels)
        {
            App.SourceImage = new WriteableBitmap(pixels.Length, 1);
            pixels.CopyTo(App.SourceImage.Pixels, 0);
        }

        [Fact]
        public void ColorSketchShiftsTheChannelsToTheDodgeAndGrayIsTheDodge()
        {
            // Beside a near-white pixel, gray 100 blurs to an inverted 86: the dodge is
            // 255 * 100 / 170 = 150, and RGB 200,100,0 (luma 119) is shifted by 31.
            Source(Rgb(200, 100, 0), Rgb(249, 249, 249));
            Effects.IsSketched = false;

            Assert.Equal(Rgb(231, 131, 31), Effects.SketchPixels(0)[0]);
            Assert.Equal(Rgb(150, 150, 150), Effects.SketchPixels(1)[0]);

            // Green beside white blurs to an inverted 91: the dodge is 255 * 85 / 165 = 131, below
            // the luma of 150, so the shift of -19 stops red and blue at 0.
            Source(Rgb(0, 255, 0), Rgb(255, 255, 255));
            Effects.IsSketched = false;

            Assert.Equal(Rgb(0, 236, 0), Effects.SketchPixels(0)[0]);
        }

        [Fact]
        public void SketchIsServedFromTheCacheUntilIsSketchedIsCleared()
        {
            Source(Rgb(100, 100, 100));
            Effects.IsSketched = false;
            var first = Effects.SketchPixels(0)[0];

            Source(Rgb(20, 20, 20));
            Assert.Equal(first, Effects.SketchPixels(0)[0]);
            Effects.IsSketched = false;
            Assert.NotEqual(first, Effects.SketchPixels(0)[0]);
        }
    }
}
