/*
 * A Prism event whose payload is a Terminal data-model object.
 */
using obbeRa.Models.DataModel;
using Prism.Events;

namespace obbeRa.Models.Events.Loads
{
    public class LoadTerminalChangedEvent : PubSubEvent<Terminal> { }
}
