/*
 * Reusable Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class BatchNumberListCardView : ContentView
	{
		public BatchNumberListCardView ()
		{
			// Builds the children declared in XAML; they don't exist before this call.
			InitializeComponent ();
		}
	}
}
