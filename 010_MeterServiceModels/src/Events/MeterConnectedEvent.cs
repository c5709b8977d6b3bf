/*
 * Payload-free Prism event; subscribers receive only the notification itself.
 */
using Prism.Events;

namespace MeterService.Models.Events
{
    public class MeterConnectedEvent : PubSubEvent
    {
    }
}
