/*
 * Talks to a meter controller over HTTP at a configurable address and exposes register-level
 * operations: connecting to the LCR network, opening and closing registers, ending deliveries,
 * reading gross and totalizer values, setting presets and printing. Every network call goes
 * through PostAsync or GetAsync, which retry on 404, timeout or exception. GetResponseObject turns
 * replies into objects and GetResponseErrorString turns failed replies into text. Connect fills
 * _registerReadings from the controller's connect reply, and most register methods require the
 * register number to be a key there, so Connect must succeed first. State changes reach the rest
 * of the app through Prism events, and LastError carries the latest failure text.
 */
using obbeRa.Components;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using LiquidControls.LCP02CE;
using MeterService;
using MeterService.Models;
using MeterService.Models.Events;
using MeterService.Models.Exceptions;
using MeterService.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static MeterService.Resources.AppResources;

namespace solneRen.Mobile.LCMeterService.Http
{
    /// <summary>
    /// Keeps one HttpClient and one cache of register state per instance; no method here takes a
    /// lock, and the shared no-flow stopwatch and register cache are read and written by many of
    /// them.
    /// </summary>
    public class MeterService : IMeterService, IDisposable
    {

        #region Constants

        private const uint LCR_VERSION = 256;
        /// <summary>
        /// Mask of bits 0 to 6 and 11 to 15 of a status's DeliveryStatus; any set bit in it makes
        /// the start, stop and end confirmations fail. Worked: 0x0001 or 0x8000 ANDed with the mask
        /// is non-zero, so fatal, while 0x0080 (bit 7) or 0x0100 (bit 8) ANDs to zero and passes.
        /// </summary>
        private const int DELIVERY_FATAL_ERRORS = (1 << 0) | (1 << 1) | (1 << 2) | (1 << 3) | (1 << 4) | (1 << 5) | (1 << 6) | (1 << 11) | (1 << 12) | (1 << 13) | (1 << 14) | (1 << 15);

        private const int NSP_NEW_FUNCTIONS = 0x0202;
        /// <summary>
        /// Number of status reads allowed by EndDelivery, TryCloseRegister and SetPresetAmount, and
        /// passed on to the end and stop confirmation loops.
        /// </summary>
        private const int NUM_STATUS_CHECKS = 2;

        /// <summary>
        /// Milliseconds Dispose waits for _worker; TryConnect also passes it to the reachability
        /// check.
        /// </summary>
        private const int _DISPOSE_TIMEOUT = 5000;
        /// <summary>
        /// Default attempt count for PostAsync when the caller gives no retries; GetAsync uses its
        /// own fixed count of three.
        /// </summary>
        private const int MAX_RETRIES = 3;
        #endregion

        #region Fields

        private IInstrumentation _instruments;
        private bool _isConnected;
        private Task _worker;
        private HttpClient _client;
        private readonly IEventAggregator eventAggregator;
        private readonly IAppSettings settings;
        private string _meterIPAddress;
        /// <summary>
        /// Cache of per-register state keyed by register number. TryConnect replaces it with the
        /// controller's connect reply and a successful disconnect clears it. Between those, it
        /// holds the open flags, pending flags, preset, gross and checkpoint readings that most
        /// methods here read and update.
        /// </summary>
        private Dictionary<byte, RegisterStatusInfo> _registerReadings = new Dictionary<byte, RegisterStatusInfo>();
        private string _additionalDiagnosticsInfo = string.Empty;
        private SubscriptionToken settingsChangedToken, languageChangedToken;
        /// <summary>
        /// True only while the private Disconnect runs; its finally block resets it even when the
        /// disconnect fails.
        /// </summary>
        private bool _disconnecting = false;
        private int? _port;
        private readonly IPlatformSpecific platform;
        /// <summary>
        /// No-flow limit in seconds read from preferences; UpdateGrossReading multiplies it by 1000
        /// to compare with _noflowStopwatch, and a value of 0 turns the no-flow check off.
        /// </summary>
        private int _noflowTimer = 0;
        /// <summary>
        /// Reason recorded by the last disconnect attempt; Connect sets it back to null.
        /// </summary>
        private MeterDisconnectionReason? _disconnectionReason = null;
        /// <summary>
        /// One stopwatch shared by all registers. UpdateGrossReading starts it on an unchanged
        /// reading. A changed reading, an open, a close or an end delivery stops and resets it.
        /// </summary>
        Stopwatch _noflowStopwatch = new Stopwatch();

        #endregion

        #region Constructor/Destructor/Dispose

        /// <summary>
        /// Subscribes to setting and language changes before building the first client, so a later
        /// change of the meter address rebuilds the client and a new no-flow value is picked up
        /// without restarting. The tokens are kept so Dispose can unsubscribe.
        /// </summary>
        public MeterService(IInstrumentation instrumentation, IEventAggregator eventAggregator, IAppSettings settings, IPlatformSpecific platform)
        {
            this.eventAggregator = eventAggregator;
            this.settings = settings;
            this.platform = platform;
            _instruments = instrumentation;
            LastError = string.Empty;

            settingsChangedToken = eventAggregator.GetEvent<SettingChangedEvent>().Subscribe((obj) =>
            {
                // Only these two setting keys are acted on; a rebuilt client is used from the next
                // request on.
                if (obj.SettingKey == "meter_url_key")
                {
                    BuildMeterConnectionClient();
                }
                else if (obj.SettingKey == "no_flow_timer")
                {
                    _noflowTimer = Preferences.Get("no_flow_timer", 0, "MeterController");
                }
            });
            languageChangedToken = eventAggregator.GetEvent<LanguageChangedEvent>().Subscribe((obj) =>
            {
                // Sets the culture for AppResources, which decides the language of every status
                // and error string formatted afterwards.
                AppResources.Culture = obj;
            });

            // Both preferences live in the MeterController store; a missing no_flow_timer gives 0,
            // which disables the no-flow check.
            _noflowTimer = Preferences.Get("no_flow_timer", 0, "MeterController");

            BuildMeterConnectionClient();
        }

        /// <summary>
        /// Builds the HttpClient for the given address or, when none is given, for the stored
        /// meter_url_key. An entry with no colon gets ':9000' appended, while one that already
        /// names a port is used as is. An address starting with MOCK, in any case, leaves the
        /// current client in place. A Uri that cannot be built also keeps the old client and
        /// records the message in LastError.
        /// </summary>
        private void BuildMeterConnectionClient(string meterIpAddress = null)
        {
            _meterIPAddress = meterIpAddress ?? Preferences.Get("meter_url_key", "", "MeterController");
            if (!_meterIPAddress.Contains(":"))
                _meterIPAddress += ":9000";
            // The previous client is held so the catch can put it back; relative paths given
            // later, such as 'meters/ping', resolve against the base address ending in lcr.http/.
            var oldClient = _client;
            if (!string.IsNullOrWhiteSpace(_meterIPAddress) && !_meterIPAddress.StartsWith("MOCK", StringComparison.CurrentCultureIgnoreCase))
                try
                {
                    // The client timeout is 600 seconds; PostAsync and GetAsync also give each
                    // request its own cancellation token of at least 10 seconds, and whichever
                    // runs out first ends the request.
                    _client = new HttpClient() { BaseAddress = new Uri($"http://{_meterIPAddress.Trim()}/lcr.http/"), Timeout = TimeSpan.FromSeconds(600) };
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    _client = oldClient;
                    _instruments.Verbose($"Error changing meter url: {ex}");
                }
        }
        /// <summary>
        /// Dispose the MeterService.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing first means setting changes during shutdown no longer rebuild the
            // client.
            eventAggregator.GetEvent<SettingChangedEvent>().Unsubscribe(settingsChangedToken);
            eventAggregator.GetEvent<LanguageChangedEvent>().Unsubscribe(languageChangedToken);

            // A connected service is force-disconnected, which skips the open-register check.
            // Dispose blocks until that attempt finishes, and a failed attempt is recorded only in
            // LastError.
            if (_isConnected)
            {
                Task.Run(async () => await Disconnect(forceDisconnection: true, MeterDisconnectionReason.Disposal)).Wait();
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Spins without sleeping while _worker reports Running, for at most _DISPOSE_TIMEOUT
            // (5000) ms; a null _worker ends the loop at once.
            while (this._worker?.Status == TaskStatus.Running && sw.ElapsedMilliseconds <= _DISPOSE_TIMEOUT)
            {

            }
            _client?.Dispose();
        }

        #endregion

        #region Properties

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        public bool IsDisconnecting
        {
            get { return _disconnecting; }
        }

        public string AdditionalInfo
        {
            get { return _additionalDiagnosticsInfo; }
        }

        public string ServiceName
        {
            get { return "LCR Http Meter"; }
        }

        /// <summary>
        /// Holds the message of the most recent failure. Many methods set it and none clears it
        /// after a success, so read it right after a call reports failure.
        /// </summary>
        public string LastError { get; private set; }

        /// <summary>
        /// Always reports true and ignores assignments.
        /// </summary>
        public bool IsNozzleOpen
        {
            get { return true; }
            set { }
        }

        public MeterDisconnectionReason? DisconnectionReason
        {
            get { return _disconnectionReason; }
        }

        /// <summary>
        /// Raised only from OnMeterError, which GetRegisterInfo and TryOpenRegister call; handlers
        /// run synchronously on the caller's thread.
        /// </summary>
        public event EventHandler<DataEventArgs<MeterErrorArgs>> MeterError;

        #endregion

        #region Mtehods

        /// <summary>
        /// Returns true without doing any work.
        /// </summary>
        public bool InitSettingsIfNecessary()
        {
            return true;
        }
        /// <summary>
        /// Sends a GET to meters/ping, with GetAsync's retries, and returns whether the reply had a
        /// success status. A failed status and an exception both leave the not-reachable message
        /// with the meter address in LastError. Exceptions are logged and never rethrown.
        /// </summary>
        public async Task<bool> Ping()
        {
            try
            {
                var response = await GetAsync("meters/ping");
                if (!response.IsSuccessStatusCode)
                    LastError = string.Format(AppResources.OBCNotReachableFormat, _meterIPAddress);
                return response.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                _instruments.Verbose($"Error attempting to execute MeterService.Ping: {e}");
                LastError = string.Format(AppResources.OBCNotReachableFormat, _meterIPAddress);
                return false;
            }
        }

