/*
 * Readies a meter register before an order line is opened for a metered delivery, and handles the
 * case where the meter cannot be reached. PrepareRegisterForLine reads the register status and
 * shift total. It refuses the line when a delivery is already running on another calibration, when
 * more than 2.5 is already recorded, or when the switch is not in run. In recovery it closes the
 * earlier meter session, and it finishes by setting the preset amount. Meter failures go to
 * OnMeterConnectionError, which offers a retry or manual mode and reopens the selected line
 * through TapActionAsync. The initialTotalizer field carries a baseline across calls and is
 * cleared whenever the line is refused for a running delivery.
 */
using MvvmHelpers;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Components.Extensions;
using obbeRa.Resources;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using Acr.UserDialogs;
using MeterService.Models;
using MeterService.Models.Exceptions;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        #region Private methods

        /// <summary>
        /// Returns true only when every check passes and the preset is written. Refusals, null
        /// status and exceptions all return false, so the caller should not open the line then.
        /// </summary>
        private async Task<bool> PrepareRegisterForLine(RegisterInfo register, OrderDetail detail, bool isRecovery, double? presetAmount)
        {
            try
            {
                var registerStatus = await meterService.GetRegisterStatus(register.RegisterNumber);

                // A null status is handled like a connection fault. The driver's choice there may
                // already reopen the line, but this call still returns false.
                if (registerStatus == null)
                {
                    await OnMeterConnectionError();
                    return false;
                }

                // 255 is the default calibration passed to GetShiftTotal. With UseAllCalibrations
                // set and CalibrationNumber "3", it becomes 3. With "abc" or "300", TryParse fails
                // and leaves 0 in the out value, so it is set back to 255.
                byte calibration = byte.MaxValue;

                if (tripAsset.UseAllCalibrations.GetValueOrDefault() && !byte.TryParse(detail.CalibrationNumber, out calibration))
                    calibration = byte.MaxValue;

                var shiftTotal = await meterService.GetShiftTotal(register.RegisterNumber, calibration);

                // Delivery already running on another calibration
                if (shiftTotal.Item2 && registerStatus.ActiveDelivery && !registerStatus.CurrentProduct.EndsWith($"({detail.CalibrationNumber})"))
                {
                    // The loading dialog is hidden before each alert so the alert is shown on its
                    // own.
                    userDialogs.HideLoading();
                    await userPrompts.AlertAsync(AppResources.Meters_PendingDeliveryResetAlertText.UnescapeFormattingCharacters(), AppResources.Meters_ResetRequiredAlertTitle);

                    database.CreateAuditRecord(
                        $"Pump and Print already started on register '{register.Name}' attempting to set calibration",
                        AppConstants.g_AUDITTYPE_MOBILE,
                        LogLevel.Warning,
                        _order.OrderRefId,
                        "Order"
                    );

                    // Clearing the baseline makes the next successful attempt capture a fresh
                    // shift total.
                    initialTotalizer = null;
                    return false;
                }

                // The baseline is taken only once, while the flag from GetShiftTotal is false.
                // Later calls keep the first value until it is cleared.
                if (!shiftTotal.Item2 && !initialTotalizer.HasValue)
                    initialTotalizer = shiftTotal.Item1;

                // This refusal writes no audit record and leaves initialTotalizer as it is.
                if (!registerStatus.InRunPosition)
                {
                    userDialogs.HideLoading();
                    await userPrompts.AlertAsync(AppResources.Meters_TurnSwitchToRun, AppResources.Meters_TurnToRunAlertText);
                    return false;
                }

                if (registerStatus.ActiveDelivery)
                {
                    var grossTotal = await meterService.GetCurrentGrossTotal(register.RegisterNumber);

                    // For example, a gross total of 3.0 refuses the line. A total of 1.2 lets it
                    // open but raises a VALVE_LEAK event. A total of 0 passes with nothing logged.
                    if (grossTotal > 2.5m)
                    {
                        userDialogs.HideLoading();
                        await userPrompts.AlertAsync(AppResources.Meters_PendingDeliveryResetAlertText.UnescapeFormattingCharacters(), AppResources.Meters_ResetRequiredAlertTitle);

                        database.CreateAuditRecord(
                            $"Pump and Print already started on register '{register.Name}' attempting to open order detail",
                            AppConstants.g_AUDITTYPE_MOBILE,
                            LogLevel.Warning,
                            _order.OrderRefId,
                            "Order"
                        );

                        initialTotalizer = null;
                        return false;
                    }

                    if (grossTotal > 0)
                    {
                        // The F1 format shows one decimal, so 1.24 appears as 1.2. A null
                        // tripAsset is reported as "N/A".
                        podHelpers.CreateEventMessage(
                            "VALVE_LEAK",
                            $"A delivery was already started for line {detail.ItemDesc} on order {_order.OrderNo} via meter {register.Name} installed on truck {tripAsset?.AssetID ?? "N/A"} with a small amount of product already recorded ({grossTotal:F1})",
                            DateTime.Now,
                            DateTime.Now,
                            _order.OrderRefId,
                            detail.DetailRefId
                        );
                    }
                }
                else if (isRecovery)
                {
                    // Close the previous meter session for fills that have no meter sale yet
                    var unsentFills = detail.AssetFillingRecords.Where(a => !a.MeterSaleNumber.HasValue).ToList();
                    // Recovery runs only when no delivery is active on the register. It uses the
                    // meter's last sale to close the session for the fills that still lack a sale
                    // number.
                    var lastSale = await meterHelpers.GetLastMeterSaleInfo(register.RegisterNumber);

                    await meterHelpers.CloseMeterSession(register, lastSale, detail.DetailRefId, unsentFills);

                    // The fills are reloaded from the database so the detail reflects what was
                    // stored once the session was closed.
                    detail.AssetFillingRecords = database.GetAssetFills(detail.DetailRefId);
                }

                // A null presetAmount is sent as a preset of 0.
                await meterService.SetPresetAmount(register.RegisterNumber, Convert.ToDecimal(presetAmount.GetValueOrDefault()));
            }
            catch (MeterException)
            {
                await OnMeterConnectionError();
                return false;
            }
            catch (Exception ex)
            {
                database.SaveLog($"Error attempting to get register status: {ex}", obbeRa.Models.DataModel.Log.LogLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the driver how to continue after a meter fault. The choices depend on
        /// requireAuthForManualDelivery, and every answer is audited. A successful choice reopens
        /// the selected line through TapActionAsync.
        /// </summary>
        private async Task OnMeterConnectionError()
        {
            bool result = true;

            // Unless manual delivery is disabled, Manual is the confirm button, so a true result
            // means the driver chose manual.
            if (requireAuthForManualDelivery != TriStateSettingsPreferences.Disabled)
            {
                result = await userPrompts
                    .ConfirmAsync(
                        AppResources.Meters_ConnectionErrorAlertText,
                        AppResources.Meters_ConnectionErrorAlertTitle,
                        AppResources.Global_Manual,
                        AppResources.Global_TryAgain
                    );

                database.CreateAuditRecord(
                    $"Driver answered '{(result ? "Go Manual" : "Try Again")}' when asked what to do after a connection fault when trying to get the list of available registers before opening a line item", 
                    AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, 
                    LogLevel.Info, 
                    _order.OrderRefId,
                    "Order"
                );

                if (result)
                {                    
                    // With no selected line there is nothing to reopen, so choosing manual then
                    // has no effect.
                    if (_selectedOrderDetail != null)
                    {
                        bool pinValidatedForManual = true;
                        
                        // If PIN is required for manual mode
                        if (requireAuthForManualDelivery == TriStateSettingsPreferences.Required)
                        {
                            var promptResult = await userPrompts.PromptAsync(
                                AppResources.Global_ManualModePromptMessage,
                                AppResources.Global_EnterPIN,
                                AppResources.Global_ManualModePromptTitle,
                                AppResources.Global_Cancel,
                                AppResources.Global_PinNumber,
                                (int)InputType.Number);

                            // When a PIN is required, manual mode stays off by default. Cancelling
                            // the prompt, entering an empty PIN or entering an invalid one all
                            // leave it off.
                            pinValidatedForManual = false;

                            if (promptResult.Ok)
                            {
                                var PIN = promptResult.Text.Trim();

                                using (var loading = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}..."))
                                {
                                    // An empty or whitespace-only PIN is never sent for checking,
                                    // but it still produces the invalid-PIN alert.
                                    if (!string.IsNullOrEmpty(PIN))
                                        pinValidatedForManual = await podHelpers.IsResetPINValid(PIN, "manual");

                                    if (!pinValidatedForManual)
                                    {
                                        // The loading indicator is hidden before the alert, while
                                        // it is still inside the using block.
                                        loading.Hide();
                                        await userPrompts.AlertAsync(AppResources.Global_ManualModeInvalidPinMessage, AppResources.Global_InvalidPIN);                                        
                                    }
                                }
                            }                      
                        }

                        if (pinValidatedForManual)
                        {
                            // Manual mode is turned off here before the line is reopened, so the
                            // reopened line will not use the meters.
                            UseAutoMeters = false; //Force manual mode 
                            userDialogs.Toast(AppResources.Global_ManualModeEnabled, TimeSpan.FromSeconds(4));

                            await TapActionAsync(_selectedOrderDetail.Detail, true, false);
                        }                        
                    }
                }
                else
                {                    
                    // Try Again reconnects first and reopens the line only when ConnectToMeters
                    // reports success. If the reconnect fails, no further prompt is shown from
                    // here.
                    var registers = await ConnectToMeters();

                    if (registers && _selectedOrderDetail != null)
                        await TapActionAsync(_selectedOrderDetail.Detail, false, false);
                }
            }
            else
            {
                // Manual mode is not allowed, only offer to try again
                result = await userPrompts
                    .ConfirmAsync(
                        AppResources.Meters_ConnectionErrorNoManualAlertText,
                        AppResources.Meters_ConnectionErrorAlertTitle,
                        AppResources.Global_TryAgain,
                        AppResources.Global_Cancel
                    );
                // In this branch the confirm button is Try Again, so the audit labels are the
                // reverse of those in the manual branch.
                database.CreateAuditRecord(
                    $"Driver answered '{(result ? "Try Again" : "Cancel")}' when asked what to do after a connection fault when trying to get the list of available registers before opening a line item", 
                    AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, 
                    LogLevel.Info, 
                    _order.OrderRefId,
                    "Order"
                );

                // Cancel ends the flow and leaves the line unopened.
                if (result)
                {
                    var registers = await ConnectToMeters();                    

                    if (registers && _selectedOrderDetail != null)
                        await TapActionAsync(_selectedOrderDetail.Detail, false, false);
                }
            }
        }

        #endregion
    }
}
