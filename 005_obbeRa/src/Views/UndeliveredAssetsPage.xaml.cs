using obbeRa.Services.Interfaces;
using obbeRa.Services.Loggers;
using obbeRa.ViewModels;
using Prism.Navigation;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.Views
{
#pragma warning disable CA1812 //This is most likely instantiated via dependency injection
    public partial class UndeliveredAssetsPage : ContentPage, IDestructible
#pragma warning restore CA1812 //This is most likely instantiated via dependency injection
    {
        private IUserPrompts userPrompts;
        public UndeliveredAssetsPage(IUserPrompts userPrompts)
        {
            InitializeComponent();
            this.userPrompts = userPrompts;
        }

        public void Destroy()
        {
            if (BindingContext is IDisposable undelAssetsPage_vm_disp)
                undelAssetsPage_vm_disp.Dispose();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is UndeliveredAssetsPageViewModel undelAssetsPage_vm)
                undelAssetsPage_vm.CameraScanRequested += Vm_CameraScanRequested;
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.Item != null)
                //Let the list cell item handle it via its context
                (sender as ListView).SelectedItem = null;
        }

        private async void Vm_CameraScanRequested(object sender, EventArgs e)
        {
            AnalyticsService.TrackCategorizedEvent("UndeliveredAsset_Events", "Undelivered Assets Camera Scan");

            //Determine which orderAsset has reached the scan request
            UndeliveredOrderAsset assetToScan = sender as UndeliveredOrderAsset;

            //Fire the Undelivered Camera scan process from this page(Can't do it in the VM as the VM does not have direct access to the BarcodeScanner CPL component)
            UndeliveredCameraScanTemplate scanTemplate = null;

#if (!DEBUG)
                AnalyticsService.Track("Special Events - Warranty Lookup");
#endif

            var scanReq = new CameraScanRequestHelper
            {
                PreScanActionsCallback = () => userPrompts.ShowLoading("Scanning...", MaskType.Gradient),
                PostScanActionsCallback = AdditionalPostScanActionsHandled,
                CompletedCallback = (res) => scanTemplate = res as UndeliveredCameraScanTemplate,
            };

            async void AdditionalPostScanActionsHandled()
            {
                userPrompts.HideLoading();
            }

            await ScanHelpers.StartCameraScan(scanReq, () => new UndeliveredCameraScanTemplate() { });

            if (scanTemplate is null || (scanTemplate.TabInfo?.HasKey != true))
                return;

            var scanValue = scanTemplate.TabInfo?.ScanValue ?? null;

            //Resolve the scanValue to one of the assets and auto fill the reason and qty to ensure it gets added to the Undelivered Assets (Or Update an existing Undelivered record, if necessary)
            if (!(assetToScan.Asset.AssetNum.Equals(scanValue, StringComparison.InvariantCultureIgnoreCase)))
            {
                AnalyticsService.TrackCategorizedEvent("UndeliveredAsset_EventFails", "Undelivered Assets Camera Scan - Wrong Asset");
                obbeRa.Services.Loggers.Logger.AddLog("Camera Scan was on the wrong asset?  Notify JohnD");
                userPrompts.ShowAlert("You may have clicked the camera scan on the wrong asset.  Camera scanned asset was: " + scanValue +
                    " while you expected " + assetToScan.Asset.AssetNum, "Unable to Assign Asset!");

                return;
            }

            await assetToScan.HandleUndeliveredAssetCameraCapturedValue(scanTemplate.AssetAction);
        }
    }
#pragma warning restore CA1812
}