        /// <summary>
        /// Starts a Trip, and transmits associated trip data to the meters as appropriate.
        /// </summary>
        /// <param name="tripCode">The unique trip identifier.</param>
        /// <param name="tripRefId">The unique guid for the trip</param>
        /// <param name="truckNumber">The unique truck identifier.</param>
        /// <param name="meterCount">The number of meters on the truck.</param>
        /// <param name="useNet">A value indicating whether to use net units on the LCP02 meters as opposed to gross.</param>
        /// <param name="useAllCalibrations">A value indicating whether to transmit all calibration information for the
        ///  product(s) being loaded.  <remarks>The term 'all' refers to all calibrations that apply to product slots being
        ///  transmitted.</remarks></param>
        public async Task<Dictionary<string, List<DeviceSaleInfoAudit>>> StartTrip(string tripCode, Guid tripRefId, string truckNumber, int? meterCount, bool? useNet, bool? useAllCalibrations)
        {
            using (new StopwatchTest($"HttpMeterService::StartTrip"))
            {
                Dictionary<string, List<DeviceSaleInfoAudit>> result = null;

                // NOTE: We use default parameter values to tell the LCR to establish all defaults.
                var startTripRequestBody = new StartTripModel
                {
                    tripCode = tripCode,
                    tripRefId = tripRefId,
                    truckNumber = truckNumber,
                    registerCount = meterCount,
                    useNet = useNet,
                    useAllCalibrations = useAllCalibrations
                };
                var response = await PostAsync("auditing/starttrip", new StringContent(JsonConvert.SerializeObject(startTripRequestBody), Encoding.UTF8, "application/json"));
                // A 404 is accepted and returns null, so a controller without the auditing
                // endpoint does not stop the trip. PostAsync has already retried that 404 before
                // it gets here. Any other failure is logged with the trip id and thrown as a plain
                // Exception carrying the reason phrase.
                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode != HttpStatusCode.NotFound)  // for backwards compatibility
                    {
                        _instruments.Info("Could not send 'starttrip' audit message to truck: " + response.ReasonPhrase, "METER_ACTION", tripRefId, "TripEntity");
                        throw new Exception(response.ReasonPhrase ?? "");
                    }
                }
                else
                {
                    // A success body that does not parse gives null, so the caller gets null both
                    // for a 404 and for an unreadable success.
                    try
                    {
                        result = GetResponseObject<Dictionary<string, List<DeviceSaleInfoAudit>>>(response);

                    }
                    catch (Exception)
                    { //do nothing
                        result = null;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Ends a Trip, and transmits associated trip-end data to the meters as appropriate.
        /// </summary>
        /// <param name="tripCode">The unique trip identifier.</param>
        /// <param name="tripRefId">The unique guid for the trip</param>
        public async Task<Dictionary<string, List<DeviceSaleInfoAudit>>> EndTrip(string tripCode, Guid tripRefId)
        {
            // Mirrors StartTrip: the trip code goes in the path with an empty body, a 404 yields
            // null, and any other failure is logged and thrown.
            using (new StopwatchTest($"HttpMeterService::EndTrip"))
            {
                Dictionary<string, List<DeviceSaleInfoAudit>> result = null;

                var response = await PostAsync($"auditing/endtrip/{tripCode}", new StringContent(""));
                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode != HttpStatusCode.NotFound)  // for backwards compatibility
                    {
                        _instruments.Info("Could not send 'endtrip' audit message to truck: " + response.ReasonPhrase, "METER_ACTION", tripRefId, "TripEntity");
                        throw new Exception(response.ReasonPhrase ?? "");
                    }
                }
                else
                {
                    try
                    {
                        result = GetResponseObject<Dictionary<string, List<DeviceSaleInfoAudit>>>(response);

                    }
                    catch (Exception)
                    { //do nothing
                        result = null;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Asynchronously connect the meter service.  When the connection is attempted, you may supply a callback
        /// that'll be called on successful connection or failed connection.
        /// </summary>
        /// <param name="connectSuccessCallback"></param>
        /// <param name="connectFailureCallback"></param>
        /// <param name="registerCount"></param>
        /// <param name="forceRefresh"></param>
        public async Task<MeterConnectionResults> Connect(Func<Task> connectSuccessCallback, Func<string, Task> connectFailureCallback, Action<MeterConnectionProgressArgs> connectProgressCallback = null, int? registerCount = null, bool forceRefresh = false)
        {
            // Clearing the reason first means DisconnectionReason reads null for the whole life of
            // a new connection.
            _disconnectionReason = null;

            bool success = false;
            // When already connected, this default result is returned unchanged, since no
            // connection checks are run.
            var connectStatusMessage = new MeterConnectionResults(AppResources.Culture);
            //only connect if currently not connected
            if (!IsConnected)
            {
                using (new StopwatchTest($"HttpMeterService::Connect"))
                {
                    // TryConnect reports each failure through connectFailureCallback itself; here
                    // only the IsConnected of its result decides whether the service marks itself
                    // connected.
                    var results = await TryConnect(registerCount, forceRefresh, connectProgressCallback, connectFailureCallback);
                    success = results.IsConnected;
                    connectStatusMessage = results;
                }
                if (success)
                {
                    // The flag is set before the success callback, so IsConnected already reads
                    // true inside the callback and for subscribers of MeterConnectedEvent, which
                    // is published last.
                    SetIsConnected(true);

                    if (connectSuccessCallback != null)
                        await connectSuccessCallback.Invoke();

                    eventAggregator.GetEvent<MeterConnectedEvent>().Publish();
                }
            }
            else
            {
                // An existing connection counts as success: the callback runs again but no
                // connected event is published.
                success = true;
                if (connectSuccessCallback != null)
                    await connectSuccessCallback.Invoke();
            }

            return connectStatusMessage;
        }

        /// <summary>
        /// Unconditionally asynchronously disconnect the meter service, or optionally ask for confirmation.
        /// </summary>
        /// <param name="disconnectSuccessCallback">Method to call when disconnect is successful</param>
        /// <param name="disconnectFailureCallback">Method to call when disconnect fails. Is passed an error message.</param>
        public async Task<bool> Disconnect(Func<Task> disconnectSuccessCallback, Func<string, Task> disconnectFailureCallback)
        {
            // Runs the graceful path, which refuses to disconnect while any cached register is
            // open; the outcome is read back from _isConnected because the private Disconnect
            // returns nothing.
            await Disconnect(false, MeterDisconnectionReason.Other);

            if (!_isConnected)
            {
                if (disconnectSuccessCallback != null)
                    await disconnectSuccessCallback.Invoke();
            }
            else
            {
                // On failure the callback receives LastError, which holds either the still-open
                // message or the controller's error.
                await disconnectFailureCallback(LastError);
            }

            return !_isConnected;
        }

        /// <summary>
        /// Disconnects in three steps. Unless forced, it refuses if any register is open. It then
        /// marks every open register closed and publishes each change, and finally posts
        /// meters/disconnect. Only a success reply clears _isConnected, publishes
        /// MeterDisconnectedEvent with the reason and empties the register cache. All errors are
        /// caught into LastError, so callers learn the result from IsConnected.
        /// </summary>
        private async Task Disconnect(bool forceDisconnection, MeterDisconnectionReason reason)
        {
            using (new StopwatchTest($"HttpMeterService::Disconnect"))
            {
                _disconnecting = true;
                try
                {
                    //so let's try to shut down gracefully
                    if (!forceDisconnection)
                    {
                        //make sure you check to see if any registers are open and will be unable to close.
                        foreach (byte regNum in _registerReadings.Keys)
                        {
                            // Throwing here jumps to the outer catch, so no register state changes
                            // and no request is sent.
                            if (_registerReadings[regNum].IsOpen)
                                throw new MeterException(string.Format(AppResources.MeterStillOpenFormat, _registerReadings[regNum].Name));
                        }
                    }

                    // This closes registers only in the local cache; no stop command is sent to
                    // the meter for them.
                    foreach (byte regNum in _registerReadings.Keys)
                    {
                        if (_registerReadings[regNum].IsOpen)
                        {
                            _registerReadings[regNum].IsOpen = false;
                            OnMeterRunningChanged(regNum, MeterOpenChangedReason.Internal);
                        }
                    }

                    // The reason is stored before the request, so DisconnectionReason shows it
                    // even when the controller rejects the disconnect.
                    _disconnectionReason = reason;
                    //close socket connection
                    try
                    {
                        var resp = await PostAsync("meters/disconnect", new StringContent(""));
                        if (!resp.IsSuccessStatusCode)
                        {
                            throw new Exception(GetResponseErrorString(resp));
                        }
                        else
                        {
                            SetIsConnected(false);

                            eventAggregator.GetEvent<MeterDisconnectedEvent>().Publish(reason);

                            _registerReadings.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                    }
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
                finally
                {
                    _disconnecting = false;
                }
            }
        }

        /// <summary>
        /// Retrieves a list of available registers the plugged into the LCR.  To be considered 'available' the following
        /// factors must be true:
        /// - The LCR must see the register
        /// - The LCR must be able to communicate with the register
        /// - The printer and display must be operational
        /// - The switch setting must be in CLOSED FOR LOADING mode.
        /// - The register is not currently in a delivery
        /// - A product-code mapping must exist for this register.
        /// </summary>
        /// <remarks>
        /// Additional initialization/qualification steps also occur on the LCR.  These steps include generation of the
        /// register's labels (should either the printer or display fail, the process must be repeated), switch-setting
        /// check (and its corresponding LED), and last gross reading retrieval.  It's important to know that for a variety
        /// of reasons, the LCR can disqualify a register should any one of the above-mentioned criteria fail.  Once a
        /// register is removed from the available list, it will no longer be considered in other commands (such as READ_ALL)
        /// unless explicitly requested. NOTE:  Readings may be more recent than timeout value. (from LCPLib docs)
        /// </remarks>
        public List<RegisterInfo> GetRegisterList(bool onlyAvailableRegisters)
        {
            using (new StopwatchTest($"HttpMeterService::GetRegisterList"))
            {

                // Built only from the cached dictionary with no request to the controller, so the
                // list stays empty until Connect fills the cache. With onlyAvailableRegisters
                // true, registers whose cached IsOpen is set are left out.
                List<RegisterInfo> availReg = new List<RegisterInfo>();
                foreach (byte regNum in _registerReadings.Keys)
                {
                    if ((!onlyAvailableRegisters || !_registerReadings[regNum].IsOpen))
                    {
                        availReg.Add(new RegisterInfo
                        {
                            Name = _registerReadings[regNum].Name,
                            RegisterNumber = regNum,
                            CurrentProduct = _registerReadings[regNum].CurrentProduct
                        });
                    }
                }
                return availReg;
            }
        }

        /// <summary>
        /// Answers from the cache. An unknown number raises MeterError with the switch-to-manual
        /// question appended and returns null instead of throwing, unlike most register methods
        /// here.
        /// </summary>
        public RegisterInfo GetRegisterInfo(byte registerNumber)
        {
            if (_registerReadings.ContainsKey(registerNumber))
            {
                return new RegisterInfo
                {
                    Name = _registerReadings[registerNumber].Name,
                    RegisterNumber = registerNumber,
                    CurrentProduct = _registerReadings[registerNumber].CurrentProduct
                };
            }
            else
            {
                OnMeterError(string.Format(AppResources.CantFindMeterFormat, registerNumber), true);
                return null;
            }
        }

        /// <summary>
        /// Drops the byte from GetRegisterStatusCore's tuple; null means register 0, an unknown
        /// register or a failed read.
        /// </summary>
        public async Task<RegisterStatus> GetRegisterStatus(byte registerNumber)
        {
            return (await GetRegisterStatusCore(registerNumber))?.Item1;
        }

        /// <summary>
        /// Reads one status from meters/{n}/status, asking the controller for three attempts and
        /// passing the register's TicketRequired value. A successful reply also refreshes the
        /// cached CurrentProduct. Register 0 and unknown registers return null with no request. Any
        /// failure, including a body that does not parse, returns null with its message in
        /// LastError.
        /// </summary>
        private async Task<Tuple<RegisterStatus, byte>> GetRegisterStatusCore(byte registerNumber)
        {
            using (new StopwatchTest($"HttpMeterService::GetRegisterStatus (registerNumber='{registerNumber}')"))
            {

                byte retCode = 0;

                if (registerNumber != 0)
                {
                    if (_registerReadings.ContainsKey(registerNumber))
                    {
                        int attemptsAllowed = 3;
                        try
                        {
                            var resp = await GetAsync($"meters/{registerNumber}/status?attemptsAllowed={attemptsAllowed}&ticketRequired={_registerReadings[registerNumber].TicketRequired}");

                            if (resp.IsSuccessStatusCode)
                            {
                                var status = GetResponseObject<RegisterStatus>(resp);
                                _registerReadings[registerNumber].CurrentProduct = status.CurrentProduct;
                                return new Tuple<RegisterStatus, byte>(status, retCode);
                            }
                            else
                            {
                                throw new Exception(GetResponseErrorString(resp));
                            }
                        }
                        catch (Exception ex)
                        {
                            LastError = ex.Message;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Opens the specified register, transitioning it to 'open' mode.  When the open register completes, the return
        /// value will be '1' to indicate that the open register was successfully initiated. If this is a
        /// supermeter or dispenser then only 1 of the registers has to be opened to open all of them. LCPlib will
        /// take care of this.
        /// </summary>
        /// <remarks> If you wish to have the meter begin autonoumous operation after opening, call
        /// this function and set the status poll interval to zero (see SetStatusPollInterval). Otherwise, it is
        /// up to the client to continue with the lifecycle of the transaction as needed.</remarks>
        /// <param name="registerNumber">The unique identifier of the register port to open.</param>
        /// <returns></returns>
        public async Task<bool> OpenRegister(byte registerNumber, byte? product, Func<Task> callback = null)
        {
            // Stores the requested product as the register's Calibration, which TryOpenRegister
            // uses to choose the start path, and marks an open request as pending. Success sets
            // IsOpen and clears the pending flag. On failure the flag stays set, so
            // IsRequestPending reads true and GetCurrentDeliveryTotalCore reports zero until
            // CloseoutRegister clears it. Unknown numbers throw MeterException.
            if (_registerReadings.ContainsKey(registerNumber))
            {
                _registerReadings[registerNumber].Calibration = product;
                _registerReadings[registerNumber].OpenRequestPending = true;

                bool success = await TryOpenRegister(registerNumber, callback);
                if (success)
                {
                    _registerReadings[registerNumber].IsOpen = true;
                    _registerReadings[registerNumber].OpenRequestPending = false;
                }
                else
                {
                    _instruments.Error($"Error opening register '{registerNumber}: {LastError}");
                }
                return success;
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }

        /// <summary>
        /// Closes the specified register, transitioning it to 'close' mode.  When the close completes, the return value
        /// will be '1' to indicate that the close was successfully initiated. If this is a supermeter or dispenser then
        /// only 1 of the registers has to be closed to close all of them. LCPlib will take care of this.
        /// </summary>
        /// <remarks> If you wish to have the meter begin autonoumous operation after closing, call
        /// this function and set the status poll interval to zero (see SetStatusPollInterval). Otherwise, it is
        /// up to the client to continue with the lifecycle of the transaction as needed.</remarks>
        /// <param name="registerNumber">The unique identifier of the register port to close.</param>
        public async Task<bool> CloseRegister(byte registerNumber, bool forceClose = false, Func<Task> callback = null)
        {
            // Starting at true means a register that is neither open nor force-closed reports
            // success after running the callback and republishing its current open state.
            bool success = true;

            if (_registerReadings.ContainsKey(registerNumber))
            {
                if ((_registerReadings[registerNumber].IsOpen || forceClose))
                {
                    _registerReadings[registerNumber].CloseRequestPending = true;
                    // TryCloseRegister throws MeterException on any failure, so an exception is
                    // how a failed close reaches the caller; CloseRequestPending then stays set.
                    success = await TryCloseRegister(registerNumber, callback);
                    if (success)
                    {
                        _registerReadings[registerNumber].CloseRequestPending = false;
                        _registerReadings[registerNumber].IsOpen = false;

                    }
                    else
                    {
                        _instruments.Error($"Error closing register '{registerNumber}: {LastError}");
                    }

                }
                else
                {
                    if (callback != null)
                        await callback.Invoke();
                    OnMeterRunningChanged(registerNumber, MeterOpenChangedReason.Internal);

                }
                return success;
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }

        }

        public async Task<bool> EndDelivery(byte registerNumber, Func<DeviceSaleInfo, Task> callback = null)
        {
            // Ends the delivery on a register and confirms it through status polling. A register
            // with no active delivery is just closed out locally. With an active delivery, the
            // switch status must be 1, then meters/{n}/end is posted and CheckStatusOfEndCommand
            // must see DeliveryEnded. Once the end request has been sent, the register is closed
            // out whether or not it succeeds. A failed status read or a switch not at 1 throws
            // first and leaves the register as it was.
            using (new StopwatchTest($"HttpMeterService::EndDelivery (registerNumber='{registerNumber}')"))
            {
                bool success = false;
                // The shared no-flow stopwatch is reset so no-flow timing for the next delivery
                // starts from zero.
                _noflowStopwatch.Stop();
                _noflowStopwatch.Reset();

                RegisterStatus regStatus = await TryGetRegisterStatus(registerNumber, NUM_STATUS_CHECKS);
                if (regStatus == null)
                {
                    throw new MeterException(string.Format(AppResources.ErrorGettingStatusFormat, registerNumber));
                }

                if (regStatus.ActiveDelivery)
                {
                    if (regStatus.SwitchStatus != 1)
                    {
                        throw new MeterException(AppResources.SwitchNotInRun);
                    }

                    var resp = await PostAsync($"meters/{registerNumber}/end", new StringContent(""));
                    if (resp.IsSuccessStatusCode)
                    {
                        success = true;
                        if (await CheckStatusOfEndCommand(registerNumber, regStatus, NUM_STATUS_CHECKS))
                        {
                            // Closing out zeroes the gross and checkpoint and clears the flags and
                            // the preset before the callback runs.
                            CloseoutRegister(registerNumber, true);
                            if (callback != null)
                            {
                                DeviceSaleInfo info = null;
                                try
                                {
                                    // The sale info is parsed from the end reply; a body that does
                                    // not parse gives null to the callback.
                                    info = GetResponseObject<DeviceSaleInfo>(resp);

                                }
                                catch
                                { //do nothing;
                                    info = null;
                                }
                                if (callback != null)
                                {
                                    await callback.Invoke(info);
                                }
                            }
                        }
                        else
                        {
                            CloseoutRegister(registerNumber, true);
                            throw new MeterException(string.Format(AppResources.CannotConfirmEndCommandFormat, LastError));
                        }

                    }
                    else
                    {
                        CloseoutRegister(registerNumber, true);
                        throw new MeterException(string.Format(AppResources.EndCommandErrorFormat, GetResponseErrorString(resp)));
                    }
                }
                else
                {
                    CloseoutRegister(registerNumber, true);
                    success = true;
                }

                return success;
            }
        }

        private async Task<bool> CheckStatusOfEndCommand(byte registerNumber, RegisterStatus regStatus, int attemptsAllowed)
        {
            // Polls status every 300 ms after an end request. While the machine reports
            // DeliveryStopped, it publishes a wait-for-no-flow message and waits another 3 s,
            // giving up after the tenth such round (roughly 30 s) with ErrorWaitingForNoFlowFormat
            // in LastError. Any other readable status ends the polling, and each unreadable one
            // counts against attemptsAllowed. The final status succeeds only with no fatal
            // delivery bits and a machine state of DeliveryEnded; otherwise LastError says which
            // check failed.
            bool success = false;
            int attempts = 0;
            int waitNoFlowAttempts = 0;
            Tuple<RegisterStatus, byte> latestStatus;
            do
            {
                await Task.Delay(300);
                latestStatus = await GetRegisterStatusCore(registerNumber);
                // Item2 is always 0 from GetRegisterStatusCore, but that method returns null on
                // any failure. A failed status read inside this loop counts as a failed attempt.
                if (latestStatus != null && latestStatus.Item2 == 0 && latestStatus.Item1.MachineState == (byte)MachineState.DeliveryStopped)
                {
                    eventAggregator.GetEvent<MeterWaitEvent>().Publish(string.Format(AppResources.WaitForNoFlowFormat, registerNumber));

                    waitNoFlowAttempts++;
                    if (waitNoFlowAttempts >= 10)
                    {
                        LastError = string.Format(AppResources.ErrorWaitingForNoFlowFormat, registerNumber);
                        return false;
                    }
                    // NOTE:  This scenario will occur when trySwitchWatch exits when dispensing is complete.
                    // we're calling end() just to get proper machine state and delivery status; we ignore
                    // the return result.  There will be a tiny window of time where the state of EndApproved
                    // occurs, but we're mitigating that by testing machine state first.
                    await Task.Delay(3000);
                }
                else if (latestStatus != null && latestStatus.Item2 == (byte)CommReturnCodes.nceerr_NOERR)
                {
                    break;
                }
                else
                {
                    attempts++;
                    if (attempts >= attemptsAllowed)
                    {
                        break;
                    }
                }
            } while (true);

            if (latestStatus == null)
                return false;

            if (latestStatus.Item2 != (byte)CommReturnCodes.nceerr_NOERR)
            {
                if (latestStatus.Item2 != (byte)CommReturnCodes.STC_ER_CAN_NOT_DO_IT)
                {
                    LastError = string.Format(AppResources.CannotConfirmStopFormat, latestStatus.Item2);
                }
                return false;
            }
            else
            {
                // Worked example: a DeliveryStatus of 0x0004 is bit 2, inside
                // DELIVERY_FATAL_ERRORS, so the BuildErrorMessage text and the raw value go into
                // LastError even if the machine state is DeliveryEnded.
                if ((latestStatus.Item1.DeliveryStatus & DELIVERY_FATAL_ERRORS) != 0)
                {
                    string msg = BuildErrorMessage(latestStatus.Item1.DeliveryStatus);
                    LastError = string.Format(AppResources.CannotEndErrorFormat, msg, latestStatus.Item1.DeliveryStatus);
                    success = false;
                }
                else if (latestStatus.Item1.MachineState == (byte)MachineState.DeliveryEnded)
                {
                    success = true;
                }
                else
                {
                    LastError = string.Format(AppResources.CannotConfirmDeliveryEndFormat, latestStatus.Item1.MachineState);
                    success = false;
                }
                return success;
            }
        }

        /// <summary>
        /// This will close out a register that is open.
        /// </summary>
        public void CloseoutRegister(byte registerNumber, bool resetPreset = false)
        {
            // Resets the cached register for the next delivery. Gross and checkpoint go to zero,
            // and the open and pending flags and the callback are cleared. The preset is cleared
            // only when resetPreset is true. Unknown numbers are ignored without error, and
            // nothing is sent to the meter.
            if (_registerReadings.ContainsKey(registerNumber))
            {
                _registerReadings[registerNumber].LastCheckpointReading = _registerReadings[registerNumber].GrossReading = 0m;
                _registerReadings[registerNumber].IsOpen = false;
                _registerReadings[registerNumber].CloseRequestPending = false;
                _registerReadings[registerNumber].OpenRequestPending = false;
                _registerReadings[registerNumber].Callback = null;

                if (resetPreset)
                    _registerReadings[registerNumber].Preset = 0;
            }
        }
        /// <summary>
        /// Prints a register shift total on the physical LCP02CE unit.
        /// </summary>
        /// <param name="registerNumber"></param>
        public async Task<bool> ShiftPrint(byte registerNumber)
        {
            // Only a known register that is not open may print; an open or unknown register gets
            // the not-in-dictionary error. Controller errors are kept in LastError, while the
            // thrown MeterException carries a general shift-print message.
            if (_registerReadings.ContainsKey(registerNumber) && !_registerReadings[registerNumber].IsOpen)
            {
                try
                {
                    var resp = await PostAsync($"meters/{registerNumber}/shiftprint", new StringContent(""));
                    if (resp.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    else
                    {
                        throw new Exception(GetResponseErrorString(resp));
                    }
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    throw new MeterException(string.Format(AppResources.ShiftPrintErrorFormat, registerNumber));
                }

            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }


        /// <summary>
        /// Prints a user-defined message on the physical LCP02 register.
        /// </summary>
        /// <param name="regNumber"></param>
        /// <param name="messageToPrint"></param>
        public async Task<bool> UserPrint(byte regNumber, string messageToPrint)
        {
            _instruments.Verbose("LCR UserPrint:");
            _instruments.Verbose(messageToPrint);
            
            if (_registerReadings.ContainsKey(regNumber) && !_registerReadings[regNumber].IsOpen)
            {
                try
                {
                    // The text is split on '\n' only and sent as a JSON array of lines under
                    // "message"; a '\r' before each break stays at the end of its line.
                    var split = messageToPrint.Split(new[] { "\n" }, StringSplitOptions.None);
                    var body = new JObject(
                     new JProperty("message", split)
                   );
                    // Allows 0.2 s per line with a floor of 120 s: 50 lines gives ceil(10) = 10,
                    // raised to 120, and 1000 lines gives 200. retries: 1 makes PostAsync send the
                    // print request exactly once.
                    int timeout = Convert.ToInt32(Math.Ceiling(split.Length * 0.2));
                    timeout = Math.Max(timeout, 120);

                    var resp = await PostAsync($"meters/{regNumber}/userprint", new StringContent(body.ToString(), Encoding.UTF8, "application/json"), timeout, retries: 1);
                    if (resp.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    else
                    {
                        throw new Exception(GetResponseErrorString(resp));
                    }
                }
                catch (Exception e)
                {
                    LastError = e.Message;
                    // The exception itself, not just its message, is formatted into the thrown
                    // text.
                    throw new MeterException(string.Format(AppResources.UserPrintErrorFormat, regNumber, e));
                }
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, regNumber));
            }
        }

        public void ResetForNextDelivery(byte registerNumber)
        {
            // Moves the checkpoint up to the cached gross so the next delivery total starts at
            // zero. Gross 1500.0 with checkpoint 1200.0 reads as a 300.0 delivery, and as 0 after
            // this call. The gross is not refreshed from the meter first.
            if (_registerReadings.ContainsKey(registerNumber))
            {
                _registerReadings[registerNumber].LastCheckpointReading = _registerReadings[registerNumber].GrossReading;
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }

        public async Task<decimal> GetCurrentDeliveryTotal(byte registerNumber)
        {
            // Refreshes the cached gross from the meter, then computes from the cache; if the
            // refresh fails, the last cached gross is used.
            if (_registerReadings.ContainsKey(registerNumber))
            {
                await UpdateGrossReading(registerNumber);
                return GetCurrentDeliveryTotalCore(registerNumber);
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }

        /// <summary>
        /// Returns gross minus checkpoint, for example 1500.0 - 1200.0 = 300.0, or 0 for an unknown
        /// register or while an open request is pending.
        /// </summary>
        private decimal GetCurrentDeliveryTotalCore(byte registerNumber)
        {
            decimal deliveryTotal = 0;
            if (_registerReadings != null && _registerReadings.ContainsKey(registerNumber))
            {
                if (!_registerReadings[registerNumber].OpenRequestPending)
                {
                    deliveryTotal = (_registerReadings[registerNumber].GrossReading - _registerReadings[registerNumber].LastCheckpointReading);
                }
            }
            return deliveryTotal;
        }

        public async Task<decimal> GetCurrentGrossTotal(byte registerNumber)
        {
            if (_registerReadings.ContainsKey(registerNumber))
            {
                await UpdateGrossReading(registerNumber);
                return GetCurrentGrossTotalCore(registerNumber);
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }

        }

        /// <summary>
        /// Reads the cache directly, so callers must have checked the key first or a
        /// KeyNotFoundException is thrown.
        /// </summary>
        private decimal GetCurrentGrossTotalCore(byte registerNumber)
        {
            return _registerReadings[registerNumber].GrossReading;
        }


        //this method gets the current gross and delivery total.
        public async Task<DeviceDeliveryInfo> GetCurrentDeliveryInfo(byte registerNumber, bool checkNoFlow = false)
        {
            // Refreshes the gross reading, optionally running the no-flow check, then publishes
            // the gross and delivery totals as MeterReadingChangedEvent before returning them.
            // Every failure surfaces as MeterException: MeterExceptions pass through and other
            // exceptions are wrapped. For an AggregateException, each inner exception replaces ex
            // in turn, so the last one is thrown after the handler.
            if (_registerReadings.ContainsKey(registerNumber))
            {
                MeterException ex = null;
                try
                {
                    await UpdateGrossReading(registerNumber, checkNoFlow);

                    var info = new DeviceDeliveryInfo() { RegisterNumber = registerNumber, GrossTotal = GetCurrentGrossTotalCore(registerNumber), DeliveryTotal = GetCurrentDeliveryTotalCore(registerNumber) };
                    OnMeterReadingChanged(info);

                    return info;
                }
                catch (AggregateException e)
                {
                    e.Handle((exc) =>
                    {
                        if (exc is MeterException)
                        {
                            _instruments.Verbose("Error attempting to get current delivery info:" + exc.Message);
                            ex = exc as MeterException;
                        }
                        else
                        {
                            ex = new MeterException(exc.Message);
                        }
                        return true;
                    });
                }
                catch (MeterException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new MeterException(e.Message);
                }

                if (ex != null)
                    throw ex;
            }

            throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
        }


        /// <summary>
        /// Retrieve the current totalizer value from the LCP. Ttotalizer is not valid until needed data is injected
        /// into the LCP02 and it has been through the close cycle.
        /// </summary>
        /// <param name="registerNumber">The unique identifier of the LCP02 register.</param>
        /// <param name="useAllProducts">A value indicating whether we'll wait for totals to become available for all
        /// products loaded on the truck.  If false, we'll asychronously wait for the return of any individual
        /// product, and poll for the remaining products.</param>
        /// <remarks> The LCP02 can have multiple totalizer pots at once, but the app only uses 1 at any given time.</remarks>
        /// <returns>decimal value of the totalizer suitable for transmission to the back office.</returns>
        public async Task<Tuple<decimal?, bool>> GetTotalizerValue(byte registerNumber, bool useAllProducts = false)
        {
            using (new StopwatchTest($"HttpMeterService::GetTotalizerValue (registerNumber='{registerNumber}')"))
            {

                // Unlike most register methods, there is no cache check, so any register number is
                // sent as is, with 60 s allowed per request. The body is parsed whatever the
                // status, so a failed reply yields whatever its body parses to, typically null,
                // with the flag true; check the flag, not just the value.
                var isError = false;

                var resp = await GetAsync($"meters/{registerNumber}/totalizer?useAllProducts={useAllProducts}", 60);
                var totalVal = GetResponseObject<decimal?>(resp);
                isError |= (!resp.IsSuccessStatusCode);

                return new Tuple<decimal?, bool>(totalVal, isError);
            }
        }

        public async Task<Tuple<decimal?, bool>> GetShiftTotal(byte registerNumber, byte calibration = 255)
        {
            // Sends calibration as the product query value, 255 by default; the reply is handled
            // as in GetTotalizerValue, with the default 10 s per request.
            using (new StopwatchTest($"HttpMeterService::GetShiftTotal (registerNumber='{registerNumber}')"))
            {


                var isError = false;

                var resp = await GetAsync($"meters/{registerNumber}/shifttotal?product={calibration}");
                var totalVal = GetResponseObject<decimal?>(resp);
                isError |= (!resp.IsSuccessStatusCode);

                return new Tuple<decimal?, bool>(totalVal, isError);
            }
        }


        /// <summary>
        /// Retrieves the sale information from the printing process on the LCR.
        /// </summary>
        /// <param name="registerNumber">The unique identifier of the LCP02 register.</param>
        public async Task<DeviceSaleInfo> GetLastSaleInfo(byte registerNumber)
        {

            // Posts to meters/{n}/ticket for a known register that is not open. A 404, after
            // PostAsync's retries, returns null. Other failures keep the controller text in
            // LastError and throw a MeterException naming the register. The raw JSON is also
            // written to the console.
            if (_registerReadings.ContainsKey(registerNumber) && !_registerReadings[registerNumber].IsOpen)
            {
                try
                {
                    var resp = await PostAsync($"meters/{registerNumber}/ticket", new StringContent(""));
                    if (resp.IsSuccessStatusCode)
                    {
                        var json = await resp.Content.ReadAsStringAsync();
                        var status = JsonConvert.DeserializeObject<DeviceSaleInfo>(json);
                        Console.WriteLine("Last Ticket:\n" + json);
                        return status;
                    }
                    else if (resp.StatusCode == HttpStatusCode.NotFound)
                    {
                        return null;  // legacy header TDU implementation does not have this endpoint, return null for now.
                    }
                    else
                    {
                        throw new Exception(GetResponseErrorString(resp));
                    }
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    throw new MeterException(string.Format(AppResources.GetLastSaleInfoErrorFormat, registerNumber));
                }
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }

        /// <summary>
        /// This method is used to set a preset amount on the register.  The LCP02 meter will track the amount
        /// the meter runs and it will automatically issue an STOP_DELIVERY command when the meter runs the specified
        /// amount.  This property must be supplied _before_ the delivery is started.  If the preset amount is set in the
        /// middle of a delivery, the preset amount is remembered, however the meter *will not* automatically stop the delivery
        /// when the preset amount has been dispensed.
        /// </summary>
        /// <param name="registerNumber">The register to set the preset for.</param>
        /// <param name="amt">The amount in gallons.</param>
        public async Task SetPresetAmount(byte registerNumber, decimal amt)
        {
            // After storing the preset, reads the status and sends the preset unless the meter
            // reports PresetSetNotCompleted. An active delivery in the Closed machine state is
            // force-closed first. Any failure, including a status that could not be read, is only
            // logged, so a known register never raises an error here; unknown numbers throw.
            if (_registerReadings.ContainsKey(registerNumber))
            {
                _registerReadings[registerNumber].Preset = amt;  // save off the preset always

                try
                {
                    var regStatus = await TryGetRegisterStatus(registerNumber, NUM_STATUS_CHECKS);
                    if (regStatus.DeliveryStatus != (byte)DeliveryStatus.PresetSetNotCompleted)
                    {
                        if (regStatus.ActiveDelivery && regStatus.MachineState == (byte)MachineState.Closed)
                        {
                            // forceClose runs TryCloseRegister even if the cache shows the
                            // register closed; it throws on failure, and the catch below logs
                            // that.
                            if (!await CloseRegister(registerNumber, true))
                            {
                                throw new Exception("Close Command Failed");
                            }
                        }

                        await ApplyPresetToMeter(registerNumber, _registerReadings[registerNumber].Preset);
                    }
                }
                catch (Exception ex)
                {
                    _instruments.Error($"Can't set preset on meter {registerNumber}: {ex.Message}");
                }
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }

        /// <summary>
        /// Determines whether this meter register is currently configured to be open.
        /// </summary>
        /// <param name="registerNumber">Register of interest</param>
        /// <returns>True if the meter is open, false if it is not.</returns>
        public bool IsMeterOpen(byte registerNumber)
        {
            // Reports the cached flag without asking the meter.
            if (_registerReadings.ContainsKey(registerNumber))
            {
                return _registerReadings[registerNumber].IsOpen;
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }
        /// <summary>
        /// True while either pending flag is set; CloseoutRegister clears both.
        /// </summary>
        public bool IsRequestPending(byte registerNumber)
        {
            if (_registerReadings.ContainsKey(registerNumber))
            {
                return (_registerReadings[registerNumber].OpenRequestPending || _registerReadings[registerNumber].CloseRequestPending);
            }
            else
            {
                throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, registerNumber));
            }
        }

        public void ShowManualReadingMsg()
        {
            // Publishes the pump-and-print text for subscribers to show; nothing is sent to the
            // meter.
            eventAggregator.GetEvent<ManualReadingEvent>().Publish(AppResources.ManualReadingPumpAndPrintMessage);
        }

        #endregion

        #region Backing Methods

        private void SetIsConnected(bool connected)
        {
            _isConnected = connected;
        }


        private void OnMeterRunningChanged(byte register, MeterOpenChangedReason reason)
        {
            // Publishes the register's current cached open state, which reads false for a register
            // not in the cache, with Reason set to Internal. Exceptions from subscribers are
            // caught into LastError, so the disconnect or close that called this carries on.
            try
            {
                bool open;
                RegisterStatusInfo status = null;

                //get the mapping of registers to running status from the client class
                if (!_registerReadings.TryGetValue(register, out status))
                    open = false;
                else
                    open = status.IsOpen;

                MeterOpenChangedInfo ripcInfo = new MeterOpenChangedInfo
                {
                    Register = register,
                    Open = open,
                    Reason = MeterOpenChangedReason.Internal
                };

                eventAggregator.GetEvent<MeterOpenChangedEvent>().Publish(ripcInfo);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
            }
        }

        private void OnMeterReadingChanged(DeviceDeliveryInfo meterReading)
        {
            // Same pattern: subscriber exceptions go to LastError instead of out of
            // GetCurrentDeliveryInfo.
            try
            {
                eventAggregator.GetEvent<MeterReadingChangedEvent>().Publish(meterReading);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
            }
        }

        private bool OnMeterError(string error, bool promptUserForDisconnection)
        {
            // Records the error and raises MeterError synchronously; with
            // promptUserForDisconnection, the switch-to-manual question follows after a blank
            // line. A handler may set TryAgain on the args and that value is returned; with no
            // handlers the result is false.
            LastError = error;
            bool retVal = false;

            if (MeterError != null)
            {
                var msg = error;
                if (promptUserForDisconnection)
                    msg = msg + Environment.NewLine + Environment.NewLine + AppResources.SwitchToManualQuestion;

                MeterErrorArgs args = new MeterErrorArgs
                {
                    Msg = msg,
                    TryAgain = false,
                    PromptUserForDisconnection = promptUserForDisconnection
                };
                MeterError(this, new DataEventArgs<MeterErrorArgs>(args));

                retVal = args.TryAgain;
            }

            return retVal;
        }

        private async Task<bool> TryOpenRegister(byte registerNumber, Func<Task> callback)
        {
            // Checks the register, sends the start command and confirms it, returning false with
            // LastError set on any failure. Without an active delivery, bit 0 of DeliveryCode on a
            // register with TicketRequired 0 raises a StuckTicket error and a print request;
            // otherwise a printer status above 0 blocks the open unless the switch is already at
            // manual stop. With an active delivery, a gross above 0.5 outside the Delivery state
            // is refused.
            HttpResponseMessage resp = null;
            using (new StopwatchTest($"HttpMeterService::TryOpenRegister (registerNumber='{registerNumber}')"))
            {
                // Register 0 counts as opened with no request and without running the callback.
                if (registerNumber == 0)
                    return true;
                _noflowStopwatch.Stop();
                _noflowStopwatch.Reset();
                try
                {
                    // Two status reads are allowed here, made back to back.
                    const int attemptsAllowed = 2;
                    RegisterStatus regStatus = await TryGetRegisterStatus(registerNumber, attemptsAllowed);
                    if (regStatus == null)
                        throw new MeterException(string.Format(AppResources.ErrorGettingStatusFormat, registerNumber), true);

                    bool alreadyInManual = regStatus.SwitchStatus == (byte)SwitchStatus.ManualStop;
                    bool commandWillQueue = false;

                    if (!regStatus.ActiveDelivery)
                    {
                        if ((regStatus.DeliveryCode & 0x01) != 0 && _registerReadings[registerNumber].TicketRequired == 0)
                        {
                            OnMeterError(AppResources.StuckTicket, false);
                            // The print request goes out with an empty body, and a failed print
                            // stops the open with the controller's error.
                            resp = await PostAsync($"meters/{registerNumber}/print", null);
                            if (!resp.IsSuccessStatusCode)
                            {
                                throw new MeterException(GetResponseErrorString(resp), true);
                            }
                        }
                        else
                        {
                            if (_registerReadings[registerNumber].TicketRequired == 0 && regStatus.PrinterStatus > 0 && !alreadyInManual)
                            {
                                throw new MeterException(AppResources.PrinterNotReady, true);
                            }
                            // When the switch is neither at manual stop nor at Run, the start is
                            // still sent, but the method then throws CommandWillQueue, which the
                            // outer catch turns into false with that text in LastError.
                            commandWillQueue |= (!alreadyInManual && regStatus.SwitchStatus != (byte)SwitchStatus.Run);
                        }
                    }
                    else
                    {
                        // The gross comes from RequestCurrentGrossTotal, which falls back to the
                        // cached value and clamps negatives to 0. Worked: 0.7 outside the Delivery
                        // state is refused, while 0.3 outside Delivery runs the callback and
                        // returns true without a start request.
                        decimal existingGross = (await RequestCurrentGrossTotal(registerNumber)).Item1;
                        if (existingGross > 0.5M)
                        {
                            if (regStatus.MachineState != (byte)MachineState.Delivery)
                            {
                                throw new MeterException(AppResources.DeliveryAlreadyActive, true);
                            }
                        }
                        else if (regStatus.MachineState != (byte)MachineState.Delivery)
                        {
                            if (callback != null)
                                await callback.Invoke();
                            return true;
                        }
                    }

                    // reset checkpoint reading in case register was not closed prior to new active delivery
                    if (!regStatus.ActiveDelivery)
                    {
                        _registerReadings[registerNumber].LastCheckpointReading = 0.0M;
                    }

 
                    try
                    {
                        // A stored Calibration adds its value as an extra path segment, for
                        // example meters/3/start/2; without one the plain start path is used.
                        if (_registerReadings[registerNumber].Calibration.HasValue)
                        {
                            resp = await PostAsync($"meters/{registerNumber}/start/{_registerReadings[registerNumber].Calibration.Value}", null);
                        }
                        else
                        {
                            resp = await PostAsync($"meters/{registerNumber}/start", null);
                        }
                        if (!resp.IsSuccessStatusCode)
                        {
                            throw new Exception(GetResponseErrorString(resp));
                        }
                        else
                        {
                            if (callback != null)
                                await callback.Invoke();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed start returns here, so the CommandWillQueue and confirmation
                        // steps are skipped; the callback runs only after a successful start
                        // reply.
                        LastError = ex.Message;
                        return false;
                    }

                    if (commandWillQueue)
                    {
                        throw new MeterException(AppResources.CommandWillQueue, true);
                    }

                    // Only a fresh delivery is confirmed by polling; for one that was already
                    // active, the start reply alone decides.
                    if (!regStatus.ActiveDelivery)
                    {
                        const int numAttempts = 2;
                        if (!await CheckStatusOfStartCommand(registerNumber, regStatus, numAttempts))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// when RequestOpen is called, CommReturnCodes.IRET_INPROGRESS is typically returned, so we need to
        /// check the status to see when the open completes.  This method bundles it up into a convenient, reusable
        /// call.
        /// </summary>
        /// <param name="registerNumber">The register number to check.</param>
        /// <param name="regStatus">The status object returned from a call to GetRegisterStatus.</param>
        /// <param name="attemptsAllowed">The number of times to allow a failing call of "GetRegisterStatus"
        /// before ceasing the status check.</param>
        /// <returns></returns>
        private async Task<bool> CheckStatusOfStartCommand(byte registerNumber, RegisterStatus regStatus, int attemptsAllowed)
        {
            // Polls every 300 ms until a status reads back or attemptsAllowed reads have failed.
            // Success needs no fatal delivery bits and bit 3 or bit 10 set in DeliveryCode: 0x0008
            // or 0x0400 succeed, while 0x0002 returns false without changing LastError. A fatal
            // bit puts the BuildErrorMessage text and the raw value in LastError.
            bool success = false;
            int attempts = 0;
            Tuple<RegisterStatus, byte> latestStatus;
            do
            {
                await Task.Delay(300);
                latestStatus = await GetRegisterStatusCore(registerNumber);
                if (latestStatus != null && latestStatus.Item2 == (byte)CommReturnCodes.nceerr_NOERR)
                {
                    break;
                }
                else
                {
                    attempts++;
                    if (attempts >= attemptsAllowed)
                    {
                        break;
                    }
                }
            } while (true);

            if (latestStatus == null)
                return false;

            if (latestStatus.Item2 != (byte)CommReturnCodes.nceerr_NOERR)
            {
                if (latestStatus.Item2 != (byte)CommReturnCodes.STC_ER_CAN_NOT_DO_IT)
                {
                    LastError = string.Format(AppResources.CannotConfirmStart, latestStatus.Item2);
                }
                return false;
            }
            else
            {
                // NOTE: Although we did an idle/activity check above, we need to check the delivery status too just in case.
                if ((latestStatus.Item1.DeliveryStatus & DELIVERY_FATAL_ERRORS) != 0)
                {
                    string msg = BuildErrorMessage(latestStatus.Item1.DeliveryStatus);
                    LastError = string.Format(AppResources.CannotStartErrorFormat, msg, latestStatus.Item1.DeliveryStatus);
                    success = false;
                }
                else if ((latestStatus.Item1.DeliveryCode & ((1 << 3) | (1 << 10))) != 0)
                {
                    success = true;
                }

                return success;
            }

        }

        /// <summary>
        /// This method will issue a "stop" command to the specified meter's controller (if the meter is currently open) and
        /// await the results of the stop, issuing status polls to see if the close completes.  Once the close completes, the
        /// register is marked as closed.
        /// </summary>
        /// <param name="registerNumber"></param>
        /// <returns></returns>
        private async Task<bool> TryCloseRegister(byte registerNumber, Func<Task> callback)
        {
            using (new StopwatchTest($"HttpMeterService::TryCloseRegister (registerNumber='{registerNumber}')"))
            {

                // Success requires the switch to be at Run. At Run with no active delivery, or
                // with DeliveryStatus equal to PresetSetNotCompleted, the close succeeds without a
                // request. With an active delivery, a stop is posted and confirmed by
                // CheckStatusOfStopCommand. Any other switch state, or any failure, throws
                // MeterException with the register and LastError, so false is never returned.
                bool success = false;
                // The stopwatch is shared, so closing any register also resets no-flow timing for
                // every other register.
                _noflowStopwatch.Stop();
                _noflowStopwatch.Reset();

                try
                {
                    RegisterStatus regStatus = await TryGetRegisterStatus(registerNumber, NUM_STATUS_CHECKS);
                    if (regStatus == null)
                        throw new MeterException(string.Format(AppResources.ErrorGettingStatusFormat, registerNumber));

                    if (regStatus.SwitchStatus == (byte)SwitchStatus.Run)
                    {
                        if (regStatus.ActiveDelivery)
                        {
                            if (regStatus.DeliveryStatus != (byte)DeliveryStatus.PresetSetNotCompleted)
                            {

                                var resp = await PostAsync($"meters/{registerNumber}/stop", null);
                                if (!resp.IsSuccessStatusCode)
                                {
                                    throw new Exception(GetResponseErrorString(resp));
                                }
                                else
                                {
                                    success = await CheckStatusOfStopCommand(registerNumber, regStatus, NUM_STATUS_CHECKS);
                                }

                            }
                            else
                            {
                                success = true;
                            }
                        }
                        else
                        {
                            success = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    success = false;
                }

                if (success)
                {
                    if (callback != null)
                        await callback.Invoke();
                }
                else
                {
                    throw new MeterException(string.Format(AppResources.CannotCloseErrorFormat, registerNumber, LastError));
                }

                return success;
            }
        }

        /// <summary>
        /// when RequestStop is called, CommReturnCodes.IRET_INPROGRESS is typically returned, so we need to
        /// check the status to see when the open completes.  This method bundles it up into a convenient, resusable
        /// call.
        /// </summary>
        /// <param name="registerNumber">The register number to check.</param>
        /// <param name="regStatus">The status object returned from a call to GetRegisterStatus.</param>
        /// <param name="attemptsAllowed">The number of times to allow a failing call of "GetRegisterStatus"
        /// before ceasing the status check.</param>
        /// <returns></returns>
        private async Task<bool> CheckStatusOfStopCommand(byte registerNumber, RegisterStatus regStatus, int attemptsAllowed)
        {
            // Uses the same polling as CheckStatusOfEndCommand: 300 ms between reads, up to ten 3
            // s waits while the machine reports DeliveryStopped, and attemptsAllowed failed reads.
            // The final status must have no fatal delivery bits and MachineState equal to Delivery
            // to count as success; any other state is reported with its value in LastError.
            bool success = false;
            int attempts = 0;
            int waitNoFlowAttempts = 0;
            Tuple<RegisterStatus, byte> latestStatus;
            do
            {
                await Task.Delay(300);
                latestStatus = await GetRegisterStatusCore(registerNumber);
                if (latestStatus != null && latestStatus.Item2 == (byte)CommReturnCodes.nceerr_NOERR
                    && latestStatus.Item1.MachineState == (byte)MachineState.DeliveryStopped)
                {
                    eventAggregator.GetEvent<MeterWaitEvent>().Publish(string.Format(AppResources.WaitForNoFlowFormat, registerNumber));

                    waitNoFlowAttempts++;
                    if (waitNoFlowAttempts >= 10)
                    {
                        LastError = string.Format(AppResources.ErrorWaitingForNoFlowFormat, registerNumber);
                        return false;
                    }
                    // NOTE:  This scenario will occur when trySwitchWatch exits when dispensing is complete.
                    // we're calling end() just to get proper machine state and delivery status; we ignore
                    // the return result.  There will be a tiny window of time where the state of EndApproved
                    // occurs, but we're mitigating that by testing machine state first.
                    await Task.Delay(3000);
                }
                else if (latestStatus != null && latestStatus.Item2 == (byte)CommReturnCodes.nceerr_NOERR)
                {
                    break;
                }
                else
                {
                    attempts++;
                    if (attempts >= attemptsAllowed)
                    {
                        break;
                    }
                }
            } while (true);

            if (latestStatus == null)
                return false;

            if (latestStatus.Item2 != (byte)CommReturnCodes.nceerr_NOERR)
            {
                if (latestStatus.Item2 != (byte)CommReturnCodes.STC_ER_CAN_NOT_DO_IT)
                {
                    LastError = string.Format(AppResources.CannotConfirmDeliveryStoppedFormat, latestStatus.Item2);
                }
                return false;
            }
            else
            {
                // NOTE: Although we did an idle/activity check above, we need to check the delivery status too just in case.
                if ((latestStatus.Item1.DeliveryStatus & DELIVERY_FATAL_ERRORS) != 0)
                {
                    string msg = BuildErrorMessage(latestStatus.Item1.DeliveryStatus);
                    LastError = string.Format(AppResources.CannotStopDeliveryErrorFormat, msg, latestStatus.Item1.DeliveryStatus);
                    success = false;
                }
                else if (latestStatus.Item1.MachineState == (byte)MachineState.Delivery)
                {
                    success = true;
                }
                else
                {
                    LastError = string.Format(AppResources.CannotConfirmStopCommandErrorFormat, latestStatus.Item1.MachineState);
                    success = false;
                }
                return success;
            }
        }

        private string BuildErrorMessage(ushort deliveryStatus)
        {
            // Turns the set bits of a delivery status into user text. The BitArray is built from
            // BitConverter bytes, so on little-endian hosts index n is bit n of the value.
            // Messages for several bits are joined with no separator, and if none of the listed
            // bits is set a general fatal-error text is returned.
            BitArray bits = new BitArray(BitConverter.GetBytes(deliveryStatus));

            string retVal = string.Empty;

            if (bits[(int)DeliveryError.CodeMemCorrupted])
            {
                retVal += "The code space of the LCR has been corrupted.  You will need to reflash the unit.";
            }
            if (bits[(int)DeliveryError.TemperatureProbe])
            {
                retVal += "The temperature probe returned an error.  Call service. Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.HardwareWatchdog])
            {
                retVal += "A watchdog error occurred.  Call service. Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.VCFInvalid])
            {
                retVal += "The VCF parameter is invalid.  Check the calibration data. Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.TemperatureRange])
            {
                retVal += "The measured temperature is out of range.  Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.MeterNotCalibrated])
            {
                retVal += "The meter has not been calibrated.  Check the k-Factor. Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.PulserError])
            {
                retVal += "Too many pulser errors were detected.  Call service. Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.StoppedPowerDownOverMax])
            {
                retVal += "The delivery ended due to power failure for more than 15 seconds. Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.PresetLsuFail])
            {
                retVal += "An error occurred while setting up the preset. Call service. Switching to manual mode.";
            }
            if (bits[(int)DeliveryError.StoppedLapPad])
            {
                retVal += "The delivery ended due to the lap pad being disconnected during the delivery.  Reconnect the lappad and click Retry.";
            }

            if (bits[(int)DeliveryError.PrinterError])
            {
                retVal += "The printer returned an error or did not respond.  Ensure that the printer is connected, is on, and has paper, then click Retry";
            }

            if (bits[(int)DeliveryError.NVRAMCorrupted])
            {
                retVal += "The NVRAM data has been corrupted.  Call service and perform a \"Clear All.\"";
            }

            if (string.IsNullOrEmpty(retVal))
            {
                retVal = "There was a fatal error reported by the register.";
            }

            return retVal;
        }

        private async Task<RegisterStatus> TryGetRegisterStatus(byte registerNumber, int attemptsAllowed)
        {
            // Calls GetRegisterStatusCore back to back, with no delay, until one returns a status
            // or attemptsAllowed calls have failed, and always makes at least one call. With
            // attemptsAllowed 2 there are at most two reads, and null comes back when both fail.
            Tuple<RegisterStatus, byte> attempt = null;
            int attempts = 0;
            do
            {
                attempt = await this.GetRegisterStatusCore(registerNumber);
                if (attempt != null && attempt.Item1 != null)
                {
                    break;
                }
                else
                {
                    attempts++;
                    if (attempts >= attemptsAllowed)
                    {
                        break;
                    }
                }
            } while (true);

            return attempt?.Item1;
        }
        private async Task<ApplyPresetResult> ApplyPresetToMeter(byte registerNumber, decimal preset)
        {
            // Posts the amount as JSON {"amount": preset}. A failed reply throws MeterException
            // naming the amount and register; success returns the ApplyPresetResult with value 0.
            using (new StopwatchTest($"HttpMeterService::ApplyPresetToMeter (registerNumber='{registerNumber}', preset='{preset}')"))
            {

                var body = new JObject(
                new JProperty("amount", preset));

                var resp = await PostAsync($"meters/{registerNumber}/preset", new StringContent(body.ToString(), Encoding.UTF8, "application/json"));
                if (!resp.IsSuccessStatusCode)
                {
                    GetResponseErrorString(resp);
                    throw new MeterException(string.Format(AppResources.ErrorSettingPresetFormat, preset, registerNumber));
                }
                return 0;
            }
        }

        /// <summary>
        /// This method will attempt to connect to the LCR network and defines all registers connected to LCR.
        /// </summary>
        /// <returns>The connection results, including diagnostic information that may be useful if the
        /// connection failed.</returns>
        private async Task<MeterConnectionResults> TryConnect(int? registerCount, bool forceRefresh, Action<MeterConnectionProgressArgs> progress, Func<string, Task> failureCallback)
        {
            // Runs the connection stages in order, each gated on the one before: reachability of
            // the host, a ping with a version check, then meters/connect to load the register
            // cache. Progress is reported at 20, 50, 70, 90 and 100. Reachability, ping and
            // connect failures each call failureCallback and fill the matching result fields. An
            // incompatible version skips the connect stage without a callback. With no client or
            // base address, nothing is contacted and the result says no endpoint was given.
            bool portSuccess = true;
            var connectStatusMessage = new StringBuilder();
            var connectResults = new MeterConnectionResults(AppResources.Culture) { ObcEndpointAddress = _meterIPAddress, Settings = this.settings};
            progress?.Invoke(new MeterConnectionProgressArgs { Progress = 20, Status = $"{Connecting}..." });
            if (_client?.BaseAddress != null)
            {
                // IsReachable is given the host, port 80 and _DISPOSE_TIMEOUT, whatever port the
                // meter address names.
                if (!await platform.IsReachable(_client.BaseAddress.Host, 80, _DISPOSE_TIMEOUT))
                {
                    var connErrorText = string.Format(AppResources.OBCNotReachableFormat, _client.BaseAddress.Host);
                    connectStatusMessage.AppendLine(connErrorText);
                    connectResults.ObcAvailable = false;
                    connectResults.ControllerServiceRunning = false;
                    connectResults.MetersOnline = false;
                    connectResults.PrintTestResult = false;
                    connectResults.ObcStatus = connErrorText;
                    portSuccess = false;
                    await failureCallback(connectStatusMessage.ToString());
                }
                else
                {
                    connectResults.ObcAvailable = true;
                }

                if (connectResults.ObcAvailable)
                {
                    progress?.Invoke(new MeterConnectionProgressArgs { Progress = 50, Status = $"{CheckingOBC}..." });

                    try
                    {
                        // Check to see if web service is running on OBC
                        var resp = await GetAsync("meters/ping");
                        if (resp.IsSuccessStatusCode)
                        {
                            portSuccess = true;

                            // The ping body is either JSON with Version and MacAddress or, for
                            // older services, a bare version string; a body that does not
                            // deserialize is taken whole as the version.
                            var pingResult = await resp.Content.ReadAsStringAsync();
                            PingReturnModel connection = null;
                            try
                            {
                                try
                                {
                                    // Since internal build-and-run versions will now be returning stuff as JSON after 4/15/2020, this version check will work going forward
                                    // since all previous versions returned the version number as a raw string, and will just be handled in the catch{} below.
                                    connection = JsonConvert.DeserializeObject<PingReturnModel>(pingResult);
                                }
                                catch
                                {
                                    connection = new PingReturnModel() { MacAddress = null, Version = pingResult };
                                }

                                connectResults.ControllerServiceVersion = connection.Version ?? "0.0.0.0";
                                Version obcVersion;
                                if (Version.TryParse(connectResults.ControllerServiceVersion, out obcVersion))
                                {
                                    var expectedVersion = new Version("7.11.0");  // received version must be > this
                                    if (obcVersion > expectedVersion)
                                    {
                                        connectResults.ControllerServiceCompatible = true;
                                    }
                                    else
                                    {
                                        connectResults.ControllerServiceCompatible = false;
                                    }
                                }
                                else
                                {
                                    connectResults.ControllerServiceVersion = "0.0.0.0";
                                    connectResults.ControllerServiceCompatible = false;
                                }

                                connectResults.ControllerServiceRunning = true;
                            }
                            catch
                            {
                                settings.ObcMacAddress = "";
                                connectResults.ControllerServiceVersion = "0.0.0.0";
                                connectResults.ControllerServiceCompatible = false;
                            }
                            finally
                            {
                                // After a successful ping, settings receive the version and MAC
                                // address whatever the parse outcome, so they reflect the service
                                // last seen.
                                settings.ObcServiceVersion = connectResults.ControllerServiceVersion;
                                settings.ObcMacAddress = connection.MacAddress ?? string.Empty;
                            }
                        }
                        else
                        {
                            string errorText = "";
                            try { errorText = GetResponseErrorString(resp); } catch { _instruments.Verbose("error response empty"); }
                            settings.ObcMacAddress = string.Empty;
                            settings.ObcServiceVersion = "0.0.0.0";
                            connectResults.ControllerServiceRunning = false;
                            connectResults.ControllerServiceVersion = "0.0.0.0";
                            connectResults.ControllerServiceCompatible = false;
                            connectResults.MetersOnline = false;
                            connectResults.PrintTestResult = false;
                            connectResults.ControllerServiceStatus = errorText;

                            // Throwing sends the error text to the catch below, which calls
                            // failureCallback and leaves portSuccess false so the connect stage is
                            // skipped.
                            throw new Exception(errorText);
                        }
                    }
                    catch (Exception err)
                    {
                        portSuccess = false;
                        settings.ObcMacAddress = string.Empty;
                        _instruments.Verbose($"Could not open meter controller at address '{_meterIPAddress}': {err}");
                        var errText = string.Format(CouldNotOpenMeterControllerFormat, _meterIPAddress, err.Message);
                        await failureCallback(errText);
                    }
                }

                bool lcrNetworkOpened = false;
                // The connect stage runs only after a successful ping of a compatible service.
                if (portSuccess && connectResults.ControllerServiceCompatible)
                {

                    progress?.Invoke(new MeterConnectionProgressArgs { Progress = 70, Status = $"{OpeningLCRNetwork}..." });
                    using (new StopwatchTest($"HttpMeterService::TryConnect"))
                    {
                        try
                        {
                            // registerCount is cast with checked, so a value outside 0 to 255
                            // throws OverflowException, which the catch below handles like any
                            // other connect failure; null passes through as null.
                            var resp = await PostAsync("meters/connect", new StringContent(JsonConvert.SerializeObject(new ConnectModel { registerCount = checked((byte?)registerCount), forceRefresh = forceRefresh }), Encoding.UTF8, "application/json"));
                            if (resp.IsSuccessStatusCode)
                            {
                                // The reply replaces the whole register cache, so state from a
                                // previous connection is dropped here.
                                _registerReadings = GetResponseObject<Dictionary<byte, RegisterStatusInfo>>(resp);
                                // An empty register list fails the connection even though the
                                // controller answered.
                                if (!_registerReadings.Any())
                                {
                                    connectStatusMessage.AppendLine(NoRegistersFoundOnTruck);
                                    connectResults.MetersOnline = false;
                                    connectResults.PrintTestResult = false;
                                    connectResults.RegisterCount = 0;
                                    connectResults.MeterStatus = NoRegistersFoundOnTruck;
                                    portSuccess = false;
                                    throw new Exception(NoRegistersFoundOnTruck);
                                }
                                else
                                {
                                    progress?.Invoke(new MeterConnectionProgressArgs { Progress = 90, Status = ConnectedToLCRNetwork });
                                    lcrNetworkOpened = true;
                                    connectResults.MetersOnline = true;
                                    connectResults.RegisterCount = _registerReadings?.Keys?.Count ?? 0;
                                }
                            }
                            else
                            {
                                string err = string.Empty;
                                try { err = GetResponseErrorString(resp); }
                                catch { err = MetersOffline; _instruments.Verbose("meter error response empty"); }

                                connectStatusMessage.AppendLine(err);
                                connectResults.MetersOnline = false;
                                connectResults.PrintTestResult = false;
                                connectResults.RegisterCount = 0;
                                connectResults.MeterStatus = err;
                                portSuccess = false;
                                throw new Exception(err);
                            }
                        }
                        catch (Exception err)
                        {
                            _instruments.Verbose("Could not open LCR network: " + err.Message);
                            await failureCallback(err.Message);
                        }
                    }
                }

                // Progress 100 is sent whenever a client exists, with text saying whether the LCR
                // network opened.
                progress?.Invoke(new MeterConnectionProgressArgs
                {
                    Progress = 100,
                    Status = lcrNetworkOpened ? $"{AppResources.Connected}" : $"{AppResources.CannotOpenLCRNetwork}"
                });
            }
            else
            {
                portSuccess = false;
                connectResults.ObcAvailable = false;
                connectResults.ControllerServiceRunning = false;
                connectResults.MetersOnline = false;
                connectResults.PrintTestResult = false;
                connectResults.ObcStatus = NoEndpointSpecified;

            }
            return connectResults;
        }

        private string GetResponseErrorString(HttpResponseMessage resp)
        {
            // Picks the best error text for a failed reply: the Message of a MeterErrorMessage
            // parsed from the body, or else the reason phrase. If that text is a number from 0 to
            // 255 that LCRConstants.ReturnCodes contains, the mapped text replaces it. The body is
            // read synchronously through .Result.
            var respMessage = resp.ReasonPhrase;
            if (resp.Content != null)
            {
                //try to deserialize into a model
                try
                {
                    respMessage = JsonConvert.DeserializeObject<MeterErrorMessage>(resp.Content?.ReadAsStringAsync().Result)?.Message ?? resp.ReasonPhrase;
                }
                catch
                {
                    respMessage = resp.ReasonPhrase;
                }

                // make sure the message isn't numeric, if it is, see
                // if it's an LCPLib error.  If it is, swap the message indiciates number
                byte retVal;
                if (byte.TryParse(respMessage, out retVal))
                {
                    if (LCRConstants.ReturnCodes.TryGetValue(retVal, out var value))
                    {
                        respMessage = value;
                    }
                }

            }
            return respMessage;
        }
        private T GetResponseObject<T>(HttpResponseMessage resp)
        {
            // Reads the body synchronously, logs it and deserializes it to T. Any failure,
            // including a body that does not parse, gives default(T): null for classes and
            // nullable types, and 0 for decimal.
            try
            {
                var rMsg = resp.Content.ReadAsStringAsync().Result;
                _instruments.Verbose($"MeterService.GetResponseObject:response data={rMsg}");
                return JsonConvert.DeserializeObject<T>(rMsg);
            }
            catch
            {
                return default(T);
            }
        }

        private async Task<Tuple<decimal, bool>> RequestCurrentGrossTotal(byte registerNumber)
        {
            // Returns the meter's gross counter and an error flag. The cached gross is the
            // fallback, so a failed request returns the last known value with the flag true.
            // Register 0 or an unknown register returns 0 without a request. Values below -1 are
            // published as NegativeMeterEvent, and the returned value is never below 0: -2.5
            // publishes and returns 0, while -0.5 returns 0 with no event.
            using (new StopwatchTest($"HttpMeterService::RequestCurrentGrossTotal (registerNumber='{registerNumber}')"))
            {

                bool isError = false;
                decimal grossTotal = 0M;

                if (registerNumber != 0)
                {
                    if (_registerReadings.ContainsKey(registerNumber))
                    {
                        // Use current value in case meter doesn't get back to us.
                        if (_registerReadings.TryGetValue(registerNumber, out var r))
                        {
                            grossTotal = r.GrossReading;
                        }

                        try
                        {
                            // The requested timeout of 3 is raised to 10 s by GetAsync's minimum.
                            var resp = await GetAsync($"meters/{registerNumber}/counter", 3);
                            if (resp.IsSuccessStatusCode)
                            {
                                grossTotal = GetResponseObject<decimal>(resp);
                            }
                            else
                            {
                                throw new Exception(GetResponseErrorString(resp));
                            }
                        }
                        catch (Exception ex)
                        {
                            isError = true;
                            LastError = ex.Message;
                        }
                    }
                }

                if (grossTotal < decimal.MinusOne)
                {
                    eventAggregator.GetEvent<NegativeMeterEvent>().Publish(new Tuple<byte, decimal>(registerNumber, grossTotal));
                }

                return new Tuple<decimal, bool>(Math.Max(grossTotal, decimal.Zero), isError);
            }
        }

        private async Task UpdateGrossReading(byte register, bool checkNoFlow = false)
        {
            // Refreshes the cached gross and runs the preset and no-flow checks. A changed
            // non-negative reading is stored, the no-flow stopwatch is reset and the method
            // returns, so those checks run only on a poll whose reading matches the cache.
            using (new StopwatchTest($"HttpMeterService::UpdateGrossReading (register='{register}')"))
            {
                var requestResults = await RequestCurrentGrossTotal(register);
                var delivery = requestResults.Item1 - _registerReadings[register].LastCheckpointReading;
                decimal grossReading = requestResults.Item1;

                if (_registerReadings.ContainsKey(register))
                {
                    if (grossReading != _registerReadings[register].GrossReading && grossReading >= decimal.Zero)
                    {
                        if (_noflowStopwatch.IsRunning)
                        {
                            _noflowStopwatch.Stop();
                            _noflowStopwatch.Reset();
                        }
                        _registerReadings[register].GrossReading = grossReading;
                        _instruments.Verbose($"MeterService - Register Gross={_registerReadings[register].GrossReading} | Register Checkpoint={_registerReadings[register].LastCheckpointReading} | Delivery={delivery}");
                        return;
                    }

                    // The preset fires once: it is compared with the gross reading, cleared and
                    // published as PresetEvent with its amount. Stopping the no-flow stopwatch
                    // here without a reset also keeps no-flow timing from starting again until
                    // something resets it.
                    if (_registerReadings[register].Preset > 0 && grossReading >= _registerReadings[register].Preset && _registerReadings[register].IsOpen)
                    {
                        decimal presetAmount = _registerReadings[register].Preset;
                        _instruments.Verbose($"MeterService - Preset: Preset amount={_registerReadings[register].Preset:F1} | register gross={grossReading:F1}", "PRESET");
                        _registerReadings[register].Preset = 0;
                        _noflowStopwatch.Stop();
                        eventAggregator.GetEvent<PresetEvent>().Publish(presetAmount);
                    }

                    // No-flow timing needs checkNoFlow, a non-negative delivery, a positive timer,
                    // an open register and an error-free read. A stopwatch stopped at zero is
                    // started, while one stopped with time on it, after a preset or SetNoFlow,
                    // stays stopped. Worked: with _noflowTimer 30, the first poll after more than
                    // 30000 ms of unchanged readings calls SetNoFlow.
                    if (checkNoFlow && delivery >= 0 && _noflowTimer > 0 && _registerReadings[register].IsOpen && !requestResults.Item2)
                    {
                        if (!_noflowStopwatch.IsRunning)
                        {
                            if (_noflowStopwatch.ElapsedMilliseconds == 0)
                                _noflowStopwatch.Restart();
                        }
                        else if (_noflowStopwatch.ElapsedMilliseconds > _noflowTimer * 1000)
                        {
                            _instruments.Verbose($"MeterService - No-Flow: Register Gross={_registerReadings[register].GrossReading} | Register Checkpoint={_registerReadings[register].LastCheckpointReading} | Delivery={delivery}", "NOFLOW");
                            SetNoFlow();
                        }
                    }
                }
                else
                {
                    throw new MeterException(string.Format(AppResources.RegisterNotInDictionaryFormat, register));
                }
            }
        }



        /// <summary>
        /// Generic method to POST a request to meter service running in the OBC.  Every call will be initialized
        /// using the _client instantiated object.
        /// 
        /// POST verb is mostly to command a meter to take some action (kinda analagous to a function/method call).
        /// </summary>
        /// <param name="webMethod"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> PostAsync(string webMethod, StringContent body = null, int? timeout = null, int? retries = null)
        {
            // Posts with retries. A 404 or a timeout waits 500 ms and tries again, and so does a
            // thrown exception; any other status returns at once. With retries 3, three 404s
            // return the last 404, while three exceptions return a synthetic 500 with 'The
            // operation failed'. A null body is sent as empty string content.
            retries ??= MAX_RETRIES;
            // The do-while runs at least once, so a retries value of 0 or less still makes a
            // single attempt.
            int attempts = 0;
            HttpResponseMessage resp = null;
            do
            {
                try
                {
                    // Each attempt gets its own token of max(timeout, 10) seconds, so 3 becomes 10
                    // and 60 stays 60. A cancelled request is turned into a 408 and retried like a
                    // 404.
                    var ts = TimeSpan.FromSeconds(Math.Max(timeout ?? 10, 10));
                    using (var tokenSource = new CancellationTokenSource(ts))
                    {
                        resp = await Task.Run(async () =>
                        {
                            try
                            {
                                return await _client.PostAsync(webMethod, body ?? new StringContent(""), tokenSource.Token);
                            }
                            catch (TaskCanceledException)
                            {
                                return new HttpResponseMessage(HttpStatusCode.RequestTimeout);
                            }
                        });
                    }

                    if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.RequestTimeout)
                    {
                        await Task.Delay(500);
                        attempts++;
                        _instruments.Verbose($"Attempt {attempts} to POST LCR Web Method '{webMethod}' failed with error code {resp.StatusCode}");
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    await Task.Delay(500);
                    attempts++;
                    _instruments.Verbose($"Attempt {attempts} to POST LCR Web Method '{webMethod}' failed with exception {ex.Message}");

                    if (attempts == retries)
                    {
                        resp = new HttpResponseMessage(HttpStatusCode.InternalServerError) { ReasonPhrase = "The operation failed" };
                    }
                }
            } while (attempts < retries);

            return resp;
        }

        /// <summary>
        /// Generic method to retrieve a JSON as a string instance from meter service running in the OBC.  Every 
        /// call will be initialized using the _client instantiated object.
        /// </summary>
        /// <param name="webMethod"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> GetAsync(string webMethod, int? timeout = null)
        {

            // Follows the same retry rules as PostAsync with a fixed three attempts: up to three
            // tries with 500 ms pauses on 404, timeout or exception. A synthetic 500 is returned
            // only when the third attempt throws.
            int attempts = 0;
            HttpResponseMessage resp = null;
            const int NUM_ATTEMPTS = 3;
            do
            {
                try
                {
                    var ts = TimeSpan.FromSeconds(Math.Max(timeout ?? 10, 10));
                    using (var tokenSource = new CancellationTokenSource(ts))
                    {

                        resp = await Task.Run(async () =>
                        {
                            try
                            {
                                return await _client.GetAsync(webMethod, tokenSource.Token);
                            }
                            catch (TaskCanceledException)
                            {
                                return new HttpResponseMessage(HttpStatusCode.RequestTimeout);
                            }
                        });
                    }
                    if (resp.StatusCode == HttpStatusCode.NotFound || resp.StatusCode == HttpStatusCode.RequestTimeout)
                    {
                        await Task.Delay(500);
                        attempts++;
                        _instruments.Verbose($"Attempt {attempts} to GET LCR Web Method '{webMethod}' failed with error code {resp.StatusCode}");
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    await Task.Delay(500);
                    attempts++;
                    _instruments.Verbose($"Attempt {attempts} to GET LCR Web Method '{webMethod}' failed with exception {ex}");

                    if (attempts == NUM_ATTEMPTS)
                    {
                        resp = new HttpResponseMessage(HttpStatusCode.InternalServerError) { ReasonPhrase = "The operation failed" };
                    }
                }
            } while (attempts < NUM_ATTEMPTS);
            return resp;
        }

        public void SetNoFlow()
        {
            // Stops the shared stopwatch without resetting it, so UpdateGrossReading will not
            // restart no-flow timing until a changed reading, an open, a close or an end delivery
            // resets it. It then logs the truck and trip from settings and publishes NoFlowEvent.
            _noflowStopwatch.Stop();
            _instruments.Info("NOFLOW timer hit on truck " + settings.TruckName + " during trip " + settings.TripCode, "METER_ACTIONS", settings.TripRefId, "Trip");
            eventAggregator.GetEvent<NoFlowEvent>().Publish();
        }

        #endregion
    }
}
