/*
 * Declares the individual sync steps: fetching reference data and trip updates, signalling that
 * the last trip order is complete, and the post and transfer-fetch calls that each report success
 * as a bool.
 */
using obbeRa.Models.DataModel;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface ISyncWorker
    {
        Task GetReferenceData();
        Task GetTripUpdates();
        Task NotifyLastOrderOnTripIsComplete();
        Task<bool> PostAssetReadings();
        Task<bool> PostFleetAssetReadings();
        Task<bool> PostGpsEvents();
        Task<bool> PostInventoryTransactions();
        Task<bool> PostLoads();
        Task<bool> PostMessages();
        Task<bool> PostOrders();
        Task<bool> PostPhotos();
        Task<bool> PostActivities();
        Task<bool> GetTruckToTruckTransfers();       
    }
}
