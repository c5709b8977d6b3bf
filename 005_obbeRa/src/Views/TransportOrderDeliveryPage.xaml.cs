/*
 * Connects a delivery page to its view model and to a camera barcode scanner. When the view model
 * raises its scan request, the page pushes a scanner page. The first decoded barcode pops that
 * page and is handed back to the view model for processing. The hardware back button is
 * intercepted to write a debug audit record naming the order, and the view model closes the page
 * itself. On destroy, the binding context is disposed if it supports it.
 */
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Prism.Navigation;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using BarcodeScanning.Components;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransportOrderDeliveryPage : ContentPage, IDestructible
    {
        /// <summary>
        /// Used here only to look up the order number and write the back-button audit record.
        /// </summary>
        private readonly IDeliveryDb database;
        public TransportOrderDeliveryPage( IDeliveryDb database )
        {
            InitializeComponent();
            this.database = database;
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is TransportOrderDeliveryPageViewModel viewModel)
            {
                viewModel.CameraScanRequested += _viewModel_CameraScanRequested;
            }
        }

        /// <summary>
        /// Returning true suppresses the default back navigation, so leaving the page depends on
        /// viewModel.Close. A binding context of any other type falls through to the base
        /// behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is TransportOrderDeliveryPageViewModel viewModel)
            {
                string orderNumber = database.GetOrderNumberForOrderDetail( viewModel.Detail.OrderRefId );
                database.CreateAuditRecord( $"TransportOrderDeliveryPage.OnBackButtonPressed: Order '{orderNumber}'", "MOBILE", LogLevel.DEBUG );
                // Close is awaited on the main thread because this override must return a bool
                // synchronously.
                Device.BeginInvokeOnMainThread( async () => { await viewModel.Close(); } );
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private void _viewModel_CameraScanRequested( object sender, EventArgs e )
        {
            ZXingScannerPage scanPage = new ZXingScannerPage(BarcodeOptions.Create());

            scanPage.AutoFocus();
            scanPage.DefaultOverlayShowFlashButton = true;

            // ToggleTorch flips the torch state, so it is called only when the torch exists and is
            // currently off.
            if (scanPage.HasTorch && !scanPage.IsTorchOn)
            {
                scanPage.ToggleTorch();
            }

            scanPage.Title = string.Format( AppResources.DeliveryPage_ScanBarcodeFormat, AppResources.Global_Tank );

            scanPage.OnScanResult += result =>
            {
                // Stop analysis until we navigate away so we don't keep reading barcodes
                scanPage.IsScanning = false;

                Vibration.Vibrate( TimeSpan.FromMilliseconds( 500 ) );

                Device.BeginInvokeOnMainThread( async () =>
                {
                    // get rid of scanner page
                    await Navigation.PopAsync();

                    // An empty result still pops the scanner, but nothing is sent to the view
                    // model.
                    if (!string.IsNullOrEmpty(result.Text))
                    {
                        if (BindingContext is TransportOrderDeliveryPageViewModel viewModel)
                        {
                            // Trailing line breaks are stripped before processing, so "ABC\r\n"
                            // becomes "ABC".
                            await viewModel.ProcessCameraScan( result.Text.TrimEnd('\r', '\n') );
                        }
                    }
                } );
            };

            // The scanner page is pushed on the main thread, since navigation has to run on the UI
            // thread.
            Device.BeginInvokeOnMainThread( async () =>
            {
                await Navigation.PushAsync( scanPage );
            } );
        }

        /// <summary>
        /// IDestructible implementation.
        /// </summary>
        public void Destroy()
        {
            (BindingContext as IDisposable)?.Dispose();
        }

    }
}
