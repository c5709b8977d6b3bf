using MeterService;
using MeterService.Models;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using obbeRa.Resources;

namespace obbeRa.Services
{
	/// <summary>
	/// Null Meter Service
	/// </summary>
	public class NullMeterService : IMeterService
	{
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public NullMeterService()
		{
		}

		#endregion


		#region IMeterService Interface Members

		/// <summary>
		/// Gets/sets the reason the meter was disconnected
		/// </summary>
		public MeterDisconnectionReason? DisconnectionReason => default(MeterDisconnectionReason);

		/// <summary>
		/// Gets a value indicating if we are connected
		/// </summary>
		public bool IsConnected => false;

		/// <summary>
		/// Pings the service
		/// </summary>
		/// <returns>Success flag</returns>
		public Task<bool> Ping() {
			// Ping always reports success even though IsConnected is false, so health checks pass
			// when no meter is present.
			return Task.FromResult(true);
		}

		/// <summary>
		/// Gets a value indicating if we are disconnecting
		/// </summary>
		public bool IsDisconnecting => false;

		/// <summary>
		/// Gets/sets a value indicating if the nozzle is open/active
		/// </summary>
		public bool IsNozzleOpen { get; set; }

		/// <summary>
		/// Occurs when an error is detected
		/// </summary>
		public event EventHandler<DataEventArgs<MeterErrorArgs>> MeterError;

		/// <summary>
		/// Gets the error message associated with last error
		/// </summary>
		public string LastError => string.Empty;

		/// <summary>
		/// Close the specified register (nozzle)
		/// </summary>
		/// <param name="registerNumber">Register number to close</param>
		/// <param name="forceClose">closes the port even if values cannot be read from the register</param>
		/// <param name="callback">Optional closing callback method</param>
		/// <returns>success flag</returns>
		public Task<bool> CloseRegister(byte registerNumber, bool forceClose = false, Func<Task> callback = null) {
			 // This always reports success, and the callback is never invoked.
			 return Task.FromResult(true);
		}

		/// <summary>
		/// Connects the meter service
		/// </summary>
		/// <param name="connectSuccessCallback">Action to take upon connecting successfully</param>
		/// <param name="connectFailureCallback">Action to take upon connection failure</param>
		/// <param name="connectProgressCallback">Report progress of connection attempt</param>
		/// <param name="registerCount">Optional number of registers to expect. If not specified default number of 1 will be used</param>
		/// <param name="forceRefresh">Optiona flag to force metrics refresh, regardless of connection state</param>
		public Task<MeterConnectionResults> Connect(Func<Task> connectSuccessCallback, Func<string, Task> connectFailureCallback, Action<MeterConnectionProgressArgs> connectProgressCallback = null, int? registerCount = null, bool forceRefresh = false) {

			// Build results structure
			var results = new MeterConnectionResults(AppResources.Culture) {
				ObcAvailable = true,
				ControllerServiceRunning = true,
				MetersOnline = true,
				ObcEndpointAddress = "NULL",
				ControllerServiceVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
				ControllerServiceCompatible = true,
				RegisterCount = registerCount ?? 1
			};

			// RegisterCount defaults to 1 when none is given; for example, null gives 1 and 3
			// gives 3. The version reported is the executing assembly's own version. The callbacks
			// are never invoked, so callers must act on the returned results.
			return Task.FromResult(results);
		}

		/// <summary>
		/// Closes the metering serice connection
		/// </summary>
		/// <param name="disconnectSuccessCallback">Action to take upon successful disconnect</param>
		/// <param name="disconnectFailureCallback">Action to take upon failure to disconnect</param>
		/// <returns>Success flag</returns>
		public Task<bool> Disconnect(Func<Task> disconnectSuccessCallback, Func<string, Task> disconnectFailureCallback) {
			// This always reports success, and neither callback is invoked.
			return Task.FromResult(true);
		}

		/// <summary>
		/// Disposes the service.
		/// </summary>
		public void Dispose()
		{}

		/// <summary>
		/// Completes the delivery
		/// </summary>
		/// <param name="registerNumber">Register to close</param>
		/// <param name="callback">Optional task to execute on delivery completed</param>
		/// <returns>Async task</returns>
		public Task<bool> EndDelivery(byte registerNumber, Func<DeviceSaleInfo, Task> callback) {
			// This reports success without calling the callback, so no sale info is ever
			// delivered.
			return Task.FromResult(true);
		}

