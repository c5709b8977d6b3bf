namespace obbeRa.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using obbeRa.Components.Extensions;
    using obbeRa.Models;
    using obbeRa.Models.DataModel;
    using obbeRa.Models.Exceptions;
    using obbeRa.Resources;
    using obbeRa.Services.Interfaces;
    using System.Threading.Tasks;
    using obbeRa.Components;
    using System.IO.Compression;

    /// <summary>
    /// ViewModel for the details delivery / transfer page for the non Meterservice version of the app
    /// </summary>
    public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        /// <summary>
        /// Resolves a scanned barcode to an Asset, settling each lookup outcome with the driver.
        /// Returns (Item1: an asset is present, Item2: the asset was created because none existed,
        /// Item3: the asset or null). The incoming asset argument is always overwritten before it
        /// is read.
        /// </summary>
        public async Task<Tuple<bool, bool, Asset>> IsBarcodeValid(string barcode, Asset asset)
        {
            var createdNewAsset = false;
            var unregisteredAsset = false;
            try
            {
                using (userDialogs.Loading(AppResources.MeteredDeliveryPage_ValidatingCustomerAssetLoadingMessage))
                {
                    // Runs the lookup off the UI thread so the loading dialog stays responsive.
                    // The dialog is disposed before any prompt below is shown.
                    asset = await Task.Run(async () =>
                    {
                        return await podHelpers.GetCustomerAssetFromBarcode(barcode, _customerRefId, _customerAccountNumber, _parentAccountNumber, _detail.ItemSubGroupName, _detail.ItemID, _detail.DetailRefId);
                    });
                }

                if (asset == null)
                {
                    // No Asset was found for this barcode...offer to create one if allowed
                    if (_canAddAssets)
                    {
                        if (await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_AssetNotFoundCreateConfirmText, barcode),
                                                           AppResources.MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle,
                                                           AppResources.Global_Yes,
                                                           AppResources.Global_No))
                        {
                            // Marks the asset as unregistered before creation. Item2 stays true
                            // even though asset remains null, because CreateNewAsset's result is
                            // not captured here.
                            unregisteredAsset = true;

                            // Asset is still null after this call, so Item1 is false even when a
                            // new asset was created.
                            await CreateNewAsset(barcode);
                        }
                    }
                    else
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_AssetNotFoundCantCreateAlertTextFormat, barcode),
                                                     AppResources.MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle);
                    }
                }
                else if (asset.Capacity > 0M)
                {
                    // Totals the quantities of filling records already made against this tank in
                    // this delivery. A null record list counts as zero, so the first fill is never
                    // blocked.
                    var fillingRecordCapacity = AssetFillingRecords?.Where(a => string.Equals(asset.AssetBarcode, a.Barcode, StringComparison.OrdinalIgnoreCase))
                                                                                  .Select(a => a.Quantity)
                                                                                  .Sum() ?? 0.0;

                    // Allows up to 2% over the tank's capacity before blocking. For example, a
                    // capacity of 500 permits filling records totalling 510; 510.01 is refused.
                    if (Convert.ToDecimal(fillingRecordCapacity) > asset.Capacity * 1.02M)
                    {
                        await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_AssetOverfillNotAllowedAlertText,
                                                     AppResources.MeteredDeliveryPage_AssetOverfilledAlertTitle);

                        // Clearing the asset makes the caller treat the scan as invalid, so
                        // nothing more is delivered into an overfilled tank.
                        asset = null;
                    }
                }

            }
            catch (AssetOutOfServiceException ex)
            {
                // There was an Asset found, but it's marked as OutOfService...confirm that the user wants to re-activate it
                if (await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_AssetOutOfServiceConfirmText,
                                                   AppResources.MeteredDeliveryPage_AssetOutOfServiceConfirmTitle,
                                                   AppResources.Global_Yes,
                                                   AppResources.Global_No))
                {
                    // The user confirmed that they want to re-activate this Asset...so let's do it.
                    this.database.CreateAuditRecord($"Scanned asset out of service: asset={ex.Asset.AssetBarcode}; re-activating",
                                                    AppConstants.g_AUDITTYPE_ACTION_FAILED,
                                                    Audit.LogLevel.Warn,
                                                    this._detail.DetailRefId,
                                                    nameof(OrderDetail));

                    // Takes the out-of-service asset carried by the exception, puts it back in
                    // service, and flags it as new before it is saved locally.
                    asset = ex.Asset;
                    asset.IsInService = true;
                    asset.IsNew = true;

                    // Saves only after the audit record is written, so the re-activation is logged
                    // even if the save fails.
                    this.database.SaveAsset(asset);

                    // Forces the re-validation below, because the first lookup ended with an
                    // exception.
                    createdNewAsset = true;
                }
                else
                {
                    asset = null;
                }
            }
            catch (NewAssetCreatedException ex)
            {
                // There was an Asset found on the server when trying to do that lookup...so download it and add it to the DB
                await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_AssetDownloadedFromServerAlertText, ex.Asset.AssetBarcode));

                // Logged as a failed action at warn level, because the first lookup found no local
                // asset for this barcode.
                this.database.CreateAuditRecord($"Scanned new asset downloaded from server: asset={ex.Asset.AssetBarcode}; downloading",
                                                AppConstants.g_AUDITTYPE_ACTION_FAILED,
                                                Audit.LogLevel.Warn,
                                                this._detail.DetailRefId,
                                                nameof(OrderDetail));

                // The asset came from the server and is only stored locally here. It is
                // re-validated below through createdNewAsset.
                asset = ex.Asset;

                this.database.SaveAsset(asset);

                createdNewAsset = true;
            }
            catch (InvalidOperationException ex)
            {
                //There was an issue very early in the query. Still but needs to be handled or no asset gets filled in
                asset = null;
                // Shows the exception's own message as the alert text. Asset is cleared so the
                // scan is rejected.
                await userPrompts.AlertAsync(ex.Message, AppResources.MeteredDeliveryPage_InvalidAssetAlertTitle);
            }
            catch (DeliveredItemMismatchException ex)
            {
                // There was an Asset found on the server when trying to do that lookup...but the item was different than the last item delivered against that barcode
                if (await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_LastProductDifferentAlertText,
                                                    AppResources.MeteredDeliveryPage_AssetItemMismatchConfirmTitle,
                                                    AppResources.Global_Yes,
                                                    AppResources.Global_No))
                {
                    // The user confirmed that they want to use this Asset with the new item...so let's do it.
                    this.database.CreateAuditRecord($"Asset/Item mismatch for scanned asset: asset={ex.Asset.AssetBarcode}, itemId={ex.NewItemId}, assetItem={ex.OldItemId}; replacing",
                                                    AppConstants.g_AUDITTYPE_ACTION_FAILED,
                                                    Audit.LogLevel.Warn,
                                                    this._detail.DetailRefId,
                                                    nameof(OrderDetail));

                    asset = ex.Asset;
                    // Records the product about to be delivered as the tank's last product, so the
                    // same mismatch is not raised on the next scan of this tank.
                    asset.LastDeliveredProductId = ex.NewItemId;
                    asset.IsNew = true;

                    this.database.SaveAsset(asset);
                }
                else
                {
                    asset = null;
                }
            }
            catch (SameAssetBarcodeException)
            {
                // The same barcode was scanned again. If the driver confirms,
                // UndeliveredAssetsHandler deals with it. Asset keeps the value it had when the
                // exception was thrown.
                if (await userPrompts.ConfirmAsync(String.Format(AppResources.MeteredDeliveryPage_SameAssetBarcodeConfirmTextFormat.UnescapeFormattingCharacters(), barcode),
                                                   AppResources.MeteredDeliveryPage_DuplicateTankConfirmTitle,
                                                   AppResources.Global_Yes,
                                                   AppResources.Global_No))
                {
                    await UndeliveredAssetsHandler(barcode);
                }
            }
            catch (DuplicateAssetException ex)
            {
                //there are duplicate assets on the server with this barcode. Need to prompt which one should be used
                if (await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_DuplicateAssetConfirmTextFormat, this._detail.ItemID),
                                                   AppResources.MeteredDeliveryPage_DuplicateTankConfirmTitle,
                                                   AppResources.MeteredDeliveryPage_DuplicateAssetReplaceBarcodeButtonText,
                                                   AppResources.MeteredDeliveryPage_DuplicateAssetCreateNewButtonText))
                {
                    //prompt the user to select an asset from the duplicates
                    var allresult = userDialogs.ActionSheetAsync(AppResources.MeteredDeliveryPage_PickDuplicateAssetActionSheetTitle,
                                                                 AppResources.Global_Cancel,
                                                                 null,
                                                                 null,
                                                                 ex.DuplicateAssets.Select(a => a.AssetBarcode).ToArray());
                    // The action sheet returns the chosen barcode text, or the cancel caption when
                    // the driver cancels.
                    var result = await allresult;

                    var assetToUse = result;

                    // Cancellation is detected by comparing against the cancel caption. A
                    // duplicate whose barcode equals that caption would be treated as a cancel.
                    if (assetToUse != AppResources.Global_Cancel)
                    {
                        //a selection was chosen, need to have them confirm that they definitely want to update it

                        var reply = await userPrompts.PromptAsync(AppResources.MeteredDeliveryPage_ReplacementBarcodeReasonPromptText,
                                                                  AppResources.MeteredDeliveryPage_ReplacementBarcodeReasonPromptTitle,
                                                                  AppResources.Global_Update,
                                                                  AppResources.Global_Cancel,
                                                                  AppResources.Global_Reason);

                        // The barcode is replaced only when the driver gives a reason and presses
                        // Update.
                        if (reply.Ok)
                        {
                            //reply with change reason only valid if "OK"

                            //update the asset to equal the result and update the barcode on it to the correct barcode
                            asset = ex.DuplicateAssets.First(a => a.AssetBarcode == assetToUse);

                            // Logs the event before the barcode is overwritten, so the old barcode
                            // is still available to include in the message.
                            podHelpers.CreateEventMessage("UPDATE_BARCODE",
                                                          reply.Text +
                                                          ": Customer=" + _order.CustName +
                                                          ";Old Barcode=" + asset.AssetBarcode +
                                                          ";New Barcode=" + barcode,
                                                          DateTime.Now,
                                                          DateTime.Now,
                                                          _order.OrderRefId);

                            // Reassigns the chosen duplicate to the scanned barcode, which
                            // separates it from the other assets that share the old one.
                            asset.AssetBarcode = barcode;
                            asset.IsNew = true;

                            database.SaveAsset(asset);

                            // Sets CurrentAsset on this path only. Other successful paths leave
                            // that to the caller.
                            CurrentAsset = asset;
                        }
                        else
                        {
                            //they didn't confirm a reason..clear out the asset
                            asset = null;
                        }
                    }
                    else
                    {
                        //they cancleld, clear out the asset
                        asset = null;
                    }
                }
                else
                {
                    // They want to create a new Asset with the same Barcode.
                    asset = null;

                    // Choosing "create new" still requires the add-assets permission.
                    if (_canAddAssets)
                    {
                        await CreateNewAsset(barcode);
                    }
                    else
                    {
                        // Asset is already null here, so the scan is rejected.
                        await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_CantCreateNewAssetsAlertText,
                                                     AppResources.Global_NotAuthorized);
                    }
                }
            }

            // Re-activated and server-downloaded assets are validated again through
            // IsBarcodeValid, and its result is returned instead of the tuple built below.
            if (createdNewAsset)
            {
                // When we re-activate the Asset, we need to re-validate it because the firt call errored out,
                // and, if we did get an Asset associated with this barcode back, it might be marked in 
                // alerts and stuff as such, so we need to double-check
                return await IsBarcodeValid(barcode, null);
            }

            // Item1 is true only while an asset survives every check. Every declined, cancelled or
            // blocked path sets asset to null, so Item1 is false on those paths.
            return new Tuple<bool, bool, Asset>((asset != null),
                                                unregisteredAsset,
                                                asset);
        }
    }
}
