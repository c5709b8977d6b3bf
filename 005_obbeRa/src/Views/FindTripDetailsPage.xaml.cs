/*
 * A Xamarin.Forms page with compiled XAML markup and no added behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindTripDetailsPage : ContentPage {
        public FindTripDetailsPage () {
            // Builds the XAML-declared elements, so named elements exist only after this call.
            InitializeComponent ();
        }
    }
}
