/*
 * Xamarin.Forms content view whose constructor builds its XAML-declared layout by calling a public
 * helper method.
 */
using Xamarin.Forms;

namespace obbeRa.Views.ContentViews
{
    public partial class WetHosingSummaryView : ContentView
    {
        public WetHosingSummaryView()
        {
            WethosingSummaryView();
        }

        public void WethosingSummaryView()
        {
            // InitializeComponent is generated from the paired XAML file and creates the controls
            // it declares.
            InitializeComponent();
        }
    }
}
