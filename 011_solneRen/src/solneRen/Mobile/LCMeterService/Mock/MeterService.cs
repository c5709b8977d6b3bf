/*
 * Simulates a remote meter controller in memory. Connecting builds a set of numbered registers,
 * and each register then moves through open, delivering, closing and end-of-delivery states kept
 * in a per-register status record. Every simulated command waits a fixed delay and then asks
 * SimulateApiCall, which fails at random at the error percentage given to the constructor, so
 * callers see realistic latency and failures. Dispensed quantity comes from how long the nozzle
 * has been open, at two units per second, and each reading update adds the increase to
 * per-register totalizers stored as JSON in device preferences. State changes reach the rest of
 * the app as Prism events, and most register operations require a successful Connect first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MeterService;
using MeterService.Models;
using MeterService.Models.Events;
using MeterService.Models.Exceptions;
using MockMeterService.Helpers;
using Newtonsoft.Json;
using Prism.Events;
using obbeRa.Components;
using obbeRa.Services.Interfaces;
using obbeRa.Models.Events;
using Xamarin.Essentials;

namespace solneRen.Mobile.LCMeterService.Mock
{
    /// <summary>
    /// Simulates remote meter controller operations for testing purposes.
    /// </summary>
    public class MeterService : IMeterService, IDisposable
    {
        #region Private Constants

        /// <summary>
        /// Upper bound, in milliseconds, for Dispose's wait on _worker.
        /// </summary>
        private const int _DISPOSE_TIMEOUT = 5000;

        #endregion

        #region Private Fields

        private bool _isConnected = false;
        private Task _worker;
        /// <summary>
        /// Seeded from the millisecond component of the current time, so only 1000 distinct seeds
        /// (0 to 999) are possible; this sequence decides every simulated failure.
        /// </summary>
        private Random _rnd = new Random(DateTime.Now.TimeOfDay.Milliseconds);
        /// <summary>
        /// True only while the private Disconnect runs; its finally block clears the flag even when
        /// an open register aborts the disconnect.
        /// </summary>
        private bool _disconnecting = false;

        private bool _isNozzleOpen = false;
        /// <summary>
        /// No-flow limit in seconds, read from the "MeterController" preferences share.
        /// UpdateGrossReading multiplies it by 1000 to compare with milliseconds, and a value of 0
        /// turns the no-flow check off.
        /// </summary>
        private int _noflowTimer = 0;

        /// <summary>
        /// Keyed by register number starting at 1. LoadRegisters fills it on a successful connect
        /// and a successful disconnect empties it, so register lookups fail once disconnected.
        /// </summary>
        private Dictionary<byte, RegisterStatusInfo> _registerReadings = new Dictionary<byte, RegisterStatusInfo>();
        private readonly IEventAggregator eventAggregator;
        private readonly IAppSettings appSettings;

        private string _additionalDiagnosticsInfo = string.Empty;
        /// <summary>
        /// Accumulates the time the nozzle has been open; UpdateGrossReading turns its elapsed
        /// seconds into dispensed quantity.
        /// </summary>
        private Stopwatch _nozzleOpenTimer;
        private MeterDisconnectionReason? _disconnectionReason;
        /// <summary>
        /// Percentage threshold for SimulateApiCall: 0 never fails, 100 always fails, and 10 fails
        /// when the random draw is 0 through 9.
        /// </summary>
        private int _errFrequency;


        private SubscriptionToken settingsChangedToken;

        /// <summary>
        /// Times a stretch with no reading increase; it is reset on each open, close and end of
        /// delivery, so a new delivery starts its no-flow timing from zero.
        /// </summary>
        private Stopwatch _noflowStopwatch = new Stopwatch();

        #endregion

        #region Contructor

        /// <summary>
        /// Keeps the no-flow limit in sync: the subscription reloads it whenever the
        /// "no_flow_timer" setting changes, and the direct read after it loads the value once at
        /// construction. The subscription token is kept in settingsChangedToken.
        /// </summary>
        public MeterService(IEventAggregator eventAggregator, IAppSettings appSettings, int errorFrequency = 0)
        {
          
            this.eventAggregator = eventAggregator;
            this.appSettings = appSettings;
            LastError = string.Empty;
            _nozzleOpenTimer = new System.Diagnostics.Stopwatch(); 
            _noflowStopwatch = new System.Diagnostics.Stopwatch();
            _errFrequency = errorFrequency;

            settingsChangedToken = eventAggregator.GetEvent<SettingChangedEvent>().Subscribe(obj =>
                {
                    if (obj.SettingKey == "no_flow_timer")
                    {
                        _noflowTimer = Preferences.Get("no_flow_timer", 0, "MeterController");
                    }
                });
            _noflowTimer = Preferences.Get("no_flow_timer", 0, "MeterController");

        }

        #endregion


        #region Public Properties

        public bool IsConnected => _isConnected;

        public bool IsDisconnecting => _disconnecting;

        public string AdditionalInfo
        {
            get { return _additionalDiagnosticsInfo; }
        }

        public string ServiceName => "Mock Meter";

        public string LastError { get; private set; }

        /// <summary>
        /// Start does not reset the stopwatch, so open time accumulates across repeated open/close
        /// toggles until EndDelivery or ResetForNextDelivery calls Reset; two 5-second openings
        /// give 10 seconds, which UpdateGrossReading turns into 20 units.
        /// </summary>
        public bool IsNozzleOpen { 
            get { return _isNozzleOpen; }
            set { 
                _isNozzleOpen = value; 
                if (_isNozzleOpen) {
                _nozzleOpenTimer.Start();
                }   else {
                    _nozzleOpenTimer.Stop();
                }
            }
            
        }

        public MeterDisconnectionReason? DisconnectionReason => _disconnectionReason;

        #endregion

        #region Public Events

   
        /// <summary>
        /// Signals that an error occurred within the remote Register.
        /// </summary>
        public event EventHandler<DataEventArgs<MeterErrorArgs>> MeterError;

        #endregion
        #region Public Methods

        /// <summary>
        /// The simulation has nothing to initialise, so it reports success unconditionally.
        /// </summary>
        public bool InitSettingsIfNecessary()
        {
            return true;
        }

        /// <summary>
        /// Provides a means to check if the remote Register is active.
        /// </summary>
        /// <returns>True if the remote device is active; false otherwise.</returns>
        public async Task<bool> Ping()
        {
            // A fixed two-second wait stands in for round-trip time; the result is always true.
            await Task.Delay(2000);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Starts the meter trip.
        /// </summary>
        /// <param name="tripCode">Trip code.</param>
        /// <param name="tripRefId">Trip reference identifier.</param>
        /// <param name="truckNumber">Truck reference number.</param>
        public async Task<Dictionary<string, List<DeviceSaleInfoAudit>>> StartTrip(string tripCode, Guid tripRefId, string truckNumber, int? meterCount, bool? useNet, bool? useAllCalibrations)
        {
            // Only the preference changes here. The register dictionary is rebuilt from it at the
            // next successful connect, when LoadRegisters sees a count different from the current
            // one. A null meterCount falls back to Settings.MockMeterCountDefault.
            await Task.Delay(50);
            // The register count is written to the "MockMeterController" share, which
            // LoadRegisters reads it from.
            Preferences.Set(Settings.MockMeterCountKey, meterCount ?? Settings.MockMeterCountDefault, "MockMeterController");
            // The simulation produces no audit data, so callers always get an empty dictionary.
            return new Dictionary<string, List<DeviceSaleInfoAudit>>();
        }

        public async Task<Dictionary<string, List<DeviceSaleInfoAudit>>> EndTrip(string tripCode, Guid tripRefId)
        {
            await Task.Delay(50);
            
            // Same as StartTrip: a short delay and an empty result.
            return new Dictionary<string, List<DeviceSaleInfoAudit>>();
        }


        /// <summary>
        /// Attempt a connection to Register controller.
        /// </summary>
        /// <param name="connectSuccessCallback">Function to be executed in case of success.</param>
        /// <param name="connectFailureCallback">Function to be executed in case of error (with the error as parameter).</param>
        /// <param name="connectProgressCallback">Function to be executed to display connectivity progress.</param>
        /// <param name="registerCount">Exact number of registers to be checked during the connectivity process</param>
        /// <param name="forceRefresh">Used to refresh the register attached to the meter</param>
        /// <returns>If the connection attempt succeeded.</returns>
        public async Task<MeterConnectionResults> Connect(Func<Task> connectSuccessCallback, Func<string, Task> connectFailureCallback, Action<MeterConnectionProgressArgs> connectProgressCallback = null, int? registerCount = null, bool forceRefresh = false)
        {
            // Cleared first so that a reason from an earlier disconnect does not linger after
            // reconnecting.
            _disconnectionReason = null;
            bool success;
            // When already connected, the connect simulation is skipped and the success callback
            // runs again, but MeterConnectedEvent is not republished.
            if (IsConnected == false)
            {
                success = await TryConnect(connectProgressCallback, connectFailureCallback);
                if (success == true)
                {
                    // The flag is set before the success callback runs, so the callback can call
                    // register operations guarded by ThrowIfNotConnected.
                    SetIsConnected(true);
                    await connectSuccessCallback();
                    // Notify application on trip connection
                    eventAggregator.GetEvent<MeterConnectedEvent>().Publish();
                }
            }
            else
            {
                success = true;
                await connectSuccessCallback();
            }


            if (success == false)
            {
                // The failure result marks every component as failed, and RegisterCount keeps its
                // default.
                var connectionResults = new MeterConnectionResults(CultureInfo.CurrentCulture);
                connectionResults.ObcAvailable = false;
                connectionResults.ObcStatus = "Failure";
                connectionResults.ControllerServiceRunning = false;
                connectionResults.ControllerServiceStatus = "Failure";
                connectionResults.MetersOnline = false;
                connectionResults.MeterStatus = "Failure";
                connectionResults.ObcEndpointAddress = "MOCK";
                return connectionResults;
            }
            else
            {
                var connectionResults = new MeterConnectionResults(CultureInfo.CurrentCulture);
                connectionResults.ObcEndpointAddress = "MOCK";
                connectionResults.ObcAvailable = true;
                connectionResults.ControllerServiceRunning = true;
                connectionResults.ControllerServiceVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                connectionResults.ControllerServiceCompatible = true;
                connectionResults.MetersOnline = true;
                // Reflects the registers LoadRegisters built, for example 4 when the stored mock
                // meter count is 4.
                connectionResults.RegisterCount = _registerReadings.Count;
                return connectionResults;

            }
        }

        /// <summary>
        /// Disconnect a connected delivery device.
        /// </summary>
        /// <param name="disconnectSuccessCallback">Action to execute on disconnection.</param>
        /// <param name="disconnectFailureCallback">Action to execute in case of disconnection failure.</param>
        /// <returns>True if the device disconnected; false otherwise.</returns>
		public async Task<bool> Disconnect(Func<Task> disconnectSuccessCallback, Func<string, Task> disconnectFailureCallback)
        {
            // In a non-forced disconnect, any register still open makes the private Disconnect
            // throw MeterException; neither callback then runs and the exception reaches the
            // caller.
            await Disconnect(false, MeterDisconnectionReason.Other);

            // A failed simulated API call leaves the service connected, which routes to the
            // failure callback.
            if (_isConnected == false)
                await disconnectSuccessCallback();
            else
                await disconnectFailureCallback("Could not disconnect");

            return !_isConnected;
        }

        private async Task Disconnect(bool forceDisconnection, MeterDisconnectionReason reason)
        {
            using (new StopwatchTest($"MockMeterService::Disconnect"))
            {
                _disconnecting = true;
                try
                {
                    // The check runs before anything changes, so a refused disconnect leaves every
                    // register as it was.
                    if (forceDisconnection == false)
                    {
                        foreach (var meterReg in _registerReadings.Keys)
                        {
                            if (_registerReadings[meterReg].IsOpen == true)
                                throw new MeterException($"Meter {_registerReadings[meterReg].Name} is still open", promptUserForDisconnection: true);
                        }
                    }

                    // Force close of opened register
                    foreach (var meterReg in _registerReadings.Keys)
                    {
                        // Each open register is closed and MeterOpenChangedEvent is published with
                        // reason Internal, so listeners see the change even during a forced
                        // disconnect.
                        if (_registerReadings[meterReg].IsOpen == true)
                        {
                            _registerReadings[meterReg].IsOpen = false;
                            OnMeterRunningChanged(meterReg, MeterOpenChangedReason.Internal);
                        }
                    }
                    // The reason is recorded before the simulated call, so DisconnectionReason
                    // reports it even if the call fails and the service stays connected.
                    _disconnectionReason = reason;
                    await Task.Delay(1000);

                    var response = this.SimulateApiCall(-1);
                    if (response.Success == true)
                    {
                        SetIsConnected(false);
                        eventAggregator.GetEvent<MeterDisconnectedEvent>().Publish(reason);
                        // Registers are dropped only after a successful disconnect; the next
                        // connect rebuilds them through LoadRegisters.
                        _registerReadings.Clear();
                    }
                }
                finally
                {
                    _disconnecting = false;
                }
            }
        }

        /// <summary>
        /// Retrieves information from all available Registers.
        /// </summary>
        /// <param name="onlyAvailableRegisters">Should retrieves only Register available for sale processing.</param>
        /// <returns>A list of available Registers.</returns>
        public List<RegisterInfo> GetRegisterList(bool onlyAvailableRegisters)
        {
            ThrowIfNotConnected();

            var registers = new List<RegisterInfo>();

            using (new StopwatchTest($"MockMeterService::GetRegisterList"))
            {
                foreach (var key in _registerReadings.Keys)
                {
                    // With onlyAvailableRegisters true, only closed registers are listed; with
                    // false, all are listed.
                    if (!onlyAvailableRegisters || (onlyAvailableRegisters && _registerReadings[key].IsOpen == false))
                        registers.Add(new RegisterInfo()
                        {
                            Name = _registerReadings[key].Name,
                            RegisterNumber = key,
                            CurrentProduct = "Mock Product",
                        });
                }
            }

            return registers;
        }

        /// <summary>
        /// Retrieves information of a specified Register.
        /// </summary>
        /// <param name="registerNumber">The identifier of the Register to retrieve information from.</param>
        /// <returns>A RegisterInfo instance.</returns>
        public RegisterInfo GetRegisterInfo(byte registerNumber)
        {
            ThrowIfNotConnected();

            if (_registerReadings.ContainsKey(registerNumber))
            {
                return new RegisterInfo()
                {
                    Name = _registerReadings[registerNumber].Name,
                    RegisterNumber = registerNumber
                };
            }
            else
            {
                // An unknown register is reported through MeterError with a disconnect prompt, and
                // null is returned instead of an exception.
                OnMeterError($"can't find register {registerNumber}", true);
                return null;
            }
        }

        /// <summary>
        /// Retrieves information of a specified Register.
        /// </summary>
        /// <param name="registerNumber">The identifier of the Register to retrieve information from.</param>
        /// <returns>A RegisterInfo instance.</returns>
        public async Task<RegisterStatus> GetRegisterStatus(byte registerNumber)
        {
            ThrowIfNotConnected();

            // Only the status part of the tuple is used.
            var resultSet = await GetRegisterStatusCore(registerNumber);
            return resultSet.Item1;
        }

        private async Task<Tuple<RegisterStatus, byte>> GetRegisterStatusCore(byte registerNumber)
        {
            // Runs on the thread pool. An unknown register number throws KeyNotFoundException from
            // the dictionary indexer, which surfaces through the await.
            var ret = await Task.Run(() =>
             {
                 using (new StopwatchTest($"MockMeterService::GetRegisterStatus (registerNumber='{registerNumber}')"))
                 {
                     
                     var reading = _registerReadings[registerNumber];
                     // Only ActiveDelivery comes from the register; in-run position is always true
                     // and the product name is constant.
                     var registerStatus = new RegisterStatus()
                     {
                         ActiveDelivery = reading.ActiveDelivery,
                         InRunPosition = true,
                         CurrentProduct = "Mock Product (1)",
                     };
                     return registerStatus;
                 }
             }
            );

            // The second tuple item is always 0 here.
            return new Tuple<RegisterStatus, byte>(ret, 0);
        }

        public async Task<bool> OpenRegister(byte registerNumber, byte? product, Func<Task> callback = null)
        {
            ThrowIfNotConnected();

			if (_registerReadings.ContainsKey(registerNumber))
			{
                // The product becomes the register's calibration. The pending flag is raised
                // before the command, so IsRequestPending reports true during the two-second
                // simulated start.
                _registerReadings[registerNumber].Calibration = product;
                _registerReadings[registerNumber].OpenRequestPending = true;
                var openSuccess = await TryOpenRegister(registerNumber, callback);

                // On failure, OpenRequestPending stays true and LastError holds the reason, so
                // IsRequestPending keeps returning true for this register.
                if (openSuccess == true)
                {
                    _registerReadings[registerNumber].LastTimeOpened = DateTime.UtcNow;
                    _registerReadings[registerNumber].IsOpen = true;
                    _registerReadings[registerNumber].OpenRequestPending = false;
                    // The first open of a delivery waits another second before marking the
                    // delivery active; later reopens within the same delivery skip that delay.
                    if (_registerReadings[registerNumber].ActiveDelivery == false)
                    {
                        await Task.Delay(1000);
                        _registerReadings[registerNumber].ActiveDelivery = true;
                    }
                }

				return openSuccess;
			}
			else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        /// <summary>
        /// Empty in the simulation, so calling it has no effect.
        /// </summary>
        public void CloseoutRegister(byte registerNumber, bool resetPreset = false)
        {
           
        }

        public async Task<bool> CloseRegister(byte registerNumber, bool forceClose = false, Func<Task> callback = null)
        {
            ThrowIfNotConnected();

			if (_registerReadings.ContainsKey(registerNumber))
			{
                // forceClose sends the close command even for a register already marked closed.
                if (_registerReadings[registerNumber].IsOpen || forceClose)
                {
                    _registerReadings[registerNumber].CloseRequestPending = true;
                    // TryCloseRegister throws MeterException when the simulated stop fails, so a
                    // close failure reaches the caller as an exception.
                    var closeSuccess = await TryCloseRegister(registerNumber, callback);
                    if (closeSuccess == true)
                    {
                        _registerReadings[registerNumber].CloseRequestPending = false;
                        _registerReadings[registerNumber].IsOpen = false;
                        // Snapshot of the gross reading at close; EndDelivery later zeroes it.
                        _registerReadings[registerNumber].GrossReadingOnLastClose = _registerReadings[registerNumber].GrossReading;
                        _registerReadings[registerNumber].LastTimeOpened = null;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // For an already-closed register, the nozzle flag still drops (which stops
                    // open-time accumulation), the callback runs, and MeterOpenChangedEvent is
                    // published with reason User so listeners can resync.
                    IsNozzleOpen = false;
                
                    // Already closed
                    if (callback != null)
                        await callback();
                    OnMeterRunningChanged(registerNumber, MeterOpenChangedReason.User);

                }
                return true;
			}
			else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        public async Task<bool> EndDelivery(byte registerNumber, Func<DeviceSaleInfo, Task> callback = null)
        {
            // No-flow timing is reset before the connection check, so the reset happens even when
            // the method then throws for a disconnected service.
            _noflowStopwatch.Stop();
            _noflowStopwatch.Reset();
            ThrowIfNotConnected();
            using (new StopwatchTest($"MockMeterService::EndDelivery (registerNumber='{registerNumber}')"))
            {
                // Simulate operation taking 2 seconds
                await Task.Delay(2000); 
                // Two separate simulated calls, one for status and one for the end command; either
                // can fail independently at the configured error rate, and each failure throws
                // with a disconnect prompt.
                var response = this.SimulateApiCall(-1);
                // Get status of r to see if it's delivering or in a fault condition
                if (response.Success == false)
                {
                    throw new MeterException($"Error getting status for register '{registerNumber}'", promptUserForDisconnection: true);
                }

                response = this.SimulateApiCall(-1);
                if (response.Success == false)
                {
                    throw new MeterException($"Error issuing 'end' command to register, rc = {"API Error"}.", promptUserForDisconnection: true);
                }
                // Stops open-time accumulation before the sale is recorded.
                this.IsNozzleOpen = false;

                // Fake a sale.
                var saleNumber = DateTime.Now.ToString("yyMMddHHmm");
                // The sale number is the local time formatted to ten digits (two each for year,
                // month, day, hour and minute), so two sales ending in the same minute share a
                // number. Sale quantity is the whole gross reading, not gross minus the
                // checkpoint.
                var delivery = new DeviceSaleInfo()
                {
                    RegisterNumber = registerNumber,
                    Name = _registerReadings[registerNumber].Name,
                    SaleNumber = saleNumber,
                    SaleQuantity = _registerReadings[registerNumber].GrossReading,
                    TicketString = new List<string>(new[] { $"Sale Number: {saleNumber}", $"Quantity: {_registerReadings[registerNumber].GrossReading:F2}", $"Register: {_registerReadings[registerNumber].Name}" })
                };


                // With the open timer reset, the next delivery's gross starts from its checkpoint,
                // which is zeroed below.
                _nozzleOpenTimer.Reset();

                // Clear local references for end-of-delivery 
                _registerReadings[registerNumber].ActiveDelivery = false;
                _registerReadings[registerNumber].LastCheckpointReading = decimal.Zero;
                _registerReadings[registerNumber].GrossReading = decimal.Zero;
                _registerReadings[registerNumber].GrossReadingOnLastClose = decimal.Zero;
                _registerReadings[registerNumber].Preset = decimal.Zero;
                _registerReadings[registerNumber].CloseRequestPending = false;
                _registerReadings[registerNumber].OpenRequestPending = false;
                _registerReadings[registerNumber].IsOpen = false;
                _registerReadings[registerNumber].Callback = null;
                _registerReadings[registerNumber].LastTimeOpened = null;
                _registerReadings[registerNumber].CurrentProduct = null;
                _registerReadings[registerNumber].Calibration = null;
                // All other register state is cleared, but the sale is kept so GetLastSaleInfo can
                // return it until the next EndDelivery overwrites it.
                _registerReadings[registerNumber].LastSaleInfo = delivery;

                if (callback != null) 
                    await callback(delivery);
                return true;
            }
        }

        public async Task<bool> ShiftPrint(byte registerNumber)
        {
            ThrowIfNotConnected();

			// A register that exists but has an active delivery also lands in the else branch and
			// gets the same message.
			if (_registerReadings.ContainsKey(registerNumber) && _registerReadings[registerNumber].ActiveDelivery == false)
			{
				await Task.Delay(100); 

                var response = this.SimulateApiCall(-1);

				if (response.Success == false)
				{
					this.LastError = "API Error";
					throw new MeterException($"Error performing SHIFT function for register '{registerNumber}'", promptUserForDisconnection: true);
				}
				else
					return true;
			}
			else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        public async Task<bool> UserPrint(byte registerNumber, string messageToPrint)
        {
            ThrowIfNotConnected();

			if (_registerReadings.ContainsKey(registerNumber) && _registerReadings[registerNumber].ActiveDelivery == false)
			{
				// Starts an empty task only to yield before the simulated call.
				await Task.Factory.StartNew(() => { });

                var response = this.SimulateApiCall(-1);
                if (response.Success == false)
                {
                    this.LastError = "API Error";
                    throw new MeterException($"Error printing user string on printer attached to register '{(byte)1}': {"Error"}", promptUserForDisconnection: true);
                }
                else
                    return true;
            }
            else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        /// <summary>
        /// Starts a new delivery on the same register without a simulated call, and without
        /// ThrowIfNotConnected. It moves the checkpoint up to the current gross, so the delivery
        /// total restarts at zero while gross keeps counting; gross 40 gives checkpoint 40 and
        /// delivery total 0.
        /// </summary>
        public void ResetForNextDelivery(byte registerNumber)
        {
            if (_registerReadings.ContainsKey(registerNumber))
            {
                _registerReadings[registerNumber].Preset = decimal.Zero;
                _registerReadings[registerNumber].LastCheckpointReading = _registerReadings[registerNumber].GrossReading;

                if (this.IsNozzleOpen)
                {
                    this.IsNozzleOpen = false;
                }

                if (_nozzleOpenTimer.IsRunning)
                {
                    _nozzleOpenTimer.Stop();
                }
                // Clearing the accumulated open time makes the next gross come from the new
                // checkpoint alone.
                _nozzleOpenTimer.Reset();
            }
            else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        public async Task<decimal> GetCurrentDeliveryTotal(byte registerNumber)
        {
            ThrowIfNotConnected();

			if (_registerReadings.ContainsKey(registerNumber))
			{
                // The reading is refreshed first, with the no-flow check off, so the total
                // includes flow since the last call and each call takes at least the 350 ms
                // simulated delay.
                await UpdateGrossReading(registerNumber, false);
				return GetCurrentDeliveryTotalCore(registerNumber);
			}
			else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }
        private decimal GetCurrentDeliveryTotalCore(byte registerNumber)
        {
            // For example, gross 55 with checkpoint 40 gives 15.
            return _registerReadings[registerNumber].GrossReading - _registerReadings[registerNumber].LastCheckpointReading;
        }

        public async Task<decimal> GetCurrentGrossTotal(byte registerNumber)
        {
            ThrowIfNotConnected();

			if (_registerReadings.ContainsKey(registerNumber))
			{
                await UpdateGrossReading(registerNumber, false);
                return GetCurrentGrossTotalCore(registerNumber);
            }
			else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        private decimal GetCurrentGrossTotalCore(byte registerNumber)
        {
            return _registerReadings[registerNumber].GrossReading;
        }

        public async Task<DeviceDeliveryInfo> GetCurrentDeliveryInfo(byte registerNumber, bool checkNoFlow = false)
        {
            ThrowIfNotConnected();

            if (_registerReadings.ContainsKey(registerNumber))
            {
                // Only this path passes checkNoFlow through, so no-flow detection runs only when
                // callers poll here with it set.
                await UpdateGrossReading(registerNumber, checkNoFlow);

                var totals = new DeviceDeliveryInfo
                {
                    RegisterNumber = registerNumber,
                    GrossTotal = GetCurrentGrossTotalCore(registerNumber),
                    DeliveryTotal = GetCurrentDeliveryTotalCore(registerNumber)
                };
                // Each call publishes MeterReadingChangedEvent carrying the same totals it
                // returns.
                OnMeterReadingChanged(totals);
                return totals;
            }
            else
            {
                throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
            }
        }

        public async Task<Tuple<decimal?, bool>> GetTotalizerValue(byte registerNumber, bool useAllProducts = false)
        {
            ThrowIfNotConnected();
            // The simulated call only sets the error flag in Item2; the totalizer value is
            // returned either way.
            var apiResult = SimulateApiCall();
            bool iserror = apiResult.Success == false;
            using (new StopwatchTest($"MockMeterService::GetTotalizerValue (registerNumber='{registerNumber}')"))
            {
                return new Tuple<decimal?, bool>(await Task.Run(() =>
                {
                    decimal totalizer;
                    // A register with no saved totalizer starts at 100.
                    if (!GetTotalizersFromSettings().TryGetValue(registerNumber, out totalizer))
                    {
                        totalizer = 100m;
                    }
                    // Math.Round with one digit uses the default midpoint rule (round to even), so
                    // 12.25 becomes 12.2 and 12.35 becomes 12.4.
                    return (decimal?)Math.Round(totalizer, 1);
                }), iserror);
            }
        }

        public Task SetPresetAmount(byte registerNumber, decimal amt)
        {
            // The connection and register checks run inside the task, so their MeterException
            // surfaces when the returned task is awaited, not at the call.
            return Task.Run(() =>
            {
                ThrowIfNotConnected();

				if (_registerReadings.ContainsKey(registerNumber))
				{
					_registerReadings[registerNumber].Preset = amt;
				}
				else
				{
					throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
				}
            });
        }

        public bool IsMeterOpen(byte registerNumber)
        {
            ThrowIfNotConnected();

			if (_registerReadings.ContainsKey(registerNumber))
			{
				return _registerReadings[registerNumber].IsOpen;
			}
			else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        public bool IsRequestPending(byte registerNumber)
        {
            ThrowIfNotConnected();

			if (_registerReadings.ContainsKey(registerNumber))
			{
				// Either an open or a close pending counts.
				return _registerReadings[registerNumber].OpenRequestPending || _registerReadings[registerNumber].CloseRequestPending;
			}
			else
			{
				throw new MeterException($"Register '{registerNumber}' is no longer in the _registerReadings dictionary", promptUserForDisconnection: true);
			}
        }

        public void Dispose()
        {
            if (IsConnected)
            {
                // A forced disconnect skips the open-register check and closes any open register
                // with reason Disposal. Wait blocks the calling thread until it finishes,
                // including the one-second simulated delay.
                Task.Run(async () => await Disconnect(forceDisconnection: true, MeterDisconnectionReason.Disposal)).Wait();
            }
            
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            // Spins for at most _DISPOSE_TIMEOUT milliseconds while _worker reports Running; a
            // null _worker ends the loop at once.
            while ((_worker?.Status == TaskStatus.Running) && stopWatch.ElapsedMilliseconds <= _DISPOSE_TIMEOUT)
            {
            }
        }



#endregion

#region Private Types

        /// <summary>
        /// Per-register simulation state: gross and checkpoint readings give the delivery total,
        /// the pending flags track commands in flight, and LastSaleInfo survives the reset done by
        /// EndDelivery.
        /// </summary>
        private class RegisterStatusInfo
        {
            public string Name { get; set; }
            public bool IsOpen { get; set; }
            /// <summary>
            /// Baseline for the current delivery. Delivery total is GrossReading minus this value,
            /// and UpdateGrossReading adds open time on top of it.
            /// </summary>
            public decimal LastCheckpointReading { get; set; }
            public decimal GrossReading { get; set; }
            public bool OpenRequestPending { get; set; }
            public bool CloseRequestPending { get; set; }
            /// <summary>
            /// Zero means no preset; a positive value caps GrossReading and triggers an automatic
            /// close.
            /// </summary>
            public decimal Preset { get; set; }
            public byte TicketRequired { get; set; }
            public byte? Calibration { get; set; }
            public string CurrentProduct { get; set; }
            public DateTime? LastTimeOpened { get; set; }
            public decimal GrossReadingOnLastClose { get; set; }
            public DeviceSaleInfo LastSaleInfo { get; set; }
            public bool ActiveDelivery { get; set; }
        public RegisterStatusInfo()
        {
            Calibration = null;
        }
        public Action Callback { get; set; }
        }

#endregion



        public void ShowManualReadingMsg()
        {
            // Publishes a fixed reminder through ManualReadingEvent; no meter state changes.
            eventAggregator.GetEvent<ManualReadingEvent>().Publish("Make sure you remember to complete your delivery manually");
        }

        #region Private Methods

        private void SetIsConnected(bool connected)
        {
            _isConnected = connected;
        }

        /// <summary>
        /// Reads the register's IsOpen at publish time and reports false for a number no longer in
        /// the dictionary. A failure while publishing is stored in LastError instead of
        /// propagating.
        /// </summary>
        private void OnMeterRunningChanged(byte register, MeterOpenChangedReason reason)
        {
            try
            {
                bool isOpen;
                RegisterStatusInfo reg = null;
                if (_registerReadings.TryGetValue(register, out reg))
                {
                    isOpen = reg.IsOpen;
                }
                else
                {
                    isOpen = false;
                }
                eventAggregator.GetEvent<MeterOpenChangedEvent>().Publish(new MeterOpenChangedInfo()
                {
                    Register = register,
                    Open = isOpen,
                    Reason = reason
                });
            }
            catch (Exception ex)
            {
                LastError = ex.Message;  
            }
        }

        /// <summary>
        /// Publishing failures are stored in LastError so that a reading call does not fail because
        /// of a subscriber.
        /// </summary>
        private void OnMeterReadingChanged(DeviceDeliveryInfo meterReading)
        {
            try
            {
                eventAggregator.GetEvent<MeterReadingChangedEvent>().Publish(meterReading);
            }
            catch (Exception ex)
            {
                this.LastError = ex.Message;
            }
        }

        /// <summary>
        /// LastError is set even with no subscribers, in which case the result is false. Handlers
        /// receive the same args object, so a handler that sets TryAgain changes the returned
        /// value. With promptUserForDisconnection, the message gains two line breaks and a question
        /// about manual mode.
        /// </summary>
        private bool OnMeterError(string error, bool promptUserForDisconnection)
        {
            LastError = error;

            bool tryAgain = false;

            if (MeterError != null)
            {
                string msg = error;
                if (promptUserForDisconnection)
                {
                    msg += Environment.NewLine + Environment.NewLine + "Do you want to switch to manual mode?";
                }

                var args = new MeterErrorArgs()
                {
                    Msg = msg,
                    TryAgain = false,
                    PromptUserForDisconnection = promptUserForDisconnection
                };

                MeterError(this, new DataEventArgs<MeterErrorArgs>(args));

                tryAgain = args.TryAgain;
            }

            return tryAgain;
        }

        private async Task<bool> TryOpenRegister(byte register, Func<Task> callback)
        {

            // Reset so that a new open does not inherit elapsed time from an earlier stall.
            _noflowStopwatch.Stop();
            _noflowStopwatch.Reset();

            // The callback runs only after the simulated start succeeds, and before OpenRegister
            // updates the register's state.
            if (await IssueCmd(MeterCmd.Start, register))
            {
                if (callback != null) await callback();
                return true;
            }
            else
            {
                LastError = $"Could not open the register with ID '{register}'";
                return false;
            }
        }

       
        private async Task<bool> TryCloseRegister(byte register, Func<Task> callback)
        {
            _noflowStopwatch.Stop();
            _noflowStopwatch.Reset();
            // Nozzle-open time stops before the command, even if the command then fails.
            IsNozzleOpen = false;
            if (await IssueCmd(MeterCmd.Stop, register))
            {
                if (callback != null) await callback();
                return true;
            }
            else
            {
                // Unlike opening, a failed close throws rather than returning false.
                throw new MeterException($"Could not close the register with ID '{register}'", promptUserForDisconnection: true); 
            }
        }

        /// <summary>
        /// Both commands behave the same way: two seconds of delay, then one simulated call. The
        /// default of -1 means the constructor's error frequency, and any other command value
        /// returns false.
        /// </summary>
        private async Task<bool> IssueCmd(MeterCmd cmd, byte register, int errFrequency = -1)
        {
            var bRes = false;
            switch (cmd)
            {
                case MeterCmd.Start:
                    // Addd a 2 sec wait
                    await Task.Delay(2000); //  delay to simulate api call

                    var result = SimulateApiCall(errFrequency);
                    bRes = result.Success;
                    break;
                case MeterCmd.Stop:  // close
                    // Addd a 2 sec wait
                    await Task.Delay(2000); // delay to simulate api call
                    result = SimulateApiCall(errFrequency);
                    bRes = result.Success;
                    break;
            }
            return bRes;

        }

        /// <summary>
        /// Reads the register count from the "MockMeterController" share. When that count differs
        /// from the current one, or clear is true, the dictionary is emptied and rebuilt; otherwise
        /// existing register state is kept across reconnects.
        /// </summary>
        private void LoadRegisters(bool clear = false)
        {
            int registerCount = Preferences.Get(Settings.MockMeterCountKey, Settings.MockMeterCountDefault, "MockMeterController");
            // Key changed, clear dictionary
            if (clear || registerCount != _registerReadings.Count)
            {
 
                _registerReadings.Clear();
            }
            // If we've recently cleared, or no existing registers
            if (_registerReadings.Count == 0)
            {
                // For example, a count of 3 builds registers 1, 2 and 3 named "test 1" to "test
                // 3", all closed with calibration 1; a count of 0 leaves the dictionary empty.
                for (byte i = 1; i <= registerCount; i++)
                {
                    _registerReadings.Add(i, new RegisterStatusInfo()
                    {
                        Name = $"test {i}",
                        IsOpen = false,
                        Calibration = 1,
                        CurrentProduct = "Mock Product 1"
                    });
                }
            }
        }

        /// <summary>
        /// Guard used by most public register operations; ResetForNextDelivery, UpdateGrossReading
        /// and GetLastSaleInfo do not call it.
        /// </summary>
        private void ThrowIfNotConnected()
        {
            if (!_isConnected)
                throw new MeterException("Meter not connected.", promptUserForDisconnection: true);
        }

        /// <summary>
        /// Calls GetRegisterStatusCore up to attemptsAllowed times and stops at the first non-null
        /// status; since the core always builds a status, one call returns.
        /// </summary>
        private async Task<RegisterStatus> TryGetRegisterStatus(byte registerNumber, int attemptsAllowed)
        {
            Tuple<RegisterStatus, byte> status = null;
            var attempts = 0;
            while (true)
            {
                if (attempts >= attemptsAllowed)
                {
                    break;
                }

                status = await GetRegisterStatusCore(registerNumber);
                if (status.Item1 != null)
                    break;
                attempts++;
            }

            return status.Item1;
        }

        /// <summary>
        /// Stores the preset directly with no simulated failure, so the result is always Success.
        /// </summary>
        private ApplyPresetResult ApplyPresetToMeter(byte registerNumber, decimal preset)
        {
            using (new StopwatchTest($"HttpMeterService::ApplyPresetToMeter (registerNumber='{registerNumber}', preset='{preset}')"))
            {
                _registerReadings[registerNumber].Preset = preset;
                return ApplyPresetResult.Success;
            }
        }

        private string BuildErrorMessage(short deliveryStatus)
        {
            // BitConverter returns the two bytes in the machine's byte order, and BitArray numbers
            // bits from the least significant bit of the first byte. On a little-endian device,
            // index n therefore matches value bit n, and 0x0003 sets bits 0 and 1.
            var statusbits = new BitArray(BitConverter.GetBytes(deliveryStatus));

            // Messages for every set bit are appended in bit order with no separator, so 0x0003
            // yields the code-space message followed directly by the temperature-probe message.
            var msg = string.Empty;

            // Codespace corrupted
            if (statusbits[0] == true)
                msg += "The code space of the LCR has been corrupted.  You will need to reflash the unit.";

            // Temperature probe returned an error
            if (statusbits[1] == true)
                msg += "The temperature probe returned an error.  Call service. Switching to manual mode.";

            // Watchdog error
            if (statusbits[2] == true)
                msg += "A watchdog error occurred.  Call service. Switching to manual mode.";

            // VCF parameter is invalid
            if (statusbits[3] == true)
                msg += "The VCF parameter is invalid.  Check the calibration data. Switching to manual mode.";

            // Measured temperature out of range
            if (statusbits[4] == true)
                msg += "The measured temperature is out of range.  Switching to manual mode.";

            // Meter not calibrated
            if (statusbits[5] == true)
                msg += "The meter has not been calibrated.  Check the k-Factor. Switching to manual mode.";

            // Pulser error
            if (statusbits[6] == true)
                msg += "Too many pulser errors were detected.  Call service. Switching to manual mode.";

            // Power failure > 15 seconds
            if (statusbits[11] == true)
                msg += "The delivery ended due to power failure for more than 15 seconds. Switching to manual mode.";

            // Preset error
            if (statusbits[12] == true)
                msg += "An error occurred while setting up the preset. Call service. Switching to manual mode.";

            // Lappad disconnected
            if (statusbits[13] == true)
                msg += "The delivery ended due to the lap pad being disconnected during the delivery.  Reconnect the lappad and click Retry.";

            // Printer Error
            if (statusbits[14] == true)
                msg += "The printer returned an error or did not respond.  Ensure that the printer is connected, is on, and has paper, then click Retry";

            // NVRAM data corrupted.
            if (statusbits[15] == true)
                msg += "The NVRAM data has been corrupted.  Call service and perform a \"Clear All.\"";

            // Bits 7 to 10 have no message, so a status with only those bits set, such as 0x0080,
            // falls back to this generic text.
            if (string.IsNullOrEmpty(msg))
                msg = "There was a fatal error reported by the register.";

            return msg;
        }

        private async Task<bool> TryConnect(Action<MeterConnectionProgressArgs> progress, Func<string, Task> failureCallback)
        {
            // Simulate connection happening over 3 seconds
            for (int i = 0; i < 75; i += 5)
            {
                await Task.Delay(200);
                if (progress != null)
                {
                    progress(new MeterConnectionProgressArgs() { Progress = i, Status = "Connecting..." });
                }
               
            }
            // One simulated call decides the whole connection. Registers are loaded only on
            // success, so after a failure the final progress message reports the count the
            // dictionary already held.
            var willConnect = SimulateApiCall();
            if (willConnect.Success)
            {
                LoadRegisters(false);
            }
            if (progress != null)
            {
                progress(new MeterConnectionProgressArgs() { Progress = 100, Status = $"Connected, found {_registerReadings.Count} registers" });
            }

            // The failure callback is awaited before false is returned.
            if (!willConnect.Success)
                await failureCallback("Could not connect to registers");

            // These settings are written on both success and failure.
            appSettings.ObcMacAddress = "MOCKADDRESS";
            appSettings.ObcServiceVersion = AppInfo.VersionString;
            return willConnect.Success;
        
        }


        /// <summary>
        /// Simulates one reading of a register. After a 350 ms delay it recomputes gross from open
        /// time, clamps it at the preset, adds any increase to the stored totalizer, handles
        /// no-flow timing and may close the register. An unknown register number is silently
        /// ignored.
        /// </summary>
        public async Task UpdateGrossReading(byte register, bool checkNoFlow = false)
        {
            if (_registerReadings.ContainsKey(register))
            {
                var shouldClose = false;

                // Sleep to simulate API call
                await Task.Delay(350);

                var oldReading = _registerReadings[register].GrossReading;

                // For each second of open time, add 2 gal to reading
                if (IsNozzleOpen && _registerReadings[register].IsOpen)
                {
                    // Gross is recomputed from the checkpoint rather than incremented; checkpoint
                    // 40 and 7.5 s of open time give 55.
                    _registerReadings[register].GrossReading = _registerReadings[register].LastCheckpointReading + (decimal)(_nozzleOpenTimer.Elapsed.TotalSeconds * 2);
                }

                // Check to see if preset hits to close
                var preset = _registerReadings[register].Preset;
                // For example, preset 20 and a computed gross of 23.4 set gross to 20 and trigger
                // the close below.
                if (preset > decimal.Zero && _registerReadings[register].GrossReading >= preset)
                {
                    _registerReadings[register].GrossReading = preset;
                    shouldClose = true;
                }
                
                // Check for a no-flow condtion
                var deliveryTotal = _registerReadings[register].GrossReading - _registerReadings[register].LastCheckpointReading;
                
                // Only the change since this call began counts, so repeated calls add each
                // increase to the totalizer exactly once.
                var delta =  _registerReadings[register].GrossReading - oldReading;
                if (delta > 0)
                {
                    //totalizer setting add delta
                    var oldTotalizer = (await GetTotalizerValue(register)).Item1 ?? 0;
                    // For example, a stored totalizer of 100 plus a delta of 5 stores 105.
                    // GetTotalizerValue throws when disconnected, rounds to one decimal before the
                    // delta is added, and its error flag is ignored here.
                    var newTotalizer = oldTotalizer + delta;
                    SetTotalizerSettingValue(register, newTotalizer);
                    
                    
                }
                else if (checkNoFlow && deliveryTotal >= decimal.Zero && _noflowTimer > 0 && _registerReadings[register].IsOpen)
                {
                    // Timing starts on a flat reading only when the stopwatch is idle at zero.
                    // After SetNoFlow stops it with elapsed time left, it does not restart until
                    // an open, close or end of delivery resets it, so the event fires once per
                    // stall.
                    if (!_noflowStopwatch.IsRunning)
                    {
                        if (_noflowStopwatch.ElapsedMilliseconds == 0)
                        {
                            _noflowStopwatch.Restart();
                        }
                    }
                    else if (_noflowStopwatch.ElapsedMilliseconds > _noflowTimer * 1000)
                    {
                        // For example, with _noflowTimer at 30, the event fires on the first flat
                        // reading taken more than 30000 ms after timing began.
                        SetNoFlow();
                    }
                }

                // The automatic close goes through CloseRegister, so it needs a live connection
                // and takes the two-second simulated stop.
                if (shouldClose == true)
                {
                    // Auto close?
                    await CloseRegister(register);
                }
            }
        }

        public async Task<Tuple<decimal?, bool>> GetShiftTotal(byte registerNumber, byte calibration = 0xff)
        {
            // calibration is not used; the shift total is the same totalizer value and error flag.
            return await GetTotalizerValue(registerNumber);
        }

        private void SetTotalizerSettingValue(byte register, decimal totalizerValue)
        {
            // Read-modify-write of the whole JSON dictionary in the "MockMeterController" share;
            // entries for other registers are kept.
            var totalizers = GetTotalizersFromSettings();
            totalizers[register] = totalizerValue;
            Preferences.Set(Settings.SettingsKey, JsonConvert.SerializeObject(totalizers), "MockMeterController");
        }

        private Dictionary<byte, decimal> GetTotalizersFromSettings()
        {
            // Blank text, or JSON that fails to parse, gives an empty dictionary, so every
            // register then reads the default totalizer of 100.
            var saved = Preferences.Get(Settings.SettingsKey, Settings.SettingsDefault, "MockMeterController");
            if (string.IsNullOrWhiteSpace(saved))
                return new Dictionary<byte, decimal>();
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<byte, decimal>>(saved);
            }
            catch
            {
                return new Dictionary<byte, decimal>();
            }
        }

        private ApiResponse SimulateApiCall(int frequency = -1)
        {
            if (frequency == -1)
            {
                frequency = _errFrequency;
            }

            // Next(100) returns 0 to 99, so the failure chance equals frequency percent; a
            // negative frequency other than -1 never fails.
            if (_rnd.Next(100)<frequency)
            {
                return new ApiResponse(false);
            }
            return new ApiResponse(true);
        }

        #endregion

        public Task<DeviceSaleInfo> GetLastSaleInfo(byte registerNumber)
        {
            // Null until the register's first EndDelivery; an unknown number throws
            // KeyNotFoundException from the indexer.
            return Task.FromResult(_registerReadings[registerNumber].LastSaleInfo);
        }

        public void SetNoFlow()
        {
            // Stopping without Reset leaves elapsed time non-zero, which keeps UpdateGrossReading
            // from restarting the no-flow timing.
            _noflowStopwatch.Stop();
            eventAggregator.GetEvent<NoFlowEvent>().Publish();
        }
    }
}
