/*
 * Prism event delivering a MeterOpenChangedInfo: register, reason and open flag.
 */
using Prism.Events;

namespace MeterService.Models.Events
{
    public class MeterOpenChangedEvent : PubSubEvent<MeterOpenChangedInfo>
    {
    }
}
