/*
 * Creates a tabbed page whose layout and child pages are loaded from its compiled XAML by a
 * parameterless constructor.
 */
using obbeRa.Models;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Data;
using obbeRa.ViewModels;
using Prism.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventorySummaryPage : TabbedPage
    {
        public InventorySummaryPage ()
		{
			// Must run first, because named XAML elements stay null until it builds them.
			InitializeComponent ();
		}
    }
}
