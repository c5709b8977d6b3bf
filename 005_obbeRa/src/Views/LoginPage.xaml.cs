/*
 * Login screen code-behind that puts keyboard focus on the first login field still empty in stored
 * settings and, when the view model asks for a camera scan, opens a barcode scanner page. Text
 * decoded by the scanner goes back to the view model's ProcessBarcode. Destroy disposes the
 * binding context when it implements IDisposable.
 */
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace obbeRa.Views
{
    public partial class LoginPage : ContentPage, Prism.Navigation.IDestructible
    {
        private readonly IAppSettings appSettings;

        public LoginPage(IAppSettings appSettings)
        {
            this.appSettings = appSettings;

            InitializeComponent();

            // Focus order: company code if unset, else user name if unset, else password.
            if (string.IsNullOrEmpty(appSettings.CompanyCode))
            {
                CompanyCode.Focus();
            }
            else
            {
                if (string.IsNullOrEmpty(appSettings.UserName))
                {
                    UserName.Focus();
                }
                else
                {
                    Password.Focus();
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is LoginPageViewModel viewModel)
            {
                viewModel.CameraScanRequested += _viewModel_CameraScanRequested;
            }
        }

        public void Destroy()
        {
            if (this.BindingContext is IDisposable vm) vm.Dispose();
        }

        private void _viewModel_CameraScanRequested(object sender, EventArgs e)
        {
            // Only PDF417 and QR codes are decoded.
            var scanPage = new ZXingScannerPage(BarcodeScanning.Components.BarcodeOptions.Create(new[] { BarcodeFormat.PDF_417, BarcodeFormat.QR_CODE }))
            {
                Title = "Scan Configuration Barcode"
            };

            scanPage.AutoFocus();
            scanPage.DefaultOverlayShowFlashButton = true;
            // ToggleTorch flips the torch state, so it is called only when a torch exists and is
            // off.
            if (scanPage.HasTorch && !scanPage.IsTorchOn)
            {
                scanPage.ToggleTorch();
            }

            scanPage.OnScanResult += (result) =>
            {
                // Scanning stops first so later detections don't fire more results while the page
                // closes.
                scanPage.IsScanning = false;

                Vibration.Vibrate(TimeSpan.FromMilliseconds(500));

                // The scanner page is popped on the main thread before the view model gets the
                // text.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();

                    // Empty results are ignored; trailing CR/LF characters are trimmed before
                    // processing.
                    if (!string.IsNullOrEmpty(result.Text)) 
                    {
                        (BindingContext as LoginPageViewModel)?.ProcessBarcode(result.Text.TrimEnd(new[] { '\r', '\n' }));
                    }
                });
            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(scanPage);
            });
        }
    }
}
