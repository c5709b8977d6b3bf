/*
 * Declares the local database contract for trips, stops, orders, loads, activities, inventory,
 * assets, logs, audit records, settings and preferences, plus storage for compartments, BOLs and
 * items. Many entities have save, get, to-sync and mark-synced members, and several reject and
 * save methods report through a bool or an out message or id. The only awaited members are the
 * transaction begin and rollback, trip lookup and insert, sync-failure marking and the item-name
 * lookup.
 */
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
	/// <summary>
	/// Contract for all SQLIte.Net database entity operations.
	/// </summary>
	public interface IDeliveryDb
	{
		string CheckDatabaseIntegrity();
		bool AllOrdersOnTripAreComplete();
        /// <summary>
        /// Takes a quantity on hand that the caller has already computed, together with the ids of
        /// the transaction, item and location.
        /// </summary>
        void AuditIfInventoryIsNegative(double qtyOH, Guid inventoryTxnsRefId, Guid itemRefId, Guid invLocRefId);
        /// <summary>
        /// LogLevel is unqualified here and reaches this file through the imports, whereas the log
        /// methods name Log.LogLevel. The two parameters need not accept the same values.
        /// </summary>
        void CreateAuditRecord(string msg, string category, LogLevel level, Guid? parentRefId = null, string parentType = null);
		/// <summary>
		/// Same as the overload above but with an explicit timestamp. The parent id and type stay
		/// optional and default to null.
		/// </summary>
		void CreateAuditRecord(DateTime auditDate, string msg, string category, LogLevel level, Guid? parentRefId = null, string parentType = null);
        /// <summary>
        /// These generic batch members take an IList and return an int. Whether a transaction is
        /// used is decided per call through useTransaction.
        /// </summary>
        int BulkUpdate<T>(IList<T> items, bool useTransaction);
        int BulkInsert<T>(IList<T> items, bool useTransaction);
        int Reload<T>(IList<T> items);
        int Delete<T>(T entity);
        string CreateBackup();
		int DeleteAllLogs();
		void DeleteAllTrips();
		void DeleteAllInventory();
		void DeleteTaxesForOrderDetail(OrderDetail detail);
		void DeleteAutoAddedCharges(Guid orderRefId);
		void AddTaxItem(LineItemTax tax);
        void DeleteMessageQ(MessageQ msg);
		void DeleteStickReading(StickReading reading);
		int DeleteSyncedInventoryTransactions();
		bool DoAnyOrdersHaveInstructions();
		List<StopInstructionDTO> GetTripInstructions();
		List<InventoryLocation> GetAllInventoryLocations();
		List<OrderDetail> GetAllOrderDetails();
		List<Site> GetAllSites();
		List<AssetFillingRecord> GetAssetFills(Guid detailRefId);
		IEnumerable<AssetReading> GetAssetReadingsToSync();
		List<Inventory> GetCurrentInventory();
		Customer GetCustomer(Guid customerRefId);
		IEnumerable<Asset> GetCustomerAssets(Guid customerRefId, string assetGroupingKey = null);
		List<OrderDetail> GetDetailsForOrder(Guid orderRefId);
		List<FuelVendor> GetFuelVendorList(Guid? terminalRefId);
		List<Inventory> GetInventoryForVehicle(Guid vehicleRefId);
		InventoryLocation GetInventoryLocationForVehicle(Guid vehicleRefID);
		Guid? GetInventoryLocationRefIdForAssociatedObject(Guid objectRefId);
		IEnumerable<InventoryLocation> GetInventoryLocationsForAssociatedObject(Guid? objectRefId);
		Load GetLoad(Guid refId);
		List<Load> GetLoads();
        List<Load> GetLoadsWithDetails();
        List<Load> GetLoadsToSync();
        /// <summary>
        /// The range is given as DateTimeOffset. When only the range is passed, level is INFO and
        /// filter is the empty string.
        /// </summary>
        IEnumerable<Log> GetLogs(DateTimeOffset startTime, DateTimeOffset endTime, Log.LogLevel level = Log.LogLevel.INFO, string filter = "");
        Lookup GetLookup(string lookupType, string lookupKey);
		List<Lookup> GetLookups(string lookupType);
		List<MessageQ> GetMessageQtoProcess();
		List<InventoryTxn> GetOffloadInventoryTxns();
		/// <summary>
		/// Asset readings are requested through getAssetReadings, which defaults to false.
		/// </summary>
		Order GetOrder(Guid orderRefID, bool getAssetReadings = false);
		OrderDetail GetOrderDetail(Guid detailRefId);
        OrderDetail GetFullOrderDetail(Guid detailRefId);
        List<StickReading> GetStickReadings(Guid detailRefId);
        List<Order> GetOrders();
		List<Order> GetOrdersToSync();
        List<Order> GetOrdersWithDetails();
        Organization GetOrg();
		List<OrgAsset> GetOrgAssetsByDepotAndType(Guid? depotRefId, string assetType);
		OrgAsset GetOrgAssetByAssetId(string assetId);
		/// <summary>
		/// There are three preference getters. Because T appears only in the return type,
		/// GetPreferenceValue("k", "x") cannot infer T and binds to the string overload, while
		/// GetPreferenceValue&lt;int&gt;("k", 0) binds here with the default boxed as object.
		/// </summary>
		T GetPreferenceValue<T>(string preferenceKey, object defaultValue);
		float GetQuantityOnHandForProduct(Guid itemRefId, Guid locationRefId);
		List<ReconRptInventoryTxn> GetReconRptInvTxnsForVehicle(Guid vehicleRefId, MeterTxnType type);
		Session GetSession();
		string GetSetting(string settingsKey);
		Site GetSiteByRefId(Guid? refId);
		IEnumerable<Load> GetStartedLoads();
		IEnumerable<Order> GetStartedOrders();
        IEnumerable<Activity> GetStartedActivities();
		/// <summary>
		/// The predicate overload takes an expression tree rather than a delegate, so the filter
		/// can be inspected and translated, not just invoked.
		/// </summary>
		IEnumerable<T> GetTable<T>() where T : class;
		IEnumerable<T> GetTable<T>(Expression<Func<T, bool>> predicate) where T : class;
		List<Terminal> GetTerminals();
		List<Terminal> GetTerminalsHavingLocations(Guid? depotRefId);
		List<InventoryTxn> GetTransferInventoryTxns();
		Trip GetTrip();
		List<InventoryTxn> GetUnsyncedInventoryTxns();
		List<Photo> GetUnsyncedPhotos();
		bool HasTrip();
		bool InitDb();
		void InitTables();
		/// <summary>
		/// Returns a bool and also hands back a list of OrgAsset through taggedAssets.
		/// </summary>
		bool IsAssetTaggedWith(string assetId, string tag, out List<OrgAsset> taggedAssets);
		bool IsTagDefinedFor(Guid associatedObjectRefID, string tagName);
		Tuple<bool, bool> DoesObjectOptInOrOut(Guid associatedObjectRefID, string tagName);
		void MarkedTransactionsSynced(List<InventoryTxn> txns);
        void MarkOrderPosted(Order order);
        int MarkSyncedPhotos(List<Guid> idsToMark);
		void ProcessInventoryTransactions(List<InventoryTxn> transactions, bool recordNewTxn);
        void PurgeDatabase();
		/// <summary>
		/// Rejections return a bool with the explanation in the out message. For orders the photo
		/// file id may be null, and activities take an explicit rejection date.
		/// </summary>
		bool RejectOrder(Order order, string rejectReason, Guid? photoFileRefId, out string message);
		bool RejectLoad(Load load, string rejectReason, out string message);
		bool SaveAsset(Asset asset);
        /// <summary>
        /// Returns an AssetFillingRecord rather than void, and isPickup defaults to false.
        /// </summary>
        AssetFillingRecord SaveAssetFillRecord(AssetFillingRecord fillRecord, bool isPickup = false);
        void SaveStickReading(Guid orderDetailRefID, StickReading stickReading);
		bool SaveAssetReading(AssetReading reading);
        int AddGpsEvent(GpsEventLog gps);
        /// <summary>
        /// Unlike the bool-returning overload above, this one takes raw values instead of an
        /// AssetReading. It defaults readingType to "ASSET_READING" and comment to the empty
        /// string.
        /// </summary>
        void SaveAssetReading(Guid assocObjectRefId, Guid assetRefId, double readingValue, DateTime readingTime,
			string readingType = "ASSET_READING", string comment = "");
        void SaveInventory(Inventory inventory);
		void SaveInventoryFromDTOs(List<InventoryDTO> dtos);
		/// <summary>
		/// The load id comes back through loadId. The transaction list is optional and defaults to
		/// null, as it does in SaveOrder.
		/// </summary>
		bool SaveLoad(Load load, out int loadId, List<InventoryTxn> transactions = null);
		void SaveLoadDetail(LoadDetail detail);
        int SaveLog(Log log);
		/// <summary>
		/// The argument order differs between these overloads: here the level comes first, followed
		/// by params arguments, while the next overload takes the message first.
		/// </summary>
		int SaveLog(Log.LogLevel level, string logmsg, params object[] parameters);
		int SaveLog(string logmsg, Log.LogLevel level);
		void SaveMessageQ(MessageQ msg);
		void SaveOrder(Order order, List<InventoryTxn> transactions = null);
		void SaveOrderDetail(OrderDetail detail);
		void SaveOrderDetailInfo(OrderDetail detail);
		void SaveOrderHeader(Order order);
        void SavePhoto(Photo photo);
        int SaveSession(Session session);
		void SaveSetting(string settingKey, string settingvalue);
		void SaveTrip(Trip trip);
        bool SaveTripWithStops(Trip t);
        /// <summary>
        /// With no argument, the flag is set to true.
        /// </summary>
        void SetLastStopComplete(bool areAllStopsComplete = true);
		bool ShouldSendNotificationThatAllTripStopsAreComplete();
		void UpdateCustomerAssets(List<Asset> assets);
		void UpdateCustomerContacts(List<CustomerContact> contacts);
		void UpdateOrderDetailQty(Guid detailRefID);
        bool UpdateTripStops(Trip t);
        bool UpdateTripEtas(TripEtaUpdateDTO t);
        string GetOrderNumberForOrderDetail(Guid orderDetailRefId);
        decimal GetTotalAssetFilledQuantity(Guid assetRefId);
        void SetOrderDetailBol(Guid refId, string bolNumber);
        List<Activity> GetActivities();
        Activity GetActivity(Guid refId);
        List<Activity> GetActivitiesToSync();
        void MarkActivityPosted(Activity activity);
        void SaveActivity(Activity activity);
        bool RejectActivity(Activity activity, string rejectReason, DateTime rejectDate, out string message);
        #region Season 4 compartments, bols, items

        /// <summary>
        /// includeEmpty defaults to false, here and in GetBols.
        /// </summary>
        List<CompartmentViewModel> GetCompartments(bool includeEmpty = false);
        void UpdateCompartmentInventory(CompartmentInventory inv);
        List<CompartmentInventory> GetCompartmentInventoriesForItem(Guid itemRefId);
        /// <summary>
        /// The item id defaults to null, here and in ClearBols.
        /// </summary>
        void ClearCompartments(Guid? itemRefId = null);
        List<InventoryAdjustmentItemViewModel> GetCompartmentInventoryForAdjustment(Guid vehicleRefId);

        List<BolViewModel> GetBols(bool includeEmpty = false);
        List<BolViewModel> GetBolNumbers(Guid itemRefId, bool getEmptyBols);
        void UpdateBolInventory(BolInventory inv);
        List<BolInventory> GetBolInventoriesForItem(Guid itemRefId);
        void ClearBols(Guid? itemRefId = null);

        Item GetItem(Guid itemRefId);
        string GetUOMForItem(Guid itemRefId);
        bool IsBulkItem(string uom);
        bool IsServiceItem(string itemGroupName);
        int SaveItem(Item item);
        int SaveItem(ProductDTO dto);

        #endregion Season 4 compartments, bols, items

        /// <summary>
        /// Beginning and rolling back a transaction are awaited, while ending one is synchronous.
        /// </summary>
        Task<bool> BeginTransactionAsync();
        void EndTransaction();
        Task RollbackAsync();
        Task<Trip> GetTripByRefIdAsync(Guid tripRefId);
        Task InsertTripAsync(TripDTO trip);
        void UpdateTripEndTime(DateTimeOffset endTime);
        IEnumerable<OrderDetail> GetUndeliveredOrderDetails();
        void SetPreferenceValue(string preferenceKey, object value);
        string GetPreferenceValue(string preferenceKey, string defaultValue);
        T GetPreferenceValue<T>(string preferenceKey);
        void SetSyncPassed(bool passed);
        Task MarkSyncFailureAsync();
        string GetLastEndplateSequence();
        InventoryLocation GetInventoryLocation(Guid inventoryLocationRefId);
        /// <summary>
        /// The location is handed to a callback rather than being returned or passed out, alongside
        /// the bool result.
        /// </summary>
        bool TryGetInventoryLocation(Guid inventoryLocationRefId, Action<InventoryLocation> onFound);
        Task<string> GetItemName(Guid itemRefId);
    }
}
