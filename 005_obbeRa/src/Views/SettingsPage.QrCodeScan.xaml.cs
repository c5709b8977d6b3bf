/*
 * Lets the settings page read a configuration barcode with the device camera. ScanQrCode pushes a
 * scanner page limited to PDF417 and QR codes. Its result handler stops scanning, vibrates, pops
 * the page on the main thread, and passes the text, minus trailing line breaks, to the bound
 * SettingsPageViewModel. Devices without a usable camera get an alert instead.
 */
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Prism.Navigation;
using Syncfusion.XForms.Buttons;
using System;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace obbeRa.Views
{
    public partial class SettingsPage : TabbedPage, IDestructible
    {
        private async void ScanQrCode(object sender, EventArgs e)
        {
            try
            {
                // Emulators are excluded even if they report a camera, and both camera checks must
                // pass, or the no-camera alert is shown.
                if ((DeviceInfo.DeviceType != DeviceType.Virtual) &&
                     Plugin.Media.CrossMedia.Current.IsCameraAvailable &&
                     Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    var scanPage = new ZXingScannerPage(BarcodeScanning.Components.BarcodeOptions.Create(new[]
                        {
                            ZXing.BarcodeFormat.PDF_417,
                            ZXing.BarcodeFormat.QR_CODE,
                        }));
                    scanPage.Title = AppResources.SettingsPage_Menu_ScanConfigBarcode;
                    scanPage.AutoFocus();
                    // The torch is toggled only when present and off, since toggling a lit torch
                    // would switch it off.
                    if (scanPage.HasTorch && !scanPage.IsTorchOn)
                    {
                        scanPage.ToggleTorch();
                    }

                    scanPage.OnScanResult += (result) =>
                    {
                        // Scanning stops first so later frames raise no further results while the
                        // page closes.
                        scanPage.IsScanning = false;
                        Vibration.Vibrate(TimeSpan.FromMilliseconds(500));
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // A failed pop is swallowed, and the finally block still processes the
                            // result: for example, "abc\r\n" reaches ProcessBarcode as "abc",
                            // while null or empty text is ignored.
                            try { await Navigation.PopAsync(); }
                            catch { }
                            finally
                            {
                                if (!string.IsNullOrEmpty(result?.Text))
                                {
                                    if (BindingContext is SettingsPageViewModel spvm)
                                        spvm?.ProcessBarcode((result?.Text ?? "").TrimEnd('\r', '\n'));
                                }
                            }
                        });
                    };
                    Device.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(scanPage));
                }
                else
                    await userPrompts.AlertAsync(AppResources.CameraScan_NoCameraAvailableAlertMessage,
                                                 AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
            catch (NullReferenceException)
            {
                // Only null reference errors are caught and logged; other exceptions escape this
                // async void handler.
                instrumentation.Verbose("Exception scanning config barcode from settings page");
            }
        }
    }
}
