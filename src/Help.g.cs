// What the phone SDK's XAML compiler generates from Help.xaml: its named elements.
using System;
using System.Windows;
using System.Windows.Controls;

namespace SketchEffect
{
    public partial class Help
    {
        internal Grid LayoutRoot;
        internal Grid TitlePanel;
        internal StackPanel ContentPanel;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/SketchEffect;component/Help.xaml", UriKind.Relative));
            LayoutRoot = (Grid)FindName("LayoutRoot");
            TitlePanel = (Grid)FindName("TitlePanel");
            ContentPanel = (StackPanel)FindName("ContentPanel");
        }
    }
}
