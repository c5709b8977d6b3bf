/*
 * Prism event carrying DeviceDeliveryInfo; MeterWatcher subscribes to copy totals from it.
 */
using Prism.Events;

namespace MeterService.Models.Events
{
    public class MeterReadingChangedEvent : PubSubEvent<DeviceDeliveryInfo>
    {
    }
}
