/*
 * Prism event whose payload pairs a Guid with a float value.
 */
using Prism.Events;
using System;

namespace obbeRa.Events
{
	public class LoadDetailEditedEvent : PubSubEvent<Tuple<Guid, float>>
	{

	}
}
