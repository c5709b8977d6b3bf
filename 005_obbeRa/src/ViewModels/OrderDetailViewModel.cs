/*
 * Presents one order line (an OrderDetail) for viewing and acting on during a delivery. The Detail
 * setter copies the line's quantities, unit, descriptions and notes into bindable properties, and
 * computed properties turn them into display text, totals and Can* enable flags. DeliverAsOrdered
 * and MarkNotDelivered confirm with the user, change the shared OrderDetail, write an audit
 * record, save it, refresh bindings and can publish OrderDetailUpdatedEvent. The other actions
 * appear in an action sheet built from the enabled flags, and a choice only publishes an event for
 * other code to handle. Every flag requires CanEdit, which starts false, so a caller must set it
 * before anything becomes actionable.
 */
using System;
using System.Threading.Tasks;
using obbeRa.Models.DataModel;
using System.Collections.Generic;
using obbeRa.Services.Interfaces;
using System.Windows.Input;
using obbeRa.Extensions;
using Prism.Events;
using obbeRa.Events;
using System.Linq;
using MvvmHelpers;
using Prism.Mvvm;
using obbeRa.Services.Interfaces.Orders;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
	public partial class OrderDetailViewModel : BindableBase
	{
		private readonly string _orderNumber;
		private readonly string _orderType;
		private readonly bool _showCustomerSpecificProductInfo;
		private readonly bool _captureNonDeliveryReason;
		private readonly bool _captureBackorderReason;
		private readonly bool _canSplitDelivery;
		private readonly bool _canSubstituteDelivery;
		private readonly bool manualMode;
		private readonly bool _requireCompartment;
		/// <summary>
		/// True when either the global setting or the constructor argument asks for manual mode;
		/// while true, CanDeliverManually is false.
		/// </summary>
		private readonly bool _manualMode;
		/// <summary>
		/// Set once in the constructor from the optional Asset forms and never refreshed, so forms
		/// added later do not enable CanFillOutForms.
		/// </summary>
		private readonly bool _formsAvailable;

		private readonly IDeliveryDb database;
		private readonly IPODHelpers podHelpers;
		private readonly IAppSettings settings;
		private readonly IEventAggregator eventAggregator;
		private readonly IOrderManager orderManager;
		private readonly IUserDialogs userDialogs;
		private readonly IUserPrompts userPrompts;
		private readonly IStatusColorGenerator colorGenerator;
		private readonly IMobileFormsHelpers mobileForms;

		/// <summary>
		/// Shown as choices when a non-delivery reason is captured, so it must be non-null whenever
		/// captureNonDeliveryReason is true.
		/// </summary>
		private readonly List<string> nonDeliveryReasons;
		private readonly bool _allowBackorder;
		private readonly List<string> backorderReasons;

		public ICommand ActionListMenuCommand { get; private set; }

		public OrderDetailViewModel(
			IAppSettings settings,
			IDeliveryDb database,
			IPODHelpers podHelpers,
			IEventAggregator eventAggregator,
			IUserPrompts userPrompts,
			IOrderManager orderManager,
			IUserDialogs userDialogs,
			IStatusColorGenerator colorGenerator,
			IMobileFormsHelpers mobileForms,
			bool showCustomerProductInfo,
			OrderDetail detail,
			string orderNumber,
			string orderType,
			bool captureNonDeliveryReason,
			List<string> nonDeliveryReasons,
			bool allowBackorder,
			bool captureBackorderReason,
			List<string> backorderReasons,
			bool canSplitDelivery,
			bool canSubstituteDelivery,
			bool manualMode,
			bool requireCompartment)
		{
			this.nonDeliveryReasons = nonDeliveryReasons;
			this.backorderReasons = backorderReasons;

			this.colorGenerator = colorGenerator;
			this.mobileForms = mobileForms;
			this.userDialogs = userDialogs;
			this.userPrompts = userPrompts;
			this.orderManager = orderManager;
			this.eventAggregator = eventAggregator;
			this.settings = settings;
			this.podHelpers = podHelpers;
			this.database = database;

			_orderNumber = orderNumber;
			_showCustomerSpecificProductInfo = showCustomerProductInfo;
			_captureNonDeliveryReason = captureNonDeliveryReason;
			_allowBackorder = allowBackorder;
			_captureBackorderReason = captureBackorderReason;
			_canSplitDelivery = canSplitDelivery;
			_canSubstituteDelivery = canSubstituteDelivery;
			this.manualMode = manualMode;
			_requireCompartment = requireCompartment;
			// Example: GlobalManualMode false and manualMode true gives true; both false gives
			// false.
			_manualMode = this.settings.GlobalManualMode || manualMode;

			// Enabled when at least one menu entry would be offered. ObservesProperty re-checks
			// CanExecute when the named properties raise change notifications, and CanEdit and
			// IsBulk cover the computed flags that never raise their own.
			ActionListMenuCommand = new Prism.Commands.DelegateCommand<OrderDetailViewModel>
				(async (obj) => { await HandleActionListMenuCommand(obj); }, (obj) => { return (CanPumpFromDrum || CanDeliverManually || CanSplitDelivery || CanDeliverDropSale || CanSubstituteDelivery || CanFillOutForms); })
				.ObservesProperty(() => CanPumpFromDrum)
				.ObservesProperty(() => CanDeliverManually)
				.ObservesProperty(() => CanSplitDelivery)
				.ObservesProperty(() => CanDeliverDropSale)
				.ObservesProperty(() => CanSubstituteDelivery)
				.ObservesProperty(() => CanFillOutForms)
				.ObservesProperty(() => CanEdit)
				.ObservesProperty(() => IsBulk);

			// The action runs on the command parameter, not on this instance, so the binding must
			// pass a view model as the parameter.
			ItemNotDeliveredCommand = new Prism.Commands.DelegateCommand<OrderDetailViewModel>
				(async (obj) => { await obj.MarkNotDelivered(true); }, (obj) => { return CanMarkNotDelivered; })
				.ObservesProperty(() => CanEdit)
				.ObservesProperty(() => Detail);

			ItemDeliveredAsOrderedCommand = new Prism.Commands.DelegateCommand<OrderDetailViewModel>
				(async (obj) => { await obj.DeliverAsOrdered(true); }, (obj) => { return CanDeliverAsOrdered; })
				.ObservesProperty(() => IsBulk)
				.ObservesProperty(() => CanEdit);

			// Each published reading is appended to whichever Detail this instance holds when the
			// event arrives.
			eventAggregator.GetEvent<StickReadingAddedEvent>().Subscribe((obj) => { Detail.StickReadings.Add(obj); });

			_orderType = orderType;
			// Must come after _showCustomerSpecificProductInfo is assigned, because the setter's
			// callback reads it to choose description and code. The callback runs only when the
			// value changes, and it dereferences detail, so detail must be non-null.
			Detail = detail;

			// Any() means one optional form for the Asset hook is enough to enable the forms
			// entry.
			_formsAvailable = this.mobileForms.GetOptionalFormsForObjectType(MobileFormHook.Asset).Any();

			UpdateDataBindings();
		}

		public ICommand ItemDeliveredAsOrderedCommand { get; protected set; }
		public ICommand ItemNotDeliveredCommand { get; protected set; }

		/// <summary>
		/// Gates every action. A change raises the two flags the direct commands use; the menu
		/// command observes CanEdit itself.
		/// </summary>
		private bool _canEdit = false;
		public bool CanEdit
		{
			get { return _canEdit; }
			set { SetProperty(ref _canEdit, value, () => { RaisePropertyChanged(nameof(CanDeliverAsOrdered)); RaisePropertyChanged(nameof(CanMarkNotDelivered)); }); }
		}

		private bool _isDeliveryComplete = false;
		public bool IsDeliveryComplete
		{
			get { return _isDeliveryComplete; }
			set { SetProperty(ref _isDeliveryComplete, value); }
		}

		private bool _isBulk;
		public bool IsBulk
		{
			get { return _isBulk; }
			set { SetProperty(ref _isBulk, value); }
		}

		/// <summary>
		/// Unlike the other menu flags, this one does not require a bulk line. A null settings
		/// object counts as an unmetered vehicle, and the decision then rests on the unit of
		/// measure.
		/// </summary>
		public bool CanPumpFromDrum
		{
			get
			{
				if (CanEdit)
					if (settings?.IsVehicleMetered ?? false)
						return podHelpers.IsProductPumpFromDrum(Uom);
				return false;
			}
		}

		/// <summary>
		/// Needs an editable bulk line on a metered vehicle whose item group allows gravity drop.
		/// </summary>
		public bool CanDeliverDropSale
		{
			get
			{
				if (CanEdit && IsBulk)
					if (settings?.IsVehicleMetered ?? false)
						if (podHelpers.CanGravityDrop(ItemGroup))
							return true;
				return false;
			}
		}

		/// <summary>
		/// Needs a meter URL as well as a metered vehicle. Example: with GlobalManualMode true this
		/// is false even when MeterURL is set.
		/// </summary>
		public bool CanDeliverManually
		{
			get
			{
				if (CanEdit && IsBulk)
					if (settings?.IsVehicleMetered ?? false)
						if (!string.IsNullOrEmpty(settings?.MeterURL))
							return !_manualMode;
				return false;
			}
		}

		public bool CanSplitDelivery
		{
			get { return CanEdit && IsBulk && _canSplitDelivery; }
		}

		public bool CanSubstituteDelivery
		{
			// Pickup lines are excluded. _detail is read directly, so this needs a non-null
			// Detail.
			get { return CanEdit && IsBulk && _canSubstituteDelivery && !_detail.IsPickup; }
		}

		public bool CanDeliverAsOrdered
		{
			// Covers non-bulk lines only; bulk lines go through the menu actions.
			get { return CanEdit && !IsBulk && !_detail.IsDelivered; }
		}

		public bool CanMarkNotDelivered
		{
			get
			{
				// A bulk line can be marked not delivered only while it has no asset filling
				// records; a non-bulk line can be marked regardless.
				if (CanEdit)
					if(!IsBulk || (IsBulk && !Detail.AssetFillingRecords.Any()))
						if (!_detail.IsDelivered)
							return true;
				return false;
			}
		}

		public bool CanFillOutForms
		{
			get { return CanEdit && _formsAvailable; }
		}
		private OrderDetail _detail;
		public OrderDetail Detail
		{
			get { return _detail; }
			set
			{
				// Each setter below raises its own notification, and the quantity and unit setters
				// also raise OrderDisplayLine.
				SetProperty(ref _detail, value, () =>
				{
					OrderQty = _detail.DisplayedOrderedQuantity;
					DeliverQty = _detail.DisplayedDeliveredQuantity;
					BackorderedQty = _detail.BackorderQuantity;
					Uom = _detail.Uom;
					// With the customer-specific flag set, the harmonized description and code
					// replace the item's own.
					ItemDesc = _showCustomerSpecificProductInfo ? _detail.HarmonizedProductDescription : _detail.ItemDesc;
					ProductCode = _showCustomerSpecificProductInfo ? _detail.HarmonizedProductCode : _detail.ResolvedItemId;
					ItemBarcode = _detail.Barcode;
					ItemGroup = _detail.ItemGroupName;
					ItemSubGroup = _detail.ItemSubGroupName;
					IsBulk = _detail.IsBulk;
					BOL = _detail.BOL;
					NotToExceed = _detail.NotToExceed;

					// Null notes become an empty string so the pickup prefix can be joined safely.
					string notes = (_detail.LineNotes ?? "").Trim();
					// A negative resolved quantity marks a pickup. The uppercased pickup heading
					// goes on its own line above the notes: "Gate code" becomes
					// "***HEADING***\nGate code".
					if (_detail.ResolvedOrderedQuanity < 0)
						notes = "***" + Resources.AppResources.MeteredDeliveryPage_PickupNotes.ToUpper() + "***\n" + notes;
					LineNotes = notes;
				});
			}
		}

		private string _bol;
		public string BOL
		{
			get { return _bol; }
			set { SetProperty(ref _bol, value); }
		}

		private double _orderQty;
		public double OrderQty
		{
			get { return _orderQty; }
			set { SetProperty(ref _orderQty, value, () => RaisePropertyChanged(nameof(OrderDisplayLine))); }
		}

		private bool _notToExceed;
		public bool NotToExceed
		{
			get { return _notToExceed; }
			set { SetProperty(ref _notToExceed, value); }
		}

		private double? _deliverQty;
		public double? DeliverQty
		{
			get { return _deliverQty; }
			set { SetProperty(ref _deliverQty, value, () => RaisePropertyChanged(nameof(OrderDisplayLine))); }
		}

		private double _backorderQty;
		public double BackorderedQty
		{
			get { return _backorderQty; }
			set { SetProperty(ref _backorderQty, value, () => RaisePropertyChanged(nameof(OrderDisplayLine))); }
		}

		private string _itemDesc;
		public string ItemDesc
		{
			get { return _itemDesc; }
			set { SetProperty(ref _itemDesc, value); }
		}

		private string _itemGroup;
		public string ItemGroup
		{
			get { return _itemGroup; }
			set { SetProperty(ref _itemGroup, value); }
		}

		private string _itemSubGroup;
		public string ItemSubGroup
		{
			get { return _itemSubGroup; }
			set { SetProperty(ref _itemSubGroup, value); }
		}

		private string _uom;
		public string Uom
		{
			get { return _uom; }
			set { SetProperty(ref _uom, value, () => RaisePropertyChanged(nameof(OrderDisplayLine))); }
		}

		private string _productCode;
		public string ProductCode
		{
			get { return _productCode; }
			set { SetProperty(ref _productCode, value); }
		}

		private string _itemBarcode;
		public string ItemBarcode
		{
			get { return _itemBarcode; }
			set { SetProperty(ref _itemBarcode, value); }
		}

		private string _lineNotes;
		public string LineNotes
		{
			get { return _lineNotes; }
			set { SetProperty(ref _lineNotes, value); }
		}

		private Color _statusColor;
		public Color StatusColor
		{
			get { return _statusColor; }
			set { SetProperty(ref _statusColor, value); }
		}

		/// <summary>
		/// The sign of the line's OrderQty picks delivery or pickup wording. The label is padded to
		/// 12 characters for alignment; a longer label is not cut. A delivered quantity is shown as
		/// its absolute value to one decimal in a 6-wide field: -12.5 with "L" gives "  12.5 L".
		/// </summary>
		public string OrderDisplayLine
		{
			get
			{
				string displayText = "";

				if (_detail.OrderQty >= 0)
				{
					displayText = string.Format(Resources.AppResources.OrderDetail_OrderDisplayLineOrderedFormat, _orderQty);
					displayText += string.Format("{0}:", Resources.AppResources.OrderDetail_OrderDisplayLineDelivered).PadRight(12);

					if (!_deliverQty.HasValue)
					{
						displayText += Resources.AppResources.OrderDetail_OrderDisplayLineNotDeliveredYet;
					}
				}
				else
				{
					displayText = string.Format(Resources.AppResources.OrderDetail_OrderDisplayLinePickupFormat, _orderQty);
					displayText += string.Format("{0}:", Resources.AppResources.OrderDetail_OrderDisplayLinePicked).PadRight(12);

					if (!_deliverQty.HasValue)
					{
						displayText += Resources.AppResources.OrderDetail_OrderDisplayLineNotPickedUpYet;
					}
				}

				if (_deliverQty.HasValue)
				{
					displayText += string.Format("{0,6:F1} {1}", Math.Abs(_deliverQty.Value), _uom);
				}

				return displayText;
			}
		}

		public string QtyOrderedLine
		{
			get
			{
				string quantity = "";
				// A pickup's ordered quantity is negative, so that branch shows its absolute
				// value.
				if (_detail.OrderQty >= 0)
				{
					quantity = string.Format(Resources.AppResources.OrderDetail_QtyOrderedLineFormat, _orderQty, _uom);
				}
				else
				{
					quantity = string.Format(Resources.AppResources.OrderDetail_QtyOrderedLinePickupFormat, Math.Abs(_orderQty), _uom);
				}

				return quantity;
			}
		}

		public string QtyDeliveredLine
		{
			get
			{
				string quantity;
				// Takes its sign from ResolvedOrderedQuanity rather than OrderQty. With no
				// delivered quantity it shows the not-yet text; only the pickup branch applies
				// Math.Abs.
				if (_detail.ResolvedOrderedQuanity >= 0)
				{
					if (!_deliverQty.HasValue)
					{
						quantity = Resources.AppResources.OrderDetail_OrderDisplayLineNotDeliveredYet;
					}
					else
					{
						quantity = string.Format(Resources.AppResources.OrderDetail_QtyDeliveredLineFormat, _deliverQty, _uom);
					}
				}
				else
				{
					if (!_deliverQty.HasValue)
					{
						quantity = Resources.AppResources.OrderDetail_OrderDisplayLineNotPickedUpYet;
					}
					else
					{
						quantity = string.Format(Resources.AppResources.OrderDetail_QtyDeliveredLinePickupFormat, Math.Abs(_deliverQty.Value), _uom);
					}
				}

				return quantity;
			}
		}

		public string BackorderedLine
		{
			get
			{
				return string.Format(Resources.AppResources.OrderDetail_BackorderLineFormat, _backorderQty, _uom);
			}
		}

		/// <summary>
		/// Totals are computed by the OrderDetail from the delivered quantity; a null quantity
		/// counts as 0.
		/// </summary>
		public virtual double ItemTotalTax
		{
			get { return _detail.CalculateTax(_deliverQty.GetValueOrDefault()); }
		}

		public virtual double ItemTotalPrice
		{
			get { return _detail.CalculateItemPrice(_deliverQty.GetValueOrDefault()); }
		}

		public virtual double ItemTotal
		{
			get { return _detail.CalculateItemTotal(_deliverQty.GetValueOrDefault()); }
		}

		/// <summary>
		/// Does nothing if the line is already delivered or the user cancels. The delivered
		/// quantity is set to the displayed ordered quantity and read back through
		/// DisplayedDeliveredQuantity.
		/// </summary>
		public async Task DeliverAsOrdered(bool sendMessage = false)
		{
			if (!_detail.IsDelivered)
			{
				if (await userPrompts.ConfirmAsync(
						Resources.AppResources.OrderDetail_DeliverAsOrderedConfirmText,
						Resources.AppResources.Global_Confirm,
						Resources.AppResources.Global_Ok,
						Resources.AppResources.Global_Cancel))
				{
					_detail.IsDelivered = true;
					_detail.ResolvedDeliveredQuantity = _orderQty;
					DeliverQty = _detail.DisplayedDeliveredQuantity;
					// These must follow the DeliverQty assignment because the total properties
					// read _deliverQty; set earlier they would use the old or default quantity.
					_detail.ItemTotalTax = ItemTotalTax;
					_detail.ItemTotalPrice = ItemTotalPrice;
					_detail.ItemTotal = ItemTotal;
					StatusColor = colorGenerator.GetStatusColorForOrderDetail(_detail);

					// The quantity and unit are joined with no space: 50 and "L" give "50L
					// delivered on line ...".
					database.CreateAuditRecord($"{_deliverQty}{_uom} delivered on line '{_detail.LineNum}' for product '{_detail.ItemID}' in order '{_orderNumber}'", AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Normal, _detail.DetailRefId, nameof(OrderDetail));
					database.SaveOrderDetail(_detail);

					// Compartment inventory changes only when compartments are required. It is
					// awaited after the save and before bindings refresh.
					if (_requireCompartment)
					{
						await orderManager.UpdateCompartmentInventoryForOrderDetail(_detail, DeliverQty.GetValueOrDefault());
					}

					UpdateDataBindings();

					// The commands pass true, so other listeners learn of the change; direct
					// callers can leave the event out.
					if (sendMessage)
						eventAggregator.GetEvent<OrderDetailUpdatedEvent>().Publish(_detail);
				}
			}
		}

		/// <summary>
		/// Does nothing if the line is already delivered or the user cancels. A confirmed line is
		/// saved as delivered with zero quantity and zero totals, so both commands are disabled
		/// afterward.
		/// </summary>
		public async Task MarkNotDelivered(bool sendMessage = false)
		{
			if (!_detail.IsDelivered)
			{
				if (await userPrompts.ConfirmAsync(
						Resources.AppResources.OrderDetail_NotDeliveredConfirmText,
						Resources.AppResources.Global_Confirm,
						Resources.AppResources.Global_Ok,
						Resources.AppResources.Global_Cancel))
				{
					// Both reasons are reset before any prompt, so they hold only what this run
					// captures.
					_detail.NonDeliveryReason = _detail.BackorderReason = null;
					if (_captureNonDeliveryReason)
					{
						string reason = await userDialogs.ActionSheetAsync(Resources.AppResources.OrderDetail_NotDeliveredReasonActionSheetTitle, Resources.AppResources.Global_Cancel, null, null, nonDeliveryReasons.ToArray());
						// Both preferences come from the database and fall back to their defaults.
						bool requireContext = database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY, AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE);
						int minLength = database.GetPreferenceValue<int>(AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_PREFERENCE_KEY, AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_DEFAULT_VALUE);

						if (reason != Resources.AppResources.Global_Cancel)
						{
							// Extra text is requested when "Other" is chosen, or for any reason
							// when the preference requires more context.
							if (reason.Equals(Resources.AppResources.Global_Other, StringComparison.OrdinalIgnoreCase) || requireContext)
							{
								PromptResult result = await userDialogs.PromptAsync(Resources.AppResources.OrderPageViewModel_NotDeliveredOtherReasonPromptText, Resources.AppResources.Global_Other, Resources.AppResources.Global_Save, Resources.AppResources.Global_Cancel);

								// Cancelled, blank or too-short text abandons the whole action
								// only for "Other". Example: minLength 10 and text "late" for
								// "Other" returns; the same text for a listed reason is still
								// appended.
								if (!result.Ok || string.IsNullOrWhiteSpace(result.Text) || result.Text.Trim().Length < minLength)
								{
									if (reason.Equals(Resources.AppResources.Global_Other, StringComparison.OrdinalIgnoreCase))
									{
										return;
									}
								}

								string resultText = string.Empty;
								// Added text is joined with a bar: "Damaged" and " box crushed "
								// give "Damaged|box crushed".
								if (!string.IsNullOrEmpty(result.Text.Trim()))
								{
									resultText = $"|{result.Text.Trim()}";
								}

								reason += resultText;
							}

							_detail.NonDeliveryReason = reason;
						}
						else
						{
							return;
						}
					}

					// Answering No skips the backorder, and the line is still marked not
					// delivered. Cancelling the backorder reason sheet returns without saving.
					if (_allowBackorder)
					{
						if (await userPrompts.ConfirmAsync(
								Resources.AppResources.OrderDetail_BackorderConfirmText,
								Resources.AppResources.Global_Backorder,
								Resources.AppResources.Global_Yes,
								Resources.AppResources.Global_No))
						{
							if (_captureBackorderReason)
							{
								string reason = await userDialogs.ActionSheetAsync(Resources.AppResources.OrderDetail_BackorderReasonActionSheetTitle, Resources.AppResources.Global_Cancel, null, null, backorderReasons.ToArray());

								if (reason != Resources.AppResources.Global_Cancel)
									_detail.BackorderReason = reason;
								else
									return;
							}

							// The full resolved ordered quantity is backordered.
							_detail.BackorderQuantity = _detail.ResolvedOrderedQuanity;
						}
					}

					_detail.IsDelivered = true;
					_detail.ResolvedDeliveredQuantity = 0;
					_detail.ItemTotalTax = 0;
					_detail.ItemTotalPrice = 0;
					_detail.ItemTotal = 0;
					StatusColor = colorGenerator.GetStatusColorForOrderDetail(_detail);
					DeliverQty = _detail.DisplayedDeliveredQuantity;
					BackorderedQty = _detail.BackorderQuantity;

					database.CreateAuditRecord($"line '{_detail.LineNum}' for product '{_detail.ItemID}' in order '{_orderNumber}' marked 'Not Delivered'", AppConstants.g_AUDITTYPE_MOBILE, Models.DataModel.Audit.LogLevel.Normal, _detail.DetailRefId, nameof(OrderDetail));
					database.SaveOrderDetail(_detail);

					UpdateDataBindings();

					if (sendMessage)
						eventAggregator.GetEvent<OrderDetailUpdatedEvent>().Publish(_detail);
				}
			}
		}

		/// <summary>
		/// Raises the computed properties that have no setter of their own. Raising Detail lets
		/// bindings to its sub-properties re-read them.
		/// </summary>
		private void UpdateDataBindings()
		{
			RaisePropertyChanged(nameof(Detail));
			RaisePropertyChanged(nameof(StatusColor));
			RaisePropertyChanged(nameof(QtyDeliveredLine));
			RaisePropertyChanged(nameof(BackorderedLine));
			RaisePropertyChanged(nameof(CanMarkNotDelivered));
			RaisePropertyChanged(nameof(CanDeliverAsOrdered));
			RaisePropertyChanged(nameof(CanDeliverManually));
			RaisePropertyChanged(nameof(CanFillOutForms));
		}

		/// <summary>
		/// Builds the choices in a fixed order from the enabled flags, and shows no sheet when none
		/// apply. The chosen label is matched against the resource strings, so cancel or an
		/// unmatched label does nothing. Split and substitution publish the OrderDetail; the other
		/// choices publish the view model.
		/// </summary>
		private async Task HandleActionListMenuCommand(OrderDetailViewModel model)
		{
			List<string> options = new List<string>();
			if (CanPumpFromDrum)
			{
				options.Add(Resources.AppResources.OrderDetail_Menu_PFD);
			}

			if (CanDeliverManually)
			{
				options.Add(Resources.AppResources.OrderDetail_Menu_DeliverManually);
			}

			if (CanDeliverDropSale)
			{
				options.Add(Resources.AppResources.OrderDetail_Menu_GravityDrop);
			}

			if (CanSplitDelivery)
			{
				options.Add(Resources.AppResources.OrderDetail_Menu_SplitDelivery);
			}

			if (CanSubstituteDelivery)
			{
				options.Add(Resources.AppResources.OrderDetail_Menu_Substitution);
			}

			if (CanFillOutForms)
			{
				options.Add(Resources.AppResources.StopViewModel_Menu_FormsGallery);
			}

			if (options.Any())
			{
				string result = await userDialogs.ActionSheetAsync(Resources.AppResources.OrderDetail_Menu_Title, Resources.AppResources.Global_Cancel, null, null, options.ToArray());

				if (result == Resources.AppResources.OrderDetail_Menu_PFD)
				{
					eventAggregator.GetEvent<PumpFromDrumEvent>().Publish(model);
				}
				else if (result == Resources.AppResources.OrderDetail_Menu_DeliverManually)
				{
					eventAggregator.GetEvent<ManualOrderItemEvent>().Publish(model);
				}
				else if (result == Resources.AppResources.OrderDetail_Menu_SplitDelivery)
				{
					eventAggregator.GetEvent<SplitDeliveryEvent>().Publish(Detail);
				}
				else if (result == Resources.AppResources.OrderDetail_Menu_Substitution)
				{
					eventAggregator.GetEvent<SubstituteDeliveryEvent>().Publish(Detail);
				}
				else if (result == Resources.AppResources.OrderDetail_Menu_GravityDrop)
				{
					eventAggregator.GetEvent<DropSaleEvent>().Publish(model);
				}
				else if (result == Resources.AppResources.StopViewModel_Menu_FormsGallery)
				{
					eventAggregator.GetEvent<OrderDetailMobileFormsEvent>().Publish(model);
				}

			}
		}
	}
}
