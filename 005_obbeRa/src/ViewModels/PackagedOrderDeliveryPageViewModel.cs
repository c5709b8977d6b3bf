/*
 * Drives the screen for delivering one packaged order line. Navigation parameters load the line
 * and its context, and a scanned barcode can choose a compartment. InitializeAsync has to run
 * first, because setting Detail copies the line's quantities and descriptions into the editable
 * properties. Save calls IsItemValid, which takes the user through a series of checks and prompts,
 * any of which can stop the save. Only when all of them pass does SaveOrderDetail persist the
 * line, move compartment stock by the change in delivered quantity, write an audit record, publish
 * an update event and navigate back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Extensions;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
    public class PackagedOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        #region Constructors

        public PackagedOrderDeliveryPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IDeliveryDb database, IUserDialogs userDialogs, IUserPrompts userPrompts, IPODHelpers podHelpers, IInstrumentation instrumentation, IAppSettings appSettings) : base(navigationService, eventAggregator, userDialogs, userPrompts, database, appSettings, instrumentation, podHelpers)
        {
            // Both commands can run only while CanEdit is true, and ObservesProperty re-evaluates
            // that whenever CanEdit changes. Saving goes through Close rather than calling Save
            // directly.
            SaveCommand = new DelegateCommand(async () => await Close(), () => CanEdit)
                .ObservesProperty(() => CanEdit);

            PickCompartmentCommand = new DelegateCommand(async () =>
                {
                    var rawBarcode = await GetCompartmentNumber();

                    // A null or empty result returns without touching Compartment.
                    if (string.IsNullOrEmpty(rawBarcode))
                        return;

                    ProcessBarcode(rawBarcode);
                }, () => CanEdit)
                .ObservesProperty(() => CanEdit);
        }

        #endregion

        #region INavigationService

        /// <summary>
        /// The orderDetail, customerRefId and orderNumber parameters are required, and a missing
        /// one throws NavigationParameterException. If isCod or canEdit is absent, it falls back to
        /// false.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            if (!parameters.TryGetValue<OrderDetail>("orderDetail", out var detail))
            {
                throw new NavigationParameterException("orderDetail", string.Format(AppResources.Global_GenericParameterMissingFormat, "orderDetail"));
            }

            ShowBolPicker = false;

            // Detail is assigned before CanEdit, IsCod and the rest. Its setter reads IsPickup and
            // _showCustomerProductInfo as they stand at that moment.
            Detail = detail;

            if (!parameters.TryGetValue<bool>("isCod", out bool isCod))
                isCod = false;

            if (!parameters.TryGetValue<Guid>("customerRefId", out Guid customerRefId))
            {
                throw new NavigationParameterException("customerRefId", string.Format(AppResources.Global_GenericParameterMissingFormat, "customerRefId"));
            }

            if (!parameters.TryGetValue<string>("orderNumber", out var orderNumber))
            {
                throw new NavigationParameterException("orderNumber", string.Format(AppResources.Global_GenericParameterMissingFormat, "orderNumber"));
            }

            if (!parameters.TryGetValue<bool>("canEdit", out bool canEdit))
                canEdit = false;

            CanEdit = canEdit;
            IsCod = isCod;
            CustomerRefId = customerRefId;
            OrderNumber = orderNumber;
            // If no order matches, _customerName stays null. If several orders share the
            // OrderRefId, SingleOrDefault throws.
            _customerName = database.GetTable<Order>().SingleOrDefault(o => o.OrderRefId == detail.OrderRefId)?.CustName;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; protected set; }

        #endregion

        #region Properties

        public override OrderDetail Detail
        {
            get => _detail;
            // SetProperty runs this callback only when the assigned line differs from the current
            // one.
            set => SetProperty(ref _detail, value, () =>
            {
                OrderQty = _detail.OrderPieces;
                // For a pickup the piece quantity is shown as a magnitude, so a PcsQty of -4
                // displays as 4. A null PcsQty stays null. SaveOrderDetail negates pickups again
                // when it saves.
                DeliverQty = _detail.PcsQty.HasValue ? (IsPickup ? Math.Abs(_detail.PcsQty.Value) : _detail.PcsQty.Value) : _detail.PcsQty;
                BackorderedQuantity = _detail.BackorderQuantity;

                // When _showCustomerProductInfo is set, the harmonized description and code
                // replace the line's own item description and ID.
                ItemDesc = _showCustomerProductInfo ? _detail.HarmonizedProductDescription : _detail.ItemDesc;
                ProductCode = _showCustomerProductInfo ? _detail.HarmonizedProductCode : _detail.ItemID;

                ItemNotes = _detail.ItemNotes;
                LineNotes = _detail.LineNotes;

                UOM = _detail.Uom;


            });
        }
        #endregion

        #region Methods

        /// <summary>
        /// The barcode prefix is stripped first, and a blank result is ignored. Compartment changes
        /// only when IsCompartmentValid accepts the value. An invalid barcode leaves the current
        /// compartment as it is and shows no alert from this method.
        /// </summary>
        public void ProcessBarcode(string rawBarcode)
        {
            var barcode = podHelpers.GetBarcodeWithoutPrefix(rawBarcode);

            if (string.IsNullOrWhiteSpace(barcode))
                return;

            var (isValid, value, barcodeError) = IsCompartmentValid(barcode);

            if (isValid)
            {
                Compartment = value;
            }
        }

        #endregion

        #region Validations

        /// <summary>
        /// The checks run in order, and the first failed or declined one returns false. The
        /// on-screen values are only written to the line later, in SaveOrderDetail.
        /// </summary>
        private async Task<bool> IsItemValid()
        {
            // Quantities are compared as magnitudes so that negative pickup values work the same
            // way, and a null delivered quantity counts as 0.
            var deliveredQty = Math.Abs(_deliveredQty ?? 0);
            var orderedQty = Math.Abs(_orderedQty);

            // Both reasons are cleared on every attempt, so a reason chosen during an earlier
            // attempt cannot carry over.
            Detail.BackorderReason = Detail.NonDeliveryReason = null;

            if (deliveredQty > 80000)
            {
                await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText, AppResources.Global_Invalid);
                return false;
            }

            // Besides rejecting the save, this resets the backorder field to 0 so that the user
            // has to enter a valid amount.
            if (_backorderQty.GetValueOrDefault() > MaxBackorderedQuantity)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.DeliveryPage_BackorderLimitExceededAlertTextFormat, MaxBackorderedQuantity, _uom, ProductCode), AppResources.Global_Invalid);
                BackorderedQuantity = 0;
                return false;
            }

            // Both quantities left empty is a hard error. Zero, or one zero and one empty, only
            // asks for confirmation below.
            if (_deliveredQty == null && _backorderQty == null)
            {
                await userPrompts.AlertAsync(AppResources.DeliveryPage_Validation_NonDeliveryAlertText, AppResources.Global_Invalid);
                return false;
            }

            if (_deliveredQty.GetValueOrDefault(0) == 0 && _backorderQty.GetValueOrDefault(0) == 0)
            {
                var confirmed = await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackOrder, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);

                if (!confirmed)
                    return false;
            }

            // When a compartment is required, the save cannot continue until ProcessBarcode has
            // set one.
            if (CompartmentRequired && Compartment == null)
            {
                await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_MissingOtherCompartmentAlertText,
                    AppResources.InvMgmtOpsPage_MissingCompartment);
                return false;
            }

            string disclaimerTitle = string.Empty;

            string nondeliveryReason = null;

            // When non-delivery reasons are captured, the helper decides whether the line is
            // under-delivered, and a reason is then required. Without that setting, only a plain
            // yes/no confirmation is asked below.
            if (_captureNondeliveryReason)
            {

                //short circuit call
                if (podHelpers.ShouldGetUnderDeliverWarning(orderedQty, deliveredQty, _backorderQty.GetValueOrDefault(), false))
                {
                    //figure out what title we're gonna use - this normally gets passed back to us in the nondelivery popup
                    disclaimerTitle = AppResources.MeteredDeliveryPage_Validation_UnderDeliverPartialDelivery; //Partial Delivery
                    // Delivering nothing switches the title from a partial delivery to a
                    // non-delivery.
                    if (deliveredQty == 0)
                    {
                        disclaimerTitle = AppResources.MeteredDeliveryPage_Validation_UnderDeliverNonDelivery; //NonDelivery
                    }

                    //only show the warning if we defined something
                    if (!string.IsNullOrWhiteSpace(disclaimerTitle))
                    {
                        await userDialogs.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormat, deliveredQty, orderedQty, ProductCode),
                            AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTitle, AppResources.Global_Next, null);

                        // The user chooses from _nonDeliveryReasons. Choosing Cancel returns the
                        // cancel text, which the next check treats as an abort.
                        nondeliveryReason = await userDialogs.ActionSheetAsync(
                           string.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverReasonActionSheetTextFormat, disclaimerTitle, ProductCode),
                           AppResources.Global_Cancel, null, null, _nonDeliveryReasons.ToArray());

                        var requireAdditionalContext = database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY, AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE);

                        if (nondeliveryReason == AppResources.Global_Cancel)
                        {
                            _detail.NonDeliveryReason = null;
                            return false;
                        }

                        // Extra text is asked for when the reason is Other, or when the preference
                        // requires more context for every reason.
                        if (nondeliveryReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase) || requireAdditionalContext)
                        {
                            var result = await userDialogs.PromptAsync(AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText, AppResources.Global_Other, AppResources.Global_Save, AppResources.Global_Cancel);

                            // Missing, cancelled or too-short text aborts only for Other. For the
                            // other reasons the save goes on, and any text given is still
                            // appended.
                            if (!result.Ok || string.IsNullOrWhiteSpace(result.Text) || result.Text.Trim().Length < _minimumOtherLength)
                            {
                                if (nondeliveryReason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
                                {
                                    return false;
                                }
                            }

                            var extraText = string.Empty;
                            if (!string.IsNullOrWhiteSpace(result.Text))
                            {
                                // The text is trimmed and joined with a pipe, so "Damaged" with
                                // "box crushed" is stored as "Damaged|box crushed".
                                extraText = $"|{result.Text.Trim()}";
                            }

                            nondeliveryReason += extraText;
                        }

                    }

                    // The chosen reason is written straight to the line here and is saved later
                    // with the rest of the detail.
                    _detail.NonDeliveryReason = nondeliveryReason;
                    nondeliveryReason = null;

                }
            }
            else
            {
                //if we didn't delivery 100%, but have a line num (not a zero delivery to customer) then confirm...
                //ensure that under delivery returns false if blanked...
                if (deliveredQty > 0 && deliveredQty < orderedQty && _detail.LineNum > 0)
                {
                    var confirmed = await userPrompts.ConfirmAsync(AppResources.DeliveryPage_Validation_UnderdeliveryAlertText,
                        AppResources.Global_Confirm,
                        AppResources.Global_Yes,
                        AppResources.Global_No);

                    if (!confirmed)
                        return false;
                }
            }

            //don't need to do an else because we're done at this point
            //this validation only applies if we have back order enabled...
            if (_captureBackorderReason && _backorderQty.GetValueOrDefault() > 0)
            {
                // Any positive backorder needs a reason when backorder reasons are captured.
                var selected = await userDialogs.ActionSheetAsync(AppResources.MeteredDeliveryPage_Validation_BackorderReasonActionSheetText, AppResources.Global_Cancel, null, null, _backorderReasons.ToArray());

                if (selected == AppResources.Global_Cancel)
                {
                    // Cancelling clears the backorder quantity as well as the reason, so no
                    // backorder is left without a reason.
                    BackorderedQuantity = 0;
                    _detail.BackorderReason = null;
                    return false;
                }

               _detail.BackorderReason = selected;
            }

            // If over DELIVERY_OVER limit (50%)...
            if (deliveredQty > 0 && deliveredQty > orderedQty && _detail.LineNum > 0 && (deliveredQty / orderedQty) > 1.5)
            {
                // This asks only when the delivered-to-ordered ratio is above 1.5. For example, 20
                // delivered against 10 ordered asks for confirmation, while 12 against 10 does
                // not. The user's answer is returned directly, so declining stops the save.
                var confirmed = await userPrompts.ConfirmAsync(AppResources.DeliveryPage_Validation_OverDeliverAlertText,
                    AppResources.Global_Confirm,
                    AppResources.Global_Yes,
                    AppResources.Global_No);

                return confirmed;
            }

            return true;
        }

        #endregion

        #region Save Methods

        /// <summary>
        /// Any exception thrown during validation or saving is caught here. It is reported with
        /// error context and the detail's IDs, and a red toast is shown instead of the exception
        /// escaping the command.
        /// </summary>
        public override async Task Save()
        {
            try
            {
                if (await IsItemValid())
                {
                    await SaveOrderDetail();
                }
            }
            catch (Exception ex)
            {
                var errorContext = BuildErrorContext();
                instrumentation.ReportError(ex, $"Error saving order detail for item '{_detail?.ItemID ?? "N/A"}' on order '{_orderNumber}'", errorContext, _detail?.DetailRefId, "OrderDetail");

                var toast = new ToastConfig(AppResources.MeteredDeliveryPage_SaveErrorToastMessage)
                {
                    BackgroundColor = System.Drawing.Color.Red,
                    MessageTextColor = System.Drawing.Color.Silver
                };

                userDialogs.Toast(toast);
            }
        }

        /// <summary>
        /// This runs only after IsItemValid has passed. It saves the line, fires the update event
        /// and then navigates back to the order.
        /// </summary>
        protected virtual async Task SaveOrderDetail()
        {
            // The line is marked delivered even when the quantity is unchanged.
            Detail.IsDelivered = true;

            double deliveredQuantity = _deliveredQty ?? 0;

            // A pickup is stored as a negative quantity, so 4 picked up becomes -4.
            if (IsPickup)
                deliveredQuantity *= -1;

            //only move stock and audit if it's changed...
            if (Detail.ResolvedDeliveredQuantity == null || Detail.ResolvedDeliveredQuantity != deliveredQuantity)
            {
                // The stock movement is the change from the last resolved quantity. If 6 was
                // resolved before and 10 is entered now, the difference is 4 and the compartment
                // is adjusted by -4. With no earlier value, the whole quantity counts.
                var difference = deliveredQuantity - (Detail.ResolvedDeliveredQuantity ?? 0);

                Detail.ResolvedDeliveredQuantity = deliveredQuantity;
                // The item totals are refreshed only when the delivered quantity changes.
                Detail.ItemTotalPrice = ItemTotalPrice;
                Detail.ItemTotalTax = ItemTotalTax;
                Detail.ItemTotal = ItemTotal;

                // This adjusts compartment inventory only when a compartment has been chosen. The
                // difference is rounded to two decimals and negated, because delivered stock
                // leaves the compartment.
                if (Compartment != null)
                    podHelpers.UpdateCompartmentInventory(_detail.ItemRefId, _compartment.Compartment, Math.Round(difference, 2) * -1, _detail.DetailRefId, "OrderDetail");

                // The audit text uses the displayed DeliverQty, which is positive for pickups,
                // rather than the signed stored value.
                database.CreateAuditRecord($"{DeliverQty}{_uom} delivered on line '{_detail.LineNum}' for product '{_productCode}' in order '{_orderNumber}'",
                    AppConstants.g_AUDITTYPE_MOBILE, LogLevel.Info, _detail.DetailRefId, "OrderDetail");
            }

            // The backorder is saved whether or not the delivered quantity changed, and an empty
            // backorder is stored as 0.
            Detail.BackorderQuantity = _backorderQty ?? 0;
            database.SaveOrderDetail(Detail);
            // Subscribers get the updated line only after it has been saved to the database.
            eventAggregator.GetEvent<OrderDetailUpdatedEvent>().Publish(_detail);

            userDialogs.Toast(AppResources.MeteredDeliveryPage_SaveSuccessToastMessage, TimeSpan.FromMilliseconds(1000));

            // The orderId parameter is passed to the page being returned to.
            var navigationResult = await navigationService.GoBackAsync(new NavigationParameters { { "orderId", _detail.OrderRefId } }, true, true);

            if (!navigationResult.Success)
            {
                // A failed navigation is shown to the user and logged, but the line has already
                // been saved by this point.
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericCloseErrorFormat, "delivery", navigationResult.Exception.Message),
                        AppResources.Global_NavigationErrorTitle);

                instrumentation.Verbose($"Could not close delivery screen: {navigationResult.Exception}");
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Overrides the base disposal with no work of its own.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
    }
}
