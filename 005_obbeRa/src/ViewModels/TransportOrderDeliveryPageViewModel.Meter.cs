/*
 * Completes a manual metered drop for the current asset and compartment. It checks the entered
 * quantity, and an accepted value becomes the end meter reading. It then records the wet-hosing
 * fill with its location and audit entries, takes the amount off the BOL and compartment
 * quantities, and clears the per-drop state. Last, it uses the remaining BOL quantity and which
 * customer tanks are now full to choose between closing the delivery, offering to end it, or
 * moving on to the next asset. The method expects CurrentAssetFillingRecord and the wet-hosing
 * record to be set up for the drop before it is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Acr.UserDialogs;
using Plugin.Geolocator.Abstractions;

using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.Resources;

using Newtonsoft.Json;

namespace obbeRa.ViewModels
{
    public partial class TransportOrderDeliveryPageViewModel
    {
        /// <summary>
        /// When saving is true, the fill is still recorded but the close and next-asset steps are
        /// skipped; newAsset true skips only the check for whether every tank is now full.
        /// </summary>
        public async Task ResetForNextCompartment(bool saving = false, bool newAsset = false)
        {
            // Without both an asset and a compartment the call does nothing at all.
            if (CurrentAsset != null && Compartment != null)
            {
                // ForceRetry is set true only when the text fails to parse, so that is the only
                // case that repeats the loop; every other rejection ends it with Success false.
                bool Success = true;
                bool ForceRetry = false;
                double meterReading;

                try
                {
                    // This start value is kept as the reading if the prompt text is empty and the
                    // user confirms a zero fill.
                    meterReading = this.MeterStartValue.GetValueOrDefault();

                    // try and process...
                    do
                    {
                        Success = false;

                        // The prompt result is built from DropQuantity at one decimal place, so a
                        // drop of 250 becomes "250.0" and parses back to a reading of 250.
                        var result = new PromptResult(true, this.DropQuantity.GetValueOrDefault().ToString("F1"));


                        if (result.Ok)
                        {
                            // make sure something was entered
                            if (string.IsNullOrEmpty(result.Text))
                            {
                                var confirmed = await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_ZeroAssetGallonsConfirmTextFormat,
                                        this._asset.AssetType), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);

                                // they are zero filling...
                                if (confirmed)
                                {
                                    Success = true;
                                }
                                else
                                {
                                    Success = false;
                                }
                            }
                            else if (double.TryParse(result.Text, out meterReading))
                            {
                                //validate meter reading doesn't exceed the max allowable value
                                if (meterReading > 1000000d)
                                {
                                    // Readings above one million are rejected without a retry, so
                                    // the method ends without recording anything.
                                    Success = false;
                                    ForceRetry = false;

                                    await userPrompts.AlertAsync(AppResources
                                        .ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText,
                                        AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle);
                                }
                                else
                                {
                                    var capacity = (this.CurrentAsset?.Capacity) ?? 0;
                                    // The drop is the reading minus the start value, converted to
                                    // decimal for the checks below. For example, a reading of 250
                                    // with a start of 0 gives 250.
                                    var meterQty = Convert.ToDecimal(meterReading - this.MeterStartValue.GetValueOrDefault());

                                    // A single drop above 80000 is rejected, with the same alert
                                    // as for an oversized reading.
                                    if (meterQty > 80000.0m)
                                    {
                                        Success = false;
                                        ForceRetry = false;

                                        await userPrompts.AlertAsync(AppResources
                                            .ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText,
                                            AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle);
                                    }
                                    else
                                    {

                                        // Used only in the overfill audit text.
                                        var prevQty = Convert.ToDecimal(this.CurrentAssetFillingRecord?.PreviousFillQuantity ?? 0.0m);

                                        // validate it doesn't overfill the tank
                                        if (meterQty > this._assetMaxFillAmount * 1.02m)
                                        {
                                            // Only a "tank" max-fill type asks about an overfill.
                                            // For any other type the oversized amount is accepted
                                            // as it is.
                                            if (_maxFillType == "tank")
                                            {
                                                Success = false;
                                                ForceRetry = false;

                                                // The check allows 2% over the max fill amount: with
                                                // a max of 1000 the limit is 1020, so 1021 reaches
                                                // this prompt. Answering No leaves Success false and
                                                // ends the loop without a retry.
                                                if (await userPrompts.ConfirmAsync(string.Format(AppResources.
                                                        MeteredDeliveryPage_AssetOverfillAlertTextFormat,
                                                    capacity, this.Detail.Uom, this.CurrentAssetFillingRecord.PreviousFillQuantity, meterQty),
                                                    AppResources.
                                                        MeteredDeliveryPage_AssetOverfilledAlertTitle, AppResources.Global_Yes, AppResources.Global_No))
                                                {
                                                    Success = true;
                                                    ForceRetry = false;

                                                    // An accepted overfill is logged as a WARNING audit
                                                    // against the order detail, showing the capacity,
                                                    // this drop and the previous fill total.
                                                    this.database.CreateAuditRecord(
                                                        $"Asset with barcode {this.CurrentAsset.AssetBarcode ?? "'N/A'"} was overfilled. Capacity={capacity:F1}; Current Fill Amount={meterQty:F1}; Previous Total Fill Amount={prevQty:F1}",
                                                        "OVERFILL", Models.DataModel.Audit.LogLevel.WARNING, this.Detail?.DetailRefId, "OrderDetail");
                                                }
                                            }
                                            //Else, It's not available to a Tank.
                                            else
                                            {
                                                Success = true;
                                                ForceRetry = false;
                                            }
                                        }
                                        else
                                        {
                                            Success = true;
                                            ForceRetry = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Unparseable text shows an alert and goes round the loop again.
                                Success = false;
                                ForceRetry = true;

                                await userPrompts.AlertAsync(AppResources.TransportDeliveryPage_InvalidDropQuantityAlertText,
                                    AppResources.TransportDeliveryPage_InvalidDropQuantityAlertTitle);
                            }
                        }
                        else
                        {
                            // we exit the stuff here
                            Success = false;
                            ForceRetry = false;
                            return;
                        }
                    }
                    while ((!Success && ForceRetry));

                    // that was a success, so move along
                    if (Success)
                    {
                        // Only an accepted value replaces the end reading. A rejected or cancelled
                        // entry leaves MeterEndValue as it was.
                        this.MeterEndValue = meterReading;
                    }
                }
                catch (NullReferenceException)
                {
                    // A null reference anywhere in the validation turns into a silent failure, so
                    // none of the recording below runs.
                    Success = false;
                }

                if (Success)
                {
                    // The wet-hosing record takes the compartment, BOL and meter readings from the
                    // current state before GetFillingRecord turns it into a filling record.
                    this._currentWetHosing.Compartment = this.Compartment?.Compartment;
                    this._currentWetHosing.BolNumber = this.BOL?.BOLNumber;
                    this._currentWetHosing.BeginAmount = this._beginningMeterReading.GetValueOrDefault();
                    this._currentWetHosing.EndAmount = this._endingMeterReading.GetValueOrDefault();

                    // The pump-off time is stamped here and again after the audit record, so the
                    // saved record carries the later time.
                    this._currentWetHosing.PumpOffTime = DateTime.Now;

                    this._currentWetHosing.IsManual = true;

                    // for Tank Wet hosing, we need to prompt
                    if (this.CurrentAssetFillingRecord.IsTank && this.CurrentAssetFillingRecord.Quantity > 0)
                    {
                        var trecord = this.CurrentAssetFillingRecord;
                        // For a tank that has already received some quantity, the user decides
                        // whether it is full. In every other case the asset is marked full.
                        trecord.IsFull = await userPrompts.ConfirmAsync(AppResources.TransportDeliveryPage_FinishedWithTankConfirmText,
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        trecord = null;
                    }
                    else
                    {
                        this.CurrentAssetFillingRecord.IsFull = true;
                    }

                    // A SYNC-level audit entry records the order, barcode, pump-off time, quantity
                    // and product of this fill.
                    this.database.CreateAuditRecord(
                        $"Asset on order '{_orderNumber}' with barcode '{this._currentWetHosing.Barcode}' filled at '{this._currentWetHosing.PumpOffTime}' with {this._currentWetHosing.Quantity:F1}{this._uom} of '{this._productCode}'",
                        AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.SYNC, this._detail?.DetailRefId, "OrderDetail");

                    this._currentWetHosing.PumpOffTime = DateTime.Now;
                    // Nothing below changes BOL or compartment quantities or resets the drop
                    // unless a filling record is produced.
                    var record = this._currentWetHosing?.GetFillingRecord();

                    if (record != null)
                    {
                        Position coords = null;

                        try
                        {
                            // A location lookup that throws is logged and treated as having no
                            // location.
                            coords = this.gpsManager.GetLastKnownLocation();
                        }
                        catch (Exception e)
                        {
                            coords = null;
                            instrumentation.Error($"{nameof(TransportOrderDeliveryPageViewModel)}.{nameof(this.ResetForNextCompartment)}: Could not get location for asset", e);
                        }
                        finally
                        {
                            // Without a position the record stores 0.0 for both coordinates.
                            record.Latitude = coords?.Latitude ?? 0.0;
                            record.Longitude = coords?.Longitude ?? 0.0;

                            if (coords != null)
                            {
                                // A GPS event tied to the asset and order is created only when a
                                // real position is known.
                                this.gpsManager.CreateGpsEvent(coords, "CUSTOMER_ASSET_LOCATION", eventType: null, "AssetsEntity", record.AssetRefId.Value, this._orderNumber);
                            }
                        }

                        // BOL bindings are updated only when a BOL with a number exists. Its
                        // quantity is reduced only when the order requires a BOL.
                        if (!string.IsNullOrWhiteSpace(this.BOL?.BOLNumber) && this.BOL != null)
                        {
                            if (this._requireBol)
                            {
                                // order always has the bol..
                                this.BOL.Quantity -= Math.Round(record.Quantity, 2);
                            }

                            // updates the bindings and formatting of the quantities
                            this.UpdateBolBindings();

                            // The first BOL used on the detail is stored on it, and further BOL
                            // changes are then locked.
                            if (string.IsNullOrEmpty(this.Detail.BOL))
                            {
                                this.Detail.BOL = this.BOL.BOLNumber;
                                this.CanChangeBol = false;
                            }
                        }

                        // adjust the quantity of the compartment
                        if ((this.Compartment?.Compartment ?? AppResources.Global_Other) != AppResources.Global_Other && this.Compartment != null)
                        {
                            // Compartments named like the "Other" resource are not deducted. For
                            // example, 5000 less a fill of 1234.567 (rounded to 1234.57) leaves
                            // 3765.43.
                            this.Compartment.Quantity -= Math.Round(record.Quantity, 2);
                            this.UpdateCompartmentBindings();
                        }

                        // The finished record moves to LastAssetFilled, and the current record,
                        // compartment, readings and drop quantity are cleared for the next drop.
                        this.LastAssetFilled = this.CurrentAssetFillingRecord;
                        this.CurrentAssetFillingRecord = null;
                        this.Compartment = null;

                        this.MeterEndValue = this.MeterStartValue = 0;
                        this.DropQuantity = 0;
                        // Counts the drops made on this tank.
                        this._dropsForTank += 1;

                        // Tells the view to re-read CanEditBeforeReading now that the readings are
                        // reset.
                        RaisePropertyChanged("CanEditBeforeReading");
                    }


                    // continuing on here...
                    if (record != null && !saving)
                    {
                        // A missing BOL counts as 0, so the delivery closes after the
                        // exactly-allocated alert.
                        var bolQty = this.BOL?.Quantity ?? 0.0;

                        // A negative remainder means more was delivered than the BOL held. The
                        // user is alerted and the delivery closes.
                        if (bolQty < 0)
                        {
                            await this.userPrompts.AlertAsync(AppResources.TransportDeliveryPage_BOLAllocatedAlertText);

                            // end it
                            await Close();

                            return;
                        }
                        else if (bolQty == 0)
                        {
                            // A remainder of exactly zero also closes the delivery, with a message
                            // naming the product.
                            await this.userPrompts.AlertAsync(string.Format(AppResources.TransportDeliveryPage_BOLExactlyAllocatedAlertText, this.ProductCode));

                            // end it
                            await Close();

                            return;
                        }
                        else
                        {
                            // done with this asset, see if all were delivered to show a different message then the quantity message
                            if (this.LastAssetFilled.IsFull && !newAsset)
                            {
                                // The tanks to compare are the customer's assets of type "tank",
                                // matched case-insensitively, with this detail's item subgroup as
                                // class and this item as the last product delivered.
                                var tanks = this.database.GetCustomerAssets(this._customerRefId)
                                        .Where(a =>
                                            string.Equals(a.AssetType, "tank", StringComparison.OrdinalIgnoreCase) &&
                                            a.AssetClass == this._detail.ItemSubGroupName &&
                                            a.LastDeliveredProductId == this._detail.ItemID)
                                        .Select(a => a.AssetRefId)
                                        .Distinct();

                                // Only filling records marked full count as delivered, taken by
                                // distinct asset id.
                                var delivered =
                                    this.AssetFillingRecords
                                        .Where(a => a.IsFull)
                                        .Select(a => a.AssetRefId)
                                        .Distinct();

                                // Every matching tank is full when the overlap is as large as the
                                // tank set. With no matching tanks both counts are 0, so the user
                                // is still offered to end the delivery.
                                if (tanks.Intersect(delivered).Count() == tanks.Count())
                                {
                                    var confirmEnd = await this.userPrompts.ConfirmAsync(
                                        AppResources.TransportDeliveryPage_DeliveryCompleteConfirmText,
                                        AppResources.TransportDeliveryPage_DeliveryCompleteConfirmTitle,
                                        AppResources.Global_Yes, AppResources.Global_No);

                                    if (confirmEnd)
                                    {
                                        await Close();
                                    }
                                }
                                else
                                {
                                    // Otherwise the page resets for another asset and runs the
                                    // barcode-processed handling. When the last asset was not
                                    // full, or newAsset is true, neither this nor the end prompt
                                    // happens.
                                    await this.ResetForNextAsset(true);

                                    this.OnBarcodeProcessed();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
