using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Contract for the proof-of-delivery helpers that build loads, orders and inventory
    /// transactions and read per-customer and per-vehicle settings. Implementations are resolved
    /// through this interface, so any signature change here reaches every caller.
    /// </summary>
    public interface IPODHelpers
    {
        /// <summary>
        /// Attempts to build a new geofence our of the given lat, lon and radius.
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        GeoFence BuildGeofence(double? latitude, double? longitude, int? radius);
        /// <summary>
        /// The meter and compartment arguments are optional and default to null, so callers that do
        /// not use meters can leave them out. Totalizer start and stop values are passed as they
        /// were read.
        /// </summary>
        InventoryTxn BuildInvTxn(string transType, Guid itemRefId, Guid? fromLocRefId, Guid? toLocRefId, double qty, string refNo, double? alternateQty, Guid? assocObjRefId, int? meterNumber = null, double? startTotalizer = null, double? stopTotalizer = null, string fromCompartment = null, string toCompartment = null);
        /// <summary>
        /// This overload adds a free-text comment and extra data. Because both overloads share
        /// their leading parameters, a call with a string in the ninth position binds here rather
        /// than to the meter overload.
        /// </summary>
        InventoryTxn BuildInvTxn(string transType, Guid itemRefId, Guid? fromLocRefId, Guid? toLocRefId, double qty, string refNo, double? alternateQty, Guid? assocObjRefId, string comment, string extraData = null, int? meterNumber = null, double? startTotalizer = null, double? stopTotalizer = null, string fromCompartment = null, string toCompartment = null);
        /// <summary>
        /// Builds a load from the orders alone, without a trip argument.
        /// </summary>
        Load BuildLoadForOrders(IEnumerable<Order> orders);
        /// <summary>
        /// Same as the overload above, but the load is built against the given trip.
        /// </summary>
        Load BuildLoadForOrders(IEnumerable<Order> orders, Trip trip);
        /// <summary>
        /// The trip is optional. When it is null, the implementation decides which trip applies.
        /// </summary>
        Load BuildLoadForProducts(IEnumerable<TripItem> products, Trip trip = null);

        /// <summary>
        /// Builds a set of load details (curretnly distinct by itemref)for the purpose of being included in a load transaction.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="loadRefId"></param>
        /// <returns></returns>
        List<LoadDetail> BuildLoadDetailListForItems(IEnumerable<TripItem> items, Guid loadRefId);

        /// <summary>
        /// Constructs a new order object.
        /// </summary>
        /// <param name="customerRefId">Reference id of the customer to whom the order gets delivered.</param>
        /// <param name="copyLast">Line Items on the new order should be copied from the last order delivered to the given customer?</param>
        /// <returns>A newly constructed order object.</returns>
        Task<Order> BuildNewOrder(Guid customerRefId, List<OrderDetail> details = null, bool copyLast = false, bool isCod = false, bool downloadAssets = true);
        /// <summary>
        /// Fills the passed inventory list with corrections before the trip starts. It returns
        /// nothing, so the list it is given is what it works on.
        /// </summary>
        void BuildPretripStockCorrections(List<InventoryDTO> inventory);
        /// <summary>
        /// Takes no arguments, so it works on inventory already stored on the device.
        /// </summary>
        void AlignInventoryWithCompartments();
        /// <summary>
        /// The operation name and the parent id identify what the snapshot belongs to.
        /// </summary>
        InventorySnapshotDTO BuildInventorySnapshot(string operation, Guid operationParentRefId);
        /// <summary>
        /// Queues the snapshot rather than returning it. Use BuildInventorySnapshot when the caller
        /// needs the object itself.
        /// </summary>
        void EnqueueInventorySnapshot(string operation, Guid operationParentRefId);

        /// <summary>
        /// Calculate the amount delivered on the current truck for the given itemRefId from inventory txns created since the start of the current load
        /// </summary>
        /// <param name="truckLocRefId">Inventory location of the current truck.</param>
        /// <param name="itemRefId"></param>
        /// <returns></returns>
        float CalcTotalProductDeliveredAccordingToTxns(Guid vehicleRefId, MeterTxnType type);

        /// <summary>
        /// A false result is meant to keep the trip open.
        /// </summary>
        bool CanFinishTrip();

        /// <summary>
        /// Records a driver's manual inventory override. Both the original and the corrected
        /// quantity are passed, so the audit keeps the difference between them.
        /// </summary>
        void CreateAuditRecordForInventoryOverride(string driverName, string tripCode, string vehicleCode, string itemId, double origQty, double correctedQty);

        /// <summary>
        /// Builds a PODTripMate event message and enqueues it.
        /// </summary>
        /// <param name="event"></param>
        /// <param name="description"></param>
        /// <param name="startTime"></param>
        void CreateEventMessage(string eventCode, string description, DateTime startTime, DateTime endTime, Guid associatedObjectRefId, Guid? secondaryRefId = null);
        /// <summary>
        /// The meter ticket text is passed in already formatted. This call only wraps it in a
        /// message.
        /// </summary>
        void CreateMeterTicketPDFMessage(Guid orderRefId, string meterTicketText);

        /// <summary>
        /// minutesOut is a string and is passed through as given.
        /// </summary>
        void CreateDriverOnTheWayMessage(Guid orderRefId, string extraMessage, string minutesOut);

        /// <summary>
        /// Returns a value indicating whether the product qty established by
        /// comparing the delta between the starting and the ending meter
        /// matches the product qty calculated based on inventory txns that
        /// resulted as a  product delivery.
        /// </summary>
        /// <param name="startingTotalizer"></param>
        /// <param name="endingTotalizer"></param>
        /// <param name="inventoryTransactionQty"></param>
        /// <returns></returns>
        bool DoesMeterQtyMatchInvQty(float totalProductDeliveredAccordingToMeter, float totalProductDeliveredAccordingToTxns);

        /// <summary>
        /// Returns a value indicating whether the product qty established based
        /// switch weight delta matches the product qty established based on
        /// inventory txns that resulted as a  product delivery.
        /// </summary>
        /// <param name="loadWeightQuantity"></param>
        /// <param name="inventoryTransactionQty"></param>
        /// <returns></returns>
        bool DoesWeightQtyMatchInvQty(float totalProductDeliveredAccordingToWeight, float totalProductDeliveredAccordingToTxns);

        /// <summary>   
        /// Retrieves the customer asset indicated by the barcode or DB Asset.
        /// In combination with it's currentity of processing we decide what or whether an asset should be created.
        /// </summary>
        /// <param name="barcode">The barcode.</param>
        /// <param name="customerID">Customer ID of the customer to which the asset belongs.</param>
        /// <returns></returns>
        Task<Asset> GetCustomerAssetFromBarcode(string barcode, Guid customerRefId, string accountNumber, string parentAccountNumber, string itemSubGroup, string itemId, Guid detailRefId, Asset asset = null);

        /// <summary>
        /// Returns the collection of inventory items tracked on a particular truck.
        /// </summary>
        /// <param name="vehicleRefId"></param>
        /// <returns></returns>
        List<InventoryItem> GetInventoryItemsForVehicle(Guid vehicleRefId);

        /// <summary>
        /// Get the queryable list of order details from orders
        /// </summary>
        /// <param name="orders"> Collection of customer orders</param>
        /// <returns>Collection of Trip Items (products)</returns>
        IEnumerable<TripItem> GetProductsOnOrders(IEnumerable<Order> orders);

        /// <summary>
        /// Get the queryable list of order details from the database
        /// </summary>
        /// <returns>Collection of Trip Items (products)</returns>
        IEnumerable<ProductDTO> GetProductsOnOrders();

        /// <summary>
        /// Products drawn from loads, unlike GetProductsOnOrders, which reads them from orders.
        /// </summary>
        IEnumerable<ProductDTO> GetProductsOnLoads();

        /// <summary>
        /// Products currently carried on the truck.
        /// </summary>
        IEnumerable<ProductDTO> GetProductsOnTruck();

        /// <summary>
        /// Get the list of customers on all orders.
        /// </summary>
        /// <returns>Collection of Trip Items (products)</returns>
        IEnumerable<CustomerDTO> GetCustomersOnOrders();

        /// <summary>
        /// The trip is optional. When it is null, the implementation picks which trip to use.
        /// </summary>
        Guid GetVehicleRefId(Trip trip = null);

        /// <summary>
        /// Reports whether any order on the trip has been started.
        /// </summary>
        bool HaveAnyOrdersOnTripBeenStarted();

        /// <summary>
        /// These three overloads share one name and take an order, a load or an activity as the
        /// stop. A true result means some other stop has been started but not finished.
        /// </summary>
        bool AreAnyOtherStopsStartedButNotFinished(Order order);
        bool AreAnyOtherStopsStartedButNotFinished(Load load);
        bool AreAnyOtherStopsStartedButNotFinished(Activity activity);

        /// <summary>
        /// Decided from the unit of measure string alone.
        /// </summary>
        bool IsProductPumpFromDrum(string uom);

        /// <summary>
        /// Decided from the item group name.
        /// </summary>
        bool IsFuelItem(string itemGroupName);

        /// <summary>
        /// Decided from the item group.
        /// </summary>
        bool CanGravityDrop(string itemGroup);

        /// <summary>
        /// Decided from the item group name.
        /// </summary>
        bool IsServiceItem(string itemGroupName);

        /// <summary>
        /// This is a per-customer setting.
        /// </summary>
        bool AllowAssetOverfill(Guid customerRefId);

        /// <summary>
        /// The usage parameter defaults to "reset". The username and password are optional for
        /// other usages.
        /// </summary>
        Task<bool> IsResetPINValid(string pin, string usage = "reset", string username = null, string password = null);

        /// <summary>
        /// Helper function to determine whether customer uses device scans for determining what residential tanks get delivered
        /// NOTE: if customerRefId is null then returns the general DefaultStatus.
        /// </summary>
        /// <param name="customerRefId"></param>
        /// <returns></returns>
        TriStateSettingsPreferences IsStickReadingRequiredForTankAssets(Guid customerRefId);

        /// <summary>
        /// This is a per-customer setting.
        /// </summary>
        bool AreAssetReadingsRequired(Guid customerRefId);

        /// <summary>
        /// Helper function to determine whether assets that have been undelivered for a customer should be printed on order receipt.
        /// </summary>
        /// <param name="customerRefId"></param>
        /// <returns></returns>
        bool ShouldPrintUndeliveredAssetsOnReceipt(Guid customerRefId);

        /// <summary>
        /// Checked against an asset. The item group is optional.
        /// </summary>
        bool IsBOLRequired(Guid assetRefId, string itemGroup = null);

        /// <summary>
        /// Helper function to determine whether signature is required from receiver/customer.
        /// </summary>
        /// <param name="customerRefID"></param>
        /// <returns></returns>
        bool IsSignatureRequired(Guid customerRefID);

        /// <summary>
        /// Helper function to if compartment has been scanned to match bulk bol scanned
        /// </summary>
        /// <param name="assetRefId"></param>
        /// <returns></returns>
        bool ShouldLoadByWeight(Guid assetRefId);

        /// <summary>
        /// Helper function to determine if should build load silently during pre-trip. Setting is per vehicle.
        /// </summary>
        /// <param name="assetRefId"></param>
        /// <returns></returns>
        bool ShouldBuildLoadDuringPretrip(Guid assetRefId);

        /// <summary>
        /// This is a per-vehicle asset setting.
        /// </summary>
        bool ShouldValidateCompartment(Guid assetRefId);

        /// <summary>
        /// Helper function to determine whether the driver should get a warning if he or she tries to load more
        /// product onto the truck than its inventory would suggest is on the truck.
        /// </summary>
        /// <param name="assetRefId">The vehicle asset reference id.</param>
        /// <returns></returns>
        bool ShouldWarnOnInsufficientInventory(Guid assetRefId);

        /// <summary>
        /// Helper function that checks whether the existing user role is eligible to see order price on POD.
        /// </summary>
        /// <param name="customerRefId">Reference id of the customer.</param>
        /// <returns></returns>
        bool ShouldShowPriceOnPOD(Guid customerRefId);

        /// <summary>
        /// This is a per-truck setting.
        /// </summary>
        bool ShouldGetManualMeterSaleNumber(Guid truckRefId);

        /// <summary>
        /// The truck id is nullable here, unlike ShouldGetManualMeterSaleNumber, so callers may
        /// pass no truck.
        /// </summary>
        bool ShouldUseMeterTicketPrinter(Guid? truckRefId);

        /// <summary>
        /// Helper function to determine whether billing wants to have certain asset groups combined as a single line item
        /// on delivery prepare (fuel order form)
        /// </summary>
        /// <param name="customerRefId">Reference id of the customer.</param>
        /// <returns></returns>
        bool ShouldGroupAssetsByUnitNumber(Guid customerRefId);

        /// <summary>
        /// This is a per-customer setting.
        /// </summary>
        bool ShouldCaptureNoFillReason(Guid customerRefId);

        /// <summary>
        /// Helper function that checks whether driver should be allowed to add assets to customer's profile.
        /// </summary>
        /// <remarks>Indicates if driver should be allowed to add assets for a specific customer or for no customer.</remarks>
        /// <param name="customerRefId">Reference Id of the customer to | null if asset can be added for not for a specific customer.</param>
        /// <returns></returns>
        bool CanDriverAddAssets(Guid? customerRefId);

        /// <summary>
        /// Helper function that checks whether driver should be allowed to add transient assets for the customer
        /// </summary>
        /// <remarks>Indicates if driver should be allowed to add transient assets for a specific customer | vehicle specific setting overrides customer setting .</remarks>
        /// <param name="customerRefId">Reference Id of the customer whose setting needs to be checked.</param>
        /// <returns></returns>
        bool CanDriverAddTransientAssets(Guid customerRefId);

        /// <summary>
        /// Decided from the item group.
        /// </summary>
        bool IsProductSerializedPackaged(string itemGroup);

        /// <summary>
        /// Checks the given line items for bulk products.
        /// </summary>
        bool OrderHasBulkProducts(List<OrderDetail> lineItems);
        /// <summary>
        /// Checks the given line items for products of the Pfd kind. Uses the same input as
        /// OrderHasBulkProducts.
        /// </summary>
        bool OrderHasPfdProducts(List<OrderDetail> lineItems);

        /// <summary>
        /// Helper function that indicates whether the order or load requires geofence arrival test.
        /// </summary>
        /// <remarks>
        /// Considers customers geofence setting and item is service item to determine whether the geofence test is needed.
        ///  - if any of the line item items needs a geofence test, and the customer setting is Yes+(Toggle Enabled) it's a test  must pass a geofence test.
        ///  - if all of the line items do NOT need a geofence test and customer setting is Yes+(Locked)   If it's a fuel delivery, requirement is it must pass geofence test.
        ///  - if the customer setting is No+(Locked) it means it doesn't need to pass  the geofence arrival test. </remarks>
        /// <param name="order">The order.</param>
        /// <returns>TriStateSettingsPreferences enum value indicating whether order requires arrival geofence test.</returns>
        TriStateSettingsPreferences ShouldTestGeoFence(Guid? customerRefId = null);

        /// <summary>
        /// Returns the master list of asset readings.
        /// </summary>
        List<AssetReadingViewModel> GetMasterAssetReadingList();

        /// <summary>
        /// The asset groups are grouped by a string key. One key can map to several entries.
        /// </summary>
        ILookup<string, LookupViewModel> GetMasterAssetGroupList();

        /// <summary>
        /// The result is tri-state. The user id may be null.
        /// </summary>
        TriStateSettingsPreferences ManualDeliveryAuthIsRequired(Guid? userRefId);

        /// <summary>
        /// The result is tri-state. The user id may be null.
        /// </summary>
        TriStateSettingsPreferences OutOfRouteAuthIsRequired(Guid? userRefId);

        /// <summary>
        /// Takes no arguments, so this is a global setting.
        /// </summary>
        bool ShouldCaptureOutOfRouteReason();

        /// <summary>
        /// The bool reports whether the connection test succeeded, and the string carries a
        /// message. When the url is null, the implementation chooses which url to test.
        /// </summary>
        Task<Tuple<bool, string>> RunServerConnectionTest(string syncUrl = null);

        /// <summary>
        /// Helper function that determines the incomplete asset fills associated with a give full delivery detail.
        /// </summary>
        /// <param name="orderRefId"> Order Id associated with the delivery detail
        /// <param name="detailRefId> Detail Id passed by reference,  gets populated with the RefId of the detail that the split has been spawned from, essential to figure out
        /// </param>
        /// how much has so far been delivered for the detail (in case of a series of splits)</param>
        HashSet<string> GetAssetFillsForSplitDelivery(Guid orderRefId, Guid detailRefId, Guid itemRefId);

        /// <summary>
        /// Helper function that computes how much has been delivered up to the point of calling for the given item on the given order
        /// </summary>
        /// <param name="orderRefId"></param>
        /// <param name="detailRefId"></param>
        /// <param name="itemRefId"></param>
        /// <returns></returns>
        double GetDeliveredQuantityForThisProductOnThisOrder(Guid orderRefId, Guid detailRefId, Guid itemRefId);

        /// <summary>
        /// Helper function that returns OrderRefIds for other orders that this order should sync with.
        /// </summary>
        /// <param name="customerRefId"></param>
        /// <param name="thisOrderRefId"></param>
        /// <returns></returns>
        List<Tuple<Guid, bool>> GetOrderRefIdsForSameShipTo(Guid customerRefId, Guid thisOrderRefId);

        /// <summary>
        /// Helper function that returns a list of future orders that  will run out of product given a item ref id and an on hand value
        /// </summary>
        /// <param name="itemRefId"></param>
        /// <param name="onHand"></param>
        /// <returns></returns>
        List<string> GetOrdersThatWillBeShort(Guid itemRefId, double onHand);

        /// <summary>
        /// Creates an EventMessage of event type "TT" to perform a truck to truck transfer.
        /// </summary>
        void CreateTruckToTruckTransferMessage(Guid fromTruckLocation, Guid toTruckLocation, Guid toTruckAssetRefId, string sourceTruckAssetId, Guid itemRefId, double quantity, string bolNumber, string targetVehicleCompartment);

        /// <summary>
        /// Update the truck's inventory and any day-sheet records being collected.
        /// </summary>
        /// <param name="truckInventoryLocation">Inventory Location of the truck being updated.</param>
        /// <param name="itemRefId">Itemno that is loaded.</param>
        /// <param name="bolNumber">BOL number of the load.</param>
        /// <param name="quantity">Quantity loaded.</param>
        double UpdateCompartmentInventory(Guid itemRefId, string compartment, double quantity, Guid? associatedObject = null, string objectType = null);
        /// <summary>
        /// Clears inventory for a single item and compartment pair.
        /// </summary>
        void ClearCompartmentInventory(Guid itemRefId, string compartment);

        /// <summary>
        /// Update the truck's inventory and any day-sheet records being collected.
        /// </summary>
        /// <param name="truckInventoryLocation">Inventory Location of the truck being updated.</param>
        /// <param name="itemRefId">Itemno that is loaded.</param>
        /// <param name="bolNumber">BOL number of the load.</param>
        /// <param name="quantity">Quantity loaded.</param>
        double UpdateBolInventory(Guid itemRefId, string bolNumber, double quantity, DateTimeOffset? bolDate = null);
        /// <summary>
        /// Clears inventory for a single item and bill of lading pair.
        /// </summary>
        void ClearBolInventory(Guid itemRefId, string bolNumber);

        /// <summary>
        /// Finds products that can be substituted for a given item.
        /// Returns a list of Dictionary<string, object>.
        /// </summary>
        /// <param name="itemSubGroup"></param>
        /// <returns></returns>
        Dictionary<string, List<string>> GetCompatibilityMatrix(string itemSubGroup = null);

        /// <summary>
        /// Determines whether a product is eligible to be loaded onto a truck compartment.
        /// </summary>
        bool IsProductCompatible(string itemSubGroup, string targetSubGroup, Dictionary<string, List<string>> matrix);

        /// <summary>
        /// Determines whether a product is eligible to be loaded onto a truck compartment.
        /// </summary>
        bool IsProductCompatible(string itemSubGroup, string targetSubGroup);

        /// <summary>
        /// Finds products that can be substituted for a given item subgroup.
        /// Returns a list of InventoryDTOs.
        /// </summary>
        /// <param name="subGroup"></param>
        /// <returns></returns>
        List<Inventory> GetProductsForSubstitution(string subGroup);

        /// <summary>
        /// updates the truck's inventory record with starting BOLs for each compatible product-(trailer) compartment.
        /// </summary>
        void InitializeBolInventory();

        /// <summary>
        /// Splits details (BOLs) associated with a given order. The first detail represents the original order. Subsequent details represent split BOLs.
        /// </summary>
        /// <param name="splitDetails"></param>
        /// <param name="lineItems"></param>
        /// <param name="originalDetail"></param>
        /// <param name="splitQuantity"></param>
        /// <param name="compartment"></param>
        /// <param name="emptyBol"></param>
        /// <param name="splitBols"></param>
        /// <param name="asset"></param>
        /// <param name="isDropSale"></param>
        /// <param name="fuelStartTime"></param>
        /// <param name="fuelEndTime"></param>
        /// <param name="isManual"></param>
        /// <param name="meterNumber"></param>
        /// <param name="meterSaleNumber"></param>
        /// <param name="unitNumber"></param>
        /// <param name="wasScanned"></param>
        List<OrderDetail> AutoSplitBOLs(OrderDetail originalDetail, decimal splitQuantity, string compartment, string emptyBol, IEnumerable<BolViewModel> splitBols, Asset asset = null, bool isDropSale = false, DateTime? fuelStartTime = null, DateTime? fuelEndTime = null, bool isManual = false, int meterNumber = 0, int? meterSaleNumber = null, string unitNumber = null, bool wasScanned = false);

        /// <summary>
        /// When includeEmpty is false (the default), empty entries may be left out of the report.
        /// </summary>
        Models.Printing.InventoryReportContext GetInventoryReportContext(bool includeEmpty = false);

        /// <summary>
        /// The ordered, delivered and backordered quantities are compared. The isBulk flag lets
        /// bulk items be treated differently.
        /// </summary>
        bool ShouldGetUnderDeliverWarning(double ordered, double delivered, double backordered, bool isBulk);

        /// <summary>
        /// Returns an enumerable collection of assets that may still qualify for delivery to the customer.
        /// An asset is included in the collection if it qualifies by compatibility and it has not been
        /// delivered or deliveries to it have not been fully recorded.
        /// </summary>
        /// <param name="customerRefId"></param>
        /// <param name="itemSubGroup"></param>
        /// <returns></returns>
        IEnumerable<Asset> GetUndeliveredAssets(Guid customerRefId, string itemSubGroup, IEnumerable<Guid> currentFillRefIds, string assetGroupingKey = null, bool excludeAllPrevious = true);

        /// <summary>
        /// Returns the collection of transient assets that conform to the particular product conditions and upon recording a delivery
        /// The driver can add them to the billing or not as the driver sees fit.
        /// </summary>
        /// <param name="customerRefId"></param>
        /// <param name="itemSubGroup"></param>
        /// <returns></returns>
        IEnumerable<Asset> GetCompatibleTransientAssets(Guid customerRefId, string itemSubGroup, string assetGroupingKey = null);

        /// <summary>
        /// Queues a message carrying the raw signature bytes.
        /// </summary>
        void CreateSaveDriverSignatureMessage(byte[] signatureData);
        /// <summary>
        /// Registers the device locally; returns the error, or empty on success.
        /// </summary>
        Task<string> RegisterDeviceToDatabase(string deviceName);
        /// <summary>
        /// Returns the barcode with its prefix removed.
        /// </summary>
        string GetBarcodeWithoutPrefix(string barcode);

        /// <summary>
        /// Gets the gallons loaded on bol.
        /// </summary>
        /// <param name="bol">The bol.</param>
        /// <returns></returns>
        Tuple<double, double> GetGallonsLoadedOnBolForProduct(string bol, Guid itemRefId);
    }
}
