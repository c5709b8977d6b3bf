/*
 * Xamarin.Forms page whose layout is defined in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostTripOrderSummaryPage : ContentPage
    {
        public PostTripOrderSummaryPage()
        {
            // Builds the controls declared in the XAML; they are unusable before this call.
            InitializeComponent();
        }
    }
}
