/*
 * Handles a barcode entered during a metered delivery and, when it names a usable asset, starts a
 * new asset fill for it. The order is fixed: a geofence test, barcode validation, a "before"
 * mobile form, and then building the fill record. After that come notes, opening a delivery
 * session, asset readings and meter preparation. Finally the code either navigates to the stick
 * reading page or starts the auto meters. Every early exit calls OnBarcodeProcessed, and the fill
 * branch reads the `_asset` field rather than the `asset` parameter. All records are snapshotted
 * to the data preserver at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Models.ViewModels.DataPreservation;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using solneRen.MobileForms.Models;
using MeterService;
using MeterService.Models;
using Newtonsoft.Json;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.SfNumericTextBox.XForms;
using Unity;
using Unity.Resolution;
using Xamarin.Essentials;
using Xamarin.Forms;
using XCT.Popups.Prism;
using ZXing;
using Acr.UserDialogs;



namespace obbeRa.ViewModels
{
    /// <summary>
    /// Derive from this class to create a view model that uses meters during the delivery.
    /// </summary>
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        #region Service Methods

        public async Task CheckBarcodeAsync(string barcode, BarcodeEntryMethod entryMethod, Asset asset = null)
        {
            // The geofence warning is shown only while GeofenceWarnings is at most 1. For example,
            // a count of 2 runs the test with no warning shown.
            var testResult = await orderManager.TestGeoFenceForAssetFill(_order, barcode, showWarning: _order.GeofenceWarnings <= 1);

            if (!testResult.Ok)
            {
                // A failed geofence test ends processing here, before any validation or form is
                // shown.
                OnBarcodeProcessed();
                return;
            }

            // Item1 says the barcode can be filled. Item2 is only read in the final else-if, where
            // it decides whether OnBarcodeProcessed is still called.
            var result = await IsBarcodeValid(barcode, entryMethod, asset);

            var barcodeIsValidOrFromCustomerAssetsTable = result.Item1;

            if (barcodeIsValidOrFromCustomerAssetsTable)
            {
                // The asset's "Before" mobile form runs ahead of any fill. If it does not complete
                // (Item1 false), the current asset is cleared and the barcode is abandoned.
                var detection = await mobileFormsHelpers.ShowMobileForm(MobileFormHook.Asset, MobileFormCompletionSequence.Before, CurrentAsset);

                if (!detection.Item1)
                {
                    CurrentAsset = null;
                    OnBarcodeProcessed();
                    return;
                }
            }

            // `asset` will be populated if it's a new asset leg, and is a customer-owned asset. 
            // You can also do new asset leg with compatible legacy assets, but those will not be populated
            // with `Asset` objects right away.
            if (barcodeIsValidOrFromCustomerAssetsTable && _asset is not null)
            {
                // This single timestamp becomes the record's StartTime and both pump times, so on
                // time and off time start out equal.
                _fuelingStartTime = DateTime.Now;

                var assetId = _asset.AssetID;
                var unitNumber = _asset.TagID;
                var description = _asset.Description;
                // The "transient" check ignores case. Such assets get their identifier from the
                // user instead of the asset row.
                var isOnlyAssetID = string.Equals(_asset.AssetType, "transient", StringComparison.OrdinalIgnoreCase);

                if (isOnlyAssetID)
                {
                    var popupResult = await popupService.ShowPopupAsync("TransientAssetIdPopup");

                    // If the popup fails or returns no "unitId", nothing has been created yet, so
                    // clearing CurrentAsset is enough to abort.
                    if (popupResult.Exception is not null)
                    { 
                        CurrentAsset = null;
                        OnBarcodeProcessed();
                        return;
                    }

                    if (!popupResult.Parameters.TryGetValue("unitId", out string newAssetId))
                    {
                        CurrentAsset = null;
                        OnBarcodeProcessed();
                        return;
                    }

                    // The typed unit ID replaces the asset ID, unit number and description alike.
                    assetId = newAssetId;
                    unitNumber = newAssetId;
                    description = newAssetId;
                    AssetId = assetId;
                }

                // The filling record is passed as the "assetFill" constructor argument.
                // MeterNumber falls back to 0 when no register is selected.
                var wetHosing = App.IocContainer.Resolve<WetHosingViewModel>(
                    new ResolverOverride[]
                    {
                        new ParameterOverride("assetFill", new AssetFillingRecord
                        {
                            OrderDetailRefId = _detail.DetailRefId,
                            AssetRefId = _asset.AssetRefId,
                            ItemRefId = _detail.ItemRefId,
                            StartTime = _fuelingStartTime,
                            Capacity = _asset.Capacity,
                            MeterNumber = Register?.RegisterNumber ?? 0
                        })
                    });

                wetHosing.Barcode = barcode;
                wetHosing.AssetId = assetId;
                wetHosing.UnitNumber = unitNumber;
                wetHosing.AssetRefId = _asset.AssetRefId;
                wetHosing.Description = description;
                wetHosing.IsManual = !UseAutoMeters;
                wetHosing.PumpOnTime = _fuelingStartTime;
                wetHosing.PumpOffTime = _fuelingStartTime;
                // With no compartment chosen, the fill is booked to compartment "1".
                wetHosing.Compartment = Compartment?.Compartment ?? "1";
                wetHosing.BolNumber = BOL?.BOLNumber;
                // A null AssetType is treated as "vehicle", so only an explicit "tank" (any case)
                // sets IsTank.
                wetHosing.IsTank = (_asset.AssetType ?? "vehicle").Equals("tank", StringComparison.OrdinalIgnoreCase);
                wetHosing.IsDropSale = _isDropSale;
                // Begin and end amounts both start at the beginning meter reading. For example, a
                // reading of 1500 gives 1500/1500, a zero fill, until the meters report.
                wetHosing.BeginAmount = _beginningMeterReading.GetValueOrDefault();
                wetHosing.EndAmount = _beginningMeterReading.GetValueOrDefault();
                wetHosing.IsNew = true;
                wetHosing.PreviousFillQuantity = decimal.Zero;
                // Only Scanner and Camera count as scanned; every other entry method leaves
                // WasScanned false.
                wetHosing.WasScanned = entryMethod == BarcodeEntryMethod.Scanner || entryMethod == BarcodeEntryMethod.Camera;

                if (!isOnlyAssetID) 
                {
                    // Transient assets keep a previous fill quantity of zero, because their typed
                    // ID has no stored history.
                    var total = database.GetTotalAssetFilledQuantity(_asset.AssetRefId);
                    wetHosing.PreviousFillQuantity = total;
                }
                
                if (!string.IsNullOrEmpty(_asset.Notes))
                {
                    await userPrompts.AlertAsync(_asset.Notes, AppResources.Global_Notes);
                }
                
                // A delivery session is opened only for the first new fill. If any record is
                // already marked IsNew, the session is assumed open.
                if (!AssetFillingRecords.Any(f => f.IsNew))
                {
                    await OpenDeliverySession();
                }
                
                CurrentAssetFillingRecord = wetHosing;
                // The list receives `_currentWetHosing` right after the CurrentAssetFillingRecord
                // property is assigned, so these two lines must stay in this order.
                AssetFillingRecords.Add(_currentWetHosing);

                if (!isOnlyAssetID)
                {
                    // Transient fills are not added to the previous-fills list.
                    _previousAssetFills.Add(_barcode);
                }
                
                // Max-fill information is recalculated after the new record joins the list, so it
                // includes that record.
                CalculateMaxAssetFillInfo();

                if (_assetReadingRequired)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    var readingTypes = (_asset.ValidAssetReadings ?? string.Empty).Split('|').Where(arg => !string.IsNullOrWhiteSpace(arg));

                    foreach (var readingType in readingTypes)
                    {
                        // A reading type already captured for this asset in any existing fill
                        // record is not asked for again.
                        if (_assetFillingRecords.Any(f => f.AssetRefId == _asset.AssetRefId && f.AssetReadings.Any(r => r.ReadingType == readingType)))
                            continue;

                        // The prompt title uses the master reading's display name when one matches
                        // the type (ignoring case), otherwise the raw type code.
                        var validReading = _masterAssetReadings?.FirstOrDefault(r => r.ReadingTypeValue.Equals(readingType, StringComparison.OrdinalIgnoreCase));
                        var name = validReading?.ReadingTypeName ?? readingType;

                        PromptResult promptResult = null;
                        var hadValidInput = false;

                        // Cancel does not end the loop: the prompt repeats until OK is pressed
                        // with text that parses as a double. For example, "12.5" is accepted and
                        // "abc" re-prompts.
                        do
                        {
                            promptResult = await userDialogs.PromptAsync(new PromptConfig
                            {
                                Message = string.Format(AppResources.MeteredDeliveryPage_AssetReadingPromptTextFormat, name, _currentWetHosing.Barcode),
                                Title = name,
                                OkText = AppResources.Global_Ok,
                                CancelText = AppResources.Global_Cancel,
                                Placeholder = readingType,
                                InputType = InputType.DecimalNumber
                            });

                            if (promptResult.Ok && double.TryParse(promptResult.Text, out var doubleValue)) 
                                hadValidInput = true;

                        } while (!promptResult.Ok || !hadValidInput);

                        // The text is converted again here. It already passed double.TryParse in
                        // the loop, so the conversion has a valid number to read.
                        _currentWetHosing.AssetReadings.Add(new AssetReading
                        {
                            AssetRefId = _asset.AssetRefId,
                            ReadingTime = DateTimeOffset.Now,
                            ReadingType = readingType,
                            ReadingValue = Convert.ToDouble(promptResult.Text)
                        });
                    }
                }

                var currentRecord = CurrentAssetFillingRecord;
                // The begin totalizer comes from meter preparation and is stored on the record
                // that was just made current.
                currentRecord.BeginTotalizer = await PrepareMetersToStartDelivery();

                // Tanks go through the stick reading page when the preference is Optional or
                // Required. In that case auto meters are not started by this method.
                if (_currentWetHosing.IsTank &&
                    (_stickReadingPreference == TriStateSettingsPreferences.Optional ||
                     _stickReadingPreference == TriStateSettingsPreferences.Required))
                {
                    var stickReading = new StickReading(_detail.DetailRefId);
                    var nav = new NavigationParameters
                    {
                        { "stickReading", stickReading },
                        { "tankId", _asset.AssetID },
                        { "tankDescription", _asset.Description },
                        { "isBelowGround", _asset.IsBelowGround },
                        { "tankShape", _asset.TankShape },
                        { "preference", _stickReadingPreference },
                        { "isPickup", IsPickup },
                        {
                            "state",
                            StickReadingStates.Before
                        }
                    };

                    var navigationResult = await navigationService.NavigateAsync(nameof(StickReadingPage), nav, false, true);
                    // A navigation failure is reported to the user and logged, but the fill record
                    // stays in place and the method continues to the data snapshot.
                    if (!navigationResult.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "stick reading page", navigationResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                        instrumentation.Verbose(string.Format("Could not open stick reading page: {0}", navigationResult.Exception));
                    }
                }
                else
                {
                    await StartAutoMeters();
                }

                // The current Compartment and BOL values are written onto every preserved record,
                // not only the new one.
                dataPreserver.UpdateWetHosingData(AssetFillingRecords.ToList().ConvertAll(input => new WetHosingDataPreserver
                {
                    AssetFill = input.GetFillingRecord(),
                    IsNew = input.IsNew,
                    IsManual = input.IsManual,
                    BeginAmount = input.BeginAmount,
                    EndAmount = input.EndAmount,
                    AssetReadings = input.AssetReadings,
                    Compartment = Compartment?.Compartment,
                    BOLNumber = BOL?.BOLNumber
                }));
            }
            else if (!barcodeIsValidOrFromCustomerAssetsTable && !result.Item2)
            {
                // Invalid barcodes get OnBarcodeProcessed here only when Item2 is false. When
                // Item2 is true, the method ends without calling it.
                OnBarcodeProcessed();
            }
        }

        #endregion Service Methods
    }
}
