// Stand-in for Silverlight's controls on the phone: panels, images, text, popups and pages.
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Navigation;
using PhoneHost;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel { }

    public class Canvas : Panel { }

    public class StackPanel : Panel { }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// Text starts as null in this stub, whereas Silverlight's TextBlock starts with an empty
        /// string.
        /// </summary>
        public string Text { get; set; }
    }

    public class TextBox : FrameworkElement
    {
        /// <summary>
        /// Text starts as null in this stub, whereas Silverlight's TextBox starts with an empty
        /// string.
        /// </summary>
        public string Text { get; set; }
    }

    public class ProgressBar : FrameworkElement { }

    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        private bool isOpen;

        // Popups and toasts open now; the emulator waits for them to close.
        public static int OpenCount { get; internal set; }

        public UIElement Child { get; set; }

        public bool IsOpen
        {
            get => isOpen;
            set
            {
                if (value == isOpen)
                    return;
                isOpen = value;
                OpenCount += value ? 1 : -1;
                Screen.Say(value ? "popup opened" : "popup closed");
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement { }
}