		/// <summary>
		/// Gets the current delivery info
		/// </summary>
		/// <param name="registerNumber">Register number for which to retrieve info</param>
		/// <param name="checkNoFlow">Optional flag to check for no flow condition</param>
		/// <returns>The current delivery info</returns>
		public Task<DeviceDeliveryInfo> GetCurrentDeliveryInfo(byte registerNumber, bool checkNoFlow = false) {
			// This always returns null, so callers must handle a missing delivery info.
			return Task.FromResult<DeviceDeliveryInfo>(null);
		}

		/// <summary>
		/// Gets the current delivery total, including any post totalizer corrections
		/// </summary>
		/// <param name="registerNumber">Register number for which to retrieve the total</param>
		/// <returns>Current delivery total</returns>
		public Task<decimal> GetCurrentDeliveryTotal(byte registerNumber) {
			// The delivery total is always zero.
			return Task.FromResult(decimal.Zero);
		}

		/// <summary>
		/// Gets the gross meter total in gallons for the specified register
		/// </summary>
		/// <param name="registerNumber">Register for which to return total</param>
		/// <returns>The gross gallons</returns>
		public Task<decimal> GetCurrentGrossTotal(byte registerNumber) {
			// The gross total is always zero.
			return Task.FromResult(decimal.Zero);
		}

		/// <summary>
		/// Gets the meter info for the specified register
		/// </summary>
		/// <param name="registerNumber">Register number for which to retrieve info</param>
		/// <returns>Meter info</returns>
		public RegisterInfo GetRegisterInfo(byte registerNumber) {
			// This always returns null; callers must not dereference it without a check.
			return null;
		}

		/// <summary>
		/// Gets the meter register list
		/// </summary>
		/// <param name="onlyAvailableRegisters">Flag indicating to return only available registers OR all registers</param>
		/// <returns>The register list</returns>
		public List<RegisterInfo> GetRegisterList(bool onlyAvailableRegisters) {
			// This returns an empty list, never null, whatever the flag.
			return new List<RegisterInfo>();
		}

		/// <summary>
		/// Gets the status for the selected register
		/// </summary>
		/// <param name="registerNumber">Register for which to return status</param>
		/// <returns>The register status</returns>
		public Task<RegisterStatus> GetRegisterStatus(byte registerNumber) {
			// The status is always null.
			return Task.FromResult<RegisterStatus>(null);
		}

		/// <summary>
		/// Gets the shift total for the specified register
		/// </summary>
		/// <param name="registerNumber">Register for which to retrieve total</param>
		/// <param name="calibration">Optional product calibration for which to retrieve total or 255 for all</param>
		/// <returns>Tuple containing shift total and no flow condition boolean flag</returns>
		public Task<Tuple<decimal?, bool>> GetShiftTotal(byte registerNumber, byte calibration = 255) {
			// This returns a null total with the flag set to true.
			return Task.FromResult(new Tuple<decimal?,bool>(null, true));
		}

		/// <summary>
		/// Gets the totalizer value for the specified register
		/// </summary>
		/// <param name="registerNumber">The register id</param>
		/// <param name="useAllProducts">A flag indicating all products should be summed. This is valid for G+Series controllers only</param>
		/// <returns>Tuple containing totalizer value and software condition boolean flag</returns>
		public Task<Tuple<decimal?, bool>> GetTotalizerValue(byte registerNumber, bool useAllProducts = false) {
			// This returns a null value with the flag set to true, like GetShiftTotal.
			return Task.FromResult(new Tuple<decimal?, bool>(null, true));
		}

		/// <summary>
		/// Verifies the metering system configuration. Configures only if needed and admin password is specified.
		/// </summary>
		/// <returns>Boolean flag indicating success</returns>
		public bool InitSettingsIfNecessary() {
			// This reports the configuration as valid without checking anything.
			return true;
		}

