/*
 * Handles the order page's user actions: item taps, manual and gravity-drop deliveries, opening
 * the customer's files page, barcode scans, and forwarding order-detail events to their task-based
 * handlers. The shared flag _canSelectItem gates item and manual taps, so a second tap is ignored
 * until it is set back to true. The tap paths end in TapActionAsync, and item and manual taps
 * first store the chosen row in _selectedOrderDetail. Barcode scans act only while an order is
 * loaded and _safeToScan is true.
 */
using obbeRa.Models.DataModel;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using obbeRa.Resources;
using BarcodeScanning.Components;
using Acr.UserDialogs;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        //--------------------------------------------------------------------------------------

        async void ItemTapped(OrderDetailViewModel obj)
        {
            // Closing the gate before anything is awaited makes rapid repeated taps drop out here
            // instead of starting a second TapActionAsync.
            if (!_canSelectItem)
                return;

            _canSelectItem = false;

            if (obj == null)
                return;

            var selectedDetail = obj;
            _selectedOrderDetail = selectedDetail;

            // manual and isDropSale both false mark this as the normal tap path, as opposed to the
            // manual and gravity handlers below.
            await TapActionAsync(selectedDetail.Detail, manual: false, isDropSale: false);
        }

        private async void ShowFilesAndImagesHandler()
        {
            // The page is opened for the order's customer, not the order itself: it receives the
            // customer ref id, the fixed type "Customer" and the account number.
            var navResult = await navigationService.NavigateAsync(
              "EntityFilesPage",
              new Prism.Navigation.NavigationParameters()
                {
                    { "parentRefId", _order.CustomerRefId },
                    { "parentType", "Customer" },
                    { "parentNumber", _order.CustAccountNo }
                },
                useModalNavigation: false,
                animated: true);

            if (!navResult.Success)
            {
                // A failed navigation is only reported to the user, with the exception message
                // inserted into the generic navigation error text.
                await userPrompts
                  .AlertAsync(
                    message: string.Format(AppResources.Global_GenericNavigationErrorFormat, "files page", navResult.Exception.Message),
                    title: AppResources.Global_NavigationErrorTitle);

                return;
            }
        }

        private async void GravityActionHandler(OrderDetailViewModel obj)
        {
            // This path neither checks the selection gate nor records _selectedOrderDetail; after
            // a Yes it runs the tap as manual and as a drop sale.
            var confirmed = await userPrompts
              .ConfirmAsync(
                message: AppResources.OrderPage_GravityDropConfirmText,
                title: AppResources.Global_Confirm,
                okText: AppResources.Global_Yes,
                cancelText: AppResources.Global_No);

            if (confirmed)
                await TapActionAsync(obj.Detail, true, true);
        }


        private async void ManualActionHandler(OrderDetailViewModel obj)
        {
            if (!_canSelectItem)
                return;

            _canSelectItem = false;
            // Stays false for Disallow, for a cancelled or rejected PIN, and for any setting value
            // not listed in the switch.
            bool authorized = false;

            switch (requireAuthForManualDelivery)
            {
                case TriStateSettingsPreferences.Disallow:
                    await userPrompts
                      .AlertAsync(
                        message: AppResources.Global_ManualModeUnauthorizedMessage,
                        title: AppResources.Global_Unauthorized);
                    authorized = false;
                    break;
                case TriStateSettingsPreferences.AllowNotification:
                    authorized = true;
                    break;
                case TriStateSettingsPreferences.RequestPIN:
                    var rslt = await userPrompts
                      .PromptAsync(
                        AppResources.Global_ManualModePromptMessage,
                        AppResources.Global_EnterPIN, AppResources.Global_ManualModePromptTitle,
                        AppResources.Global_Cancel,
                        AppResources.Global_PinNumber, 3);

                    // A cancelled prompt skips the PIN check, so authorized stays false.
                    if (rslt.Ok)
                    {
                        var pinTmp = rslt.Text.Trim();
                        using (var loader = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true, null))
                        {
                            if (string.IsNullOrEmpty(pinTmp) || !(await podHelpers.IsResetPINValid(pinTmp, "manual")))
                            {
                                // The loading overlay is hidden before the invalid-PIN alert is
                                // shown, rather than when the using block disposes it after the
                                // alert.
                                loader.Hide();
                                await userPrompts
                          .AlertAsync(
                            message: AppResources.Global_ManualModeInvalidPinMessage,
                            title: AppResources.Global_InvalidPIN);
                            }
                            else
                                authorized = true;
                        }
                    }
                    break;
            }

            // Success shows a 4-second toast and runs the tap as manual without drop sale; any
            // failure reopens the gate so the user can tap again.
            if (authorized)
            {
                userDialogs.Toast(AppResources.Global_ManualModeEnabled, TimeSpan.FromSeconds(4));

                _selectedOrderDetail = obj;
                await TapActionAsync(obj.Detail, true, false);
            }
            else
                _canSelectItem = true;

        }

        /// <summary>
        /// These async void wrappers only await the matching task-based handler; a caller cannot
        /// await them.
        /// </summary>
        async void OrderDetailUpdated(OrderDetail obj)
        {
            await OnOrderDetailUpdated(obj);
        }

        async void SplitDeliveryEvent(OrderDetail obj)
        {
            await HandleSplitDeliveryEvent(obj);
        }

        async void SubstituteDeliveryEvent(OrderDetail obj)
        {
            await SubstituteComponent(obj);
        }

        async void AutoSplitDeliveryEvent(List<OrderDetail> obj)
        {
            await HandleAutoSplitDeliveryEvent(obj);
        }

        async void FormsCommand(OrderDetailViewModel obj)
        {
            await HandleFormsCommand(obj);
        }

        private async void BarCodeScanner_OnBarcodeScanned(object sender, BarcodeEventArgs obj)
        {
            if (_order != null && _safeToScan)
            {
                // Strips any trailing carriage returns and line feeds from the scan, so
                // "12345\r\n" becomes "12345" before it is logged and looked up.
                var sanitizedBarcode = obj.Barcode.TrimEnd('\r', '\n');
                instrumentation.Info($"Product barcode '{sanitizedBarcode}' scanned", category: AppConstants.g_AUDITTYPE_MOBILE, parentRefId: _order.OrderRefId, parentType: "Order");
                await BarcodeTappedCommandHandler(sanitizedBarcode);
            }
        }
    }
}
