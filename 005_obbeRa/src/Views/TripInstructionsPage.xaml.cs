/*
 * Xamarin.Forms page code-behind whose constructor only builds the layout declared in XAML.
 */
using obbeRa.ViewModels;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class TripInstructionsPage : ContentPage
    {
        public TripInstructionsPage()
        {
            InitializeComponent();
        }
    }
}
