using System.Collections.Generic;

namespace LiquidControls.LCP02CE
{
    /// <summary>
    /// Return codes of a controller command (0 is success).
    /// </summary>
    public enum CommReturnCodes : byte
    {
        nceerr_NOERR = 0,
        STC_ER_CAN_NOT_DO_IT = 1
    }

    public enum MachineState : byte
    {
        Closed,
        Delivery,
        DeliveryStopped,
        DeliveryEnded
    }

    public enum SwitchStatus : byte
    {
        ManualStop = 0,
        Run = 1
    }

    /// <summary>
    /// Non-fatal bits of the delivery status word.
    /// </summary>
    public enum DeliveryStatus : ushort
    {
        PresetSetNotCompleted = 1 << 7
    }

    /// <summary>
    /// Bit positions of the fatal errors in the delivery status word (bits 0-6 and 11-15).
    /// </summary>
    public enum DeliveryError
    {
        CodeMemCorrupted = 0,
        TemperatureProbe = 1,
        HardwareWatchdog = 2,
        VCFInvalid = 3,
        TemperatureRange = 4,
        MeterNotCalibrated = 5,
        PulserError = 6,
        StoppedPowerDownOverMax = 11,
        PresetLsuFail = 12,
        StoppedLapPad = 13,
        PrinterError = 14,
        NVRAMCorrupted = 15
    }

    public static class LCRConstants
    {
        /// <summary>
        /// Texts of the return codes that a controller reply may carry as a bare number.
        /// </summary>
        public static readonly Dictionary<byte, string> ReturnCodes = new Dictionary<byte, string>
        {
            { (byte)CommReturnCodes.nceerr_NOERR, "No error" },
            { (byte)CommReturnCodes.STC_ER_CAN_NOT_DO_IT, "The controller cannot do this now" }
        };
    }
}
