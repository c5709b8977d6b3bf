using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Interfaces.ViewModels;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService;
using MeterService.Models;
using MeterService.Models.Events;
using MeterService.Models.Exceptions;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Base class for view model that's responsible for connecting to the meter in order to view meter data and control flow through the meter.
    /// </summary>
    public abstract class BaseMeterInventoryManagementViewModel : MeterWatcher, IMeterServiceController, IInventoryManagementViewModel
    {
        protected IUserPrompts userPrompts;
        protected IUserDialogs userDialogs;
        protected IDeliveryDb database;
        protected IMeterHelpers meterHelper;
        protected IInstrumentation instrumentation;
        protected IAppSettings appSettings;
        private SubscriptionToken noFlowToken;
        protected bool _useNonstandardCalibration;
        protected bool _overfillWarning;
        public event MeterStateChangedEventHandler MeterStateChanged;
        public event EventHandler ProductFlowed;
        public event EventHandler MeterConnectionError;

        protected int _connectRetries = 3;
        protected bool _newSession = true;

        public BaseMeterInventoryManagementViewModel(IEventAggregator eventAggregator, IUserDialogs userDialogs, IDeliveryDb database, IMeterHelpers meterHelper, IMeterService meterService, IUserPrompts userPrompts, IInstrumentation instrumentation, IAppSettings appSettings) : base(eventAggregator, meterService)
        {
            this.appSettings = appSettings;
            this.instrumentation = instrumentation;
            this.userPrompts = userPrompts;
            this.meterHelper = meterHelper;
            
            CommandText = AppResources.Global_Start;
            CommandEnabled = true;
            // The backing field is set directly, so no MeterStateChanged event or TxnRequired
            // change happens during construction.
            _meterState = MeterStates.NotStarted;
            // Because the field defaults to false, this is a real change, and it also sets
            // RegisterNameEntryVisible to false.
            CanSelectRegister = true;
            this.database = database;
            this.userDialogs = userDialogs;

            // The token is kept so Dispose can unsubscribe. A NoFlowEvent makes the view model try
            // to close the current register.
            noFlowToken = this.eventAggregator.GetEvent<NoFlowEvent>().Subscribe(async () => await TryPause());
        }

        /// <summary>
        /// When initializing, load the trip and whether the trip's asset uses all calibrations.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            Trip = database.GetTrip();

            // SingleOrDefault throws if more than one asset has the trip's asset id. A missing
            // asset falls back to standard calibration.
            OrgAsset asset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == Trip.ActiveTripAssetRefId);
            _useNonstandardCalibration = asset?.UseAllCalibrations ?? false;
        }

        /// <summary>
        /// Returns true if connected to the meter.
        /// </summary>
        public bool IsConnected => MeterService?.IsConnected ?? false;

        private RegisterInfo _register;
        /// <summary>
        /// The selected register (if in a position where registers can be selected).
        /// </summary>
        public RegisterInfo Register
        {
            get
            {
                return _register;
            }
            set
            {
                // Clearing the register also clears RegisterName and CurrentProduct. The register
                // number and the meter helper reset are touched only when a register is selected.
                SetProperty(ref _register, value, () =>
                {
                    RegisterName = _register?.Name;
                    CurrentProduct = _register?.CurrentProduct;

                    if (_register != null)
                    {
                        RegisterNumber = _register.RegisterNumber;
                        meterHelper.ResetRegisterForNewSession(registerNumber, false);
                    }
                });
            }
        }

        private bool _registersEnabled;
        /// <summary>
        /// Indicates whether or not it is OK to allow changes to registers.
        /// </summary>
        public bool RegistersEnabled
        {
            get
            {
                return _registersEnabled;
            }
            set
            {
                SetProperty(ref _registersEnabled, value);
            }
        }

        private string _pageTitle;
        public string PageTitle
        {
            get
            {
                return _pageTitle;
            }
            set
            {
                SetProperty(ref _pageTitle, value);
            }
        }

        private string _registerName;
        /// <summary>
        /// The name of the current register. This property should only be displayed if CanSelectRegister is false.
        /// </summary>
        public string RegisterName
        {
            get
            {
                return _registerName;
            }
            protected set
            {
                SetProperty(ref _registerName, value);
            }
        }

        private string _currentProduct;
        /// <summary>
        /// The text description of the product flowing through the current register, or "No Flow" if there's no flow.
        /// </summary>
        public string CurrentProduct
        {
            get
            {
                return _currentProduct;
            }
            protected set
            {
                SetProperty(ref _currentProduct, value);
            }
        }

        private bool _canSelectRegister;
        /// <summary>
        /// Indicates whether or not the register can be selected. If false, RegisterName is displayed, otherwise, the selection editor is displayed.
        /// </summary>
        public bool CanSelectRegister
        {
            get
            {
                return _canSelectRegister;
            }
            set
            {
                // When set through this property, RegisterNameEntryVisible is always the inverse
                // of CanSelectRegister.
                SetProperty(ref _canSelectRegister, value, () => RegisterNameEntryVisible = !_canSelectRegister);
            }
        }

        private bool _registerNameEntryVisible;
        public bool RegisterNameEntryVisible
        {
            get
            {
                return _registerNameEntryVisible;
            }
            set
            {
                SetProperty(ref _registerNameEntryVisible, value);
            }
        }

        /// <summary>
        /// Red is the starting colour and matches the closed meter.
        /// </summary>
        private Color _statusColor = Color.Red;
        /// <summary>
        /// The color used for displaying the value entered for quantity
        /// </summary>
        public Color StatusColor
        {
            get
            {
                return _statusColor;
            }
            set
            {
                SetProperty(ref _statusColor, value);
            }
        }

        private MeterStates _meterState;
        /// <summary>
        /// Indicates the current state of the meter based on events from the meter and the state of the meter encoder.
        /// </summary>
        public MeterStates MeterState
        {
            get
            {
                return _meterState;
            }
            set
            {
                SetProperty(ref _meterState, value, OnMeterStateChanged);
            }
        }

        private string _commandText;
        /// <summary>
        /// The text of the button that calls execute, with the following default values:
        ///     Locked => "Start"
        ///     Loaded => "Resume"
        ///     Open => "Pause"
        /// </summary>
        public string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                SetProperty(ref _commandText, value);
            }
        }

        private bool _commandEnabled;
        /// <summary>
        /// Enabled/disables the Start/Stop button.
        /// </summary>
        public bool CommandEnabled
        {
            get
            {
                return _commandEnabled;
            }
            set
            {
                SetProperty(ref _commandEnabled, value);
            }
        }

        private string _destinationLabel;
        /// <summary>
        /// Label for the view that displays the destination
        /// </summary>
        public string DestinationLabel
        {
            get
            {
                return _destinationLabel;
            }
            set
            {
                SetProperty(ref _destinationLabel, value);
            }
        }

        private InventoryLocation _destinationInvLocation;
        /// <summary>
        /// Destination inventory location.
        /// </summary>
        public InventoryLocation DestinationInvLocation
        {
            get
            {
                return _destinationInvLocation;
            }
            set
            {
                // The old value is captured before SetProperty overwrites the field, so overrides
                // receive both the old and the new location.
                InventoryLocation oldLocation = _destinationInvLocation;
                SetProperty(ref _destinationInvLocation, value, () =>
                {
                    OnDestinationInvLocationChanged(oldLocation, _destinationInvLocation);
                });
            }
        }

        private bool _productHasFlowed;
        /// <summary>
        /// Set to true after the first time MeterState == Open.
        /// </summary>
        public bool ProductHasFlowed
        {
            get
            {
                return _productHasFlowed;
            }

            set
            {
                // The callback fires only on a real change, so ProductFlowed is raised once per
                // false-to-true change. Resetting to false raises nothing.
                SetProperty(ref _productHasFlowed, value, () =>
                {
                    if (_productHasFlowed)
                    {
                        OnProductFlowed();
                    }
                });
            }
        }

        protected virtual void OnProductFlowed()
        {
            ProductFlowed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called after the value of DestinationInvLocation has changed.
        /// </summary>
        protected virtual void OnDestinationInvLocationChanged(InventoryLocation oldLocation, InventoryLocation newLocation)
        {
        }

        private InventoryLocation _sourceInvLocation;
        /// <summary>
        /// Source inventory location.
        /// </summary>
        public InventoryLocation SourceInvLocation
        {
            get
            {
                return _sourceInvLocation;
            }
            set
            {
                SetProperty(ref _sourceInvLocation, value);
            }
        }
                
        private Guid? _assocObjectRefId;
        /// <summary>
        /// This is a parent ID that's passed from PFE (i.e. parent record) when this
        /// page is visited for a PFE.
        /// </summary>
        public Guid? AssociatedObjectRefId
        {
            get { return _assocObjectRefId; }
            set
            {
                SetProperty(ref _assocObjectRefId, value);
            }
        }

        protected Trip _trip;
        public Trip Trip
        {
            get
            {
                return _trip;
            }
            set
            {
                SetProperty(ref _trip, value);
            }
        }

        private Guid? _itemRefId;
        public Guid? ItemRefId
        {
            get
            {
                return _itemRefId;
            }
            set
            {
                SetProperty(ref _itemRefId, value);
            }
        }

        private string _itemId;
        /// <summary>
        /// Order assigned directly to driver.  It is the item selected and any quantities.
        /// </summary>
        public string ProductCode
        {
            get
            {
                return _itemId;
            }
            set
            {
                SetProperty(ref _itemId, value);
            }
        }

        private string _itemDesc;
        /// <summary>
        /// This is the value from the PDA that was being dropped, and should be removed from inventory and added to the destination inventory.
        /// </summary>
        public string ItemDesc
        {
            get
            {
                return _itemDesc;
            }
            set
            {
                SetProperty(ref _itemDesc, value);
            }
        }

        private string _invWorkType;
        /// <summary>
        /// Gets or sets a string that describes the type of inventory work being doneby this page. Currently 
        /// supported values are:  PFE, Transfer, Drop, and Reconcile.
        /// </summary>
        public virtual string InventoryWorkType
        {
            get
            {
                return _invWorkType;
            }
            set
            {
                SetProperty(ref _invWorkType, value);
            }
        }

        private bool _scanWithCameraEnabled;
        /// <summary>
        /// Indicates whether or not to display button to make camera barcode scan available for desintation.
        /// </summary>
        public bool ScanWithCameraEnabled
        {
            get
            {
                return _scanWithCameraEnabled;
            }
            set
            {
                SetProperty(ref _scanWithCameraEnabled, value);
            }
        }

        private bool _showScanDestination;
        /// <summary>
        /// Indicates whether or not to display option to make camera barcode scan available for destination.
        /// </summary>
        public bool ShowScanDestination
        {
            get
            {
                return _showScanDestination;
            }
            set
            {
                SetProperty(ref _showScanDestination, value);
            }
        }

        private bool _txnRequired;
        /// <summary>
        /// Indicates whether or not a transaction record needs to be inserted when leaving the page.
        /// </summary>
        public bool TxnRequired
        {
            get
            {
                return _txnRequired;
            }
            set
            {
                SetProperty(ref _txnRequired, value);
            }
        }

        private ObservableCollection<InventoryLocation> _destinationLocations;
        /// <summary>
        /// Destination locations for inventory transfer
        /// </summary>
        public ObservableCollection<InventoryLocation> DestinationLocations
        {
            get
            {
                return _destinationLocations;
            }
            set
            {
                SetProperty(ref _destinationLocations, value);
            }
        }

        private ObservableCollection<InventoryLocation> _sourceLocations;
        /// <summary>
        /// Source locations for list picker when selecting what location to pull product from.
        /// </summary>
        public ObservableCollection<InventoryLocation> SourceLocations
        {
            get
            {
                return _sourceLocations;
            }
            set
            {
                SetProperty(ref _sourceLocations, value);
            }
        }

        private ObservableCollection<RegisterInfo> _registers;
        /// <summary>
        /// List of registers from which to choose
        /// </summary>
        public ObservableCollection<RegisterInfo> Registers
        {
            get
            {
                return _registers;
            }
            set
            {
                SetProperty(ref _registers, value);
            }
        }
        #region Commands

        /// <summary>
        /// Responsible for starting or stopping the meter.
        /// </summary>
        public async Task<bool> StartStopCore(Func<Task> callback = null, byte? product = null)
        {
            bool meterIsOpen = false;
            bool exceptionOccurred = false;

            try
            {
                // A null MeterService or Register surfaces here as a NullReferenceException. It is
                // handled the same way as a meter failure.
                meterIsOpen = MeterService.IsMeterOpen(Register.RegisterNumber);
            }
            catch (MeterException)
            {
                exceptionOccurred = true;
            }
            catch (NullReferenceException)
            {
                exceptionOccurred = true;
            }

            // Any failure to query the meter is logged to the meter-actions audit for the trip and
            // reported as a connection error. The caller gets false and nothing is opened or
            // closed.
            if (exceptionOccurred)
            {
                instrumentation.Error("Meter connection error in StartStopCore().IsMeterOpen()", null, AppConstants.g_AUDITTYPE_METER_ACTIONS, _trip.TripRefId, "Trip");
                OnMeterConnectionError();
                return false;
            }

            if (meterIsOpen)
            {
                return await TryPause(callback);
            }
            else
            {
                // The callback is used only on the pause path. The product value is passed on as
                // the calibration number.
                return await TryStart(null, product);
            }
        }

        /// <summary>
        /// Tries to start the meter. StatusColor is set to Yellow before starting
        /// and to Green once the meter has been opened.
        /// </summary>
        public async Task<bool> TryStart(Action callback = null, byte? calibrationNumber = null)
        {
            // Without a selected register there is nothing to open, so this is reported as a
            // connection error.
            if (Register == null)
            {
                OnMeterConnectionError();
                return false;
            }

            //If the meter isn't in the run position, give up.
            RegisterStatus registerStatus = null;

            registerStatus = await MeterService.GetRegisterStatus(Register.RegisterNumber);

            // A null status means the meter could not be read. It is reported as a connection
            // error before IsBusy is set.
            if (registerStatus == null)
            {
                OnMeterConnectionError();
                return false;
            }

            if (!registerStatus.InRunPosition)
            {
                await userPrompts.AlertAsync(AppResources.Meters_TurnToRunAlertText);
                // A register that isn't in the run position is treated as handled. The driver is
                // alerted, true is returned, and no connection error is raised and IsBusy is not
                // touched.
                return true;
            }

            IsBusy = true;

            bool keepTrying;

            do            
            {
                // Yellow marks an attempt in progress. HandleRegisterOpenChanged turns it green
                // once the register is open.
                StatusColor = Color.Yellow;
                keepTrying = false;
                bool openRegSuccess = false;

                keepTrying = true;
                // The driver is asked again after each failed or throwing open attempt, until the
                // open succeeds or the driver answers No. Every answer is written to the audit
                // log.
                do
                {
                    try
                    {
                        openRegSuccess = await MeterService.OpenRegister(Register.RegisterNumber, calibrationNumber, null);

                        // A false result and an exception both lead to the same retry prompt and
                        // audit text.
                        if (!openRegSuccess)
                        {
                            keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStartDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);

                            database.CreateAuditRecord($"Driver answered '{(keepTrying ? "Yes" : "No")}' when asked to retry opening the solenoid on register {Register.Name} on truck {appSettings.TruckName}", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Warning);

                            if (keepTrying)
                            {
                                continue;
                            }

                            _isBusy = false;
                            OnMeterConnectionError();
                            return false;
                        }
                        else
                        {
                            database.CreateAuditRecord($"meter {Register} opened", AppConstants.g_AUDITTYPE_METER_ACTIONS, Models.DataModel.Audit.LogLevel.Informational, _trip.TripRefId, "Trip");
                        }
                    }
                    catch (Exception)
                    {
                        keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStartDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);

                        database.CreateAuditRecord($"Driver answered '{(keepTrying ? "Yes" : "No")}' when asked to retry opening the solenoid on register {Register.Name} on truck {appSettings.TruckName}", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Warning);

                        if (!keepTrying)
                        {
                            _isBusy = false;
                            OnMeterConnectionError();
                            return false;
                        }
                    }
                } while (!openRegSuccess && keepTrying);

                try
                {
                    if (openRegSuccess)
                    {
                        // This is cleared before HandleRegisterOpenChanged so that later closes
                        // read real totals from the meter instead of zeroing them.
                        _newSession = false;

                        MeterOpenChangedInfo meterChangedInfo = new MeterOpenChangedInfo
                        {
                            Open = true,
                            Reason = MeterOpenChangedReason.User,
                            Register = Register.RegisterNumber
                        };

                        //get product currently flowing through current register and load into Register's CurrentProduct property
                        RegisterStatus regStatus;

                        // The status is read again after opening so that the product shown is the
                        // one now flowing through the register. A null status throws and ends in
                        // the error alert below.
                        regStatus = await MeterService.GetRegisterStatus(Register.RegisterNumber);

                        Register.CurrentProduct = regStatus.CurrentProduct;
                        RegisterName = Register.Name;
                        CurrentProduct = Register.CurrentProduct;

                        // ConfigureAwait(false) lets the rest of this method, including the
                        // MeterState change below, continue off the UI thread. OnMeterStateChanged
                        // therefore raises MeterStateChanged through
                        // Device.BeginInvokeOnMainThread.
                        await HandleRegisterOpenChanged(this, meterChangedInfo).ConfigureAwait(false);

                        MeterState = MeterStates.Flowing;
                        return true;
                    }
                    else
                    {
                        OnMeterConnectionError();
                        IsBusy = false;
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    await userPrompts.AlertAsync(ex.Message, "Error");
                    IsBusy = false;
                    return false;
                }
            }
            while (!keepTrying);
            return true;
        }

        /// <summary>
        /// Tries to pause the meter. StatusColor is set to Yellow before pausing
        /// and to Red once the meter has been closed.
        /// </summary>
        public async Task<bool> TryPause(Func<Task> callback = null)
        {
            if (Register == null)
            {
                OnMeterConnectionError();
                return false;
            }

            bool isOpen = false;
            bool success = true;

            // With no MeterService, nothing is attempted. success stays true, so the callback
            // still runs.
            if (MeterService != null)
            {
                try
                {
                    // Only MeterException is caught here. It returns false without raising
                    // MeterConnectionError.
                    isOpen = MeterService.IsMeterOpen(Register.RegisterNumber);
                }
                catch (MeterException)
                {
                    return false;
                }

                if (isOpen)
                {
                    IsBusy = true;
                }
                else
                    return true;

                // Yellow marks a close in progress. It turns red once the close succeeds.
                StatusColor = Color.Yellow;
                bool keepTrying;

                do
                {
                    keepTrying = true;
                    bool closeRegSuccess = false;

                    // This mirrors the open loop in TryStart. The driver is prompted after each
                    // failed or throwing close, and every answer is audited.
                    do
                    {
                        try
                        {
                            closeRegSuccess = await MeterService.CloseRegister(Register.RegisterNumber, false, null).ConfigureAwait(false);

                            if (!closeRegSuccess)
                            {
                                keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStopDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);

                                database.CreateAuditRecord($"Driver answered '{(keepTrying ? "Yes" : "No")}' when asked to retry closing the solenoid on register {Register.Name} on truck {appSettings.TruckName}", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Warning);

                                if (keepTrying)
                                {
                                    continue;
                                }

                                _isBusy = false;
                                OnMeterConnectionError();
                                return false;
                            }
                            else
                            {
                                database.CreateAuditRecord($"meter {Register} closed", AppConstants.g_AUDITTYPE_METER_ACTIONS, Models.DataModel.Audit.LogLevel.Informational, _trip.TripRefId, "OrderDetail");
                            }
                        }
                        catch (Exception)
                        {
                            keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStopDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);

                            database.CreateAuditRecord($"Driver answered '{(keepTrying ? "Yes" : "No")}' when asked to retry closing the solenoid on register {Register.Name} on truck {appSettings.TruckName}", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Warning);

                            if (!keepTrying)
                            {
                                _isBusy = false;
                                OnMeterConnectionError();
                                return false;
                            }
                        }
                    } while (!closeRegSuccess && keepTrying);

                    try
                    {
                        if (closeRegSuccess)
                        {
                            // Closing goes through the same handler as opening. That handler sets
                            // the colour to red, stops meter watching and refreshes the totals
                            // before the state changes.
                            await HandleRegisterOpenChanged(this, new MeterOpenChangedInfo { Open = false, Register = Register.RegisterNumber, Reason = MeterOpenChangedReason.User }).ConfigureAwait(false);

                            // HandleRegisterOpenChanged has already run while _meterState was
                            // still Open, so the button reads "Resume". The state only becomes
                            // Loaded after that, and keeping this order keeps that text.
                            MeterState = MeterStates.Paused;
                            StatusColor = Color.Red;
                            success = true;
                            break;
                        }
                        else
                        {
                            OnMeterConnectionError();
                            success = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        await userPrompts.AlertAsync(ex.Message, "Error");
                        IsBusy = false;
                        OnMeterConnectionError();
                        return false;
                    }
                }
                while (!keepTrying);

                IsBusy = false;
            }

            // The callback runs only after the register was actually closed, or when there is no
            // MeterService.
            if (success && callback != null)
                await callback();

            return success;
        }

        /// <summary>
        /// Responds to the MeterOpenChanged event on the meter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async Task HandleRegisterOpenChanged(object sender, MeterOpenChangedInfo e)
        {
            // The colour follows the requested open state: green when open, red when closed.
            StatusColor = e.Open ? Color.Green : Color.Red;

            if (e.Open)
            {
                CommandText = AppResources.Global_Pause;

                // Watching and the delivery-info fetch start only on the first open, while
                // watching is off. The overfill warning is cleared each time watching starts.
                if (!shouldWatchMeter)
                {
                    shouldWatchMeter = true;
                    _overfillWarning = false;
                    GetDeliveryInfo();
                }
            }
            else
            {
                // The text is picked from the state before the caller updates it. Locked gives
                // "Start" and Open gives "Resume". Any other state leaves CommandText as it was.
                if (_meterState == MeterStates.NotStarted)
                    CommandText = AppResources.Global_Start;
                else if (_meterState == MeterStates.Flowing)
                    CommandText = AppResources.Global_Resume;

                if (shouldWatchMeter)
                    shouldWatchMeter = false;

                // Totals are read only after _waitingForDeliveryInfoUpdate turns false. This loop
                // yields while it waits, so other code can clear the flag.
                while (_waitingForDeliveryInfoUpdate)
                {
                    await Task.Delay(50).ConfigureAwait(false);
                }

                DeviceDeliveryInfo deliveryInfo;

                // Totals come from the meter only after a register has been opened by this view
                // model (TryStart clears _newSession). Before that, closing reports 0 for both
                // totals without asking the meter.
                if (_newSession)
                {
                    GrossTotal = 0;
                    DeliveryTotal = 0;
                }
                else
                {
                    deliveryInfo = await MeterService.GetCurrentDeliveryInfo(e.Register, false).ConfigureAwait(false);
                    GrossTotal = deliveryInfo.GrossTotal;
                    DeliveryTotal = deliveryInfo.DeliveryTotal;
                }
            }

            // IsBusy is cleared here for both open and close, so a successful TryStart or TryPause
            // ends with IsBusy false.
            IsBusy = false;
        }

        /// <summary>
        /// Called when a change occurs in the value of MeterState.
        /// </summary>
        protected virtual void OnMeterStateChanged()
        {
            if (MeterState == MeterStates.Flowing)
            {
                TxnRequired = true;
                // This runs on every change to Open. ProductFlowed is still raised only once,
                // because SetProperty calls its callback only when the value actually changes
                // (false to true).
                ProductHasFlowed = true;
            }

            if (MeterStateChanged != null)
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    MeterStateChanged(this, new MeterStateChangedEventArgs(MeterState));
                });
            }
        }

        /// <summary>
        /// Called when when either meter is opened or closed.
        /// </summary>
        protected void OnRegisterOpenChanged()
        {
        }

        /// <summary>
        /// Called when a serial number can't be read, or if the serial number returned isn't the expected value. The view model
        /// should respond to this by allowing to try connecting again. It shouldn't wait until the user tries to open or close
        /// the meter because this error should be caught as soon as possible.
        /// </summary>
        protected virtual void OnMeterConnectionError()
        {
            // Watching stops before handlers are notified, so a handler that reconnects starts
            // from a stopped watcher.
            shouldWatchMeter = false;
            
            MeterConnectionError?.Invoke(this, EventArgs.Empty);
        }

        #endregion
        public override void Dispose()
        {
            // The subscription is released before base.Dispose, so no NoFlowEvent can reach a
            // disposed view model.
            if (noFlowToken != null)
                eventAggregator.GetEvent<NoFlowEvent>().Unsubscribe(noFlowToken);

            base.Dispose();
        }

        #region IMeterServiceController
        /// <summary>
        /// The explicit interface member maps to the same IsBusy, so the meter service controller
        /// and the view model share one busy flag.
        /// </summary>
        bool IMeterServiceController.IsBusy { get => IsBusy; set => IsBusy = value; }
        #endregion
    }
}
