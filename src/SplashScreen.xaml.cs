using System.Windows;
using System.Windows.Controls;

namespace SketchEffect
{
    public partial class SplashScreen : UserControl
    {
        public SplashScreen()
        {
            InitializeComponent();
        }

        // MainPage calls this halfway through the splash, so the title appears on the black screen.
        public void displaySplash()
        {
            textTitle.Visibility = Visibility.Visible;
        }
    }
}
