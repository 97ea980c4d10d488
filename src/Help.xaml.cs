/*
 * Code-behind for the help page: the constructor only loads the elements declared in Help.xaml.
 */
using Microsoft.Phone.Controls;

namespace SketchEffect
{
    public partial class Help : PhoneApplicationPage
    {
        public Help()
        {
            InitializeComponent();
        }
    }
}
