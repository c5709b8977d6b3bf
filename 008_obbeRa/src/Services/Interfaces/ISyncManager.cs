using System;
using obbeRa.Models;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Runs background and manual sync with the back office.
    /// </summary>
    public interface ISyncManager
    {
        /// <summary>
        /// Gets the state.
        /// </summary>
        SyncState State { get; }
        /// <summary>
        /// Starts automatic in the background syncings.
        /// </summary>
        Task Start();
        /// <summary>
        /// Stops automatic in the background syncings.
        /// </summary>
        void Stop();
        /// <summary>
        /// The method starts manual sync and in case of success returns true and false otherwise
        /// </summary>
        Task<bool> StartManualSync(bool forceRefDataSync);
        /// <summary>
        /// Starts a sync specifically for uploading Docuements (currently designed for after a driver submits a trip).
        /// </summary>
        /// <returns></returns>
        Task<bool> StartUploadSync();

        /// <summary>
        /// forceRefDataSync is passed through just as in StartManualSync.
        /// </summary>
        Task RefreshReferenceData(bool forceRefDataSync);

        /// <summary>
        /// Stores the chosen trip on the device with the truck, trailer, odometer, start time and
        /// notes the driver confirmed for it.
        /// </summary>
        Task ReloadDeliveryDBWithTripMetadata(Guid tripId, string driver, Guid? actualTrailerRefId, Guid? actualTruckRefId, double? mileageStart, DateTime startTime, string notes, bool startedOnline);
    }
}
