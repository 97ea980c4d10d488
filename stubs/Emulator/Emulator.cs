// The phone's part and no more: starts the app on one UI thread, which runs the dispatcher's
// queue, and takes the user's actions from standard input, one a line.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SketchEffect;

namespace PhoneHost
{
    public static class Emulator
    {
        private static readonly TimeSpan Patience = TimeSpan.FromMinutes(1);

        public static void Main() => Run(Console.In, Console.Out);

        public static void Run(TextReader input, TextWriter output)
        {
            Screen.In = input;
            Screen.Out = output;
            using var facebook = Facebook.Server.Start();
            Environment.SetEnvironmentVariable("FACEBOOK_URL", facebook.Urls.First() + "/");

            var manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("WMAppManifest.xml"));
            var frame = new App().RootFrame;
            frame.Navigate(new Uri("/" + manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value, UriKind.Relative));

            string line;
            while ((line = input.ReadLine()) != null)
            {
                // Queued work runs only here between input lines and while Until waits, whereas
                // the phone's UI thread keeps running its queue on its own.
                Dispatcher.Current.Run(0);
                var (action, text) = (line.Split(' ')[0], line.Substring(line.IndexOf(' ') + 1));
                if (action == "tap")
                    Tap(frame, text);
                else if (action == "type")
                {
                    foreach (var box in Screen.Walk(frame.Content).OfType<TextBox>().Take(1))
                        box.Text = text;
                }
                else if (action == "screen")
                    Show(frame);
                else if (action == "back" && !frame.CanGoBack)
                {
                    Screen.Say("app closed");
                    return;
                }
                else if (action == "back")
                    frame.GoBack();
                else
                    Screen.Say("actions: tap TEXT, type TEXT, back, screen");
            }
            Until(() => IsIdle(frame));
        }

        private static ApplicationBar Bar(PhoneApplicationFrame frame) =>
            (frame.Content as PhoneApplicationPage)?.ApplicationBar is { IsVisible: true } bar ? bar : null;

        // Idle: nothing queued, no popup open and every button of a shown app bar enabled.
        private static bool IsIdle(PhoneApplicationFrame frame) =>
            Dispatcher.Current.IsEmpty && Popup.OpenCount == 0 && Bar(frame)?.Buttons.All(b => b.IsEnabled) != false;

        private static bool Until(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > Patience)
                    return false;
                Dispatcher.Current.Run(50);
            }
            return true;
        }

        private static void Tap(PhoneApplicationFrame frame, string text)
        {
            ApplicationBarMenuItem item = null;
            // A button that is present but disabled is waited for, up to a minute, until it is
            // enabled; on a phone, tapping a disabled button does nothing.
            if (Until(() => (item = Bar(frame)?.Buttons.Concat(Bar(frame).MenuItems).FirstOrDefault(b => b.Text == text && b.IsEnabled)) != null))
                item.Tap();
            else
                Screen.Say($"no {text} to tap");
        }

        private static void Show(PhoneApplicationFrame frame)
        {
            Until(() => IsIdle(frame));
            Screen.Say("screen: " + frame.Content.GetType().Name);
            var bar = Bar(frame);
            string Items(System.Collections.Generic.List<ApplicationBarMenuItem> items) =>
                string.Join(", ", items.Select(b => b.IsEnabled ? b.Text : b.Text + " (disabled)"));
            if (bar != null)
                Screen.Say($"  app bar: {Items(bar.Buttons)}; menu: {Items(bar.MenuItems)}");
            foreach (var image in Screen.Walk(frame.Content).OfType<Image>())
                if (image.Visibility == System.Windows.Visibility.Visible && image.Source is WriteableBitmap bitmap)
                    Screen.Say($"  image {bitmap.PixelWidth}x{bitmap.PixelHeight}");
        }
    }
}
