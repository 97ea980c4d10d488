// What the phone SDK's XAML compiler generates from SplashScreen.xaml: its named elements.
using System;
using System.Windows;
using System.Windows.Controls;

namespace SketchEffect
{
    public partial class SplashScreen
    {
        internal Grid LayoutRoot;
        internal TextBlock textTitle;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/SketchEffect;component/SplashScreen.xaml", UriKind.Relative));
            LayoutRoot = (Grid)FindName("LayoutRoot");
            textTitle = (TextBlock)FindName("textTitle");
        }
    }
}
