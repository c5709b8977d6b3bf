/*
 * Constructs the content view, building its controls from the XAML markup compiled at build time.
 */
using obbeRa.Models;
using obbeRa.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderItemEntryForm : ContentView
    {

        public OrderItemEntryForm()
        {
            // Must run before any named XAML element is used, or those fields stay null.
            InitializeComponent();
        }
    }
}
