/*
 * Prism pub-sub event that hands a single string payload to subscribers.
 */
using Prism.Events;

namespace MeterService.Models.Events
{
    public class ManualReadingEvent : PubSubEvent<string>
    {
    }
}
