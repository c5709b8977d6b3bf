/*
 * Gathers named string values, grouped into regions by feature area (orders, loads, assets,
 * search, transfers, pricing and others), so other code can refer to a message by field instead of
 * by literal. The class holds only these values and no logic.
 */
namespace obbeRa
{
    /// <summary>
    /// Three members are const and the rest are static fields. A const value is fixed at compile
    /// time and copied into each assembly that uses it, so it can serve as a switch label or
    /// attribute argument. A static field can be reassigned at run time.
    /// </summary>
    public static class Msgs
    {        
        public static string NetworkNotAvail = "Network not available";
        #region Orders-Messages               
        public static string StartOrder = "StartOrder"; 
        public static string PostOrder = "PostOrder"; 
        public const string UploadCustomerContact = "UploadCustomerContact";
        public static string ConfirmPostOrder = "ConfirmPostOrder";
        public static string RejectOrder = "RejectOrder";        
        #endregion
        #region Load-Messages
        public static string StartLoad = "StartLoad";
        public static string RejectLoad = "RejectLoad";
        public static string PostLoad = "PostLoad";
        #endregion
        #region Photo-Messages        
        public static string PostPhoto = "PostPhoto";
        #endregion
        #region Assets-Tags-Messages        
        public static string UploadNewAssets = "UploadNewAssets";
        public static string UploadNewTags = "UploadNewTags";
        /// <summary>
        /// The field name and its text differ here. Code that compares or sends the value sees
        /// "CheckIfTripHasUpdates", so searches for the wire name must use the string, not the
        /// field.
        /// </summary>
        public static string CheckTripHasUpdates = "CheckIfTripHasUpdates";
        #endregion
        #region Sync-Message
        /// <summary>
        /// The value is the plural "PostAssetReadings", although the field name is singular.
        /// </summary>
        public static string PostAssetReading = "PostAssetReadings";
        public static string PostAudit = "PostAudit";
        #endregion
        #region Dispatchr 
        /// <summary>
        /// The field name and its value do not match. The string actually used is
        /// "RegisterTripLastOrderComplete".
        /// </summary>
        public static string NotifyMobileHubAllStopsAreCompleted = "RegisterTripLastOrderComplete";
        #endregion
        #region Search
        public static string SearchCustomers = "SearchCustomers";
        public static string SearchOrders = "SearchOrders";
        public static string SearchItems = "SearchItems";
        public static string CreateOrder = "CreateOrder";
        #endregion
        #region Form-Event
        public static string PostEvent = "PostEvent";
        public static string PostForm = "PostForm";
        #endregion   
        #region GPS
        public static string BatchUploadGpsEvents = "RecordGpsEventBatch";
        #endregion
        #region Generic
        public static string GenerateMeterTicketPDF = "GenerateMeterTicketDocument";
        #endregion
        #region Login
        public static string CheckResetPinValidity = "ValidateResetCode";
        #endregion
        #region Data Refresher
        public static string CheckIfAssetIsStale = "CheckIfAssetIsInactiveBySerialNum";
        #endregion
        #region Activities 
        public static string StartActivity = "StartActivity";
        public static string RejectActivity = "RejectActivity";
        public static string PostActivity = "PostActivity";
        #endregion
        #region Transfers
        /// <summary>
        /// All five transfer fields except PostInventorySnapshot carry text that differs from their
        /// field names, for example "GetTransfersForTruck" for GetPendingTransfers.
        /// </summary>
        public static string TruckToTruckTransfer = "RecordTruckToTruckTransfer";
        public static string GetPendingTransfers = "GetTransfersForTruck";
        public static string PostInventorySnapshot = "PostInventorySnapshot"; 
        public static string GetLastOdometer = "GetLastOdometerForVehicle";  
        public static string GetLastTotalizers = "GetLastTotalizerForVehicle";
        #endregion
        #region Pricing
        public static string GetOrderPricing = "GetOrderPricing";
        public static string GetOrderCharges = "GetOrderChargesAndFees";
        #endregion
        #region Driver Signature
        public const string SaveDriverSignature = "SaveDriverSignature";
        #endregion
        #region Driver Status Update
        public const string DriverOnTheWay = "DriverOnTheWay";
        #endregion
        #region POI
        public static string SearchPointsOfInterest = "SearchPointsOfInterest";
        #endregion
    }
}