		/// <summary>
		/// Gets a value indicating if the specified register is open
		/// </summary>
		/// <param name="registerNumber">Register number</param>
		/// <returns>Boolean flag indicating open/closed state for specified register</returns>
		public bool IsMeterOpen(byte registerNumber) {
			// This reports every register as open even though IsConnected is false.
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether there is a command pending on the specified register
		/// </summary>
		/// <param name="registerNumber">Register number</param>
		/// <returns>Boolean value indicating whether a command is currently in progress</returns>
		public bool IsRequestPending(byte registerNumber) {
			// No command is ever pending.
			return false;
		}

		/// <summary>
		/// Initializes the meter register for a delivery
		/// </summary>
		/// <param name="registerNumber">The register (nozzle) to open</param>
		/// <param name="product">Optional product identifier to select on open</param>
		/// <param name="callback">Optional opening callback method</param>
		/// <returns>success flag</returns>
		public Task<bool> OpenRegister(byte registerNumber, byte? product, Func<Task> callback) {
			// This reports success without calling the callback.
			return Task.FromResult(true);
		}

		/// <summary>
		/// Resets the register for the next delivery
		/// </summary>
		/// <param name="registerNumber">The register number</param>
		public void ResetForNextDelivery(byte registerNumber) {

		}

		/// <summary>
		/// Sets a pre-selected preset amount delivery limit
		/// </summary>
		/// <param name="registerNumber">The register number</param>
		/// <param name="amt">The amount to set</param>
		public Task SetPresetAmount(byte registerNumber, decimal amt) {
			// The preset amount is ignored.
			return Task.CompletedTask;
		}

		/// <summary>
		/// Prints open shift totals to the printer
		/// </summary>
		/// <param name="registerNumber">Register for which to print</param>
		/// <returns>Success flag</returns>
		public Task<bool> ShiftPrint(byte registerNumber) {
			 // This reports success without printing anything.
			 return Task.FromResult(true);
		}

		/// <summary>
		/// Displays a view of the manual reading app on the device
		/// </summary>
		public void ShowManualReadingMsg() {

		}

		/// <summary>
		/// Prints a message to the metering device's printer
		/// </summary>
		/// <param name="registerNumber">The register (nozzle) in use</param>
		/// <param name="messageToPrint">The message to print</param>
		/// <returns>success flag</returns>
		public Task<bool> UserPrint(byte registerNumber, string messageToPrint) {
			// The message is discarded, and success is still reported.
			return Task.FromResult(true);
		}

		/// <summary>
		/// Closes the specified register out for the next shift.
		/// </summary>
		/// <param name="registerNumber">Register to close</param>
		/// <param name="resetPreset">Flag indicating to reset the preset value</param>
		public void CloseoutRegister(byte registerNumber, bool resetPreset = false) {
		}

		/// <summary>
		/// Commands the meter to start the trip
		/// </summary>
		/// <param name="tripCode">The trip code</param>
		/// <param name="tripRefId">The trip refid</param>
		/// <param name="truckNumber">The trip truck number</param>
		/// <param name="meterCount">The total number of compartment meters</param>
		/// <param name="useNet">An optional flag to add net total info</param>
		/// <param name="useAllCalibrations">An optional flag to use all calibrations (for blended meters)</param>
		/// <returns>Dictionary, keyed by compartment (1, 2, ..., n), containing DeviceSaleInfoAudit list</returns>
		public Task<Dictionary<string, List<DeviceSaleInfoAudit>>> StartTrip(string tripCode, Guid tripRefId, string truckNumber, int? meterCount, bool? useNet, bool? useAllCalibrations) {
			// This returns an empty dictionary, never null, so callers that loop over compartments
			// do nothing.
			return Task.FromResult(new Dictionary<string, List<DeviceSaleInfoAudit>>());
		}

		/// <summary>
		/// Commands the meter to end the trip
		/// </summary>
		/// <param name="tripCode">The trip code</param>
		/// <param name="tripRefId">The trip refid</param>
		/// <returns>Dictionary, keyed by compartment (1, 2, ..., n), containing DeviceSaleInfoAudit list</returns>
		public Task<Dictionary<string, List<DeviceSaleInfoAudit>>> EndTrip(string tripCode, Guid tripRefId) {
			// This also returns an empty dictionary, never null.
			return Task.FromResult(new Dictionary<string, List<DeviceSaleInfoAudit>>());
		}

		/// <summary>
		/// Gets the last sale information
		/// </summary>
		/// <param name="registerNumber">Register for which to retrieve information</param>
		/// <returns>DeviceSaleInfo</returns>
		public Task<DeviceSaleInfo> GetLastSaleInfo(byte registerNumber) {
			// The last sale info is always null.
			return Task.FromResult<DeviceSaleInfo>(null);
		}

		/// <summary>
		/// Sets no flow mode on engaged registers
		/// </summary>
		public void SetNoFlow() {
		}

		#endregion
	}
}
