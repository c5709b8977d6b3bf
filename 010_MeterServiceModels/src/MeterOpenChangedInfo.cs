/*
 * Payload for MeterOpenChangedEvent: register, reason and whether it is open.
 */
namespace MeterService.Models
{
    public class MeterOpenChangedInfo
    {
        public byte Register { get; set; }
        public MeterOpenChangedReason Reason { get; set; }
        public bool Open { get; set; }
    }
}
