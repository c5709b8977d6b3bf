/*
 * Page code-behind: when its binding context becomes the summary view model and that model hides
 * the print button, the page drops its toolbar items.
 */
using Xamarin.Forms;
using obbeRa.ViewModels;

namespace obbeRa.Views
{
    public partial class PosttripSummaryPage : ContentPage
    {
        public PosttripSummaryPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is PosttripSummaryPageViewModel viewModel)
            {
                if (!viewModel.ShouldShowPrintTripSummaryToolbarButton)
                {
                    // This removes every toolbar item, not just the print button, and nothing here
                    // adds them back.
                    ToolbarItems.Clear();
                }
            }
        }
    }
}
