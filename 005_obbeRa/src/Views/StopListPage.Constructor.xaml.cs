/*
 * Builds the stop list page's visual content from its compiled XAML when the page is constructed.
 */
using obbeRa.ViewModels.TripsAndStops;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopListPage : ContentPage, IDestructible
    {
        public StopListPage()
        {
            // Loads the compiled XAML; named elements of the page stay null until this call runs.
            InitializeComponent();
        }
    }
}
