/*
 * Code-behind for a delivery page that turns the view model's camera-scan request into a barcode
 * prompt and writes the scan back as the serial number. The handler is attached whenever a
 * delivery view model becomes the binding context. Hardware back is redirected to the view model's
 * asynchronous Close.
 */
using System;
using System.Threading.Tasks;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SerializedPackagedOrderDeliveryPage : ContentPage, IDestructible
    {
        private IUserPrompts userPrompts;
        public SerializedPackagedOrderDeliveryPage(IUserPrompts userPrompts)
        {
            this.userPrompts = userPrompts;
            InitializeComponent();
        }

        public void Destroy()
        {
            // Any disposable binding context is released when the page is destroyed.
            if (BindingContext is IDisposable vm)
                vm.Dispose();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is SerializedPackagedOrderDeliveryPageViewModel vm)
            {
                vm.CameraScanRequested += Vm_CameraScanRequested;
            }
        }

        private async void Vm_CameraScanRequested(object sender, EventArgs e)
        {
            // The options callback forces the rear camera, a slower but more thorough decode and
            // rotated-image detection before scanning.
            var result = await userPrompts.BarcodePrompt(string.Empty, async zXingBarcodeOptions =>
            {
                zXingBarcodeOptions.UseFrontCameraIfAvailable = false;
                zXingBarcodeOptions.TryHarder = true;
                zXingBarcodeOptions.AutoRotate = true;
                await Task.Delay(100);
            });

            // A null result means no barcode came back, and the serial number is left unchanged.
            if (result != null)
            {
                var vm = (BindingContext as SerializedPackagedOrderDeliveryPageViewModel);

                // The trimmed, upper-cased scan fills the serial number entry.
                vm.SerialNumber = result.Trim().ToUpper();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if(BindingContext is DeliveryViewModelBase vm)
            {
                // Close runs on the main thread without being awaited here, and returning true
                // stops the default back navigation. Other contexts fall back to the base
                // behaviour.
                Device.BeginInvokeOnMainThread(async () =>
                await vm.Close());

                return true;
            }

            return base.OnBackButtonPressed();
        }

    }
}
