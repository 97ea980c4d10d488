// Stand-in for Coding4Fun's phone prompts: a toast that shows for a second, and the about box.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PhoneHost;

namespace Coding4Fun.Phone.Controls
{
    public class ToastPrompt : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public double FontSize { get; set; }

        public event EventHandler Completed;

        public void Show()
        {
            Screen.Say($"toast: {Title}{Message}");
            Popup.OpenCount++;
            Task.Delay(1000).ContinueWith(t => Dispatcher.BeginInvoke(() =>
            {
                Popup.OpenCount--;
                Completed?.Invoke(this, EventArgs.Empty);
            }));
        }
    }

    public class AboutPrompt
    {
        /// <summary>
        /// Writes one line and opens no popup, whereas Coding4Fun's about box stays open until it
        /// is dismissed.
        /// </summary>
        public void Show(string authors, string twitter, string emailAddress, string websiteUrl)
        {
            Screen.Say($"about: {authors} | {twitter} | {emailAddress} | {websiteUrl}");
        }
    }
}
