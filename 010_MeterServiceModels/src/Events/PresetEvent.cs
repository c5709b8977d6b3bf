/*
 * Prism event handing a single decimal value to each subscriber.
 */
using Prism.Events;

namespace MeterService.Models.Events
{
    public class PresetEvent : PubSubEvent<decimal>
    {
    }
}
