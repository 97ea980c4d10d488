// Stand-in for the phone's ad control: it takes its place on the page and fetches no ad.
using System.Windows;

namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : FrameworkElement { }
}
