/*
 * Popup view whose layout comes from compiled XAML; the code here only builds that layout.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransientAssetIdPopup : XCT.Popups.Prism.PrismPopup
    {
        public TransientAssetIdPopup()
        {
            // Loads the XAML layout; elements it names exist only after this call.
            InitializeComponent();
        }
    }
}
