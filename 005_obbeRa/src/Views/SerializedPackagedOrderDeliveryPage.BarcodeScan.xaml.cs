/*
 * Lets the user scan a batch, lot or serial number with the camera and hands the decoded text to
 * the page's view model. The button handler first checks for a physical device with a usable
 * camera, then builds a scanner page with autofocus and torch and pushes it. On a result it stops
 * scanning, vibrates, pops the scanner and passes the trimmed text to ProcessBarcode. Without a
 * camera it shows an alert instead, and a static factory builds list cells around a card view.
 */
using obbeRa.Resources;
using obbeRa.ViewModels;
using obbeRa.Views.ContentViews;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using ZXing;
using Xamarin.Essentials;

namespace obbeRa.Views
{
    public partial class SerializedPackagedOrderDeliveryPage : ContentPage, Prism.Navigation.IDestructible
    {
		async void barcodeButton_PressedAsync(object sender, EventArgs e)
		{
            // Emulators are turned away even if they report a camera.
            if (DeviceInfo.DeviceType != DeviceType.Virtual &&
                Plugin.Media.CrossMedia.Current.IsCameraAvailable &&
                Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(BarcodeScanning.Components.BarcodeOptions.Create());

                scanPage.Title = string.Format(AppResources.DeliveryPage_ScanBarcodeFormat, "Batch/Lot/Serial Number");
                scanPage.AutoFocus();

                if (scanPage.HasTorch && scanPage.IsTorchOn == false)
                {
                    scanPage.ToggleTorch();
                }

                scanPage.OnScanResult += (result) => {
                    // Decoding stops at once so no further results arrive while the scanner page
                    // is being popped.
                    scanPage.IsScanning = false;
                    Xamarin.Essentials.Vibration.Vibrate(TimeSpan.FromMilliseconds(500));

                    // Navigation has to run on the main thread, and the scan callback may not be
                    // on it.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await Navigation.PopAsync();

                            await System.Threading.Tasks.Task.Delay(100);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // This sits in finally so the barcode is still processed if popping
                            // the page fails.
                            if (!string.IsNullOrEmpty(result.Text))
                            {
                                // Trailing carriage returns and line feeds are removed, so
                                // "LOT42\r\n" becomes "LOT42".
                                await (BindingContext as SerializedPackagedOrderDeliveryPageViewModel).ProcessBarcode(result.Text.TrimEnd('\r', '\n'), false);
                            }
                        }
                    });
                };

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(scanPage);
                });
            }
            else
            {
                await userPrompts.AlertAsync(AppResources.CameraScan_NoCameraAvailableAlertMessage, AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
        }

        private static DataTemplate CreateBatchNumberItemTemplate()
        {
            return new DataTemplate(() => new ViewCell
            {
                View = new BatchNumberListCardView
                {
                    Margin = new Thickness(0, 4, 0, 4)
                }
            });
        }
    }
}
