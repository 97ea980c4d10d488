// Stand-in for Silverlight's System.Windows on the phone: elements, the application, message
// boxes, the UI thread's dispatcher and page navigation; only what the app calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;
using PhoneHost;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public class DependencyObject
    {
        public Threading.Dispatcher Dispatcher => Threading.Dispatcher.Current;
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public object FindName(string name) => names.GetValueOrDefault(name);
    }

    // Looks up the phone theme's resources: dark theme, blue accent.
    public class ResourceDictionary : Dictionary<object, object>
    {
        public ResourceDictionary()
        {
            this["PhoneAccentColor"] = Color.FromArgb(255, 27, 161, 226);
        }
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
        }

        public static void LoadComponent(object component, Uri resourceLocator) => Xaml.Load(component, resourceLocator);
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

        // With OK and Cancel, the user's next line is the answer: OK, or anything else for Cancel.
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Screen.Say($"message box: {caption} {messageBoxText}");
            if (button == MessageBoxButton.OK)
                return MessageBoxResult.OK;
            Screen.Say("  OK or Cancel?");
            return Screen.Ask()?.Trim() == "OK" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Threading
{
    // One queue for the app's one UI thread, which the emulator runs.
    public class Dispatcher
    {
        public static readonly Dispatcher Current = new Dispatcher();
        private readonly Queue<Action> queue = new Queue<Action>();

        public void BeginInvoke(Action a)
        {
            lock (queue)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(queue);
            }
        }

        public bool IsEmpty
        {
            get { lock (queue) return queue.Count == 0; }
        }

        // Runs all that is queued, waiting up to timeout milliseconds for the first action.
        public void Run(int timeout)
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0 && !Monitor.Wait(queue, timeout))
                        return;
                    action = queue.Dequeue();
                }
                action();
                timeout = 0;
            }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source) => frame.Navigate(source);

        public void GoBack() => frame.GoBack();
    }

    public class NavigationEventArgs : EventArgs { }
}
