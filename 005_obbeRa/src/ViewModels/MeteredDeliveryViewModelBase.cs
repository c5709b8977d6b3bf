/*
 * Base view model for pages where a driver records metered fills against scanned or picked assets
 * on one order detail. The constructor stores the services, subscribes to barcode, override and
 * stick-reading events, and builds commands whose enabled state follows the properties they
 * observe. Hardware scans come in through BarcodeEvent and are passed on through
 * BarcodeScanRequested, but only while _isSafeToScan, CanEdit, CanScanBarcode and
 * AllowNewDeliveries all hold. InitializeAsync runs after the base initialization and loads the
 * order, the trip vehicle and the per-customer and global preferences. Changes to
 * AssetFillingRecords refresh the running total and the page footer.
 */
using Acr.UserDialogs;
using BarcodeScanning.Components;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Orders;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SignaturePad.Forms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Media;
using XCT.Popups.Prism;
using static obbeRa.AppConstants;

namespace obbeRa.ViewModels
{
    public abstract partial class MeteredDeliveryViewModelBase : DeliveryViewModelBase
    {
        #region Tokens
        /// <summary>
        /// Holds the BarcodeEvent subscription made in the constructor.
        /// </summary>
        private SubscriptionToken barcodeToken;
        /// <summary>
        /// Holds the WetHosingOverrideEvent subscription that sets _overridesOccurred.
        /// </summary>
        private SubscriptionToken overrideToken;
        #endregion

        #region Fields

        /// <summary>
        /// While true, the AssetFillingRecords handlers raise no total or footer updates.
        /// </summary>
        private bool _init;

        /// <summary>
        /// Set to true each time a WetHosingOverrideEvent is published.
        /// </summary>
        protected bool _overridesOccurred;
        protected bool _canAddAssets;
        protected bool _allowOverfill;
        protected bool _isTransport;
        protected bool _isDropSale;
        protected bool _captureTankLevelWhenNotFull;
        protected bool _noFlowCondition;
        protected bool _allowNewDeliveries;
        protected bool _canSubstituteDelivery;
        protected bool _meterErrorWhileSavingDelivery;

        /// <summary>
        /// Read from a preference in InitializeAsync. CanPickAsset only enforces the limit when
        /// this value is above zero.
        /// </summary>
        protected int _maxPickLimit;

        /// <summary>
        /// Read from a preference in InitializeAsync.
        /// </summary>
        private bool _requirePhotoForZeroFill;

        private string _orderType;

        protected Order _order;
        protected OrgAsset _deliveryVehicle;

        private double? _presetAmount = null;

        /// <summary>
        /// The calculated maximum that can be filled into an unmetered or unscanned asset
        /// A negative number means that the currentAsset doesn't have a max
        /// </summary>
        protected decimal _assetMaxFillAmount = -1;

        /// <summary>
        /// The source of the fill value
        /// </summary>
        protected string _maxFillType;
        /// <summary>
        /// Read from a preference in InitializeAsync. It is kept next to the count of warnings
        /// already given.
        /// </summary>
        protected int _assetItemMismatchWarningLimit;
        protected int _assetItemMismatchWarningsGiven;
        /// <summary>
        /// Compartment text captured when the field gains focus. DirectCompartmentEntryCommand
        /// compares against it to skip unchanged entries.
        /// </summary>
        private string _lastCompartmentString;

        private DateTime? lastTap = null;
        private int tapCount = 0;
        private const int tapsRequired = 8;
        private const int tapTolerance = 1000;
        #endregion

        #region Properties
        protected IProgressDialog _progressDialog;

        /// <summary>
        /// Per-customer stick reading setting, read from podHelpers in InitializeAsync.
        /// </summary>
        protected TriStateSettingsPreferences _stickReadingPreference;
        protected Asset _asset;

        /// <summary>
        /// Per-customer flag from podHelpers.AreAssetReadingsRequired.
        /// </summary>
        protected bool _assetReadingRequired;

        protected string _parentAccountNumber;
        protected string _customerAccountNumber;

        protected WetHosingViewModel _currentWetHosing;

        protected double _assetFillingTotal;

        protected DateTime _fuelingStartTime;

        private StickReading _currentStickReading;

        /// <summary>
        /// Reloaded from the database for the current detail whenever StickReadingsChangedEvent
        /// fires.
        /// </summary>
        protected List<StickReading> _stickReadings;

