/*
 * Code-behind for a page whose web view reports navigation results to the bound view model. When a
 * navigation finishes, it clears the busy flag and records whether content loaded. On failure with
 * a known URL, it shows a localized alert through the injected prompt service.
 */
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class TermsOfServicePage : ContentPage
    {
        private IUserPrompts userPrompts;
        public TermsOfServicePage(IUserPrompts userPrompts)
        {
            this.userPrompts = userPrompts;
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        public async void OnWebViewNavigated(System.Object sender, WebNavigatedEventArgs e)
        {
            // Does nothing unless the binding context is a TermsOfServicePageViewModel.
            if (BindingContext is TermsOfServicePageViewModel termsOfServicePageViewModel)
            {
                // Cleared on both outcomes, so a failed load does not leave the page busy.
                termsOfServicePageViewModel.IsBusy = false;

                if (e.Result == WebNavigationResult.Success)
                {
                    termsOfServicePageViewModel.HasContent = true;
                }
                else
                {
                    termsOfServicePageViewModel.HasContent = false;

                    // A null or empty URL skips the alert, but HasContent stays false.
                    if (string.IsNullOrEmpty(e.Url))
                        return;

                    await userPrompts.AlertAsync(
                        AppResources.TermsOfServicePage_DownloadErrorAlertText,
                        AppResources.TermsOfServicePage_CantDownloadAlertTitle);
                }
            }
        }

        public void OnWebViewNavigating(System.Object sender, WebNavigatingEventArgs e)
        {
        }
    }
}
