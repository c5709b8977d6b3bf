/*
 * Code-behind for the page that collects a new asset's details, connecting the bound
 * NewAssetPageViewModel's scan requests to the UI. A camera request opens a ZXing scanner page
 * whose result is passed back through ProcessBarcode. A hardware-scanner request is passed back
 * with a field name chosen by whichever entry has focus. On Android, focus changes published
 * through the event aggregator move focus to the named control. Back presses and page destruction
 * are left to the view model's Close and Dispose.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using obbeRa.Models.Events;
using obbeRa.ViewModels;
using Prism.Events;
using obbeRa.Resources;
using BarcodeScanning.Components;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace obbeRa.Views
{
    public partial class NewAssetPage : ContentPage, IDestructible
    {
        /// <summary>
        /// Assigned only on Android, so on other platforms it stays null.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        public NewAssetPage(
            IEventAggregator eventAggregator
            )
        {
            InitializeComponent();
            // Focus starts on the asset id entry as soon as the page is built.
            assetId.Focus();

            switch (DeviceInfo.Platform.ToString())
            {
                case "Android":
                    this.eventAggregator = eventAggregator;
                    // Any FocusChangedEvent carrying a control name moves focus to that control on
                    // this page.
                    this.eventAggregator.GetEvent<FocusChangedEvent>().Subscribe(SetFocusOnControl);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Sets the focus on control.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        private void SetFocusOnControl(string fieldName)
        {
            View FocusView = this.FindByName<View>(fieldName);
            // The 250 ms delay lets the page finish layout before focusing; the null-conditional
            // skips names that match no control. The focus call is marshalled to the UI thread.
            System.Threading.Tasks.Task.Delay(250).ContinueWith(t => Device.BeginInvokeOnMainThread(() => FocusView?.Focus()));
        }

        public void Destroy()
        {
            // Disposal applies only when the binding context implements IDisposable; otherwise
            // nothing happens.
            if (BindingContext is IDisposable disposableContext)
                disposableContext.Dispose();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewmodel = BindingContext as NewAssetPageViewModel;
            if (viewmodel != null)
            {
                // Each camera request builds a fresh scanner page, so no scanner state carries
                // over between scans.
                viewmodel.CameraScanRequested += async (sender, e) =>
                {
                    var scanPage = new ZXingScannerPage(BarcodeOptions.Create(), null);
                    var text = AppResources.NewAssetPage_Asset;
                    // The requested field sets the title label: "vin" gives the serial number
                    // text, "monitorid" the tank monitor text, and any other value the asset text.
                    switch (e.Value)
                    {
                        case "vin":
                            text = AppResources.NewAssetPage_SerialNumber;
                            break;
                        case "monitorid":
                            text = AppResources.NewAssetPage_TankMonitor;
                            break;
                        default:
                            text = AppResources.NewAssetPage_Asset;
                            break;
                    }

                    scanPage.Title = string.Format(AppResources.DeliveryPage_ScanBarcodeFormat, text);
                    scanPage.AutoFocus();
                    scanPage.DefaultOverlayShowFlashButton = true;
                    if (scanPage.HasTorch && !scanPage.IsTorchOn)
                    {
                        scanPage.ToggleTorch();
                    }

                    scanPage.OnScanResult += (result) =>
                    {
                        // Scanning stops on the first result, so the page is not popped a second
                        // time.
                        scanPage.IsScanning = false;
                        Vibration.Vibrate(TimeSpan.FromMilliseconds(500));

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // The scanner page is popped before the barcode is processed, so the
                            // view model acts once the asset page is showing again.
                            await Navigation.PopAsync();

                            if (!string.IsNullOrEmpty(result.Text))
                            {
                                // Trailing line breaks are removed, so "ABC123\r\n" reaches the
                                // view model as "ABC123".
                                viewmodel.ProcessBarcode(e.Value, result.Text.TrimEnd('\r', '\n'));
                            }
                        });

                    };

                    await Navigation.PushAsync(scanPage);
                };

                viewmodel.BarcodeScanRequested += (sender, e) =>
                {
                    // The target field is chosen by focus, checking the asset barcode first, then
                    // vin; when neither has focus, including when nothing has focus, the value
                    // goes to monitorid.
                    if (assetbarcode.IsFocused)
                    {
                        viewmodel.ProcessBarcode("assetbarcode", e.Value);
                    }
                    else if (vin.IsFocused)
                    {
                        viewmodel.ProcessBarcode("vin", e.Value);
                    }
                    else
                    {
                        viewmodel.ProcessBarcode("monitorid", e.Value);
                    }
                };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels the default back navigation, so the view model's Close
            // decides how the page leaves.
            if (BindingContext is NewAssetPageViewModel viewmodel)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                    async () => await viewmodel.Close());
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var view = sender as ListView;
            if (view != null)
            {
                // Clearing the selection lets the same row be tapped again.
                view.SelectedItem = null;
            }
        }

        private void Handle_Completed(object sender, EventArgs e)
        {
            // Completing this entry moves input on to the capacity field.
            capacity.Focus();
        }
    }
}
