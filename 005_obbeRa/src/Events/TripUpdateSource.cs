/*
 * Marks whether a trip update came from the device or the server.
 */
namespace obbeRa.Events
{
    public enum TripUpdateSource
    {
        FromMobile,
        FromServer
    }
}
