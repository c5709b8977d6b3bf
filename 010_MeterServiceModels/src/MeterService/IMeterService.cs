/*
 * Declares the contract a meter service offers to the rest of the app. Callers connect and
 * disconnect through callbacks, can start and end trips that return sale audits keyed by string,
 * and work with individual registers identified by a byte number. Per-register operations cover
 * opening and closing a register, reading delivery, totalizer and shift values, setting presets,
 * ending deliveries and printing. Failures surface through the LastError text and the MeterError
 * event, and the service is disposable.
 */
using MeterService.Models;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MeterService
{
    public interface IMeterService : IDisposable
    {
        bool IsConnected { get; }
        bool IsDisconnecting { get; }
        string LastError { get; }
        /// <summary>
        /// Nullable, so an implementation can report that no disconnection reason is set.
        /// </summary>
        MeterDisconnectionReason? DisconnectionReason { get; }
        bool IsNozzleOpen { get; set; }

        bool InitSettingsIfNecessary();

        void CloseoutRegister(byte registerNumber, bool resetPreset = false);


        Task<bool> Ping();

        /// <summary>
        /// The two trip methods return the same shape: lists of sale audits grouped under string
        /// keys. The nullable settings let a caller leave a value unspecified.
        /// </summary>
        Task<Dictionary<string, List<DeviceSaleInfoAudit>>> StartTrip(string tripCode, Guid tripRefId, string truckNumber, int? meterCount, bool? useNet, bool? useAllCalibrations);
        Task<Dictionary<string, List<DeviceSaleInfoAudit>>> EndTrip(string tripCode, Guid tripRefId);

        /// <summary>
        /// Outcomes arrive two ways: the returned results and the success or failure callbacks. The
        /// failure callback receives a message string. The progress callback and the register count
        /// are optional.
        /// </summary>
        Task<MeterConnectionResults> Connect(Func<Task> connectSuccessCallback, Func<string, Task> connectFailureCallback, Action<MeterConnectionProgressArgs> connectProgressCallback = null, int? registerCount = null, bool forceRefresh = false);
        Task<bool> Disconnect(Func<Task> disconnectSuccessCallback, Func<string, Task> disconnectFailureCallback);


        List<RegisterInfo> GetRegisterList(bool onlyAvailableRegisters);
        RegisterInfo GetRegisterInfo(byte registerNumber);


        Task<RegisterStatus> GetRegisterStatus(byte registerNumber);

        Task<bool> OpenRegister(byte registerNumber, byte? product, Func<Task> callback);
        /// <summary>
        /// forceClose lets a caller ask to close a register even when a normal close would not
        /// proceed.
        /// </summary>
        Task<bool> CloseRegister(byte registerNumber, bool forceClose, Func<Task> callback);


        void SetNoFlow();

        Task<bool> EndDelivery(byte registerNumber, Func<DeviceSaleInfo, Task> callback);
        Task<bool> ShiftPrint(byte registerNumber);
        Task<bool> UserPrint(byte registerNumber, string messageToPrint);


        Task<DeviceSaleInfo> GetLastSaleInfo(byte registerNumber);
        void ResetForNextDelivery(byte registerNumber);
        Task<decimal> GetCurrentGrossTotal(byte registerNumber);

        Task<DeviceDeliveryInfo> GetCurrentDeliveryInfo(byte registerNumber, bool checkNoFlow = false);
        Task<Tuple<decimal?, bool>> GetTotalizerValue(byte registerNumber, bool useAllProducts = false);
        Task<Tuple<decimal?, bool>> GetShiftTotal(byte registerNumber, byte calibration = 0xFF);        // 0xff - default to current cal
        Task SetPresetAmount(byte registerNumber, decimal amt);
        bool IsMeterOpen(byte registerNumber);
        bool IsRequestPending(byte registerNumber);
        void ShowManualReadingMsg();
        /// <summary>
        /// Error details arrive wrapped in Prism's DataEventArgs, which carries the MeterErrorArgs
        /// payload.
        /// </summary>
        event EventHandler<DataEventArgs<MeterErrorArgs>> MeterError;
    }
}
