/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductSearchListViewItem : ContentView
    {
        public ProductSearchListViewItem()
        {
            // Loads the XAML-declared content; omitting it leaves the view empty.
            InitializeComponent();
        }
    }
}