        /// <summary>
        /// Built from a '|' separated preference with empty entries dropped. For example "A||B"
        /// gives ["A","B"], and a missing preference gives an empty list.
        /// </summary>
        private List<string> _noFillReasonCodes;

        /// <summary>
        /// Loaded from podHelpers.GetMasterAssetReadingList in InitializeAsync.
        /// </summary>
        protected List<AssetReadingViewModel> _masterAssetReadings;
        private HashSet<string> _previousAssetFills;

        /// <summary>
        /// Backing field for MeterStartValue, used by AssetTotal.
        /// </summary>
        protected double? _beginningMeterReading;

        /// <summary>
        /// Backing field for MeterEndValue, used by AssetTotal.
        /// </summary>
        protected double? _endingMeterReading;

        protected string _barcode;
        protected string _lastBarcode;

        protected CompartmentViewModel _lastCompartment;

        protected string _assetId;

        protected string _registerName;
        protected FullyObservableCollection<WetHosingViewModel> _assetFillingRecords;

        // May be used in derived classes for a slightly different left over behavior
        protected bool _useAutoMeters;

        protected Guid _itemRefId;

        #endregion

        #region Picker Properties
        #region GpsManager
        protected readonly IGpsManager gpsManager;
        #endregion

        private int _totalVehiclesFilled;
        private int _transientVehiclesFilled;
        private int _vehiclesLeft;
        #endregion

        #region Events
        public event EventHandler<DataEventArgs<CameraScanTypes>> CameraScanRequested;
        /// <summary>
        /// Raised with the trimmed barcode text when a hardware scan passes every gate in the
        /// BarcodeEvent handler.
        /// </summary>
        public event EventHandler<DataEventArgs<string>> BarcodeScanRequested;

        #endregion

        #region Services
        protected readonly IDeviceService deviceService;
        protected readonly IDeliveryDataPreserver dataPreserver;
        protected readonly IOrderManager orderManager;
        protected readonly IMobileFormsHelpers mobileFormsHelpers;
        protected readonly IPopupService popupService;
        private readonly IPhotoCaptureHelpers photoHelpers;
        protected readonly IMeterHelpers meterHelpers;
        #endregion

