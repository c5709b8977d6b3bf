/*
 * When the camera button is clicked on a physical device with a usable camera, this pushes a ZXing
 * scanner page. On a scan result it stops scanning, vibrates, pops the scanner and passes the
 * trimmed barcode text to the page's view model. If no camera is usable, it shows an alert through
 * userPrompts instead. The scanner's title, autofocus and torch are set before the page is pushed.
 */
using obbeRa.ViewModels;
using System;
using Plugin.Media;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Prism.Navigation;
using ZXing.Net.Mobile.Forms;
using BarcodeFormat = ZXing.BarcodeFormat;
using BarcodeScanning.Components;
using System.Runtime;
using Syncfusion.SfNumericTextBox.XForms;
using obbeRa.Resources;
using Syncfusion.ListView.XForms;
using XCT.Popups;
using MvvmHelpers;
using Command = Xamarin.Forms.Command;
using Syncfusion.XForms.Buttons;
using Xamarin.CommunityToolkit.Extensions;

namespace obbeRa.Views
{
    public partial class UndeliveredAssetsPage : ContentPage, IDestructible
    {
        async void CameraButton_Clicked(object sender, EventArgs e)
        {
            // Emulators are turned away even when the media plugin reports a camera.
            if (!(DeviceInfo.DeviceType == DeviceType.Virtual) && CrossMedia.Current.IsCameraAvailable
                     && CrossMedia.Current.IsTakePhotoSupported)
            {
                var scanPage = new ZXingScannerPage(BarcodeOptions.Create(),null);

                if (scanPage != null)
                {
                    scanPage.Title = string.Format(AppResources.DeliveryPage_ScanBarcodeFormat, "Asset");
                    scanPage.AutoFocus();
                    // ToggleTorch flips the torch's state, so it is called only when a torch
                    // exists and is currently off.
                    if (scanPage.HasTorch && !scanPage.IsTorchOn)
                        scanPage.ToggleTorch();

                    scanPage.OnScanResult += (result) =>
                    {
                        //turn off scanning
                        scanPage.IsScanning = false;
                        // Scanning is switched off first, then a 500 ms vibration signals the
                        // read.
                        Vibration.Vibrate(TimeSpan.FromMilliseconds(500));


                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                // The pop and the hand-off to the view model are run on the main
                                // thread through BeginInvokeOnMainThread.
                                await Navigation.PopAsync();

                                await Task.Delay(TimeSpan.FromMilliseconds(100));
                            }
                            catch { }
                            finally
                            {
                                // The scan is handled in finally, so it still reaches the view
                                // model if popping the page throws, while null or empty text is
                                // ignored.
                                if (!string.IsNullOrEmpty(result?.Text ?? ""))
                                {
                                    if (BindingContext is UndeliveredAssetsPageViewModel vm)
                                    {
                                        // Trailing carriage returns and line feeds are removed, so
                                        // "A123\r\n" becomes "A123".
                                        vm?.ProcessCameraScan((result?.Text ?? "").TrimEnd(new char[] {'\r', '\n'}));
                                    }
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
                    await userPrompts.AlertAsync(AppResources.CameraScan_ScanErrorAlertText,
                        AppResources.CameraScan_ScanErrorAlertTitle);
                }


            }
            else
            {
                // This is reached on an emulator, or when there is no camera or photo support.
                await userPrompts.AlertAsync(AppResources.CameraScan_NoCameraAvailableAlertMessage,
                 AppResources.CameraScan_NoCameraAvailableAlertTitle);

            }
        }
    }
}
