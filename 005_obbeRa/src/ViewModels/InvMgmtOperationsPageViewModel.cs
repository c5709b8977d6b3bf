/*
 * Runs one inventory-management operation (unload, bulk unload, pump-out, flush, clear or
 * self-fuel) for one vehicle item as a Prism view model. Initialize reads the register, operation
 * and item from the navigation parameters, and SetupForOperation then decides which destination
 * pickers are shown and whether compartments and BOLs are required. Compartment input arrives as
 * scanned or typed text through ProcessBarcode, which fills FromCompartment, ToCompartment,
 * TargetVehicleCompartment and, when products differ, the finalBlend field. Complete ends any
 * meter delivery, validates, splits the quantity across BOLs into IInventoryManager transactions
 * resolved by operation name, prints tickets, applies the blend and navigates back. Every
 * selection setter recomputes CompleteEnabled through AreRequiredItemsSelected, so the button
 * state follows the same rules Validate enforces.
 */
using Acr.UserDialogs;
using BarcodeScanning.Components;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Interfaces;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService;
using MeterService.Models;
using MeterService.Models.Exceptions;
using Newtonsoft.Json;
using Plugin.Media;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public partial class InvMgmtOperationsPageViewModel : BaseMeterInventoryManagementViewModel
    {
        /// <summary>
        /// Raised once, at the end of InitializeAsync, carrying IsElectronicMetered after
        /// Initialize has set it, so a handler sees the final metering mode rather than the default
        /// false.
        /// </summary>
        public event EventHandler<DataEventArgs<bool>> OnSetupUI;
        /// <summary>
        /// Carries the control name ("from", "to" or "target") given to CaptureCompartmentCommand;
        /// ProcessCameraScan later takes that same name back and ProcessBarcode dispatches on it.
        /// </summary>
        public event EventHandler<DataEventArgs<string>> CameraScanRequested;
        public event EventHandler<DataEventArgs<Tuple<string, string>>> BarcodeScanRequested;

        private readonly INavigationService navigationService;
        private readonly IPODHelpers podHelpers;
        private readonly IPrintingHelpers _printHelper;
        private readonly IProductBlender blender;
        private readonly IBlenderUIHelper blenderUI;
        private SubscriptionToken barcodeToken;
        /// <summary>
        /// Re-entry guard for HandleCompleteCommand; true means no Complete call is currently
        /// awaited.
        /// </summary>
        private bool _canComplete = true;
        /// <summary>
        /// Every compartment from the database for all items, plus an appended "Other" entry; the
        /// Compartments property filters it to the current item, while ProcessBarcode and the blend
        /// step in Complete search the whole list.
        /// </summary>
        private List<CompartmentViewModel> _allCompartments;
        private string _defaultFromCompartmentHelperText;
        private string _defaultToCompartmentHelperText;
        private string _referenceNumber;
        /// <summary>
        /// Totalizer readings passed to the metered transactions in Complete: the start value comes
        /// from the "startTotalizer" navigation parameter and the stop value is read after
        /// EndDelivery; either stays null when unavailable.
        /// </summary>
        private double? _startTotalizer;
        private double? _stopTotalizer;
        /// <summary>
        /// Guid.Empty when the vehicle has no inventory location, so transactions built in Complete
        /// then carry an empty source reference rather than failing on null.
        /// </summary>
        private Guid _vehicleInvLocationRefId;
        /// <summary>
        /// Set by ProcessBarcode when the "to" compartment holds a different item and a blend
        /// recipe was chosen: Item1 is that compartment's name, Item2 the recipe. Complete consumes
        /// it and resets it to null.
        /// </summary>
        private Tuple<string, ProductBlendViewModel> finalBlend;
        private object _selectedDestinationParent;
        private bool _requireCompartment;
        private bool _requireBol;
        private bool _isCompleteEnabled;
        private InventoryManagementItem _inventory;
        private string _uom;
        private string _toCompartmentHelperText;
        private CompartmentViewModel _toCompartment;
        private bool _targetVehicleCompartmentRequired;
        private CompartmentViewModel _targetVehicleCompartment;
        private bool _startQtyEnabled;
        private double _startQty;
        private bool _sourceLocationVisible;
        private bool _requireToCompartment;
        private bool _operationQtyEnabled;
        private double _operationQty;
        private double _maxOperationQty;
        private bool _isMetered;
        private bool _isElectronicMetered;
        private bool _isCancelEnabled;
        private string _invMgmtOperation;
        private string _fromCompartmentHelperText;
        private CompartmentViewModel _fromCompartment;
        private bool _endQtyEnabled;
        private double _endQty;
        private ObservableCollection<object> _destinationParents;
        private bool _destinationParentVisible;
        private Guid _destinationParentRefId;
        private string _destinationParentDescription;
        private bool _destinationLocationVisible;
        private string _destinationLocationDescription;
        private ObservableCollection<BolViewModel> _bolNumbers;
        private BolViewModel _bolNumber;
        private InventoryLocation _vehicleInvLocation;
        private Guid _vehicleRefId;

        public InvMgmtOperationsPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IUserDialogs userDialogs, IDeliveryDb database, IMeterHelpers meterHelper,
            IMeterService meterService, IUserPrompts userPrompts, IInstrumentation instrumentation, IAppSettings appSettings, IPODHelpers podHelpers, IPrintingHelpers printingHelpers,
            IProductBlender blender, IBlenderUIHelper blenderUI)
            : base(eventAggregator, userDialogs, database, meterHelper, meterService, userPrompts, instrumentation, appSettings)
        {
            this.navigationService = navigationService;
            this.podHelpers = podHelpers;
            _printHelper = printingHelpers;
            this.blender = blender;
            this.blenderUI = blenderUI;

            // ObservesProperty makes Prism re-query CanExecute whenever IsBusy or CompleteEnabled
            // or CancelEnabled changes, so the buttons grey out without any manual
            // RaiseCanExecuteChanged call.
            ControlCommand = new DelegateCommand(async () => await ControlCommandHandler(), () => !IsBusy).ObservesProperty(() => IsBusy);
            CompleteCommand = new DelegateCommand(async () => await HandleCompleteCommand(), () => CompleteEnabled).ObservesProperty(() => CompleteEnabled);
            CancelCommand = new DelegateCommand(async () => await HandleCancelCommand(), () => CancelEnabled).ObservesProperty(() => CancelEnabled);
            // The command parameter is the control name, not a barcode; the page receives it back
            // through CameraScanRequested.
            CaptureCompartmentCommand = new DelegateCommand<string>(async control => await ScanBarcodeCommandHandler(control));
            // Empty or null text is dropped here, so these three commands only ever hand
            // ProcessBarcode non-empty raw text; clearing a field through them leaves the current
            // selection untouched.
            DirectFromCompartmentEntryCommand = new DelegateCommand<string>(async text => { if (!string.IsNullOrEmpty(text)) await ProcessBarcode("from", text); });
            DirectToCompartmentEntryCommand = new DelegateCommand<string>(async text => { if (!string.IsNullOrEmpty(text)) await ProcessBarcode("to", text); });
            DirectTargetCompartmentEntryCommand = new DelegateCommand<string>(async text => { if (!string.IsNullOrEmpty(text)) await ProcessBarcode("target", text); });

            // Both handlers stay attached for the object's lifetime; the PropertyChanged one
            // reacts only to DestinationInvLocation, which the base class owns.
            PropertyChanged += InvMgmtOperationsPageViewModel_PropertyChanged;
            MeterConnectionError += InvMgmtOperationsViewModel_MeterConnectionError;
        }

        public System.Windows.Input.ICommand ControlCommand { get; private set; }
        public System.Windows.Input.ICommand CompleteCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }
        public System.Windows.Input.ICommand CaptureCompartmentCommand { get; private set; }
        public System.Windows.Input.ICommand DirectFromCompartmentEntryCommand { get; private set; }
        public System.Windows.Input.ICommand DirectToCompartmentEntryCommand { get; private set; }
        public System.Windows.Input.ICommand DirectTargetCompartmentEntryCommand { get; private set; }

        public async Task HandleCancelCommand()
        {
            // Passes the same "operation_complete" flag that Complete passes, but records no
            // transaction and does not end a meter delivery.
            await navigationService.GoBackAsync(new NavigationParameters() { { "operation_complete", true } }, true, true);
        }

        public async Task HandleCompleteCommand()
        {
            // A second tap while Complete is still awaiting finds the flag false and is dropped,
            // not queued.
            if (_canComplete)
            {
                _canComplete = false;
                try
                {
                    await Complete();
                }
                finally
                {
                    // Reset in finally so an exception from Complete does not leave the Complete
                    // button permanently inert.
                    _canComplete = true;
                }
            }
        }

        private void InvMgmtOperationsPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // DestinationInvLocation is set in the base class, so its change is caught here rather
            // than in a local setter.
            if (e.PropertyName == nameof(DestinationInvLocation))
            {
                CompleteEnabled = AreRequiredItemsSelected();
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Trip is read immediately after the base initialization returns, and Initialize below
            // also depends on it for the default reference number.
            await base.InitializeAsync(parameters);
            _vehicleRefId = podHelpers.GetVehicleRefId(Trip);
            _vehicleInvLocation = database.GetInventoryLocationForVehicle(_vehicleRefId);
            // A vehicle with no inventory location gives Guid.Empty here instead of a null
            // reference later.
            _vehicleInvLocationRefId = _vehicleInvLocation?.InventoryLocationRefId ?? Guid.Empty;
            IsMetered = meterHelper.GetIsVehicleMetered(Trip);
            CancelEnabled = true;
            // This value is provisional: Initialize calls SetupForOperation, which usually
            // overwrites CompleteEnabled with AreRequiredItemsSelected; only the unload branches
            // return before that and keep this metered/unmetered default.
            if (!IsMetered)
            {
                CompleteEnabled = false;
            }
            else
            {
                CompleteEnabled = true;
            }
            // Initialize throws NavigationParameterException when "register", "selectedOperation"
            // or "selectedInventory" is missing, in which case OnSetupUI is never raised.
            Initialize(parameters);
            OnSetupUI?.Invoke(this, new DataEventArgs<bool>(IsElectronicMetered));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Both builders read Inventory, which Initialize sets, so navigation must have run
            // InitializeAsync first; BuildCompartmentList also clears both compartment selections.
            BuildCompartmentList();
            BuildBolList(Inventory.ItemRefID);
            // Screen-on is set on the main thread because DeviceDisplay must be touched from the
            // UI thread; Dispose turns it off the same way.
            MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = true);
        }

        protected override void OnDestinationInvLocationChanged(InventoryLocation oldLocation, InventoryLocation newLocation)
        {
            // When the chosen location's category lookup has DataValue "T2T", a fleet asset whose
            // AssetID matches the location name case-insensitively exists, and that asset has an
            // associated inventory location, the requirement moves from the to-compartment to the
            // target-vehicle compartment. Example: CompartmentRequired true and location "TRUCK7"
            // matching asset "truck7" gives TargetVehicleCompartmentRequired true and
            // ToCompartmentRequired false.
            base.OnDestinationInvLocationChanged(oldLocation, newLocation);

            if (newLocation != null)
            {
                if (newLocation.CategoryLookupRefId != null)
                {
                    var categoryLookup = database.GetTable<Lookup>(l => l.LookupRefId == newLocation.CategoryLookupRefId).SingleOrDefault();
                    // The fleet asset is matched on lower-cased names, so location "Truck7" and
                    // asset "TRUCK7" are treated as the same vehicle.
                    var fleetAsset = database.GetTable<OrgAsset>(a => a.AssetID.ToLower() == newLocation.Name.ToLower()).FirstOrDefault();
                    if (fleetAsset != null)
                    {
                        var orgSite = database.GetInventoryLocationRefIdForAssociatedObject(fleetAsset.AssetRefId);
                        if ((categoryLookup?.DataValue ?? "") == "T2T" && fleetAsset != null && orgSite != null)
                        {
                            TargetVehicleCompartmentRequired = CompartmentRequired;
                            ToCompartmentRequired = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Async void because it is an event handler; exceptions after the first await are not
        /// returned to the raiser.
        /// </summary>
        private async void InvMgmtOperationsViewModel_MeterConnectionError(object sender, EventArgs e)
        {
            // If the meter already registered flow, the driver is asked for the end reading and
            // the operation continues unmetered. Example: StartQty 1200 and an entered reading of
            // 1350 give OperationQty 150 and switch IsElectronicMetered off so Complete uses that
            // figure.
            if (GrossTotal > 0)
            {
                EndQty = await meterHelper.PromptForMeterValue(RegisterName, StartQty);
                OperationQty = EndQty - StartQty;
                IsElectronicMetered = false;
            }
            else
            {
                // With no flow recorded there is nothing to recover, so only the error (or the
                // unspecified text when LastError is null) is shown before completing.
                await userPrompts.AlertAsync(string.Format(AppResources.Meters_ConnectionLostWithErrorCodeMessage, meterHelper.MeterService.LastError ?? AppResources.Global_Unspecified).UnescapeFormattingCharacters(), AppResources.Global_Error, AppResources.Global_Ok);
            }
            // Complete then runs through HandleCompleteCommand, so the _canComplete guard still
            // applies if a completion is already in progress.
            CompleteCommand.Execute(null);
        }

        /// <summary>
        /// Reads the Plugin.Media capabilities on every access; it is not cached.
        /// </summary>
        public bool CanUseCamera => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;

        /// <summary>
        /// True only before anything has moved, both by entered OperationQty and by metered
        /// DeliveryTotal; the OperationQty setter and ValidateDeliveredTotal raise its change
        /// notice since it has no setter of its own.
        /// </summary>
        public bool CanChangeSourceOrDestination => OperationQty == 0 && DeliveryTotal == 0;

        #region property -- StartQty

        /// <summary>Gets or sets quantity of reading from start of operation</summary>
        public double StartQty
        {
            get => _startQty;
            set => SetProperty(ref _startQty, value);
        }

        #endregion property -- StartQty

        #region property -- EndQty

        /// <summary>Gets or sets quantity of reading from end of delivery</summary>
        public double EndQty
        {
            get => _endQty;
            set => SetProperty(ref _endQty, value);
        }

        #endregion property -- EndQty

        #region property -- BOLList

        public ObservableCollection<BolViewModel> BOLList
        {
            get => _bolNumbers;
            set => SetProperty(ref _bolNumbers, value);
        }

        #endregion property -- BOLList

        #region property -- BOL

        public BolViewModel BOL
        {
            get => _bolNumber;
            set
            {
                // Any BOL change, including clearing it to null, triggers
                // CalculateMaxOperationQuantity.
                SetProperty(
                    ref _bolNumber,
                    value,
                    onChanged: () =>
                    {
                        CalculateMaxOperationQuantity();
                    });
            }
        }

        #endregion property -- BOL

        #region property -- DestinationParents

        /// <summary>
        ///  This is the list of things that can be chosen in the "Parent Destination" select control
        /// </summary>
        public ObservableCollection<object> DestinationParents
        {
            get => _destinationParents;
            set => SetProperty(ref _destinationParents, value);
        }

        #endregion property -- DestinationParents

        #region property -- SelectedDestinationParent

        /// <summary>
        /// Holds a Terminal for unload, bulk unload and pump-out, or a Site for flush, as loaded by
        /// SetupForOperation; object-typed so one picker serves both.
        /// </summary>
        public object SelectedDestinationParent
        {
            get => _selectedDestinationParent;
            set
            {
                SetProperty(
                    ref _selectedDestinationParent,
                    value,
                    onChanged: () =>
                    {
                        // UpdateDestinations runs before the recompute so the new
                        // DestinationLocations list is in place when the UI reads it.
                        UpdateDestinations(_selectedDestinationParent);
                        CompleteEnabled = AreRequiredItemsSelected();
                    });
            }
        }

        #endregion property -- SelectedDestinationParent

        #region property -- DestinationParentRefId

        public Guid DestinationParentRefId
        {
            get => _destinationParentRefId;
            set => SetProperty(ref _destinationParentRefId, value);
        }

        #endregion property -- DestinationParentRefId

        #region property -- VehicleRefId

        public Guid VehicleRefId
        {
            get => _vehicleRefId;
            set => SetProperty(ref _vehicleRefId, value);
        }

        #endregion property -- VehicleRefId

        #region property -- DestinationLocationVisible

        public bool DestinationLocationVisible
        {
            get => _destinationLocationVisible;
            set => SetProperty(ref _destinationLocationVisible, value);
        }

        #endregion property -- DestinationLocationVisible

        #region property -- DestinationParentVisible

        public bool DestinationParentVisible
        {
            get => _destinationParentVisible;
            set => SetProperty(ref _destinationParentVisible, value);
        }

        #endregion property -- DestinationParentVisible

        #region property -- SourceLocationVisible

        public bool SourceLocationVisible
        {
            get => _sourceLocationVisible;
            set => SetProperty(ref _sourceLocationVisible, value);
        }

        #endregion property -- SourceLocationVisible

        #region property -- InvMgmtOperation

        public string InvMgmtOperation
        {
            get => _invMgmtOperation;
            set => SetProperty(ref _invMgmtOperation, value);
        }

        #endregion property -- InvMgmtOperation

        #region property -- IsMetered

        public bool IsMetered
        {
            get => _isMetered;
            set => SetProperty(ref _isMetered, value);
        }

        #endregion property -- IsMetered

        #region property -- IsElectronicMetered

        public bool IsElectronicMetered
        {
            get => _isElectronicMetered;
            set => SetProperty(ref _isElectronicMetered, value);
        }

        #endregion property -- IsElectronicMetered

        #region property -- OperationQty

        public double OperationQty
        {
            get => _operationQty;
            set
            {
                // Uses the onChanged overload, so the notification fires only when the value
                // really changes.
                SetProperty(
                    ref _operationQty,
                    value,
                    () =>
                    {
                        // the helper text for the compartments needs to inform the user that
                        // they can't change the source or dest after inventory operations
                        // have occur (i.e. after on-board is off by >= 1 gallon).
                        RaisePropertyChanged(nameof(CanChangeSourceOrDestination));
                    });
            }
        }

        #endregion property -- OperationQty

        #region property -- StartQtyEnabled

        public bool StartQtyEnabled
        {
            get => _startQtyEnabled;
            set => SetProperty(ref _startQtyEnabled, value);
        }

        #endregion property -- StartQtyEnabled

        #region property -- EndQtyEnabled

        public bool EndQtyEnabled
        {
            get => _endQtyEnabled;
            set => SetProperty(ref _endQtyEnabled, value);
        }

        #endregion property -- EndQtyEnabled

        #region property -- OperationQtyEnabled

        public bool OperationQtyEnabled
        {
            get => _operationQtyEnabled;
            set => SetProperty(ref _operationQtyEnabled, value);
        }

        #endregion property -- OperationQtyEnabled

        #region property -- Inventory

        public InventoryManagementItem Inventory
        {
            get => _inventory;
            set => SetProperty(ref _inventory, value);
        }

        #endregion property -- Inventory

        #region property -- Uom

        public string Uom
        {
            get => _uom;
            set => SetProperty(ref _uom, value);
        }

        #endregion property -- Uom

        #region property -- DestinationLocationDescription

        public string DestinationLocationDescription
        {
            get => _destinationLocationDescription;
            set => SetProperty(ref _destinationLocationDescription, value);
        }

        #endregion property -- DestinationLocationDescription

        #region property -- DestinationParentDescription

        public string DestinationParentDescription
        {
            get => _destinationParentDescription;
            set => SetProperty(ref _destinationParentDescription, value);
        }

        #endregion property -- DestinationParentDescription

        #region property -- CancelEnabled

        public bool CancelEnabled
        {
            get => _isCancelEnabled;
            set => SetProperty(ref _isCancelEnabled, value);
        }

        #endregion property -- CancelEnabled

        #region property -- CompleteEnabled

        public bool CompleteEnabled
        {
            get => _isCompleteEnabled;
            set
            {
                // The side effect below runs only when the value changes and a register number
                // greater than zero is set; otherwise only the flag changes.
                SetProperty(
                    ref _isCompleteEnabled,
                    value,
                    () =>
                    {
                        if (RegisterNumber > 0)
                        {
                            if (!_isCompleteEnabled)
                            {
                                // Disabled completion greys the meter status indicator without
                                // touching the meter connection.
                                StatusColor = Color.LightGray;
                            }
                            else
                            {
                                // The connect runs on a discarded thread-pool task, so the setter
                                // returns at once and StatusColor changes later from that
                                // background thread.
                                _ = Task.Run(async () =>
                                {
                                    await meterHelper.Connect();
                                    // The null-coalescing operator binds tighter than the
                                    // conditional, so a null MeterService yields false and then
                                    // Red, not a null color.
                                    StatusColor = MeterService?.IsMeterOpen(Register.RegisterNumber) ?? false ? Color.Green : Color.Red;
                                });
                            }
                        }
                    });
            }
        }

        #endregion property -- CompleteEnabled

        #region property -- CompartmentRequired

        public bool CompartmentRequired
        {
            get => _requireCompartment;
            set => SetProperty(ref _requireCompartment, value);
        }

        #endregion property -- CompartmentRequired

        #region property -- ToCompartmentRequired

        public bool ToCompartmentRequired
        {
            get => _requireToCompartment;
            set => SetProperty(ref _requireToCompartment, value);
        }

        #endregion property -- ToCompartmentRequired

        #region property -- BolRequired

        public bool BolRequired
        {
            get => _requireBol;
            set => SetProperty(ref _requireBol, value);
        }

        #endregion property -- BolRequired

        #region property -- TargetVehicleCompartmentRequired

        public bool TargetVehicleCompartmentRequired
        {
            get => _targetVehicleCompartmentRequired;
            set => SetProperty(ref _targetVehicleCompartmentRequired, value);
        }

        #endregion property -- TargetVehicleCompartmentRequired

        #region property -- Compartments

        public List<CompartmentViewModel> Compartments
        {
            // Builds a fresh filtered copy on every read, so a list returned here can be changed
            // without affecting _allCompartments; it throws if read before BuildCompartmentList
            // has run.
            get => new List<CompartmentViewModel>(_allCompartments.Where(arg => arg.ItemRefId == ItemRefId));
        }

        #endregion property -- Compartments

        #region property -- FromCompartment

        public CompartmentViewModel FromCompartment
        {
            get => _fromCompartment;
            set
            {
                SetProperty(
                    ref _fromCompartment,
                    value,
                    () =>
                    {
                        // The maximum depends on the source compartment's quantity, so it is
                        // recomputed before CompleteEnabled and before the display string is
                        // refreshed.
                        CalculateMaxOperationQuantity();
                        CompleteEnabled = AreRequiredItemsSelected();
                        // FromCompartmentString is computed, so its change has to be raised
                        // explicitly whenever FromCompartment changes.
                        RaisePropertyChanged(nameof(FromCompartmentString));
                    });
            }
        }

        #endregion property -- FromCompartment

        /// <summary>
        /// Empty string rather than null when no source compartment is selected, so bindings never
        /// show a null.
        /// </summary>
        public String FromCompartmentString => FromCompartment?.DisplayString ?? "";

        #region property -- FromCompartmentHelperText

        public string FromCompartmentHelperText
        {
            get => _fromCompartmentHelperText;
            set => SetProperty(ref _fromCompartmentHelperText, value);
        }

        #endregion property -- FromCompartmentHelperText

        #region property -- ToCompartment

        public CompartmentViewModel ToCompartment
        {
            get => _toCompartment;
            set
            {
                SetProperty(
                    ref _toCompartment,
                    value,
                    () =>
                    {
                        // ToCompartmentString is likewise raised by hand after the recompute.
                        CompleteEnabled = AreRequiredItemsSelected();
                        RaisePropertyChanged(nameof(ToCompartmentString));
                    });
            }
        }

        #endregion property -- ToCompartment

        public String ToCompartmentString => ToCompartment?.DisplayString ?? "";

        #region property -- ToCompartmentHelperText

        public string ToCompartmentHelperText
        {
            get => _toCompartmentHelperText;
            set => SetProperty(ref _toCompartmentHelperText, value);
        }

        #endregion property -- ToCompartmentHelperText

        #region property -- TargetVehicleCompartment

        public CompartmentViewModel TargetVehicleCompartment
        {
            get => _targetVehicleCompartment;
            set
            {
                SetProperty(
                    ref _targetVehicleCompartment,
                    value,
                    () =>
                    {
                        CompleteEnabled = AreRequiredItemsSelected();
                    });
            }
        }

        /// <summary>
        /// Shows the raw compartment name, not DisplayString, because target compartments are built
        /// from free text in ProcessBarcode and carry no other details.
        /// </summary>
        public String TargetVehicleCompartmentString => TargetVehicleCompartment?.Compartment ?? "";

        #endregion property -- TargetVehicleCompartment

        #region property -- MaxOperationQuantity

        public double MaxOperationQuantity
        {
            get => _maxOperationQty;
            set => SetProperty(ref _maxOperationQty, value);
        }

        #endregion property -- MaxOperationQuantity

        private async Task ScanBarcodeCommandHandler(string control)
        {
            // Camera scanning needs a physical device with a usable camera; on an emulator or a
            // device without one the driver only gets an alert and no event is raised.
            if (DeviceInfo.DeviceType == DeviceType.Physical && CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                CameraScanRequested?.Invoke(this, new DataEventArgs<string>(control));
            }
            else
            {
                await userDialogs.AlertAsync(AppResources.CameraScan_NoCameraAvailableAlertMessage, AppResources.CameraScan_NoCameraAvailableAlertTitle);
            }
        }

        public async Task ProcessCameraScan(string control, string barcode)
        {
            // The scan is written to the audit log before processing, so it is recorded even when
            // ProcessBarcode then rejects it.
            database.CreateAuditRecord(string.Format(AppResources.CameraScan_AuditMessage, barcode), AppConstants.g_AUDITTYPE_MOBILE, Audit.LogLevel.Info);
            // Camera scans follow exactly the same path as typed entries from the
            // Direct*EntryCommands.
            await ProcessBarcode(control, barcode);
        }

        /// <summary>
        /// User pressed the "Start" or "Stop" button on the InvMgmtOpsPage.  Start the meters or stop the meters.
        /// </summary>
        private async Task ControlCommandHandler()
        {
            // Self-fuel has no destination, so it is the only operation allowed to start the meter
            // without one.
            if (DestinationInvLocation == null && InvMgmtOperation != Models.DataModel.Inventory.INV_OP_SELF_FUEL.OperationName)
            {
                await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_SelectDestination);
                return;
            }

            // Connection is attempted on every Start/Stop press, not just the first.
            var connectResult = await meterHelper.Connect();

            if (!connectResult.IsConnected)
            {
                await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_ObcCantConnectAlertMessage, AppResources.Global_Error, AppResources.Global_Ok);
                // A failed connect still runs CompleteCommand, handing control to Complete, which
                // either reports the meter error or records whatever quantity was already entered.
                CompleteCommand.Execute(null);
                return;
            }

            // The loading dialog is disposed when the using block ends, including when
            // StartStopCore throws.
            using (userDialogs.Loading($"{AppResources.Global_Working}..."))
            {
                // A nonstandard calibration is sent only when the base flag
                // _useNonstandardCalibration is set and Inventory.Calibration parses as a byte.
                // Example: "12" sends 12, while "300", "abc" or null leave it null and the meter
                // uses its standard calibration.
                byte? nonstandardCalibration = new byte?();
                if (_useNonstandardCalibration && byte.TryParse(Inventory.Calibration, out var nonstandardCalibrationValue))
                {
                    nonstandardCalibration = nonstandardCalibrationValue;
                }

                await StartStopCore(null, nonstandardCalibration);
            }
        }

        #region method -- SetupForOperation

        /// <summary>
        /// Resets the three requirement flags, applies the per-operation configuration, lets the
        /// "no item" case override it, sets field editability from the metering mode, and finally
        /// recomputes CompleteEnabled. Inventory, Uom, IsElectronicMetered and _trip must already
        /// be set, which Initialize does before calling this.
        /// </summary>
        protected void SetupForOperation()
        {
            CompartmentRequired = false;
            ToCompartmentRequired = false;
            BolRequired = false;
            var trip = database.GetTrip();
            // The fleet asset matters only when the trip has no depot; its site then decides which
            // terminals are offered.
            var fleetAsset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);

            // Unload and bulk unload take an entered OperationQty and derive EndQty from it, the
            // reverse of the other operations, and return early so none of the later blocks below
            // apply.
            if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName || InvMgmtOperation == Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName)
            {
                DestinationParents = new ObservableCollection<object>(database.GetTerminalsHavingLocations(trip.DepotRefId ?? fleetAsset?.SiteRefId));
                DestinationParentVisible = true;
                DestinationParentDescription = AppResources.InvMgmtOpsPage_SelectTerminal + " *";
                DestinationLocationVisible = true;
                DestinationLocationDescription = AppResources.InvMgmtOpsPage_SelectLocation + " *";
                StartQtyEnabled = false;
                OperationQtyEnabled = true;
                EndQtyEnabled = false;
                // QtyOH is cast to double and rounded to two decimals, so both readings start
                // equal to the on-hand quantity. Example: 500.456 gives StartQty and EndQty
                // 500.46.
                StartQty = Math.Round((double)Inventory.QtyOH, 2);
                EndQty = Math.Round((double)Inventory.QtyOH, 2);
                // EndQty follows OperationQty but never drops below zero. Example: StartQty 500.46
                // with OperationQty 120 gives EndQty 380.46; OperationQty 600 gives 0.
                PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(OperationQty))
                    {
                        var endQty = StartQty - OperationQty;
                        EndQty = Math.Max(endQty, 0);
                    }
                };
                // Compartments and BOLs are required only when the trip's asset is configured for
                // them and the item's unit of measure counts as bulk; both conditions must hold.
                CompartmentRequired = podHelpers.ShouldValidateCompartment(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);
                BolRequired = podHelpers.IsBOLRequired(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);
                // Returning here skips the no-item override, the metering block and the final
                // recompute, so CompleteEnabled keeps the value InitializeAsync set until a
                // selection changes it.
                return;
            }
            else if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName)
            {
                // Pump-out offers the same terminal list as unload but falls through to the shared
                // blocks below, so its quantities are read from the meter or from entered start
                // and end readings.
                DestinationParents = new ObservableCollection<object>(database.GetTerminalsHavingLocations(trip.DepotRefId ?? fleetAsset?.SiteRefId));
                DestinationParentVisible = true;
                DestinationParentDescription = AppResources.InvMgmtOpsPage_SelectTerminal + " *";
                DestinationLocationVisible = true;
                DestinationLocationDescription = AppResources.InvMgmtOpsPage_SelectLocation + " *";

                CompartmentRequired = podHelpers.ShouldValidateCompartment(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);
                BolRequired = podHelpers.IsBOLRequired(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);
            }
            else if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_FLUSH.OperationName)
            {
                // Flush requires a source compartment under the same rule but never a BOL, since
                // BolRequired stays false from the reset at the top.
                CompartmentRequired = podHelpers.ShouldValidateCompartment(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);
                // Flush destinations start from any site, ordered by name, instead of terminals.
                DestinationParents = new ObservableCollection<object>(database.GetAllSites().OrderBy(s => s.Name));
                DestinationParentDescription = AppResources.InvMgmtOpsPage_SelectSite + " *";
                DestinationParentVisible = true;
                DestinationLocationVisible = true;
                DestinationLocationDescription = AppResources.InvMgmtOpsPage_SelectLocation + " *";
            }
            else if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_CLEAR.OperationName)
            {
                // Clear moves product within the vehicle, so source and destination are both set
                // to the vehicle's own location and neither picker is shown.
                DestinationParentVisible = false;
                DestinationLocationVisible = false;
                DestinationInvLocation = _vehicleInvLocation;

                SourceLocationVisible = false;
                SourceInvLocation = _vehicleInvLocation;

                CompartmentRequired = podHelpers.ShouldValidateCompartment(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);
                // A clear needs a receiving compartment under the same rule as the source.
                ToCompartmentRequired = CompartmentRequired;

                BolRequired = false;
            }
            else if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_SELF_FUEL.OperationName)
            {
                // Self-fuel has no destination; DestinationInvLocation stays null, which is why
                // ControlCommandHandler and Validate exempt it.
                DestinationParentVisible = false;
                DestinationLocationVisible = false;

                SourceLocationVisible = false;
                SourceInvLocation = _vehicleInvLocation;

                CompartmentRequired = podHelpers.ShouldValidateCompartment(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);

                BolRequired = podHelpers.IsBOLRequired(_trip?.ActiveTripAssetRefId ?? Guid.Empty) && database.IsBulkItem(Uom);
            }

            // "No items" is a special Item that solneRen defines. For 'no' item, which is typically
            // the case for Clear and Flush inventory operations, we don't record BOLs nor require
            // the user to pick a compartment
            if (ItemRefId == AppConstants.g_NO_ITEM_ITEMREFID)
            {
                // Setting the selections to null runs their setters, so MaxOperationQuantity and
                // CompleteEnabled are refreshed as a side effect.
                BolRequired = false;
                BOL = null;
                CompartmentRequired = false;
                FromCompartment = null;
                ToCompartmentRequired = false;
                ToCompartment = null;
            }

            if (IsElectronicMetered)
            {
                // Electronic metering supplies all quantities, so none of the three fields can be
                // edited.
                StartQtyEnabled = false;
                OperationQtyEnabled = false;
                EndQtyEnabled = false;
            }
            else
            {
                // Manual entry takes start and end readings and derives the operation quantity
                // from them.
                StartQtyEnabled = true;
                OperationQtyEnabled = false;
                EndQtyEnabled = true;
                // OperationQty is clamped at zero. Example: StartQty 100 and EndQty 250 give 150;
                // EndQty 90 gives 0 rather than -10.
                PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(StartQty) || e.PropertyName == nameof(EndQty))
                    {
                        var operationQty = EndQty - StartQty;
                        if (operationQty < 0)
                        {
                            operationQty = 0;
                        }

                        OperationQty = operationQty;
                    }
                };
            }
            // Recomputed last, after every requirement flag and selection above has its final
            // value.
            CompleteEnabled = AreRequiredItemsSelected();
        }

        #endregion method -- SetupForOperation

        #region method -- Validate

        /// <summary>
        /// Checks run in a fixed order and the first failure alerts the driver and returns false;
        /// Complete then returns without navigating, so the driver stays on the page. Compartment
        /// checks apply only to bulk items, with a null Uom treated as empty.
        /// </summary>
        protected async Task<bool> Validate()
        {
            // All operations except self-fuel need a destination location.
            if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_CLEAR.OperationName ||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_FLUSH.OperationName ||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName ||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName ||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName)
            {
                if (DestinationInvLocation == null)
                {
                    await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_DestinationRequiredAlertText, AppResources.InvMgmtOpsPage_DestinationReqiredAlertTitle, AppResources.Global_Ok);
                    return false;
                }
            }
            // Flush is left out here, so a flush can complete without a source compartment even
            // when CompartmentRequired is true.
            if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName ||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName ||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName ||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_CLEAR.OperationName)
            {
                if (CompartmentRequired && FromCompartment == null)
                {
                    if (database.IsBulkItem(Uom ?? ""))
                    {
                        await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_FromCompartmentRequiredAlertText, AppResources.InvMgmtOpsPage_MissingCompartment);
                        return false;
                    }
                }
            }

            if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_CLEAR.OperationName)
            {
                if (ToCompartmentRequired && ToCompartment == null)
                {

                    if (database.IsBulkItem(Uom ?? ""))
                    {
                        await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_ToCompartmentRequiredAlertText, AppResources.InvMgmtOpsPage_MissingCompartment);
                        return false;
                    }
                }
            }

            // Only the unload-type and pump-out operations check the target-vehicle compartment
            // that OnDestinationInvLocationChanged can make required.
            if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName ||
               InvMgmtOperation == Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName||
                InvMgmtOperation == Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName)
            {
                if (TargetVehicleCompartmentRequired && TargetVehicleCompartment == null)
                {

                    if (database.IsBulkItem(Uom ?? ""))
                    {
                        await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_TargetCompartmentRequiredAlertText, AppResources.InvMgmtOpsPage_MissingCompartment);
                        return false;
                    }
                }
            }

            if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName ||
               InvMgmtOperation == Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName)
            {
                // Unloading more than was on board by over 0.01 needs the driver's confirmation.
                // Example: StartQty 500 with OperationQty 500.5 prompts; answering No fails
                // validation, answering Yes logs an UNLOAD_OVERRIDE event message and continues.
                if ((OperationQty - StartQty) > 0.01)
                {
                    var unloadCheck = await userPrompts.ConfirmAsync(AppResources.InvMgmtOpsPage_UnloadAmountConfirmText, AppResources.InvMgmtOpsPage_UnloadAmountConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                    if (!unloadCheck)
                    {
                        return false;
                    }
                    podHelpers.CreateEventMessage("UNLOAD_OVERRIDE", $"Unloaded {OperationQty:F1} of {CurrentProduct} with on-board quantity of {StartQty}", DateTime.Now, DateTime.Now, _trip.TripRefId);
                }
            }
            return true;
        }

        #endregion method -- Validate

        /// <summary>
        /// Calculate the max quantity allowed for the operation and set _maxOperationQty to this value.
        /// </summary>
        private void CalculateMaxOperationQuantity()
        {
            // The result is the smaller of on-hand quantity and the source compartment's quantity,
            // plus 2%. Example: QtyOH 800 with a 500-unit compartment gives 510; with no
            // compartment the 999999.875 fallback loses the comparison and the result is 816.
            var operationQuantityLimits = new List<Tuple<double, string>>()
            {
                new Tuple<double, string>((double)_inventory.QtyOH, "onhand"),
            };

            double qty;
            try
            {
                // Any exception while reading the compartment quantity falls back to the same
                // value as having no compartment.
                qty = FromCompartment?.Quantity ?? 999999.875;
            }
            catch
            {
                qty = 999999.875;
            }

            operationQuantityLimits.Add(new Tuple<double, string>(qty, "compartment"));

            var limit = operationQuantityLimits.MinBy(t => t.Item1);
            MaxOperationQuantity = limit.Item1 * 1.02;
        }

        /// <summary>
        /// Mirrors the checks in Validate without prompting, so the Complete button can be disabled
        /// as soon as something required is missing. Each compartment requirement is enforced only
        /// for bulk items.
        /// </summary>
        public bool AreRequiredItemsSelected()
        {
            // A visible picker counts as required; hidden pickers, as for clear and self-fuel, are
            // skipped.
            if (DestinationParentVisible && SelectedDestinationParent == null)
            {
                return false;
            }
            if (DestinationLocationVisible && DestinationInvLocation == null)
            {
                return false;
            }
            if (CompartmentRequired)
            {
                if (database.IsBulkItem(Uom ?? "") && FromCompartment == null)
                {
                    return false;
                }
            }
            if (ToCompartmentRequired)
            {
                if (database.IsBulkItem(Uom ?? "") && ToCompartment == null)
                {
                    return false;
                }
            }

            if (TargetVehicleCompartmentRequired)
            {
                if (database.IsBulkItem(Uom ?? "") && TargetVehicleCompartment == null)
                {
                    return false;
                }
            }

            return true;
        }

        public async Task ProcessBarcode(string control, string rawBarcode)
        {
            // The prefix is stripped before anything else, so every comparison below uses the bare
            // compartment name.
            var barcode = podHelpers.GetBarcodeWithoutPrefix(rawBarcode);
            // All processing sits under this check, so when compartments are not required every
            // scan or entry is ignored without feedback.
            if (CompartmentRequired)
            {
                var fleetAsset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == _trip.ActiveTripAssetRefId);

                // True only for a list that exists but is empty; a null list does not stop here.
                if (_allCompartments?.Any() == false)
                {
                    await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_NoCompartmentsAlertText, AppResources.InvMgmtOpsPage_InvalidCompartment);
                    return;
                }

                // Matching is case-insensitive and the first match across all items wins, so two
                // items sharing a compartment name resolve to whichever comes first in
                // _allCompartments.
                var scannedCompartment = _allCompartments.FirstOrDefault(c => c.Compartment.Equals(barcode, StringComparison.InvariantCultureIgnoreCase));
                OrgAssetCompartmentDto assetCompartment = null;

                // The asset compartment is used only to add MaxVolume to the helper text.
                if (fleetAsset.Compartments.Any())
                {
                    assetCompartment = fleetAsset.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(barcode, StringComparison.OrdinalIgnoreCase));
                }
               
                if (control == "from")
                {
                    // Empty text clears the source selection and restores the default helper text.
                    if (string.IsNullOrEmpty(barcode))
                    {
                        FromCompartment = null;
                        FromCompartmentHelperText = _defaultFromCompartmentHelperText;
                        return;
                    }
                    else if (scannedCompartment != null && scannedCompartment.ItemRefId != Inventory.ItemRefID)
                    {
                        await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_CompartmentItemMismatchAlertText, AppResources.InvMgmtOpsPage_InvalidCompartment);
                        FromCompartmentHelperText = _defaultFromCompartmentHelperText;
                        return;
                    }
                    else if (FromCompartment == null && scannedCompartment == null)
                    {
                        await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_FromCompartmentMissingAlertText, AppResources.InvMgmtOpsPage_MissingCompartment);
                        FromCompartmentHelperText = _defaultFromCompartmentHelperText;
                        return;
                    }
                    else if (scannedCompartment != null)
                    {
                        FromCompartment = scannedCompartment;
                        // The helper text shows the compartment's current quantity with the unit
                        // and item description; the variant below also includes the asset
                        // compartment's MaxVolume.
                        var fromCompartmentHelperText = string.Format(AppResources.InvMgmtOpsPage_FromToCompartmentHelperTextFormat, scannedCompartment.Quantity, Uom, ItemDesc);
                        if (assetCompartment != null)
                        {
                            fromCompartmentHelperText = string.Format(AppResources.InvMgmtOpsPage_FromToCompartmentWithAssetCompartmentsHelperTextFormat, scannedCompartment.Quantity, assetCompartment.MaxVolume, Uom, ItemDesc);
                        }

                        FromCompartmentHelperText = fromCompartmentHelperText;
                    }
                }
                else if (control == "to")
                {
                    if (string.IsNullOrEmpty(barcode))
                    {
                        // Clearing the receiving compartment also drops any blend chosen for it.
                        ToCompartment = null;
                        ToCompartmentHelperText = _defaultToCompartmentHelperText;
                        finalBlend = null;
                        return;
                    }
                    else if (FromCompartment == null)
                    {
                        await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_FromCompartmentMissingAlertText, AppResources.InvMgmtOpsPage_MissingCompartment);
                        FromCompartmentHelperText = _defaultFromCompartmentHelperText;
                        return;
                    }
                    else if (scannedCompartment == null)
                    {
                        // An unknown name is accepted as a new compartment carrying the current
                        // item, or the no-item id when ItemRefId is null.
                        scannedCompartment = new CompartmentViewModel()
                        {
                            Compartment = barcode,
                            ItemRefId = ItemRefId ?? AppConstants.g_NO_ITEM_ITEMREFID
                        };
                        Compartments.Add(scannedCompartment);
                    }
                    else if (!scannedCompartment.Compartment.Equals(FromCompartment.Compartment, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Only a different compartment that holds a different item needs a blend;
                        // choosing the source compartment itself, or one holding the same item,
                        // goes straight to assignment.
                        if (scannedCompartment.ItemRefId != Inventory.ItemRefID)
                        {
                            // Only recipes that start from the receiving compartment's item and
                            // add this item qualify.
                            var possibleBlends = blender.GetBlendingRecipes(b => b.FromItemRefId == scannedCompartment.ItemRefId && b.AddItemRefId == Inventory.ItemRefID);
                            if (!possibleBlends.Any())
                            {
                                var toItem = database.GetItem(scannedCompartment.ItemRefId);
                                // The alert names the receiving item by its description, falling
                                // back to the compartment's product code when the item is not
                                // found.
                                await userPrompts.AlertAsync(string.Format(AppResources.InvMgmtOpsPage_IncompatibleProductAlertText, Inventory.ItemDescription, scannedCompartment.Compartment, toItem?.Description ?? scannedCompartment.ProductCode), AppResources.InvMgmtOpsPage_IncompatibleProductAlertTitle);
                                ToCompartmentHelperText = _defaultToCompartmentHelperText;
                                return;
                            }
                            var productBlend = await SelectProductBlend(possibleBlends, scannedCompartment);
                            // A null result means the driver declined every recipe, so no
                            // receiving compartment is set.
                            if (productBlend == null)
                            {
                                finalBlend = null;
                                ToCompartmentHelperText = _defaultToCompartmentHelperText;
                                return;
                            }
                            // Keyed by compartment name so Complete can find that compartment
                            // again in _allCompartments when applying the blend.
                            finalBlend = new Tuple<string, ProductBlendViewModel>(scannedCompartment.Compartment, productBlend);
                        }
                    }
                    ToCompartment = scannedCompartment;

                    var toCompartmentHelperText = string.Format(AppResources.InvMgmtOpsPage_FromToCompartmentHelperTextFormat, scannedCompartment.Quantity, Uom, ItemDesc);
                    if (assetCompartment != null)
                    {
                        toCompartmentHelperText = string.Format(AppResources.InvMgmtOpsPage_FromToCompartmentWithAssetCompartmentsHelperTextFormat, scannedCompartment.Quantity, assetCompartment.MaxVolume, Uom, ItemDesc);
                    }
                    ToCompartmentHelperText = toCompartmentHelperText;
                }
                else if (control == "target")
                {
                    // Target compartments are free text and are not checked against any list;
                    // empty text clears the selection.
                    if (string.IsNullOrEmpty(barcode))
                    {
                        TargetVehicleCompartment = null;
                        return;
                    }
                    else
                    {
                        var targetVehicleCompartmentViewModel = new CompartmentViewModel()
                        {
                            Compartment = barcode,
                            ItemRefId = ItemRefId ?? AppConstants.g_NO_ITEM_ITEMREFID
                        };
                      
                        TargetVehicleCompartment = targetVehicleCompartmentViewModel;
                    }
                }
            }
        }

        private async Task<ProductBlendViewModel> SelectProductBlend(IEnumerable<ProductBlendViewModel> possibleBlends, CompartmentViewModel toCompartment)
        {
            // The first format text is the prompt for choosing among recipes, the second is for
            // the single-recipe case; a null result, which ProcessBarcode checks for, means no
            // recipe was accepted.
            return await blenderUI.SelectProductBlend(
                possibleBlends,
                string.Format(AppResources.InvMgmtOpsPage_BlendPromptFormatText, Inventory.ItemDescription, toCompartment.Compartment, toCompartment.ProductCode),
                string.Format(AppResources.InvMgmtOpsPage_BlendWithOneRecipeFormatText, Inventory.ItemDescription, toCompartment.ProductCode, toCompartment.Compartment));
        }

        /// <summary>Builds the list of compartments that can be selected from in the from / to compartment popup pickers</summary>
        public void BuildCompartmentList()
        {
            // Replaces any previous list, then appends a synthetic "Other" entry for the current
            // item with the same 999999.875 quantity used as the fallback elsewhere.
            var compartments = database.GetCompartments(false);
            _allCompartments = compartments;
            _allCompartments.Add(new CompartmentViewModel() { Compartment = "Other", ItemRefId = Inventory.ItemRefID, Quantity = 999999.875 });

            // Clearing both selections runs their setters, refreshing MaxOperationQuantity and
            // CompleteEnabled.
            FromCompartment = null;
            ToCompartment = null;
        }

        private async Task<string> GetCompartmentNumber(string arg)
        {
            string label = "";
            switch (arg)
            {
            case "from":
                label = AppResources.InvMgmtOpsPage_ManualGetFromCompartmentPromptText;
                break;
            case "to":
                label = AppResources.InvMgmtOpsPage_ManualGetToCompartmentPromptText;
                break;
            case "target":
                label = AppResources.InvMgmtOpsPage_ManualGetTargetCompartmentPromptText;
                break;
            default:
                label = AppResources.InvMgmtOpsPage_ManualGetFromCompartmentPromptText;
                break;
            }

            var promptResult = await userPrompts.PromptAsync(
                label,
                AppResources.Global_EnterCompartmentNumber,
                AppResources.Global_Ok,
                AppResources.Global_Cancel,
                AppResources.Global_Compartment);

            string compartment = null;
            if (promptResult.Ok)
            {
                compartment = string.IsNullOrWhiteSpace(promptResult.Text) ? AppResources.Global_Other : promptResult.Text.Trim();
                if (compartment.Equals("other", StringComparison.OrdinalIgnoreCase))
                {
                    if (arg == "from")
                    {
                        // From compartment "other" means no compartment available (e.g. plane)
                        var compartmentPromptResult2 = await userPrompts.ConfirmAsync(AppResources.Global_OtherPromptText, AppResources.InvMgmtOpsPage_MissingCompartment, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord($"Driver answered '{(compartmentPromptResult2 ? "Yes" : "No")}' when asked to confirm 'OTHER' for the 'from' compartment on an inventory management operation", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                        if (compartmentPromptResult2)
                        {
                            podHelpers.CreateEventMessage("MISSING_COMPARTMENT", $"Compartment for item {ItemDesc} on trip {_trip.TripCode} not listed", DateTime.Now, DateTime.Now, _trip.TripRefId);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // To compartment "other" means new compartment, prompt for it here
                        var compartmentPromptResult2 = await userPrompts.PromptAsync(AppResources.InvMgmtOpsPage_EnterOtherCompartmentPromptText, AppResources.MainPage_T2T_EnterCompartmentPromptTitle);
                        if (!compartmentPromptResult2.Ok)
                        {
                            return null;
                        }

                        if (string.IsNullOrWhiteSpace(compartmentPromptResult2.Text))
                        {
                            await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_MissingOtherCompartmentAlertText, AppResources.InvMgmtOpsPage_NoCompartment);
                            return null;
                        }

                        compartment = compartmentPromptResult2.Text;
                    }
                }
            }

            return compartment?.Trim();
        }


        private async Task<double?> GetShiftTotal()
        {
            // Ignore totalizer if unmetered
            if (!IsElectronicMetered)
            {
                return null;
            }

            // Ignore totalizer if device doesn't have the totalizer capability
            if (!await meterHelper?.CanConnectToTruckComputer())
            {
                return null;
            }

            try
            {
                var shiftTotal = await meterHelper.MeterService?.GetShiftTotal(Register.RegisterNumber);
                if (shiftTotal?.Item2 ?? true)
                {
                    // Totalizer not supported since power cycle of OBC device
                    return null;
                }
                return (double?)shiftTotal.Item1;
            }
            catch (Exception ex)
            {
                instrumentation.Error(string.Format("Could not get totalizer for register {0} while while completing inventory management operation {1} on trip {2}: {3}", Register?.RegisterNumber ?? 0, InvMgmtOperation, _trip.TripCode, ex.Message), null, "TOTALIZER", _trip.TripRefId, "Trip");
                return null;
            }
        }

        #region method -- Complete

        /// <summary>
        /// Ends the meter delivery, logs a zero-quantity run, then validates and records
        /// transactions, prints, blends, shows a toast and navigates back. The early meter-error
        /// return and a failed Validate leave the driver on the page; every other path navigates
        /// back, including the zero-quantity case.
        /// </summary>
        protected async Task Complete()
        {
            DeviceSaleInfo deliveryInfo = null;
            // Without a reachable truck computer, electronic metering cannot finish, so the
            // connection-error event takes over and this call returns at once.
            if (IsElectronicMetered && !await meterHelper?.CanConnectToTruckComputer())
            {
                instrumentation.Error("Meter connection error in Complete().CanConnectToTruckComputer()", null, "MOBILE");
                OnMeterConnectionError();
                return;
            }

            // A delivery still flowing is stopped first so the quantities read below are final.
            if (MeterState == MeterStates.Flowing && shouldWatchMeter)
            {
                using (userDialogs.Loading($"{AppResources.Global_Working}..."))
                {
                    await StartStopCore(null, null);
                }
            }

            if (IsElectronicMetered)
            {
                try
                {
                    deliveryInfo = await meterHelper?.EndDelivery(Register.RegisterNumber);
                    try
                    {
                        // A failed totalizer read is only logged and leaves _stopTotalizer
                        // unchanged; the delivery result is still used.
                        _stopTotalizer = await meterHelper.GetShiftTotal(Register?.RegisterNumber ?? 0);
                    }
                    catch (MeterException ex)
                    {
                        instrumentation.Error($"{ex.Message} while completing operation {InvMgmtOperation} on trip {_trip.TripCode}", ex, "TOTALIZER", _trip.TripRefId, "Trip");
                    }
                }
                catch (AggregateException ex)
                {
                    // MeterException inner exceptions are shown and logged, then marked handled;
                    // per AggregateException.Handle, any other inner exception is rethrown in a
                    // new AggregateException.
                    ex.Handle(x =>
                    {
                        if (x is MeterException)
                        {
                            // Special-case meter exceptions because we want to maintain the ability to actually use the meter
                            userDialogs.Alert(AppResources.Meters_EndDeliveryErrorMessageWithActionPrompt.UnescapeFormattingCharacters());
                            instrumentation.Error("Meter connection error in Complete().EndDelivery()", ex, AppConstants.g_AUDITTYPE_METER_ACTIONS, Trip.TripRefId, "Trip");
                            return true;
                        }

                        return false;
                    });
                }
                catch (Exception ex)
                {
                    // Any other failure is shown and logged, then completion continues with
                    // deliveryInfo still null, so later quantities fall back to GrossTotal.
                    await userPrompts.AlertAsync(AppResources.Meters_EndDeliveryErrorMessageWithActionPrompt.UnescapeFormattingCharacters());
                    instrumentation.Error("Meter connection error in Complete().EndDelivery()", ex, AppConstants.g_AUDITTYPE_METER_ACTIONS, Trip.TripRefId, "Trip");
                }
            }

            // Both zero means nothing moved: only an info line is written and the block below is
            // skipped, so the page just navigates back.
            if (OperationQty == 0 && GrossTotal == 0)
            {
                // Started Operation, ended damn soon after (before we could pump up enough pressure
                // to register any metered qty)
                instrumentation.Info($"Operation {InvMgmtOperation} for product {ProductCode} on trip {Trip.TripCode} had no product to move", "MOBILE_INVENTORY", Trip.TripRefId, "Trip");
            }

            if (OperationQty > 0 || GrossTotal > 0)
            {
                // Validation runs only once there is something to record.
                if (!await Validate())
                {
                    return;
                }

                InventoryTxn transaction = null;

                using (var progressDialog = userDialogs.Loading($"{AppResources.Global_Working}..."))
                {
                    // Unload uses the entered OperationQty as is; unlike the branches below, it is
                    // not replaced by the meter's sale quantity.
                    if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName || InvMgmtOperation == Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName)
                    {
                        // The inventory manager is a Unity registration keyed by the operation
                        // name.
                        var inventoryManager = App.IocContainer.Resolve<IInventoryManager>(InvMgmtOperation);
                        var bolNumbers = database.GetBolNumbers(Inventory.ItemRefID, getEmptyBols: true);
                        // The quantity is split across BOLs in the order GetBolNumbers returns
                        // them, taking each BOL's remaining quantity. Example: OperationQty 300
                        // with BOLs A=200 and B=150 gives 200 from A and 100 from B, two
                        // transactions, leaving B at 50.
                        if (bolNumbers != null && bolNumbers.Any(b => b.Quantity > 0))
                        {
                            var qtyToMove = OperationQty;
                            while (qtyToMove > 0)
                            {
                                var bol = bolNumbers.Where(b => b.Quantity > 0).FirstOrDefault();
                                // Once every BOL is used up the remainder goes into one
                                // transaction under "NOBOL", capped only by 999999999.
                                var bolString = bol?.BOLNumber ?? "NOBOL";

                                var thisBolMoveQty = qtyToMove;

                                var bolQty = bol?.Quantity ?? 999999999;
                                if (bolQty < qtyToMove)
                                {
                                    thisBolMoveQty = bolQty;
                                }
                                if (bol != null)
                                {
                                    // The loop changes these BOL objects in memory only; this code
                                    // writes them nowhere.
                                    bol.Quantity -= thisBolMoveQty;
                                }
                                qtyToMove -= thisBolMoveQty;
                                transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, DestinationInvLocation.InventoryLocationRefId, thisBolMoveQty, Trip.TripCode, null, Trip.TripRefId, bolString, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                                inventoryManager.ExecuteTransaction(transaction, FromCompartment?.Compartment, ToCompartment?.Compartment, bolString, TargetVehicleCompartment?.Compartment);

                                // One completion event is published per transaction, so a split
                                // quantity produces several events.
                                eventAggregator.GetEvent<InventoryOperationCompletedEvent>().Publish(new Tuple<Guid, float>(transaction.ItemRefID, Convert.ToSingle(transaction.Qty)));
                            }
                        }
                        else
                        {
                            transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, DestinationInvLocation.InventoryLocationRefId, OperationQty, Trip.TripCode, null, Trip.TripRefId, "NOBOL", fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);

                            inventoryManager.ExecuteTransaction(transaction, FromCompartment?.Compartment, ToCompartment?.Compartment, "NOBOL", TargetVehicleCompartment?.Compartment);

                            eventAggregator.GetEvent<InventoryOperationCompletedEvent>().Publish(new Tuple<Guid, float>(transaction.ItemRefID, Convert.ToSingle(transaction.Qty)));
                        }

                        // Printing runs on a background task; a failed print hides the loading
                        // dialog before the alert so the alert is visible, and the transactions
                        // stay recorded.
                        var printed = await Task.Run(() => _printHelper?.PrintTransferTicket(Inventory.ItemID, _vehicleInvLocation, DestinationInvLocation, (decimal)OperationQty));
                        if (!printed)
                        {
                            progressDialog.Hide();
                            await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_PrintTransferTicketAlertText, AppResources.SettingsPage_TestPageErrorAlertTitle, AppResources.Global_Ok);
                        }
                    }
                    else if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_CLEAR.OperationName)
                    {
                        //no "linked" item in this instance
                        if (IsElectronicMetered)
                        {
                            // Electronic metering replaces the quantity with the meter's sale
                            // quantity, or GrossTotal when EndDelivery returned nothing. Example:
                            // SaleQuantity -1 and GrossTotal 42 give OperationQty 42.
                            OperationQty = Convert.ToDouble(deliveryInfo?.SaleQuantity ?? GrossTotal);
                            if (OperationQty == -1)
                            {
                                OperationQty = Convert.ToDouble(GrossTotal);
                            }
                        }
                        var inventoryManager = App.IocContainer.Resolve<IInventoryManager>(Models.DataModel.Inventory.INV_OP_CLEAR.OperationName);
                        // Source and destination are both the vehicle's location, and no BOL split
                        // is done for a clear.
                        transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, _vehicleInvLocationRefId, OperationQty, Trip.TripCode, null, Trip.TripRefId, "NOBOL", metercount: Register?.RegisterNumber, startTotalizer: _startTotalizer, stopTotalizer: _stopTotalizer, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                        inventoryManager.ExecuteTransaction(transaction, FromCompartment?.Compartment, ToCompartment?.Compartment, "NOBOL");

                        eventAggregator.GetEvent<InventoryOperationCompletedEvent>().Publish(new Tuple<Guid, float>(transaction.ItemRefID, Convert.ToSingle(transaction.Qty)));
                    }
                    else
                    {
                        //this is probably either self fuel or pump out
                        if (IsElectronicMetered)
                        {
                            OperationQty = Convert.ToDouble(deliveryInfo?.SaleQuantity ?? GrossTotal);
                            if (OperationQty == -1)
                            {
                                OperationQty = Convert.ToDouble(GrossTotal);
                            }
                        }

                        // Self-fuel, pump-out and flush share this branch and its BOL split, which
                        // works as in the unload branch above.
                        var inventoryManager = App.IocContainer.Resolve<IInventoryManager>(InvMgmtOperation);

                        var bolNumbers = database.GetBolNumbers(Inventory.ItemRefID, getEmptyBols: true);
                        if (bolNumbers != null && bolNumbers.Any(b => b.Quantity > 0))
                        {
                            var qtyToMove = OperationQty;
                            while (qtyToMove > 0)
                            {
                                var bol = bolNumbers.Where(b => b.Quantity > 0).FirstOrDefault();
                                var bolString = bol?.BOLNumber ?? "NOBOL";

                                var thisBolMoveQty = qtyToMove;

                                var bolQty = bol?.Quantity ?? 999999999;
                                if (bolQty < qtyToMove)
                                {
                                    thisBolMoveQty = bolQty;
                                }
                                if (bol != null)
                                {
                                    bol.Quantity -= thisBolMoveQty;
                                }
                                qtyToMove -= thisBolMoveQty;
                                if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_SELF_FUEL.OperationName)
                                {
                                    // Self-fuel has no destination, so null is passed where the
                                    // others pass DestinationInvLocation.
                                    transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, null, thisBolMoveQty, Trip.TripCode, null, Trip.TripRefId, bolString, metercount: Register?.RegisterNumber, startTotalizer: _startTotalizer, stopTotalizer: _stopTotalizer, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                                }
                                else if( InvMgmtOperation == Models.DataModel.Inventory.INV_OP_FLUSH.OperationName && Inventory.ItemRefID == AppConstants.g_NO_ITEM_ITEMREFID)
                                {
                                    transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, DestinationInvLocation.InventoryLocationRefId, thisBolMoveQty, Trip.TripCode, null, Trip.TripRefId, bolString, metercount: Register?.RegisterNumber, startTotalizer: _startTotalizer, stopTotalizer: _stopTotalizer, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                                }
                                else
                                {
                                    transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, DestinationInvLocation.InventoryLocationRefId, thisBolMoveQty, Trip.TripCode, null, Trip.TripRefId, bolString, metercount: Register?.RegisterNumber, startTotalizer: _startTotalizer, stopTotalizer: _stopTotalizer, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                                }

                                inventoryManager.ExecuteTransaction(transaction, FromCompartment?.Compartment, ToCompartment?.Compartment, bolString, TargetVehicleCompartment?.Compartment);

                                eventAggregator.GetEvent<InventoryOperationCompletedEvent>().Publish(new Tuple<Guid, float>(transaction.ItemRefID, Convert.ToSingle(transaction.Qty)));
                            }
                        }
                        else
                        {
                            if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_SELF_FUEL.OperationName)
                            {
                                transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, null, OperationQty, Trip.TripCode, null, Trip.TripRefId, "NOBOL", metercount: Register?.RegisterNumber, startTotalizer: _startTotalizer, stopTotalizer: _stopTotalizer, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                            }
                            else if(InvMgmtOperation == Models.DataModel.Inventory.INV_OP_FLUSH.OperationName && Inventory.ItemRefID == AppConstants.g_NO_ITEM_ITEMREFID)
                            {
                                transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, DestinationInvLocation.InventoryLocationRefId, OperationQty, Trip.TripCode, null, Trip.TripRefId, "NOBOL", metercount: Register?.RegisterNumber, startTotalizer: _startTotalizer, stopTotalizer: _stopTotalizer, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                            }
                            else
                            {
                                transaction = inventoryManager.BuildTransaction(Inventory.ItemRefID, _vehicleInvLocationRefId, DestinationInvLocation.InventoryLocationRefId, OperationQty, Trip.TripCode, null, Trip.TripRefId, "NOBOL", metercount: Register?.RegisterNumber, startTotalizer: _startTotalizer, stopTotalizer: _stopTotalizer, fromCompartment: FromCompartment?.Compartment, toCompartment: ToCompartment?.Compartment);
                            }

                            inventoryManager.ExecuteTransaction(transaction, FromCompartment?.Compartment, ToCompartment?.Compartment, "NOBOL", TargetVehicleCompartment?.Compartment);

                            eventAggregator.GetEvent<InventoryOperationCompletedEvent>().Publish(new Tuple<Guid, float>(transaction.ItemRefID, Convert.ToSingle(transaction.Qty)));
                        }
                    }
                }

                if (IsElectronicMetered)
                {
                    // For electronic pump-out, the meter's own ticket is attempted first; its
                    // failure is reported and shown, and the printer ticket is printed afterwards
                    // either way.
                    if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName)
                    {
                        try
                        {
                            await meterHelper?.PrintTransferTicket(Register, Inventory.ItemID, _vehicleInvLocation, DestinationInvLocation, (decimal)OperationQty, transaction.TransDateTime);
                        }
                        catch (Exception ex)
                        {
                            instrumentation.ReportError(ex, "MeterHelper.PrintTransferTicket", null, appSettings.TripRefId, "Trip");
                            await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_PrintTransferTicketAlertText, AppResources.SettingsPage_TestPageErrorAlertTitle, AppResources.Global_Ok);
                        }
                        await Task.Run(() => _printHelper?.PrintTransferTicket(Inventory.ItemID, _vehicleInvLocation, DestinationInvLocation, (decimal)OperationQty));
                    }
                    // The meter is disconnected only after printing, since the meter ticket needs
                    // the connection.
                    await meterHelper?.Disconnect();
                }
                else
                {
                    if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName)
                    {
                        await Task.Run(() => _printHelper?.PrintTransferTicket(Inventory.ItemID, _vehicleInvLocation, DestinationInvLocation, (decimal)OperationQty));
                    }
                }

                // this logic assume that product is being put into a from compartment than blended with the on-board quantity
                // So, we find the from cmpt we asked for (i.e. the cmpt we scanned/typed in the "from" cmpt control) and blend PRODUCT, not OperationQty
                // this works fine in the stop blend case as the from and to compartments are the same
                if (finalBlend != null)
                {
                    // The blend looks up the compartment by the stored name and the recipe's
                    // starting item, using quantities held since BuildCompartmentList ran; if none
                    // matches, it tries the current receiving compartment's name with the same
                    // item.
                    var fromCompartment = _allCompartments.FirstOrDefault(c => c.Compartment == finalBlend.Item1 && c.ItemRefId == finalBlend.Item2.FromItem.ItemRefId);
                    
                    if(fromCompartment == null && ToCompartment != null)
                    {
                        fromCompartment = _allCompartments.FirstOrDefault(c => c.Compartment == ToCompartment.Compartment && c.ItemRefId == finalBlend.Item2.FromItem.ItemRefId);
                    }

                    if (fromCompartment != null)
                    {
                        // The blender receives the compartment's quantity, the quantity moved and
                        // the compartment name.
                        blender.BlendProducts(finalBlend.Item2, _vehicleInvLocationRefId, fromCompartment.Quantity, OperationQty, finalBlend.Item1);
                    }
                    else
                    {
                        // Without a matching compartment the blend is skipped and an error
                        // carrying both compartments' names, items and quantities is reported
                        // instead.
                        var errorContext = BuildErrorContext();
                        errorContext.Add("fromCompartmentName", FromCompartment?.Compartment ?? "No From Compartment");
                        errorContext.Add("fromCompartmentItem", FromCompartment?.ProductCode ?? "No From Compartment");
                        errorContext.Add("fromCompartmentQty", (FromCompartment?.Quantity ?? 0).ToString("f1"));
                        errorContext.Add("toCompartmentName", ToCompartment?.Compartment ?? "No To Compartment");
                        errorContext.Add("toCompartmentItem", ToCompartment?.ProductCode ?? "No To Compartment");
                        errorContext.Add("toCompartmentQty", (ToCompartment?.Quantity ?? 0).ToString("f1"));
                        errorContext.Add("blendProduct", finalBlend.Item2.BecomesItem.Description);
                        instrumentation.ReportError(new Exception("Can't blend when there is no 'to' compartment"), "InveMgmtOperationsPage.CompleteWithBlend", errorContext, Trip.TripRefId, "Trip");
                    }
                    // Cleared in both cases so a later completion cannot reapply it.
                    finalBlend = null;
                }

                ToastConfig toast = new ToastConfig(AppResources.InvMgmtOpsPage_OperationCompleteToastText);
                toast.BackgroundColor = Color.FromHex("007000");
                toast.Duration = TimeSpan.FromSeconds(3.0);
                userDialogs.Toast(toast);
            }
            await navigationService.GoBackAsync(new NavigationParameters() { { "operation_complete", true } }, true, true);
        }

        #endregion method -- Complete

        #region method -- Initialize

        public void Initialize(INavigationParameters parameters)
        {
            // "register", "selectedOperation" and "selectedInventory" are required and throw
            // NavigationParameterException when absent; "isElectronicMetered", "startTotalizer"
            // and "referenceNumber" are optional.
            if (!parameters.TryGetValue<RegisterInfo>("register", out var register))
            {
                throw new NavigationParameterException("register", "missing parameter 'register'");
            }
            Register = register;

            if (!parameters.TryGetValue<bool>("isElectronicMetered", out var isElectronicMetered))
            {
                isElectronicMetered = false;
            }

            if (!parameters.TryGetValue<double?>("startTotalizer", out var startTotalizer))
            {
                startTotalizer = null;
            }
            _startTotalizer = startTotalizer;


            if (!parameters.TryGetValue<string>("selectedOperation", out var toggleOperation))
            {
                throw new NavigationParameterException("selectedOperation", "missing parameter 'selectedOperation'");
            }
            InvMgmtOperation = toggleOperation;

            if (!parameters.TryGetValue<InventoryManagementItem>("selectedInventory", out var invItem))
            {
                throw new NavigationParameterException("selectedInventory", "missing parameter 'selectedInventory'");
            }
            if (parameters.TryGetValue<string>("referenceNumber", out var reference))
            {
                _referenceNumber = reference;
            }
            else
            {
                // Without an explicit reference number the trip code is used.
                _referenceNumber = Trip.TripCode;
            }

            Inventory = invItem;
            ItemDesc = invItem.ItemDescription;
            // The item's own unit of measure is preferred; the database lookup is only a fallback,
            // and the bulk checks depend on this value.
            Uom = invItem.Uom ?? database.GetUOMForItem(Inventory.ItemRefID);
            // A "register" entry whose value is null still turns electronic metering off even if
            // the parameter asked for it.
            IsElectronicMetered = isElectronicMetered && Register != null;
            _trip = database.GetTrip();
            // Everything SetupForOperation reads, namely Inventory, Uom, IsElectronicMetered and
            // _trip, is assigned above, so this call must stay after them.
            SetupForOperation();
            CalculateMaxOperationQuantity();

            // The title has the form "<operation> (<item id>)".
            Title = $"{InvMgmtOperation} ({Inventory.ItemID})";
        }

        #endregion method -- Initialize

        #region method -- UpdateDestinations

        public void UpdateDestinations(object parent)
        {
            // A null parent, a parent of the wrong type, or any other operation leaves
            // DestinationLocations unchanged.
            if (parent != null)
            {
                if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_UNLOAD.OperationName ||
                    InvMgmtOperation == Models.DataModel.Inventory.INV_OP_BULK_UNLOAD.OperationName ||
                    InvMgmtOperation == Models.DataModel.Inventory.INV_OP_PUMPOUT.OperationName)
                {
                    if (parent is Terminal terminal)
                    {
                        // Terminal locations are sorted by name before the vehicle's own entry is
                        // removed.
                        var locations = database.GetInventoryLocationsForAssociatedObject(terminal.TerminalRefId).OrderBy(l => l.Name).ToList();

                        // for trip to trip movement (T2T), the user shouldn't be able to pump to self.  Remove any inventory locations
                        // which have the same name as the active fleet just as the scanner does
                        var fleetAsset = database.GetTable<OrgAsset>().FirstOrDefault(a => a.AssetRefId == _trip.ActiveTripAssetRefId);
                        if (fleetAsset != null)
                        {
                            // The vehicle's own location is found by a case-insensitive name match
                            // against the active asset's AssetID and removed only if its category
                            // lookup is "T2T", so product cannot be moved from the vehicle to
                            // itself.
                            var t2tSelf = locations.FirstOrDefault(l => (l.Name ?? "").Equals(fleetAsset.AssetID ?? "", StringComparison.OrdinalIgnoreCase));
                            if (t2tSelf != null && t2tSelf.CategoryLookupRefId != null)
                            {
                                var categoryLookup = database.GetTable<Lookup>(l => l.LookupRefId == t2tSelf.CategoryLookupRefId).FirstOrDefault();
                                if ((categoryLookup?.DataValue ?? "").Equals("T2T", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (fleetAsset != null)
                                    {
                                        locations.Remove(t2tSelf);
                                    }
                                }
                            }
                        }

                        DestinationLocations = new ObservableCollection<InventoryLocation>(locations);
                    }
                }
                else if (InvMgmtOperation == Models.DataModel.Inventory.INV_OP_FLUSH.OperationName)
                {
                    if (parent is Site site)
                    {
                        var locations = database.GetInventoryLocationsForAssociatedObject(site.SiteRefId).ToList();
                        // Flush always offers an extra synthetic waste location for the site, and
                        // sorting by name places it among the real locations.
                        locations.Add(new InventoryLocation() { InventoryLocationRefId = AppConstants.g_CUST_WASTE_TANK_INV_LOC, Name = "Customer Waste Location" });
                        DestinationLocations = new ObservableCollection<InventoryLocation>(locations.OrderBy(l => l.Name));
                    }
                }
            }
        }

        #endregion method -- UpdateDestinations

        #region method -- BuildBolList

        public void BuildBolList(Guid itemRefId)
        {
            // Passes false as the second argument, where Complete passes getEmptyBols: true.
            BOLList = new ObservableCollection<BolViewModel>(database.GetBolNumbers(itemRefId, false));
        }

        #endregion method -- BuildBolList

        #region method -- BuildErrorContext

        protected override Dictionary<string, string> BuildErrorContext()
        {
            // Dictionary.Add throws ArgumentException if the base already supplied either key.
            Dictionary<string, string> dict = base.BuildErrorContext();
            dict.Add("tripCode", Trip.TripCode);
            dict.Add("truck", Trip.ActiveTripAssetId);
            return dict;
        }

        #endregion method -- BuildErrorContext

        #region method -- Dispose

        public override void Dispose()
        {
            // Unsubscribes only when a token was stored; the screen-on flag set in OnNavigatedTo
            // is turned off on the main thread either way.
            if (barcodeToken != null)
            {
                eventAggregator.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
            }
            MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = false);
        }

        #endregion method -- Dispose

        public override Task ValidateDeliveredTotal()
        {
            // The smaller of the BOL and compartment quantities decides which limit is checked;
            // missing values fall back to the same large number, so with neither present the
            // compartment branch runs.
            var bolQty = BOL?.Quantity ?? 999999.875;
            var compartmentQty = FromCompartment?.Quantity ?? 999999.875;
            RaisePropertyChanged(nameof(CanChangeSourceOrDestination));
            // Example: BOL 1000 and compartment 1500 check the BOL; with a BOL required,
            // DeliveryTotal above 1020 writes one audit record.
            if (bolQty < compartmentQty)
            {
                if (_requireBol && DeliveryTotal > Convert.ToDecimal(bolQty * 1.02))
                {
                    // Only issue one warning
                    if (!_overfillWarning)
                    {
                        _overfillWarning = true;
                        database.CreateAuditRecord($"BOL {BOL?.BOLNumber} is empty. Remaining={bolQty:F1}; Additional Dispensed={DeliveryTotal:F1}", "BOL_COMPLETED", Audit.LogLevel.Info, _trip.TripRefId, "Trip");
                    }
                }
            }
            else
            {
                // The compartment limit has the same 2% tolerance. Example: 500 remaining triggers
                // once DeliveryTotal passes 510.
                if (_requireCompartment && DeliveryTotal > Convert.ToDecimal(compartmentQty * 1.02))
                {
                    if (!_overfillWarning)
                    {
                        _overfillWarning = true;
                        database.CreateAuditRecord($"Compartment {FromCompartment?.Compartment} is empty. Remaining={compartmentQty:F1}; Additional Dispensed={DeliveryTotal:F1}", "COMPARTMENT_EMPTY", Audit.LogLevel.Info, _trip.TripRefId, "Trip");
                    }
                }
            }
            // Only audits and never blocks or prompts, so returning a completed task keeps the
            // override synchronous.
            return Task.CompletedTask;
        }
    }
}
