/*
 * Handles scan requests raised by the page's view model. When the binding context becomes a
 * MeteredDeliveryViewModelBase, the page subscribes to its camera and hardware-scanner events.
 * Scanner text goes to ProcessBarcode with a flag saying whether the compartment entry had focus.
 * Camera requests push a ZXing scanner page and send its first result to ProcessCameraScan. The
 * back button is intercepted to write an audit record and let the view model close the page, and
 * Destroy disposes a disposable binding context.
 */
using System;
using obbeRa.Extensions;
using obbeRa.Models;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing.Mobile;
using BarcodeScanning.Components;
using obbeRa.Resources;
using ZXing.Net.Mobile.Forms;

namespace obbeRa.Views
{
    public partial class BulkMeteredManualOrderDeliveryPage : ContentPage, IDestructible
    {
        private readonly IDeliveryDb database;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Set only in OnBindingContextChanged; both scan handlers use it, so they rely on a
        /// matching context having been assigned first.
        /// </summary>
        private MeteredDeliveryViewModelBase viewModel;

        public BulkMeteredManualOrderDeliveryPage(IDeliveryDb database,
            IEventAggregator eventAggregator)
        {
            this.database = database;
            this.eventAggregator = eventAggregator;
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MeteredDeliveryViewModelBase viewModelBase)
            {
                viewModel = viewModelBase;
                viewModel.CameraScanRequested += viewModel_CameraScanRequested;
                viewModel.BarcodeScanRequested += viewModel_BarcodeScanRequested;
            }
        }

        private void viewModel_BarcodeScanRequested(object sender, Prism.Events.DataEventArgs<string> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                //we don't want to allow user to do anything else until barcode is processed
                viewModel.IsBusy = true;
                // The third argument is true only while the compartment entry has focus, so the
                // view model can treat the scan as compartment input; focus is dropped once
                // processing finishes.
                if (CompartmentEntry.IsFocused)
                {
                    await viewModel.ProcessBarcode(e.Value.Trim(), BarcodeEntryMethod.BarcodeScanner, true, null);
                    CompartmentEntry.Unfocus();
                }
                else
                {
                    await viewModel.ProcessBarcode(e.Value.Trim(), BarcodeEntryMethod.BarcodeScanner, false, null);
                }
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // Only this concrete view model type is handled; any other context falls through to
            // the default back navigation.
            var context = this.BindingContext as BulkMeteredManualOrderDeliveryPageViewModel;
            if (context != null)
            {
                var orderNumber = context.OrderNumber;

                //record that the back button was used to attempt to exit this page
                database.CreateAuditRecord
                    (String.Concat("MeteredItemDeliveryPage.OnBackButtonPressed: Order '", orderNumber, "'"),
                    "MOBILE",
                     LogLevel.Information,
                    null,
                    null);

                //finish closing the page
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await context.Close();
                });

                // Returning true cancels the default back navigation, so the page closes only
                // through context.Close, queued after the audit record is written.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        private void viewModel_CameraScanRequested(object sender, DataEventArgs<CameraScanTypes> e)
        {
            var scanPage = new ZXingScannerPage(BarcodeOptions.Create(), default);
            scanPage.AutoFocus();
            scanPage.Title = string.Format(AppResources.DeliveryPage_ScanBarcodeFormat, e.Value);
            scanPage.DefaultOverlayShowFlashButton = true;
            // The torch is switched on only when the device has one and it is off, so an already
            // lit torch is not toggled off.
            if (scanPage.HasTorch && !scanPage.IsTorchOn)
            {
                scanPage.ToggleTorch();
            }
            scanPage.OnScanResult += (result) =>
            {
                // Stop analysis until we navigate away so we don't keep reading barcodes
                scanPage.IsScanning = false;
                Vibration.Vibrate(TimeSpan.FromMilliseconds(500));
                Device.BeginInvokeOnMainThread(async () =>
                {
                   await Navigation.PopAsync();
                   // An empty result still pops the scanner page but skips processing, leaving
                   // IsBusy untouched.
                   if (!String.IsNullOrEmpty(result.Text))
                   {
                        viewModel.IsBusy = true;
                        // Trailing carriage returns and line feeds are stripped before the general
                        // trim, and the requested scan type is passed along with the text.
                        await viewModel.ProcessCameraScan(result.Text.TrimEnd('\r', '\n').Trim(), e.Value);
                   }
                });
            };
            // The push is queued on the main thread, whichever thread raised the request.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(scanPage).ConfigureAwait(true);
            });
        }

        public void Destroy()
        {
            // Disposal is left to the binding context; a context that is not IDisposable is
            // ignored.
            if (BindingContext is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
