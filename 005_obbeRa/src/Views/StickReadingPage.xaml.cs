/*
 * Code-behind for a Xamarin.Forms page that routes the hardware back button to its view model's
 * Close when bound to a StickReadingPageViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StickReadingPage : ContentPage
    {
        public StickReadingPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is ViewModels.StickReadingPageViewModel vm)
            {
                Device.BeginInvokeOnMainThread(async () => await vm.Close());
                // Returning true marks the press handled, so the default back navigation does not
                // run.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
