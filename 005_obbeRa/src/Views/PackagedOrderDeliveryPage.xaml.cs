/*
 * Xamarin.Forms page that intercepts the hardware back button and hands closing to its bound
 * delivery view model on the main thread.
 */
using obbeRa.ViewModels;
using System;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class PackagedOrderDeliveryPage : ContentPage
    {
        public PackagedOrderDeliveryPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // BindingContext must be a DeliveryViewModelBase here.
                await (BindingContext as DeliveryViewModelBase).Close();
            });

            // True suppresses default back navigation, leaving Close to handle leaving the page.
            return true;
        }
    }
}
