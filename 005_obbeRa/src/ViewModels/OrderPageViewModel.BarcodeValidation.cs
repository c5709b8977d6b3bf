/*
 * Checks a scanned barcode against the current order line's customer assets and turns each lookup
 * outcome into a user decision. The outcomes are: asset found, not found (offer creation), out of
 * service (reactivate), last product mismatch (replace it), or duplicates (pick one and re-barcode
 * it, or create a new asset). Recovered assets are saved and assigned to CurrentAsset.
 * CreateNewAsset hands the order context to a new-asset page through navigation parameters.
 * GetConnectedRegisters checks the vehicle's WiFi, connects to the meters and loads each register
 * with its last product, returning null on any failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using MoreLinq;
using Humanizer;
using Acr.UserDialogs;
using Prism.Common;
using Prism.Navigation;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using Xamarin.CommunityToolkit.Extensions;
using MvvmHelpers.Commands;
using BarcodeScanning;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Components;
using obbeRa.Resources;
using MeterService;
using MeterService.Models;
using MeterService.Models.Exceptions;
using MockMeterService;
using SkiaSharp;
using Syncfusion.XForms.Buttons;
using HandlebarsDotNet;
using FFImageLoading.Forms;
using obbeRa.Extensions;
using Device = Xamarin.Forms.Device;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns true only when an asset ends up in the local variable. Choosing to create a new
        /// asset navigates away but leaves asset null, so that path returns false.
        /// </summary>
        private async Task<bool> IsBarcodeValid(string barcode)
        {
            Asset asset = null;

            try
            {
                // The loading dialog is disposed before any prompt below is shown. The lookup runs
                // on the thread pool, and a null _detailRefId is passed as Guid.Empty.
                using (var uds = userDialogs.Loading(AppResources.OrderPage_ValidatingAssetBarcodeLoadingText + "..."))
                {
                    asset = await Task.Run(() => podHelpers.GetCustomerAssetFromBarcode(barcode, _order.CustomerRefId, _order.CustAccountNo, _order.ParentAccountNumber, _itemSubgroupName, _itemId, _detailRefId ?? Guid.Empty));
                }

                if (asset == null)
                {
                    // Without permission to add assets, the user only gets an alert and the method
                    // returns false.
                    if (_canAddAssets)
                    {
                        var userWantsToCreate = await userPrompts.ConfirmAsync(String.Format(AppResources.MeteredDeliveryPage_AssetNotFoundCreateConfirmText, barcode), AppResources.MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle, AppResources.Global_Yes, AppResources.Global_No);
                        if (userWantsToCreate)
                            await CreateNewAsset(barcode);
                    }
                    else
                        await userPrompts.AlertAsync(String.Format(AppResources.MeteredDeliveryPage_AssetNotFoundCantCreateAlertTextFormat, barcode), AppResources.MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle);
                }
                else
                    CurrentAsset = asset;
            }
            catch (AssetOutOfServiceException oose)
            {
                // A null reference while reactivating is reported and yields false rather than
                // escaping to the outer handler.
                try
                {
                    var userWantsToReleaseAsset = await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_AssetOutOfServiceConfirmText, AppResources.MeteredDeliveryPage_AssetOutOfServiceConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                    if (userWantsToReleaseAsset)
                    {
                        // The audit is written before the asset is changed, so the record exists
                        // even if saving fails.
                        database.CreateAuditRecord($"Scanned asset out of service: asset={oose.Asset.AssetBarcode}; re-activating", AppConstants.g_AUDITTYPE_ACTION_FAILED, Audit.LogLevel.Warning, _detailRefId, nameof(OrderDetail));
                        asset = oose.Asset;
                        // Marks the asset in service and sets IsNew before saving, as each
                        // recovery branch does before SaveAsset.
                        asset.IsInService = true;
                        asset.IsNew = true;
                        database.SaveAsset(asset);
                        CurrentAsset = asset;
                    }
                    else
                        asset = null;
                }
                catch (NullReferenceException nrex)
                {
                    asset = null;
                    instrumentation.ReportError(nrex, $"error reactivating asset with barcode {barcode} for customer {_order?.CustName}", BuildErrorContext(), _detailRefId, nameof(OrderDetail));
                }
            }
            catch (InvalidOperationException ioex)
            {
                // The exception's own message is shown to the user as the alert text.
                asset = null;
                await userPrompts.AlertAsync(ioex.Message, AppResources.MeteredDeliveryPage_InvalidAssetAlertTitle);
            }
            catch (DeliveredItemMismatchException dimex)
            {
                try
                {
                    // On confirmation, the asset's last delivered product is overwritten with the
                    // item on this order line.
                    var userWantsToReplace = await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_LastProductDifferentAlertText, AppResources.MeteredDeliveryPage_AssetItemMismatchConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                    if (userWantsToReplace)
                    {
                        database.CreateAuditRecord($"Asset/Item mismatch for scanned asset: asset={dimex.Asset.AssetBarcode}, itemId={dimex.NewItemId}, assetItem={dimex.OldItemId}; replacing", AppConstants.g_AUDITTYPE_ACTION_FAILED, Audit.LogLevel.Warning, _detailRefId, nameof(OrderDetail));
                        asset = dimex.Asset;
                        asset.LastDeliveredProductId = dimex.NewItemId;
                        asset.IsNew = true;
                        database.SaveAsset(asset);
                        CurrentAsset = asset;
                    }
                    else
                        asset = null;
                }
                catch (NullReferenceException nrex)
                {
                    asset = null;
                    instrumentation.ReportError(nrex, $"error setting last delivered product ID ({dimex.NewItemId}) for asset with barcode {barcode} for customer {_order?.CustName}", BuildErrorContext(), _detailRefId, nameof(OrderDetail));
                }
            }
            catch (DuplicateAssetException daex)
            {
                try
                {
                    // The affirmative button replaces the barcode on an existing asset; the
                    // negative button goes to the create-new path.
                    var userWantsToUpdate = await userPrompts.ConfirmAsync(String.Format(AppResources.MeteredDeliveryPage_DuplicateAssetConfirmTextFormat, _selectedOrderDetail.Detail.ItemDesc), AppResources.MeteredDeliveryPage_DuplicateTankConfirmTitle, AppResources.MeteredDeliveryPage_DuplicateAssetReplaceBarcodeButtonText, AppResources.MeteredDeliveryPage_DuplicateAssetCreateNewButtonText);

                    if (userWantsToUpdate)
                    {
                        var duplicateBarcodes = daex.DuplicateAssets.Select(a => a.AssetBarcode).ToArray();
                        // The sheet lists one button per duplicate barcode and returns the chosen
                        // text, or the cancel text if the user cancels.
                        var assetToUse = await userDialogs.ActionSheetAsync(AppResources.MeteredDeliveryPage_PickDuplicateAssetActionSheetTitle, AppResources.Global_Cancel, null, buttons: duplicateBarcodes);
                        if (assetToUse != AppResources.Global_Cancel)
                        {
                            // The same barcode can appear on several duplicates. For example, with
                            // two assets sharing "A1", the first is taken and an audit records the
                            // ambiguity, while a unique match uses Single.
                            if (daex.DuplicateAssets.Count(a => a.AssetBarcode == assetToUse) > 1)
                            {
                                asset = daex.DuplicateAssets.First(a => a.AssetBarcode == assetToUse);
                                database.CreateAuditRecord($"more than one customer asset with barcode '{assetToUse}' exists for customer {_order.CustName} (acct no: {_order.CustAccountNo}. Selecting first one. AssetID={asset.AssetID}", "DUPLICATE_ASSET_BARCODE", Audit.LogLevel.Warning, _order.CustomerRefId, Customer.EntityType);
                            }
                            else
                                asset = daex.DuplicateAssets.Single(a => a.AssetBarcode == assetToUse);

                            // The chosen asset takes the barcode that was just scanned, replacing
                            // whatever barcode it had.
                            asset.AssetBarcode = barcode;
                            asset.IsNew = true;
                            database.SaveAsset(asset);
                            CurrentAsset = asset;
                        }
                        else
                            asset = null;
                    }
                    else
                    {
                        // Declining the replacement leaves no asset, so the result is false even
                        // when the create page opens.
                        asset = null;
                        if (_canAddAssets)
                            await CreateNewAsset(barcode);
                        else
                            await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_CantCreateNewAssetsAlertText, AppResources.Global_NotAuthorized);
                    }
                }
                catch (NullReferenceException nrex)
                {
                    asset = null;
                    instrumentation.ReportError(nrex, $"error updating duplicate tank info for asset with barcode {barcode} for customer {_order?.CustName}", BuildErrorContext(), _detailRefId, nameof(OrderDetail));
                }
            }
            catch (NullReferenceException nrex)
            {
                // Any other null reference during the lookup is reported, and the result still
                // depends on whether asset was assigned.
                instrumentation.ReportError(nrex, "OrderPageViewModel.IsBarcodeValid: Order is null", BuildErrorContext(), _detailRefId, nameof(OrderDetail));
            }

            return asset != null;
        }

        [SuppressMessage("Style", "VSTHRD200:Use Async suffix", Justification = "navigation")]
        private async Task CreateNewAsset(string barcode)
        {
            // The new-asset page receives these keys, with the asset type fixed as "Tank" and the
            // class and group taken from the order line's item.
            var newAssetParams = new NavigationParameters();
            newAssetParams.Add("barcode", barcode);
            newAssetParams.Add("assetType", "Tank");
            newAssetParams.Add("customerRefId", _order.CustomerRefId);
            newAssetParams.Add("customerId", _order.CustAccountNo);
            newAssetParams.Add("assetClass", _itemSubgroupName);
            newAssetParams.Add("lastDeliveredProductId", _itemId);
            newAssetParams.Add("parentAccountNumber", _order.ParentAccountNumber);
            newAssetParams.Add("itemGroup", _itemGroupName);

            // On iOS the page is pushed directly. Other platforms wrap it in a NavigationPage and
            // open it modally.
            var navPage = Device.RuntimePlatform == Device.iOS ? "NewAssetPage" : "NavigationPage/NewAssetPage";
            var navResult = await navigationService.NavigateAsync(navPage, newAssetParams, useModalNavigation: Device.RuntimePlatform != Device.iOS);

            // A failed navigation shows the exception message in a generic error alert, and
            // nothing is retried.
            if (!navResult.Success)
                await userPrompts.AlertAsync(String.Format(AppResources.Global_GenericNavigationErrorFormat, "new asset page", navResult.Exception.Message), AppResources.Global_NavigationErrorTitle);

        }

        /// <summary>
        /// Returns null on a WiFi mismatch, a failed or empty meter connection, or any other
        /// exception, so callers must handle null.
        /// </summary>
        private async Task<ObservableCollection<RegisterInfo>> GetConnectedRegisters()
        {
            try
            {
                ObservableCollection<RegisterInfo> registers;

                var trip = database.GetTrip();
                // The trip's vehicle and trailer are combined into one metered vehicle, whose
                // expected network name is checked next.
                var meteredVehicle = meterHelpers.CoalesceMeteredVehicleForTrip(trip.VehicleRefId, trip.TrailerRefId);

                var ssidConfirmation = meterHelpers.ConfirmWiFiConfiguration(meteredVehicle);
                // Item1 is the match flag. Item2 is shown in the alert next to the vehicle's
                // ObcSsid.
                if (!ssidConfirmation.Item1)
                {
                    // Formatting characters in the resource string are unescaped before
                    // String.Format fills in the two network names.
                    await userPrompts.AlertAsync(String.Format(obbeRa.Components.Extensions.StringExtensions.UnescapeFormattingCharacters(AppResources.PostTripTotalizerPage_WiFiMismatchAlertTextFormat), ssidConfirmation.Item2, meteredVehicle.ObcSsid), title: AppResources.Global_Warning, okText: AppResources.Global_Ok);
                    return null;
                }

                // If the connection fails the list stays empty, which falls into the
                // MeterException path below.
                var success = await ConnectToMeters();
                var l = new List<RegisterInfo>();
                if (success)
                    l = meterHelpers.GetRegisters();

                // Zero registers is treated the same as a connection failure.
                if (l.Count == 0)
                    throw new MeterException();

                // Blocks on .Result for each register's last product, one register at a time.
                // RegisterNumber is cast to int for the lookup.
                l.ForEach(r => r.CurrentProduct = meterHelpers.GetLastProductThroughRegister((int)r.RegisterNumber).Result);
                registers = new ObservableCollection<RegisterInfo>(l);
                return registers;
            }
            catch (MeterException)
            {
                // Meter failures go to the dedicated connection-error handler.
                await OnMeterConnectionError();
                return null;
            }
            catch (Exception ex)
            {
                // Other errors are only written to the local log and are not shown to the user.
                database.SaveLog($"Error attempting to retrieve registers: {ex}", Log.LogLevel.Error);
                return null;
            }
        }

    }
}
