/*
 * Provides the checks a metered delivery screen runs before the user may leave it, along with
 * prompts for a backorder quantity, a keyed-in barcode and a camera scan request. OnGoingBackAsync
 * runs its checks in a fixed order: stick readings, backorder size, zero-quantity confirmation,
 * under-delivery reason, backorder reason, then BOL. It returns false at the first check the user
 * fails or cancels, and that cancels the back navigation. The methods share class state: the
 * ordered, delivered and backorder quantities, the asset filling records, and the order detail
 * whose BackorderReason and NonDeliveryReason get filled in. ValidateItemScanned hands a cleaned,
 * keyed-in barcode to the same ProcessBarcode path, tagged as keyboard entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Commands;

using obbeRa.Services.Interfaces;
using Acr.UserDialogs;

using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Extensions;
using obbeRa.Components.Extensions;
using obbeRa.Components;

using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Views;

using ZXing.Net.Mobile.Forms;
using ZXing;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SQLite.Net;
using Prism.Events;
using Prism.Services;
using XCT.Popups.Prism;
using Newtonsoft.Json;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        /// <summary>
        /// Asks for a backorder quantity and stores it only if it parses as a number and does not
        /// exceed what is still unfilled on the order.
        /// </summary>
        protected async Task ValidateBackorderQuantityAndLevel()
        {
            // The limit is the absolute ordered amount minus the absolute filled amount, floored
            // at zero, so pickups with negative quantities work the same way. For example, ordered
            // 500 and filled 350 gives 150, while filled 600 gives 0.
            var maxAllowableBackorder = Math.Max(0, Math.Abs(_orderedQty) - Math.Abs(AssetFillingTotal));
            IPromptResult result = await userPrompts.PromptAsync(
                AppResources.DeliveryPage_BackorderQuantityPromptText,
                AppResources.Global_Backorder,
                AppResources.Global_Ok,
                AppResources.Global_Cancel,
                AppResources.DeliveryPage_BackorderQuantityPlaceholderText,
                (int)InputType.DecimalNumber);

            // If the user cancels the prompt, nothing changes.
            if (result.Ok)
            {
                if (double.TryParse(result.Text, out var newBackorderQty))
                {
                    // A value over the limit is rejected with an alert showing the limit, the UOM
                    // and the product code, and BackorderedQuantity keeps its old value.
                    if (newBackorderQty > maxAllowableBackorder)
                        await userPrompts.AlertAsync(string.Format(AppResources.DeliveryPage_BackorderLimitExceededAlertTextFormat, maxAllowableBackorder, UOM, ProductCode), AppResources.Global_Invalid);
                    else
                        this.BackorderedQuantity = newBackorderQty;
                }
                else
                {
                    // Text that does not parse is echoed back in the alert so the user can see
                    // what was rejected.
                    await userPrompts.AlertAsync(string.Format(AppResources.DeliveryPage_InvalidBackorderQuantityAlertTextFormat, result.Text), AppResources.Global_InvalidNumber);
                }
            }
        }

        /// <summary>
        /// Lets the user type an asset barcode instead of scanning it, then sends it down the
        /// normal barcode processing path.
        /// </summary>
        protected async Task ValidateItemScanned()
        {
            // Any exception from the prompt, the audit write or ProcessBarcode is discarded here,
            // so the method always completes without throwing.
            try
            {
                var result = await userPrompts.PromptAsync(null, AppResources.MeteredDeliveryPage_Menu_EnterAssetBarcode, AppResources.Global_Ok, AppResources.Global_Cancel, AppResources.Global_Barcode, (int)InputType.Default);
                if (result.Ok)
                {
                    // The input is uppercased and stripped to letters and digits, so "ab-12 3"
                    // becomes "AB123". Input with no alphanumerics ends up empty and is ignored.
                    string rawBarcode = result.Text.ToUpper().RemoveNonAlphanumericCharacters();
                    if (!string.IsNullOrEmpty(rawBarcode))
                    {
                        // An audit record is written before processing, so manual entries are
                        // logged against this order detail even if processing later fails.
                        this.database.CreateAuditRecord($"Barcode '{rawBarcode}' manually entered on order '{_orderNumber}'", AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Information, this._detail.DetailRefId, "OrderDetail");
                        await ProcessBarcode(rawBarcode, BarcodeEntryMethod.Keyboard);
                    }
                }
            }
            catch
            {
            }
        }

        ///<summary>
        ///Called right before navigating back.
        ///If this returns false then the Back button press WILL be cancelled.
        ///</summary>
        public async Task<bool> OnGoingBackAsync()
        {
            //  There is some validation to be performed.
            int tankCount = this.AssetFillingRecords.Where(r => r.IsTank).Select(r => r.AssetId).Distinct().Count();
            // The number of stick readings is compared with the number of distinct tank assets
            // among the filling records, not with the number of records.
            int stickReadingCount = this._stickReadings.Count;

            // Absolute values let delivery and pickup orders go through the same comparisons.
            double actualDeliveredQty = Math.Abs(this._deliveredQty.GetValueOrDefault(0));    //  _orderedQty can be negative if taking produce.
            double orderedQtyAbs = Math.Abs(this._orderedQty);
            // Both reasons are cleared on every attempt, so the prompts below collect them afresh
            // and a reason left by an earlier blocked attempt is not kept.
            _detail.BackorderReason = _detail.NonDeliveryReason = null;

            //  New prefernece used to determine if a stick reading has to be taken.
            if ((this._stickReadingPreference == TriStateSettingsPreferences.AlertOnly) && stickReadingCount != tankCount)
            {
                // With the preference set to AlertOnly, a count mismatch blocks leaving until the
                // readings match the tanks.
                await this.userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_Validation_StickReadings, AppResources.Global_ValidationError);
                return false;
            }

            //  Items from here on are validation against quantities.
            //  Validate backorder quantity
            double totalFilled = Math.Max(0, orderedQtyAbs - Math.Abs(this.AssetFillingRecords.Sum(r => r.Quantity)));
            // Despite its name, totalFilled holds the unfilled remainder. For example, ordered
            // 1000 and filled 800 gives 200, so a backorder of 250 is rejected. A null backorder
            // compares as false and passes.
            if (_backorderQty > totalFilled)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_Validation_BackorderTooLarge, _backorderQty, UOM, totalFilled, ProductCode), AppResources.Global_Invalid);
                return false;
            }

            //  We're assuming the entered delivered quantity is correct, even if it doesn't match what was in the tanks/from the meters.
            //  However, if they're not entering anything and there are no backorders, double-check with them.
            if (_deliveredQty.GetValueOrDefault(0) == 0 && _backorderQty.GetValueOrDefault(0) == 0 && this._assetFillingRecords.Any())
            {
                // This applies only when filling records exist. Answering No keeps the user on the
                // page, and Yes continues with a zero delivery.
                if (!await userPrompts.ConfirmAsync(IsPickup ? AppResources.MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackorderPickup : AppResources.MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackOrder,
                    AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                {
                    return false;
                }
            }

            //  (1) If we require a non-delivery reason and (2) The configuration indicates that delivering fewer than ordered is considered non-delivery and (3) If the user delivered fewer items -> THEN require a reason.
            if (this._captureNondeliveryReason && this.podHelpers.ShouldGetUnderDeliverWarning(orderedQtyAbs, actualDeliveredQty, _backorderQty.GetValueOrDefault(), true))
            {
                // The partial-delivery wording is the default, and the next step swaps in
                // non-delivery wording when nothing was delivered.
                String underDeliverMessage = (IsPickup ? AppResources.MeteredDeliveryPage_Validation_UnderDeliverPartialDeliveryPickup : AppResources.MeteredDeliveryPage_Validation_UnderDeliverPartialDelivery);

                if (actualDeliveredQty == 0)
                {
                    underDeliverMessage = (IsPickup ? AppResources.MeteredDeliveryPage_Validation_UnderDeliverNonDeliveryPickup : AppResources.MeteredDeliveryPage_Validation_UnderDeliverNonDelivery);
                }

                // The blank check depends on the resource text, and if the chosen message is blank
                // no reason is collected at all.
                if (!String.IsNullOrWhiteSpace(underDeliverMessage))
                {
                    await userDialogs.AlertAsync(string.Format((IsPickup ? AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormatPickup : AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormat), actualDeliveredQty, orderedQtyAbs, ProductCode
), AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTitle, AppResources.Global_Next);

                    // The reasons offered come from _nonDeliveryReasons. The cancel button's text
                    // is returned when the sheet is dismissed, which the next comparison relies
                    // on.
                    String nonDeliveryReason = await this.userDialogs.ActionSheetAsync(String.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverReasonActionSheetTextFormat, underDeliverMessage, this.ProductCode),
                        AppResources.Global_Cancel, null, null, _nonDeliveryReasons.ToArray());

                    // When this preference is on, the free-text prompt below is shown for every
                    // reason, not just "Other".
                    bool requireAdditionalOtherContextPreference = database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY, AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE);
                    // Cancelling the reason sheet blocks leaving and leaves no reason on the
                    // detail.
                    if (nonDeliveryReason == AppResources.Global_Cancel)
                    {
                        _detail.NonDeliveryReason = null;
                        return false;
                    }
                    else if (nonDeliveryReason.Equals(AppResources.Global_Other, System.StringComparison.OrdinalIgnoreCase) || requireAdditionalOtherContextPreference)
                    {
                        /****************************************************************************
                         * Backlog Item 1705: Allow additional, Non-delivery context.
                         * Description: "Other-specify" option will be shown to the user when the 
                         *      customer preference for the "Require Additional Non-delivery context"
                         *      is enabled.
                         * *************************************************************************/
                        PromptResult Result = await userDialogs.PromptAsync((IsPickup) ? AppResources.MeteredDeliveryPage_Validation_NotDeliveredOtherReasonPromptTextPickup : AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText, AppResources.Global_Other, AppResources.Global_Save, AppResources.Global_Cancel);

                        // A cancelled, blank or too-short answer blocks leaving only when "Other"
                        // was picked. For any other reason, shown because of the preference, it
                        // simply adds no extra text.
                        if (!Result.Ok || string.IsNullOrWhiteSpace(Result.Text) || (Result.Text.Trim().Length < _minimumOtherLength))
                        {
                            if (nonDeliveryReason.Equals(AppResources.Global_Other, System.StringComparison.OrdinalIgnoreCase))
                                return false;
                        }
                        // Extra text is joined with a pipe, so "Closed" plus "gate locked" is
                        // stored as "Closed|gate locked".
                        String reasonExtension = string.Empty;
                        if (!string.IsNullOrWhiteSpace(Result.Text.Trim()))
                        {
                            reasonExtension = $"|{Result.Text.Trim()}";
                        }
                        nonDeliveryReason += reasonExtension;
                    }

                    // The reason is stored now, even though a later check in this method may still
                    // return false.
                    _detail.NonDeliveryReason = nonDeliveryReason;
                    nonDeliveryReason = null;
                }
                underDeliverMessage = null;
            }

            //  (1) If we require a backorder reason and (2) there is a backorder -> THEN require a reason.
            if (this._captureBackorderReason && _backorderQty.GetValueOrDefault() > 0)
            {
                // The reasons offered come from _backorderReasons, and a reason is only asked for
                // when a positive backorder exists.
                String reason = await this.userDialogs.ActionSheetAsync(AppResources.MeteredDeliveryPage_Validation_BackorderReasonActionSheetText, AppResources.Global_Cancel, null, null, _backorderReasons.ToArray());

                if (reason == AppResources.Global_Cancel)
                {
                    // Cancelling here also drops the backorder itself, so the next attempt passes
                    // the backorder reason check without a reason.
                    this.BackorderedQuantity = 0;  //  Clear the set backorder quantity from the observable property
                    _detail.BackorderReason = null;     //  Make sure the detail's backorderqty does not get some stale until later in StopProcessingAsync
                    return false;
                }
                else
                {
                    // The chosen text is stored as-is, with no free-text extension as in the
                    // non-delivery path.
                    _detail.BackorderReason = reason;
                }
            }

            //  Validate whether a BOL is required.
            if (this._requireBol && _bolNumber == null && this.AssetFillingRecords.Sum(r => r.Quantity) > 0)
            {
                // A BOL is demanded only when the preference requires one, none has been set, and
                // the filling records add up to more than zero, so a pure zero delivery skips this
                // check.
                await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_Validation_BOLRequiredAlertText, AppResources.InvMgmtOpsPage_BOLRequiredAlertTitle);
                return false;
            }

            //  Passed validation
            return true;
        }

        /// <summary>
        /// Raises CameraScanRequested only on a physical device that reports an available camera
        /// and photo support. Emulators and devices without a camera get an alert instead, and no
        /// event is raised.
        /// </summary>
        protected async virtual Task ValidateCameraAndScanAlternateBarcodeScan(CameraScanTypes scanType)
        {
            if (DeviceInfo.DeviceType == DeviceType.Physical && CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
                CameraScanRequested?.Invoke(this, new DataEventArgs<CameraScanTypes>(scanType));
            else
                await userPrompts.AlertAsync(AppResources.CameraScan_NoCameraAvailableAlertMessage, AppResources.CameraScan_NoCameraAvailableAlertTitle);
        }
    }
}
