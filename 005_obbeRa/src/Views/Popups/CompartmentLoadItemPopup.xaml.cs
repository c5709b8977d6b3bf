/*
 * Code-behind for a Prism popup whose layout is defined in XAML compiled at build time.
 */
namespace obbeRa.Views.Popups;

using obbeRa.ViewModels.Popups;
using Xamarin.Forms.Xaml;
using XCT.Popups.Prism;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CompartmentLoadItemPopup : PrismPopup
{
    private CompartmentLoadItemPopupViewModel _viewModel;

    public CompartmentLoadItemPopup()
    {
        // Builds the XAML-defined layout; it must run before any named element is touched.
        InitializeComponent();
    }
}
