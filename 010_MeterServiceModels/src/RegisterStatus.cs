/*
 * Snapshot of one register's state: switch, machine, printer and delivery codes as raw numbers,
 * active-delivery and run-position flags, a return code and the current product name.
 */
namespace MeterService.Models
{
    public class RegisterStatus
    {
        public byte SwitchStatus { get; set; }
        public byte MachineState { get; set; }
        public bool ActiveDelivery { get; set; }
        public ushort DeliveryCode { get; set; }
        public byte PrinterStatus { get; set; }
        public ushort DeliveryStatus { get; set; }
        public bool InRunPosition { get; set; }
        public byte RetCode { get; set; }
        public string CurrentProduct { get; set; }
    }
}
