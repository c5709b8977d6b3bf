/*
 * Validates a scanned or typed customer asset barcode for the current metered delivery line. The
 * barcode is looked up off the UI thread behind a loading dialog. The lookup's result, or one of
 * several typed exceptions it raises, decides which prompt the user sees. An accepted outcome
 * either sets CurrentAsset or saves a corrected asset to the local database, often with an audit
 * or event record. Two exception paths save a changed asset and then rerun the whole check. State
 * read here includes the order detail, permission flags and a mismatch warning counter that
 * persists between calls.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        /// <summary>
        /// Returns a pair: Item1 is true when an asset is still held at the end of the call, and
        /// Item2 is true only when the user agreed to create a new asset. After such a create,
        /// asset is still null, so the result is (false, true), and Item2 is what tells this apart
        /// from a rejected scan.
        /// </summary>
        public virtual async Task<Tuple<bool, bool>> IsBarcodeValid(string barcode, BarcodeEntryMethod entryMethod, Asset asset = null)
        {
            // Set only by the two paths that save a changed asset and need the lookup repeated; it
            // triggers the recursive call at the end.
            bool assetFound = false;
            bool newWarning = false;

            try
            {
                string loadingMessage = AppResources.MeteredDeliveryPage_ValidatingCustomerAssetLoadingMessage + "...";
                using (userDialogs.Loading(loadingMessage))
                {
                    // Runs the lookup on a worker thread, and the loading dialog closes when the
                    // using block ends, before any prompt below. Any asset passed in is replaced
                    // by this result, so a recursive call checks fresh data. If the lookup throws,
                    // asset keeps the value it held before this line.
                    asset = await Task.Run(() => podHelpers.GetCustomerAssetFromBarcode(barcode, _customerRefId, _customerAccountNumber, _parentAccountNumber, _detail.ItemSubGroupName, _detail.ItemID, _detail.DetailRefId));
                }

                if(asset == null)
                {
                    // Without permission to add assets, the user only gets an alert and the result
                    // is (false, false).
                    if (_canAddAssets)
                    {
                        if (await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_AssetNotFoundCreateConfirmText, barcode),
                            AppResources.MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle, AppResources.Global_Yes, AppResources.Global_No))
                        {
                            newWarning = true;

                            await CreateNewAsset(barcode, entryMethod);
                        }
                    }
                    else
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_AssetNotFoundCantCreateAlertTextFormat, barcode),
                            AppResources.MeteredDeliveryPage_AssetBarcodeNotFoundAlertTitle);
                    }
                }
                else if(_isDropSale && string.Equals(asset.AssetType, "tank", StringComparison.OrdinalIgnoreCase) == false)
                {
                    // Drop sales accept only assets whose type is "tank", compared
                    // case-insensitively. This exception is caught by the
                    // InvalidOperationException handler below, which shows the message and clears
                    // the asset.
                    throw new InvalidOperationException(string.Format(AppResources.MeteredDeliveryPage_NonTankGravityDropErrorMessage, barcode));

                }
                else if(asset.Capacity > 0)
                {
                    // The overfill check runs only when capacity is positive and overfill is
                    // disallowed; in every other case the asset is accepted as it is.
                    if (_allowOverfill == false)
                    {
                        decimal qtyFilled = database.GetTotalAssetFilledQuantity(asset.AssetRefId);

                        // This allows 2% above capacity. With a capacity of 500 the limit is 510,
                        // so a filled total of 510 passes and 510.01 is rejected.
                        if (qtyFilled > 1.02m * asset.Capacity)
                        {
                            await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_AssetOverfillNotAllowedAlertText,
                                AppResources.MeteredDeliveryPage_AssetOverfilledAlertTitle);

                            // Clearing the asset makes Item1 false, so the scan is rejected.
                            asset = null;
                        }
                        else
                        {
                            CurrentAsset = asset;
                        }
                    }
                    else
                    {
                        CurrentAsset = asset;
                    }
                }
                else
                {
                    CurrentAsset = asset;
                }
            }
            catch (AssetOutOfServiceException e)
            {
                // Yes reactivates the asset, saves it and sets assetFound so the lookup runs again
                // against the saved record. No rejects the scan.
                if (await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_AssetOutOfServiceConfirmText,
                        AppResources.MeteredDeliveryPage_AssetOutOfServiceConfirmTitle, AppResources.Global_Yes, AppResources.Global_No))
                {
                    database.CreateAuditRecord("Scanned asset out of service: asset=" + e.Asset.AssetBarcode + "; re-activating",
                        AppConstants.g_AUDITTYPE_ACTION_FAILED, LogLevel.Warning, _detail.DetailRefId, "OrderDetail");

                    asset = e.Asset;

                    asset.IsInService = true;
                    asset.IsNew = true;

                    database.SaveAsset(asset);

                    assetFound = true;
                }
                else
                {
                    asset = null;
                }
                // iterate again
            }
            catch (NewAssetCreatedException e)
            {
                // The asset carried by the exception is saved locally and the lookup is repeated,
                // with only an alert and no choice for the user.
                await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_AssetDownloadedFromServerAlertText,
                        e.Asset.AssetBarcode));

                database.CreateAuditRecord("Scanned new asset downloaded from server: asset=" + e.Asset.AssetBarcode + "; downloading",
                    AppConstants.g_AUDITTYPE_ACTION_FAILED, LogLevel.Warning, _detail.DetailRefId, "OrderDetail");

                asset = e.Asset;

                database.SaveAsset(asset);

                assetFound = true;
                // iterate again
            }
            catch (WebException)
            {
                // this can happen regardless of whether the daemon is running or not, depending on the
                // network status of the device when the scan is done
                if (_canAddAssets)
                {
                    // With permission to add assets, the user may create one despite the failed
                    // connection, and Item2 then reports that choice.
                    if (await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_CantFindAssetNoServerConnectionCreateAnywayConfirmTextFormat.UnescapeFormattingCharacters(), barcode),
                        AppResources.Global_ErrorContactingServer, AppResources.Global_Yes, AppResources.Global_No))
                    {
                        newWarning = true;

                        await CreateNewAsset(barcode, entryMethod);
                    }
                }
                else
                {
                    asset = null;

                    await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_CantFindAssetNoServerConnectionCantCreateAssetsAlertTextFormat.UnescapeFormattingCharacters(), barcode),
                        AppResources.Global_ErrorContactingServer);
                }
            }
            catch (InvalidOperationException e)
            {
                // Covers the drop-sale rejection above as well as any InvalidOperationException
                // from the lookup; its message is shown unchanged.
                asset = null;

                await userPrompts.AlertAsync(e.Message,
                        AppResources.MeteredDeliveryPage_InvalidAssetAlertTitle);
            }
            catch (DifferentCompatibleItemException e)
            {
                // When the detail's original item differs from the current item, the asset's last
                // delivered product is switched silently, with no prompt and no audit record.
                if (_detail.OriginalItemRefId.HasValue && _detail.OriginalItemRefId.Value != _itemRefId)
                {
                    asset = e.Asset;

                    asset.LastDeliveredProductId = e.NewItemId;
                    asset.IsNew = true;

                    database.SaveAsset(asset);

                    CurrentAsset = asset;
                }
                else
                {
                    bool replace = true;

                    // A negative limit means the user is always asked; otherwise only the first
                    // limit mismatches are asked about. With a limit of 2, the first two
                    // mismatches prompt, and the third is replaced without asking because replace
                    // stays true.
                    if (_assetItemMismatchWarningLimit < 0 ||
                        _assetItemMismatchWarningsGiven < _assetItemMismatchWarningLimit)
                    {
                        replace = await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_AssetItemMismatchConfirmText,
                                AppResources.MeteredDeliveryPage_AssetItemMismatchConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                        // Counted after each prompt whatever the answer. The counter is a field,
                        // so it carries over to later scans handled by this view model.
                        _assetItemMismatchWarningsGiven++;
                    }

                    if (replace)
                    {
                        database.CreateAuditRecord("Different Compatible Product for scanned asset: asset=" + e.Asset.AssetBarcode +
                            ", itemId=" + e.NewItemId +
                                ", assetItem=" + e.OldItemId + "; replacing",
                            AppConstants.g_AUDITTYPE_MOBILE, LogLevel.Warning, _detail.DetailRefId, "OrderDetail");

                        asset = e.Asset;

                        asset.LastDeliveredProductId = e.NewItemId;
                        asset.IsNew = true;

                        database.SaveAsset(asset);

                        CurrentAsset = asset;
                    }
                    else
                    {
                        asset = null;
                    }
                }
            }
            catch (DeliveredItemMismatchException e)
            {
                // Unlike the compatible-item case, this mismatch always asks, with no warning
                // limit.
                if (await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_LastProductDifferentAlertText,
                        AppResources.MeteredDeliveryPage_AssetItemMismatchConfirmTitle, AppResources.Global_Yes, AppResources.Global_No))
                {
                    database.CreateAuditRecord("Asset/Item mismatch for scanned asset: asset=" + e.Asset.AssetBarcode +
                            ", itemId=" + e.NewItemId +
                            ", assetItem=" + e.OldItemId + "; replacing",
                        AppConstants.g_AUDITTYPE_MOBILE, LogLevel.Warning, _detail.DetailRefId, "OrderDetail");

                    asset = e.Asset;

                    asset.LastDeliveredProductId = e.NewItemId;
                    asset.IsNew = true;

                    database.SaveAsset(asset);

                    CurrentAsset = asset;
                }
                else
                {
                    asset = null;
                }
            }
            catch (SameAssetBarcodeException)
            {
                // Yes opens the undelivered list for this barcode. Asset is not changed here, so
                // the result depends on the value asset held when the exception surfaced.
                if (await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_SameAssetBarcodeConfirmTextFormat.UnescapeFormattingCharacters(),
                        barcode),
                        AppResources.MeteredDeliveryPage_DuplicateTankConfirmTitle, AppResources.Global_Yes, AppResources.Global_No))
                {
                    await DoShowUndeliveredList(barcode);
                }
            }
            catch (DuplicateAssetException e)
            {
                // The first button replaces the barcode of an existing duplicate; the second
                // creates a new asset instead.
                if (await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_DuplicateAssetConfirmTextFormat,_detail.ItemID),
                        AppResources.MeteredDeliveryPage_DuplicateTankConfirmTitle, AppResources.MeteredDeliveryPage_DuplicateAssetReplaceBarcodeButtonText, AppResources.MeteredDeliveryPage_DuplicateAssetCreateNewButtonText))
                {
                    var assetBarcodes = e.DuplicateAssets.Select(a => a.AssetBarcode).ToArray();

                    var assetToUse = await userDialogs.ActionSheetAsync(AppResources.MeteredDeliveryPage_PickDuplicateAssetActionSheetTitle,
                        AppResources.Global_Cancel, null, null, assetBarcodes);

                    // The action sheet returns the cancel text when the user backs out, so
                    // comparing with it detects cancellation.
                    if (assetToUse != AppResources.Global_Cancel)
                    {
                        var barcodeChangeReason = await userPrompts.PromptAsync(
                            AppResources.MeteredDeliveryPage_ReplacementBarcodeReasonPromptText,
                            AppResources.MeteredDeliveryPage_ReplacementBarcodeReasonPromptTitle,
                            AppResources.Global_Update, AppResources.Global_Cancel, AppResources.Global_Reason);

                        if (barcodeChangeReason.Ok)
                        {
                            // Several duplicates can share the picked barcode; the first of them
                            // is taken.
                            asset = e.DuplicateAssets.First(a => a.AssetBarcode == assetToUse);

                            // update barcode
                            podHelpers.CreateEventMessage("UPDATE_BARCODE", $"{barcodeChangeReason.Text}: Customer={_order.CustName};Old Barcode={asset.AssetBarcode};New Barcode={barcode}",
                                DateTime.Now, DateTime.Now, _order.OrderRefId, null);

                            // The event message above was built while AssetBarcode still held the
                            // old value. This assignment must come after it so that both the old
                            // and new barcodes are recorded.
                            asset.AssetBarcode = barcode;
                            asset.IsNew = true;

                            database.SaveAsset(asset);

                            CurrentAsset = asset;
                        }
                        else
                        {
                            asset = null;
                        }
                    }
                    else
                    {
                        asset = null;
                    }
                }
                else
                {
                    // Choosing to create a new asset discards the duplicates. Because newWarning
                    // is not set on this path, the result is (false, false) even when creation is
                    // allowed.
                    asset = null;

                    if (_canAddAssets)
                    {
                        await CreateNewAsset(barcode, entryMethod);
                    }
                    else
                    {
                        await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_CantCreateNewAssetsAlertText,
                            AppResources.Global_NotAuthorized);
                    }
                }
            }

            if (assetFound)
            {
                // Repeats the lookup after a reactivated or downloaded asset was saved, and
                // returns that call's result unchanged.
                return await IsBarcodeValid(barcode, entryMethod, asset);
            }

            // Item1 reports whether an asset survived the checks; Item2 is true only if the user
            // agreed to create a new asset.
            return new Tuple<bool, bool>(asset != null, newWarning);
        }
    }
}
