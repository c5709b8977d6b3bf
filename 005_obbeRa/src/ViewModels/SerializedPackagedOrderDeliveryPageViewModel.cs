/*
 * Runs the delivery page for one order line whose delivered quantity is built from a list of batch
 * or serial entries. Barcodes come in three ways: published on the event aggregator, typed into
 * SerialNumber, or returned by the compartment picker. Each barcode either selects a compartment
 * or, after a quantity prompt, becomes an AssetFillingRecord wrapped in a
 * SerializedPackagedItemViewModel. The CollectionChanged handler recomputes DeliverQty from that
 * list. InitializeAsync must run first to set Detail from navigation parameters; Save then runs
 * IsItemValid before SaveOrderDetail writes the line, publishes the update and navigates back, and
 * Dispose removes both aggregator subscriptions.
 */
using obbeRa.Extensions;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Components;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;
using BarcodeScanning.Components;
using Acr.UserDialogs;
using Prism.Events;
using Prism.Navigation;
using System.Windows.Input;
using Unity;
using Unity.Resolution;
using Xamarin.Essentials;
using static obbeRa.Models.DataModel.Audit;
using System.Drawing;

namespace obbeRa.ViewModels
{
    public class SerializedPackagedOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        #region Private Members

        /// <summary>
        /// Tokens for the barcode and batch-deleted subscriptions made in the constructor; Dispose
        /// passes them back to Unsubscribe.
        /// </summary>
        SubscriptionToken barcodeToken, deleteToken;

        private string _serialNumber;
        /// <summary>
        /// Holds one view model per AssetFillingRecord on the line; SaveOrderDetail copies its
        /// contents back into Detail.AssetFillingRecords.
        /// </summary>
        private FullyObservableCollection<SerializedPackagedItemViewModel> _batchNumbers;

        #endregion

        #region Events

