/*
 * Code-behind for a resource dictionary whose resources come from its paired XAML.
 */
using Xamarin.Forms;

namespace obbeRa.Themes {
	public partial class DefaultTheme : ResourceDictionary {
		public DefaultTheme()
		{
			// Loads the XAML-declared resources; without this the dictionary stays empty.
			InitializeComponent();
		}
	}
}
