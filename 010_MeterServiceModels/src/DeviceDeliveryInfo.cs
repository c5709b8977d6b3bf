/*
 * Pairs a register number with delivery and gross totals, consumed by MeterWatcher on reading
 * events.
 */
namespace MeterService.Models
{
    public class DeviceDeliveryInfo
    {
        public byte RegisterNumber { get; set; }
        public decimal DeliveryTotal { get; set; }
        public decimal GrossTotal { get; set; }
    }
}
