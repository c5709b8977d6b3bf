/*
 * Code-behind of a content page that only builds its XAML-defined layout when it is constructed.
 */
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class WetHosingSummaryPage : ContentPage
    {
        public WetHosingSummaryPage()
        {
            InitializeComponent();
        }
    }
}
