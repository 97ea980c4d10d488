// What the phone SDK's XAML compiler generates from ShareOnFacebook.xaml: its named elements.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace SketchEffect
{
    public partial class ShareOnFacebook
    {
        internal Grid LayoutRoot;
        internal Grid TitlePanel;
        internal Grid ContentPanel;
        internal TextBlock textStatus;
        internal WebBrowser webBrowser;
        internal StackPanel SharePanel;
        internal Image image1;
        internal TextBox textMessage;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/SketchEffect;component/ShareOnFacebook.xaml", UriKind.Relative));
            LayoutRoot = (Grid)FindName("LayoutRoot");
            TitlePanel = (Grid)FindName("TitlePanel");
            ContentPanel = (Grid)FindName("ContentPanel");
            textStatus = (TextBlock)FindName("textStatus");
            webBrowser = (WebBrowser)FindName("webBrowser");
            SharePanel = (StackPanel)FindName("SharePanel");
            image1 = (Image)FindName("image1");
            textMessage = (TextBox)FindName("textMessage");
        }
    }
}
