/*
 * A Xamarin.Forms page whose content is declared in compiled XAML and built by its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using obbeRa.ViewModels;
using obbeRa.Controls;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosttripReconciliationPage : ContentPage
    {
	    public PosttripReconciliationPage ()
	    {
             // Builds the XAML-declared elements; code touching named elements must come after
             // this call.
             InitializeComponent ();
	    }
    }
}
