/*
 * Code-behind for a compiled XAML popup based on PrismPopup; its constructor just loads the
 * markup.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MobileFormViewerPopup : XCT.Popups.Prism.PrismPopup
	{
		public MobileFormViewerPopup()
		{
			// Builds the controls declared in the matching XAML file.
			InitializeComponent();
		}
	}
}
