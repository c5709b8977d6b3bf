/*
 * Handler signature for events that carry TestFailedEventArgs.
 */
namespace obbeRa.EventHandlers
{
    public delegate void TestFailedEventHandler(object sender, TestFailedEventArgs e);
}
