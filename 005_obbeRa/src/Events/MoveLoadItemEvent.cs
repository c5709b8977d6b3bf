/*
 * Prism event whose payload is the LoadDetail to be moved.
 */
using obbeRa.Models.DataModel;
using Prism.Events;

namespace obbeRa.Events
{
	public class MoveLoadItemEvent : PubSubEvent<LoadDetail>
	{

	}
}
