// Stand-in for the phone SDK's Microsoft.Phone: the JPEG decoder, pages and their frame, the
// browser control, the application bar and the choosers and launchers that the app opens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using PhoneHost;
using SkiaSharp;

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            using var codec = SKCodec.Create(source);
            var info = codec.Info.WithColorType(SKColorType.Bgra8888).WithAlphaType(SKAlphaType.Premul);
            return new WriteableBitmap(SKBitmap.Decode(codec, info));
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public ApplicationBar ApplicationBar { get; set; }
    }

    // Opens pages by their XAML's address and keeps the pages themselves for Back.
    public class PhoneApplicationFrame : FrameworkElement
    {
        private readonly Stack<Page> pages = new Stack<Page>();

        public Page Content => pages.Count > 0 ? pages.Peek() : null;
        public bool CanGoBack => pages.Count > 1;

        /// <summary>
        /// Navigation finishes within this call and raises no events on the pages, whereas the
        /// phone's frame navigates asynchronously and calls the pages' OnNavigatedTo and
        /// OnNavigatedFrom.
        /// </summary>
        public bool Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            var type = assembly.GetType(Xaml.Read(assembly, source).Attribute(Xaml.X + "Class").Value);
            var page = (Page)Activator.CreateInstance(type);
            page.NavigationService = new NavigationService(this);
            pages.Push(page);
            Screen.ShowPage(page);
            return true;
        }

        /// <summary>
        /// Nothing here checks CanGoBack: with a single page, Pop empties the stack and ShowPage
        /// gets null, whereas the phone's frame throws when there is nothing to go back to.
        /// </summary>
        public void GoBack()
        {
            pages.Pop();
            Screen.ShowPage(Content);
        }
    }

    public class NavigatingEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public bool Cancel { get; set; }
    }

    // Fetches pages over HTTP and asks Navigating before it goes to each address, redirects too.
    public class WebBrowser : FrameworkElement
    {
        private static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;

        /// <summary>
        /// Nothing is rendered: a response without a redirect only raises Navigated, and a failed
        /// load writes a line and raises no event, whereas the phone's browser raises
        /// NavigationFailed.
        /// </summary>
        public void Navigate(Uri uri)
        {
            var args = new NavigatingEventArgs { Uri = uri };
            Navigating?.Invoke(this, args);
            if (args.Cancel)
                return;
            ThreadPool.QueueUserWorkItem((state) =>
            {
                try
                {
                    var location = http.GetAsync(uri).Result.Headers.Location;
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (location != null)
                            Navigate(new Uri(uri, location));
                        else
                            Navigated?.Invoke(this, new NavigationEventArgs());
                    });
                }
                catch (AggregateException e)
                {
                    Screen.Say($"browser: {uri} cannot be loaded: {e.InnerException.Message}");
                }
            });
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public List<ApplicationBarMenuItem> Buttons { get; } = new List<ApplicationBarMenuItem>();
        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        // The user's tap, for the emulator.
        public void Tap() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        /// <summary>
        /// The icon is discarded, whereas the phone's button keeps it in IconUri.
        /// </summary>
        public ApplicationBarIconButton(Uri iconUri) { }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class PhotoResult : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
        public Stream ChosenPhoto { get; internal set; }
    }

    // The camera and the photo chooser: the user's next line is the path of a JPEG, or empty to cancel.
    public class ChooserBase
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            Screen.Say(GetType().Name + ": waiting for a JPEG's path (an empty line cancels)");
            var path = Screen.Ask();
            var result = new PhotoResult { TaskResult = TaskResult.Cancel };
            if (File.Exists(path))
                result = new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = File.OpenRead(path) };
            else if (!string.IsNullOrEmpty(path))
                Screen.Say("  no such file: " + path);
            System.Windows.Threading.Dispatcher.Current.BeginInvoke(() => Completed?.Invoke(this, result));
        }
    }

    public class CameraCaptureTask : ChooserBase { }

    public class PhotoChooserTask : ChooserBase
    {
        public bool ShowCamera { get; set; }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show() => Screen.Say($"e-mail compose: to \"{To}\", subject \"{Subject}\", body \"{Body}\"");
    }

    // Opens the app's page in the store; nothing is bought here.
    public class MarketplaceDetailTask
    {
        public void Show() => Screen.Say("marketplace: this app's details");
    }
}
