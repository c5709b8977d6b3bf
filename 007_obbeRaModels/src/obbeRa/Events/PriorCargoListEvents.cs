/*
 * Prism pub/sub events that carry a prior-cargo compartment, one to empty it and one to add an
 * item to it.
 */
using Prism.Events;
using obbeRa.Models.ViewModels;

namespace obbeRa.Events
{
    public class PriorCargoEmptyCompartmentEvent : PubSubEvent<PriorCargoCompartmentViewModel>
    {
    }
    public class PriorCargoAddItemToCompartmentEvent : PubSubEvent<PriorCargoCompartmentViewModel>
    {
    }
}
