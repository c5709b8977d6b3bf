/*
 * Connects an inventory-operation view model to its page. Once the binding context becomes that
 * view model, the page subscribes to its meter-state, UI-setup, camera-scan and barcode-scan
 * events. A camera scan pushes a ZXing scanner page, pops it on the first result, and passes the
 * cleaned text back to the view model. UI setup places an unload, automated-meter or
 * mechanical-meter view into one content host, each bound to the same view model. The hardware
 * back button is routed to cancel or complete, and Destroy disposes the binding context when it
 * supports disposal.
 */
using Prism.Navigation;
using System;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using obbeRa.Views.ContentViews;
using ZXing.Net.Mobile.Forms;
using BarcodeScanning.Components;
using Xamarin.Essentials;
using Prism.Events;
using Xamarin.CommunityToolkit.ObjectModel;
using obbeRa.Resources;
using MeterService.Models;
using static obbeRa.Models.DataModel.Inventory;

namespace obbeRa.Views
{
    public partial class InvMgmtOperationsPage : ContentPage, IDestructible
    {
        /// <summary>
        /// Used here only to write an audit record when the back button is pressed.
        /// </summary>
        private readonly IDeliveryDb database;
        private InvMgmtOperationsPageViewModel _viewModel;
        public InvMgmtOperationsPage(IDeliveryDb database)
        {
            this.InitializeComponent();
            this.database = database;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The handlers are attached each time the context is set to an instance of this view
            // model type. Nothing in this class detaches them.
            if (this.BindingContext is InvMgmtOperationsPageViewModel vm)
            {
                _viewModel = vm;
                _viewModel.MeterStateChanged += ViewModel_MeterStateChanged;
                _viewModel.OnSetupUI += ViewModel_OnSetupUI;
                _viewModel.CameraScanRequested += ViewModel_CameraScanRequested;
                _viewModel.BarcodeScanRequested += async (sender, e) =>
                {
                    // The tuple's second item is passed first, and its first item is trimmed.
                    await _viewModel.ProcessBarcode(e.Value.Item2, e.Value.Item1.Trim());
                };
            }
        }

        /// <summary>
        /// The request string in e.Value goes with the scanned text to ProcessCameraScan once a
        /// result arrives.
        /// </summary>
        private void ViewModel_CameraScanRequested(object sender, DataEventArgs<string> e)
        {
            var scanPage = new ZXingScannerPage(BarcodeOptions.Create(), null)
            {
                Title = string.Format(AppResources.DeliveryPage_ScanBarcodeFormat, "Compartment")
            };
            scanPage.AutoFocus();
            scanPage.DefaultOverlayShowFlashButton = true;
            if(scanPage.HasTorch && !scanPage.IsTorchOn)
            {
                scanPage.ToggleTorch();
            }
            scanPage.OnScanResult += (result) =>
            {
                // Stops scanning so that no further results fire while the page is being popped.
                scanPage.IsScanning = false;
                Vibration.Vibrate(TimeSpan.FromMilliseconds(500));
                // Navigation and processing are sent to the main thread because the scan callback
                // is not assumed to run there.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    // An empty result still closes the scanner but skips processing.
                    if (!String.IsNullOrEmpty(result.Text))
                    {
                        // For example, " ABC123\r\n" becomes " ABC123" after TrimEnd, then
                        // "ABC123" after Trim.
                        await _viewModel.ProcessCameraScan(e.Value, result.Text.TrimEnd('\r', '\n').Trim());
                    }
                });
            };
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(scanPage);
            });
        }

        protected override bool OnBackButtonPressed()
        {
            database.CreateAuditRecord(nameof(InvMgmtOperationsPage) + "." + "OnBackButtonPressed", "MOBILE", Models.DataModel.Audit.LogLevel.Info);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_viewModel.CancelEnabled)
                {
                    await _viewModel.HandleCancelCommand();
                }
                else if (_viewModel.CompleteEnabled)
                {
                    await _viewModel.HandleCompleteCommand();
                }
            });
            // Returning true suppresses the default back navigation, so leaving depends on the
            // view model's commands. If neither cancel nor complete is enabled, back does nothing.
            return true;
        }

        #region IDestructible
        public void Destroy()
        {
            if (this.BindingContext is IDisposable disposable)
                disposable.Dispose();
        }
        #endregion
        private void ViewModel_MeterStateChanged(object sender, MeterStateChangedEventArgs e)
        {
            // Only the Paused state is handled. It disables cancel and allows completion only when
            // the required items are selected.
            if (e.MeterState == MeterStates.Paused)
            {
                _viewModel.CancelEnabled = false;
                _viewModel.CompleteEnabled = _viewModel.AreRequiredItemsSelected();
            }
        }
        private void ViewModel_OnSetupUI(object sender, DataEventArgs<bool> e)
        {
            // Unload and bulk unload use the unload view. Every other operation chooses a meter
            // view based on IsElectronicMetered.
            if (_viewModel.InvMgmtOperation == INV_OP_UNLOAD.OperationName ||
                _viewModel.InvMgmtOperation == INV_OP_BULK_UNLOAD.OperationName)
            {
                InvMgmtUnloadView invMgmtUnloadView = new InvMgmtUnloadView();
                invMgmtUnloadView.BindingContext = _viewModel;
                quantityContentView.Content = invMgmtUnloadView;
            }
            else
            {
                if (_viewModel.IsElectronicMetered)
                {
                    // An electronic meter hides the destination scan and register selection before
                    // its view is shown.
                    _viewModel.ShowScanDestination = false;
                    _viewModel.CanSelectRegister = false;
                    _viewModel.RegisterNameEntryVisible = false;

                    AutomatedMeterView automatedMeterView = new AutomatedMeterView();
                    automatedMeterView.BindingContext = _viewModel;
                    quantityContentView.Content = automatedMeterView;
                }
                else
                {
                    // A mechanical meter makes the start and end quantities editable but not the
                    // operation quantity.
                    _viewModel.StartQtyEnabled = true;
                    _viewModel.OperationQtyEnabled = false;
                    _viewModel.EndQtyEnabled = true;
                    MechanicalMeterView mechanicalMeterView = new MechanicalMeterView();
                    mechanicalMeterView.BindingContext = _viewModel;
                    quantityContentView.Content = mechanicalMeterView;
                }
            }
        }
    }
}
