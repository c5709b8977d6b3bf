/*
 * Code-behind for a Xamarin.Forms view whose layout is declared in XAML and compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSearchListViewItem : ContentView
    {
        public CustomerSearchListViewItem()
        {
            // Builds the controls declared in XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
