/*
 * Runs a metered delivery on one truck register. It opens and closes the register's solenoid
 * through the meter service, polls delivery totals while product flows, and takes readings,
 * no-flow and preset notices through event-aggregator subscriptions. The start/stop button goes
 * ControlCommand → ControlCommandHandler → StartStopCore → TryStart or TryPause. Those confirm
 * retries with the driver and fall back to manual meter entry through OnMeterConnectionError. The
 * overridden base hooks pause the meter and capture ending totalizer values around asset changes,
 * barcode scans and saving. The shouldWatchMeter and _waitingForDeliveryInfoUpdate flags
 * coordinate the polling loop with register close, and the shared NoFlowTimer app setting is
 * changed per asset and restored on Dispose.
 */
using Acr.UserDialogs;
using solneRen.Mobile.LCMeterService.Mock;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService.Models;
using MeterService.Models.Events;
using MeterService.Models.Exceptions;
using Prism.Events;
using Prism.Navigation;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// View model for delivering a single order [detail] using meters.
    /// </summary>
    public partial class BulkMeteredOrderDeliveryPageViewModel : MeteredDeliveryViewModelBase, IMeterServiceController, IDisposable
    {
        /// <summary>
        /// Meter service used directly to open, close and query the register and to read delivery
        /// info; most calls here assume it is non-null.
        /// </summary>
        private readonly global::MeterService.IMeterService meterService;
        /// <summary>
        /// Kept so Dispose can unsubscribe each handler from the event aggregator; a null token is
        /// skipped.
        /// </summary>
        private SubscriptionToken meterReadingChangedToken, noFlowToken, presetToken, negativeMeterToken;
        private RegisterInfo _register;
        private byte registerNumber;
        private decimal _deliveryTotal;
        private decimal _grossTotal;
        /// <summary>
        /// Optional totalizer passed in by navigation; used as the starting reading for the first
        /// new filling record and handed to OpenMeterSession.
        /// </summary>
        private decimal? _initialTotalizer;
        private string _currentProduct;
        private string _commandText;
        private bool _commandEnabled;
        private Color _statusColor;
        private MeterStates _meterState;
        /// <summary>
        /// Stays true until TryStart opens the register once. While true, a register close zeroes
        /// the displayed totals instead of reading them from the meter.
        /// </summary>
        private bool _newSession = true;
        /// <summary>
        /// Limits overfill handling in the DeliveryTotal setter to once per flowing session;
        /// HandleRegisterOpenChanged clears it when polling starts.
        /// </summary>
        private bool _overfillWarning;
        /// <summary>
        /// Set in InitializeAsync from the trip asset's UseAllCalibrations. When true, the detail's
        /// CalibrationNumber is parsed and passed to OpenRegister as the calibration byte.
        /// </summary>
        private bool _useNonStandardCalibration;
        /// <summary>
        /// Re-entrancy guard for the event-style HandleMeterConnectionError, so overlapping errors
        /// cause one prompt or one navigation only.
        /// </summary>
        private bool _isHandlingMeterConnectionError;
        /// <summary>
        /// While true, GetDeliveryInfo reschedules itself every 500 ms; cleared on register close
        /// and on any switch to manual meters.
        /// </summary>
        private bool shouldWatchMeter;
        /// <summary>
        /// Volatile because a background poll task sets it and HandleRegisterOpenChanged spins on
        /// it from another context.
        /// </summary>
        private volatile bool _waitingForDeliveryInfoUpdate;
        private int _noFlowTimer;
        /// <summary>
        /// Chooses a no-flow time per asset type, order type and capacity; consulted in
        /// PrepareMetersToStartDelivery.
        /// </summary>
        private Models.NoFlowTimer _noFlowTimerMatrix;

        public BulkMeteredOrderDeliveryPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IUserDialogs userDialogs, IUserPrompts userPrompts,
            IDeliveryDb database, IInstrumentation instrumentation, IPODHelpers podHelpers, IGpsManager gpsManager, IAppSettings appSettings, Prism.Services.IDeviceService deviceService,
            IDeliveryDataPreserver dataPreserver, Services.Interfaces.Orders.IOrderManager orderManager, IMobileFormsHelpers mobileFormsHelpers, global::XCT.Popups.Prism.IPopupService popupService,
            IPhotoCaptureHelpers photoHelpers, IMeterHelpers meterHelpers, global::MeterService.IMeterService meterService)
            : base(navigationService, eventAggregator, userDialogs, userPrompts, database, instrumentation, podHelpers, gpsManager, appSettings, deviceService,
                   dataPreserver, orderManager, mobileFormsHelpers, popupService, photoHelpers, meterHelpers)
        {
            this.meterService = meterService;
            // Dispose puts this default back after a matrix value was used for a delivery.
            _noFlowTimer = appSettings.NoFlowTimer;
            // Builds the matrix from the stored preference (default null when absent) and passes
            // the default timer as the second argument.
            _noFlowTimerMatrix = new Models.NoFlowTimer(database.GetPreferenceValue<System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>>>>(AppConstants.g_NO_FLOW_TIMER_MATRIX_PREFERENCE_KEY, null), _noFlowTimer);

            CommandText = AppResources.Global_Start;
            CommandEnabled = true;
            _meterState = MeterStates.NotStarted;

            // Meter readings land here. Setting DeliveryTotal runs the overfill check, and
            // clearing the waiting flag releases the wait loop in HandleRegisterOpenChanged.
            meterReadingChangedToken = eventAggregator.GetEvent<MeterReadingChangedEvent>().Subscribe(info =>
            {
                DeliveryTotal = info.DeliveryTotal;
                GrossTotal = info.GrossTotal;
                _waitingForDeliveryInfoUpdate = false;
            });
            // No flow or a reached preset closes the register; a no-flow stop cannot be restarted on this asset.
            noFlowToken = eventAggregator.GetEvent<NoFlowEvent>().Subscribe(async () =>
            {
                // Setting the flag before pausing makes TryStart refuse a restart on a wet-hosed
                // asset until a Prepare... hook or StartAutoMeters clears it.
                NoFlowCondition = true;
                await TryPause();
            });
            // The preset amount is ignored; reaching a preset pauses just like no-flow, but
            // without setting NoFlowCondition.
            presetToken = eventAggregator.GetEvent<PresetEvent>().Subscribe(async presetAmount => await TryPause());
            // The button is disabled while IsBusy is true; ObservesProperty re-evaluates
            // CanExecute whenever IsBusy changes, so one open/close runs at a time.
            ControlCommand = new Prism.Commands.DelegateCommand(async () => await ControlCommandHandler(), () => !IsBusy).ObservesProperty(() => IsBusy);
        }

        public System.Windows.Input.ICommand ControlCommand { get; private set; }

        #region INavigationAware

        public override Task InitializeAsync(INavigationParameters parameters)
        {
            // The continuation runs after the base initialization. An exception thrown inside it
            // faults the returned task instead of being thrown synchronously.
            return base.InitializeAsync(parameters).ContinueWith(task =>
            {
                // A register already set, for example by an earlier initialization, is kept;
                // otherwise the navigation parameter is required.
                if (Register == null)
                {
                    if (!parameters.TryGetValue<RegisterInfo>("registerToUse", out var value))
                    {
                        throw new NavigationParameterException("registerToUse", "Metered delivery page missing registerToUse parameter");
                    }

                    Register = value;
                }

                var trip = database.GetTrip();
                if (trip != null)
                {
                    // SingleOrDefault yields false when no asset matches the trip's active asset
                    // and throws if more than one does.
                    _useNonStandardCalibration = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId)?.UseAllCalibrations ?? false;
                }
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Keeps the display awake during the delivery; Dispose turns it off again.
            MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = true);

            base.OnNavigatedTo(parameters);

            // Absent parameter leaves _initialTotalizer null, so PrepareMetersToStartDelivery
            // reads the shift total from the meter instead.
            if (parameters.TryGetValue<decimal>("initialTotalizer", out var value))
            {
                _initialTotalizer = value;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Leaving with a "recovery" parameter closes out the register on the meter before the
            // base navigation logic runs.
            if (parameters.ContainsKey("recovery"))
            {
                CloseoutRegister();
            }

            base.OnNavigatedFrom(parameters);
        }

        #endregion

        #region Private methods

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // Mirrors every gross total change into the current filling record's EndAmount, so the
            // record tracks the live meter reading.
            if (args.PropertyName == nameof(GrossTotal) && CurrentAssetFillingRecord != null)
            {
                CurrentAssetFillingRecord.EndAmount = Convert.ToDouble(GrossTotal);
            }

            base.OnPropertyChanged(args);
        }

        /// <summary>
        /// Checks compartment (only when required), then barcode, then register. The first missing
        /// one shows an alert and nothing is sent to the meter. Otherwise StartStopCore toggles the
        /// register while a loading dialog is held in _progressDialog. The callback runs only on
        /// the stop path and stores the ending reading when auto meters are on.
        /// </summary>
        private async Task ControlCommandHandler(bool setNoFlowIfStopped = false)
        {
            if (CompartmentRequired && Compartment == null)
            {
                await userPrompts.AlertAsync(AppResources.Global_ScanSelectCompartmentAlertText);
            }
            else if (string.IsNullOrEmpty(Barcode))
            {
                await userPrompts.AlertAsync(AppResources.Global_ScanSelectAssetAlertText);
            }
            else if (Register == null)
            {
                await userPrompts.AlertAsync(AppResources.Global_SelectRegisterAlertText);
            }
            else
            {
                using (_progressDialog = userDialogs.Loading($"{AppResources.Global_Working}..."))
                {
                    byte? product = null;

                    // For example "3" parses to calibration 3. A null, non-numeric or out-of-byte
                    // value such as "300" leaves product null, so the register opens with its
                    // standard calibration.
                    if (_useNonStandardCalibration && byte.TryParse(_detail.CalibrationNumber, out var newCalibration))
                    {
                        product = newCalibration;
                    }

                    await StartStopCore(async () =>
                    {
                        if (UseAutoMeters)
                        {
                            // Store totalizer 
                            await Task.Run(() => _endingMeterReading = (double)GrossTotal);
                        }
                    }, product: product, setNoFlowOnStop: setNoFlowIfStopped);
                }
            }
        }

    /// <summary>
    /// Controller for displaying delivery meter total.
    /// </summary>
    public decimal DeliveryTotal
        {
            get
            {
                return _deliveryTotal;
            }
            set
            {
                // SetProperty runs this callback only when the value actually changes. The async
                // lambda becomes a fire-and-forget action, so its awaits do not delay the setter.
                base.SetProperty(ref _deliveryTotal, value, async () =>
                {
                    // Overfill protection.
                    if (_deliveryTotal > (_assetMaxFillAmount * 102m / 100))
                    {
                        // A tank overfill stops flow and forces a move to the next asset. A
                        // compartment overrun, handled below, is only audited and flow continues.
                        if (_maxFillType == "tank")
                        {
                            if (!_overfillWarning)
                            {
                                decimal tankCapacity = CurrentAsset?.Capacity ?? 0.0M;

                                _overfillWarning = true;

                                // Only changes anything when the meter service is the mock
                                // implementation.
                                MockNozzleHandler();

                                // The register is open at this point, so StartStopCore takes its
                                // pause path and closes the solenoid.
                                await ControlCommandHandler();
                                await Task.Delay(1000);

                                await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_AssetOverfillAlertTextFormat, tankCapacity, Detail.Uom, CurrentAssetFillingRecord?.PreviousFillQuantity ?? 0.0M, _deliveryTotal),
                                    AppResources.MeteredDeliveryPage_AssetOverfilledAlertTitle);

                                // The logged total adds _assetMaxFillAmount to the delivered
                                // amount; with 1030 delivered and a max of 1000 it reports 2030.
                                database.CreateAuditRecord(string.Format("Asset with barcode {0} was overfilled. Capacity={1:F1}; Total Fill Amount={2:F1}", CurrentAsset?.AssetBarcode, tankCapacity, _deliveryTotal + _assetMaxFillAmount),
                                    "OVERFILL",
                                    LogLevel.WARNING,
                                    Detail?.DetailRefId,
                                    nameof(Models.DataModel.OrderDetail));

                                await NextAssetHandler();
                            }
                        }
                        else if (_maxFillType == "compartment" && !_overfillWarning)
                        {
                            _overfillWarning = true;

                            // With 500 remaining in the compartment and 510 dispensed, the audit
                            // records Remaining=500.0 and Additional Dispensed=510.0.
                            database.CreateAuditRecord(string.Format("Compartment {0} is empty. Remaining={1:F1}; Additional Dispensed={2:F1}", Compartment?.Compartment, _assetMaxFillAmount, _deliveryTotal),
                                    "COMPARTMENT_EMPTY",
                                    LogLevel.INFO,
                                    Detail?.DetailRefId,
                                    nameof(Models.DataModel.OrderDetail));
                        }
                    }

                }, nameof(DeliveryTotal));
            }
            
        }

        /// <summary>
        /// Controller for displaying delivery meter total.
        /// </summary>
        public decimal GrossTotal
        {
            get
            {
                return _grossTotal;
            }
            set
            {
                // A change here reaches OnPropertyChanged, which copies it into the filling
                // record's EndAmount.
                SetProperty(ref _grossTotal, value, nameof(GrossTotal));
            }
        }

        /// <summary>
        /// Controller for displaying delivery register number.
        /// </summary>
        public byte RegisterNumber
        {
            get
            {
                return registerNumber;
            }
            set
            {
                SetProperty(ref registerNumber, value, nameof(RegisterNumber));
            }
        }
        public string CurrentProduct
        {
            get
            {
                return _currentProduct;
            }
            protected set
            {
                SetProperty(ref _currentProduct, value, nameof(CurrentProduct));
            }
        }

        /// <summary>
        /// No-flow condition flag.
        /// </summary>
        public bool NoFlowCondition
        {
            get
            {
                // TryStart refuses to open the register on a wet-hosed asset while this is true;
                // the no-flow event sets it.
                return _noFlowCondition;
            }
            set
            {
                SetProperty(ref _noFlowCondition, value, nameof(NoFlowCondition));
            }
        }

        /// <summary>
        /// Selected register for this delivery session.
        /// </summary>
        public override RegisterInfo Register
        {
            get
            {
                return _register;
            }
            set
            {
                // On change, copies name and product for display. With a non-null register it also
                // copies the number and resets that register's session state in the meter helpers.
                // Setting null leaves RegisterNumber at its old value.
                SetProperty(ref _register, value, () =>
                {
                    RegisterName = _register?.Name;
                    CurrentProduct = _register?.CurrentProduct;

                    if (_register != null)
                    {
                        RegisterNumber = _register.RegisterNumber;
                        meterHelpers.ResetRegisterForNewSession(registerNumber, false);
                    }
                }, nameof(Register));
            }
        }

        /// <summary>
        /// Controller for supplying image file name for command button.
        /// </summary>
        public ImageSource ControlImage
        {
            get
            {
                // Derived from MeterState only; the MeterState setter raises its change
                // notification so the button image follows the state.
                if (MeterState == MeterStates.Flowing)
                {
                    return ImageSource.FromFile("stop.png");
                }
                else
                {
                    return ImageSource.FromFile("play.png");
                }
            }
        }

        /// <summary>
        /// Controller for supplying text for command button.
        /// </summary>
        public string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                SetProperty(ref _commandText, value, nameof(CommandText));
            }
        }

        /// <summary>
        /// Flag to determine whether the command button should be enabled.
        /// </summary>
        public bool CommandEnabled
        {
            get
            {
                return _commandEnabled;
            }
            set
            {
                SetProperty(ref _commandEnabled, value, nameof(CommandEnabled));
            }
        }

        /// <summary>
        /// Color of the meter status.
        /// </summary>
        public Color StatusColor
        {
            get
            {
                return _statusColor;
            }
            set
            {
                SetProperty(ref _statusColor, value, nameof(StatusColor));
            }
        }

        /// <summary>
        /// Enum of the meter state.
        /// </summary>
        public MeterStates MeterState
        {
            get
            {
                return _meterState;
            }
            set
            {
                SetProperty(ref _meterState, value, () =>
                {
                    // ControlImage has no backing field, so its binding refreshes only through
                    // this explicit notification.
                    RaisePropertyChanged(nameof(ControlImage));
                }, nameof(MeterState));
            }
        }

        /// <summary>
        /// Truck Computer connection status
        /// </summary>
        public bool IsConnected =>  meterService?.IsConnected ?? false;

        /// <summary>
        /// Updates the user interface display with the latest <see cref="MeterDeliveryInfo"/>.
        /// </summary>
        protected void GetDeliveryInfo()
        {
            // In watch mode this starts a 500 ms one-shot timer. Its background task requests
            // delivery info and, on success, reschedules GetDeliveryInfo on the main thread,
            // forming a poll loop. The loop ends when shouldWatchMeter is false, the meter
            // disconnects or a request throws. The started task is never awaited, so exceptions
            // thrown in it stay inside that task.
            if (shouldWatchMeter)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    Task.Factory.StartNew<Task>(async () =>
                    {
                        if (meterService.IsConnected)
                        {
                            MeterException mex = null;
                            try
                            {
                                // This flag is read by HandleRegisterOpenChanged, which waits
                                // until it is false. A failed request clears it here, otherwise
                                // the meter service must clear it.
                                _waitingForDeliveryInfoUpdate = true;
                                // The value is not used here; readings arrive through
                                // MeterReadingChangedEvent, whose handler clears the waiting flag.
                                await meterService.GetCurrentDeliveryInfo(registerNumber, true).ConfigureAwait(false);
                            }
                            catch (AggregateException agExc)
                            {
                                _waitingForDeliveryInfoUpdate = false;
                                // Returning true marks every inner exception as handled. mex ends
                                // up as the last inner exception, wrapped as a MeterException if
                                // needed, and is thrown after the catch.
                                agExc.Handle(exc =>
                                {
                                    if (exc is MeterException)
                                    {
                                        mex = exc as MeterException;
                                    }
                                    else
                                    {
                                        mex = new MeterException(exc.Message, true);
                                    }
                                    return true;
                                });
                            }
                            catch (MeterException)
                            {
                                _waitingForDeliveryInfoUpdate = false;
                                throw;
                            }
                            catch (Exception exc)
                            {
                                _waitingForDeliveryInfoUpdate = false;
                                throw new MeterException(exc.Message, true);
                            }

                            if (mex != null)
                            {
                                throw mex;
                            }
                            Device.BeginInvokeOnMainThread(GetDeliveryInfo);
                        }
                    });
                    // Returning false makes the timer fire once; repetition comes only from the
                    // reschedule after a successful request.
                    return false;
                });
            }
            else
            {
                // Outside watch mode this makes one fire-and-forget request with the watch
                // argument false; failures stay inside the discarded task.
                Task.Run(async () =>
                {
                    if (meterService.IsConnected)
                    {
                        MeterException mex = null;
                        try
                        {
                            await meterService.GetCurrentDeliveryInfo(registerNumber, false).ConfigureAwait(false);
                        }
                        catch (AggregateException agExc)
                        {
                            agExc.Handle(exc =>
                            {
                                if (exc is MeterException)
                                {
                                    mex = exc as MeterException;
                                }
                                else
                                {
                                    mex = new MeterException(exc.Message, true);
                                }
                                return true;
                            });
                        }
                        catch (MeterException)
                        {
                            throw;
                        }
                        catch (Exception exc)
                        {
                            throw new MeterException(exc.Message, true);
                        }

                        if (mex != null)
                        {
                            throw mex;
                        }

                    }
                });
            }
        }

        /// <summary>
        /// Asks the driver for a manual meter reading after automatic metering is lost. The current
        /// gross total is used only on a wet-hosed asset, otherwise 0. The second value is current
        /// minus delivered plus capacity; with gross 5000, delivered 300 and capacity 1500 it is
        /// 6200.
        /// </summary>
        public async Task<double> GetDeliveryTotal()
        {
            double value = 0;

            if (_currentWetHosing != null)
            {
                value = Convert.ToDouble(GrossTotal);
            }

            double capacity = Convert.ToDouble(_currentWetHosing?.Capacity ?? 0.0M);

            // With no wet-hosing capacity, 20000 is used for assets of type "tank" and 1500 for
            // anything else. A null asset type counts as "vehicle" and so gets 1500.
            if (capacity == 0.0)
            {
                if ((CurrentAsset?.AssetType ?? "vehicle").ToLowerInvariant() == "tank")
                {
                    capacity = 20000;
                }
                else
                {
                    capacity = 1500;
                }
            }

            double endTotal = value - (double)DeliveryTotal + capacity;
            
            return await meterHelpers.PromptForMeterValue(RegisterName, value, endTotal);
        }

        protected override void ResetMeterService()
        {
            if (meterService != null)
            {
                // Zeroing the display first runs the DeliveryTotal change callback, which also
                // drops the value below any overfill limit. Register must be non-null for the next
                // call.
                DeliveryTotal = 0.0M;
                meterService.ResetForNextDelivery(Register.RegisterNumber);
            }
        }

        protected override void CloseoutRegister()
        {
            // Goes through the meter helpers' service reference, not this class's field, and does
            // nothing when that reference is null.
            meterHelpers.MeterService?.CloseoutRegister(Register.RegisterNumber, true);

            return;
        }

        protected override void OnMeterConnectionError()
        {
            // Turning off auto meters and watching before handling the error stops the poll loop
            // from rescheduling and keeps later hooks from reading the meter.
            UseAutoMeters = false;
            shouldWatchMeter = false;

            HandleMeterConnectionError(this, EventArgs.Empty);

            return;
        }

        /// <summary>
        /// Stops flow before moving to the next asset. The pause callback hides the dialog, stores
        /// the gross total as the ending reading whether or not auto meters are on, then resets for
        /// the next asset with a forced ending value. OnBarcodeProcessed runs after that only if
        /// the reset succeeds. A failed connection check or pause switches to manual handling.
        /// </summary>
        protected override async Task PrepareMetersForNextAsset()
        {
            using (_progressDialog = userDialogs.Loading($"{AppResources.Global_Stopping}..."))
            {
                NoFlowCondition = false;
                if (!await meterHelpers.CanConnectToTruckComputer())
                {
                    OnBarcodeProcessed();
                    OnMeterConnectionError();
                    return;
                }
                if (await TryPause(async () =>
                {
                    HideProgressDialog();

                    await Task.Run(async () =>
                    {
                        // Store totalizer 
                        _endingMeterReading = (double)GrossTotal;
                        if (await ResetForNextAsset(forceEndingValue: true).ConfigureAwait(false))
                        {
                            OnBarcodeProcessed();
                        }


                    }).ConfigureAwait(false);

                }))
                {
                    // Do nothing
                }
                else
                {
                    OnBarcodeProcessed();
                    OnMeterConnectionError();
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Returns true when the register was paused, or was already closed, before a new barcode
        /// is handled. The ending reading is stored only when auto meters are on. Failure marks the
        /// barcode processed, switches to manual meters and returns false.
        /// </summary>
        protected override async Task<bool> PrepareMetersForNewBarcode()
        {
            using (_progressDialog = userDialogs.Loading($"{AppResources.Global_Stopping}..."))
            {
                
                NoFlowCondition = false;
                    if (!await meterHelpers.CanConnectToTruckComputer())
                    {
                        OnBarcodeProcessed();
                        OnMeterConnectionError();
                        return false;
                    }
                    if (await TryPause(async () =>
                    {
                        // Store totalizer 
                        await Task.Run(() =>
                        {
                            if (UseAutoMeters)
                            {
                                _endingMeterReading = (double)GrossTotal;
                            }

                        }).ConfigureAwait(false);

                    }))
                    {
                        return true;
                    }
                    else
                    {
                        OnBarcodeProcessed();
                        OnMeterConnectionError();
                        return false;
                    }
            }
        }

        protected override async Task<double> PrepareMetersToStartDelivery()
        {
            // Restores the default first, so a missing matrix leaves the default rather than the
            // previous asset's value.
            this.appSettings.NoFlowTimer = _noFlowTimer;

            // Looks up a no-flow time for this asset and order. With no matrix the default is
            // used, and the result is written to the shared app setting.
            int noFlowTime = _noFlowTimerMatrix?.EvaluateNoFlowTimer(_asset.AssetType, _order.OrderType, Convert.ToDouble(_asset.Capacity)) ?? _noFlowTimer;

            appSettings.NoFlowTimer = noFlowTime;

            // Only the first new filling record of the session starts from the navigation
            // totalizer; later assets, or a session without one, read the shift total, with 0 when
            // it is unavailable.
            if (AssetFillingRecords.Count(a => a.IsNew) == 1 && _initialTotalizer.HasValue)
            {
                return Convert.ToDouble(_initialTotalizer.Value);
            }

            return (await GetShiftTotal()).GetValueOrDefault();
        }

        /// <summary>
        /// Returns null in manual mode. A connection failure switches to manual meters, and any
        /// other failure is logged under "TOTALIZER"; both return null instead of throwing.
        /// </summary>
        private async Task<double?> GetShiftTotal()
        {
            if (!UseAutoMeters)
            {
                return null;
            }

            try
            {
                return await meterHelpers.GetShiftTotal(_register.RegisterNumber);
            }
            catch (MeterConnectionException)
            {
                OnMeterConnectionError();
                return null;
            }
            catch (Exception exc)
            {
                instrumentation.Error($"Could not get totalizer for register {_register?.RegisterNumber ?? (byte)0} while filling asset with barcode {CurrentAsset.AssetBarcode} on order {_order.OrderNo}: {exc.Message}",
                    null,
                    "TOTALIZER",
                    _detail.DetailRefId,
                    nameof(Models.DataModel.OrderDetail));
                return null;
            }
        }

        protected override async Task<AssetCleanupResult> CleanupAssetDelivery()
        {
            // The per-asset no-flow time ends with the asset, so the default goes back into app
            // settings here.
            this.appSettings.NoFlowTimer = _noFlowTimer;

            double totalizer = (await GetShiftTotal()).GetValueOrDefault();
            decimal deliveryTotal = DeliveryTotal;

            try
            {
                // Re-reads the final totals. Any failure is swallowed and the DeliveryTotal
                // captured above is returned unchanged.
                var results = await meterService.GetCurrentDeliveryInfo(registerNumber, false).ConfigureAwait(false);

                // Small negative readings clamp to zero, so -0.4 becomes 0 while -1.5 is kept. The
                // same rule applies to the delivery total below.
                if (results.GrossTotal < 0.0M && results.GrossTotal > decimal.MinusOne)
                {
                    results.GrossTotal = Math.Max(results.GrossTotal, 0.0M);
                }
                if (results.DeliveryTotal < 0.0M && results.DeliveryTotal > decimal.MinusOne)
                {
                    results.DeliveryTotal = Math.Max(results.DeliveryTotal, 0.0M);
                }

                GrossTotal = results.GrossTotal;
                // Assigning DeliveryTotal runs its change callback, including the overfill check,
                // before the value is returned.
                deliveryTotal = DeliveryTotal = results.DeliveryTotal;
            }
            catch
            {
            }

            return new AssetCleanupResult
            {
                Totalizer = totalizer,
                DeliveryTotal = deliveryTotal
            };
        }

        /// <summary>
        /// On a failed connection check or pause, sets _meterErrorWhileSavingDelivery and starts
        /// manual handling. The check runs before the dialog is shown so the failure path has no
        /// dialog open. The pause callback stores the ending reading only with auto meters.
        /// </summary>
        protected override async Task PrepareMetersToSaveDelivery()
        {
            if (!await meterHelpers.CanConnectToTruckComputer())
            {
                _meterErrorWhileSavingDelivery = true;
                HandleMeterConnectionError(this, EventArgs.Empty);
                return;
            }

            using (_progressDialog = userDialogs.Loading($"{AppResources.Global_Stopping}..."))
            {
                if (await TryPause(async () =>
                 {
                     HideProgressDialog();

                     await Task.Run(() =>
                         {
                             // Store totalizer 
                             if (UseAutoMeters)
                             {
                                 _endingMeterReading = (double)GrossTotal;
                             }
                         }).ConfigureAwait(false);

                 }))
                {
                    // Do nothing.
                }
                else
                {
                    _meterErrorWhileSavingDelivery = true;
                    OnMeterConnectionError();
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Stops/starts the current delivery session.
        /// </summary>
        /// <param name="callback">Optional callback when meter is stopped on success</param>
        /// <returns>True if start/stop is successful</returns>
        public async Task<bool> StartStopCore(Func<Task> callback = null, byte? product = null, bool setNoFlowOnStop = false)
        {
            bool isOpen = false;
            bool meterConnectionFailed = false;
            //Check if the meter is open and prompt
            try
            {
                isOpen = meterService.IsMeterOpen(Register.RegisterNumber);
                meterConnectionFailed = false;
            }
            catch (MeterException)
            {
                meterConnectionFailed = true;
            }
            catch (NullReferenceException)
            {
                meterConnectionFailed = true;
            }

            if (meterConnectionFailed)
            {
                instrumentation.Error($"Meter connection error in StartStopCore().IsMeterOpen()",
                        null,
                        obbeRa.AppConstants.g_AUDITTYPE_METER_ACTIONS,
                        _detail.DetailRefId,
                        nameof(Models.DataModel.OrderDetail));

                OnMeterConnectionError();

                return false;
            }

            if (isOpen)
            {
                var success = await TryPause(callback);

                // setNoFlowOnStop tells the meter service about no-flow only after a successful
                // pause; the shown callers leave it false.
                if (success && setNoFlowOnStop)
                {
                    meterService.SetNoFlow();
                }

                return success;
            }
            return await TryStart(null, product);
        }



        /// <summary>
        /// Attempts to start metering.
        /// </summary>
        /// <returns>true on success; otherwise false.</returns>
        public async Task<bool> TryStart(Action callback = null, byte? calibrationNumber = null)
        {
            // Preconditions run in order: register set, truck computer reachable, geofence and
            // no-flow (wet-hosed assets only), register status readable. Then the switch must be
            // in run position. A switch not in run shows an alert and returns true without opening
            // anything, so callers do not treat it as a meter failure.
            bool retVal;

            if (Register == null)
            {
                OnMeterConnectionError();
                return false;
            }

            if (!await meterHelpers.CanConnectToTruckComputer())
            {
                OnBarcodeProcessed();
                OnMeterConnectionError();
                return false;
            }

            if (_currentWetHosing != null)
            {
                var geoResult = await orderManager.TestGeoFenceForAssetFill(this._order, _currentWetHosing.Barcode, false);

                // check for no flow if geofence passes
                if (_noFlowCondition || !geoResult.Ok)
                {
                    return false;
                }
            }
            RegisterStatus status = await meterService.GetRegisterStatus(Register.RegisterNumber);

            if (status == null)
            {
                OnMeterConnectionError();
                return false;
            }

            if (!status.InRunPosition)
            {
                await userPrompts.AlertAsync(AppResources.Meters_TurnSwitchToRun);
                return true;
            }
            
            // Blocks the control command until the finally below clears it.
            IsBusy = true; 
            StatusColor = Color.Yellow;  //open                   

            // Every path through the body ends in break or return, so the outer loop runs once;
            // the retrying happens in the inner do-while.
            while (true)
            {
                bool openRegSuccess = false;
                bool keepTrying = true;
                do
                {
                    try
                    {
                        // Each failed open or MeterException asks the driver whether to retry, and
                        // each answer is audited. A "No" clears IsBusy, switches to manual and
                        // returns false. `continue` jumps to the loop condition, which repeats
                        // while still unopened and retrying.
                        openRegSuccess = await meterService.OpenRegister(Register.RegisterNumber, calibrationNumber, null);
                        if (!openRegSuccess)
                        {
                            keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStartDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            database.CreateAuditRecord($"Driver answered '{( keepTrying ? "Yes" : "No" )}' when asked to retry opening the solenoid on register {Register.Name}",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                Models.DataModel.Audit.LogLevel.INFO);

                            if (keepTrying)
                            {
                                continue;
                            }
                            IsBusy = false;
                            OnMeterConnectionError();

                            return false;
                        }

                        // Audit new meter
                        database.CreateAuditRecord($"meter {Register} opened",
                            AppConstants.g_AUDITTYPE_METER_ACTIONS,
                            Models.DataModel.Audit.LogLevel.NOTSET,
                            _detail.DetailRefId,
                            nameof(Models.DataModel.OrderDetail));
                    }
                    catch (MeterException)
                    {
                        keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStartDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord($"Driver answered '{( keepTrying ? "Yes" : "No" )}' when asked to retry opening the solenoid on register {Register.Name}",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                            Models.DataModel.Audit.LogLevel.INFO);
                        if (!keepTrying)
                        {
                            IsBusy = false;
                            OnMeterConnectionError();

                            return false;
                        }
                    }
                }
                while (!openRegSuccess & keepTrying);

                try
                {
                    if (openRegSuccess)
                    {
                        // After the first successful open, later closes read totals from the meter
                        // instead of zeroing them.
                        _newSession = false;

                        var meterChangedInfo = new MeterOpenChangedInfo
                        {
                            Open = true,
                            Reason = MeterOpenChangedReason.User,
                            Register = Register.RegisterNumber
                        };

                        //getting the current register is needed for GenOne meter get the product on the first start
                        var currentRegister = await meterService.GetRegisterStatus(Register.RegisterNumber);

                        // A null status here throws; the catch below shows the message and returns
                        // false.
                        Register.CurrentProduct = currentRegister.CurrentProduct;

                        RegisterName = Register.Name;
                        CurrentProduct = Register.CurrentProduct;

                        // Turns the display green and starts the poll loop. MeterState becomes
                        // Flowing only after this returns.
                        await HandleRegisterOpenChanged(this, meterChangedInfo).ConfigureAwait(false);
                        MeterState = MeterStates.Flowing;

                        //Vibrate once for 250ms to let the user know meter was enabled
                        Vibration.Vibrate(TimeSpan.FromMilliseconds(250));
                        await Task.Delay(250);
                        //Vibrate once for 250ms to let the user know meter was enabled
                        Vibration.Vibrate(TimeSpan.FromMilliseconds(250));


                        retVal = true;
                    }
                    else
                    {
                        OnMeterConnectionError();
                        retVal = false;
                    }
                    break;
                }
                catch (Exception exc)
                {
                    await userPrompts.AlertAsync(exc.Message, AppResources.Global_Error);
                    retVal = false;
                    break;
                }
                finally
                {
                    IsBusy = false;
                }

            }

            return retVal;
            

        }

        /// <summary>
        /// Pauses the current metering that is in-progress.
        /// </summary>
        /// <returns>true on success; otherwise false.</returns>
        async Task<bool> TryPause(Func<Task> callback = null)
        {
            if (Register == null)
            {
                OnMeterConnectionError();
                return false;
            }

            bool success = true;

            if (meterService != null)
            {
                bool openSuccess;

                try
                {
                    openSuccess = meterService.IsMeterOpen(Register.RegisterNumber);
                }
                catch (MeterException)
                {
                    return false;
                }

                if (openSuccess)
                {
                    IsBusy = true;
                }
                else
                {
                    if (callback != null)
                    {
                        await callback.Invoke();
                    }
                    return true;
                }

                // The connection check runs only when the register is open, so an already-closed
                // register is handled without contacting the truck computer.
                if (!await meterHelpers.CanConnectToTruckComputer())
                {
                    OnBarcodeProcessed();
                    OnMeterConnectionError();
                    return false;
                }

                StatusColor = Color.Yellow;   // open
                bool closeRegSuccess = false;
                bool keepTrying = true;
                do
                {
                    try
                    {
                        // forceClose is false; failures and MeterExceptions follow the same
                        // driver-confirmed retry and audit as opening, with "No" ending in manual
                        // mode.
                        closeRegSuccess = await meterService.CloseRegister(Register.RegisterNumber, forceClose : false, callback : null).ConfigureAwait(false);
                        if (!closeRegSuccess)
                        {
                            keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStopDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                            database.CreateAuditRecord($"Driver answered '{( keepTrying ? "Yes" : "No" )}' when asked to retry closing the solenoid on register {Register.Name} on truck {this.appSettings.TruckName}",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                Models.DataModel.Audit.LogLevel.INFO);

                            if (keepTrying)
                            {
                                continue;
                            }
                            IsBusy = false;
                            OnMeterConnectionError();

                            return false;
                        }

                        // Audit stop meter
                        database.CreateAuditRecord($"meter {Register} closed",
                            AppConstants.g_AUDITTYPE_METER_ACTIONS,
                            Models.DataModel.Audit.LogLevel.NOTSET,
                            _detail.DetailRefId,
                            nameof(Models.DataModel.OrderDetail));
                    }
                    catch (MeterException)
                    {
                        keepTrying = await userPrompts.ConfirmAsync(string.Format(AppResources.AutomatedMeterDeliveryPage_CantStopDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), Register.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No);
                        database.CreateAuditRecord($"Driver answered '{( keepTrying ? "Yes" : "No" )}' when asked to retry closing the solenoid on register {Register.Name} on truck {this.appSettings.TruckName}",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                            Models.DataModel.Audit.LogLevel.INFO);
                        if (!keepTrying)
                        {
                            IsBusy = false;
                            OnMeterConnectionError();

                            return false;
                        }
                    }
                }
                while (!closeRegSuccess & keepTrying);

                try
                {


                    if (closeRegSuccess)
                    {
                        // MeterState is still Flowing during this call, so the handler sets the
                        // button text to Resume; the state changes to Paused afterwards.
                        await HandleRegisterOpenChanged(this, new MeterOpenChangedInfo
                        {
                            Open = false,
                            Register = Register.RegisterNumber,
                            Reason = MeterOpenChangedReason.User
                        }).ConfigureAwait(false);
                        MeterState = MeterStates.Paused;
                        StatusColor = Color.Red;   // close
                        success = true;                       
                    }
                    else
                    {
                        // The retry loop only exits unsuccessfully by returning, so this branch
                        // acts as a fallback.
                        OnMeterConnectionError();
                        success = false;
                    }
                }
                catch (Exception exc)
                {
                    await userPrompts.AlertAsync(exc.Message, AppResources.Global_Error);
                    IsBusy = false;
                    OnMeterConnectionError();

                    return false;
                }

                IsBusy = false;
            }

            // Either there is no meter service (unexpected), or 
            // the pause was successful and a callback has been specified.

            if (success && callback != null)
            {
                await callback.Invoke();
            }

            return success;
        }

        /// <summary>
        /// <see cref="IMeterListenerController"/> callback that indicates the register has either opened or closed
        /// the solenoid on the physical meter.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event information.</param>
        protected async Task HandleRegisterOpenChanged(object sender, MeterOpenChangedInfo e)
        {
            // On open, sets the command text and starts polling once, resetting the overfill flag.
            // On close, stops polling, waits for any in-flight poll to deliver its reading, then
            // sets final totals. This wait keeps a late poll from overwriting them.
            StatusColor = e.Open ? Color.Green : Color.Red;
            if (e.Open)
            {
                CommandText = AppResources.Global_Pause;
                if (!shouldWatchMeter)
                {
                    shouldWatchMeter = true;
                    _overfillWarning = false;
                    GetDeliveryInfo();
                }
            }
            else 
            {
                // Text depends on the state before the pause: NotStarted shows Start, Flowing
                // shows Resume, and Paused leaves the text as it was.
                if (_meterState == MeterStates.NotStarted)
                {
                    CommandText = AppResources.Global_Start;
                }
                else if (_meterState == MeterStates.Flowing)
                {
                    CommandText = AppResources.Global_Resume;
                }
                if (shouldWatchMeter)
                {
                    shouldWatchMeter = false;
                }
                // Wait until the delivery info update has been processed so we don't have a race condition behind our back.
                while (_waitingForDeliveryInfoUpdate)
                {
                    // Spins in 50 ms steps with no timeout; only a poll failure or a
                    // MeterReadingChangedEvent clears the flag.
                    await Task.Delay(50).ConfigureAwait(false);
                }

                // Set the gross total and delivery total for display purposes
                if (_newSession)
                {
                    GrossTotal = 0;
                    DeliveryTotal = 0;
                }
                else
                {
                    var results = await meterService.GetCurrentDeliveryInfo(e.Register, false).ConfigureAwait(false);
                    GrossTotal = results.GrossTotal;
                    DeliveryTotal = results.DeliveryTotal;
                }
            }
            // Clears the busy flag set by TryStart or TryPause, re-enabling the control command.
            IsBusy = false;
        }

        /// <summary>
        /// Begins the process of finalizing this [one] meter session and printing report.  Technically
        /// this could be created one or more sessions, but that has never been implemented.
        /// </summary>
        /// <returns>Async task.</returns>
        public override async Task FinalizeAndPrintMeterSession()
        {
            // Only filling records created in this session take part in the sale and the
            // reconciliation below.
            var newAssetFillingRecords = _assetFillingRecords
                .Where(r => r.IsNew)
                .Select(r => r.GetFillingRecord())
                .ToList();

            var helper = meterHelpers;

            if (UseAutoMeters)
            {
                if (helper != null)
                {
                    // Ends the meter delivery and returns the sale used to compare metered
                    // quantity against the filling records.
                    var sale = await helper.EndDelivery(Register.RegisterNumber);

                    if (newAssetFillingRecords.Any())
                    {
                        if (( sale?.SaleQuantity ?? 0.0M ) > 0.0M)
                        {
                            double saleQuantity = Convert.ToDouble(sale?.SaleQuantity ?? 0.0M);
                            double totalAssetQuantity = Math.Abs(newAssetFillingRecords.Sum(a => a.Quantity));
                            double remainder = saleQuantity - totalAssetQuantity;

                            // Only a surplus is corrected. With a sale of 1000.0 and records of
                            // 600 + 395.5, the remainder 4.5 is assigned to the record with the
                            // latest EndTime. Records that add up to more than the sale, or a
                            // remainder rounding to 0.0, are left as they are.
                            if (Math.Round(remainder, 1) > 0.0d)
                            {
                                //There is a mismatched between the amount of product dispensed through the meter and the amounts assigned to each asset.
                                //Assume that the remainder was dispensed into the last tank for the sake of the PODs.

                                var lastAssetRecord = newAssetFillingRecords.OrderBy(f => f.EndTime).Last();
                                
                                // For a pickup the remainder is negated. The last record gets
                                // -4.5, the detail's resolved quantity gets 4.5 more through the
                                // subtraction, and the compartment inventory rises by 4.5 instead
                                // of falling.
                                remainder = IsPickup ? remainder * -1 : remainder;
                                lastAssetRecord.Quantity += remainder;

                                database.SaveAssetFillRecord(lastAssetRecord, isPickup: IsPickup);

                                // Uses the last compartment if one was recorded, else the current
                                // one; no compartment or "Other" skips the inventory update.
                                var lastComp = _lastCompartment ?? _compartment;

                                if ((lastComp?.Compartment ?? AppResources.Global_Other) != AppResources.Global_Other)
                                {
                                    podHelpers.UpdateCompartmentInventory(lastAssetRecord.ItemRefId, lastComp.Compartment, remainder * -1, _detail.DetailRefId, nameof(Models.DataModel.OrderDetail));
                                }

                                database.CreateAuditRecord($"There was a mismatch between the sale total for sale number {sale.SaleNumber} ({saleQuantity:F1}) and the sum of filling records on the sale ({totalAssetQuantity:F1}) for product {ItemDesc} in order '{_order.OrderNo}'",
                                    AppConstants.g_AUDITTYPE_SALE_QTY_MISMATCH,
                                    Models.DataModel.Audit.LogLevel.WARNING,
                                    lastAssetRecord.OrderDetailRefId,
                                    nameof(Models.DataModel.OrderDetail));

                                if (IsPickup)
                                {
                                    Detail.ResolvedDeliveredQuantity -= remainder;
                                }
                                else
                                {
                                    Detail.ResolvedDeliveredQuantity += remainder;
                                }

                                database.SaveOrderDetailInfo(_detail);
                            }
                        }
                    }

                    // Closing the session happens after any reconciliation, so it receives the
                    // adjusted records; it runs even when there are no new records.
                    await helper.CloseMeterSession(Register, sale, _detail.DetailRefId, newAssetFillingRecords);
                }
            }
            else
            {
                // Without auto meters there is no sale from the meter, so a manually entered sale
                // number is saved for the records.
                await SaveManualSaleNumber(newAssetFillingRecords);
            }
        }

        /// <summary>
        /// A custom handler to insert a record for an opened meter session to the meter SQLite application table.
        /// </summary>
        /// <returns>Async task.</returns>
        public override async Task OpenDeliverySession()
        {
            if (UseAutoMeters)
            {
                // Records an opened meter session with the register, order detail and optional
                // starting totalizer; manual mode records nothing.
                await meterHelpers?.OpenMeterSession(Register, _detail.DetailRefId, _initialTotalizer);
            }
        }

        /// <summary>
        /// Uses its own loading dialog rather than _progressDialog. On a successful pause it stores
        /// the gross total as MeterEndValue. On a failed pause it hides the dialog before starting
        /// manual handling and re-enables scanning.
        /// </summary>
        protected override async Task PrepareMetersForNewAsset()
        {
            using (var loading = userDialogs.Loading($"{AppResources.Global_Working}..."))
            {
                NoFlowCondition = false;

                if (!await meterHelpers.CanConnectToTruckComputer())
                {
                    OnBarcodeProcessed();
                    OnMeterConnectionError();
                    return;
                }
                if (await TryPause(async () =>
                 {
                     // Store totalizer 
                     await Task.Run(() =>
                        {
                            MeterEndValue = Convert.ToDouble(GrossTotal);

                        }).ConfigureAwait(false);

                 }))
                {
                    // Do nothing.
                }
                else
                {
                    loading.Hide();
                    HandleMeterConnectionError(this, EventArgs.Empty);
                    _isSafeToScan = true;
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Finishes an asset with a manually entered reading: it becomes the end value and the
        /// record is marked manual. A successful reset saves the order detail and returns, leaving
        /// _meterErrorWhileSavingDelivery as it was; otherwise that flag is cleared.
        /// OnBarcodeProcessed runs either way.
        /// </summary>
        public async Task HandleMeterConnectionError(double meterReading)
        {
            try
            {
                MeterEndValue = meterReading;
                CurrentAssetFillingRecord.IsManual = true;

                if (await ResetForNextAsset(forceEndingValue: true))
                {
                    await SaveOrderDetail();
                    return;
                }

                _meterErrorWhileSavingDelivery = false;
            }
            finally
            {
                OnBarcodeProcessed();
            }
        }

        /// <summary>
        /// True only when a wet-hosed asset is active and metering has started; otherwise there is
        /// no reading to ask for.
        /// </summary>
        public bool ShouldPromptForMeterReading =>
            _currentWetHosing == null || MeterState == MeterStates.NotStarted ? false : true;

        /// <summary>
        /// <see cref="IMeterListenerController"/> callback that indicates an error occurred with the meter (lost connection).
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event information.</param>
        private async void HandleMeterConnectionError(object sender, EventArgs e)
        {
            if (_isHandlingMeterConnectionError)
            {
                return;
            }

            _isHandlingMeterConnectionError = true;

            try
            {
                if (ShouldPromptForMeterReading)
                {
                    // Switch to manual
                    UseAutoMeters = false;
                    shouldWatchMeter = false;

                    var meterReading = await GetDeliveryTotal();

                    await HandleMeterConnectionError(meterReading);
                }
                else
                {
                    var lastError = meterService.LastError ?? AppResources.Global_Unspecified;

                    await userPrompts.AlertAsync(string.Format(AppResources.MeteredDeliveryPage_MeterConnectionLostAlertTextFormat.UnescapeFormattingCharacters(), lastError), AppResources.MeteredDeliveryPage_MeterConnectionLostAlertTitle, AppResources.Global_Ok);
                    await navigationService.GoBackAsync(new NavigationParameters(), useModalNavigation: true);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _isHandlingMeterConnectionError = false;
                _isSafeToScan = true;
            }
        }

        /// <summary>
        /// Starts metering for an asset when auto meters are on. The beginning reading is taken
        /// from the gross total only when the asset changed, so resuming on the same asset keeps
        /// its start point. OnBarcodeProcessed runs even if starting fails or throws.
        /// </summary>
        protected override async Task StartAutoMeters(bool assetHasChanged = true)
        {
            try
            {
                if (UseAutoMeters)
                {
                    NoFlowCondition = false;

                    if (assetHasChanged)
                    {
                        _beginningMeterReading = ( double )GrossTotal;
                    }

                    using (userDialogs.Loading($"{AppResources.Global_Starting}..."))
                    {
                        byte? product = null;

                        // Same calibration choice as ControlCommandHandler: a detail calibration
                        // that parses as a byte is used only for assets allowing all calibrations.
                        if (_useNonStandardCalibration && byte.TryParse(_detail.CalibrationNumber, out var newCalibration))
                        {
                            product = newCalibration;
                        }

                        await TryStart(calibrationNumber: product);
                    }
                }
            }
            finally
            {
                OnBarcodeProcessed();
            }
        }

        /// <summary>
        /// Only the mock meter service is affected: its nozzle state flips and a toast shows the
        /// new state. A real service is left untouched.
        /// </summary>
        void MockNozzleHandler()
        {
            var mockMeterService = meterService as solneRen.Mobile.LCMeterService.Mock.MeterService;
            if (mockMeterService != null)
            {
                mockMeterService.IsNozzleOpen = !mockMeterService.IsNozzleOpen;
                userPrompts.Toast(string.Format(AppResources.MeteredDeliveryPage_MockNozzleOpenToastFormat, mockMeterService.IsNozzleOpen));
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose of resources.
        /// </summary>
        public override void Dispose()
        {
            // Each subscription is removed so the event aggregator no longer calls back into this
            // view model after disposal.
            if (meterReadingChangedToken != null)
            {
                eventAggregator.GetEvent<MeterReadingChangedEvent>().Unsubscribe(meterReadingChangedToken);
            }

            if (noFlowToken != null)
            {
                eventAggregator.GetEvent<NoFlowEvent>().Unsubscribe(noFlowToken);
            }

            if (presetToken != null)
            {
                eventAggregator.GetEvent<PresetEvent>().Unsubscribe(presetToken);
            }
            
            if (negativeMeterToken != null)
            {
                eventAggregator.GetEvent<NegativeMeterEvent>().Unsubscribe(negativeMeterToken);
            }

            MainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = false); 

            // Restores the default no-flow time so a matrix value chosen for the last asset does
            // not persist in the shared app setting.
            appSettings.NoFlowTimer = _noFlowTimer;

            base.Dispose();

            return;
        }

        /// <summary>
        /// <see cref="IMeterServiceController"/> IsBusy property.
        /// </summary>
        bool IMeterServiceController.IsBusy
        {
            // Explicit interface implementation that forwards to the view model's IsBusy, so the
            // control command's CanExecute reacts when the meter service controller changes it.
            get => this.IsBusy;
            set => this.IsBusy = value;
        }
        #endregion
    }
}
