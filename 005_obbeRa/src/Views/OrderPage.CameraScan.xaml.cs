/*
 * Adds camera barcode scanning to the order page. A button handler first checks for a physical
 * device that can take photos, and otherwise shows an alert. It then opens a ZXing scanner page
 * with autofocus and the torch on. On a scan it stops scanning, vibrates, pops the scanner on the
 * main thread and hands the text to the page's view model. It also builds a list header template
 * whose label text comes through a translation extension.
 */
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using obbeRa.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using Plugin.Media;
using BarcodeScanning.Components;
using Prism.Navigation;
using obbeRa.Resources;

namespace obbeRa.Views
{
    public partial class OrderPage : TabbedPage, IDestructible
    {
        /// <summary>
        /// Each use of the template builds a new label; ProvideValue gets a null service provider
        /// and only the resulting binding is kept.
        /// </summary>
        static DataTemplate CreateOrderDetailListHeaderTemplate() => new DataTemplate(() =>
        {
            var headerLabel = new Label();
            headerLabel.SetBinding(Label.TextProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "OrderPage_OrderDetailListViewHeaderText" }).ProvideValue(null));
            return headerLabel;
        });

        async void Camera_Clicked(object sender, System.EventArgs e)
        {
            var deviceType = DeviceInfo.DeviceType;
            // Virtual devices are turned away even if the media plugin reports a camera.
            if (deviceType == DeviceType.Virtual || !CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await userPrompts.AlertAsync(
                    AppResources.CameraScan_NoCameraAvailableAlertMessage,
                    AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
            else
            {
                var scanPage = new ZXingScannerPage(BarcodeOptions.Create());

                if (scanPage is not null)
                {
                    scanPage.Title = AppResources.OrderPage_Menu_ScanBarcode;
                    scanPage.AutoFocus();

                    // The torch is toggled only when present and off, so the toggle can only turn
                    // it on.
                    if (scanPage.HasTorch && !scanPage.IsTorchOn)
                        scanPage.ToggleTorch();
           
                    // Subscribe to scanned barcode results
                    scanPage.OnScanResult += (result) => {

                        // Scanning stops before anything else so later frames do not raise more
                        // results while the page is being popped.
                        scanPage.IsScanning = false;
                        Vibration.Vibrate(TimeSpan.FromMilliseconds(500));
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                // A failed pop is swallowed so the scan is still processed; the
                                // 100 ms delay lets the pop settle first.
                                _ = await Navigation.PopAsync();
                                await Task.Delay(TimeSpan.FromMilliseconds(100));
                            }
                            catch
                            {

                            };

                            // A null or empty result is ignored; trailing CR/LF are stripped, so
                            // "123\r\n" becomes "123".
                            if ((result?.Text ?? "") != "")
                            {

                                if (this.BindingContext is OrderPageViewModel viewModel)
                                    await viewModel?.ProcessCameraScan((result?.Text ?? "").TrimEnd(new char[] { '\r', '\n' }));
                            }

                        });

                    };

                    // The push runs after the handler is subscribed, so the handler is attached
                    // before the page shows.
                    Device.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(scanPage));
                }
                else
                {
                    await userPrompts.AlertAsync(
                        AppResources.CameraScan_ScanErrorAlertText,
                        AppResources.CameraScan_ScanErrorAlertTitle);
                }
            }
        }
        
    }
}
