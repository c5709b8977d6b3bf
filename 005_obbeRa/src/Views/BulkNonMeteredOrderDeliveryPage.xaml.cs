/*
 * Code-behind that hands the device back button to the bound delivery view model's Close whenever
 * the binding context is a DeliveryViewModelBase.
 */
using System;
using Xamarin.Forms;
using obbeRa.ViewModels;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BulkNonMeteredOrderDeliveryPage : ContentPage
    {
        public BulkNonMeteredOrderDeliveryPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.BindingContext is DeliveryViewModelBase)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await (BindingContext as DeliveryViewModelBase).Close();
                });

                // Returning true cancels the default back navigation. Close is queued on the main
                // thread, so this returns before Close finishes.
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
