/*
 * Awaits the view model's Close when Prism destroys this page, inside an async void handler.
 */
using System;
using obbeRa.Locator;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    using ViewModels;

    public partial class BulkMeteredOrderDeliveryPage : ContentPage, IDestructible
    {
        public async void OnDestroy()
        {
            await viewModel.Close();
        }
    }
}
