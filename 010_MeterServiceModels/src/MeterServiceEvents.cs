/*
 * Declares the enums, delegates and string constants shared by meter events. They cover why a
 * meter disconnected, what kind of transaction was metered, flow state, and who changed a
 * register's open state. Two static classes hold the message names for meter notifications and for
 * controller start/stop reading requests.
 */
namespace MeterService.Models
{
    public enum MeterDisconnectionReason
    {
        Error,
        Disposal,
        Other
    }

    public enum MeterTxnType
    {
        Delivered,
        Flushed,
        Cleared,
        Returned,
        PumpedOut,
        TransferredTo,
        PumpedFromDrum
    }

    /// <summary>
    /// Only three flow states exist, so a completed delivery has no value of its own here.
    /// </summary>
    public enum MeterStates
    {
        NotStarted,
        Flowing,
        Paused,
    }

    public enum MeterOpenChangedReason
    {
        Internal,
        User
    }

    public delegate void MeterStateChangedEventHandler(object sender, MeterStateChangedEventArgs e);
    public delegate void RegisterOpenChangedEventHandler(object sender, RegisterOpenChangedEventArgs e);

    /// <summary>
    /// Some constant names differ from their string values; for example, METER_READING_CHANGED is
    /// "ReadingChanged" and MANUAL_READING is "MeterManualMessage". Anything matching on the raw
    /// string must use the value, not the constant's name.
    /// </summary>
    public static class MeterMessages
    {
        public const string METER_OPEN_CHANGED = "MeterOpenChanged";
        public const string METER_READING_CHANGED = "ReadingChanged";
        public const string METER_CONNECTION_PROGRESS_CHANGED = "ConnectionProgressChanged";
        public const string METER_DISCONNECTED = "MeterDisconnected";
        public const string METER_CONNECTED = "MeterConnected";
        public const string MANUAL_READING = "MeterManualMessage";
    }


    public static class MeterControllerMessages
    {
        public const string START_READING = "StartReading";
        public const string STOP_READING = "StopReading";
    }

    /// <summary>
    /// Each value corresponds to one kind of progress update: running state, reading, or connection
    /// progress.
    /// </summary>
    public enum ProgressChangeType
    {
        MeterRunningChanged,
        MeterReadingChanged,
        MeterConnectionProgressChanged
    }
}