        #region Vars
        protected WetHosingViewModel _lastFill;
        #endregion
        #region Constructor
        /// <summary>
        /// Passes the shared services to the base class and keeps the rest here. It then wires the
        /// event subscriptions, the commands and the collection handlers, and sets both meter
        /// values to zero.
        /// </summary>
        protected MeteredDeliveryViewModelBase(INavigationService navigationService, 
                                               IEventAggregator eventAggregator, 
                                               IUserDialogs userDialogs,
                                               IUserPrompts userPrompts, 
                                               IDeliveryDb database, 
                                               IInstrumentation instrumentation,
                                               IPODHelpers podHelpers, 
                                               IGpsManager gpsManager, 
                                               IAppSettings appSettings,
                                               IDeviceService deviceService, 
                                               IDeliveryDataPreserver dataPreserver, 
                                               IOrderManager orderManager,
                                               IMobileFormsHelpers mobileFormsHelpers,
                                               IPopupService popupService,
                                               IPhotoCaptureHelpers photoHelpers,
                                               IMeterHelpers meterHelpers)
            : base(navigationService, eventAggregator, userDialogs, userPrompts, database, appSettings, instrumentation, podHelpers)
        {
            this.orderManager = orderManager;
            this.mobileFormsHelpers = mobileFormsHelpers;
            this.popupService = popupService;
            this.photoHelpers = photoHelpers;
            this.dataPreserver = dataPreserver;
            this.deviceService = deviceService;
            this.gpsManager = gpsManager;
            this.meterHelpers = meterHelpers;

            // A scan is acted on only when four conditions hold: the scan flag is set, the page is
            // editable, scanning is allowed, and new deliveries are allowed. Any other scan is
            // dropped silently.
            barcodeToken = this.eventAggregator.GetEvent<BarcodeEvent>().Subscribe(e =>
            {
                if (_isSafeToScan)
                {
                    if (CanEdit && CanScanBarcode)
                    {
                        if (AllowNewDeliveries)
                        {
                            // The flag is cleared before the event is raised, so later scans are
                            // ignored until it is set true again. Only the blank-barcode path
                            // below restores it here.
                            _isSafeToScan = false;

                            // Trailing CR/LF is cut off and the rest is trimmed, so "AB12\r\n"
                            // becomes "AB12". A null event or null barcode becomes an empty
                            // string.
                            string scannedBarcode = (e?.Barcode?.TrimEnd('\r', '\n') ?? "").Trim();
                            if (!string.IsNullOrEmpty(scannedBarcode))
                            {
                                // The audit entry is keyed by the current detail's DetailRefId, so
                                // _detail must already be set when a scan arrives.
                                instrumentation.Info($"Barcode '{scannedBarcode}' scanned on order '{_orderNumber}'", g_AUDITTYPE_BARCODE_SCAN, _detail.DetailRefId, nameof(OrderDetail));
                                BarcodeScanRequested?.Invoke(this, new DataEventArgs<string>(scannedBarcode));
                            }
                            else
                            {
                                // A blank scan raises nothing, so scanning is re-enabled at once.
                                _isSafeToScan = true;
                            }
                        }
                    }
                }
            });

            overrideToken = this.eventAggregator.GetEvent<WetHosingOverrideEvent>().Subscribe(() => _overridesOccurred = true);

            // Reads _detail.DetailRefId, so the event is only meaningful once the detail is
            // loaded.
            this.eventAggregator.GetEvent<StickReadingsChangedEvent>().Subscribe(() => { _stickReadings = this.database.GetStickReadings(_detail.DetailRefId); });
            
            // The menu is disabled while IsBusy is true, and is re-evaluated whenever IsBusy
            // changes.
            MenuCommand = new DelegateCommand(() => HandleMenuCommand(), () => !IsBusy).ObservesProperty(() => IsBusy);
            // Needs a usable camera, scanning allowed, and new deliveries allowed.
            ScanBarcodeCommand = new DelegateCommand(async () => await ValidateCameraAndScanAlternateBarcodeScan(CameraScanTypes.Asset), () => CanUseCamera && CanScanBarcode && AllowNewDeliveries).ObservesProperty(() => CanUseCamera).ObservesProperty(() => CanScanBarcode).ObservesProperty(() => AllowNewDeliveries);
            // Enabled only while CanChangeBol is true.
            PickBolCommand = new DelegateCommand(async () => await PickBolCommandHandler(), ()=> CanChangeBol).ObservesProperty(() => CanChangeBol);
            // Has no CanExecute predicate, so it is always enabled.
            GenerateMassAssetsCommand = new DelegateCommand(async () => await GenerateMassAssetsCommandHandler());
            // Manual asset entry needs only edit rights and new deliveries allowed. It does not
            // need a camera.
            EnterAssetCommand = new DelegateCommand(async () => await ValidateItemScanned(), () => CanEdit && AllowNewDeliveries).ObservesProperty(() => CanEdit).ObservesProperty(() => AllowNewDeliveries);
            // Offers keyboard entry of a compartment number. When a camera is available, it also
            // offers a barcode scan, placed first in the list.
            CaptureCompartmentCommand = new DelegateCommand(async () =>
            {
                List<string> captureOptions = new List<string>{ AppResources.Global_EnterCompartmentNumber };

                if (CanUseCamera)
                    captureOptions.Insert(0, AppResources.Global_ScanCompartmentBarcode);

                // Any result other than the two option texts, such as the cancel choice, matches
                // neither branch below and does nothing.
                var action = await userDialogs.ActionSheetAsync(AppResources.MainPage_T2T_AssignCompartmentActionSheetText, AppResources.Global_Cancel, null, null, captureOptions.ToArray());

                if (action == AppResources.Global_ScanCompartmentBarcode)
                {
                    await ValidateCameraAndScanAlternateBarcodeScan(CameraScanTypes.Compartment);
                }
                else if (action == AppResources.Global_EnterCompartmentNumber)
                {
                    var message = await GetCompartmentNumber();

                    // IsBusy is set before the empty check. Empty input clears it and returns,
                    // while valid input leaves it set going into ProcessBarcode.
                    IsBusy = true;
                    if (string.IsNullOrEmpty(message))
                    {
                        IsBusy = false;
                        return;
                    }

                    await ProcessBarcode(message.Trim(), BarcodeEntryMethod.Keyboard);
                }
            }, () => CanEdit && AllowNewDeliveries).ObservesProperty(() => CanEdit).ObservesProperty(() => AllowNewDeliveries);
            // Handles a compartment typed directly into the field, with the same CanExecute rule
            // as CaptureCompartmentCommand.
            DirectCompartmentEntryCommand = new DelegateCommand<string>(async compartment => 
            {
                IsBusy = true;
                // An unchanged entry is ignored, so leaving the field without editing it does not
                // handle the same compartment again. _lastCompartmentString is set by
                // CompartmentFocusedCommand, and is null if the field was never focused
                // first.
                if (string.Equals(_lastCompartmentString, compartment))
                {
                    IsBusy = false;
                    return;
                }

                if (string.IsNullOrWhiteSpace(compartment))
                {
                    // Blank input is not handled. Raising the change makes the field show the
                    // bound compartment again. IsBusy is cleared on this path.
                    RaisePropertyChanged(nameof(CompartmentString));
                    IsBusy = false;
                }
                else
                {
                    // Non-blank input is trimmed and treated as keyboard entry, and IsBusy stays
                    // set going into ProcessBarcode.
                    await ProcessBarcode(compartment.Trim(), BarcodeEntryMethod.Keyboard);
                }
            }, arg => CanEdit && AllowNewDeliveries).ObservesProperty(() => CanEdit).ObservesProperty(()=> AllowNewDeliveries);
            // Records the field's text when it gains focus, which DirectCompartmentEntryCommand
            // compares against.
            CompartmentFocusedCommand = new DelegateCommand<string>((compartment) =>
            {
                _lastCompartmentString = compartment;
            });
            // Opens the undelivered list through DoShowUndeliveredList.
            ShowTanksCommand = new DelegateCommand(async () =>
            {
                await DoShowUndeliveredList();
            }, () =>
            {
                // Enabled only when scanning is allowed, a compartment is chosen if one is
                // required, and new deliveries are allowed. For example, if CompartmentRequired is
                // true and Compartment is null, the result is false.
                if (CanScanBarcode)
                {
                    if ((CompartmentRequired && Compartment != null) || !CompartmentRequired)
                        return AllowNewDeliveries;
                }

                return false;
            }).ObservesProperty(() => CanScanBarcode).ObservesProperty(() => Compartment).ObservesProperty(()=> AllowNewDeliveries);

            // Init page data
            AssetFillingRecords = new FullyObservableCollection<WetHosingViewModel>();
            // Only Quantity changes affect the total, so edits to other record properties are
            // ignored.
            AssetFillingRecords.ItemPropertyChanged += (sender, e) =>
            {
                if (!_init && e.PropertyName == nameof(WetHosingViewModel.Quantity))
                {
                    RaisePropertyChanged(nameof(AssetFillingTotal));
                    UpdatePageFooter();
                }
            };
            // Adding or removing records refreshes the collection binding, the total and the
            // footer.
            AssetFillingRecords.CollectionChanged += (sender, e) =>
            {
                if (!_init)
                {
                    RaisePropertyChanged(nameof(AssetFillingRecords));

                    RaisePropertyChanged(nameof(AssetFillingTotal));
                    UpdatePageFooter();
                }
            };

            // Starting both readings at zero makes AssetTotal 0 rather than null before any
            // reading is entered.
            MeterStartValue = 0;
            MeterEndValue = 0;
        }
        #endregion

