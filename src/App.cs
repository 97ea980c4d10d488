using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;

namespace SketchEffect
{
    public class App : Application
    {
        // The photo and its sketches, shared by MainPage, Effects and the share page.
        public static WriteableBitmap SourceImage;
        public static WriteableBitmap DefaultImage;
        public static WriteableBitmap ResultImage;
        public static bool IsEffectApplied;
        public static bool IsImageResized;

        public PhoneApplicationFrame RootFrame { get; private set; }

        // The phone navigates the root frame to the manifest's first page.
        public App()
        {
            RootFrame = new PhoneApplicationFrame();
        }
    }
}
