// The phone's screen and the user's hand, for the emulator: what the phone shows a person is
// written to Out, and what the user answers (a message box, a chooser) is read from In.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PhoneHost
{
    public static class Screen
    {
        public static TextWriter Out = TextWriter.Null;
        public static TextReader In = TextReader.Null;

        public static void Say(string line)
        {
            lock (Out) Out.WriteLine(line);
        }

        public static string Ask() => In.ReadLine();

        public static IEnumerable<UIElement> Walk(UIElement element)
        {
            IEnumerable<UIElement> children = element switch
            {
                Panel panel => panel.Children,
                Popup popup => new[] { popup.Child },
                UserControl control => new[] { control.Content },
                _ => new UIElement[0]
            };
            return children.Where(c => c != null).SelectMany(Walk).Prepend(element);
        }

        internal static void ShowPage(Page page)
        {
            Say("page " + page.GetType().Name);
            foreach (var text in Walk(page).OfType<TextBlock>().Where(t => !string.IsNullOrEmpty(t.Text)))
                Say("  " + text.Text);
        }
    }
}
