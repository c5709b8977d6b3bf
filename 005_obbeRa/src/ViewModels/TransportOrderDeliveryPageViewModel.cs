/*
 * Runs the fuel-drop screen for one order detail. Navigation parameters load the order, customer
 * settings and BOL list, and return navigations can bring back an asset chosen on another page.
 * Barcode scans and compartment picks go through ProcessBarcode on the main thread, guarded by the
 * _isSafeToScan flag: an accepted scan clears the flag, so later scans are ignored until it is set
 * again. Computed gates such as CanScanBarcode, CanShowDeliveryInfo and CanDropProduct decide
 * which commands can run, and each command re-queries its gate when an observed property changes.
 * The filling-record collection feeds the running total, DeliverQty and the footer counts whenever
 * an item's Quantity or the collection itself changes, except while _init is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Orders;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace obbeRa.ViewModels
{
    public partial class TransportOrderDeliveryPageViewModel : DeliveryViewModelBase
    {
        /// <summary>
        /// Tokens returned by the two event subscriptions made in the constructor.
        /// </summary>
        private SubscriptionToken barcodeToken;
        private SubscriptionToken overrideToken;

        #region Member declaration
        /// <summary>
        /// While true, changes to AssetFillingRecords raise no total or footer updates; the
        /// constructor's collection handlers check it first.
        /// </summary>
        private bool _init;
        /// <summary>
        /// Becomes true once any WetHosingOverrideEvent is received; nothing in this class sets it
        /// back to false.
        /// </summary>
        protected bool _overridesOccurred;
        protected bool _canAddAssets;
        protected bool _isTransport;
        protected bool _allowNewDeliveries;
        protected bool _isDropSale;
        private string _orderType;
        protected Order _order;

        protected decimal _assetMaxFillAmount;
        protected string _maxFillType;
        protected IProgressDialog _progressDialog;
        protected TriStateSettingsPreferences _stickReadingPreference;

        protected bool _assetReadingRequired;
        protected string _parentAccountNumber;
        protected string _customerAccountNumber;
        /// <summary>
        /// Cache of the last successful sum computed by AssetFillingTotal. It is returned when the
        /// collection is null or when summing throws.
        /// </summary>
        protected double _assetFillingTotal;
        /// <summary>
        /// The CurrentAsset setter resets this to 0; while it is non-zero, CanEditBeforeReading is
        /// false and the before reading is locked.
        /// </summary>
        private int _dropsForTank; // Used to keep track of how many tanks an asset is dropping into
        protected DateTime _fuelingStartTime;

        protected List<StickReading> _stickReadings;
        /// <summary>
        /// Filled from podHelpers in InitializeAsync, and only when navigation parameters are
        /// present.
        /// </summary>
        protected List<AssetReadingViewModel> _masterAssetReadings;
        /// <summary>
        /// Starts empty so it is never null. OnNavigatedTo replaces it on a new navigation with the
        /// split-delivery fills for this customer, detail and item.
        /// </summary>
        private HashSet<string> _previousAssetFills;

        protected readonly IGpsManager gpsManager;
        protected readonly IDeviceService deviceService;
        protected readonly IDeliveryDataPreserver dataPreserver;
        protected readonly IOrderManager orderManager;

        /// <summary>
        /// Backing field for DropQuantity; null means no quantity has been entered yet.
        /// </summary>
        private double? _dropQuantity;
        protected Asset _asset;
        protected WetHosingViewModel _currentWetHosing;
        protected double? _beginningMeterReading;
        protected double? _endingMeterReading;
        protected string _barcode;
        /// <summary>
        /// Holds the value Barcode had just before its most recent assignment.
        /// </summary>
        protected string _lastBarcode;
        protected string _assetId;
        protected FullyObservableCollection<WetHosingViewModel> _assetFillingRecords;
        protected Guid _itemRefId;

        private int _totalVehiclesFilled;
        private int _transientVehiclesFilled;
        private int _vehiclesLeft;

        protected WetHosingViewModel _lastFill;

        private List<string> _fractionList;
        private decimal _waterReading;
        #endregion

        #region New "After" and "Before" properities
        private DateTime? _beforeReadingDate = null;
        private double _beforeReading = 0;
        private string _beforeReadingString = null;
        private string _beforeFraction;

        private DateTime? _afterReadingDate = null;
        private double _afterReading = 0;
        private string _afterReadingString = null;
        private string _afterFraction;

        private double _max = 0;
        #endregion

        #region Properities
        private bool _water = false;

        private bool _beforeFractionEnabled;
        private bool _afterFractionEnabled;

        #endregion

        #region Flow Control Members
        public event EventHandler CameraScanRequested;

        #endregion

        #region Constructors

        public TransportOrderDeliveryPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
            IUserDialogs userDialogs, IUserPrompts userPrompts, IDeliveryDb database, IInstrumentation instrumentation, IPODHelpers podHelpers,
            IGpsManager gpsManager, IAppSettings appSettings, IDeviceService deviceService,
            IDeliveryDataPreserver dataPreserver, IOrderManager orderManager)
            : base(navigationService, eventAggregator, userDialogs, userPrompts, database, appSettings, instrumentation, podHelpers)
        {
            // Defaults that InitializeAsync can overwrite: assets may be added, new deliveries are
            // allowed, and the fill cap is effectively unlimited.
            _canAddAssets = true;
            _allowNewDeliveries = true;
            _assetMaxFillAmount = 9999999.0m;
            _maxFillType = "tank";
            _previousAssetFills = new HashSet<string>();
            _fractionList = new List<string>();
            this.orderManager = orderManager;
            this.dataPreserver = dataPreserver;
            this.deviceService = deviceService;
            this.gpsManager = gpsManager;

            // A scan is accepted only when the gate flag is set, the page is editable, a BOL is
            // selected and new deliveries are allowed. Any other scan is dropped without notice.
            barcodeToken = this.eventAggregator.GetEvent<BarcodeScanning.Components.BarcodeEvent>().Subscribe(e =>
            {
                if (_isSafeToScan == true && CanEdit && CanScanBarcode && AllowNewDeliveries == true)
                {
                    // The gate closes before processing starts, so scans arriving while
                    // ProcessBarcode runs are ignored.
                    _isSafeToScan = false;
                    // Trailing CR and LF characters are removed, so "ABC123\r\n" becomes "ABC123".
                    // A null event or a null barcode becomes an empty string.
                    var barcodeData = e?.Barcode?.TrimEnd('\r', '\n') ?? "";
                    if (!string.IsNullOrEmpty(barcodeData))
                    {
                        this.instrumentation.Info($"Barcode '{barcodeData}' scanned on order '{_orderNumber}'", AppConstants.g_AUDITTYPE_MOBILE, _detail.DetailRefId, nameof(OrderDetail));

                        // A default Prism subscription runs on the publisher's thread, so
                        // processing is queued onto the main thread, where bound properties are
                        // changed.
                        this.deviceService.BeginInvokeOnMainThread(async () =>
                        {
                            await ProcessBarcode(barcodeData);
                        });
                    }
                    else
                    {
                        // Empty input reopens the gate at once so the next scan is accepted.
                        _isSafeToScan = true;
                    }
                }
            });

            // Only records that an override happened; the event carries no payload.
            overrideToken = this.eventAggregator.GetEvent<Events.WetHosingOverrideEvent>().Subscribe(() =>
            {
                _overridesOccurred = true;
            });

            MenuCommand = new DelegateCommand(MenuCommandHandler);
            EnterAssetCommand = new DelegateCommand(ManualEntryHandler);
            // The command re-queries CanDropProduct when one of these observed properties raises a
            // change. Other inputs to CanDropProduct take effect only when one of these changes as
            // well.
            DropCommand = new DelegateCommand(async () => await DropCommandHandler(), () => CanDropProduct).ObservesProperty(() => CanShowDeliveryInfo)
                .ObservesProperty(() => Compartment).ObservesProperty(() => DropQuantity).ObservesProperty(() => AllowNewDeliveries);
            // Scanning with the camera requires camera and photo support, a selected BOL, and
            // permission for new deliveries.
            ScanBarcodeCommand = new DelegateCommand(async () => await ScanBarcodeCommandHandler(), () => CanUseCamera && CanScanBarcode && AllowNewDeliveries == true)
                .ObservesProperty(() => CanUseCamera).ObservesProperty(() => CanScanBarcode).ObservesProperty(() => AllowNewDeliveries);
            PickBolCommand = new DelegateCommand(async () => await PickBolCommandHandler(), () => CanChangeBol).ObservesProperty(() => CanChangeBol);
            // A picked compartment number goes down the same ProcessBarcode path as a scanned
            // code. A cancelled or empty pick does nothing.
            PickCompartmentCommand = new DelegateCommand(async () =>
            {
                var compartment = await GetCompartmentNumber();
                if (!string.IsNullOrEmpty(compartment))
                {
                    await ProcessBarcode(compartment);
                }
            }, () => CanEdit && AllowNewDeliveries == true).ObservesProperty(() => CanEdit).ObservesProperty(() => AllowNewDeliveries);
            BeforeTextChangedCommand = new DelegateCommand<string>(HandleBeforeTextChanged);
            // The tank list is offered only while a BOL is selected and no compartment is chosen
            // yet.
            ShowTanksCommand = new DelegateCommand(async () =>
             await UndeliveredAssetsHandler(null),
                () => CanScanBarcode && Compartment == null && AllowNewDeliveries == true).ObservesProperty(() => CanScanBarcode).ObservesProperty(() => Compartment).ObservesProperty(() => AllowNewDeliveries);

            AssetFillingRecords = new FullyObservableCollection<WetHosingViewModel>();
            AssetFillingRecords.ItemPropertyChanged += (sender, e) =>
            {
                // Only Quantity edits on an item change the total, so changes to other item
                // properties are ignored.
                if (!_init && e.PropertyName == "Quantity")
                {
                    RaisePropertyChanged("AssetFillingTotal");

                    UpdatePageFooter();
                }
            };
            // Adding, removing or replacing records refreshes the collection binding, the total
            // and the footer.
            AssetFillingRecords.CollectionChanged += (sender, e) =>
            {
                if (!_init)
                {
                    RaisePropertyChanged("AssetFillingRecords");
                    RaisePropertyChanged("AssetFillingTotal");

                    UpdatePageFooter();
                }
            };

            // Both meters start at 0, so AssetTotal reads 0 rather than null.
            MeterStartValue = 0;
            MeterEndValue = 0;
        }
        #endregion

        #region INavigationAware and IInitialize overrides

        /// <summary>
        /// Reads the order context from navigation parameters. orderDetail, customerRefId and
        /// orderNumber are required, and a missing one throws NavigationParameterException. isCod
        /// and canEdit default to false. A null or empty parameter set returns right after the base
        /// call, leaving every field at its constructor value.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            if (parameters == null || parameters.Any() == false)
            {
                return;
            }

            // These two lists are loaded before the required-parameter checks, so they are set
            // even when a check below throws.
            _masterAssetReadings = podHelpers.GetMasterAssetReadingList();
            FractionsList = new List<string>(AppConstants.g_STICK_READING_FRACTIONS);

            if (parameters.TryGetValue("orderDetail", out OrderDetail orderDetail) == false)
            {
                throw new NavigationParameterException("orderDetail", string.Format(AppResources.Global_GenericParameterMissingFormat, "orderDetail"));
            }

            if (parameters.TryGetValue("isCod", out bool isCod) == false)
            {
                isCod = false;
            }

            if (parameters.TryGetValue("customerRefId", out Guid customerRefId) == false)
            {
                throw new NavigationParameterException("customerRefId", string.Format(AppResources.Global_GenericParameterMissingFormat, "customerRefId"));
            }

            if (parameters.TryGetValue("orderNumber", out string orderNumber) == false)
            {
                throw new NavigationParameterException("orderNumber", string.Format(AppResources.Global_GenericParameterMissingFormat, "orderNumber"));
            }

            if (parameters.TryGetValue("canEdit", out bool canEdit) == false)
            {
                canEdit = false;
            }

            if (parameters.TryGetValue("allowNewDeliveries", out bool allowNewDeliveries) == false)
            {
                allowNewDeliveries = true;
            }

            // The checked values are applied only after every required parameter is found.
            CanEdit = canEdit;
            IsCod = isCod;
            CustomerRefId = customerRefId;
            OrderNumber = orderNumber;
            _isDropSale = true;
            // SingleOrDefault throws if more than one order shares the OrderRefId. With no match,
            // _order is null, and the null-conditional reads below leave the account numbers,
            // customer name and order type null.
            _order = database.GetTable<Order>().SingleOrDefault(o => o.OrderRefId == orderDetail.OrderRefId);
            _ = database.GetTrip();
            _parentAccountNumber = _order?.ParentAccountNumber;
            _customerAccountNumber = _order?.CustAccountNo;

            _customerName = _order?.CustName;
            _assetReadingRequired = podHelpers.AreAssetReadingsRequired(CustomerRefId);

            _minimumOtherLength = (database.GetPreferenceValue<int>(AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_PREFERENCE_KEY, AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_DEFAULT_VALUE));
            // Builds the BOL choices from the detail's item and its pickup flag.
            BuildBolList(orderDetail.ItemRefId, orderDetail.IsPickup);

            _orderType = _order?.OrderType;
            _stickReadingPreference = default;
            _canAddAssets = podHelpers.CanDriverAddAssets(CustomerRefId);
            _isTransport = true;
            // A BOL is required here, which OnNavigatedTo uses to hide the manual BOL command.
            _requireBol = true;
        }

        /// <summary>
        /// A new navigation loads split-delivery fills on a background thread, then sets Detail and
        /// the compartment list on the main thread. A return navigation may carry an asset marked
        /// undelivered or filled, and either an asset or a detailRefId refreshes the BOL and
        /// compartment bindings. In every case scanning is reopened, the meters are reset to 0 and
        /// UI visibility is re-evaluated before the base call.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                if (parameters.TryGetValue("orderDetail", out OrderDetail detail) == false)
                {
                    throw new NavigationParameterException("orderDetail", string.Format(AppResources.Global_GenericParameterMissingFormat, "orderDetail"));
                }

                if (parameters.TryGetValue("customerRefId", out Guid customerRefId) == false)
                {
                    throw new NavigationParameterException("customerRefId", string.Format(AppResources.Global_GenericParameterMissingFormat, "customerRefId"));
                }

                await Task.Run(async () =>
                {
                    // Runs inside Task.Run so this lookup does not block the UI thread.
                    _previousAssetFills = podHelpers.GetAssetFillsForSplitDelivery(customerRefId, detail.DetailRefId, detail.ItemRefId);
                    // Bound properties are set on the main thread.
                    await this.deviceService.InvokeOnMainThreadAsync(() =>
                    {
                        // Assigning Detail triggers LoadData through its setter when the detail
                        // differs from the current one.
                        Detail = detail;

                        // Don't allow manual BOL entry on split deliveries
                        CanChangeBol = string.IsNullOrEmpty(detail.BOL);
                        BuildCompartmentList();
                    });
                });
            }
            else
            {
                var buildCompartment = false;

                // Coming back from a vehicle selection
                if (parameters.TryGetValue("asset", out Asset asset))
                {
                    await Task.Delay(250);

                    // Undelivered 
                    if (parameters.ContainsKey("undelivered"))
                    {
                        await SelectUndeliveredAsset(asset);
                    }

                    // Refilled
                    else if (parameters.ContainsKey("filled"))
                    {
                        await RefillAsset(asset);
                    }

                    // An asset that carries neither key still sets this flag, so the bindings are
                    // refreshed anyway.
                    buildCompartment = true;
                }

                // The detailRefId value itself is not used; its presence alone triggers the
                // refresh.
                if (parameters.TryGetValue("detailRefId", out Guid detailRefId))
                {
                    buildCompartment = true;
                }

                if (buildCompartment)
                {
                    UpdateBolBindings();
                    UpdateCompartmentBindings();
                }
            }

            // Reopens barcode handling that OnNavigatedFrom or an accepted scan closed.
            _isSafeToScan = true;
            // With _requireBol set to true in InitializeAsync, the manual BOL command is hidden.
            ShowManualBOLCommand = !_requireBol;

            // The chained assignment sets both meters to 0, which makes AssetTotal 0.
            MeterStartValue = MeterEndValue = 0;
            EvaluateUIVisibility();

            base.OnNavigatedTo(parameters);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Raises change notifications so the view re-reads all three compartment values together.
        /// </summary>
        protected void UpdateCompartmentBindings()
        {
            RaisePropertyChanged(nameof(Compartment));
            RaisePropertyChanged(nameof(Compartments));
            RaisePropertyChanged(nameof(CompartmentString));
        }

        /// <summary>
        /// Raises change notifications so the view re-reads the BOL text, the BOL list and the
        /// selection together.
        /// </summary>
        protected void UpdateBolBindings()
        {
            RaisePropertyChanged(nameof(BolString));
            RaisePropertyChanged(nameof(BOLList));
            RaisePropertyChanged(nameof(BOL));
        }

        #endregion

        #region INavigationAware overrides

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Closes the scan gate while the page is not shown, so barcode events are ignored.
            _isSafeToScan = false;

            base.OnNavigatedFrom(parameters);
        }

        #endregion

        #region Properties

        /// <summary>
        /// With BOL null, the barcode subscription, ScanBarcodeCommand and ShowTanksCommand all
        /// stay disabled.
        /// </summary>
        protected bool CanScanBarcode => BOL != null;

        public bool AllowNewDeliveries
        {
            get { return _allowNewDeliveries; }
            set { SetProperty(ref _allowNewDeliveries, value); }
        }

        public System.Windows.Input.ICommand ScanBarcodeCommand { get; private set; }
        public System.Windows.Input.ICommand EnterAssetCommand { get; private set; }
        public System.Windows.Input.ICommand MenuCommand { get; private set; }
        public System.Windows.Input.ICommand PickBolCommand { get; private set; }
        public System.Windows.Input.ICommand DropCommand { get; private set; }
        public System.Windows.Input.ICommand ShowTanksCommand { get; private set; }

        public bool CanShowTankInfo => BOL != null;

        /// <summary>
        /// The before reading is shown once a BOL and an asset exist. It stays editable only while
        /// no drops have been counted for the current asset.
        /// </summary>
        public bool CanShowBeforeReading => CanShowTankInfo && CurrentAsset != null;
        public bool CanEditBeforeReading => CanShowBeforeReading && _dropsForTank == 0;
        /// <summary>
        /// Delivery fields appear only once the before reading, combined with its fraction, parses
        /// to a non-zero value. A reading of 0, or one that does not parse, keeps them hidden.
        /// </summary>
        public bool CanShowDeliveryInfo
        {
            get
            {
                try
                {
                    return CanShowBeforeReading && GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction)) != 0;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// A quantity of 0 counts as entered, because only HasValue is checked.
        /// </summary>
        public bool CanDropProduct => CanShowDeliveryInfo && DropQuantity.HasValue && Compartment != null && AllowNewDeliveries == true;

        public double? DropQuantity
        {
            get { return _dropQuantity; }
            // Each change re-evaluates UI visibility, so dependent gates refresh.
            set { SetProperty(ref _dropQuantity, value, () => this.EvaluateUIVisibility()); }
        }

        /// <summary>
        /// Queries the Media plugin on each read; both a camera and photo capture must be
        /// available.
        /// </summary>
        public bool CanUseCamera => (Plugin.Media.CrossMedia.Current.IsCameraAvailable && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported);
        public bool CanTakePicture => (CanUseCamera && CurrentAsset != null);

        public Asset CurrentAsset
        {
            get { return _asset; }
            set
            {
                // A new asset copies its barcode and ID into the display fields, using empty
                // strings when the asset is null. It also resets the drop count, so the before
                // reading becomes editable again.
                SetProperty(ref _asset, value, () =>
                {
                    Barcode = _asset?.AssetBarcode ?? "";
                    AssetId = _asset?.AssetID ?? "";
                    _dropsForTank = 0;

                    RaisePropertyChanged(nameof(CanTakePicture));
                    RaisePropertyChanged(nameof(CanScanBarcode));
                    RaisePropertyChanged(nameof(CanEditBeforeReading));

                    EvaluateUIVisibility();
                });
            }
        }
        public WetHosingViewModel CurrentAssetFillingRecord
        {
            get { return _currentWetHosing; }
            set { SetProperty(ref _currentWetHosing, value, () => RaisePropertyChanged(nameof(CanScanBarcode))); }
        }
        public decimal AssetMaxFillAmount
        {
            get { return _assetMaxFillAmount; }
            set { SetProperty(ref _assetMaxFillAmount, value); }
        }

        public double? MeterStartValue
        {
            get { return _beginningMeterReading; }
            set { SetProperty(ref _beginningMeterReading, value, () => RaisePropertyChanged(nameof(AssetTotal))); }
        }
        public double? MeterEndValue
        {
            get { return _endingMeterReading; }
            set { SetProperty(ref _endingMeterReading, value, () => RaisePropertyChanged(nameof(AssetTotal))); }
        }

        /// <summary>
        /// End meter minus start meter, so start 1200.5 and end 1450 give 249.5. Returns null if
        /// either meter is missing; a negative result is returned unchanged.
        /// </summary>
        public double? AssetTotal
        {
            get
            {
                if (_endingMeterReading.HasValue && _beginningMeterReading.HasValue)
                {
                    return _endingMeterReading.Value - _beginningMeterReading.Value;
                }

                return null;
            }
        }

        public string Barcode
        {
            get { return _barcode; }
            set
            {
                // Runs before SetProperty even when the value does not change. A repeated value
                // therefore leaves _lastBarcode equal to _barcode.
                _lastBarcode = _barcode;
                SetProperty(ref _barcode, value);
            }
        }

        public string AssetId
        {
            get { return _assetId; }
            set { SetProperty(ref _assetId, value); }
        }

        public FullyObservableCollection<WetHosingViewModel> AssetFillingRecords
        {
            get { return _assetFillingRecords; }
            set { SetProperty(ref _assetFillingRecords, value); }
        }

        public override OrderDetail Detail
        {
            get { return _detail; }
            set
            {
                // SetProperty skips unchanged values, so assigning the same detail again does not
                // call LoadData.
                SetProperty(ref _detail, value,
                () =>
                {
                    LoadData();
                });
            }
        }

        public Guid ItemRefId { get { return _itemRefId; } set { SetProperty(ref _itemRefId, value); } }

        public int TotalAssetsFilled
        {
            get { return _totalVehiclesFilled; }
            set { SetProperty(ref _totalVehiclesFilled, value); }
        }

        public int TransientAssetsFilled
        {
            get { return _transientVehiclesFilled; }
            set { SetProperty(ref _transientVehiclesFilled, value); }
        }

        public int CustomerAssetsLeft
        {
            get { return _vehiclesLeft; }
            set { SetProperty(ref _vehiclesLeft, value); }
        }

        public string FillingCountSummaryString
        {
            // Counts 5, 2 and 3 give "5 (2) Asset(s) Filled, 3 Asset(s) left". None of the three
            // count setters raises a change for this string.
            get { return $"{TotalAssetsFilled} ({TransientAssetsFilled}) Asset(s) Filled, {CustomerAssetsLeft} Asset(s) left"; }
        }

        public double TotalSessionQuantity
        {
            get
            {
                // Only records flagged IsNew are counted, so earlier fills are left out. For
                // example, an old record of 100 and new ones of 40 and 60 give 100.
                if (_assetFillingRecords != null && _assetFillingRecords.Count > 0)
                {
                    return _assetFillingRecords.ToList().Where(r => r.IsNew).Sum(r2 => r2.Quantity);
                }

                return 0;
            }
        }

        public WetHosingViewModel LastAssetFilled
        {
            get { return _lastFill; }
            set
            {
                // The dependent last-fill display properties are refreshed only when a different
                // record is assigned.
                SetProperty(ref _lastFill, value, () =>
                {
                    RaisePropertyChanged(nameof(ShowLastDelivery));
                    RaisePropertyChanged(nameof(LastAssetBarcode));
                    RaisePropertyChanged(nameof(LastAssetId));
                    RaisePropertyChanged(nameof(LastAssetQuantity));
                });
            }
        }

        public bool ShowLastDelivery => _lastFill != null;

        public string LastAssetBarcode => _lastFill?.Barcode;
        public string LastAssetId => _lastFill?.AssetId;
        /// <summary>
        /// With no last fill recorded, the barcode and ID are null and the quantity is 0.
        /// </summary>
        public double LastAssetQuantity => _lastFill?.Quantity ?? 0;

        #endregion

        #region Private methods

        /// <summary>
        /// To be used when a new <see cref="WetHosingViewModel"/> is added to the <see cref="AssetFillingRecords"/> collection
        /// </summary>
        private void UpdatePageFooter()
        {
            // Reading AssetFillingTotal recomputes and caches the sum before it is copied to
            // DeliverQty. The vehicle counts and the session quantity are refreshed afterwards.
            DeliverQty = AssetFillingTotal;

            RefreshVehicleFillingCounts();
            RaisePropertyChanged(nameof(TotalSessionQuantity));
        }

        #endregion

        public double AssetFillingTotal
        {
            get
            {
                // Starts from the last computed sum. When the collection is null, this returns
                // that cached value; an empty collection sums to 0.
                var result = _assetFillingTotal;
                if (_assetFillingRecords != null)
                {
                    try
                    {
                        // ToList takes a snapshot before summing. Quantities of 120, 80.5 and 0
                        // give 200.5, which also becomes the cached value.
                        _assetFillingTotal = _assetFillingRecords.ToList().Sum(a => a.Quantity);
                        result = _assetFillingTotal;
                    }
                    catch (System.ArgumentException)
                    {
                        // When summing throws either of these exceptions, the previous cached sum
                        // is returned unchanged.
                        result = _assetFillingTotal;
                    }
                    catch (System.Reflection.TargetInvocationException)
                    {
                        result = _assetFillingTotal;
                    }
                }

                return result;
            }
        }
    }
}
