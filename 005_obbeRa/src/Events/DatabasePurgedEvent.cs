using Prism.Events;

namespace obbeRa.Events
{
	/// <summary>
	/// This represents an event that when the DB is purged to view anything that cares.
	/// </summary>
	public class DatabasePurgedEvent : PubSubEvent
	{

	}
}
