/*
 * Code-behind for a page whose XAML is compiled at build time and loaded when constructed.
 */
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderSummaryPage
    {
        public OrderSummaryPage()
        {
            InitializeComponent();
        }
    }
}