        /// <summary>
        /// Raised by ScanBarcodeCommandHandler when a camera is usable; the view model does not
        /// open the camera itself, so whoever subscribes must do it.
        /// </summary>
        public event EventHandler CameraScanRequested;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the commands, creates the batch collection before anything can set Detail, and
        /// subscribes to barcode and delete events. The Detail setter clears and fills
        /// BatchNumbers, so the collection must exist before InitializeAsync runs.
        /// </summary>
        public SerializedPackagedOrderDeliveryPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IDeliveryDb database, IUserDialogs userDialogs, IUserPrompts userPrompts, IPODHelpers podHelpers, IInstrumentation instrumentation, IAppSettings appSettings) : base(navigationService, eventAggregator, userDialogs, userPrompts, database, appSettings, instrumentation, podHelpers)
        {
            // The menu command only calls Close, and it is enabled only while CanEdit is true.
            MenuCommand = new DelegateCommand((async () =>
            {
                await MenuCommandHandler();
            }), () => CanEdit)
                    .ObservesProperty(() => CanEdit);

            // Manual entry is enabled only when editing is allowed and some serial text has been
            // typed; ObservesProperty re-evaluates it when either property changes.
            EnterBatchNumberCommand = new DelegateCommand((async () =>
            {
                await EnterBatchNumberCommandHandler();
            }), () => CanEdit && !string.IsNullOrEmpty(SerialNumber))
                    .ObservesProperty(() => CanEdit)
                    .ObservesProperty(() => SerialNumber);

            // Depends only on CanUseCamera, not on CanEdit.
            ScanBatchNumberCommand = new DelegateCommand((async () =>
            {
                await ScanBarcodeCommandHandler();
            }
                    ), () => CanUseCamera)
                    .ObservesProperty(() => CanUseCamera);

            BatchNumbers = new FullyObservableCollection<SerializedPackagedItemViewModel>();

            // Each change to the list recomputes DeliverQty as the sum of LotQuantity over all
            // entries. For example, entries with 2 and 3 give a DeliverQty of 5, and an empty list
            // gives 0.
            BatchNumbers.CollectionChanged += (sender, e) =>
            {
                var sum = (sender as FullyObservableCollection<SerializedPackagedItemViewModel>).Sum(b => b.LotQuantity);

                DeliverQty = Convert.ToDouble(sum);
            };

            // Barcodes published on the aggregator reach ProcessBarcode as long as this
            // subscription lives, which ends in Dispose.
            this.barcodeToken = this.eventAggregator.GetEvent<BarcodeEvent>().Subscribe(async e =>
            {
                await ProcessBarcode(e.Barcode);
            });


            // The payload pairs the record being deleted with the RefId of the entry that holds
            // it.
            this.deleteToken = this.eventAggregator.GetEvent<BatchNumberDeletedEvent>().Subscribe(async obj =>
            {
                await HandleBatchNumberDeleted(obj);
            });

            // A non-empty value from the compartment picker goes through ProcessBarcode. If
            // IsCompartmentValid accepts it, Compartment is set; otherwise it falls through to the
            // quantity prompt like any other barcode.
            PickCompartmentCommand = new DelegateCommand(
                async () =>
                {
                    var rawBarcode = await GetCompartmentNumber();

                    if (!string.IsNullOrEmpty(rawBarcode))
                    {
                        await ProcessBarcode(rawBarcode);
                    }
                }, 
                () => CanEdit).ObservesProperty(() => CanEdit);
        }

        #endregion

        #region Public Overridden Methods

        /// <summary>
        /// Reads the navigation parameters the page needs. orderDetail, customerRefId and
        /// orderNumber are required and throw NavigationParameterException when missing, while
        /// isCod and canEdit default to false.
        /// </summary>
        public async override Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Read before Detail is assigned, because the Detail setter uses this flag to choose
            // between the harmonized and the plain product description and code.
            this._showCustomerProductInfo = this.database.GetPreferenceValue<bool>(AppConstants.g_DISPLAY_CUSTOMER_PRODUCT_INFO_PREFERENCE_KEY, AppConstants.g_DISPLAY_CUSTOMER_PRODUCT_INFO_DEFAULT_VALUE);

            if (!parameters.TryGetValue("orderDetail", out OrderDetail detail))
            {
                throw new NavigationParameterException("orderDetail", "order detail not found in parameters");
            }

            this.Detail = detail;

            if (!parameters.TryGetValue("isCod", out bool isCod))
            {
                isCod = false;
            }

            if (!parameters.TryGetValue("customerRefId", out Guid customerRefId))
            {
                throw new NavigationParameterException("customerRefId", "customer RefID not found in parameters");
            }

            if (!parameters.TryGetValue("orderNumber", out string orderNumber))
            {
                throw new NavigationParameterException("orderNumber", "order number not found in parameters");
            }

            if (!parameters.TryGetValue("canEdit", out bool canEdit))
            {
                canEdit = false;
            }

            CanEdit = canEdit;
            IsCod = isCod;
            CustomerRefId = customerRefId;
            OrderNumber = orderNumber;

            // The customer name stays null when no Order row matches the detail's OrderRefId.
            this._customerName = this.database
                                     .GetTable<Order>()
                                     .SingleOrDefault(o => o.OrderRefId == detail.OrderRefId)?.CustName;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Only entries whose record ID is 0 can be removed, after the user confirms. New records
        /// built in ProcessBarcode are created without setting ID. Any other ID gets the
        /// cannot-delete alert, and the list is left unchanged.
        /// </summary>
        private async Task HandleBatchNumberDeleted(Tuple<AssetFillingRecord, Guid> obj)
        {
            if (obj.Item1.ID == 0)
            {
                var confirm = await this.userPrompts.ConfirmAsync(AppResources.SerializedPackagedDeliveryPage_DeleteBatchConfirmText,
                                                                AppResources.Global_Confirm,
                                                                AppResources.Global_Yes,
                                                                AppResources.Global_No);

                if (confirm)
                {
                    // Removing the entry runs the CollectionChanged handler, so DeliverQty drops
                    // by that entry's quantity.
                    var batchToRemove = this.BatchNumbers.SingleOrDefault(b => b.RefId == obj.Item2);
                    if (batchToRemove != null) this.BatchNumbers.Remove(batchToRemove);
                }
            }
            else
            {
                await this.userPrompts.AlertAsync(AppResources.SerializedPackagedDeliveryPage_CannotDeleteAlertText, AppResources.Global_Warning);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        #endregion

        #region Public Properties

        public ICommand MenuCommand { get; private set; }

        public ICommand ScanBatchNumberCommand { get; private set; }
        public ICommand EnterBatchNumberCommand { get; private set; }

        /// <summary>
        /// Assigning a new detail copies its quantities and text into the page properties, then
        /// rebuilds BatchNumbers from the stored AssetFillingRecords. Because the list handler
        /// recomputes DeliverQty as entries are cleared and added, the delivered quantity ends up
        /// following the batch list rather than ResolvedDeliveredQuantity.
        /// </summary>
        public override OrderDetail Detail
        {
            get => _detail;
            set => SetProperty(ref _detail, value, () =>
            {
                this.DeliverQty = this._detail.ResolvedDeliveredQuantity;
                this.OrderQty = this._detail.ResolvedOrderedQuanity;
                this.BackorderedQuantity = this._detail.BackorderQuantity;

                this.ItemDesc = this._showCustomerProductInfo ? _detail.HarmonizedProductDescription : _detail.ItemDesc;
                this.ProductCode = this._showCustomerProductInfo ? _detail.HarmonizedProductCode : _detail.ItemID;
                this.ItemNotes = _detail.ItemNotes;
                this.LineNotes = _detail.LineNotes;
                this.UOM = _detail.Uom;

                // Null line notes become an empty string so the pickup marker can be prepended.
                // For example, notes of " fragile " on a line with OrderQty -2 become
                // "***PICKUP***\nfragile".
                var lineNotes = (_detail.LineNotes ?? "").Trim();

                if (this.OrderQty < 0d)
                {
                    lineNotes = "***PICKUP***\n" + lineNotes;
                }

                this.LineNotes = lineNotes;

                this.BatchNumbers.Clear();

                _detail.AssetFillingRecords.ForEach(input =>
                {
                    // Each entry is resolved from the container with the record and the product
                    // code passed as constructor overrides, the same way ProcessBarcode builds new
                    // entries.
                    var batchNumber = App.IocContainer.Resolve<SerializedPackagedItemViewModel>
                                                       (new ParameterOverride("core", input),
                                                       new ParameterOverride("productCode", this.ProductCode));

                    this.BatchNumbers.Add(batchNumber);
                });
            });
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        public FullyObservableCollection<SerializedPackagedItemViewModel> BatchNumbers
        {
            get => _batchNumbers;
            set => SetProperty(ref _batchNumbers, value);
        }

        /// <summary>
        /// True only on a physical device whose media plugin reports both an available camera and
        /// photo support.
        /// </summary>
        public bool CanUseCamera => DeviceInfo.DeviceType == DeviceType.Physical
                                    && Plugin.Media.CrossMedia.Current.IsCameraAvailable
                                    && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported;

        #endregion

        #region Public Methods

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the checks and prompts in a fixed order; any refusal or cancel returns false, and
        /// Save then writes nothing. Quantities are compared as absolute values, so a pickup of -3
        /// against an order of -4 is checked like 3 against 4.
        /// </summary>
        private async Task<bool> IsItemValid()
        {
            var deliveryQty = Math.Abs(this._deliveredQty.GetValueOrDefault(0));
            var orderQty = Math.Abs(this._orderedQty);

            // Earlier reasons are cleared first, so a reason is stored only if this pass chooses
            // it again.
            this._detail.NonDeliveryReason = null;
            this._detail.BackorderReason = null;

            // A backorder over MaxBackorderedQuantity is reset to 0 before failing, so the user
            // must enter it again.
            if (this._backorderQty.GetValueOrDefault() > this.MaxBackorderedQuantity)
            {
                await this.userPrompts.AlertAsync(string.Format(AppResources.DeliveryPage_BackorderLimitExceededAlertTextFormat,  this.MaxBackorderedQuantity, this._uom, this.ProductCode),
                                                    AppResources.Global_Invalid);
                this.BackorderedQuantity = 0;
                return false;
            }
            else if (!this._deliveredQty.HasValue && !this._backorderQty.HasValue)
            {
                // Reached when neither a delivered nor a backordered quantity has been entered.
                await this.userPrompts.AlertAsync(AppResources.DeliveryPage_Validation_NonDeliveryAlertText, AppResources.Global_Invalid);
                return false;
            }
            else if (this._deliveredQty.GetValueOrDefault(0) == 0 && this._backorderQty.GetValueOrDefault(0) == 0)
            {
                // A delivered quantity of 0 with a backorder of 0 is allowed only after
                // confirmation.
                var confirm = await this.userPrompts.ConfirmAsync(AppResources.MeteredDeliveryPage_Validation_ZeroDeliveryZeroBackOrder,
                                                                    AppResources.Global_Confirm,
                                                                    AppResources.Global_Yes,
                                                                    AppResources.Global_No);


                if (!confirm)
                {
                    return false;
                }
            }

            // When a compartment is required, one must have been chosen, either by scanning it or
            // through PickCompartmentCommand.
            if (this.CompartmentRequired && this.Compartment is null)
            {
                await this.userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_MissingOtherCompartmentAlertText,
                                                                AppResources.InvMgmtOpsPage_MissingCompartment);

                return false;
            }

            if (this._captureNondeliveryReason)
            {
                //if none-delivered, check preference for how to handle

                if (this.podHelpers.ShouldGetUnderDeliverWarning(orderQty,
                                                                deliveryQty,
                                                                this._backorderQty.GetValueOrDefault(),
                                                                false))
                {
                    // The prompt wording tells a partial delivery apart from no delivery at all: a
                    // delivered quantity of 0 selects the non-delivery text.
                    var nondeliveryPrefix = AppResources.MeteredDeliveryPage_Validation_UnderDeliverPartialDelivery;

                    if (deliveryQty == 0)
                    {
                        nondeliveryPrefix = AppResources.MeteredDeliveryPage_Validation_UnderDeliverNonDelivery;
                    }

                    if (!string.IsNullOrWhiteSpace(nondeliveryPrefix))
                    {
                        var alertMessage = string.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTextFormat,
                                                         deliveryQty,
                                                         orderQty,
                                                         this.ProductCode);

                        await this.userDialogs.AlertAsync(alertMessage,
                                                          AppResources.MeteredDeliveryPage_Validation_UnderDeliverNoticeAlertTitle,
                                                          AppResources.Global_Next);

                        // The user picks one of the configured non-delivery reasons; choosing
                        // Cancel fails validation.
                        var reason = await this.userDialogs.ActionSheetAsync(string.Format(AppResources.MeteredDeliveryPage_Validation_UnderDeliverReasonActionSheetTextFormat, nondeliveryPrefix, this.ProductCode),
                            AppResources.Global_Cancel,
                            null,
                            null,
                            this._nonDeliveryReasons.ToArray());

                        // When this preference is on, every reason, not only Other, asks for extra
                        // text.
                        var requireAdditionalContext = this.database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY, AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE);

                        if (reason == AppResources.Global_Cancel)
                        {
                            this._detail.NonDeliveryReason = null;
                            return false;
                        }
                        else if (reason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase) || requireAdditionalContext)
                        {
                            // Asks for free text to go with the chosen reason.
                            var additionalInput = await this.userDialogs.PromptAsync(AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText, AppResources.Global_Other, AppResources.Global_Save, AppResources.Global_Cancel, "");

                            // Missing text, or text shorter than _minimumOtherLength after
                            // trimming, fails only when the reason is Other. For any other reason,
                            // the save goes ahead with the reason alone.
                            if (!additionalInput.Ok
                                || string.IsNullOrWhiteSpace(additionalInput.Text)
                                || additionalInput.Text.Trim().Length < this._minimumOtherLength)
                            {
                                if (reason.Equals(AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
                                {
                                    return false;
                                }
                            }

                            // Extra text is joined to the reason with a pipe. For example,
                            // "Damaged" with " box crushed " becomes "Damaged|box crushed".
                            var separatorText = string.Empty;

                            if (!string.IsNullOrWhiteSpace(additionalInput.Text))
                            {
                                separatorText = "|" + additionalInput.Text.Trim();
                            }

                            reason = reason + separatorText;
                        }

                        // The chosen reason is written to the detail now but is persisted only
                        // when SaveOrderDetail runs.
                        this._detail.NonDeliveryReason = reason;
                        reason = null;
                    }
                }
            }
            else
            {
                //go with normal underdeliver warning/prompt
                if (deliveryQty > 0 &&
                    deliveryQty < orderQty && this._detail.LineNum > 0)
                {
                        // Without reason capture, a partial delivery on a line with LineNum above
                        // 0 needs only a yes or no. For example, delivering 2 of 4 asks, while
                        // delivering 0 of 4 does not.
                        var confirm = await this.userPrompts.ConfirmAsync(AppResources.DeliveryPage_Validation_UnderdeliveryAlertText,
                                                                        AppResources.Global_Confirm,
                                                                        AppResources.Global_Yes,
                                                                        AppResources.Global_No);

                        if (!confirm)
                        {
                            return false;
                        }
                }
            }

            // A positive backorder needs a reason from the configured list when capture is on.
            if (this._captureBackorderReason && this._backorderQty.GetValueOrDefault() > 0)
            {
                var backorderReason = await this.userDialogs.ActionSheetAsync(AppResources.OrderDetail_BackorderReasonActionSheetTitle,
                    AppResources.Global_Cancel,
                    null,
                    null,
                    this._backorderReasons.ToArray());

                // Cancelling the backorder reason also zeroes BackorderedQuantity before failing.
                if (backorderReason == AppResources.Global_Cancel)
                {
                    this.BackorderedQuantity = 0;

                    this._detail.BackorderReason = null;
                    return false;
                }
                else
                {
                    this._detail.BackorderReason = backorderReason;
                }
            }

            // Over-delivery asks for confirmation only when the ratio is strictly above 1.5. For
            // example, 7 delivered against 4 ordered gives 1.75 and asks, while 6 against 4 gives
            // exactly 1.5 and does not.
            if (deliveryQty > 0
                && deliveryQty > orderQty
                && this._detail.LineNum > 0
                && (deliveryQty / orderQty > 1.5))
            {
                var confirm = await this.userPrompts.ConfirmAsync(AppResources.DeliveryPage_Validation_OverDeliverAlertText,
                                                                        AppResources.Global_Confirm,
                                                                        AppResources.Global_Yes,
                                                                        AppResources.Global_No);
                if (!confirm)
                {
                    return false;
                }
            }

            // Reached only when every prompt above was accepted.
            return true;
        }

        private async Task MenuCommandHandler()
        {
            await Close();
        }

        /// <summary>
        /// Passes the typed text with manualEntry set to true, so the record built from it is
        /// flagged IsManual.
        /// </summary>
        private async Task EnterBatchNumberCommandHandler()
        {
            string barcode = this.SerialNumber;

            if (!string.IsNullOrEmpty(barcode))
            {
                await ProcessBarcode(barcode, true);
            }
        }

        /// <summary>
        /// Without a usable camera, the user is told to enter the number by hand instead.
        /// </summary>
        private async Task ScanBarcodeCommandHandler()
        {
            if (CanUseCamera)
            {
                this.CameraScanRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                var message = AppResources.CameraScan_NoCameraAvailableAlertMessage + " " + AppResources.SerializedPackageDelivery_EnterManuallyAlertText;

                await this.userPrompts.AlertAsync(message,
                                                  AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Validation and saving run inside one try. Any exception is reported to instrumentation
        /// with the item and order, then shown as a red toast; it is not rethrown, so the page
        /// stays open.
        /// </summary>
        public async override Task Save()
        {
            try
            {
                var isValid = await this.IsItemValid();

                if (isValid)
                {
                    await this.SaveOrderDetail();
                }
            }
            catch (Exception ex)
            {
                // Built inside the catch, so the error report carries the page's context at the
                // moment of failure.
                var metaData = this.BuildErrorContext();

                this.instrumentation.ReportError(ex, $"Error saving order detail for item '{this._detail.ItemID}' on order '{this._orderNumber}'", metaData, this._detail.DetailRefId, "OrderDetail");

                var toastConfig = new ToastConfig(AppResources.MeteredDeliveryPage_SaveErrorToastMessage);

                toastConfig.BackgroundColor = Color.Red;
                toastConfig.MessageTextColor = Color.Silver;

                this.userDialogs.Toast(toastConfig);
            }
        }

        protected virtual async Task SaveOrderDetail()
        {
            // IsDelivered is set even when the quantity is unchanged.
            this.Detail.IsDelivered = true;

            // The stored delivered quantity is signed: a pickup of 3 is stored as -3.
            var deliverQty = this._deliveredQty.GetValueOrDefault();

            if (this.IsPickup)
            {
                deliverQty = deliverQty * (-1);
            }

            // When the stored delivered quantity already equals the new quantity, no inventory or
            // audit are written.
            if (this.Detail.ResolvedDeliveredQuantity != deliverQty)
            {
                // A stored null counts as 0. For example, going from 2 to 5 gives a change of 3,
                // and going from null to a pickup of -3 gives a change of -3.
                var deliveryQtyChange = deliverQty - this.Detail.ResolvedDeliveredQuantity.GetValueOrDefault();

                this.Detail.ResolvedDeliveredQuantity = deliverQty;
                this.Detail.ItemTotalPrice = this.ItemTotalPrice;
                this.Detail.ItemTotalTax = this.ItemTotalTax;
                this.Detail.ItemTotal = this.ItemTotal;

                // The compartment is adjusted by the negated change, rounded to two decimals.
                // Delivering 3 more removes 3 from the compartment, and a pickup of 3 adds 3.
                if (this.Compartment != null)
                {
                    this.podHelpers.UpdateCompartmentInventory(this._detail.ItemRefId,
                                                               this._compartment.Compartment,
                                                               Math.Round(deliveryQtyChange, 2) * -1,
                                                               this._detail.DetailRefId,
                                                               "OrderDetail");
                }

                // The audit text uses the DeliverQty property, which does not carry the pickup
                // sign applied above.
                this.database.CreateAuditRecord($"{this.DeliverQty}{this._uom} delivered on line '{this._detail.LineNum}' for product '{this._productCode}' in order '{this._orderNumber}'",
                                                AppConstants.g_AUDITTYPE_MOBILE,
                                                LogLevel.Informational, 
                                                this._detail.DetailRefId,
                                                "OrderDetail");
            }

            // The backorder quantity is written on every save, with an empty value stored as 0.
            this.Detail.BackorderQuantity = this._backorderQty.GetValueOrDefault(0);


            // The stored records are replaced with the current list, so entries removed on the
            // page are removed from the detail as well.
            this.Detail.AssetFillingRecords.Clear();

            foreach (var record in this.BatchNumbers)
            {
                this.Detail.AssetFillingRecords.Add(record.GetCoreData());
            }

            this.database.SaveOrderDetail(this.Detail);

            // Other listeners learn about the change only after the detail has been saved.
            var publish = this.eventAggregator.GetEvent<OrderDetailUpdatedEvent>();

            publish.Publish(this._detail);

            this.userDialogs.Toast(AppResources.MeteredDeliveryPage_SaveSuccessToastMessage, TimeSpan.FromMilliseconds(1000));

            // Goes back with the order's RefId. If navigation fails, the detail has already been
            // saved, and the failure is only shown and logged.
            var result = await this.navigationService.GoBackAsync(new NavigationParameters { { "orderId", this._detail.OrderRefId } }, true);

            if (!result.Success)
            {
                await this.userPrompts.AlertAsync(string.Format(AppResources.Global_GenericCloseErrorFormat, "delivery", result.Exception.Message),
                                                  AppResources.Global_NavigationErrorTitle);
                this.instrumentation.Verbose(string.Format("Could not close delivery screen: {0}", result.Exception));
            }
        }

        /// <summary>
        /// Strips the configured prefix from the barcode, then checks whether it names a
        /// compartment. A compartment match only sets Compartment: no quantity is asked and
        /// SerialNumber is left as typed. Any other barcode asks for a quantity, defaulting to 1,
        /// and a cancelled prompt does nothing. Nothing checks whether the barcode is already in
        /// the list, so scanning it again adds a second entry.
        /// </summary>
        public async Task ProcessBarcode(string rawBarcode, bool manualEntry = false)
        {
            string barcode = this.podHelpers.GetBarcodeWithoutPrefix(rawBarcode);

            var compartmentValidation = this.IsCompartmentValid(barcode);

            if (compartmentValidation.Item1)
            {
                // Did we scan a compartment
                this.Compartment = compartmentValidation.Item2;
            }
            else
            {
                var promptConfig = new PromptConfig()
                {
                    Message = AppResources.SerializedPackagedDeliveryPage_QuantityPromptText,
                    Title = AppResources.Global_Quantity,
                    OkText = AppResources.Global_Add,
                    CancelText = AppResources.Global_Cancel,
                    Placeholder = AppResources.Global_Quantity,
                    Text = "1",
                    InputType = InputType.Number
                };

                var qtyResponse = await this.userDialogs.PromptAsync(promptConfig);

                if (qtyResponse.Ok)
                {
                    // Only whole numbers above zero are taken. Input such as "1.5", "0" or an
                    // empty text shows the invalid alert and adds nothing.
                    if (int.TryParse(qtyResponse.Text.Trim(), out var qty) && qty > 0)
                    {
                        // The stripped barcode is stored as both the asset barcode and the
                        // customer asset ID, with the product code as its description and the
                        // current time as both start and end.
                        var assetFillingRecord = new AssetFillingRecord()
                        {
                            OrderDetailRefId = _detail.DetailRefId,
                            AssetBarcode = barcode,
                            CustomerAssetId = barcode,
                            AssetDescription = ProductCode,
                            Quantity = Convert.ToDouble(qty),
                            StartTime = DateTime.Now,
                            EndTime = DateTime.Now,
                            IsManual = manualEntry,
                            ItemRefId = this.Detail.ItemRefId
                        };

                        var batchNumber = App.IocContainer.Resolve<SerializedPackagedItemViewModel>
                                                           (new ParameterOverride("core", assetFillingRecord),
                                                            new ParameterOverride("productCode", this.ProductCode));

                        // Adding the entry recomputes DeliverQty through the list handler.
                        // Clearing SerialNumber empties the entry field and disables
                        // EnterBatchNumberCommand until new text is typed.
                        this.BatchNumbers.Add(batchNumber);
                        this.SerialNumber = null;
                    }
                    else
                    {
                        await this.userPrompts.AlertAsync(AppResources.SerializedPackagedDeliveryPage_Barcode_InvalidQuantityAlertText,
                                                          AppResources.Global_Invalid);
                    }
                }
            }
        }

        /// <summary>
        /// Removes both aggregator subscriptions so that published barcodes and delete requests
        /// stop reaching this instance.
        /// </summary>
        public override void Dispose()
        {
            this.eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
            this.eventAggregator.GetEvent<BatchNumberDeletedEvent>().Unsubscribe(this.deleteToken);
            
        }

        #endregion

        #region Event Handlers



        #endregion
    }
}
