/*
 * Each test runs the app in the emulator from a script of input lines, such as taps, photo paths
 * for the choosers, alert answers and typed text, then checks the printed output. Run clears the
 * static flags of App and Effects first, so that one test's state can't leak into the next. Photo
 * writes a JPEG to the temp folder, and After reads the rest of one output line. Many tests also
 * compare App.ResultImage with Effects.SketchPixels.
 */
using System;
using System.IO;
using System.Linq;
using PhoneHost;
using SkiaSharp;
using Xunit;

// App, Effects and the dispatcher are static, as on the phone: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SketchEffect.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Before any sketch, Email and Share are printed as disabled.
        /// </summary>
        private const string StartBar = "app bar: Camera, Gallery; menu: Email (disabled), Share (disabled), Help, About";
        /// <summary>
        /// Once a sketch is shown, Gray and Save join the bar and the menu is fully enabled.
        /// </summary>
        private const string SketchBar = "app bar: Camera, Gallery, Gray, Save; menu: Email, Share, Help, About";

        // Each run is a new start of the app, as the phone gives it.
        internal static string Run(params string[] lines)
        {
            // Clearing IsSketched also forces SketchPixels to recompute instead of serving the
            // previous test's cached sketch.
            App.IsEffectApplied = App.IsImageResized = false;
            Effects.IsSketched = false;
            var output = new StringWriter();
            // The emulator gets the script one command per line.
            Emulator.Run(new StringReader(string.Join("\n", lines)), output);
            return output.ToString();
        }

        // A JPEG with colour gradients, so that the sketch has something to draw.
        internal static string Photo(int width, int height)
        {
            // The name depends only on the size, so two photos of the same size share one file,
            // which is rewritten each time.
            var path = Path.Combine(Path.GetTempPath(), $"photo_{width}x{height}.jpg");
            using var bitmap = new SKBitmap(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, new SKColor((byte)(x * 255 / width), (byte)(y * 255 / height), (byte)((x ^ y) & 0xFF)));
            using var file = File.Create(path);
            bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
            return path;
        }

        /// <summary>
        /// First throws if no line starts with the prefix, so a missing line fails the test.
        /// </summary>
        private static string After(string output, string prefix) =>
            output.Split('\n').First(l => l.StartsWith(prefix)).Substring(prefix.Length);

        [Fact]
        public void StartShowsTheSplashThenMainPageWithCameraAndGallery()
        {
            // The splash popup prints MainPage and its title, then closes before the first screen
            // dump.
            Assert.Equal($"popup opened\npage MainPage\n  SKETCH EFFECT\npopup closed\nscreen: MainPage\n  {StartBar}\n", Run("screen"));
        }

        [Fact]
        public void GallerySketchesALargePhotoScaledTo480Wide()
        {
            // Scaling 960x1280 to 480 wide keeps the ratio, so the height is 1280 * 480 / 960 =
            // 640.
            var output = Run("tap Gallery", Photo(960, 1280), "screen");

            Assert.EndsWith($"  {SketchBar}\n  image 480x640\n", output);
            Assert.True(App.IsImageResized);
            // Argument 0 selects the colour sketch of the loaded photo.
            Assert.Equal(Effects.SketchPixels(0), App.ResultImage.Pixels);
        }

        [Fact]
        public void CameraKeepsASmallPhotoAndACancelledChooserChangesNothing()
        {
            // The empty line answers the gallery chooser with no photo, so the start bar is still
            // printed before the camera task opens.
            var output = Run("tap Gallery", "", "screen", "tap Camera", Photo(64, 48), "screen");

            Assert.Contains($"screen: MainPage\n  {StartBar}\nCameraCaptureTask", output);
            Assert.EndsWith($"  {SketchBar}\n  image 64x48\n", output);
            Assert.False(App.IsImageResized);
        }

        [Fact]
        public void GrayAndColorSwitchTheSketchAndTheLabel()
        {
            var output = Run("tap Gallery", Photo(64, 48), "tap Gray", "tap Color", "tap Gray", "screen");

            Assert.DoesNotContain("to tap", output);
            Assert.Contains("app bar: Camera, Gallery, Color, Save", output);
            Assert.Equal(Effects.SketchPixels(1), App.ResultImage.Pixels);
            // In a gray sketch, blue equals green in every pixel.
            Assert.All(App.ResultImage.Pixels, p => Assert.Equal(p & 0xFF, (p >> 8) & 0xFF));
        }

        [Fact]
        public void SaveWritesTheSketchAsAJpegOfItsSize()
        {
            var output = Run("tap Gallery", Photo(64, 48), "tap Save");

            var path = After(output, "picture saved: ");
            // The saved name carries a date, a time and a final word before .jpg.
            Assert.Matches(@"Saved Pictures/SketchEffect_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d-\w+\.jpg$", path);
            Assert.Contains("toast: Image has been saved", output);
            using var saved = SKBitmap.Decode(path);
            Assert.Equal((64, 48), (saved.Width, saved.Height));
            var shown = App.ResultImage.Pixels[64 * 20 + 30];
            // JPEG is lossy, so the saved green only has to be within 8 of the shown pixel at (30,
            // 20).
            Assert.InRange(saved.GetPixel(30, 20).Green - ((shown >> 8) & 0xFF), -8, 8);
        }

        [Fact]
        public void EmailSavesTheSketchThenOpensComposeAfterTheToast()
        {
            var output = Run("tap Gallery", Photo(64, 48), "tap Email");

            var compose = output.IndexOf("e-mail compose: to \"\", subject \"My latest picture.\", body \"Hey there, check out my latest picture.\"");
            // Each InRange also needs the earlier index to be at least 0, so the save line must
            // exist and come before the toast, and the toast before the compose line.
            Assert.InRange(output.IndexOf("picture saved: "), 0, output.IndexOf("toast: "));
            Assert.InRange(output.IndexOf("toast: "), 0, compose);
        }

        [Fact]
        public void AboutShowsTheFourValues()
        {
            Assert.Contains("about: Example Apps Ltd. |  | info@exampleapps.example | http://www.exampleapps.example/", Run("tap About"));
        }

        [Fact]
        public void UnsavedSketchAlertsBeforeEachNewPhoto()
        {
            var small = Photo(64, 48);
            var output = Run("tap Gallery", small, "tap Camera", "OK", "tap Camera", "Cancel", Photo(960, 1280),
                "tap Save", "tap Gallery", small, "tap Gallery", "OK", "screen");

            // The script has four taps for a new photo, and the one right after Save expects no
            // alert; splitting on the text and subtracting one counts its occurrences.
            Assert.Equal(3, output.Split("message box: Alert").Length - 1);
            Assert.Equal(1, output.Split("CameraCaptureTask:").Length - 1);
            Assert.EndsWith("image 64x48\n", output);
        }

        [Fact]
        public void HelpOpensAndBackKeepsTheSketch()
        {
            var output = Run("tap Gallery", Photo(64, 48), "tap Help", "back", "screen");

            Assert.Contains("page Help\n  SKETCH EFFECT - HELP\n  Tap Camera", output);
            // After back, MainPage is printed again and still shows the 64x48 sketch.
            Assert.EndsWith($"page MainPage\n  SKETCH EFFECT\nscreen: MainPage\n  {SketchBar}\n  image 64x48\n", output);
        }

        [Fact]
        public void ShareSignsInAndPostsTheSketchWithTheMessage()
        {
            var output = Run("tap Gallery", Photo(64, 48), "tap Share", "type Look at this", "tap Share", "screen");

            // The posted file's path follows the quoted message on the facebook line.
            var path = After(output, "facebook: photo ").Split("posted with \"Look at this\": ")[1];
            using var posted = SKBitmap.Decode(path);
            Assert.Equal((64, 48), (posted.Width, posted.Height));
            Assert.Contains("message box: Facebook Your sketch has been posted to Facebook.\npage MainPage", output);
            Assert.EndsWith("image 64x48\n", output);
        }
    }
}