        /// <summary>
        /// The continuation runs whenever the base task completes, without checking its result. An
        /// exception thrown inside it faults the returned task.
        /// </summary>
        public override Task InitializeAsync(INavigationParameters parameters)
        {
            return base.InitializeAsync(parameters)
            .ContinueWith(task =>
            {
                // Validate the view dynamic parameters
                if (!(parameters.TryGetValue("orderDetail", out OrderDetail detail)))
                    throw new NavigationParameterException("orderDetail", AppResources.MeteredDeliveryPage_Init_OrderDetailParameterMissing);

                if (!(parameters.TryGetValue("isCod", out bool isCod)))
                    isCod = false;

                if (!(parameters.TryGetValue("dropSale", out bool isDropSale)))
                    isDropSale = false;

                if (!(parameters.TryGetValue("customerRefId", out Guid customerRefId)))
                    throw new NavigationParameterException("customerRefId", AppResources.MeteredDeliveryPage_Init_CustomerRefIdParameterMissing);

                if (!(parameters.TryGetValue("orderNumber", out string orderNumber)))
                    throw new NavigationParameterException("orderNumber", AppResources.MeteredDeliveryPage_Init_OrderNumberParameterMissing);

                if (!(parameters.TryGetValue("canEdit", out bool canEdit)))
                    canEdit = false;

                // Unlike the other flags, allowNewDeliveries defaults to true when it is absent.
                if (!(parameters.TryGetValue("allowNewDeliveries", out bool allowNewDeliveries)))
                    allowNewDeliveries = true;

                // UseAutoMeters is only assigned when the parameter is present, and otherwise
                // keeps its current value.
                if (parameters.TryGetValue("useAutoMeters", out bool useAutoMeters))
                    UseAutoMeters = useAutoMeters;

                _masterAssetReadings = podHelpers.GetMasterAssetReadingList();
                _captureTankLevelWhenNotFull = database.GetPreferenceValue<bool>(g_CAPTURE_TANK_LEVEL_PREFERENCE_KEY, g_CAPTURE_TANK_LEVEL_DEFAULT_VALUE);

                AllowNewDeliveries = allowNewDeliveries;
                CanEdit = canEdit;
                IsCod = isCod;
                CustomerRefId = customerRefId;
                OrderNumber = orderNumber;
                _isDropSale = isDropSale;

                // SingleOrDefault gives null when no order matches and throws if more than one
                // matches.
                _order = database.GetTable<Order>().SingleOrDefault(o => o.OrderRefId == detail.OrderRefId);

                Trip trip = database.GetTrip();
                // The delivery vehicle is the asset of the trip's active trip asset.
                _deliveryVehicle = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);
                _customerName = _order.CustName;

                _canSubstituteDelivery = database.GetPreferenceValue<bool>(g_ALLOW_SUBSTITUTE_DELIVERY_PREFERENCE_KEY, g_ALLOW_SUBSTITUTE_DELIVERY_DEFAULT_VALUE);
                _maxPickLimit = database.GetPreferenceValue<int>(g_MAX_UNIT_PICK_COUNT_PREFERENCE_KEY, g_UNIT_PICK_LIMIT_DEFAULT_VALUE);

                _parentAccountNumber = _order?.ParentAccountNumber;
                _customerAccountNumber = _order?.CustAccountNo;

                _stickReadingPreference = podHelpers.IsStickReadingRequiredForTankAssets(CustomerRefId);

                _assetReadingRequired = podHelpers.AreAssetReadingsRequired(CustomerRefId);
                _canAddAssets = podHelpers.CanDriverAddAssets(CustomerRefId);
                _allowOverfill = podHelpers.AllowAssetOverfill(CustomerRefId);

                _requirePhotoForZeroFill = database.GetPreferenceValue<bool>(g_REQUIRE_ASSET_PHOTO_ON_ZERO_FILL_PREFERENCE_KEY, g_REQUIRE_ASSET_PHOTO_ON_ZERO_FILL_DEFAULT_VALUE);
                
                _noFillReasonCodes = new List<string>((database.GetPreferenceValue<string>(g_NO_FILL_REASON_CODES_PREFERENCE_KEY) ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries));

                _minimumOtherLength = database.GetPreferenceValue<int>(g_MINIMUM_OTHER_REASON_LENGTH_PREFERENCE_KEY, g_MINIMUM_OTHER_REASON_LENGTH_DEFAULT_VALUE);

                _assetItemMismatchWarningLimit = database.GetPreferenceValue<int>(g_ASSET_ITEM_MISMATCH_WARNING_LIMIT_PREFERENCE_KEY, g_ASSET_ITEM_MISMATCH_WARNING_LIMIT_DEFAULT_VALUE);

                _requireBol = false;
                _orderType = _order?.OrderType;

                // Points the data preserver at this detail's DetailRefId.
                dataPreserver.OrderItemRefID = detail.DetailRefId;

            });
        }

