/*
 * Code-behind that loads this resource dictionary's XAML-defined styles when it is constructed.
 */
using Xamarin.Forms;

namespace obbeRa.Styles {
	public partial class GridStyles : ResourceDictionary {
		public GridStyles()
		{
			InitializeComponent();
		}
	}
}
