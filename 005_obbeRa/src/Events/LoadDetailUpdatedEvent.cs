/*
 * Prism event published with a LoadDetail as its payload.
 */
using obbeRa.Models.DataModel;
using Prism.Events;

namespace obbeRa.Events
{
	public class LoadDetailUpdatedEvent : PubSubEvent<LoadDetail>
	{

	}
}
