/*
 * Connects a metered delivery view model's scan requests to hardware barcode input and to a camera
 * scanner page, and takes over the back button. When a matching binding context is set, the page
 * subscribes to its two scan events. Hardware scans go to ProcessBarcode, flagged by whether the
 * compartment entry had focus. Camera scans push a ZXing page and pass the cleaned result to
 * ProcessCameraScan. Destroy disposes a disposable binding context.
 */
using BarcodeScanning.Components;
using Prism.Events;
using Prism.Navigation;
using obbeRa.Models;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BulkMeteredOrderDeliveryPage : ContentPage, IDestructible
    {
        private readonly IDeliveryDb database;
        private readonly IEventAggregator eventAggregator;
        private MeteredDeliveryViewModelBase viewModel;
        private SubscriptionToken surveyRenderedToken;

        public BulkMeteredOrderDeliveryPage(IDeliveryDb database, IEventAggregator eventAggregator)
        {
            this.database = database;
            this.eventAggregator = eventAggregator;

            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Handlers are added each time a matching context is set, and a previous view model's
            // handlers are not removed here.
            if (BindingContext is MeteredDeliveryViewModelBase viewModel)
            {
                this.viewModel = viewModel;
                this.viewModel.CameraScanRequested += viewModel_CameraScanRequested;
                this.viewModel.BarcodeScanRequested += viewModel_BarcodeScanRequested;
            }
        }

        private void viewModel_BarcodeScanRequested(object sender, DataEventArgs<string> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                viewModel.IsBusy = true;
                // The flag is true only when the compartment entry had focus at scan time;
                // unfocusing afterwards sends the next scan down the other path.
                if (CompartmentEntry.IsFocused)
                {
                    await viewModel.ProcessBarcode(e.Value, BarcodeEntryMethod.BarcodeScanner, true, null);
                    CompartmentEntry.Unfocus();
                }
                else { await viewModel.ProcessBarcode(e.Value, BarcodeEntryMethod.BarcodeScanner, false, null); };
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // Custom back handling applies only to this bulk view model; any other context falls
            // through to default navigation.
            var viewModel = BindingContext as BulkMeteredOrderDeliveryPageViewModel;

            if (viewModel != null)
            {
                // If no order is found, the null-conditional leaves the order number blank in the
                // audit text.
                var order = database.GetOrder(viewModel.Detail.OrderRefId, false);
                database.CreateAuditRecord($"MeteredItemDeliveryPage.OnBackButtonPressed: Order '{order?.OrderNo}'", "MOBILE", Models.DataModel.Audit.LogLevel.Info);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await viewModel.Close();
                });

                // Returning true cancels the default back navigation, so closing depends entirely
                // on viewModel.Close.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        private void viewModel_CameraScanRequested(object sender, DataEventArgs<CameraScanTypes> e)
        {

            var scanPage = new ZXingScannerPage(BarcodeOptions.Create(Array.Empty<BarcodeFormat>()), null);
            scanPage.AutoFocus();

            scanPage.DefaultOverlayShowFlashButton = true;
            scanPage.Title = string.Format(AppResources.DeliveryPage_ScanBarcodeFormat, e.Value);

            // The torch is switched on only when the device has one and it is currently off.
            if (scanPage.HasTorch && !scanPage.IsTorchOn)
            {
                scanPage.ToggleTorch();
            }

            scanPage.OnScanResult += (result) =>
            {
                // Scanning stops at once so that later frames cannot raise more results before the
                // page is popped.
                scanPage.IsScanning = false;

                Vibration.Vibrate(TimeSpan.FromMilliseconds(500));

                Device.BeginInvokeOnMainThread(async () =>
                {

                    await Navigation.PopAsync();

                    if (!string.IsNullOrEmpty(result.Text))
                    {
                        viewModel.IsBusy = true;
                        // For example, "ABC123\r\n" becomes "ABC123"; the requested scan type is
                        // passed through unchanged.
                        await viewModel.ProcessCameraScan(result.Text.TrimEnd('\r', '\n').Trim(), e.Value);
                    }
                });

            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(scanPage);
            });

        }

        public void Destroy()
        {
            if (BindingContext is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }


    }

}
