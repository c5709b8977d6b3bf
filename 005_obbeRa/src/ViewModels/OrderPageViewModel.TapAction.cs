/*
 * Handles a tap on an order line. If the order has not started, it asks the driver to start it and
 * starts it. It then sorts the line into a delivery type, applies bill-of-lading rules to bulk
 * lines and opens the matching delivery page as a modal. For auto-metered bulk lines it also
 * finds, picks and prepares a meter register. It shares state with the rest of the partial class
 * (_order, _canSelectItem, _selectedRegister, initialTotalizer, _safeToScan); _canSelectItem is
 * set back to true on the cancel and failure exits so another line can be tapped.
 */
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService.Models;
using MvvmHelpers.Commands;
using Plugin.Connectivity.Abstractions;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        /// <summary>
        /// manual and isDropSale only matter for bulk metered lines. manual forces the manual
        /// register page, and isDropSale skips register selection on that page and is passed on as
        /// "dropSale".
        /// </summary>
        async Task TapActionAsync(OrderDetail item, bool manual, bool isDropSale)
        {
            // The outer try covers the start-order phase and any exception the inner catch itself
            // raises. Its report uses null-safe fallbacks because item or _order may be what
            // failed.
            try
            {
                instrumentation.Info($"order '{Order.OrderNo}'; item '{item.HarmonizedProductCode}' selected", AppConstants.g_AUDITTYPE_MOBILE, _order.OrderRefId, "Order");

                // An order that has not started must be confirmed, pass orderManager.CanStartStop
                // and be started before any line can open; each refusal or failure ends the tap
                // here.
                if (IsNotStarted)
                {

                    var confirmStart = await userPrompts.ConfirmAsync(
                        AppResources.OrderPage_OrderNotStartedConfirmText.UnescapeFormattingCharacters(), 
                        AppResources.OrderPage_StartOrderConfirmTitle,
                        AppResources.Global_Yes,
                        AppResources.Global_No);

                    if (!confirmStart)
                    {
                        _canSelectItem = true;
                        return;
                    }

                    var canStartStop = await orderManager.CanStartStop(_order, _sequenceEta);

                    if (!canStartStop)
                    {
                        _canSelectItem = true;
                        return;
                    }

                    // The loading dialog is passed into StartOrder so that method can work with it
                    // while the order starts; the using block disposes it on every path out.
                    using (var d = userDialogs.Loading($"{AppResources.OrderPage_StartingOrder}..."))
                    {
                        var startOrder = await (orderManager.StartOrder(_order, d));

                        if (!startOrder)
                        {
                            // The loading dialog is hidden first so it does not stay on screen
                            // over the error alert.
                            d.Hide();
                        
                            await userPrompts.AlertAsync(AppResources.OrderPage_StartOrderErrorAlertText,
                                AppResources.Global_Error,
                                AppResources.Global_Ok);

                            _canSelectItem = true;
                            return;
                        }
                    }
                }

                // No delivery page opens for an order that is already complete.
                if (_order.IsComplete)
                    return;

                // The inner try covers classification, BOL handling and navigation. Its catch
                // reports failures as an "Edit Order Detail" navigation error.
                try
                {
                    OrderType orderType = OrderType.Packaged;

                    bool canMeterVehicle = meterHelpers.GetIsVehicleMetered(null);

                    var isTank = podHelpers.IsStickReadingRequiredForTankAssets(_order.CustomerRefId);

                    bool isSerializedPackagedItem = podHelpers.IsProductSerializedPackaged(item.ItemGroupName);

                    bool allowNewDeliveries = true;

                    // The order of these checks sets precedence. A bulk line on a metered vehicle
                    // is BulkMetered even on a transport trip. Example: a bulk pickup on a
                    // transport trip with an unmetered vehicle fails the Transport test (pickup)
                    // and becomes BulkNonMetered. A non-bulk line that is not serialized stays
                    // Packaged.
                    if (item.IsBulk && canMeterVehicle)
                    {
                        orderType = OrderType.BulkMetered;
                    }
                    else if (item.IsBulk && _isTransport && !item.IsPickup)
                    {
                        orderType = OrderType.Transport;
                    }
                    else if (item.IsBulk)
                    {
                        orderType = OrderType.BulkNonMetered;
                    }
                    else if (!item.IsBulk && isSerializedPackagedItem)
                    {
                        orderType = OrderType.SerializedPackaged;
                    }

                    database.CreateAuditRecord($"Order line '{item.LineNum}' for product '{item.HarmonizedProductCode}' in order '{_order.OrderNo}' opened", AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Information, _order.OrderRefId, "Order");

                    // A BOL is required when podHelpers says so for the trip's active asset and
                    // the product group, and always on a transport trip.
                    _requireBol = podHelpers.IsBOLRequired(database.GetTrip().ActiveTripAssetRefId, item.ItemGroupName);
                    _requireBol = (_requireBol || _isTransport);

                    // BOL rules apply only to the three bulk order types; packaged lines skip
                    // them.
                    if (_requireBol && (orderType == OrderType.BulkMetered || orderType == OrderType.BulkNonMetered || orderType == OrderType.Transport))
                    {
                        var bols = database.GetBolNumbers(item.ItemRefId, item.IsPickup);

                        if (!item.IsPickup)
                        {
                            // "NOBOL" entries are placeholders and do not count as real BOLs, so a
                            // list holding only "NOBOL" entries is treated like an empty one.
                            if (!bols.Any(b => b.BOLNumber != "NOBOL"))
                            {
                                // A transport delivery cannot go ahead without a real BOL; other
                                // bulk deliveries can, if the driver accepts.
                                if (orderType == OrderType.Transport)
                                {
                                    await userPrompts.AlertAsync(AppResources.OrderPage_TransportNoBOLAlertText,
                                        AppResources.MeteredDeliveryPage_NoBOLsConfirmTitle);
                                    _canSelectItem = true;
                                    return;
                                }

                                bool accept = await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_NoBOLsConfirmText,
                                    AppResources.MeteredDeliveryPage_NoBOLsConfirmTitle,
                                    AppResources.Global_Yes,
                                    AppResources.Global_No);

                                if (!accept)
                                {
                                    _canSelectItem = true;
                                    return;
                                }

                                var language = database.GetPreferenceValue<string>(AppConstants.g_BOL_KEYBOARD_TYPE_PREFERENCE_KEY, AppConstants.g_BOL_KEYBOARD_TYPE_DEFAULT_VALUE);
                                string entry = "NOBOL";

                                // The keyboard preference decides the BOL prompt's input type:
                                // "alpha" gives a text keyboard and any other value a numeric one.
                                var keyboard = (language == "alpha") ? InputType.Default : InputType.Number;
                                var response = await userPrompts.PromptAsync(AppResources.MeteredDeliveryPage_HaveBolPromptText, AppResources.MainPage_T2T_HaveBolConfirmTitle, AppResources.Global_Next, AppResources.Global_Cancel, "NOBOL", (int)keyboard);
                                // Cancel, or a blank or whitespace answer, leaves entry as
                                // "NOBOL".
                                if (response.Ok)
                                {
                                    var t = (response.Text ?? "").Trim();
                                    if (!string.IsNullOrWhiteSpace(t))
                                        entry = t;
                                }

                                // 99999 is the remaining quantity used when no real BOL was typed,
                                // when the quantity prompt is cancelled, or when the answer does
                                // not parse. Example: BOL "A1" with answer "abc" keeps 99999,
                                // while "250" gives 250.
                                double remainingQty = 99999;
                                if (entry != "NOBOL")
                                {
                                    response = await userPrompts.PromptAsync(AppResources.MeteredDeliveryPage_BolRemainingQuantityPromptText, AppResources.MeteredDeliveryPage_BolRemainingQuantityPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel, "0", (int)InputType.DecimalNumber);
                                    var qty = response.Ok ? (response.Text ?? "").Trim() : "99999";
                                    if (double.TryParse(qty, out var rq))
                                        remainingQty = rq;
                                }

                                // BOL inventory is written only when the item had no BOL entries
                                // at all. If it already held only "NOBOL" entries, nothing new is
                                // stored, though the audit record below is still written.
                                if (!bols.Any())
                                {
                                    podHelpers.UpdateBolInventory(item.ItemRefId, entry, remainingQty);
                                }

                                database.CreateAuditRecord($"NOBOL Delivery for item {item.ItemID} on order {_order.OrderNo}. BOL={entry}", "NOBOL_DELIVERY", Models.DataModel.Audit.LogLevel.Information, item.DetailRefId, "OrderDetail");
                                entry = null;
                            }
                        }
                        else
                        {
                            // A pickup with no BOLs gets a generated BOL number, built from the
                            // current tick count, with a quantity of 0 so the line can proceed.
                            if (!bols.Any())
                            {
                                podHelpers.UpdateBolInventory(item.ItemRefId, DateTime.Now.Ticks.ToString(), 0, null);
                            }
                        }
                        bols = null;
                    }

                    double? presetAmount = null;
                    NavigationParameters parameters = null;
                    INavigationResult result = null;

                    // The loading indicator shown here is hidden on successful navigation, in the
                    // catch, or before the metered-line exits.
                    await userDialogs.ShowLoadingWithDelay($"{AppResources.Global_Loading}...");

                    parameters = new NavigationParameters();
                    parameters.Add("orderDetail", item);
                    parameters.Add("orderNumber", _order.OrderNumberDisplay);
                    parameters.Add("customerRefId", _order.CustomerRefId);
                    parameters.Add("isCod", _order.IsRequiredCod);
                    // A null Rtd counts as DateTime.MinValue, so an order with no Rtd is editable
                    // whenever orderMinDate is later than that.
                    parameters.Add("canEdit", (_order.Rtd ?? DateTime.MinValue) < orderMinDate);

                    switch (orderType)
                    {
                        case OrderType.Packaged:

                            result = await navigationService.NavigateAsync("NavigationPage/PackagedOrderDeliveryPage", parameters, useModalNavigation: true);

                            // Only a successful navigation hides the loading indicator here. A
                            // failed result is rethrown after the switch, and the catch hides it.
                            if (result.Success)
                            {
                                userDialogs.HideLoading();
                            }
                            break;

                        case OrderType.SerializedPackaged:

                            result = await navigationService.NavigateAsync("NavigationPage/SerializedPackagedOrderDeliveryPage", parameters, useModalNavigation: true);

                            if (result.Success)
                            {
                                userDialogs.HideLoading();
                            }
                            break;

                        case OrderType.BulkNonMetered:

                            result = await navigationService.NavigateAsync("NavigationPage/BulkNonMeteredOrderDeliveryPage", parameters, useModalNavigation: true);

                            if (result.Success)
                            {
                                userDialogs.HideLoading();
                            }
                            break;

                        case OrderType.Transport:

                            parameters.Add("allowNewDeliveries", allowNewDeliveries);

                            result = await navigationService.NavigateAsync("NavigationPage/TransportOrderDeliveryPage", parameters, useModalNavigation: true);

                            if (result.Success)
                            {
                                userDialogs.HideLoading();
                            }
                            break;

                        case OrderType.BulkMetered:

                            // A manual tap never uses auto meters, whatever the UseAutoMeters
                            // setting says.
                            if (!manual)
                            {
                                parameters.Add("useAutoMeters", UseAutoMeters);
                            }
                            else
                            {
                                parameters.Add("useAutoMeters", false);
                            }

                            parameters.Add("allowNewDeliveries", allowNewDeliveries);

                            parameters.Add("dropSale", isDropSale);

                            // The preset comes from the order detail list. A not-to-exceed line
                            // with no preset cannot be delivered, so the tap ends without opening
                            // a page.
                            presetAmount = await ResolveQuantityPresetFromOrderDetailListAsync(item);

                            if (!presetAmount.HasValue && item.NotToExceed)
                            {
                                userDialogs.HideLoading();
                                _canSelectItem = true;
                                return;
                            }

                            if (presetAmount.HasValue)
                                parameters.Add("presetAmount", presetAmount);

                            parameters.Add("compartment", _compartment);

                            // The auto-meter path needs a specific register. A register already
                            // held in _selectedRegister is used as is, and the discovery, audit
                            // and preparation steps below are skipped for it.
                            if (UseAutoMeters && !manual)
                            {
                                userDialogs.HideLoading();

                                RegisterInfo register = _selectedRegister;

                                if (_selectedRegister == null)
                                {
                                    var registers = await GetConnectedRegisters();

                                    if (registers != null && registers.Count > 0)
                                    {
                                        // With one connected register it is picked without asking
                                        // the driver.
                                        if (registers.Count == 1)
                                        {
                                            register = registers[0];
                                        }
                                        else
                                        {
                                            var selectedText = await SelectRegister(registers.Select(r => r.StringWithProduct));

                                            if (selectedText == AppResources.Global_Cancel)
                                            {
                                                userDialogs.HideLoading();
                                                _canSelectItem = true;
                                                return;
                                            }

                                            // The register number is read from the selected text:
                                            // the first non-empty line, its last space-separated
                                            // token and the surrounding parentheses removed.
                                            // Example: "Tank A (3)" on the first line gives "3",
                                            // which matches RegisterNumber 3.
                                            var data = (selectedText.Split('\n', StringSplitOptions.RemoveEmptyEntries)[0]);
                                            var lcr = data.Split(" ").Last().TrimStart('(').TrimEnd(')');

                                            if (byte.TryParse(lcr, out byte lcrNumber))
                                                register = registers.FirstOrDefault(r => r.RegisterNumber == lcrNumber);
                                        }

                                        // Reached when the text did not parse as a byte or no
                                        // connected register has that number.
                                        if (register == null)
                                        {
                                            _canSelectItem = true;
                                            userDialogs.HideLoading();
                                            await userPrompts.AlertAsync(AppResources.Meters_RegisterSelectionErrorAlertText,
                                                AppResources.Global_Error,
                                                AppResources.Global_Ok);

                                            return;
                                        }

                                        database.CreateAuditRecord($"Driver selected register '{register.Name}' (lcr#: {register.RegisterNumber}) when opening line {item.LineNum} on order {Order.OrderNo} to deliver product {item.ItemDesc}", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Information, item.DetailRefId, "OrderDetail");

                                        using (var d = userDialogs.Loading($"{AppResources.Meters_CheckingRegisterStatusLoadingText}..."))
                                        {
                                            // The register must be prepared for this line, using
                                            // the recovery flag and any preset, before the metered
                                            // page opens; a false result ends the tap.
                                            if (await PrepareRegisterForLine(register, item, _isRecovery, presetAmount) == false)
                                            {
                                                _canSelectItem = true;
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no connected registers an auto-metered delivery
                                        // cannot start, so the tap ends and only an
                                        // instrumentation entry is written, with no alert.
                                        _canSelectItem = true;
                                        instrumentation.Info($"Could not find any registers for order '{_order.OrderNo}'", AppConstants.g_AUDITTYPE_METER_ACTIONS, _order.OrderRefId, "Order");
                                        return;
                                    }
                                }

                                parameters.Add("registerToUse", register);

                                // initialTotalizer is passed on only when it holds a value. It is
                                // cleared after a successful navigation so the next line does not
                                // reuse it.
                                if (initialTotalizer.HasValue)
                                    parameters.Add("initialTotalizer", initialTotalizer.Value);

                                // The loading indicator is shown again because it was hidden
                                // before register selection and preparation.
                                await userDialogs.ShowLoadingWithDelay($"{AppResources.Global_Loading}...");

                                result = await navigationService.NavigateAsync("NavigationPage/BulkMeteredOrderDeliveryPage", parameters, useModalNavigation: true);

                                register = null;
                            }
                            else
                            {
                                // A drop sale opens the manual page without a register; otherwise
                                // the driver picks from the manual registers.
                                if (!isDropSale)
                                {
                                    var registers = await GetManualRegisters();

                                    var selectedText = await SelectRegister(registers.Select(r => r.StringWithProduct));

                                    if (selectedText == AppResources.Global_Cancel)
                                    {
                                        userDialogs.HideLoading();
                                        _canSelectItem = true;
                                        return;
                                    }

                                    // If the selected text does not give a register number, the
                                    // register falls back to _selectedRegister, which may be null.
                                    // A parsed number with no matching register gives null.
                                    var selectedRegister = _selectedRegister;
                                    var data = (selectedText.Split('\n', StringSplitOptions.RemoveEmptyEntries)[0]);
                                    var lcr = data.Split(" ").Last().TrimStart('(').TrimEnd(')');

                                    if (byte.TryParse(lcr, out byte lcrNumber))
                                        selectedRegister = registers.FirstOrDefault(r => r.RegisterNumber == lcrNumber);

                                    parameters.Add("registerToUse", selectedRegister);
                                    registers = null;
                                }

                                result = await navigationService.NavigateAsync("NavigationPage/BulkMeteredManualOrderDeliveryPage", parameters, useModalNavigation: true);
                            }
                            break;
                    }
                    presetAmount = null;

                    // A failed navigation is rethrown so the inner catch handles it like any other
                    // error.
                    if(!result.Success)
                    {
                        throw result.Exception;
                    }

                    // After a successful open, the stored totalizer is cleared and _safeToScan is
                    // set to false. _canSelectItem is not set back here.
                    initialTotalizer = null;
                    _safeToScan = false;
                    parameters = null;
                }
                catch (Exception ex)
                {
                    // Any loading indicator still showing is hidden before the error alert
                    // appears.
                    userDialogs.HideLoading();

                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "Edit Order Detail", ex.Message), AppResources.Global_Error); ;

                    instrumentation.ReportError(ex, "Error opening Edit Order Detail", BuildErrorContext(), _order.OrderRefId, "Order");

                    // Selection is re-enabled so the driver can tap a line again after the error.
                    _canSelectItem = true;
                }
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();

                // Fallback text and Guid.Empty let the report and alert be written even when item
                // or _order is null.
                instrumentation.ReportError(ex, $"There was an error opening item {item?.ItemID ?? "NO_ITEM"} on order {_order?.OrderNo ?? "NO_ORDER"}", BuildErrorContext(), _order?.OrderRefId ?? Guid.Empty, "Order");

                await userPrompts.AlertAsync(string.Format(AppResources.OrderPage_ItemOpenErrorAlertTextFormat, item?.ItemID ?? "NO_ITEM", _order?.OrderNo ?? "NO_ORDER"), AppResources.Global_Error);

                _canSelectItem = true;
            }
        }
    }
}
