/*
 * Declares the handler signature for log-line events, taking a sender and LogLineEventArgs.
 */
namespace obbeRa.Models.Events
{
	public delegate void LogLineEventHandler(object sender, LogLineEventArgs e);
}
