/*
 * Prism event published with the ILocationViewModel of a map pin.
 */
using obbeRa.Models.ViewModels;
using Prism.Events;

namespace obbeRa.Events
{
	public class MapPinClickedEvent : PubSubEvent<ILocationViewModel>
	{
	}
}
