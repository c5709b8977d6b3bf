/*
 * Code-behind for a popup view built on PrismPopup, with its layout defined in the paired XAML.
 */
using Xamarin.CommunityToolkit.Sample.Pages.Views.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.Popups
{
    public partial class OnBoardingPopup : XCT.Popups.Prism.PrismPopup
    {
        public OnBoardingPopup() : base()
        {
            // Creates the controls declared in the XAML; without this call the popup shows no
            // content.
            InitializeComponent();
        }
    }
}
