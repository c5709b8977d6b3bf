/*
 * Builds the page from its XAML, then focuses the search bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
	public partial class ProductSearchPage : ContentPage
	{
		public ProductSearchPage ()
		{
			InitializeComponent ();

			// searchBar is only assigned once InitializeComponent has run.
			searchBar.Focus ();
		}
	}
}
