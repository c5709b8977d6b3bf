/*
 * Prism event carrying a string payload from publisher to subscribers.
 */
using Prism.Events;

namespace MeterService.Models.Events
{
    public class MeterWaitEvent : PubSubEvent<string>
    {
    }
}
