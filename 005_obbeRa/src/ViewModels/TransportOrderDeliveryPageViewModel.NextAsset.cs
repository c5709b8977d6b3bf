/*
 * Runs the per-asset steps of a transport delivery: it starts a fill when a scanned asset passes
 * the geofence check, closes the fill out with an optional stick reading, and opens the photo or
 * file pages for the current asset. AssetBarcodeProcessed sets CurrentAsset and adds a new
 * wet-hosing record to AssetFillingRecords. ResetForNextAsset later looks for new records for
 * CurrentAsset to decide whether to ask for an ending reading, then clears CurrentAsset and the
 * reading fields, so a second call finds no asset and skips the reading step. TakePhotos and
 * ViewFiles read CurrentAsset directly, so an asset must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator;
using obbeRa.Components;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Extensions;
using Prism.AppModel;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Unity.Resolution;
using obbeRa.Components.Extensions;

namespace obbeRa.ViewModels
{
    public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        /// <summary>
        /// Closes out the current asset and clears the entry fields so the next scan starts fresh.
        /// When forceEndingValue is set and the current asset has a new fill record, it first
        /// records a stick reading. Returns false only when that step throws a
        /// NullReferenceException or finds a before reading that is not a number, and in that
        /// case the fields are left as they were.
        /// </summary>
        private async Task<bool> ResetForNextAsset(bool forceEndingValue = false)
        {
            // The reading step runs only when the caller asks for it, an asset is set, and at
            // least one new (unsaved) fill record matches that asset's AssetRefId; otherwise it
            // goes straight to the reset.
            if (forceEndingValue
                && CurrentAsset != null && AssetFillingRecords.Any(a => a.IsNew && a.AssetRefId == CurrentAsset.AssetRefId))
            {
                try
                {
                    // check to see if we want to prompt user to provide ending reading
                    double? afterReadingValue = null;
                    // This flag stays false until a prompt answer passes the checks below.
                    var afterReadingValid = false;
                    // A before reading that is not a number throws here, before the ending
                    // reading is asked for.
                    BeforeReading = GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction));

                    // The ending reading is asked for only when the last fill moved some quantity;
                    // with zero, AfterReading falls back to BeforeReading.
                    if (LastAssetFilled.Quantity > 0)
                    {
                        // The loop ends only on OK with a valid value, so Cancel brings the prompt
                        // back instead of leaving.
                        while (true)
                        {
                            var response = await userPrompts.PromptAsync(
                                AppResources.MeteredDeliveryPage_AfterStickReadingPromptText,
                                AppResources.MeteredDeliveryPage_AfterStickReadingPromptTitle,
                                AppResources.Global_Ok,
                                AppResources.Global_Cancel,
                                placeholder: AppResources.MeteredDeliveryPage_AfterStickReadingPlaceholderText);

                            try
                            {
                                // delivered quantity should be non zero
                                afterReadingValue = response.Text.ParseDoubleFromString();

                                // Inside this inner try, a bad before reading is caught by the
                                // general catch below and the prompt repeats; it does not reach
                                // the outer FormatException handler.
                                BeforeReading = GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction));

                                // Sums the quantities of new records for the last filled asset's
                                // AssetId and this item. The null-conditional operators yield null
                                // when AssetFillingRecords is null, and the next line turns that
                                // into 0.
                                var expectedQuantityDeliveredThisAsset = AssetFillingRecords?.Where(a =>
                                                    a.IsNew
                                                    && a.AssetId == LastAssetFilled.AssetId
                                                    && a.ItemRefId.Equals(_itemRefId)
                                                    )?.Sum(a => a.Quantity);
                                expectedQuantityDeliveredThisAsset = expectedQuantityDeliveredThisAsset ?? 0;

                                if (expectedQuantityDeliveredThisAsset > 0)
                                {
                                    // The values are compared as decimals, so an equal after
                                    // reading is rejected when fuel was delivered. For example,
                                    // before 12.5 and after 12.5 fails, while after 12.75 passes.
                                    if ((decimal)afterReadingValue.Value == (decimal)BeforeReading)
                                    {
                                        var message = string.Format(AppResources.StickReadingPage_Validation_BeforeNotLess,
                                            afterReadingValue,
                                            BeforeReading);
                                        await userPrompts.AlertAsync(message, AppResources.Global_Invalid);
                                    }
                                    else if (afterReadingValue < BeforeReading)
                                    {
                                        var message = string.Format(AppResources.StickReadingPage_Validation_BeforeNotLess,
                                            afterReadingValue,
                                            BeforeReading);
                                        await userPrompts.AlertAsync(message, AppResources.Global_Invalid);
                                    }
                                    else
                                    {
                                        afterReadingValid = true;
                                    }
                                }
                                else if (afterReadingValue < BeforeReading)
                                {
                                    var message = string.Format(AppResources.StickReadingPage_Validation_AfterNotLess,
                                        afterReadingValue,
                                        BeforeReading);
                                    await userPrompts.AlertAsync(message, AppResources.Global_Invalid);
                                }
                                else
                                {
                                    afterReadingValid = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any parse or formatting failure shows the invalid-number alert
                                // and leaves the loop running.
                                afterReadingValid = false;
                                await userPrompts.AlertAsync(AppResources.Global_InvalidNumberAlertText, AppResources.Global_Error);
                            }
                            if (response.Ok && afterReadingValid)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // there is no delivered quantity, no reason to capture a reading value
                        afterReadingValue = null;
                    }

                    // The span starts at the last fill's pump-on time and ends now.
                    BeforeReadingDate = LastAssetFilled.PumpOnTime;
                    AfterReadingDate = DateTime.Now;
                    // A null after value (no delivered quantity) records a reading with after
                    // equal to before.
                    AfterReading = afterReadingValue ?? BeforeReading;

                    // The reading and date properties are all set before this record is built.
                    var newData = GetStickReading();

                    // save new stick reading
                    database.SaveStickReading(Detail.DetailRefId, newData);

                    // The record is saved to the database first, then kept in the in-memory list.
                    _stickReadings.Add(newData);
                }
                catch (NullReferenceException ex)
                {
                    // A null anywhere in the step, for example LastAssetFilled, lands here; the
                    // alert and error report run, and the method returns false before the reset.
                    var context = BuildErrorContext();

                    await userPrompts.AlertAsync(
                        AppResources.MeteredDeliveryPage_ResetForNextAssetErrorText, 
                        AppResources.Global_Invalid);

                    instrumentation.ReportError(ex, 
                        "MeteredDeliveryViewModel.ResetForNextAsset: Error resetting",
                        context,
                        _detail.DetailRefId,
                        "OrderDetail");
                    return false;
                }
                catch (FormatException)
                {
                    // Only the before-reading parse above the loop can reach this handler, because
                    // the loop catches its own exceptions.
                    await userPrompts.AlertAsync(AppResources.StickReadingPage_Validation_BeforeNotNumber, AppResources.Global_Invalid);
                    return false;
                }
            }

            // reset all data to initial values to prep for next asset             
            WaterReading = 0;
            // The before reading goes back to zero, with the string form set to match.
            BeforeReading = 0;
            BeforeReadingString = "0";
            BeforeFraction = null;

            Water = false;

            // Clearing CurrentAsset also stops a later forced call from repeating the reading
            // step.
            CurrentAsset = null;
            Barcode = String.Empty;

            return true;
        }

        private async Task AssetBarcodeProcessed(Asset asset)
        {
            // A failed geofence test calls OnBarcodeProcessed and returns, leaving CurrentAsset
            // and the fill lists unchanged.
            var testResult = await orderManager.TestGeoFenceForAssetFill(_order, asset.AssetBarcode, showWarning: true);
            
            if (!testResult.Ok)
            {
                OnBarcodeProcessed();
                return;
            }

            CurrentAsset = asset;
            _fuelingStartTime = DateTime.Now;

            // The record is built from the _asset field and _detail, with the start time shared by
            // the view model below.
            var assetFilling = new AssetFillingRecord
            {
                OrderDetailRefId = _detail.DetailRefId,
                AssetRefId = _asset.AssetRefId,
                ItemRefId = _detail.ItemRefId,
                StartTime = _fuelingStartTime
            };

            // Unity supplies the new record to the view model's constructor parameter named
            // assetFill.
            var wetHosingVm = App.IocContainer.Resolve<WetHosingViewModel>(
                new ParameterOverride("assetFill", assetFilling));

            wetHosingVm.Barcode = _asset.AssetBarcode;
            wetHosingVm.AssetId = _asset.AssetID;
            wetHosingVm.UnitNumber = _asset.TagID;
            wetHosingVm.AssetRefId = _asset.AssetRefId;
            wetHosingVm.Description = _asset.Description;

            // A manual fill starts with no duration: pump on and pump off are both the start time.
            wetHosingVm.IsManual = true;
            wetHosingVm.PumpOnTime = _fuelingStartTime;
            wetHosingVm.PumpOffTime = _fuelingStartTime;

            // With no compartment selected, compartment "1" is used.
            wetHosingVm.Compartment = Compartment?.Compartment ?? "1";
            wetHosingVm.BolNumber = BOL?.BOLNumber;
            // The asset type is compared case-insensitively, so "TANK" counts as a tank; a null
            // type is treated as "vehicle", so the fill is not a tank.
            wetHosingVm.IsTank = (_asset.AssetType ?? "vehicle").ToLowerInvariant() == "tank";
            wetHosingVm.IsDropSale = _isDropSale;

            // Begin and end both take the beginning meter reading, or 0 when there is none, so the
            // fill starts at zero quantity.
            wetHosingVm.BeginAmount = _beginningMeterReading.GetValueOrDefault(0);
            wetHosingVm.EndAmount = _beginningMeterReading.GetValueOrDefault(0);
            wetHosingVm.IsNew = true;
            wetHosingVm.IsTransport = true;

            // The asset's earlier filled total comes from the database.
            var fillQuantity = database.GetTotalAssetFilledQuantity(_asset.AssetRefId);
            wetHosingVm.PreviousFillQuantity = fillQuantity;

            // After this assignment, _currentWetHosing is added to the fill list and _barcode is
            // recorded as a previous fill; CalculateMaxAssetFillInfo runs after both lists are
            // updated.
            CurrentAssetFillingRecord = wetHosingVm;

            AssetFillingRecords.Add(_currentWetHosing);
            _previousAssetFills.Add(_barcode);

            CalculateMaxAssetFillInfo();
        }

        private async void TakePhotos()
        {
            // Opens the photo page for CurrentAsset, passing its ref id, the asset parent type
            // constant and its AssetID; CurrentAsset must be set.
            var navResult = await navigationService.NavigateAsync("PhotoPage",
                new NavigationParameters
                {
                    { "parentRefId", CurrentAsset.AssetRefId },
                    { "parentType", Photo.PARENT_TYPE_ASSET},
                    { "parentNumber", CurrentAsset.AssetID }
                });

            // A failed navigation shows the exception message from the navigation result.
            if (!navResult.Success)
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "take photos page", navResult.Exception.Message),
                    AppResources.Global_NavigationErrorTitle);
        }

        private async void ViewFiles()
        {
            // Opens the files page for CurrentAsset without modal navigation, using the literal
            // parent type "Asset".
            var navResult = await navigationService.NavigateAsync("EntityFilesPage",
                new NavigationParameters
                {
                    { "parentRefId", CurrentAsset.AssetRefId },
                    { "parentType", "Asset"},
                    { "parentNumber", CurrentAsset.AssetID }
                }, useModalNavigation: false);

            // As with photos, a failure shows the navigation exception message.
            if (!navResult.Success)
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "files page", navResult.Exception.Message),
                    AppResources.Global_NavigationErrorTitle);
        }
    }
}
