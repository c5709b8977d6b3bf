/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace obbeRa.Views
{
	public partial class PretripSummaryPage : ContentPage
	{
		public PretripSummaryPage()
		{
			// Builds the XAML-declared controls; named elements are unset until this runs.
			InitializeComponent();
		}
	}
}
