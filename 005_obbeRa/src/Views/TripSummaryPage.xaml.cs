/*
 * Code-behind for a Xamarin.Forms page whose content comes from XAML.
 */
using Xamarin.Forms;

namespace obbeRa.Views {
    public partial class TripSummaryPage : ContentPage {
        public TripSummaryPage() {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
