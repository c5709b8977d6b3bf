/*
 * Code-behind for a search result list item whose constructor only builds its XAML-declared
 * layout.
 */
using obbeRa.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderSearchListViewItem : ContentView
    {
        public OrderSearchListViewItem()
        {
            InitializeComponent();
        }
    }
}
