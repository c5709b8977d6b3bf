/*
 * Lets the order page swap a line's product for a compatible one, start pump-from-drum transfers
 * and act on scanned barcodes. SubstituteComponent offers inventory from the line's resolved
 * subgroup in an action sheet and passes the chosen product to PerformSubstitution. That method
 * rewrites the line in place if nothing has been delivered yet; otherwise it asks the user and
 * calls PerformSplitSubstitution. Either way it then sets _itemId and _itemSubgroupName and
 * reopens the selected line through TapActionAsync. BarcodeTappedCommandHandler uses _scanMode to
 * send a barcode either to the pump-from-drum asset picker or to the matching order line.
 */
using Acr.UserDialogs;
using Humanizer;
using MeterService.Models;
using MockMeterService;
using MoreLinq;
using Newtonsoft.Json;
using Plugin.Connectivity.Abstractions;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using obbeRa.Components;
using obbeRa.Controls;
using obbeRa.Extensions;
using obbeRa.Locator.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        public async Task SubstituteComponent(OrderDetail detail)
        {
            var itemSubgroupName = detail.ResolvedItemSubGroup;

            var compatibleProducts = podHelpers.GetProductsForSubstitution(itemSubgroupName);
            // With no compatible products the user is only alerted and the line is left unchanged.
            if (!compatibleProducts.Any())
            {
                await userPrompts.AlertAsync(AppResources.OrderPage_NoCompatibleInventoryAlertText, AppResources.MeteredDeliveryPage_SubstitutionProblemAlertTitle);
                return;
            }

            var compatibleProductDescriptions = compatibleProducts
                .Select(i => i.ItemDescription)
                .ToList();

            string selectedCompatibleItemId = null;

            await userDialogs.AlertAsync(string.Format(AppResources.OrderPage_SubstitutionAlertTextFormat, detail.ItemDesc), AppResources.Global_Substitution);
            // The action sheet returns the text of the tapped button, which is a product
            // description despite the variable name, or the cancel text.
            selectedCompatibleItemId = await userDialogs.ActionSheetAsync(AppResources.OrderPage_SubstitutionActionSheetTitle, AppResources.Global_Cancel, null, null, compatibleProductDescriptions.ToArray());

            //Select item matching the description
            var newProduct = compatibleProducts.FirstOrDefault(i => i.ItemDescription.Equals(selectedCompatibleItemId, StringComparison.OrdinalIgnoreCase));

            // The description match is case-insensitive and picks the first of any duplicate
            // descriptions. On cancel or no match newProduct is null, and PerformSubstitution then
            // does nothing.
            await PerformSubstitution(detail, newProduct);
        }

        public async Task PerformSubstitution(OrderDetail detail, Inventory inv)
        {
            //Check if there's already any delivered assetfillingRecords.
            //If so, we need to create a new orderDetail and ask for clarification. 
            var useSplitSub = true;

            // A null product makes the whole substitution a no-op.
            if (inv != null)
            {
                // The item record is used only for the description in the split-substitution
                // confirmation.
                var item = database.GetItem(inv.ItemRefID);

                // The line is rewritten in place only with no asset filling records and a
                // delivered quantity that is null or zero. For example, a delivered quantity of 0
                // with no records takes this branch, while a quantity of 5 takes the confirmation
                // branch.
                if (!detail.AssetFillingRecords.Any() && (detail.ResolvedDeliveredQuantity ?? 0) == 0)
                {
                    //Just swap out the item
                    if (!detail.OriginalItemRefId.HasValue)
                    {
                        // The original-item fields are filled only while empty, so repeated
                        // substitutions keep the first product as the original.
                        detail.OriginalItemRefId = detail.ItemRefId;
                    }
                    detail.OriginalItemID = string.IsNullOrEmpty(detail.OriginalItemID) ? detail.ItemID : detail.OriginalItemID;
                    detail.OriginalItemDesc = string.IsNullOrEmpty(detail.OriginalItemDesc) ? detail.ItemDesc : detail.OriginalItemDesc;
                    detail.OriginalItemGroupName = string.IsNullOrEmpty(detail.OriginalItemGroupName) ? detail.ItemGroupName : detail.OriginalItemGroupName;
                    detail.OriginalItemSubGroupName = string.IsNullOrEmpty(detail.OriginalItemSubGroupName) ? detail.ItemSubGroupName : detail.OriginalItemSubGroupName;

                    detail.CustomerItemDescription = string.IsNullOrEmpty(detail.CustomerItemDescription) ? detail.ItemDesc : detail.CustomerItemDescription;
                    detail.CustomerItemNo = string.IsNullOrEmpty(detail.CustomerItemNo) ? detail.ItemID : detail.ResolvedItemId;

                    detail.ItemRefId = inv.ItemRefID;
                    detail.ItemID = inv.ItemID;
                    detail.ItemDesc = inv.ItemDescription;
                    detail.ItemGroupName = inv.ItemGroup;
                    detail.ItemSubGroupName = inv.ItemSubGroup;
                    detail.LineNotes += "\n***SUBSTITUTED " + inv.ItemID + " for " + detail.ResolvedItemId + "***";
                    detail.BOL = null; //Reset bol so it saves the item as an original order and can be sent anywhere

                    // The line is saved before the refresh. The selection is then found again by
                    // DetailRefId in the rebuilt Details. SingleOrDefault leaves it null on no
                    // match and throws if two lines share the id.
                    database.SaveOrderDetailInfo(detail);

                    await RefreshDetailInfo(false);
                    _selectedOrderDetail = Details.SingleOrDefault(d => d.Detail.DetailRefId == detail.DetailRefId);
                }
                else
                {
                    // Answering No sets useSplitSub to false, so nothing is split and the line is
                    // not reopened.
                    useSplitSub = await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_SubstituteAfterDeliveryConfirmTextFormat, item.Description), AppResources.MeteredDeliveryPage_SubstitutionAlertConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                    if (useSplitSub)
                    {
                        await PerformSplitSubstitution(detail, inv);
                    }
                }

                // Reached after an in-place swap, where useSplitSub is still true, or after a
                // confirmed split. _selectedOrderDetail must be non-null for the next call.
                if (useSplitSub)
                {
                    _itemId = detail.ResolvedItemId;
                    _itemSubgroupName = detail.ResolvedItemSubGroup;
                    await TapActionAsync(_selectedOrderDetail.Detail, false, false);
                }
            }
        }

        /// <summary>
        /// Prepare and perform pump-from-drum actions for the current detail
        /// </summary>
        async Task PfdCommandHandler()
        {
            // The transfer goes ahead only when the barcode check passes and an asset is current.
            var proceedingWithTransfer = await IsBarcodeValid(_pfdAssetBarcode);
          
            if (proceedingWithTransfer && _currentAsset != null)
            {
                // The current asset is cleared before navigating.
                CurrentAsset = null;
            
                var navParams = new NavigationParameters();
                navParams.Add("productCode", _itemId);
                // The offload page gets the no-item constant as itemRefId rather than this line's
                // reference.
                navParams.Add("itemRefId", AppConstants.g_NO_ITEM_ITEMREFID);
                navParams.Add("itemDesc", _itemDesc);
                navParams.Add("inventoryWorkType", Inventory.INV_OP_PFD.OperationName);
                navParams.Add("referenceNumber", _order.OrderNumberDisplay);
                navParams.Add("pageTitle", "Pump From Drum");
                navParams.Add("qtyOnHand", 0);

                INavigationResult result;

                // Automatic meters send the metered page the connected registers and calibration
                // number. Otherwise the manual page is used without them.
                if (UseAutoMeters)
                {
                    var registers = await GetConnectedRegisters();
                    // A missing or empty register list ends the transfer here, without navigating and
                    // without running the decline handler.
                    if (registers == null || !registers.Any())
                    {
                        return;
                    }

                    navParams.Add("calibrationNumber", _calibrationNumber);
                    navParams.Add("registers", registers.ToList());

                    result = await navigationService.NavigateAsync("MeteredOffloadPage", navParams, useModalNavigation: false, animated: true);
                }
                else
                {
                    result = await navigationService.NavigateAsync("ManualOffloadPage", navParams, useModalNavigation: false, animated: true);
                }

                // A failed navigation is shown to the user and logged, and the handler then
                // carries on.
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, $"offload page", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                    instrumentation.Verbose($"Could not open offload page: {result.Exception}");
                }

                // Runs after any navigation attempt, successful or not. It is skipped only by the
                // early return for missing registers.
                PfdDeclineCommandHandler();
            }
        }

        async Task BarcodeTappedCommandHandler(string rawBarcode)
        {
            // The prefix is removed so that scanned values compare with stored item barcodes.
            var barcode = podHelpers.GetBarcodeWithoutPrefix(rawBarcode);

            if (_scanMode)
            {
                PfdAssetBarcode = barcode;
                ShowPfdAssetPicker = true;
            }
            else
            {
                // Null barcodes on either side compare as empty strings. Matching ignores case and
                // takes the first line that matches.
                var detail = _orderDetails?.FirstOrDefault(d => (d.ItemBarcode ?? "").Equals(barcode ?? "", StringComparison.OrdinalIgnoreCase));
                if (detail != null)
                {
                    await TapActionAsync(detail.Detail, false, false);
                }
                else
                {
                    await userPrompts.AlertAsync(AppResources.OrderPage_NoProductBarcodeAlertText, AppResources.OrderPage_NoProductBarcodeAlertTitle);
                }
            }

            // Scan mode lasts for one barcode only, so the next scan looks up a product line
            // unless the mode is set again.
            _scanMode = false;
        }

    }
}
