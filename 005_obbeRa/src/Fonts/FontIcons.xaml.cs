/*
 * Code-behind for a XAML resource dictionary; the constructor loads its XAML.
 */
using Xamarin.Forms;

namespace obbeRa.Fonts {
	public partial class FontIcons : ResourceDictionary {
		public FontIcons()
		{
			InitializeComponent();
		}
	}
}
