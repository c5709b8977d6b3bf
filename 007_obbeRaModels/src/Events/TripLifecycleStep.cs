namespace obbeRa.Models.Events
{
    /// <summary>
    /// This represents the various, possible steps in the lifetime of a trip.
    /// </summary>
    public enum TripLifecycleStep
    {
        /// <summary>
        /// Implicit values from 0; appending keeps existing numbers stable.
        /// </summary>
        Started,
        Updated,
        Finished,
        StopsAdded,
        RefreshTrip,
        Tender
    }
}
