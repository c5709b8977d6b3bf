using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Wraps Plugin.Geolocator; Start and Stop report success as a bool instead of throwing.
    /// </summary>
    public interface IGpsManager
    {
        /// <summary>
        /// Internal encapsulated method to create and save the GPS event.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="eventCode"></param>
        /// <param name="eventType"></param>
        /// <param name="associatedObjctType"></param>
        /// <param name="associatedObjectRefId"></param>
        /// <param name="comment"></param>
        void CreateGpsEvent(Position position, string eventCode, string eventType,
                            string associatedObjctType, Guid associatedObjectRefId, string comment = null);

        /// <summary>
        /// The timeout is in whatever unit the implementation passes to the geolocator; may return
        /// null if no fix arrives in time.
        /// </summary>
        Task<Position> GetLocationAsync(int timeout);
        /// <summary>
        /// Returns the cached fix at once, which may be null or out of date.
        /// </summary>
        Position GetLastKnownLocation();
        bool IsGeolocationEnabled { get; }
        bool IsListening { get; }
        double? Latitude { get; }
        double? Longitude { get; }
        double? Altitude { get; }
        Task<bool> Start();
        Task<bool> Stop();
    }
}
