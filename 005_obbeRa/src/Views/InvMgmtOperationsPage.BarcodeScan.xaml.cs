using System;
using obbeRa.Models;
using obbeRa.Resources;
using obbeRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Events;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using ZXing;
using Xamarin.CommunityToolkit.Behaviors;
using Unity;
using Prism.Navigation;
using Syncfusion.SfNumericTextBox.XForms;

namespace obbeRa.Views
{
    /// <summary>
    /// InvMgmt View
    /// </summary>
    public partial class InvMgmtOperationsPage : ContentPage,
        IDestructible
    {
        private void HandleCameraScanStart(object sender, DataEventArgs<string> e)
        {
            // Limited to CODE_128 and QR_CODE, rear camera, no auto-rotate.
            var scanPage = new ZXingScannerPage(options: new MobileBarcodeScanningOptions
            {
                // for now we will disable all but these smaller barcode formats
                PossibleFormats = new System.Collections.Generic.List<BarcodeFormat> {
                    BarcodeFormat.CODE_128,
                    BarcodeFormat.QR_CODE,
                },

                // override some Android behavior, which currently doesn't work as we'd like
                UseFrontCameraIfAvailable = false,
                AutoRotate = false,
                TryHarder = true,
                DelayBetweenAnalyzingFrames = 100,
                DelayBetweenContinuousScans = 500,
            });

            void onScanResult(ZXing.Result result)
            {
                // Stop scanning first so continuous scanning cannot raise a second result while
                // this one is handled.
                scanPage.IsScanning = false;

                //Vibrate
                Vibration.Vibrate(TimeSpan.FromMilliseconds(500));

                // The result handler does not run on the UI thread, so navigation and the view
                // model call are posted to the main thread.
                Device.BeginInvokeOnMainThread(async () => {
                    // Close the scanner page before processing, so the screen is back in view when
                    // the result is applied.
                    await Navigation.PopAsync();

                    if (!String.IsNullOrEmpty(result.Text))
                    {
                        // The camera read is passed with the scan target from the start event
                        // (e.Value) and the text with trailing CR/LF and surrounding whitespace
                        // removed; empty reads are dropped after the page closes.
                        await _viewModel.ProcessCameraScan(e.Value, result.Text.TrimEnd('\r', '\n').Trim());
                    }
                });
            }

            scanPage.OnScanResult += onScanResult;
            //Navigate async
            async void navigateAsync() => await Navigation.PushAsync(scanPage);

            navigateAsync();
        }

        private async void HandleBarcodeReceived(object sender, DataEventArgs<Tuple<string, string>> e)
        {
            // Item1 holds the scanned code and is trimmed; Item2 is passed first as the target.
            await _viewModel.ProcessBarcode(e.Value.Item2, e.Value.Item1.Trim());
        }

        /// <summary>
        /// Only one of cancel or complete runs, and cancel takes priority when both are enabled.
        /// </summary>
        private async void OnDestroy()
        {
            //When cancel/complete buttons are still enabled but are also being disabled, there is a lag between when they're disabled/hidden
            //and can still be pressed. Effectively the user can still press the Cancel/Complete button even after a View is already instantiated.
            //If the user presses the button, it is going to double process eithr a cancel/complete. 
            if (_viewModel.CancelEnabled == true)
                await _viewModel.HandleCancelCommand();
            else if (_viewModel.CompleteEnabled == true)
                await _viewModel.HandleCompleteCommand();
        }
    }
}
