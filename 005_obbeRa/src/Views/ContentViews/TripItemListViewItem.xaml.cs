/*
 * Content view whose layout comes from its companion XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripItemListViewItem : ContentView
    {
        public TripItemListViewItem()
        {
            // Builds the XAML-defined controls, which do not exist until this runs.
            InitializeComponent();
        }
    }
}
