using obbeRa.Interfaces;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Models;
using System;
using System.Linq;
using Unity;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;

namespace obbeRa.Views
{
    public partial class OrderPage : Xamarin.Forms.TabbedPage, Prism.Navigation.IDestructible
    {
        private IUserPrompts userPrompts;
        OrderPageViewModel vm;

        public OrderPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by Prism when the page is removed, so the view model is disposed along with it.
        /// </summary>
        public void Destroy()
        {
            if (BindingContext is IDisposable disposableVM)
                disposableVM.Dispose();

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Resolved again on every binding-context change, so the field always holds the
            // container's current registration before any handler uses it.
            userPrompts = App.IocContainer.Resolve<IUserPrompts>();

            if (BindingContext is OrderPageViewModel model)
            {
                vm = model;
                // Handlers are added each time this view model is bound and never removed here, so
                // binding the same model twice makes each event fire its handler twice.
                vm.StartButtonClicked += Vm_StartButtonClicked;
                vm.CameraScanRequested += Vm_CameraScanRequested;
            }
        }

        /// <summary>
        /// Keeps the view model's image size in step with the rendered image, and assumes a bound
        /// view model.
        /// </summary>
        private void Image_SizeChanged(object sender, System.EventArgs e)
        {
            if (sender is Xamarin.Forms.Image img)
            {
                vm.ImageWidth = img.Width;
                vm.ImageHeight = img.Height;
            }
        }

        void Vm_StartButtonClicked(object sender, System.EventArgs e)
        {
            // Marshalled to the UI thread because the view model may raise the event from a
            // background thread; Children[1] assumes the page declares at least two tabs.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => CurrentPage = Children[1]);
        }

        void DetailsListView_OnItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs eventArgs)
        {
            // Deselects the tapped item.
            if (eventArgs.Item != null)
            {
                var view = (Xamarin.Forms.ListView)sender;
                view.SelectedItem = null;
            }
        }

        async void Vm_CameraScanRequested(object sender, EventArgs e)
        {
            var permissionsSvc = App.IocContainer.Resolve<IPermissionsService>();
            var photoTakingSvc = App.IocContainer.Resolve<IPhotoTakingService>();

            store_forward_settings.Merchant merch;
            if (App.Current.Properties.Keys.Contains(Constants.FirstMerchantKey))
                merch = (store_forward_settings.Merchant)App.Current.Properties[Constants.FirstMerchantKey];
            else
                merch = null;
            // Only an explicit UseLegacyScanner = true selects the legacy path; no stored
            // merchant, no ScanOptions or a null flag all fall back to the scan page without a
            // permission check.
            var useMLKit = !(merch?.ScanOptions?.UseLegacyScanner ?? false);

            if (useMLKit)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    PickupOrder order = ((OrderPageViewModel)this.BindingContext).Order;
                    // A quantity-barcode match takes precedence over the verified-quantity check,
                    // so only one toast is shown and the scan page is not opened.
                    if (order.OrderQuantityBarcodesMatch)
                    {
                        userPrompts.DisplayToastMsg(App.ResMgr.GetString("OrderPageQuantityMatchesBarcodes"));
                        return;
                    }

                    if (order.VerifiedPickupQuantity == order.OrigPickupQuantity)
                        userPrompts.DisplayToastMsg("This order has already been scanned");
                    else
                    {
                        await Xamarin.Forms.Shell.Current.Navigation.PushModalAsync(new BarcodeScanPage(order.ItemsInOrder));
                    }
                });
            }
            else
            {
                // The legacy path waits for camera permission before touching the order; if it is
                // denied, only an error box is shown.
                var permissionGranted = await permissionsSvc.CheckAndRequestCameraPermissions();
                if (permissionGranted)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        PickupOrder order = ((OrderPageViewModel)this.BindingContext).Order;
                        if (order.OrderQuantityBarcodesMatch)
                        {
                            userPrompts.DisplayToastMsg(App.ResMgr.GetString("OrderPageQuantityMatchesBarcodes"));
                            return;
                        }

                        if (order.VerifiedPickupQuantity == order.OrigPickupQuantity)
                            userPrompts.DisplayToastMsg("This order has already been scanned");
                        else
                        {
                            await Xamarin.Forms.Shell.Current.Navigation.PushModalAsync(new BarcodeScanPage(order.ItemsInOrder));
                        }
                    });
                }
                else
                    userPrompts.DisplayErrorBox(App.ResMgr.GetString("noCameraPermission"), App.ResMgr.GetString("ErrorCaption"));
            }
        }
    }
}
