/*
 * Enumerates three trip states; NotStarted is zero and so the default.
 */
namespace obbeRa.Models.DataModel
{
    public enum TripStatus
    {
        NotStarted,
        InProgress,
        Completed
    }
}
