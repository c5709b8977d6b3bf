/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in its paired XAML.
 */
using obbeRa.Helpers;
using obbeRa.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views.ContentViews
{
    public partial class OrderItemEntryForm : ContentView
    {
        public OrderItemEntryForm()
        {
            // Builds the controls declared in the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