        /// <summary>
        /// Transient assets, compared case-insensitively, are never limited. For other assets,
        /// unscanned fill records for this asset are counted across every detail of the order. With
        /// a limit of 3, two earlier picks allow the pick, while three show an alert and return
        /// false.
        /// </summary>
        private async Task<bool> CanPickAsset(Asset asset)
        {
            if (!string.Equals(asset.AssetType, "transient", StringComparison.OrdinalIgnoreCase))
            {
                //We need to know how many have been picked already for this order
                if (_maxPickLimit > 0)
                {
                    var orderDetailsForThisOrder = database.GetTable<OrderDetail>().Where(d => d.OrderRefId == _order.OrderRefId)
                                                                                   .Select(d => d.DetailRefId).ToList();

                    var pickCount = database.GetTable<AssetFillingRecord>().Where(f => orderDetailsForThisOrder.Contains(f.OrderDetailRefId) && f.AssetRefId == asset.AssetRefId && f.WasScanned == false).Count();
                    if (pickCount >= _maxPickLimit)
                    {
                        await userDialogs.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_MaxUnitPicks_AlertTextFormat.UnescapeFormattingCharacters(), asset.AssetID, asset.AssetBarcode, pickCount), AppResources.Global_Warning);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Raises change notifications for the three compartment bindings together.
        /// </summary>
        protected void UpdateCompartmentBindings()
        {
            RaisePropertyChanged(nameof(Compartment));
            RaisePropertyChanged(nameof(Compartments));
            RaisePropertyChanged(nameof(CompartmentString));
        }

        /// <summary>
        /// Defaults to true. Derived classes can override it to block scanning, which also disables
        /// the scan, tank-list and barcode-event paths.
        /// </summary>
        protected virtual bool CanScanBarcode => true;

        /// <summary>
        /// Raises change notifications for the three BOL bindings together.
        /// </summary>
        protected void UpdateBolBindings()
        {
            RaisePropertyChanged(nameof(BolString));
            RaisePropertyChanged(nameof(BOLList));
            RaisePropertyChanged(nameof(BOL));
        }

        public ICommand ShowTanksCommand { get; private set; }
        public ICommand ScanBarcodeCommand { get; private set; }
        public ICommand CompartmentFocusedCommand { get; private set; }
        public ICommand DirectCompartmentEntryCommand { get; private set; }
        public ICommand CaptureCompartmentCommand { get; private set; }
        public ICommand EnterAssetCommand { get; private set; }
        public ICommand MenuCommand { get; private set; }
        public ICommand PickBolCommand { get; private set; }
        public ICommand GenerateMassAssetsCommand { get; private set; }

        /// <summary>
        /// True only when the device has a camera and supports taking photos.
        /// </summary>
        public bool CanUseCamera => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        
        /// <summary>
        /// A photo also needs a current asset.
        /// </summary>
        public bool CanTakePicture => CanUseCamera && CurrentAsset != null;

        public bool AllowNewDeliveries { get => _allowNewDeliveries; set => SetProperty(ref _allowNewDeliveries, value); }

        /// <summary>
        /// The change callback runs only when the asset actually changes. A null asset shows empty
        /// barcode and ID text.
        /// </summary>
        public Asset CurrentAsset
        {
            get => _asset;
            set
            {
                SetProperty(ref _asset, value,
                    () =>
                    {
                        // Show current AssetBarcode and AssetID on Page UI
                        Barcode = _asset?.AssetBarcode ?? "";
                        AssetId = _asset?.AssetID ?? "";
                        RaisePropertyChanged(nameof(CanTakePicture));

                        RaisePropertyChanged(nameof(CanScanBarcode));
                        EvaluateUIVisibility();
                    });
            }
        }

        /// <summary>
        /// Setting the current record re-raises CanScanBarcode so that scan-dependent commands are
        /// re-evaluated.
        /// </summary>
        public WetHosingViewModel CurrentAssetFillingRecord
        {
            get => _currentWetHosing;
            set => SetProperty(ref _currentWetHosing, value, () => RaisePropertyChanged(nameof(CanScanBarcode)));
        }

        public StickReading CurrentStickReading { get => _currentStickReading; set => SetProperty(ref _currentStickReading, value); }

        /// <summary>
        /// A value of -1 means the asset has no maximum. Each change reapplies the max-fill
        /// validation.
        /// </summary>
        public decimal AssetMaxFillAmount
        {
            get => _assetMaxFillAmount;
            set => SetProperty(ref _assetMaxFillAmount, value, () => SetMaxFillValidation());
        }

        /// <summary>
        /// Changing either reading re-raises AssetTotal.
        /// </summary>
        public double? MeterStartValue { get => _beginningMeterReading; set => SetProperty(ref _beginningMeterReading, value, () => RaisePropertyChanged(nameof(AssetTotal))); }
        public double? MeterEndValue { get => _endingMeterReading; set => SetProperty(ref _endingMeterReading, value, () => RaisePropertyChanged(nameof(AssetTotal))); }
        /// <summary>
        /// The result is null if either reading is null. For example, a start of 1200.5 and an end
        /// of 1250 gives 49.5.
        /// </summary>
        public double? AssetTotal => _endingMeterReading - _beginningMeterReading;

        #region Overrides
        /// <summary>
        /// Clearing the scan flag before calling the base means scans that arrive after leaving the
        /// page are dropped.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            _isSafeToScan = false;
            base.OnNavigatedFrom(parameters);
        }
        #endregion
    }
}
