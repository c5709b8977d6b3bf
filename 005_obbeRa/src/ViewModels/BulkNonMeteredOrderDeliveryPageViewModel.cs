/*
 * Drives the delivery screen for one bulk order line that has no meter. The quantity is typed in,
 * and the screen also handles stick readings, BOLs, compartments and reasons for short delivery or
 * backorder. InitializeAsync reads the navigation parameters, builds the BOL list and then assigns
 * Detail; the Detail setter copies the line's values into the bound properties. Save runs
 * IsItemValid, a chain of checks and prompts that may split quantity beyond the BOL into new
 * lines. SaveOrderDetail then writes the quantities, an audit record and inventory changes,
 * persists the line, publishes it and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using Acr.UserDialogs;
using obbeRa.Services.Interfaces;
using Humanizer;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using NavigationMode = Prism.Navigation.NavigationMode;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public class BulkNonMeteredOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        /// <summary>
        /// Stays null until readings are loaded, either by the change event or by returning from a
        /// saved stick-reading page. While it is null, validation falls back to the readings on
        /// Detail.
        /// </summary>
        private List<StickReading> _stickReadings;
        /// <summary>
        /// Set once per customer in InitializeAsync. It decides which menu entries appear and
        /// whether saving requires stick readings.
        /// </summary>
        private TriStateSettingsPreferences _stickReadingPreference;
        private Guid _itemRefId;

        public DelegateCommand MenuCommand { get; private set; }

        public BulkNonMeteredOrderDeliveryPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IDeliveryDb database, 
            IUserDialogs userDialogs, IUserPrompts userPrompts, IPODHelpers podHelpers,
            IInstrumentation instrumentation, IAppSettings appSettings)
            : base(navigationService, eventAggregator, userDialogs, userPrompts, database, appSettings, instrumentation, podHelpers)
        {
            // Reloads the cached readings whenever any stick reading changes, so validation sees
            // readings added on other pages.
            eventAggregator.GetEvent<StickReadingsChangedEvent>().Subscribe(() =>
            {
                _stickReadings = this.database.GetStickReadings(_detail.DetailRefId);
            });

            // Builds the action sheet from the current state. Save and Add only appear while the
            // line is editable, and both stick-reading entries are hidden when the preference is
            // Never. The chosen text is matched against the same resource strings, so Cancel or
            // any unmatched choice does nothing.
            MenuCommand = new DelegateCommand(async () =>
            {
                var options = new List<string>();
                if (CanEdit)
                {
                    options.Add(AppResources.Global_Save);
                    if (_stickReadingPreference != TriStateSettingsPreferences.Never)
                    {
                        options.Add(AppResources.DeliveryPage_Menu_AddStickReading);
                    }
                }
                if (_stickReadingPreference != TriStateSettingsPreferences.Never)
                {
                    options.Add(AppResources.MeteredDeliveryPage_Menu_ViewStickReadings);
                }
                var action = await userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, null, null, options.ToArray());
                // Stick-reading pages treat the line as a pickup when the ordered quantity is
                // negative.
                var navParams = new NavigationParameters { { "detailRefId", _detail.DetailRefId }, {"isPickup", OrderQty < 0}, {"canEdit", CanEdit} };

                if (action == AppResources.Global_Save)
                {
                    await Close();
                }
                else if (action == AppResources.MeteredDeliveryPage_Menu_ViewStickReadings)
                {
                    await this.navigationService.NavigateAsync("StickReadingListPage", navParams, false, true);
                }
                else if (action == AppResources.DeliveryPage_Menu_AddStickReading)
                {
                    // Starts a new reading tied to this line; the stick-reading page receives it
                    // through the navigation parameters.
                    var stickReading = new StickReading(_detail.DetailRefId);
                    navParams.Add("stickReading", stickReading);
                    await this.navigationService.NavigateAsync("StickReadingPage", navParams, false, true);
                }
            });


            // Only enabled while editable, and re-checked when CanEdit changes. A null or empty
            // compartment result is ignored.
            PickCompartmentCommand = new DelegateCommand(async () =>
            {
                var compartment = await GetCompartmentNumber();
                if (!String.IsNullOrEmpty(compartment))
                {
                    ProcessBarcode(compartment);
                }
            }, () => CanEdit).ObservesProperty(() => CanEdit);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // orderDetail, customerRefId and orderNumber are required and throw when missing;
            // isCod and canEdit default to false.
            if (!parameters.TryGetValue("orderDetail", out OrderDetail detail))
            {
                throw new NavigationParameterException("orderDetail", AppResources.MeteredDeliveryPage_Init_OrderDetailParameterMissing);
            }

            if (!parameters.TryGetValue("isCod", out bool isCod))
            {
                isCod = false;
            }

            if (!parameters.TryGetValue("customerRefId", out Guid customerRefId))
            {
                throw new NavigationParameterException("customerRefId", AppResources.MeteredDeliveryPage_Init_CustomerRefIdParameterMissing);
            }

            if (!parameters.TryGetValue("orderNumber", out string orderNumber))
            {
                throw new NavigationParameterException("orderNumber", AppResources.MeteredDeliveryPage_Init_OrderNumberParameterMissing);
            }

            if (!parameters.TryGetValue("canEdit", out bool canEdit))
            {
                canEdit = false;
            }

            CanEdit = canEdit;
            IsCod = isCod;
            IsBulk = true;

            CustomerRefId = customerRefId;
            OrderNumber = orderNumber;

            // Looked up by customer, so it must run after CustomerRefId is set.
            _stickReadingPreference = podHelpers.IsStickReadingRequiredForTankAssets(CustomerRefId);

            // BOLList has to be filled before Detail is assigned, because the Detail setter looks
            // up the line's saved BOL in it.
            BuildBolList(detail.ItemRefId, detail.IsPickup);
            Detail = detail;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

            base.OnNavigatedTo(parameters);
            // The manual BOL command is offered only when a BOL is not required. A BOL can be
            // changed only once the line already has one.
            ShowManualBOLCommand = !_requireBol;
            CanChangeBol = !String.IsNullOrEmpty(Detail.BOL);

            // Reloads readings only when coming back with both detailRefId and isSaved. A plain
            // back navigation keeps the cached list.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.TryGetValue("detailRefId", out Guid detailRefId) && parameters.ContainsKey("isSaved"))
            {
                _stickReadings = database.GetStickReadings(detailRefId);
            }

        }

        public override OrderDetail Detail
        {
            get => _detail;
            set
            {
                // The callback runs through SetProperty, which calls it after the stored value
                // changes. It copies the line into the bindable properties that the edit controls
                // and validation work on.
                SetProperty(ref _detail, value, () =>
                {
                    DeliverQty = _detail.Qty;
                    NetDeliverQty = _detail.NetQty;
                    OrderQty = _detail.ResolvedOrderedQuanity;
                    BackorderedQuantity = _detail.BackorderQuantity;

                    _itemRefId = _detail.ItemRefId;

                    // A saved BOL number is matched against the list; BOL is null when it is not
                    // found. With no saved number, the BOL is picked automatically only when it is
                    // required and exactly one is open.
                    if (!String.IsNullOrWhiteSpace(_detail.BOL))
                    {
                        BOL = BOLList.FirstOrDefault(b => b.BOLNumber == _detail.BOL);
                    }
                    else if (BOLList.Count == 1 && _requireBol)
                    {
                        BOL = BOLList[0];
                    }

                    // Shows either the customer's product description and code or the internal
                    // ones, depending on _showCustomerProductInfo.
                    ItemDesc = _showCustomerProductInfo ? _detail.HarmonizedProductDescription : _detail.ItemDesc;
                    ProductCode = _showCustomerProductInfo ? _detail.HarmonizedProductCode : _detail.ItemID;
                    ItemNotes = _detail.ItemNotes;
                    string notes = (_detail.LineNotes ?? "").Trim();

                    // A negative ordered quantity marks a pickup, so an upper-case pickup banner
                    // goes on the first line of the notes.
                    if (OrderQty < 0)
                    {
                        notes = $"***{AppResources.MeteredDeliveryPage_PickupNotes.ToUpper()}***\n{notes}";
                    }

                    LineNotes = notes;
                    UOM = _detail.Uom;
                });
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns false at the first one that fails or that
        /// the user declines. It has side effects: it rewrites the reason fields on _detail, can
        /// zero the backorder quantity, and can lower DeliverQty and publish split lines for BOL
        /// overage.
        /// </summary>
        private async Task<bool> IsItemValid()
        {

            var absDelivered = Math.Abs(_deliveredQty ?? 0);
            var absOrdered = Math.Abs(_orderedQty);

            // Clears both reasons first so a reason from an earlier attempt is not kept when this
            // attempt doesn't ask again.
            _detail.BackorderReason = _detail.NonDeliveryReason = null;


            // Absolute values are used so pickups, which are negative, get the same limits as
            // deliveries.
            if (absDelivered > 80000)
            {
                await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText, AppResources.Global_Invalid);
                return false;
            }

            // Exceeding the backorder limit also resets the backorder to zero before refusing.
            if (_backorderQty > MaxBackorderedQuantity)
            {
                await userPrompts.AlertAsync(
                    string.Format(AppResources.DeliveryPage_BackorderLimitExceededAlertTextFormat, MaxBackorderedQuantity, _uom, ItemDesc),
                    AppResources.Global_Invalid);
                this.BackorderedQuantity = 0;
                return false;
            }

            // A null quantity counts as zero here, so a line with nothing entered also asks for
            // this confirmation.
            if ((_deliveredQty ?? 0) == 0 && (_backorderQty ?? 0) == 0)
            {
                if (!await userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackOrder, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                {
                    return false;
                }
            }

            // When reasons are captured, a short delivery needs a reason instead of a simple
            // confirmation. The else branch below only runs when reasons are not captured.
            if (_captureNondeliveryReason)
            {
                if (podHelpers.ShouldGetUnderDeliverWarning(absOrdered, absDelivered, _backorderQty ?? 0, IsBulk))
                {
                    var prompt = AppResources.MeteredDeliveryPage_Validation_UnderDeliverPartialDelivery;
                    // With nothing delivered, the prompt wording for non-delivery replaces the
                    // wording for partial delivery.
                    if (absDelivered == 0)
                    {
                        prompt = AppResources.MeteredDeliveryPage_Validation_UnderDeliverNonDelivery;
                    }

                    if (!string.IsNullOrWhiteSpace(prompt))
                    {
                        await userDialogs.AlertAsync( String.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormat, absDelivered, absOrdered, ProductCode), AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTitle, AppResources.Global_Next);

                        var reason = await userDialogs.ActionSheetAsync(
                            String.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverReasonActionSheetTextFormat, prompt, this.ProductCode),
                            AppResources.Global_Cancel, null, null, _nonDeliveryReasons.ToArray());

                        // Read on each validation, so a change to the preference applies on the
                        // next save.
                        var requireContext = this.database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY, AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE);
                        if (reason == AppResources.Global_Cancel)
                        {
                            _detail.NonDeliveryReason = null;
                            return false;
                        }
                        else if (reason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase)
                            || requireContext)
                        {
                            var promptResult = await userDialogs.PromptAsync(
                                AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText,
                                AppResources.Global_Other,
                                AppResources.Global_Save,
                                AppResources.Global_Cancel,
                                "");

                            // Text counts as missing when the prompt is cancelled, the text is
                            // blank, or the trimmed text is shorter than _minimumOtherLength. For
                            // example, a minimum of 5 rejects "abc". Missing text aborts only for
                            // the Other reason; any other reason chosen under requireContext is
                            // kept without extra text.
                            if (!promptResult.Ok || String.IsNullOrWhiteSpace(promptResult.Text) || promptResult.Text.Trim().Length < _minimumOtherLength)
                            {
                                if (reason.Equals(AppResources.Global_Other, System.StringComparison.OrdinalIgnoreCase))
                                {
                                    return false;
                                }
                            }

                            var appendedReason = String.Empty;
                            if (!String.IsNullOrWhiteSpace(promptResult.Text))
                            {
                                // Extra text is joined after a pipe, for example "Other|gate
                                // locked".
                                appendedReason = $"|{promptResult.Text.Trim()}";
                            }

                            reason += appendedReason;
                        }

                        _detail.NonDeliveryReason = reason;
                    }
                }
            }
            else if (absDelivered > 0 && absDelivered < absOrdered && _detail.LineNum > 0)
            {
                if (!await userPrompts.ConfirmAsync(AppResources.DeliveryPage_Validation_UnderdeliveryAlertText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                {
                    return false;
                }
            }

            // Cancelling the backorder reason also drops the backorder quantity, so a backorder is
            // never saved without a reason.
            if (_captureBackorderReason && (_backorderQty ?? 0) > 0)
            {
                var reason = await userDialogs.ActionSheetAsync(AppResources.MeteredDeliveryPage_Validation_BackorderReasonActionSheetText, AppResources.Global_Cancel, null, null, _backorderReasons.ToArray());
                if (reason == AppResources.Global_Cancel)
                {
                    this.BackorderedQuantity = 0;
                    _detail.BackorderReason = null;
                    return false;
                }

                _detail.BackorderReason = reason;
            }

            if (!_deliveredQty.HasValue && !_backorderQty.HasValue)
            {
                await this.userPrompts.AlertAsync(AppResources.DeliveryPage_Validation_NonDeliveryAlertText, AppResources.Global_Invalid);
                return false;
            }
            else
            {
                // Over-delivery asks for confirmation only above 150% of the ordered quantity. For
                // example, 1,600 against 1,000 gives 1.6 and asks, while 1,400 gives 1.4 and
                // passes.
                if (absDelivered > 0 && (absDelivered > absOrdered) && _detail.LineNum > 0 && (absDelivered / absOrdered) > 1.5)
                {
                    if (!await userPrompts.ConfirmAsync(AppResources.DeliveryPage_Validation_OverDeliverAlertText, AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                    {
                        return false;
                    }
                }

                // The fallback to Detail.StickReadings applies only while the cache is null. A
                // cache that was loaded but is empty counts as no readings.
                if (_stickReadingPreference == TriStateSettingsPreferences.Always && !(_stickReadings?.Any() ?? Detail.StickReadings.Any()))
                {
                    await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_Validation_StickReadings, AppResources.Global_ValidationError);
                    return false;
                }

                // A compartment is needed only when something is actually delivered.
                if (CompartmentRequired && Compartment == null && absDelivered > 0)
                {
                    await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_MissingOtherCompartmentAlertText,
                        AppResources.InvMgmtOpsPage_MissingCompartment);
                    return false;
                }

                // BOL rules apply to deliveries only, never to pickups.
                if (_requireBol && !IsPickup)
                {
                    if (String.IsNullOrWhiteSpace(_bolNumber?.BOLNumber) && (_deliveredQty ?? 0) > 0)
                    {
                        await userPrompts.AlertAsync(AppResources.MeteredDeliveryPage_Validation_BOLRequiredAlertText, AppResources.InvMgmtOpsPage_BOLRequiredAlertTitle);
                        return false;
                    }

                    // With no BOL selected, a fixed constant is used as the limit.
                    var bolQty = BOL?.Quantity ?? 999999.875;
                    // Only the quantity added beyond what was already saved is checked against the
                    // BOL, with 2% tolerance. For example, saved quantity 0, DeliverQty 1,100 and
                    // BOL quantity 1,000 gives 1,100 > 1,020, so a split of 100 is offered.
                    if (((((DeliverQty ?? 0) - (Detail.Qty ?? 0)) > bolQty * (1 + 0.02f))))
                    {
                        var splitQuantity = DeliverQty.Value - bolQty;
                        if (await userPrompts.ConfirmAsync(
                            string.Format(AppResources.ManualMeteredDeliveryPage_BOLExceededAlertTextFormat.UnescapeFormattingCharacters(), BOL.BOLNumber, BOL.Quantity, _detail.Uom, splitQuantity, _detail.Uom),
                            AppResources.InvMgmtOpsPage_BOLCompletedAlertTitle, AppResources.Global_Yes, AppResources.Global_No))
                        {
                            // On Yes, this line is capped at the BOL quantity and the remainder
                            // moves to the new lines.
                            DeliverQty = bolQty;

                            // The candidate BOLs for the remainder are every other BOL in the
                            // list. When there are none, the user must name one.
                            var newBols = BOLList.Where(b => b.BOLNumber != (BOL?.BOLNumber ?? "")).ToList();
                            if (!newBols.Any())
                            {
                                string bolNumber = "";
                                // Cancel sets an empty number, so the loop repeats until OK is
                                // pressed. OK with blank text becomes NOBOL.
                                do
                                {
                                    var promptResult = await userPrompts.PromptAsync(
                                        String.Format(AppResources.ManualMeteredDeliveryPage_NoOpenBOLAlertTextFormat, _detail.ItemDesc),
                                        AppResources.ManualMeteredDeliveryPage_NoOpenBOLAlertTitle,
                                        AppResources.Global_Ok, AppResources.Global_Cancel, "NOBOL");

                                    if (promptResult.Ok)
                                    {
                                        bolNumber = String.IsNullOrWhiteSpace(promptResult.Text) ? "NOBOL" : promptResult.Text.Trim();
                                    }
                                    else
                                    {
                                        bolNumber = "";
                                    }

                                } while (String.IsNullOrEmpty(bolNumber));

                                // A one-off BOL is created to hold exactly the split quantity.
                                newBols = new List<BolViewModel>
                                {
                                    new BolViewModel
                                    {
                                        ItemRefId = _detail.ItemRefId,
                                        BOLNumber = bolNumber,
                                        Quantity = Convert.ToDouble(splitQuantity),
                                        OpenDate = DateTime.Now
                                    }
                                };
                            }

                            // Builds the extra order lines for the remainder. The event is
                            // published only when lines were produced, so listeners can add them.
                            var newDetails = podHelpers.AutoSplitBOLs(Detail, Convert.ToDecimal(splitQuantity), null, BOL?.BOLNumber, newBols);
                            if (newDetails.Any())
                            {
                                eventAggregator.GetEvent<AutoSplitDeliveryEvent>().Publish(newDetails);
                            }

                            await userPrompts.AlertAsync(
                                string.Format(
                                    AppResources.ManualMeteredDeliveryPage_SplitCompletedAlertTextFormat.UnescapeFormattingCharacters(),
                                    AppResources.ManualMeteredDeliveryPage_SplitCompletedAlertTitle));
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Strips the scanner prefix and checks the rest against the known compartments. An empty
        /// or unmatched code leaves Compartment unchanged.
        /// </summary>
        private void ProcessBarcode(string rawBarcode, Asset asset = null)
        {
            var barcode = this.podHelpers.GetBarcodeWithoutPrefix(rawBarcode);
            if (!String.IsNullOrWhiteSpace(barcode))
            {
                var (isMatch, compartment, _) = IsCompartmentValid(barcode);
                if (isMatch)
                {
                    this.Compartment = compartment;
                }
            }
        }

        /// <summary>
        /// Every exception from validation or saving is caught here. It is reported with the item
        /// and order for context and shown as a red toast, so the page stays open and nothing
        /// reaches the caller.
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
                var context = BuildErrorContext();
                instrumentation.ReportError(ex, $"Error saving order detail for item '{this._detail.ItemID}' on order '{this._orderNumber}'", context, parentRefId: this._detail.DetailRefId, parentType: "OrderDetail");
                userDialogs.Toast(new ToastConfig(AppResources.MeteredDeliveryPage_SaveErrorToastMessage)
                {
                    BackgroundColor = System.Drawing.Color.Red,
                    MessageTextColor = System.Drawing.Color.Silver
                });
            }
        }

        /// <summary>
        /// Marks the line delivered, then updates quantities and inventory, persists the line,
        /// announces it and closes the page. A failed navigation is reported after the line is
        /// already saved.
        /// </summary>
        protected virtual async Task SaveOrderDetail()
        {
            Detail.IsDelivered = true;
            // Net quantity falls back to the gross quantity when no net value was entered. Pickups
            // store both as negative values.
            var delivered = _deliveredQty ?? 0;
            var netDelivered = _netDeliveredQty ?? _deliveredQty ?? 0;
            if (IsPickup)
            {
                delivered *= -1;
                netDelivered *= -1;
            }

            // Nothing is audited or moved in stock when the quantity is unchanged; the line is
            // still saved, and the update event and navigation still happen.
            if (Detail.Qty == null || Detail.Qty != delivered)
            {
                // The change from the saved quantity drives the inventory adjustments. For
                // example, going from 200 to 500 gives 300, and the BOL and compartment stock each
                // drop by 300. A pickup of 300 with nothing saved gives -300, which adds 300 back.
                var deliveredDifference = (double) delivered - (Detail.Qty ?? 0);
                Detail.ResolvedDeliveredQuantity = delivered;
                Detail.NetQty = (_netDeliveredQty == null) ? delivered : netDelivered;

                // A zero net quantity is replaced by the line's current Qty whenever that Qty is
                // not zero.
                if (Detail.NetQty == 0 && Detail.Qty != 0)
                {
                    Detail.NetQty = Detail.Qty;
                }

                Detail.ItemTotalPrice = ItemTotalPrice;
                Detail.ItemTotalTax = ItemTotalTax;
                Detail.ItemTotal = ItemTotal;
                Detail.BOL = _bolNumber?.BOLNumber;
                database.CreateAuditRecord($"{DeliverQty}{_uom} delivered on line '{_detail.LineNum}' for product '{_productCode}' in order '{_orderNumber}'", AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.Info, parentRefId: _detail.DetailRefId, parentType: "OrderDetail");

                if (!String.IsNullOrEmpty(_bolNumber?.BOLNumber))
                {
                    // The BOL stock change is rounded to two decimals and negated, because
                    // delivering reduces what remains on the BOL.
                    podHelpers.UpdateBolInventory(_detail.ItemRefId, _bolNumber?.BOLNumber, Math.Round(deliveredDifference, 2) * -1);
                }

                if (Compartment != null)
                {
                    podHelpers.UpdateCompartmentInventory(_detail.ItemRefId, _compartment.Compartment, Math.Round(deliveredDifference, 2) * -1, _detail.DetailRefId, "OrderDetail");
                }
            }

            // The backorder is written even when the delivered quantity did not change.
            Detail.BackorderQuantity = _backorderQty ?? 0;
            database.SaveOrderDetail(Detail);

            eventAggregator.GetEvent<OrderDetailUpdatedEvent>().Publish(_detail);
            userDialogs.Toast(AppResources.MeteredDeliveryPage_SaveSuccessToastMessage, TimeSpan.FromMilliseconds(1000));

            // The orderId goes back to the previous page.
            var result = await navigationService.GoBackAsync(new NavigationParameters{ { "orderId", _detail.OrderRefId } }, true, true);
            if (!result.Success)
            {
                await userPrompts.AlertAsync(String.Format(AppResources.Global_GenericCloseErrorFormat, "delivery", result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                instrumentation.Verbose($"Could not close delivery screen: {result.Exception}", "MOBILE");
            }

        }

        public override void Dispose()
        {
        }
    }
}
