using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Interface defining requirements for a api client implementation.
    /// </summary>
    public interface ISolneRenAPI
    {
        /// <summary>
        /// Checks the current app version by querying the management server.
        /// </summary>
        /// <returns>String current version.</returns>
        Task<string> GetCurrentVersion();

        /// <summary>
        /// Check if the entered username, password and company code is valid.
        /// It users the default login service to connect to the management server.
        /// If login fails, it attempts to clear UI cookies to make the login work.
        /// This solves the problem of cookies being clobbered when switching companies.
        /// It is not possible to clear cookies in an ATS bound app, so they have to be
        /// cleared in the UI.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="companyCode"></param>
        /// <returns></returns>
        Task<JsonReturnMsg> CheckLogin(string userName, string password, string companyCode);

        /// <summary>
        /// Checks if device id is valid and registered for mobile apps.
        /// It uses the currently set company code, username, password.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        Task<Tuple<MobileDeviceDTO, string>> CheckIfDeviceExists(string deviceId);

        /// <summary>
        /// Requests registration for a device in the company database.
        /// It uses the currently set company code, username, password.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="deviceName"></param>
        /// <param name="deviceType"></param>
        /// <param name="platform"></param>
        /// <returns></returns>
        Task<KeyValuePair<Guid?, string>> RegisterDevice(string deviceId, string deviceName, string deviceType, string platform);

        /// <summary>
        /// Checks if mobile device has a valid license available.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="application"></param>
        /// <param name="versionNumber"></param>
        /// <returns></returns>
        Task<KeyValuePair<bool, string>> ValidateDeviceLicense(string deviceId, string application, string versionNumber);

        /// <summary>
        /// Posts the message to the managemen server.
        /// </summary>
        /// <param name="msg">message appropiately prepared.</param>
        /// <returns>true if post is successful, false if post fails.</returns>
        Task<bool> PostMessage(MessageQ msg);

        /// <summary>
        /// Transmits all new assets to Raptor
        /// </summary>
        /// <param name="assets"></param>
        /// <returns></returns>
        Task<bool> AddNewCustomerAssets(IEnumerable<Asset> assets);

        /// <summary>
        /// Call the service to post all data in one operation.
        /// </summary>
        /// <param name="order"></param>
        Task<bool> PostOrder(Order order);

        /// <summary>
        /// Called after a successful post and processing all received inventory will be deleted.
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        Task<bool> ConfirmPostOrder(Order order);

        /// <summary>
        /// Wrapper method to post load
        /// </summary>
        /// <param name="load"></param>
        /// <returns></returns>
        Task<bool> PostLoad(Load load);

        /// <summary>
        /// Post activity record.
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        Task<bool> PostActivity(Activity activity);

        /// <summary>
        /// Post photos as bytearray of accompanying file data.
        /// </summary>
        /// <param name="photos"></param>
        /// <returns></returns>
        Task<bool> PostPhotos(List<Photo> photos);

        /// <summary>
        /// Posts captured asset reading.
        /// </summary>
        /// <param name="readings"></param>
        /// <returns>truw if succcesful, false otherwise.</returns>
        Task<bool> PostAssetReadings(IEnumerable<AssetReading> readings);

        /// <summary>
        /// Posts gps events to mobilehub
        /// </summary>
        /// <param name="gpsEvents"></param>
        /// <returns>true if successful, false otherwise.</returns>
        Task<bool> PostGpsEvents(IEnumerable<GpsEventLog> gpsEvents);

        /// <summary>
        /// Posts inventory transactions to mobilehub.
        /// </summary>
        /// <param name="txns"></param>
        /// <returns></returns>
        Task<bool> PostInventoryTxns(IEnumerable<InventoryTxn> txns);

        /// <summary>
        /// Checks if the trip has unload and lock download flags that mean
        /// the trip data should be downloaded from the management server.
        /// </summary>
        /// <returns></returns>
        Task<Tuple<bool, bool>> CheckIfTripHasUpdates();

        /// <summary>
        /// Get list of planned vehicles for the given date.
        /// </summary>
        /// <param name="plannedTripStartDate"></param>
        /// <returns></returns>
        Task<List<string>> GetPlannedVehiclesForDate(DateTime plannedTripStartDate);

        /// <summary>
        /// Retrieve a filtered list of planned trips.
        /// </summary>
        /// <param name="vehicleID">filter by assigned vehicle</param>
        /// <param name="tripdate">filter planned for date yyyy-MM-dd</param>
        /// <returns></returns>
        Task<List<TripListDTO>> ListTrips(string vehicleID, DateTime tripdate);

        /// <summary>
        /// Gets a list of all trips assigned to a given driver/user
        /// </summary>
        /// <param name="userRefid">filter by driver</param>
        /// <param name="tripDate">filter planned for date yyyy-MM-dd</param>
        /// <returns></returns>
        Task<List<TripListDTO>> GetTripsAssignedToDriver(Guid userRefid, DateTime tripDate);

        /// <summary>
        /// Retrieve an updated trip for the driver.
        /// </summary>
        /// <returns></returns>
        Task<Trip> GetTripUpdates();

        /// <summary>
        /// Double checked the ETAs of remaining stops in the trip according to current conditions.
        /// </summary>
        /// <returns></returns>
        Task<TripEtaUpdateDTO> GetEtaUpdates();

        /// <summary>
        /// Text search new customers withing specified distance.
        /// </summary>
        /// <param name="filterText">Filter clause.</param>
        /// <returns></returns>
        Task<List<CustomerDTO>> SearchForCustomers(string filterText, Position pos);

        /// <summary>
        /// Query for available recently downloaded orders within the disatance
        /// specified.
        /// </summary>
        /// <returns></returns>
        Task<List<OrderDTO>> SearchForOrders(Position pos);

        /// <summary>
        /// Adds an order the current trip.
        /// </summary>
        /// <param name="tripRefId"></param>
        /// <param name="orderRefId"></param>
        /// <returns>true if successful, false if fail.</returns>
        Task<bool> ClaimOrderForTrip(Guid tripRefId, Guid orderRefId);

        /// <summary>
        /// Text search new products for the selected/existing customer.
        /// </summary>
        /// <param name="filterText"></param>
        /// <returns></returns>
        Task<List<ProductDTO>> SearchForProducts(Guid customerRefId, string filterText);

        /// <summary>
        /// Create a new order for an existing customer.
        /// </summary>
        /// <param name="customerRefId"></param>
        /// <param name="downloadAssets">also download the customers associated assets</param>
        /// <param name="copyLast">tee up any quick order items from the last order</param>
        /// <returns>A tuple with the new Order, associated Assets, recent Items, Contacts</returns>
        Task<Tuple<Order, List<Asset>, List<Item>, List<CustomerContact>>> CreateNewOrder(Guid customerRefId, bool copyLast, bool isCod, bool downloadAssets);

        /// <summary>
        /// Checks reference data for changes and returns that depending on client
        /// request.
        /// </summary>
        /// <returns></returns>
        Task<JsonReturnMsg> GetReferenceData();

        /// <summary>
        /// Called when all trips have been complete 
        /// and the trip has been unloaded.
        /// </summary>
        /// <param name="trip"></param>
        /// <param name="inventory"></param>
        /// <returns></returns>
        Task<bool> NotifyMobileHubAllStopsAreComplete(Trip trip, InventorySnapshotDTO inventory);

        /// <summary>
        /// Called when current driver wants to give back the trip so someone else can drive.
        /// </summary>
        /// <param name="tripRefId"></param>
        /// <returns></returns>
        Task<bool> UnstartTrip(Guid tripRefId);

        /// <summary>
        /// Sends the trip's endplates; returns (false, error) when the server refuses them.
        /// </summary>
        Task<Tuple<bool, string>> AddEndplateAsync(string companyCode, string tripCode, Guid deviceRefId, string endplates);

        /// <summary>
        /// Post the given details to the MobileHub server, returning a trip
        /// that is loaded with the trip stops.
        /// </summary>
        /// <param name="tripRefId"></param>
        /// <param name="vehicle"></param>
        /// <param name="trailer"></param>
        /// <param name="odometer"></param>
        /// <param name="notes"></param>
        /// <param name="deviceRefId"></param>
        /// <param name="totalizers"></param>
        /// <returns>The server updated trip at start of trip or null if failed.</returns>
        Task<Trip> StartTrip(Guid tripRefId, string vehicle, string trailer, double odometer, string notes,
           Guid deviceRefId, string obcMacAddress, string obcServiceVersion,
           Dictionary<int, decimal> totalizers);

        /// <summary>
        /// Posts final trip data to the management server and marks the matching
        /// support record as unloaded.
        /// </summary>
        /// <param name="totalizers"></param>
        /// <param name="inventory"></param>
        /// <returns></returns>
        Task<bool> EndTrip(Dictionary<int, decimal> totalizers, FleetVehicleCompartmentBOLInventory inventory);

        /// <summary>
        /// Detects available network connection usable by service calls.
        /// </summary>
        /// <returns></returns>
        bool ConnectionAvailable();

        /// <summary>
        /// Detects if supplied server name is connecable.  If server name is null, it tests the currently
        /// configured server.
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        Task<bool> IsConnected(string serverName = null);

        /// <summary>
        /// Checks if PIN is match.
        /// </summary>
        /// <param name="pin">The PIN code.</param>
        /// <param name="usage">What permissions to check - will be "DRIVER"</param>
        /// <param name="username">If not on, uses current settings.</param>
        /// <param name="password">If not on, uses current settings</param>
        /// <returns>True if matching code, false otherwise.</returns>
        Task<bool> CheckIfResetPINIsValid(string pin, string usage, string username=null, string password=null);

        /// <summary>
        /// Returns only the DTO, with no success flag like the by-weight variant below has.
        /// </summary>
        Task<PretripInventoryDTO> GetInventoryForAsset(string assetId);


        /// <summary>
        /// Gets data needed by driver pre-trip BOL scan for verification, data like
        /// loaded quantity for the given weight criteria. If no weight is specified,
        /// all items are returned.
        /// </summary>
        /// <param name="tractorId">The id of the driver's tractor.</param>
        /// <param name="trailerId">The id of the driver's trailer, if assigned.</param>
        /// <param name="tripRefId">The current trip for the driver.</param>
        /// <param name="weight">The weight on the scale.</param>
        /// <returns></returns>
        Task<Tuple<bool, PretripInventoryDTO>>GetPretripInventoryForAssetByWeight(string tractorId, string trailerId, Guid tripRefId, decimal? weight = null);

        /// <summary>
        /// Gets the total delivered for a set of orders of a given trip.
        /// </summary>
        /// <param name="tripRefId"></param>
        /// <param name="weight"></param>
        /// <returns></returns>
        Task<Tuple<bool, PosttripWeightTotalsDTO>> GetPosttripDeliveredTotalForAssetByWeight(Guid tripRefId, decimal? weight = null);


        /// <summary>
		/// Gets terms of service version via getTermsOfServiceVersion.
		/// </summary>
		/// <returns></returns>
		Task<string> GetTermsOfServiceVersion(string companyCode);


		/// <summary>
		/// Returns the full text of terms and service.
		/// </summary>
		/// <param name="companyCode"></param>
		/// <returns></returns>
		Task<string> GetTermsOfService(string companyCode);


		/// <summary>
		/// Checks if asset is on customers Identified list
		/// and if matches the delivery, renturns okay
		/// otherwise, returns the reason for it being stale.
		/// </summary>
		/// <param name="barcode"></param>
		/// <param name="accountNumber"></param>
		/// <param name="parentAccountNumber"></param>
		/// <returns></returns>
		Task<Tuple<string, Asset>> CheckIfAssetIsStale(string barcode, string accountNumber, string parentAccountNumber);

		/// <summary>
		/// Build a URL Base in service url.
		/// </summary>
		/// <param name="serverName"></param>
		/// <returns></returns>
		string BuildBaseUrlString(string serverName);

		/// <summary>
		/// Builds a Raptor Posts API url.
		/// </summary>
		/// <returns></returns>
		string BuildRaptorApiString();

        /// <summary>
        /// Returns the transfers together with the products they reference, so the items can be
        /// saved locally before the transactions.
        /// </summary>
        Task<Tuple<List<InvTxnDTO>, List<ProductDTO>>> GetUnpostedTruckToTruckTransfers(Guid truckInventoryLocationRefId);

        /// <summary>
        /// Sends a request to create a trip to Raptor and complete all the steps
        /// of creating a trip.
        /// </summary>
        /// <param name="trip"></param>
        /// <returns></returns>
        Task<Tuple<bool, string>> CreateTrip(TripDTO trip);

        /// <summary>
        /// Sends the trip's vehicle and trailer; a refusal returns false, or throws when asked to.
        /// </summary>
        Task<bool> UpdateTrip(TripDTO trip, bool throwOnError);

        /// <summary>
        /// Posts a vehicle's odometer reading; null when the server refuses it.
        /// </summary>
        Task<OdometerCheckpointDTO> PostOdometerReading(double odometer, string vehicleCode, DateTime readingTimeUtc, string notes, int checkpointType, double latitude, double longitude, double altitude);

        /// <summary>
        /// Null when the server has no earlier odometer reading for the vehicle.
        /// </summary>
        Task<double?> GetLastOdometerReading(Guid vehicleRefId);
        Task<List<TotalizerDTO>> GetLastTotalizerReadings(Guid vehicleRefId);
        Task<List<TaxResponseDTO>> GetOrderTaxes(TaxRequestDTO taxRequest);
        /// <summary>
        /// Uses the same request type as GetOrderTaxes but returns the charges as order detail
        /// lines.
        /// </summary>
        Task<List<OrderDetail>> GetOrderCharges(TaxRequestDTO request);

        Task<PointOfInterestSearchResultDTO> SearchPointsOfInterest(PointOfInterestSearchDTO poiSearch);

        Task<List<MobileForm>> GetMobileForms();
    }
}
