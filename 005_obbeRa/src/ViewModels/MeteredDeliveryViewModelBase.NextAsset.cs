/*
 * Finishes the fill or pickup of one scanned asset and readies the shared meter state for the next
 * asset, returning false whenever the user must correct something or the meter cannot be reset.
 * The method validates the metered total, confirms large fills, takes an after stick reading and
 * the post-fill form, then copies meter readings, compartment and BOL onto the current hosing
 * record. It then records fullness, writes audit entries, builds and saves the filling record with
 * GPS, totalizer and inventory updates, and lowers the backorder. Last, it clears the current
 * asset and resets the meter service. It reads and writes fields that the other parts of this
 * partial class share, so the order of these steps matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using solneRen.MobileForms.Models;
using obbeRa.Components.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using Newtonsoft.Json;
using obbeRa.Models.ViewModels;
using Humanizer;
using LogLevel = obbeRa.Models.DataModel.Audit.LogLevel;
using Plugin.Geolocator.Abstractions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using obbeRa.Components;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// ViewModel for displaying and interacting with a Meter
    /// </summary>
    /// <seealso cref="ViewModelBase" />
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        /// <summary>
        /// Resets for next asset.
        /// </summary>
        /// <param name="force_complete">if set to <c>true</c> [force complete].</param>
        /// <param name="forceEndingValue">if set to <c>true</c> [force ending value].</param>
        /// <returns></returns>
        protected virtual async Task<bool> ResetForNextAsset(bool force_complete = false, bool forceEndingValue = false)
        {
            // All the closing work runs only while a hosing record is active and a barcode has
            // been scanned; otherwise the method just carries the meter end value forward below
            // and reports success.
            if (_currentWetHosing != null && !string.IsNullOrWhiteSpace(_lastBarcode))
            {
                // Only NullReferenceException is caught here; any other exception leaves the
                // method with no result and skips the meter carry-forward at the end.
                try
                {
                    // A null total means the starting or ending reading could not be used, so the
                    // user is told and nothing is saved.
                    if (AssetTotal == null)
                    {
                        await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_StartingEndingMeterInvalidAlertText,
                            AppResources.Global_Invalid);
                        return false;
                    }

                    // A non-tank asset with zero capacity and more than 300 units metered must be
                    // confirmed, unless forceEndingValue is set; for example, 350 units on such an
                    // asset asks the user, while 300 does not.
                    if (_currentWetHosing?.IsTank == false && CurrentAsset.Capacity == 0 &&
                        !forceEndingValue && (AssetTotal ?? 0) > 300)
                    {
                        var result = await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_ConfirmFillAmountConfirmTextFormat, AssetTotal ?? 0, _uom, _currentWetHosing.Barcode),
                            AppResources.MeteredDeliveryPage_ConfirmFillAmountConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                        // Answering No ends the method with false before anything is written, so
                        // the user can correct the before or after reading and call again.
                        if (result == false)
                        {
                            // Prompt for correction
                            await userPrompts.AlertAsync(
                                AppResources.MeteredDeliveryPage_ConfirmCorrectBeforeAfterReadingConfirmText);
                            return false;
                        }
                    }

                    // We capture stick readings for tanks
                    if (CurrentStickReading != null)
                    {
                        // These locals live outside the loop because the accepted value is still
                        // needed after it ends.
                        IPromptResult stickReading = null;
                        double? parsedReading = default;
                        var readingOk = false;

                        // The loop ends only on OK with a valid reading; Cancel or an invalid
                        // entry shows the prompt again.
                        while (true)
                        {
                            stickReading = await userPrompts.PromptAsync(AppResources.MeteredDeliveryPage_AfterStickReadingPromptText,
                                AppResources.MeteredDeliveryPage_AfterStickReadingPromptTitle, AppResources.Global_Ok,
                                AppResources.Global_Cancel,
                                AppResources.MeteredDeliveryPage_AfterStickReadingPlaceholderText);

                            try
                            {
                                // Any exception from parsing or from the comparisons below is
                                // caught further down and counts as an invalid number.
                                parsedReading = stickReading.Text.ParseDoubleFromString();
                                var beforeReading = CurrentStickReading.BeforeReading;
                                // The total being checked is this fill plus every earlier filling
                                // record for the same asset and item, so a stick reading is judged
                                // against all product put into the asset.
                                var b_total = AssetTotal + (AssetFillingRecords?.Where(a => a.AssetId == _currentWetHosing.AssetId && a.ItemRefId.Equals(_itemRefId)).Sum(a => a.Quantity) ?? 0);
                                // For deliveries the after reading must not drop below the before
                                // reading, and when product was metered it must also be higher;
                                // for example, with a before reading of 40, an after of 40 is
                                // rejected when the total is 12 but accepted when the total is 0.
                                if (IsPickup == false)
                                {
                                    if (b_total > 0)
                                    {
                                        // An unchanged reading is refused only because product was
                                        // metered; it is handled in its own branch even though it
                                        // shows the same message as a lower reading.
                                        if (parsedReading.Value == beforeReading)
                                        {
                                            var err_text = string.Format(AppResources.StickReadings_AfterNotGreaterThanBeforeTextFormat, parsedReading, beforeReading);
                                            await userPrompts.AlertAsync(err_text, AppResources.Global_Invalid);
                                        }
                                        else if (parsedReading < beforeReading)
                                        {
                                            var err_text = string.Format(AppResources.StickReadings_AfterNotGreaterThanBeforeTextFormat, parsedReading, beforeReading);
                                            await userPrompts.AlertAsync(err_text, AppResources.Global_Invalid);
                                        }
                                        else
                                            readingOk = true;
                                    }
                                    else
                                    {
                                        // With nothing metered, the after reading may equal the
                                        // before reading but may not fall below it.
                                        if (parsedReading < beforeReading)
                                        {
                                            var err_text = string.Format(AppResources.StickReadings_AfterNotGreaterThanBeforeTextFormat, parsedReading, beforeReading);
                                            await userPrompts.AlertAsync(err_text, AppResources.Global_Invalid);
                                        }
                                        else
                                            readingOk = true;
                                    }
                                }
                                else
                                {
                                    // Pickups are a special case
                                    if (b_total > 0)
                                    {
                                        // For pickups the rule is reversed: the level must fall,
                                        // so an equal reading is refused when product was metered.
                                        if(parsedReading.Value == beforeReading)
                                        {
                                            var err_text = string.Format(AppResources.StickReadings_BeforeNotGreaterThanAfterTextFormat, parsedReading, beforeReading);
                                            await userPrompts.AlertAsync(err_text, AppResources.Global_Invalid);
                                        }
                                        else if (parsedReading > beforeReading)
                                        {
                                            var err_text = string.Format(AppResources.StickReadings_BeforeNotGreaterThanAfterTextFormat, parsedReading, beforeReading);
                                            await userPrompts.AlertAsync(err_text, AppResources.Global_Invalid);
                                        }
                                        else
                                            readingOk = true;
                                    }
                                    else
                                    {
                                        // With nothing pumped out, the pickup reading may stay
                                        // level but may not rise.
                                        if (parsedReading > beforeReading)
                                        {
                                            var err_text = string.Format(AppResources.StickReadings_BeforeNotGreaterThanAfterTextFormat, parsedReading, beforeReading);
                                            await userPrompts.AlertAsync(err_text, AppResources.Global_Invalid);
                                        }
                                        else
                                            readingOk = true;
                                    }
                                }
                            }

                            catch (Exception err_ex)
                            {
                                // Resetting the flag keeps an earlier valid pass from letting a
                                // later bad entry through.
                                readingOk = false;
                                await userPrompts.AlertAsync(AppResources.Global_InvalidNumberAlertText,
                                    AppResources.Global_Error);
                            }

                            // Both the OK button and a passing check are needed; a valid number
                            // entered and then cancelled still loops.
                            if (stickReading.Ok && readingOk)
                                break;
                            // Otherwise, we continue the loop and ask again
                        }
                        
                        // If no number was parsed, the after reading falls back to the before
                        // reading.
                        CurrentStickReading.AfterReadingDateTime = DateTime.Now;
                        CurrentStickReading.AfterReading =
                            parsedReading.GetValueOrDefault(CurrentStickReading.BeforeReading);
                        
                        // Save the stick reading
                        database.SaveStickReading(_detail.DetailRefId, CurrentStickReading);
                        
                        // Clear out stuff
                        CurrentStickReading = null;
                        // The reading is cleared after saving so the next asset does not reuse it.
                        stickReading = null;
                    }

                    // The post-fill form is required: a false result warns the user and shows the
                    // form again until it is completed.
                    bool formResult = true;
                    do
                    {
                        // Get the post-fill mobile form if there is one
                        (formResult, _) = await mobileFormsHelpers.ShowMobileForm(MobileFormHook.UnitFilling,
                            MobileFormCompletionSequence.After, _asset, true);

                        if (formResult == false)
                        {
                            await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_PostUnitFillEmptyFormAlertText, AppResources.Global_Warning,
                            AppResources.Global_Ok);
                        }
                    } while (false == formResult);
                    
                    // Finish zeroing out meter
                    var lastBegin = _beginningMeterReading ?? 0d;
                    // Missing meter readings are stored as 0 on the hosing record.
                    var lastEnd = _endingMeterReading ?? 0d;
                    
                    // The compartment last used wins over the currently selected one, so a fill
                    // that switched compartments is recorded against the one it drew from.
                    _currentWetHosing.Compartment = (_lastCompartment ?? _compartment)?.Compartment;
                    _currentWetHosing.BolNumber = BOL?.BOLNumber;
                    _currentWetHosing.BeginAmount = lastBegin;
                    _currentWetHosing.EndAmount = lastEnd;
                    // A manual entry is recorded whenever auto meters are off.
                    _currentWetHosing.IsManual = !UseAutoMeters;
                    
                    // Handle overfill
                    if (AssetTotal < 0)
                    {
                        // A negative total means the asset was overfilled; the adjustment happens
                        // only if a new fill with a positive quantity exists.
                        var lastFill = AssetFillingRecords.Where(f => f.IsNew)
                            .OrderByDescending(f => f.PumpOffTime).FirstOrDefault(f => f.Quantity > 0);
                        if (lastFill != null)
                        {
                            // Quantity is read before and after EndAmount is changed so the change
                            // on the last filled asset can be measured.
                            var origQty = LastAssetFilled.Quantity;
                            LastAssetFilled.EndAmount = lastEnd;
                            var newQty = LastAssetFilled.Quantity;
                            var lastFillRecord = LastAssetFilled.GetFillingRecord();
                            database.SaveAssetFillRecord(lastFillRecord, Detail.IsPickup);

                            // The negated change is the inventory adjustment; for example, a
                            // quantity going from 50 to 45 gives 5, rounded to one decimal before
                            // it is applied.
                            var diffQty = -(newQty - origQty);
                            var compartment = _lastCompartment ?? Compartment;
                            // The compartment inventory is only adjusted when compartments are
                            // required and one is known.
                            if (_requireCompartment && compartment != null)
                            {
                                compartment.Quantity = podHelpers.UpdateCompartmentInventory(ItemRefId,
                                    compartment.Compartment, Math.Round(diffQty, 1));

                                UpdateCompartmentBindings();
                            }
                        }
                    }

                    // Only a tank with a known capacity that received product is asked whether it
                    // is full; everything else is marked full at 100%.
                    if (CurrentAssetFillingRecord.IsTank && CurrentAsset.Capacity > 0 && CurrentAssetFillingRecord.Quantity > 0)
                    {
                        var afterResult = await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_IsTankFullConfirmText,
                            AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        // Answering No leaves PctFull as it was, which may then be captured below.
                        CurrentAssetFillingRecord.IsFull = afterResult;
                        if (afterResult)
                            CurrentAssetFillingRecord.PctFull = 1.0f;
                    }
                    else
                    {
                        CurrentAssetFillingRecord.IsFull = true;
                        CurrentAssetFillingRecord.PctFull = 1.0f;
                    }

                    // Check and see if we should capture the % full for a tank
                    if (!CurrentAssetFillingRecord.IsFull && _captureTankLevelWhenNotFull)
                    {
                        double? pctFull = default;
                        var pctFullSelected = false;
                        while (true)
                        {
                            var choices = new[]
                            {
                                "10%", "20%", "30%", "40%", "50%", "60%", "70%", "80%", "90%"
                            };
                            
                            // Cancel shows the sheet again, so a level must always be chosen
                            // before going on.
                            var result = await userDialogs.ActionSheetAsync(AppResources.MeteredDeliveryPage_TankLevelActionSheetTitle, AppResources.Global_Cancel, null, null, choices);
                            if (result == AppResources.Global_Cancel)
                            {
                                pctFullSelected = false;
                                continue;
                            }

                            // Each label maps to its fraction, such as "30%" to 0.3; any other
                            // returned string leaves pctFull null, so a level of 0 is recorded.
                            switch (result)
                            {
                                case var choice when choice == "10%":
                                    pctFull = 0.1;
                                    break;
                                case var choice when choice == "20%":
                                    pctFull = 0.2;
                                    break;
                                case var choice when choice == "30%":
                                    pctFull = 0.3;
                                    break;
                                case var choice when choice == "40%":
                                    pctFull = 0.4;
                                    break;
                                case var choice when choice == "50%":
                                    pctFull = 0.5;
                                    break;
                                case var choice when choice == "60%":
                                    pctFull = 0.6;
                                    break;
                                case var choice when choice == "70%":
                                    pctFull = 0.7;
                                    break;
                                case var choice when choice == "80%":
                                    pctFull = 0.8;
                                    break;
                                case var choice when choice == "90%":
                                    pctFull = 0.9;
                                    break;
                            }

                            pctFullSelected = true;
                            break;
                        }

                        if (pctFullSelected)
                        {
                            // The chosen level is stored as a TANK_LEVEL reading for the asset and
                            // also as the hosing's percent full.
                            _currentWetHosing.AssetReadings.Add(new AssetReading
                            {
                                AssetRefId = _asset.AssetRefId,
                                ReadingTime = DateTimeOffset.Now,
                                ReadingType = "TANK_LEVEL",
                                ReadingValue = pctFull.GetValueOrDefault()
                            });

                            _currentWetHosing.PctFull = Convert.ToSingle(pctFull.GetValueOrDefault());
                            pctFull = null;
                        }
                            
                    }

                    var logLevel = LogLevel.Notification;
                    // A manual fill is logged as a warning when a meter URL is configured, since a
                    // meter was available but not used.
                    if (!string.IsNullOrWhiteSpace(appSettings.MeterURL) && !UseAutoMeters)
                        logLevel = LogLevel.Warning;
                    
                    // The pump-off time is stamped here so that the audit text and the filling
                    // record share it.
                    _currentWetHosing.PumpOffTime = DateTime.Now;
                    // Deliveries are audited as filled from a compartment and pickups as pumped
                    // out into one; "MANUAL" and "Not Specified" stand in when no register or
                    // compartment is set.
                    if(!IsPickup)
                        database.CreateAuditRecord(
                            $"Asset on order '{_orderNumber}' with barcode '{_currentWetHosing.Barcode}' filled at '{_currentWetHosing.PumpOffTime}' with {_currentWetHosing.Quantity:F1}{_uom} of '{_productCode}' via register '{Register?.Name ?? "MANUAL"}' from compartment '{Compartment?.Compartment?? "Not Specified"}'",
                            AppConstants.g_AUDITTYPE_MOBILE, logLevel, _detail?.DetailRefId, typeof(OrderDetail).Name);
                    else
                        database.CreateAuditRecord(
                            $"Asset on order '{_orderNumber}' with barcode '{_currentWetHosing.Barcode}' pumped out at '{_currentWetHosing.PumpOffTime}' with {_currentWetHosing.Quantity:F1}{_uom} of '{_productCode}' via register '{Register?.Name ?? "MANUAL"}' into compartment '{Compartment?.Compartment?? "Not Specified"}'",
                            AppConstants.g_AUDITTYPE_MOBILE, logLevel, _detail?.DetailRefId, typeof(OrderDetail).Name);

                    // When no filling record can be built, the post-delivery steps are skipped but
                    // the method still succeeds and carries the meter value forward.
                    var fillingRecord = _currentWetHosing?.GetFillingRecord();
                    if (fillingRecord != null)
                    {
                        // We've recorded a delivery! Do our post-"asset has been delivered" steps
                        
                        // Grab last GPS for the asset
                        Position assetPosition = null;
                        // A failed location lookup is only logged; the fill continues without a
                        // position.
                        try
                        {
                            assetPosition = gpsManager.GetLastKnownLocation();
                        }
                        catch (Exception locex)
                        {
                            assetPosition = default;
                            instrumentation.Error("MeteredDeliveryViewModel.ResetForNextAsset: Could not get location for asset", locex, "MOBILE");
                        }
                        finally
                        {
                            // The finally block always sets coordinates, using 0 for latitude and
                            // longitude when no position was found.
                            fillingRecord.Latitude = assetPosition?.Latitude ?? 0;
                            fillingRecord.Longitude = assetPosition?.Longitude ?? 0;
                            
                            if (assetPosition != null)
                            {
                                // A GPS event is written only when a real position exists.
                                gpsManager.CreateGpsEvent(assetPosition, "CUSTOMER_ASSET_LOCATION",
                                    null, "AssetsEntity", fillingRecord.AssetRefId.Value, _orderNumber);
                            }
                        }

                        // Drop sales get an extra audit entry of their own.
                        if (fillingRecord.IsDropSale)
                        {
                            database.CreateAuditRecord($"Dropped {fillingRecord.Quantity:F1}{_detail?.Uom ?? ""} of {_detail?.ItemID}", "GRAVITY_DROP", LogLevel.Notification, _detail?.DetailRefId, typeof(OrderDetail).Name);
                            
                        }
                        
                        // The cleanup result supplies the final auto-meter values used just below.
                        var cleanupResult = await CleanupAssetDelivery();

                        // If we're doing auto-meters, we'll get the final values
                        if (UseAutoMeters)
                        {
                            // The end totalizer is never allowed below the begin totalizer; for
                            // example, a cleanup totalizer of 990 against a begin of 1000 stores
                            // 1000.
                            fillingRecord.EndTotalizer = Math.Max(cleanupResult.Totalizer, fillingRecord.BeginTotalizer);
                            fillingRecord.Quantity = Convert.ToDouble(cleanupResult.DeliveryTotal);
                            // FixupFillingRecord reports a discrepancy in Item1, with the quantity
                            // in Item2 and the totalizer span in Item3, and only a warning is
                            // logged.
                            var fixResult = fillingRecord.FixupFillingRecord();
                            if (fixResult.Item1)
                            {
                                instrumentation.Warn($"Unit Filling: Totalizer discrepancy on asset with barcode {fillingRecord.AssetBarcode}: Quantity={fixResult.Item2:F1}; Totalizers={fixResult.Item3:F1}", null, "TOTALIZER_DISCREPANCY", _detail.DetailRefId, nameof(OrderDetail));
                            }
                        }

                        // A photo is taken for a fill under 0.2 units in either direction, but
                        // only when the setting requires it.
                        if (_requirePhotoForZeroFill && Math.Abs(fillingRecord.Quantity) < 0.2)
                        {
                            await GetZeroFillAssetPhoto(fillingRecord);
                        }

                        // Save fill record
                        fillingRecord.Quantity = IsPickup
                            ? Math.Min(Math.Abs(fillingRecord.Quantity) * -1, 0)
                            : Math.Max(fillingRecord.Quantity, 0);
                        // The saved record is the one used from here on, and its totalizers and
                        // quantity are copied back onto the hosing.
                        var ret = database.SaveAssetFillRecord(fillingRecord, IsPickup);
                        _currentWetHosing.BeginTotalizer = ret.BeginTotalizer;
                        _currentWetHosing.EndTotalizer = ret.EndTotalizer;
                        _currentWetHosing.Quantity = ret.Quantity;

                        // Update inventory
                        var updateCompartment = _lastCompartment ?? _compartment;
                        if (updateCompartment != null)
                        {
                            instrumentation.Verbose($"Trying to update '{ItemDesc}' inventory in compartment '{updateCompartment.Compartment ?? "no compartment specified"}' on truck '{_deliveryVehicle.AssetID}'", AppConstants.g_AUDITTYPE_COMPARTMENT_INVENTORY_UPDATE, parentRefId: _detail.DetailRefId, parentType: nameof(OrderDetail));
                            // A compartment with no name or named as "Other" is skipped, so no
                            // inventory changes for it.
                            if ((updateCompartment?.Compartment ?? AppResources.Global_Other) != AppResources.Global_Other)
                            {
                                // The inventory changes by the negated quantity rounded to two
                                // places; a delivery of 25.456 gives -25.46 and a pickup of -30
                                // gives +30.
                                updateCompartment.Quantity = podHelpers.UpdateCompartmentInventory(
                                    ret.ItemRefId, updateCompartment.Compartment,
                                    Math.Round(ret.Quantity, 2) * -1, _detail.DetailRefId, typeof(OrderDetail).Name);
                                
                                // The record is saved again after the inventory update.
                                database.SaveAssetFillRecord(ret, IsPickup);
                                UpdateCompartmentBindings();
                            }
                        }
                        // The compartment override is cleared so the next asset falls back to the
                        // selected compartment.
                        _lastCompartment = null;
                        
                        // A full JSON copy of the saved record is kept in the audit trail.
                        database.CreateAuditRecord(JsonConvert.SerializeObject(ret), AppConstants.g_AUDITTYPE_ASSETFILL_AUDIT, LogLevel.Notification, _detail?.DetailRefId, typeof(OrderDetail).Name);
                        // The remaining backorder is the ordered quantity less all filling
                        // records, and never less than 0; for example, 100 ordered with 60 loaded
                        // leaves 40, 120 loaded leaves 0, and no records at all also gives 0.
                        var stillBackorderedThisDetail = 0d;
                        {
                            var ordered = _orderedQty;
                            var loadedThisDetail = AssetFillingRecords?.Sum(r => r.Quantity);

                            var slBoDetail = ordered - loadedThisDetail;
                            stillBackorderedThisDetail = Math.Max(stillBackorderedThisDetail, slBoDetail ?? 0);
                        }

                        // The backorder can only go down here; a higher computed value never
                        // raises it.
                        if (BackorderedQuantity > stillBackorderedThisDetail)
                        {
                            BackorderedQuantity = stillBackorderedThisDetail;
                        }

                        // The finished record moves to LastAssetFilled, which the overfill step of
                        // the next call adjusts.
                        LastAssetFilled = CurrentAssetFillingRecord;
                        CurrentAssetFillingRecord = null;
                        CurrentAsset = null;
                        Barcode = string.Empty;
                        try
                        {
                            // A meter failure during the reset marks scanning as allowed, raises
                            // the connection error handler and returns false before the meter
                            // value is carried forward.
                            ResetMeterService();
                        }
                        catch (MeterService.Models.Exceptions.MeterException)
                        {
                            // Safe to rescan
                            _isSafeToScan = true;
                            OnMeterConnectionError();
                            return false;
                        }
                    }

                    fillingRecord = null;
                }
                catch (NullReferenceException nrex)
                {
                    // Any null reference during the close-out is shown to the user and reported
                    // with context, and false is returned so the asset can be retried.
                    var errorContext = BuildErrorContext();
                    await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_ResetForNextAssetErrorText, AppResources.Global_Invalid);
                    instrumentation.ReportError(nrex, "MeteredDeliveryViewModel.ResetForNextAsset: Error resetting", errorContext, _detail.DetailRefId, typeof(OrderDetail).Name);
                    return false;
                }
            }

            // The next asset's starting meter value is this asset's ending value.
            MeterStartValue = MeterEndValue;
            return true;
        }
    }
}
