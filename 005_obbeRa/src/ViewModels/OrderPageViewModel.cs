/*
 * Backs the order page by turning an Order passed in navigation parameters into display state
 * (address, time windows, status colours, instructions, cash-on-delivery text, map pins) and into
 * commands that start, complete, scan and act on its detail lines. The constructor wires commands
 * and subscribes to event-aggregator events from detail rows, barcode scanners and split,
 * substitute, drop-sale and pump-from-drum flows, and most of these hand off to TapActionAsync or
 * dedicated handlers. InitializeAsync runs once per instance and reads driver and customer
 * preferences into private flags and reason lists that later handlers consult. Navigation
 * callbacks open and close a scanning window through _safeToScan, and _canSelectItem stops a
 * second detail tap from starting while one is handled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BarcodeScanning.Components;
using obbeRa.Components;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Helpers;
using obbeRa.Locator;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Loads;
using obbeRa.Services.Interfaces.Orders;
using obbeRa.Views;
using MeterService;
using MeterService.Models;
using Microsoft.AppCenter.Analytics;
using Plugin.Geolocator.Abstractions;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using XCT.Popups;
using ZXing;
using Position = Xamarin.Forms.Maps.Position;
using ZXBarcodeFormat = ZXing.BarcodeFormat;

namespace obbeRa.ViewModels
{
    public partial class OrderPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Sentinel one day after DateTime.MinValue: an Rta or Rtd that is null (treated as
        /// MinValue) or at or before this value counts as not set, so orders with no recorded start
        /// or delivery time compare as not started or not delivered.
        /// </summary>
        protected readonly DateTime orderMinDate = DateTime.MinValue.AddDays(1);

        /// <summary>
        /// Each of these tokens is the SubscriptionToken returned by Prism's Subscribe in the
        /// constructor, which Unsubscribe accepts to detach that handler from its event.
        /// </summary>
        private readonly Prism.Events.SubscriptionToken orderStartedToken;

        private readonly Prism.Events.SubscriptionToken manualOrderItemToken;

        private readonly Prism.Events.SubscriptionToken splitDeliveryToken;

        private readonly Prism.Events.SubscriptionToken substituteDeliveryToken;

        private readonly Prism.Events.SubscriptionToken autoSplitToken;

        private readonly Prism.Events.SubscriptionToken pfdToken;

        private readonly Prism.Events.SubscriptionToken barcodeScannedToken;

        private readonly Prism.Events.SubscriptionToken orderDetailUpdatedToken;

        private readonly Prism.Events.SubscriptionToken dropSaleToken;

        private readonly Prism.Events.SubscriptionToken mobileFormsToken;

        private bool _scanMode;

        private Color _statusColor;

        private Color _statusTextColor;

        private bool _inited;

        private bool _isRecovery;

        private string _itemSubgroupName;

        private string _itemGroupName;

        private string _itemId;

        private string _itemDesc;

        private string _calibrationNumber;

        private Guid? _detailRefId;

        /// <summary>
        /// Starts true and is replaced in InitializeAsync by the helper's answer for the order's
        /// customer.
        /// </summary>
        private bool _canAddAssets = true;

        private bool _allowNewItem;

        private bool _showCustomerProductInfo;

        private bool _captureNonDeliveryReason;

        private bool _captureBackorderReason;

        private bool _captureNoFillReason;

        private bool _allowBackorder;

        private bool _canSplitDelivery;

        private bool _canSubstituteDelivery;

        private bool useTruckRouting;

        private bool _requireCompartment;

        private bool _requireBol;

        private int _minimumOtherLength;

        private bool _isTransport;

        private bool _isCompleting;

        private string _compartment;

        private RegisterInfo _selectedRegister;

        /// <summary>
        /// Built in InitializeAsync from a pipe-separated preference string and always ends up
        /// containing the localized Other entry.
        /// </summary>
        private List<string> _nonDeliveryReasons;

        private List<string> _backorderReasons;

        /// <summary>
        /// Parsed from a pipe-separated preference; stays empty when the preference is missing.
        /// </summary>
        private List<string> _noFillReasons;

        /// <summary>
        /// Defaults to ALLOWED until InitializeAsync asks the POD helpers for the current user's
        /// setting; the manual-item handler switches on it to decide whether a PIN is needed.
        /// </summary>
        private TriStateSettingsPreferences requireAuthForManualDelivery = TriStateSettingsPreferences.ALLOWED;

        private OrgAsset tripAsset;

        private DateTime _sequenceEta;

        private readonly IEventAggregator eventAggregator;

        private readonly IGpsManager gpsManager;

        private readonly IMeterHelpers meterHelpers;

        private readonly IPrintingHelpers printingHelpers;

        private readonly IPODHelpers podHelpers;

        private readonly IMeterService meterService;

        private readonly IOrderManager orderManager;

        private readonly IStatusColorGenerator colorGenerator;

        private readonly IInstrumentation instrumentation;

        private readonly IAppSettings settings;

        private readonly IDeviceService deviceService;

        private readonly IMobileFormsHelpers mobileForms;

        private readonly IPlatformSpecific platform;

        private readonly ILoadManager loadManager;

        private readonly INavigationService navigationService;

        private readonly IUserDialogs userDialogs;

        private readonly IDeliveryDb database;

        private bool _hasPhone;

        private Order _order;

        private double _imageWidth;

        private double _imageHeight;

        private ObservableCollection<ILocationViewModel> _mapPinList;

        private bool _completeButtonVisible;

        private bool _canComplete;

        private string _fullAddress;

        private string _startTimeInfo;

        private string _endTimeInfo;

        private string _instructions;

        private string _codDisplay;

        /// <summary>
        /// Protected rather than private, so code outside this class can read or set the backing
        /// field directly.
        /// </summary>
        protected bool _isNotStarted;

        private string _customerName;

        private bool _useAutoMeters;

        private bool _shouldShowPricing;

        private bool _showPfdAssetPicker;

        private OrderDetailViewModel _selectedOrderDetail;

        private ObservableCollection<OrderDetailViewModel> _orderDetails;

        private Asset _currentAsset;

        private string _pfdAssetBarcode;

        private decimal? initialTotalizer;

        /// <summary>
        /// Raised whenever StartButtonClickedEvent is published, letting the page react without
        /// subscribing to the aggregator itself.
        /// </summary>
        public event EventHandler StartButtonClicked;

        public event EventHandler CameraScanRequested;

        public OrderPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IUserDialogs userDialogs,
            IUserPrompts userPrompts,
            IDeliveryDb database,
            IGpsManager gpsManager,
            IMeterHelpers meterHelpers,
            IPrintingHelpers printingHelpers,
            IPODHelpers podHelpers,
            IMeterService meterService,
            IOrderManager orderManager,
            IStatusColorGenerator statusColorGenerator,
            IInstrumentation instrumentation,
            IAppSettings settings,
            IDeviceService deviceService,
            IMobileFormsHelpers mobileForms,
            IPlatformSpecific platform,
            ILoadManager loadManager)
        {
            this.eventAggregator = eventAggregator;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.database = database;
            this.navigationService = navigationService;
            this.settings = settings;
            this.deviceService = deviceService;
            this.mobileForms = mobileForms;
            this.platform = platform;
            this.loadManager = loadManager;
            this.instrumentation = instrumentation;
            colorGenerator = statusColorGenerator;
            this.orderManager = orderManager;
            this.meterService = meterService;
            this.podHelpers = podHelpers;
            this.printingHelpers = printingHelpers;
            this.meterHelpers = meterHelpers;
            this.gpsManager = gpsManager;
            this.eventAggregator = eventAggregator;

            // Relays the aggregator event into the plain .NET event above; the handler captures
            // this instance and its token is not kept.
            this.eventAggregator.GetEvent<StartButtonClickedEvent>().Subscribe(() => StartButtonClicked?.Invoke(this, EventArgs.Empty));

            StartOrderCommand = new DelegateCommand(async () => await OnStartOrderCommand());

            // IsBusy is set before CompleteOrder runs, and because CanExecute observes IsBusy the
            // button disables itself straight away, so a second tap cannot start another
            // completion while the first is running.
            CompleteOrderCommand = new DelegateCommand(async () => { IsBusy = true; _isCompleting = true; await this.CompleteOrder(); },
                () => CanComplete && !IsBusy).ObservesProperty(() => IsBusy)
                .ObservesProperty(() => CanComplete);

            LaunchMapCommand = new DelegateCommand(async () => await LaunchMapCommandHandler());

            // Enabled only when the Order setter found a non-blank phone number, since HasPhone is
            // observed for re-evaluation.
            LaunchPhoneCommand = new DelegateCommand(async () => await OpenPhoneCaller(), () => HasPhone)
                .ObservesProperty(() => HasPhone);

            AddPhotoCommand = new DelegateCommand(async () => await AddCustomerPhotos());

            InstructionsCommand = new DelegateCommand(async () => await ShowInstructions());

            // Opens the files page scoped to the order's customer by passing its ref id, the
            // literal parent type Customer and the account number as navigation parameters.
            LaunchFilesCommand = new DelegateCommand(async () =>
            {
                var parameters = new NavigationParameters();
                parameters.Add("parentRefId", _order.CustomerRefId);
                parameters.Add("parentType", "Customer");
                parameters.Add("parentNumber", _order.CustAccountNo);
                var result = await navigationService.NavigateAsync(nameof(EntityFilesPage), parameters);
                // A failed navigation does not throw; its exception message is shown in a
                // localized alert instead.
                if (!result.Success)
                {
                    await this.userPrompts.AlertAsync(
                        String.Format(
                            AppResources.Global_GenericNavigationErrorFormat,
                            "files page",
                            result.Exception.Message),
                        AppResources.Global_NavigationErrorTitle);
                }
            });

            orderStartedToken = this.eventAggregator.GetEvent<WorkItemStartedEvent>().Subscribe(OnOrderStarted);

            // A gravity drop needs explicit confirmation, and only then is the detail tapped with
            // both flags true, unlike manual selection (true, false) and a normal selection
            // (false, false).
            dropSaleToken = this.eventAggregator
                .GetEvent<DropSaleEvent>().Subscribe(async obj
                    =>
                {
                    if (await userPrompts.ConfirmAsync(AppResources.OrderPage_GravityDropConfirmText))
                    {
                        await TapActionAsync(obj.Detail, true, true);
                    }
                });

            manualOrderItemToken = this.eventAggregator
                .GetEvent<ManualOrderItemEvent>().Subscribe(async obj
                    =>
                {
                    // _canSelectItem acts as a one-at-a-time gate: it is cleared before any awaits
                    // so another tap or event arriving during the PIN prompt is ignored, and it is
                    // restored below when manual mode is refused.
                    if (_canSelectItem)
                    {
                        _canSelectItem = false;

                        var canGoManual = false;
                        switch (requireAuthForManualDelivery)
                        {
                            // No authorization is needed, so manual mode proceeds without
                            // prompting.
                            case TriStateSettingsPreferences.ALLOWED:
                                {
                                    canGoManual = true;
                                    break;
                                }
                            case TriStateSettingsPreferences.REQUIRED:
                                {
                                    // The driver must enter a reset PIN; cancelling the prompt
                                    // leaves canGoManual false.
                                    var resetPinResult = await userPrompts
                                        .PromptAsync(
                                        AppResources.Global_ManualModePromptMessage,
                                        AppResources.Global_EnterPIN,
                                        AppResources.Global_ManualModePromptTitle,
                                        AppResources.Global_Cancel,
                                        AppResources.Global_PinNumber,
                                        3);

                                    if (resetPinResult.Ok)
                                    {
                                        var input = resetPinResult.Text.Trim();

                                        // The loading dialog lives in a using block, so it is
                                        // disposed both when the break below leaves the switch on
                                        // a valid PIN and when the block ends after an invalid
                                        // one.
                                        using (var busyMessage = userDialogs.Loading(string.Concat(AppResources.Global_CheckingPinPrompt, "..."), null, null, true))
                                        {
                                            // Blank input is rejected without calling the
                                            // validator; otherwise the trimmed PIN is checked with
                                            // the helper under the "manual" scope.
                                            if (!string.IsNullOrEmpty(input) &&
                                                await this.podHelpers.IsResetPINValid(input, "manual"))
                                            {
                                                canGoManual = true;

                                                break;
                                            }

                                            // The spinner is hidden before the invalid-PIN alert
                                            // so the two dialogs do not overlap.
                                            busyMessage.Hide();

                                            await userPrompts.AlertAsync(
                                                AppResources.Global_ManualModeInvalidPinMessage,
                                                AppResources.Global_InvalidPIN);
                                        }
                                    }

                                    break;
                                }
                            // Manual delivery is forbidden for this user, so only an alert is
                            // shown.
                            case TriStateSettingsPreferences.DISABLED:
                                {
                                    await userPrompts.AlertAsync(
                                        AppResources.Global_ManualModeUnauthorizedMessage,
                                        AppResources.Global_Unauthorized);
                                    canGoManual = false;
                                    break;
                                }
                        }

                        // On any refusal the selection gate reopens so the driver can tap another
                        // item.
                        if(!canGoManual)
                        {
                            _canSelectItem = true;
                            return;
                        }

                        userDialogs.Toast(AppResources.Global_ManualModeEnabled, TimeSpan.FromSeconds(4));

                        // The chosen row is recorded before the tap so later handlers can see
                        // which detail is active.
                        _selectedOrderDetail = obj;

                        await TapActionAsync(obj.Detail, true, false);
                    }
                });

            orderDetailUpdatedToken = this.eventAggregator.GetEvent<OrderDetailUpdatedEvent>()
                .Subscribe(async obj => { await OnOrderDetailUpdated(obj); });

            splitDeliveryToken = this.eventAggregator.GetEvent<SplitDeliveryEvent>()
                .Subscribe(async obj => { await HandleSplitDeliveryEvent(obj); });

            substituteDeliveryToken = this.eventAggregator.GetEvent<SubstituteDeliveryEvent>()
                .Subscribe(async obj => { await SubstituteComponent(obj); });

            autoSplitToken = this.eventAggregator.GetEvent<AutoSplitDeliveryEvent>()
                .Subscribe(async obj => { await HandleAutoSplitDeliveryEvent(obj); });

            // Unlike its neighbours this subscription passes a method group directly, with no
            // async lambda wrapper.
            pfdToken = this.eventAggregator.GetEvent<PumpFromDrumEvent>().Subscribe(HandlePumpFromDrumEvent);

            mobileFormsToken = this.eventAggregator.GetEvent<OrderDetailMobileFormsEvent>()
                .Subscribe(async obj => { await HandleFormsCommand(obj); });

            // Scans are handled only while an order is loaded and the page has opened its scanning
            // window, which OnNavigatedTo sets after a short delay and OnNavigatedFrom clears.
            barcodeScannedToken = this.eventAggregator.GetEvent<BarcodeEvent>().Subscribe(async obj =>
            {
                if (_order != null && _safeToScan)
                {
                    // Scanners often append line endings, so trailing CR and LF are removed; for
                    // example "00123\r\n" becomes "00123" before it is audited and looked up.
                    var barcode = obj.Barcode.TrimEnd(new char[]{'\n', '\r'});
                    // The scan is recorded against the order's ref id before matching so every
                    // scan leaves an audit entry even if no detail matches.
                    instrumentation.Info($"Product barcode '{barcode}' scanned", AppConstants.g_AUDITTYPE_MOBILE, _order.OrderRefId, "Order");
                    await BarcodeTappedCommandHandler(barcode);
                }
            });

            // Same selection gate as the manual path: the flag is cleared first, and the tapped
            // row becomes the selected detail before TapActionAsync runs.
            OrderDetailSelectedCommand = new DelegateCommand<OrderDetailViewModel>(async obj =>
                {
                    if (_canSelectItem)
                    {
                        _canSelectItem = false;
                        if (obj != null)
                        {
                            var detailViewModel = obj;
                            _selectedOrderDetail = detailViewModel;
                            await TapActionAsync(detailViewModel.Detail, false, false);
                        }
                    }
                })
                ;

            // Enabled only for a loaded order that is not complete; a null Order falls back to
            // true through the null-coalescing operator, which disables the menu.
            MenuCommand = new DelegateCommand(async () => await MenuCommandHandler(),
                () => !(Order?.IsComplete ?? true)).ObservesProperty(() => Order);

            ScanBarcodeCommand = new DelegateCommand(async () => await RequestCameraScan(true),
                () => CanUseCamera)
                .ObservesProperty(() => CanUseCamera);

            PfdAssetPickerAcceptCommand = new DelegateCommand(async () => await PfdCommandHandler());

            PfdAssetPickerDeclineCommand = new DelegateCommand(PfdDeclineCommandHandler);

            // Read once at construction, so a routing setting changed later does not reach an
            // existing page.
            useTruckRouting = this.settings.UseTruckRouting;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The _inited guard makes this body run only once per instance, so returning to the
            // page does not re-read preferences or rebuild pins.
            if (!_inited)
            {
                await base.InitializeAsync(parameters);

                if (parameters.TryGetValue("order", out Order order))
                {
                    // The displayed name falls back from customer name to first address line to a
                    // localized no-customer text.
                    CustomerName = order.CustName ?? order.Addr1 ?? AppResources.OrderPage_NoCustomer;
                }

                var trip = database.GetTrip();

                _showCustomerProductInfo =
                    database.GetPreferenceValue<bool>(
                        AppConstants.g_DISPLAY_CUSTOMER_PRODUCT_INFO_PREFERENCE_KEY,
                        AppConstants.g_DISPLAY_CUSTOMER_PRODUCT_INFO_DEFAULT_VALUE);

                _allowNewItem =
                    database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_ITEM_PREFERENCE_KEY,
                        AppConstants.g_ALLOW_NEW_ITEM_DEFAULT_VALUE);

                _captureNonDeliveryReason =
                    database.GetPreferenceValue<bool>(AppConstants.g_CAPTURE_NON_DELIVERY_REASON_PREFERENCE_KEY,
                        AppConstants.g_CAPTURE_NON_DELIVERY_REASON_DEFAULT_VALUE);

                _captureBackorderReason =
                    database.GetPreferenceValue<bool>(AppConstants.g_CAPTURE_BACKORDER_REASON_PREFERENCE_KEY,
                        AppConstants.g_CAPTURE_BACKORDER_REASON_DEFAULT_VALUE);

                // Read as a list here, but it is replaced further down by the list parsed from the
                // same key read as a string.
                _nonDeliveryReasons = database.GetPreferenceValue<List<string>>(
                    AppConstants.g_CAPTURE_NON_DELIVERY_REASON_CODES_PREFERENCE_KEY,
                    AppConstants.g_DEFAULT_NONDELIVERY_REASONS);

                _canSplitDelivery = database.GetPreferenceValue<bool>(
                    AppConstants.g_ALLOW_SPLIT_DELIVERY_PREFERENCE_KEY,
                    AppConstants.g_ALLOW_SPLIT_DELIVERY_DEFAULT_VALUE);

                _canSubstituteDelivery = database.GetPreferenceValue<bool>(
                    AppConstants.g_ALLOW_SUBSTITUTE_DELIVERY_PREFERENCE_KEY,
                    AppConstants.g_ALLOW_SUBSTITUTE_DELIVERY_DEFAULT_VALUE);

                _backorderReasons = database.GetPreferenceValue<List<string>>(
                    AppConstants.g_CAPTURE_BACKORDER_REASON_CODES_PREFERENCE_KEY,
                    AppConstants.g_DEFAULT_BACKORDER_REASONS);

                requireAuthForManualDelivery = podHelpers.ManualDeliveryAuthIsRequired(settings.UserRefId);

                _minimumOtherLength = database.GetPreferenceValue<int>(
                    AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_PREFERENCE_KEY,
                    AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_DEFAULT_VALUE);

                _captureNoFillReason = podHelpers.ShouldCaptureNoFillReason(order.CustomerRefId);

                _allowBackorder = database.GetPreferenceValue<bool>(
                    AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_PREFERENCE_KEY,
                    AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_DEFAULT_VALUE);

                // The preference holds pipe-separated codes; "A|B||C" becomes A, B and C because
                // empty entries are dropped, and a missing value yields an empty list.
                _noFillReasons = new List<string>(database.GetPreferenceValue<string>(
                        AppConstants.g_NO_FILL_REASON_CODES_PREFERENCE_KEY, (string) null)?.Split('|', StringSplitOptions.RemoveEmptyEntries)
                                                  ?? new string[] {});

                _requireCompartment = podHelpers.ShouldValidateCompartment(trip.ActiveTripAssetRefId);

                var reasonsStr = database.GetPreferenceValue<string>(
                    AppConstants.g_CAPTURE_NON_DELIVERY_REASON_CODES_PREFERENCE_KEY,
                    AppConstants.g_DEFAULT_NONDELIVERY_REASONS);

                // Same pipe-separated format as the no-fill codes, but with the non-delivery
                // default used when the preference is absent.
                _nonDeliveryReasons =
                    new List<string>(reasonsStr.Split('|', StringSplitOptions.RemoveEmptyEntries));

                // Other is appended only if no entry already matches it case-insensitively under
                // the current culture, so "Damaged|other" keeps its two entries and adds nothing.
                if (!_nonDeliveryReasons.Contains(AppResources.Global_Other, StringComparer.Create(CultureInfo.CurrentCulture, true)))
                {
                    _nonDeliveryReasons.Add(AppResources.Global_Other);
                }

                // SingleOrDefault returns null when no asset matches the trip's active asset and
                // throws if more than one does.
                tripAsset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);
                // The asset's own transport flag wins; without a matching asset the TRANSPORT tag
                // is looked up instead, using Guid.Empty when there is no trip.
                _isTransport = tripAsset?.IsTransport ??
                               database.IsTagDefinedFor(trip?.ActiveTripAssetRefId ?? Guid.Empty,
                                   "TRANSPORT");

                if (parameters.ContainsKey("order"))
                {
                    // Setting Order through the property runs its change callback, which fills the
                    // display fields before the map pins are built.
                    Order = (Order) parameters["order"];

                    await CreateMapPinList();
                }

                if (parameters.ContainsKey("sequenceEta"))
                {
                    _sequenceEta = parameters.GetValue<DateTime>("sequenceEta");
                }

                if (parameters.TryGetValue("useAutoMeters", out bool useAutoMeters))
                {
                    this.UseAutoMeters = useAutoMeters;
                }

                // Reads _order, which is only set above when the parameters carried an order.
                _canAddAssets = podHelpers.CanDriverAddAssets(_order.CustomerRefId);

                if (Order != null)
                {
                    ShouldShowPricing = Order.IsRequiredCod;

                    // Repeats the setter's rule, e.g. Rta null maps to MinValue, which is at or
                    // before the sentinel, so IsNotStarted is true.
                    IsNotStarted = (Order.Rta ?? DateTime.MinValue) <= orderMinDate;
                }

                _inited = true;
            }
        }

        /// <summary>
        /// async void because Prism calls this as a void override; any exception after the await is
        /// not observed by the caller.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A back navigation means the page is returning from a child page, which is recorded
            // as recovery.
            _isRecovery = parameters.GetNavigationMode() == NavigationMode.Back;

            // The 150 ms pause keeps barcode events from being handled until just after the page
            // has appeared.
            await Task.Delay(150);

            _safeToScan = true;

            // Each arrival loads what its navigation mode and parameters ask for.
            Initialize(parameters);

            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Closing the scanning window first means scans that arrive while another page is
            // showing are ignored.
            _safeToScan = false;
            _isRecovery = false;
            base.OnNavigatedFrom(parameters);
        }

        public bool HasPhone
        {
            get => _hasPhone;
            set => SetProperty(ref _hasPhone, value);
        }

        public Order Order
        {
            get => _order;
            // All derived display state is recomputed only when a different Order instance is
            // assigned, because SetProperty skips its callback when the value is equal.
            set
            {
                SetProperty(ref _order, value, () =>
                {
                    if (_order != null)
                    {
                        FullAddress = _order.GetFullAddress();
                        StartTimeInfo = _order.GetStartTimeInfo(AppResources.Culture);
                        EndTimeInfo = _order.GetEndTimeInfo(AppResources.Culture);

                        IsNotStarted = (_order.Rta ?? DateTime.MinValue) <= orderMinDate;

                        StatusColor = colorGenerator.GetColorForStatus(_order.Status);
                        StatusTextColor = colorGenerator.GetTextColorForStatus(_order.Status);

                        // Instructions may contain HTML line breaks; each "<br>" in any letter
                        // case is turned into a platform newline for display.
                        Instructions = _order.Instructions?.Replace("<br>", Environment.NewLine, StringComparison.OrdinalIgnoreCase);

                        CODDisplay = _order.IsRequiredCod ? $"**{AppResources.Global_COD}**" : "";

                        HasPhone = !string.IsNullOrWhiteSpace(_order.Phone);

                        // An order that has not started hides the complete button; a started order
                        // shows it only while Rtd is unset or at the sentinel, that is, before
                        // delivery is recorded.
                        if (IsNotStarted)
                        {
                            CompleteButtonVisible = false;
                        }
                        else
                            CompleteButtonVisible = (_order.Rtd ?? DateTime.MinValue) <= orderMinDate;

                        // Completion needs the order to be started and not complete, and the order
                        // manager's validation message for it to be null or blank; any message
                        // blocks completion.
                        CanComplete = !_order.IsComplete && _order.IsStarted && string.IsNullOrWhiteSpace(orderManager.ValidateForCompletion(_order.OrderRefId));
                    }
                });
            }
        }

        /// <summary>
        /// Builds a static-map image URL centred on the first map pin, falling back to the last GPS
        /// fix when there are no pins or the first has no location.
        /// </summary>
        public string StopLocationUrl
        {
            get
            {
                var firstLocation = MapPinList?.FirstOrDefault()?.Location;
                var current = gpsManager.GetLastKnownLocation();

                var currentPos = firstLocation.HasValue
                    ? firstLocation.Value
                    : new Position(current.Latitude, current.Longitude);

                // Coordinates use the invariant culture so the decimal separator is always a dot,
                // and width and height are formatted with F0, so 360.6 becomes "361"; the same
                // point is used as both map centre and point of interest.
                return string.Format("https://image.maps.ls.hereapi.com/mia/1.6/mapview?apikey=YOUR_HERE_API_KEY&f=0&c={0},{1}&z=14&w={2:F0}&h={3:F0}&poi={4},{5}",
                    currentPos.Latitude.ToString(CultureInfo.InvariantCulture), currentPos.Longitude.ToString(CultureInfo.InvariantCulture), ImageWidth, ImageHeight,
                    currentPos.Latitude.ToString(CultureInfo.InvariantCulture), currentPos.Longitude.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double ImageWidth
        {
            get => _imageWidth;
            set
            {
                // The map URL depends on the image size, so a width change also raises a change
                // notification for StopLocationUrl to make bound images reload.
                SetProperty(ref _imageWidth, value,
                    () => { RaisePropertyChanged(nameof(StopLocationUrl)); });
            }
        }
    }
}
