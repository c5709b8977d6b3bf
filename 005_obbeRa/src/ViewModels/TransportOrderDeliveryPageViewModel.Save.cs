/*
 * Runs the save and exit paths of the transport delivery page. Save either finishes the captured
 * asset filling records and writes the order detail, or, when no records exist, just navigates
 * back; any exception is reported with error context and shown as a red toast. SaveOrderDetail
 * copies the page's totals, BOL and backorder onto the detail, stores asset readings, adjusts
 * compartment and BOL inventory for new filling records, derives the net quantity, writes an audit
 * record, saves the detail and navigates back with the detail and order ids. CloseThisScreen asks
 * whether to save before leaving, and CreateNewAsset opens the new-asset page with customer and
 * product context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using MeterService;
using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        /// <summary>
        /// fromClose is passed on to ResetForNextCompartment; every failure inside is caught here,
        /// so callers never see an exception from a save.
        /// </summary>
        public async Task Save(bool fromClose)
        {
            try
            {
                if (AssetFillingRecords.Any())
                {
                    // An open record is reset first, so its compartment is finished before the
                    // asset-level step runs.
                    if (CurrentAssetFillingRecord != null) //reset
                        await ResetForNextCompartment(true, fromClose);

                    //finished leave if that's what they wanted
                    var shouldClosNow = await ResetForNextAsset(true);
                    // The detail is saved only when ResetForNextAsset returns true and the
                    // required fields validate; otherwise the page stays open and nothing is
                    // written.
                    if (shouldClosNow)
                    {
                        var validate = await ValidateRequiredFields();

                        // close this if the item is valid and they wanted to close
                        if (validate)
                            await SaveOrderDetail(false);
                    }
                }
                else
                {
                    // With no filling records nothing is saved; the page still goes back, passing
                    // the detail and order ids.
                    var navParam = new NavigationParameters
                    {
                        {"detailRefId", _detail.DetailRefId},
                        {"orderId", _detail.OrderRefId}
                    };
                    var backResult = await navigationService.GoBackAsync(navParam, true);
                    // A failed back navigation is shown to the user and logged verbosely, not
                    // rethrown.
                    if (!backResult.Success)
                    {
                        await userPrompts.AlertAsync(
                            string.Format(AppResources.Global_GenericBackNavigationErrorMessageFormat,
                                "transport delivery page",
                                backResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                        instrumentation.Verbose($"Could not navigate back from transport delivery page:{backResult.Exception}");
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported only when a detail is loaded, but the toast is shown in
                // every case.
                if (_detail != null)
                {
                    var errorContext = BuildErrorContext();

                    instrumentation.ReportError(ex,
                        $"error saving order detail for product '{_detail?.ItemID}' in order {_orderNumber}", errorContext, _detail.DetailRefId, "OrderDetail");
                }

                var toastConfig = new ToastConfig(AppResources.MeteredDeliveryPage_SaveErrorToastMessage)
                {
                    BackgroundColor = System.Drawing.Color.Red,
                    MessageTextColor = System.Drawing.Color.Silver
                };

                userDialogs.Toast(toastConfig);
            }
        }

        public async Task SaveOrderDetail(bool recovery = false)
        {
            #region UPDATE PAGE FOOTER
            // A failure in the footer calculation is logged and swallowed, so the save continues
            // with whatever totals the page properties already hold.
            try
            {
                UpdatePageFooter(); //make certain it's up to date and prices are current.
            }
            catch (Exception ex2)
            {
                instrumentation.Error($"error calculating delivered total on line '{_detail.LineNum}' for product '{Detail.ItemID}' in order '{_orderNumber}': {ex2}", ex2, "MOBILE", _detail.DetailRefId, "OrderDetail");
                // do nothing here, published already. 
            }
            #endregion

            #region FINALIZE AND PERFORM RECORDS ON THIS PAGE
            Detail.IsDelivered = true;
            // A null backorder quantity is stored as 0.
            Detail.BackorderQuantity = _backorderQty.GetValueOrDefault(0); 
            // BOL becomes null when no BOL number is selected.
            Detail.BOL = _bolNumber?.BOLNumber;
            // Finalize Projects (Record Detail Association - if Asset) && (Record Reading)
            Detail.AssetFillingRecords.Clear();
            // Readings are saved for every record, but inventory changes and the detail
            // association happen only for new records; since the list was just cleared, the detail
            // ends up holding only the new ones.
            foreach (var assetFillingRecord in AssetFillingRecords)
            {
                var fillingRecord = assetFillingRecord.GetFillingRecord();
                // Record Reading on Asset
                foreach (var reading in assetFillingRecord.AssetReadings)
                    database.SaveAssetReading(fillingRecord.AssetFillingRecordRefId, reading.AssetRefId, reading.ReadingValue, reading.ReadingTime.DateTime, reading.ReadingType, _orderNumber);

                //we only need to save the association record if there is a filling record - or if something was just added
                if (assetFillingRecord.IsNew)
                {
                    // Record Detail Association
                    if (!string.IsNullOrEmpty(fillingRecord.Compartment)) //includes a compartment
                        podHelpers.UpdateCompartmentInventory(fillingRecord.ItemRefId, fillingRecord.Compartment, fillingRecord.Quantity * -1, fillingRecord.OrderDetailRefId, "OrderDetail");

                    // Both inventories are reduced by the delivered quantity; the BOL amount is
                    // rounded to 2 decimals first, so a quantity of 100.456 takes 100.46 off the
                    // BOL, while the compartment gets the unrounded value.
                    if (_requireBol && !string.IsNullOrEmpty(fillingRecord.BolNumber)) //related to a BOL
                        //for BOL assoc: fixes rounding err for bol qty change, as GallonsToDeliver is rounded to 2 decimals but _currentBOLQty is not
                        podHelpers.UpdateBolInventory(fillingRecord.ItemRefId, fillingRecord.BolNumber, Math.Round(fillingRecord.Quantity, 2) * -1);

                    Detail.AssetFillingRecords.Add(fillingRecord);
                }
            }

            //compute total delivered qty
            Detail.ResolvedDeliveredQuantity = Math.Round(AssetFillingRecords.Sum(r => r.Quantity), 2);

            // The first tuple value is the divisor for the ratio below and the second is the
            // amount scaled by it.
            var grossNetBOL = podHelpers.GetGallonsLoadedOnBolForProduct(Detail.BOL, Detail.ItemRefId);
  
            // When the first tuple value is zero or less, NetQty stays equal to Qty.
            Detail.NetQty = Detail.Qty; //defaults, even in a commit/nocommit situation
            if (grossNetBOL.Item1 > 0)
            {
                // Net is scaled by the share of the loaded amount this line uses: Qty 500 with
                // values 1000 and 980 gives a ratio of 0.5 and NetQty 490.
                var ratio = Detail.Qty.GetValueOrDefault() / grossNetBOL.Item1; //need ratio so that rounded gross nets work...                                            
                var net = Math.Round(grossNetBOL.Item2 * ratio, 2);
                Detail.NetQty = net;
            }

            // These come from the footer recalculated at the start of this method.
            Detail.ItemTotalPrice = ItemTotalPrice;
            Detail.ItemTotalTax = ItemTotalTax;
            Detail.ItemTotal = ItemTotal;


            // The audit entry is written before the detail itself is saved.
            database.CreateAuditRecord(
                $"{_detail.ResolvedGrossQtyDelivered:F1}{_uom} (gross) and {_detail.ResolvedNetQtyDelivered:F1}{_uom} (net) delivered on line '{_detail.LineNum}' for product '{_detail.ItemID}' in order '{_orderNumber}'",
                AppConstants.g_AUDITTYPE_MOBILE, obbeRa.Models.DataModel.Audit.LogLevel.INFO, _detail.DetailRefId,
                "OrderDetail");

            // Save Order Detail Record (will happen immediately since we're not in Meter)
            database.SaveOrderDetail(Detail);

            var navParam = new NavigationParameters
            {
                {"detailRefId", _detail.DetailRefId},
                {"orderId", _detail.OrderRefId}
            };
            // The recovery flag is added only when it is true, so normal saves send just the two
            // ids.
            if (recovery) 
                navParam.Add("recovery", true);
            var backResult = await navigationService.GoBackAsync(navParam, true);
            if (!backResult.Success)
            {
                await userPrompts.AlertAsync(
                    string.Format(AppResources.Global_GenericBackNavigationErrorMessageFormat,
                        "transport delivery page",
                        backResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                instrumentation.Verbose($"Could not navigate back from transport delivery page:{backResult.Exception}");
            }

            #endregion
        }

        /// <summary>
        /// Yes runs a full save, which can still keep the page open if validation fails; No leaves
        /// without writing anything.
        /// </summary>
        public async Task CloseThisScreen(bool isFinalSave = false)
        {
            var confirm = await userPrompts.ConfirmAsync(
                AppResources.Global_SaveChangesConfirmText,
                AppResources.Global_SaveChangesConfirmTitle,
                AppResources.Global_Yes,
                AppResources.Global_No);

            if (confirm)
            {
                await Save(true);
            }
            else //just close out the screen without saving
            {
                // Only the order id is passed back here, unlike the save paths, which also send
                // the detail id.
                var closeResult = await navigationService.GoBackAsync(new NavigationParameters
                    {
                        {"orderId", _detail.OrderRefId}
                    }, true);
                if (!closeResult.Success)
                {
                    await userPrompts.AlertAsync(
                        string.Format(AppResources.Global_GenericBackNavigationErrorMessageFormat,
                            "delivery",
                            closeResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                    instrumentation.Verbose($"Could not close transport delivery screen: {closeResult.Exception}");

                }
            }
        }

        /// <summary>
        /// Hands the scanned barcode and the customer, product class, parent account and drop-sale
        /// context to the new-asset page.
        /// </summary>
        public async Task CreateNewAsset(string barcode)
        {
            var parameters = new NavigationParameters
            {
                {"barcode", barcode},
                {"customerRefId", _customerRefId},
                {"customerId", _customerAccountNumber},
                {"assetClass", _detail.ItemSubGroupName},
                {"lastDeliveredProductId", _detail.ItemID},
                {"parentAccountNumber", _parentAccountNumber},
                {"dropSale", _isDropSale}
            };

            var navResult = await navigationService.NavigateAsync("NavigationPage/NewAssetPage", parameters, true);
            // A failed navigation only shows an alert with no title; nothing is logged.
            if (!navResult.Success)
            {
                await userPrompts.AlertAsync(
                    string.Format(AppResources.Global_GenericNavigationErrorFormat,
                        "new asset page",
                        navResult.Exception.Message));
            }
        }
    }
}
