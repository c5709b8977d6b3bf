namespace obbeRa.Models.Events
{
    /// <summary>
    /// Indicates a type of synchronization step.
    /// </summary>
    public enum SyncType
    {
        /// <summary>
        /// Indicates post of data back to server.
        /// </summary>
        Post,

        /// <summary>
        /// Indicates updating of reference data.
        /// </summary>
        RefData,
    }
}
