/*
 * Xamarin.Forms content page whose layout comes entirely from its paired XAML.
 */
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class PostTripOffloadSummaryPage : ContentPage
    {
        public PostTripOffloadSummaryPage()
        {
            // Builds the XAML-declared controls; they exist only after this call.
            InitializeComponent();
        }
    }
}
