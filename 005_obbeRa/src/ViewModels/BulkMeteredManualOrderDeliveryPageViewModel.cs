/*
 * Drives a manual metered delivery, where the driver types meter readings into dialogs.
 * Initialization takes the register passed in navigation. The first new navigation asks whether
 * the meter was reset, or prompts for a starting reading, and sets both start and end values from
 * the answer. Each time the base class moves on to the next asset, ResetForNextAsset first prompts
 * for the ending reading and checks it against range, the start value, the preset and the asset's
 * fill limit. It stores the accepted value in MeterEndValue before calling the base. Finalizing
 * saves a manual sale number for new filling records when the trip's active asset requires one.
 */
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService.Models;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Relies on base-class state such as _detail, _isDropSale, _asset, CurrentAsset and the
    /// filling records; this class adds the manual reading prompts around that state.
    /// </summary>
    public class BulkMeteredManualOrderDeliveryPageViewModel : MeteredDeliveryViewModelBase
    {
        /// <summary>
        /// Backing field for the overridden Register property; changes go through SetProperty so
        /// RegisterName stays in step.
        /// </summary>
        private RegisterInfo _register;
        /// <summary>
        /// Set only once a starting value is accepted, either a confirmed reset or a parsed
        /// reading, so the start prompts run at most once per instance; a cancel or a drop sale
        /// leaves it false.
        /// </summary>
        private bool meterResetWarningDisplayed;

        public BulkMeteredManualOrderDeliveryPageViewModel(INavigationService navigationService, Prism.Events.IEventAggregator eventAggregator, IUserDialogs userDialogs, IUserPrompts userPrompts,
            IDeliveryDb database, IInstrumentation instrumentation, IPODHelpers podHelpers, IGpsManager gpsManager, IAppSettings appSettings, Prism.Services.IDeviceService deviceService,
            IDeliveryDataPreserver dataPreserver, Services.Interfaces.Orders.IOrderManager orderManager, IMobileFormsHelpers mobileFormsHelpers, global::XCT.Popups.Prism.IPopupService popupService,
            IPhotoCaptureHelpers photoHelpers, IMeterHelpers meterHelpers)
            : base(navigationService, eventAggregator, userDialogs, userPrompts, database, instrumentation, podHelpers, gpsManager, appSettings, deviceService,
                   dataPreserver, orderManager, mobileFormsHelpers, popupService, photoHelpers, meterHelpers)
        {
        }

        public override Task InitializeAsync(INavigationParameters parameters)
        {
            // ContinueWith runs after the base task completes in any state, including faulted, so
            // the register is read from the parameters even if base initialization fails; callers
            // await the continuation.
            return base.InitializeAsync(parameters).ContinueWith(task =>
            {
                // Leaves Register unchanged when the parameter is missing or is not a
                // RegisterInfo.
                if (parameters.TryGetValue("registerToUse", out RegisterInfo selectedRegister))
                    Register = selectedRegister;
            });
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a new navigation triggers the start prompts, so coming back to this page from
            // another one skips them.
            if (parameters.GetNavigationMode() == NavigationMode.New && !meterResetWarningDisplayed)
            {
                // Waits one second before checking _detail and showing any dialog; because this
                // method is async void, the navigation that called it does not wait for these
                // prompts.
                await Task.Delay(TimeSpan.FromSeconds(1));

                // Without a detail line there is nothing to deliver against, so an error is shown
                // and the page navigates back modally.
                if (_detail == null)
                {
                    await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_NavigationErrorMessage, AppResources.Global_Error);
                    await navigationService.GoBackAsync(useModalNavigation: true);
                    return;
                }

                bool goodValue = false;
                bool cancel = false;

                // Drop sales skip both prompts and start from zero.
                if (!_isDropSale)
                {
                    // Repeats until a start value is accepted or the driver cancels; an
                    // unparseable reading shows an alert and asks again.
                    do
                    {
                        var resetMeter = await userDialogs.ConfirmAsync(AppResources.ManualMeteredDeliveryPage_MeterResetConfirmText,
                                                                            AppResources.ManualMeteredDeliveryPage_MeterResetConfirmTitle,
                                                                            AppResources.Global_Yes,
                                                                            AppResources.Global_No);

                        // The answer is audited against the detail line before it is acted on, so
                        // both Yes and No are logged.
                        database.CreateAuditRecord($"Driver answered '{(resetMeter ? "Yes" : "No")}' when asked to confirm resetting the register before making a manual metered delivery",
                                                       AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, _detail.DetailRefId);

                        if (!resetMeter)
                        {
                            // No means the meter was not reset, so the driver must type its
                            // current reading, which becomes both the start and end value.
                            var promptResult = await userPrompts.PromptAsync(AppResources.ManualMeteredDeliveryPage_StartingMeterPromptText,
                                                                                    AppResources.ManualMeteredDeliveryPage_StartingMeterPromptTitle,
                                                                                    AppResources.Global_Ok,
                                                                                    AppResources.Global_Cancel,
                                                                                    AppResources.ManualMeteredDeliveryPage_StartingMeterPlaceholderText,
                                                                                    inputType: (int)Acr.UserDialogs.InputType.DecimalNumber);

                            if (promptResult.Ok)
                            {
                                // TryParse uses the current culture; for example, in a culture
                                // with a period as decimal separator, typing 1234.5 sets
                                // MeterStartValue and MeterEndValue to 1234.5.
                                if (double.TryParse(promptResult.Text, out double value))
                                {
                                    MeterStartValue = MeterEndValue = value;
                                    instrumentation.Info($"Manual Delivery started for product '{_detail.ItemID}' on order {_orderNumber} with starting meter value of {value:F1}", "MOBILE", _detail.OrderRefId, "Order");
                                    meterResetWarningDisplayed = true;
                                    goodValue = true;
                                }
                                else
                                {
                                    goodValue = false;
                                    await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertText,
                                                                      AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle);
                                }
                            }
                            else
                            {
                                // Cancel navigates back with the detail reference; continue in a
                                // do-while jumps to the condition, which cancel makes false, so
                                // the loop ends.
                                await navigationService.GoBackAsync(new NavigationParameters() { { "detailRefId", _detail.DetailRefId } }, true);
                                cancel = true;
                                continue;
                            }
                        }
                        else
                        {
                            // Yes means the register was reset, so the delivery starts at zero.
                            MeterStartValue = MeterEndValue = 0;
                            goodValue = true;
                            meterResetWarningDisplayed = true;
                        }

                        if (goodValue)
                            break;

                    }
                    while (!cancel);
                }
                else
                {
                    MeterStartValue = MeterEndValue = 0;
                }
            }
        }

        public override RegisterInfo Register
        {
            get => _register;
            // The callback runs only when the value actually changes and copies the register's
            // name, or null when the register is cleared.
            set => SetProperty(ref _register, value, () => RegisterName = _register?.Name);
        }

        /// <summary>
        /// Scanning a barcode is allowed only once no asset and no filling record are in progress.
        /// </summary>
        protected override bool CanScanBarcode => CurrentAsset == null && CurrentAssetFillingRecord == null;

        public override async Task FinalizeAndPrintMeterSession()
        {
            // Asks whether the trip's active asset needs a manual sale number; if not, nothing is
            // saved.
            if (podHelpers.ShouldGetManualMeterSaleNumber(database.GetTrip().ActiveTripAssetRefId))
            {
                // Only records flagged IsNew are converted, so the sale number is saved for this
                // session's new fills alone.
                var newFillingRecords = _assetFillingRecords.Where(r => r.IsNew).Select(r => r.GetFillingRecord()).ToList();

                if (newFillingRecords.Any())
                    await SaveManualSaleNumber(newFillingRecords);
            }
        }


        /// <summary>
        /// Prompts for the current asset's ending reading and hands over to the base reset only
        /// when the reading is accepted. Returns false when the driver cancels, declines a zero
        /// delivery, or a null reference is hit. When the preset was exceeded, it also saves the
        /// order detail after a successful base reset.
        /// </summary>
        protected override async Task<bool> ResetForNextAsset(bool force_complete = false, bool forceEndingValue = false)
        {
            // Starts true so that, with no current asset, the prompts are skipped and the base
            // reset still runs.
            bool goodValue = true;
            bool keepTrying = false;
            // Set when the session preset is exceeded; the detail is then saved after the base
            // reset succeeds.
            bool shouldClose = false;

            if (CurrentAsset != null)
            {
                try
                {
                    // Defaults to the start value, or to 0 when MeterStartValue is null.
                    double endValue = MeterStartValue ?? default;

                    // Repeats only while keepTrying is set; it starts false and is never cleared,
                    // so a declined zero delivery ends the loop on the first pass but prompts
                    // again after any earlier rejected reading.
                    do
                    {
                        goodValue = false;
                        var promptText = "";

                        if (!_isDropSale)
                        {
                            // Non-drop sales show the previous end reading in the message; drop
                            // sales use a fixed text.
                            promptText = string.Format(AppResources.ManualMeteredDeliveryPage_ReadMetersPromptTextFormat.UnescapeFormattingCharacters(), MeterEndValue ?? default);
                        }
                        else
                        {
                            promptText = AppResources.ManualMeteredDeliveryPage_DropSaleMeterReadingPromptText;
                        }

                        // The input is prefilled with the last end reading to one decimal, such as
                        // 1234.5, so the driver edits it instead of typing it from scratch.
                        var result = await userDialogs.PromptAsync(new PromptConfig { Message = promptText,
                                                                    Title = AppResources.MainPage_StartupRecovery_GetMeterReadingPromptPlaceholder,
                                                                    OkText = AppResources.Global_Go,
                                                                    CancelText = AppResources.Global_Cancel,
                                                                    Text = $"{MeterEndValue ?? default:F1}",
                                                                    InputType = Acr.UserDialogs.InputType.DecimalNumber });

                        if (result.Ok)
                        {
                            // An empty entry means nothing was dispensed; the end value falls back
                            // to the start value and is accepted only if the driver confirms.
                            if (string.IsNullOrEmpty(result.Text))
                            {
                                var confirmNoGallons = await userPrompts.ConfirmAsync(string.Format(AppResources.MeteredDeliveryPage_ZeroAssetGallonsConfirmTextFormat, _asset.AssetType),
                                                                                          AppResources.Global_Confirm,
                                                                                          AppResources.Global_Yes,
                                                                                          AppResources.Global_No);

                                database.CreateAuditRecord($"Driver answered '{(confirmNoGallons ? "Yes" : "No")}' when asked to confirm no product was dispensed into unit {_asset.AssetID}",
                                                               AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, _detail.DetailRefId);

                                endValue = MeterStartValue ?? default;
                                goodValue = confirmNoGallons;
                            }
                            else if (double.TryParse(result.Text, out endValue))
                            {
                                // Readings above 1,000,000 are rejected before any quantity is
                                // computed.
                                if (endValue > 1000000)
                                {
                                    goodValue = false;
                                    keepTrying = true;
                                    await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText,
                                                                      AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle);
                                    continue;
                                }

                                var tankCapacity = CurrentAsset?.Capacity ?? decimal.Zero;

                                // The quantity for this asset is end minus start; for example,
                                // start 1000.0 and end 1250.5 give 250.5. A reading below the
                                // start gives a negative total, which passes the next check and is
                                // caught by the less-than test.
                                var assetTotal = Convert.ToDecimal(endValue - (MeterStartValue ?? default));

                                // One reading may not put more than 80,000 units into a single
                                // asset.
                                if (assetTotal > 80000.0M)
                                {
                                    goodValue = false;
                                    keepTrying = true;
                                    await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText,
                                                                      AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle);
                                    continue;
                                }

                                var prevAssetTotal = Convert.ToDecimal(CurrentAssetFillingRecord?.PreviousFillQuantity ?? decimal.Zero);

                                var totalQuantity = assetTotal + prevAssetTotal;

                                // Allows one percent over capacity: with capacity 500, a previous
                                // fill of 100 and a new total of 410, the sum of 510 exceeds 505
                                // and counts as overfilled.
                                var overfilled = tankCapacity > 0 && totalQuantity > (tankCapacity * 1.01M);

                                if (endValue < (MeterStartValue ?? default))
                                {
                                    goodValue = false;
                                    keepTrying = true;
                                    await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_EnterMeterValueLessThanPreviousAlertText,
                                                                      AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle);
                                    continue;
                                }
                                else if (!IsPickup)
                                {
                                    // A null PresetAmount becomes double.MaxValue, so no limit
                                    // applies; for example, 900 already delivered plus 150 against
                                    // a preset of 1000 gives 1050 and triggers the alert.
                                    if ((TotalSessionQuantity + Convert.ToDouble(assetTotal)) > (PresetAmount ?? double.MaxValue))
                                    {
                                        await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_PresetExceededAlertTextFormat.UnescapeFormattingCharacters(),
                                                                                                                                                    _detail.OrderQty,
                                                                                                                                                    _detail.Uom,
                                                                                                                                                    _detail.ItemDesc),
                                                                              AppResources.MeteredDeliveryPage_PresetExceededAlertTitle);
                                        // Exceeding the preset still accepts the reading, but it
                                        // marks the session to be saved after the base reset.
                                        goodValue = true;
                                        keepTrying = false;
                                        database.CreateAuditRecord($"'Not to exceed' quantity of {_detail.OrderQty}{_detail.Uom} exceeded on line {_detail.LineNum} of order {_order.OrderNo}. " +
                                                                       $"Total Quantity delivered is {_assetFillingRecords.Sum(a => a.Quantity) + Convert.ToDouble(assetTotal):F1}", "PRESET_OVERFILL", Audit.LogLevel.Warning, _detail.DetailRefId);
                                        shouldClose = true;
                                    }

                                    // Allows two percent over the asset's maximum fill: with a
                                    // maximum of 500, only totals above 510 reach the fill-type
                                    // check.
                                    if (assetTotal > (_assetMaxFillAmount * 1.02m))
                                    {
                                        // Only the tank fill type alerts and audits the overfill;
                                        // other types accept the reading without a message, and in
                                        // both cases the reading stands.
                                        if (_maxFillType == "tank")
                                        {
                                            await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_AssetOverfillAlertTextFormat,
                                                                                                                                                      tankCapacity,
                                                                                                                                                      Detail.Uom,
                                                                                                                                                      CurrentAssetFillingRecord.PreviousFillQuantity,
                                                                                                                                                      assetTotal),
                                                                                              AppResources.MeteredDeliveryPage_AssetOverfilledAlertTitle);
                                            goodValue = true;
                                            keepTrying = false;
                                            database.CreateAuditRecord($"Asset with barcode {CurrentAsset.AssetBarcode ?? "'N/A'"} was overfilled. Capacity={tankCapacity:F1}; Current Fill Amount={assetTotal:F1}; Previous Total Fill Amount={prevAssetTotal:F1}", "OVERFILL", Audit.LogLevel.Warning, Detail?.DetailRefId);
                                        }
                                        else
                                        {
                                            goodValue = true;
                                        }
                                    }
                                    else
                                    {
                                        goodValue = true;
                                    }
                                }
                                else
                                {
                                    goodValue = true;
                                }
                            }
                            else
                            {
                                // Unparseable text shows an alert and sets keepTrying so the
                                // prompt appears again.
                                goodValue = false;
                                keepTrying = true;
                                await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertText,
                                                                  AppResources.ManualMeteredDeliveryPage_InvalidStartingMeterReadingAlertTitle);
                                continue;
                            }
                        }
                        else
                        {
                            // Cancelling the prompt abandons the reset without touching
                            // MeterEndValue.
                            return false;
                        }
                    }
                    while (goodValue == false && keepTrying);

                    // MeterEndValue changes only when a reading is accepted.
                    if (goodValue)
                        MeterEndValue = endValue;
                }
                catch (NullReferenceException)
                {
                    goodValue = false;
                }
            }

            if (goodValue)
            {
                // The base reset runs only after the reading is accepted, with the new
                // MeterEndValue already in place.
                var result = await base.ResetForNextAsset(force_complete, forceEndingValue);

                if (shouldClose)
                {
                    if (result)
                    {
                        // Reached only when the preset was exceeded and the base reset succeeded;
                        // the detail is saved before true is returned.
                        await SaveOrderDetail(false);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return result;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds nothing to the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
