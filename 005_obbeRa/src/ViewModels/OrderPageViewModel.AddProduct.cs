/*
 * Adds products to the current order and marks its lines delivered. AddProductCommandExecute
 * stores the chosen product, asks whether a non-service item is a pickup, then keeps prompting for
 * a quantity until a number is entered or the prompt is cancelled. It then builds, saves and
 * audits an OrderDetail and refreshes the page, and can reopen the product search through
 * AddNonPresetProductCommandExecute. ResolveQuantityPresetFromOrderDetailListAsync works out how
 * much of a not-to-exceed line is left to deliver. MarkAllItemsAsDeliveredCommandExecute starts an
 * unstarted order after confirmation and then delivers every detail as ordered, all acting on the
 * shared _order/Order, tripAsset and UseAutoMeters state.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using Xamarin.Forms;
using Prism.Navigation;

using obbeRa.Models.DataModel;
using obbeRa.ViewModels;
using Prism;
using obbeRa.Components.Extensions;
using Acr.UserDialogs;
using Xamarin.Essentials;
using obbeRa.Services.Interfaces;
using Prism.Services;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Resources;
using MeterService.Models;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        public async Task AddNonPresetProductCommandExecute()
        {
            // Navigation carries the order's CustomerRefId as the only parameter; a failed result
            // is reported to the user with its exception message and logged.
            var navResult = await navigationService.NavigateAsync("ProductSearchPage", new NavigationParameters {
                {"customerRefId", _order.CustomerRefId },
            });
            if (!navResult.Success)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "product search page", navResult.Exception.Message),
                                             AppResources.Global_NavigationErrorTitle);
                instrumentation.Verbose($"Could not navigate to product search page: {navResult.Exception}");
            }
        }

        public async Task AddProductCommandExecute(ProductDTO product)
        {
            if(product != null)
            {
                // The product is saved before any prompt, so it stays stored even when the
                // quantity prompt is later cancelled.
                database.SaveItem(product);

                // Created once before the loop, so retries after unparseable input reuse the same
                // DetailRefId, and only the pass that succeeds uses it.
                Guid orderdetailRefId = Guid.NewGuid();

                bool success = false;
                bool cancelled = false;

                // Repeats while the quantity cannot be parsed; ends on a saved detail or on
                // cancel. The pickup question is asked again on each pass.
                do
                {
                    bool useLoop = false;

                    // Service items skip the pickup question, so useLoop stays false and they are
                    // always treated as an ordered quantity.
                    if (!database.IsServiceItem(product.ItemGroupName))
                    {
                        bool pickupConfirm = await userPrompts.ConfirmAsync(AppResources.OrderPage_AddProduct_PickupConfirmText,
                                                                            AppResources.OrderPage_AddProduct_PickupConfirmTitle,
                                                                            AppResources.OrderPage_AddProduct_PickupConfirm_OkText,
                                                                            AppResources.OrderPage_AddProduct_PickupConfirm_CancelText);
                        useLoop = pickupConfirm;
                    }
                    var prompt = new PromptConfig
                    {
                        Placeholder = AppResources.Global_Amount,
                        Text = "0",
                        InputType = Acr.UserDialogs.InputType.DecimalNumber,
                        OkText = AppResources.Global_Save,
                        CancelText = AppResources.Global_Cancel
                    };

                    // useLoop marks a pickup here, and the prompt's message and title change to
                    // match.
                    if (!useLoop)
                    {
                        prompt.Message = string.Format(AppResources.OrderPage_AddProduct_OrderQuantityPromptMessageFormat, product.ResolvedProductName, _order.CustName);
                        prompt.Title = AppResources.Global_Quantity;
                    }
                    else
                    {
                        prompt.Message = string.Format(AppResources.OrderPage_AddProduct_PickupQuantityPromptMessageFormat, product.ResolvedProductName);
                        prompt.Title = AppResources.OrderPage_AddProduct_PickupQuantityPromptTitle;
                    }

                    var profileRes = await userDialogs.PromptAsync(prompt);

                    if (profileRes.Ok)
                    {
                        // Text that does not parse as a double in the current culture, such as an
                        // empty string, shows the invalid alert and sends the loop round again.
                        if (double.TryParse(profileRes.Text, out double orderedQuantity))
                        {
                            bool isBulk = database.IsBulkItem(product.Uom);

                            // A pickup is stored as a negative quantity: entering 5 gives -5.
                            if (useLoop)
                                orderedQuantity *= -1;

                            OrderDetail _detail = new OrderDetail
                            {
                                DetailRefId = orderdetailRefId,
                                OrderRefId = this.Order.OrderRefId,
                                ItemRefId = product.ItemRefId,
                                ItemID = product.ItemId,
                                ItemDesc = product.Description,
                                PcsToQtyMultiplier = Convert.ToDouble(product.PcsToQtyMultiplier),
                                PkgDesc = product.PkgDesc,
                                Uom = product.Uom,
                                CustomerItemNo = product.CustomerItemNo,
                                CustomerItemDescription = product.CustomerItemDescription,
                                ItemGroupName = product.ItemGroupName,
                                ItemSubGroupName = product.ItemSubGroupName,
                                CalibrationNumber = product.CalibrationNumber,
                                ItemPrice = product.Msrp,
                                TaxPct = 0,
                                LineNum = 0,
                                Barcode = product.Barcode,
                                ItemNotes = product.ItemNotes,
                                DOTCode = product.DOTCode,
                                EPACode = product.EPACode,
                                IsDelivered = false,
                                IsBulk = isBulk
                            };

                            // Bulk lines only record the ordered quantity and stay undelivered.
                            // Other lines are recorded as delivered at once with that quantity.
                            if (isBulk)
                            {
                                _detail.OrderQty = orderedQuantity;
                            }
                            else
                            {
                                _detail.OrderPieces = orderedQuantity;
                                _detail.ResolvedDeliveredQuantity = orderedQuantity;
                                // NetQty is copied from Qty only after OrderPieces and
                                // ResolvedDeliveredQuantity have been set.
                                _detail.NetQty = _detail.Qty;
                                _detail.IsDelivered = true;
                                var shouldValidateCompartment = podHelpers.ShouldValidateCompartment(tripAsset.AssetRefId);
                                if (shouldValidateCompartment)
                                {
                                    var compNum = await loadManager.GetCompartmentNumberForLoadAsOrdered(tripAsset.AssetRefId);
                                    // The sign is flipped before the inventory update. Ordering 5
                                    // pieces passes -5, taking stock out of the compartment, and a
                                    // pickup of 5 (stored as -5) passes +5, putting it back.
                                    podHelpers.UpdateCompartmentInventory(product.ItemRefId, compNum, orderedQuantity * -1, _detail.DetailRefId);
                                }
                            }

                            // The detail is persisted first, then added to the in-memory order,
                            // then audited under the order's RefId.
                            database.SaveOrderDetail(_detail);
                            this.Order.OrderDetails.Add(_detail);

                            database.CreateAuditRecord(
                                string.Format("New detail '{0}' added to order '{1}'", product.ItemId, this._order.OrderNo),
                                AppConstants.g_AUDITTYPE_MOBILE,
                                LogLevel.Info,
                                parentRefId: this._order.OrderRefId);

                            // A meter connection is tried only for a bulk line on a metered
                            // vehicle that supports meter connections, outside global manual mode,
                            // and only while auto meters are off. A successful connection turns
                            // UseAutoMeters on, so later lines skip the attempt.
                            if(_detail.IsBulk && meterHelpers.IsMeterConnectionSupported() && settings.IsVehicleMetered && !settings.GlobalManualMode && !UseAutoMeters)
                            {
                                var meterInterface = await meterHelpers.Connect();
                                if (meterInterface.IsConnected)
                                    UseAutoMeters = true;
                            }

                            // Redisplays the order's detail information after each added line.
                            await RefreshDetailInfo(false);

                            success = true;

                        }
                        else
                        {
                            await userPrompts.AlertAsync(AppResources.OrderPage_AddProduct_InvalidOrderedQuantityAlertText,
                                                     AppResources.Global_Invalid);
                            success = false;
                        }
                    }
                    else
                    {
                        cancelled = true;
                    }
                } while (!success && !cancelled);

                // Asked whether the loop ended in success or in cancel.
                var result = await userPrompts.ConfirmAsync(AppResources.OrderPage_AddProduct_AddMoreConfirmText,
                                                            AppResources.Global_More + "?",
                                                            AppResources.Global_Yes,
                                                            AppResources.Global_No);

                if (result) {
                    // Yes reopens the product search page for the same customer.
                    await AddNonPresetProductCommandExecute();
                }

                orderdetailRefId = new Guid();
            }
        }

        /// <summary>
        /// Returns the quantity still allowed on a not-to-exceed line, or null. For example, with
        /// OrderQty 100, ResolvedDeliveredQuantity 30 and 50 already delivered elsewhere on this
        /// order, the result is 100 - 80 = 20. Lines without NotToExceed always give null.
        /// </summary>
        public async Task<double?> ResolveQuantityPresetFromOrderDetailListAsync(OrderDetail item)
        {
            if (item.NotToExceed)
            {
                double ytdDelivered = podHelpers.GetDeliveredQuantityForThisProductOnThisOrder(item.OrderRefId, item.DetailRefId, item.ItemRefId);
                // A missing ResolvedDeliveredQuantity counts as 0.
                double totalDelivered = (item.ResolvedDeliveredQuantity ?? 0) + ytdDelivered;
                double? resolvedQuantity = item.OrderQty - totalDelivered;
                // Zero or less means nothing remains, and the user is told how much was already
                // delivered. A null difference fails this comparison and is returned as null with
                // no alert.
                if (resolvedQuantity <= 0)
                {

                    // Any loading indicator is hidden before the alert is shown.
                    userDialogs.HideLoading();
                    await userPrompts.AlertAsync(
                        string.Format(AppResources.OrderPage_PresetAlertTextFormat, item.ResolvedOrderedQuanity, item.Uom, item.ItemDesc, totalDelivered),
                        AppResources.OrderPage_PresetAlertTitle);
                    return null;
                }
                return resolvedQuantity;
            }
            return null;
        }

        /// <summary>
        /// If the order was never started, let the user decide if they would like to start the order
        /// </summary>
        public async Task MarkAllItemsAsDeliveredCommandExecute()
        {
            if (Order?.OrderDetails != null)
            {
                // An unstarted order must be started first. Declining, or CanStartStop returning
                // false, ends the command with nothing delivered.
                if (IsNotStarted)
                {
                    var startOrderResult = await userPrompts.ConfirmAsync(AppResources.OrderPage_OrderNotStartedConfirmText.UnescapeFormattingCharacters(),
                                    AppResources.OrderPage_StartOrderConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                    if (startOrderResult)
                    {
                        if (await orderManager.CanStartStop(_order, _sequenceEta))
                        {
                            var startOrderDialog = userDialogs.Loading(AppResources.OrderPage_StartingOrder + "...", null, null, true);
                            try
                            {
                                var isStarted = await orderManager.StartOrder(_order, startOrderDialog);
                                if (isStarted)
                                {
                                    // The order is reloaded from the database so the delivery
                                    // below works on the started order.
                                    Order = database.GetOrder(_order.OrderRefId);
                                }
                                else
                                {
                                    startOrderDialog.Hide();
                                    await userPrompts.AlertAsync(AppResources.OrderPage_StartOrderErrorAlertText, AppResources.Global_Error);
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Start failures are logged and shown to the user, and the command
                                // stops before any delivery.
                                instrumentation.Verbose($"MarkAllItemsAsDelivered: Error starting order: {ex}");
                                await userPrompts.AlertAsync(AppResources.OrderPage_StartOrderErrorAlertText, AppResources.Global_Error);
                                return;
                            }
                            finally
                            {
                                // Runs on every path, so the starting dialog is dismissed even
                                // after success or an exception.
                                startOrderDialog.Hide();
                            }

                        } else {
                            return;
                        }
                        
                    } else {
                        return;
                    }
                }

                // The using block disposes the working dialog even if DeliverAsOrdered throws.
                using (var deliverDialog = userDialogs.Loading(AppResources.Global_Working + "...", null, null, true))
                {
                    // The order's detail collection is replaced by the one DeliverAsOrdered
                    // returns, with _requireCompartment passed along.
                    Order.OrderDetails = await orderManager.DeliverAsOrdered(Order.OrderDetails, _requireCompartment);
                    deliverDialog.Hide();

                    // Unlike the refresh after adding a product, this one passes true.
                    await RefreshDetailInfo(true);
                }
            }
        }
    }
}
