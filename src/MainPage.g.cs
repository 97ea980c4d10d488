// What the phone SDK's XAML compiler generates from MainPage.xaml: its named elements.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Advertising.Mobile.UI;

namespace SketchEffect
{
    public partial class MainPage
    {
        internal Grid LayoutRoot;
        internal Grid TitlePanel;
        internal TextBlock textTitle;
        internal Grid ContentPanel;
        internal Canvas ImageBoard;
        internal Image image1;
        internal Rectangle rect;
        internal TextBlock textBlockEffectsHint;
        internal StackPanel ProgressBarPanel;
        internal ProgressBar ProgressBar;
        internal AdControl adControl;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/SketchEffect;component/MainPage.xaml", UriKind.Relative));
            LayoutRoot = (Grid)FindName("LayoutRoot");
            TitlePanel = (Grid)FindName("TitlePanel");
            textTitle = (TextBlock)FindName("textTitle");
            ContentPanel = (Grid)FindName("ContentPanel");
            ImageBoard = (Canvas)FindName("ImageBoard");
            image1 = (Image)FindName("image1");
            rect = (Rectangle)FindName("rect");
            textBlockEffectsHint = (TextBlock)FindName("textBlockEffectsHint");
            ProgressBarPanel = (StackPanel)FindName("ProgressBarPanel");
            ProgressBar = (ProgressBar)FindName("ProgressBar");
            adControl = (AdControl)FindName("adControl");
        }
    }
}
