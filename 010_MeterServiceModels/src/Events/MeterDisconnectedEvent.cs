/*
 * Prism event whose subscribers receive a MeterDisconnectionReason with each publish.
 */
using Prism.Events;

namespace MeterService.Models.Events
{
    public class MeterDisconnectedEvent : PubSubEvent<MeterDisconnectionReason>
    {
    }
}
