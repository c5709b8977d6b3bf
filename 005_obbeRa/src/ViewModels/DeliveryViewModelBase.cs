/*
 * Drives a screen for one order line's delivery or pickup. The constructor reads delivery
 * preferences once. InitializeAsync loads the trip, decides whether a BOL and a compartment are
 * required, and fills the BOL list. Each arrival sets the title and, when needed, rebuilds the
 * compartment list. Changing the selected BOL or compartment refreshes its display string and
 * calls EvaluateUIVisibility, a hook for subclasses, and quantity changes refresh the backorder
 * and price figures taken from the order detail. _detail is never assigned in this class, yet
 * compartment handling, manual BOL entry and Close dereference it, so a subclass must set it
 * first; subclasses also supply Detail and Save.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Globalization;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Models.Exceptions;
using obbeRa.Helpers;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Humanizer;
using MoreLinq;
using Xamarin.CommunityToolkit.Helpers;

namespace obbeRa.ViewModels
{
	/// <summary>
	/// Base for delivery-line screens; Close relies on the derived Save, and EvaluateUIVisibility
	/// is the derived class's hook for reacting to BOL or compartment changes.
	/// </summary>
	public abstract class DeliveryViewModelBase : ViewModelBase
	{
		/// <summary>
		/// Holds compartments for every item plus an added Other entry; the Compartments property
		/// and GetCompartmentNumber narrow it to the current item.
		/// </summary>
		protected List<CompartmentViewModel> _allCompartments = new List<CompartmentViewModel>();
		protected Trip _trip;
		protected OrderDetail _detail;
		protected bool _requireBol;
		protected bool _showCustomerProductInfo;
		/// <summary>
		/// Default BOL text, shown pre-filled in the manual entry prompt and used when the entry is
		/// left blank.
		/// </summary>
		protected readonly string _retainBol;
		protected string _customerName;
		protected bool _allowBackorderEdit;
		/// <summary>
		/// The value "alpha" selects the default keyboard for manual BOL entry; any other value
		/// selects the numeric keyboard.
		/// </summary>
		protected string _bolKeyboardType;
		protected int _minimumOtherLength;
		protected readonly bool _captureBackorderReason;
		protected readonly bool _captureNondeliveryReason;
		/// <summary>
		/// Both reason lists come from pipe-delimited preference strings parsed in the constructor.
		/// </summary>
		protected readonly List<string> _backorderReasons;
		protected readonly List<string> _nonDeliveryReasons;
		protected readonly INavigationService navigationService;
		protected readonly IEventAggregator eventAggregator;
		protected readonly IUserDialogs userDialogs;
		protected readonly IDeliveryDb database;
		protected readonly IAppSettings appSettings;
		protected readonly IInstrumentation instrumentation;
		protected readonly IPODHelpers podHelpers;

		protected bool _requireCompartment;

		protected CompartmentViewModel _compartment;
		protected ObservableCollection<BolViewModel> _bolNumbers;
		protected string _orderNumber;
		protected Guid _customerRefId;
		protected bool _isCod;
		protected BolViewModel _bolNumber;
		protected bool _canChangeBol;
		protected string _uom;
		protected string _itemDesc;
		protected string _productCode;
		protected string _itemNotes;
		protected string _lineNotes;
		protected double _orderedQty;
		protected double? _deliveredQty;
		protected double? _netDeliveredQty;
		private bool _isBulk;
		protected double? _backorderQty;
		private bool _canEdit;
		private bool _showManualBolCommand;
		private bool _showBolPicker;

		public abstract OrderDetail Detail { get; set; }

		protected DeliveryViewModelBase(
			INavigationService navigationService,
			IEventAggregator eventAggregator,
			IUserDialogs userDialogs,
			IUserPrompts userPrompts,
			IDeliveryDb database,
			IAppSettings appSettings,
			IInstrumentation instrumentation,
			IPODHelpers podHelpers)
		{
			this.podHelpers = podHelpers;
			this.instrumentation = instrumentation;
			this.appSettings = appSettings;
			this.database = database;
			this.userPrompts = userPrompts;
			this.userDialogs = userDialogs;
			this.eventAggregator = eventAggregator;
			this.navigationService = navigationService;
			// Preferences are read only here, so a later preference change does not reach an
			// instance that already exists.
			_showCustomerProductInfo = database.GetPreferenceValue<bool>(AppConstants.g_DISPLAY_CUSTOMER_PRODUCT_INFO_PREFERENCE_KEY, AppConstants.g_DISPLAY_CUSTOMER_PRODUCT_INFO_DEFAULT_VALUE);
			_captureBackorderReason = database.GetPreferenceValue<bool>(AppConstants.g_CAPTURE_BACKORDER_REASON_PREFERENCE_KEY, AppConstants.g_CAPTURE_BACKORDER_REASON_DEFAULT_VALUE);
			var backorderReasons = database.GetPreferenceValue<string>(AppConstants.g_CAPTURE_BACKORDER_REASON_CODES_PREFERENCE_KEY, AppConstants.g_DEFAULT_BACKORDER_REASONS);
			// Empty segments are dropped, so "Damaged||Closed" yields two reasons and an empty
			// preference yields an empty list.
			_backorderReasons = new List<string>(backorderReasons.Split('|', StringSplitOptions.RemoveEmptyEntries));
			_captureNondeliveryReason = database.GetPreferenceValue<bool>(AppConstants.g_CAPTURE_NON_DELIVERY_REASON_PREFERENCE_KEY, AppConstants.g_CAPTURE_NON_DELIVERY_REASON_DEFAULT_VALUE);
			var nondeliveryReasons = database.GetPreferenceValue<string>(AppConstants.g_CAPTURE_NON_DELIVERY_REASON_CODES_PREFERENCE_KEY, AppConstants.g_DEFAULT_NONDELIVERY_REASONS);
			_nonDeliveryReasons = new List<string>(nondeliveryReasons.Split('|', StringSplitOptions.RemoveEmptyEntries));
			// The Other reason is compared case-insensitively in the current culture and is
			// appended at the end only when it is not already present.
			if (!_nonDeliveryReasons.Contains(AppResources.Global_Other, StringComparer.Create(CultureInfo.CurrentCulture, true)))
			{
				_nonDeliveryReasons.Add(AppResources.Global_Other);
			}
			AllowBackorderEdit = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_PREFERENCE_KEY, AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_DEFAULT_VALUE);
			_retainBol = database.GetPreferenceValue<string>(AppConstants.g_RETAIN_BOL_PREFERENCE_KEY, AppConstants.g_RETAIN_BOL_DEFAULT_VALUE);
			_bolKeyboardType = this.database.GetPreferenceValue<string>(AppConstants.g_BOL_KEYBOARD_TYPE_PREFERENCE_KEY, AppConstants.g_BOL_KEYBOARD_TYPE_DEFAULT_VALUE);
			_minimumOtherLength = this.database.GetPreferenceValue<int>(AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_PREFERENCE_KEY, AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_DEFAULT_VALUE);
			// The command is enabled only when both CanEdit and CanChangeBol are true; both start
			// false, and ObservesProperty re-checks the command whenever either one changes.
			ShowManualBOLCommand = true;
			ShowBolPicker = true;
			ManualBOLCommand = new DelegateCommand(async () => await ManualBOLCommandHandler(), () => CanEdit && CanChangeBol)
				.ObservesProperty(() => CanChangeBol)
				.ObservesProperty(() => CanEdit);
		}

		/// <summary>
		/// Throws when the "orderDetail" parameter is missing; the detail found here drives the BOL
		/// requirement, the BOL list and the compartment check, but it is not stored in _detail.
		/// </summary>
		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			await base.InitializeAsync(parameters);

			if (!parameters.TryGetValue("orderDetail", out OrderDetail detail))
			{
				throw new NavigationParameterException("orderDetail", AppResources.MeteredDeliveryPage_Init_OrderDetailParameterMissing);
			}

			// With no trip, Guid.Empty is passed as the asset id to both helper checks below.
			_trip = database.GetTrip();
			// Like the compartment check below, a null trip is treated as having no active asset.
			_requireBol = podHelpers.IsBOLRequired(_trip?.ActiveTripAssetRefId ?? Guid.Empty, detail.ItemGroupName);
			// Loads BOLs matching the line's item and pickup flag, and selects the first one if
			// there is any.
			BuildBolList(detail.ItemRefId, detail.IsPickup);
			CompartmentRequired = podHelpers.ShouldValidateCompartment(_trip?.ActiveTripAssetRefId ?? Guid.Empty);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// The title is set on every arrival. The compartment list is built on the first one,
			// unless the page built it already, and rebuilt on returning from another page;
			// compartment data may have changed and the selection is reset.
			Title = $"{OrderNumber} - {_customerName}";
			if (parameters.GetNavigationMode() == NavigationMode.Back || _allCompartments.Count == 0)
			{
				BuildCompartmentList();
			}

			base.OnNavigatedTo(parameters);
		}

		public ICommand ManualBOLCommand { get; private set; }

		public ICommand PickCompartmentCommand { get; protected set; }

		/// <summary>
		/// Prompts for a BOL, pre-filled with the retained BOL, then adds the result to BOLList as
		/// a new zero-quantity entry dated now and selects it; Cancel changes nothing.
		/// </summary>
		private async Task ManualBOLCommandHandler()
		{
			var res = await userPrompts.PromptAsync(AppResources.DeliveryPage_EnterRetainBOLPromptText.UnescapeFormattingCharacters(), AppResources.MainPage_T2T_EnterBOLPromptTitle,
				AppResources.Global_Ok, AppResources.Global_Cancel, _retainBol, (int)(_bolKeyboardType == "alpha" ? InputType.Default : InputType.Number));

			if (res.Ok)
			{
				// The length limit is checked before trimming, so 24 characters plus two trailing
				// spaces (26 in all) is rejected even though it would trim to 24.
				if ((res.Text ?? "").Length > 25)
				{
					//  entry too long
					await userPrompts.AlertAsync(AppResources.DeliveryPage_BOLTooLongAlertText);
				}
				else
				{
					// A blank or whitespace entry falls back to _retainBol; otherwise the text is
					// trimmed, so "  12345 " becomes "12345".
					var text = string.IsNullOrWhiteSpace(res.Text) ? _retainBol : res.Text.Trim();

					var selectedBol = new BolViewModel
					{
						ItemRefId = _detail.ItemRefId,
						BOLNumber = text,
						Quantity = 0,
						OpenDate = DateTime.Now
					};

					// BOLList must already exist, which BuildBolList in InitializeAsync ensures;
					// the entry is added before it is selected so the selection is an item of the
					// list.
					BOLList.Add(selectedBol);
					BOL = selectedBol;
				}
			}
		}

		public bool CompartmentRequired
		{
			get { return _requireCompartment; }
			set { SetProperty(ref _requireCompartment, value); }
		}

		/// <summary>
		/// Builds a new list on each read, holding only entries for the current item, including the
		/// Other entry, which BuildCompartmentList gives the detail's item id.
		/// </summary>
		public List<CompartmentViewModel> Compartments => new List<CompartmentViewModel>(_allCompartments
		                                                                                 .Where(arg => arg.ItemRefId == _detail.ItemRefId));

		public string CompartmentString => Compartment?.DisplayString ?? "";

		public virtual CompartmentViewModel Compartment
		{
			get { return _compartment; }
			set
			{
				SetProperty(ref _compartment, value, () =>
				{
					RaisePropertyChanged(nameof(CompartmentString));
					EvaluateUIVisibility();
				});
			}
		}

		/// <summary>
		/// Replaces the compartment list with fresh database data and resets the selection; it
		/// reads _detail, so _detail must be set before the first navigation arrives.
		/// </summary>
		public void BuildCompartmentList()
		{
			var compartments = database.GetCompartments(false);

			_allCompartments = compartments;
			// The Other entry goes into the list returned by the database, and its very large
			// quantity lets it pass the positive-quantity filter in GetCompartmentNumber.
			_allCompartments.Add(new CompartmentViewModel
			{
				Compartment = AppResources.Global_Other,
				ItemRefId = _detail.ItemRefId,
				Quantity = 1000000                     //  a very large number
			});
			// Clearing the selection raises CompartmentString and runs EvaluateUIVisibility only
			// when a compartment was selected before.
			Compartment = null;
		}

		/// <summary>
		/// Returns the chosen compartment name; returns null when the user cancels or declines the
		/// Other confirmation.
		/// </summary>
		protected async Task<string> GetCompartmentNumber()
		{
			string compartmentValue = null;

			// The sheet offers only compartments for the current item that still have a positive
			// quantity.
			var choice = await userDialogs.ActionSheetAsync(AppResources.MainPage_T2T_AssignCompartmentActionSheetText,
				AppResources.Global_Cancel, null, default(CancellationToken?),
				_allCompartments
				.Where(c => c.ItemRefId == _detail.ItemRefId && c.Quantity > 0)
				.Select(c => c.Compartment)
				.ToArray());

			// Cancel is detected by comparing the returned text with the localized Cancel label.
			if (choice != AppResources.Global_Cancel)
			{
				// Choosing Other records a MISSING_COMPARTMENT event once the user confirms, and
				// the text of Other is then returned as the compartment value.
				if (choice == AppResources.Global_Other)
				{
					//  user wants to indicate a missing compartment, get their confirmation and create an event if so.
					if (await userPrompts.ConfirmAsync(AppResources.Global_OtherPromptText, AppResources.InvMgmtOpsPage_MissingCompartment, AppResources.Global_Yes, AppResources.Global_No))
					{
						//  record an event
						podHelpers.CreateEventMessage("MISSING_COMPARTMENT",
							$"Compartment for item {ItemDesc} on order {OrderNumber} not listed",
							DateTime.Now, DateTime.Now, _detail.OrderRefId, null);
					}
					else
					{
						return null;
					}
				}

				compartmentValue = choice;
			}

			return compartmentValue;
		}

		/// <summary>
		/// Method to validate a given barcode against the compartment list and the current line.
		/// </summary>
		/// <returns>A view model tuple with true, the compartment for the item if everything is okay, false and null compartment if anything isn't okay with the compartment.</returns>
		protected virtual Tuple<bool, CompartmentViewModel, string> IsCompartmentValid(string barcode)
		{
			// Names match regardless of case, so the barcode "c1" finds compartment "C1"; the
			// query is lazy and runs again for each of the checks below.
			var itemsForCompartment = _allCompartments
			                          .Where(c => c.Compartment.Equals(barcode, StringComparison.InvariantCultureIgnoreCase));
			var validationMessage = "";

			if (!itemsForCompartment.Any())
			{
				return new Tuple<bool, CompartmentViewModel, string>(false, null, AppResources.TransportDeliveryPage_CompartmentEmpty);
			}

			// A name that exists only under other items is rejected with a mismatch message rather
			// than an empty-compartment message.
			if (!itemsForCompartment.Any(c => c.ItemRefId == _detail.ItemRefId))
			{
				//  if a compartment of this name exists but it is assigned to a different item then we have warn the user that the compartment is valid but shouldn't be used
				return new Tuple<bool, CompartmentViewModel, string>(false, null, AppResources.TransportDeliveryPage_CompartmentItemMismatch);
			}

			// When several entries for this item share the name, the first one is used.
			var bestMatch = itemsForCompartment.FirstOrDefault(c => c.ItemRefId == _detail.ItemRefId);

			if (bestMatch != null)
			{
				return new Tuple<bool, CompartmentViewModel, string>(true, bestMatch, validationMessage);
			}

			return new Tuple<bool, CompartmentViewModel, string>(false, null, validationMessage);
		}

		public ObservableCollection<BolViewModel> BOLList
		{
			get { return _bolNumbers; }
			set { SetProperty(ref _bolNumbers, value); }
		}

		public string OrderNumber
		{
			get { return _orderNumber; }
			set { SetProperty(ref _orderNumber, value); }
		}

		public Guid CustomerRefId
		{
			get { return _customerRefId; }
			set { SetProperty(ref _customerRefId, value); }
		}

		public bool IsCod
		{
			get{ return _isCod; }
			set
			{
				// ShouldShowPricingInfo reads the same flag, so it is raised here as well.
				SetProperty(ref _isCod, value, () =>
				{
					RaisePropertyChanged(nameof(ShouldShowPricingInfo));
				});
			}
		}

		public BolViewModel BOL
		{
			get { return _bolNumber; }
			set
			{
				// A new BOL refreshes BolString and lets the subclass adjust visibility.
				SetProperty(ref _bolNumber, value, () =>
				{
					RaisePropertyChanged(nameof(BolString));
					EvaluateUIVisibility();
				});
			}
		}

		public string BolString => BOL?.DisplayString ?? "";

		public bool CanChangeBol
		{
			get { return _canChangeBol; }
			set { SetProperty(ref _canChangeBol, value); }
		}

		public bool AllowBackorderEdit
		{
			get { return _allowBackorderEdit;  }
			set { SetProperty(ref _allowBackorderEdit, value); }
		}

		public string UOM
		{
			get { return _uom; }
			set { SetProperty(ref _uom, value); }
		}

		public string ItemDesc
		{
			get { return _itemDesc; }
			set { SetProperty(ref _itemDesc, value); }
		}

		public string ProductCode
		{
			get { return _productCode; }
			set { SetProperty(ref _productCode, value); }
		}

		public string ItemNotes
		{
			get { return _itemNotes; }
			set { SetProperty(ref _itemNotes, value); }
		}

		public string LineNotes
		{
			get { return _lineNotes; }
			set { SetProperty(ref _lineNotes, value); }
		}

		public double OrderQty
		{
			get { return _orderedQty; }
			set
			{
				// The sign of the ordered quantity decides IsPickup, so every prompt and the
				// backorder limit that depend on it are refreshed too.
				SetProperty(ref _orderedQty, value, () =>
				{
					RaisePropertyChanged(nameof(IsPickup));

					RaisePropertyChanged(nameof(OrderQtyDisplay));
					RaisePropertyChanged(nameof(OrderQtyPrompt));
					RaisePropertyChanged(nameof(DeliverQtyPrompt));
					RaisePropertyChanged(nameof(MaxBackorderedQuantity));                    
				});
			}
		}

		/// <summary>
		/// Shows the magnitude, so a pickup ordered as -100 displays 100.
		/// </summary>
		public double OrderQtyDisplay => Math.Abs(OrderQty);

		public LocalizedString OrderQtyPrompt => new LocalizedString(() =>
		{
			return IsPickup ? AppResources.DeliveryPage_OrderQtyPromptPickup : AppResources.DeliveryPage_OrderQtyPromptDelivery;
		});

		public LocalizedString DeliverQtyPrompt => new LocalizedString(() =>
		{
			return IsPickup ? AppResources.DeliveryPage_DeliverQtyPromptPickup : AppResources.DeliveryPage_DeliverQtyPromptDelivery;
		});

		public LocalizedString NetDeliverQtyPrompt => new LocalizedString(() =>
		{
			return IsPickup ? AppResources.DeliveryPage_NetDeliverQtyPromptPickup : AppResources.DeliveryPage_NetDeliverQtyPromptDelivery;
		});

		public LocalizedString NetDeliveryQtyHelperText => new LocalizedString(() =>
		{
			return string.Format(AppResources.DeliveryPage_NetDeliveredHelperTextFormat, IsPickup ? AppResources.Global_PickedUp : AppResources.Global_Delivered);
		});

		public double? DeliverQty
		{
			get { return _deliveredQty; }
			set
			{
				// Changing the gross quantity can change the resolved quantity, which the
				// backorder limit and the three totals use.
				SetProperty(ref _deliveredQty, value, () =>
				{
					RaisePropertyChanged(nameof(MaxBackorderedQuantity));
					RaisePropertyChanged(nameof(ItemTotal));
					RaisePropertyChanged(nameof(ItemTotalTax));
					RaisePropertyChanged(nameof(ItemTotalPrice));
				});
			}
		}

		public double? NetDeliverQty
		{
			get { return _netDeliveredQty; }
			set
			{
				SetProperty(ref _netDeliveredQty, value, () =>
				{
					RaisePropertyChanged(nameof(MaxBackorderedQuantity));
					RaisePropertyChanged(nameof(ItemTotal));
					RaisePropertyChanged(nameof(ItemTotalTax));
					RaisePropertyChanged(nameof(ItemTotalPrice));
				});
			}
		}

		/// <summary>
		/// A net quantity, when one is set, takes precedence: a net of 95 with a gross of 100
		/// resolves to 95.
		/// </summary>
		public double? ResolvedDeliveredQuantity => NetDeliverQty ?? DeliverQty;

		public bool ShouldShowPricingInfo => _isCod;

		/// <summary>
		/// Pickups are stored as negative ordered quantities; zero counts as a delivery.
		/// </summary>
		public bool IsPickup => _orderedQty < 0;

		public bool IsBulk
		{
			get { return _isBulk; }
			set { SetProperty(ref _isBulk, value); }
		}

		public double? BackorderedQuantity
		{
			get { return _backorderQty; }
			set { SetProperty(ref _backorderQty, value); }
		}

		public bool CanEdit
		{
			get { return _canEdit; }
			set { SetProperty(ref _canEdit, value); }
		}

		public bool ShowManualBOLCommand
		{
			get { return _showManualBolCommand; }
			set { SetProperty(ref _showManualBolCommand, value); }
		}

		public bool ShowBolPicker
		{
			get { return _showBolPicker; }
			set { SetProperty(ref _showBolPicker, value); }
		}

		public virtual double ItemTotalTax
		{
			// The tax and both totals below are 0 when there is no detail, and a missing quantity
			// is priced as 0.
			get { return _detail?.CalculateTax(ResolvedDeliveredQuantity ?? 0) ?? 0; }
		}

		public virtual double ItemTotalPrice
		{
			get { return _detail?.CalculateItemPrice(ResolvedDeliveredQuantity ?? 0) ?? 0; }
		}

		public virtual double ItemTotal
		{
			get { return _detail?.CalculateItemTotal(ResolvedDeliveredQuantity ?? 0) ?? 0; }
		}

		public virtual double MaxBackorderedQuantity
		{
			get
			{
				// Backordered amount is the ordered quantity minus what was actually delivered,
				// never below zero. Ordered 100 with 60 delivered gives 40; delivering 120 gives
				// 0. Both are taken as magnitudes, so a pickup of -100 with 60 picked up gives 40.
				var backorderQty = Math.Abs(_orderedQty) - Math.Abs(ResolvedDeliveredQuantity ?? 0);
				return backorderQty >= 0 ? backorderQty : 0;
			}
		}

		/// <summary>
		/// Replaces the whole collection; when the database returns no BOLs, the previous selection
		/// is kept.
		/// </summary>
		public void BuildBolList(Guid itemRefId, bool isPickup)
		{
			BOLList = new ObservableCollection<BolViewModel>(database.GetBolNumbers(itemRefId, isPickup));

			if (_bolNumbers.Any())
			{
				BOL = _bolNumbers.First();
			}
		}

		/// <summary>
		/// Does nothing by default; runs after a BOL or compartment selection changes.
		/// </summary>
		protected virtual void EvaluateUIVisibility()
		{
		}

		/// <summary>
		/// Asks whether to save; Yes hands off to the subclass's Save, and No navigates back with
		/// the order id without saving.
		/// </summary>
		public override async Task Close()
		{
			if (await userPrompts.ConfirmAsync(AppResources.Global_SaveChangesConfirmText, AppResources.Global_SaveChangesConfirmTitle, AppResources.Global_Yes, AppResources.Global_No))
			{
				await Save();
			}
			else
			{
				var res = await navigationService.GoBackAsync(new NavigationParameters { { "orderId", _detail.OrderRefId } }, true, true);
				if (!res.Success)
				{
					// On a failed back navigation the user is shown the exception message and the
					// full exception is logged.
					await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericBackNavigationErrorMessageFormat, "delivery screen", res.Exception.Message), AppResources.Global_NavigationErrorTitle);

					instrumentation.Verbose($"Could not close delivery screen: {res.Exception}");
				}
			}
		}

		/// <summary>
		/// Supplies identifying values for error reports: company, user and trip from the app
		/// settings, plus the order number and product code of this line.
		/// </summary>
		protected override Dictionary<string, string> BuildErrorContext()
		{
			return new Dictionary<string, string>
			{
				["companyCode"] = appSettings.CompanyCode,
				["userName"] = appSettings.UserName,
				["tripCode"] = appSettings.TripCode,
				["orderNumber"] = _orderNumber,
				["productCode"] = _productCode
			};
		}

		/// <summary>
		/// Called by Close when the user chooses to save changes.
		/// </summary>
		public abstract Task Save();
	}
}
