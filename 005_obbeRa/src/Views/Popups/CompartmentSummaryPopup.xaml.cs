/*
 * Code-behind whose constructor only loads the paired XAML layout, which XamlCompilation compiles
 * at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompartmentSummaryPopup : XCT.Popups.Prism.PrismPopup
    {
        public CompartmentSummaryPopup()
        {
            // Builds the controls declared in XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
