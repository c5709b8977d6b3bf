/*
 * Combines a progress change type, a delivery reading and a percentage value.
 */
namespace MeterService.Models
{
    public class ProgressChangeData
    {
        public ProgressChangeType ProgressChangeType { get; set; }
        public DeviceDeliveryInfo DeviceDeliveryInfo { get; set; }
        public int ProgressPercentage { get; set; }
    }
}
