/*
 * Holds the program's fixed values in one static class with no methods. It contains string keys
 * for stored settings, current-session values, background tasks, navigation and audit records,
 * along with fallback defaults, integer status codes, pipe-delimited default lists, fixed Guids
 * and a code-to-name table of states, provinces and territories. Every member is static readonly,
 * so each is assigned once, in textual order, when the type is first initialized, and no field can
 * be reassigned afterward. A few fields are defined in terms of fields declared earlier in the
 * class, so their relative order matters.
 */
using System;
using obbeRa.Models.DataModel;

namespace obbeRa
{
    /// <summary>
    /// The class is static, so it cannot be instantiated and callers read its fields directly. The
    /// members are static readonly rather than const, so none is a compile-time constant: they
    /// cannot appear in switch case labels or attribute arguments, and other assemblies read the
    /// value at run time instead of keeping a copy fixed at build time.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// Each status color is a '#' followed by six hex digits, in the common #RRGGBB form with
        /// no alpha part. The four values are all different, so the color alone tells the four
        /// statuses apart.
        /// </summary>
        public static readonly string STATUS_COLOR_DEFAULT = "#74849E";
        public static readonly string STATUS_COLOR_DELIVERED = "#417505";
        public static readonly string STATUS_COLOR_NOT_DELIVERED = "#D0021B";
        public static readonly string STATUS_COLOR_ORDER_STARTED = "#FFFF99";

        /// <summary>
        /// For each preference key, the string value is the identifier, not the field name, and
        /// several values differ from their fields. For example, this field holds
        /// "LAST_VEHICLE_CODE" and g_CAN_START_MULTIPLE_ORDERS_PREFERENCE_KEY holds
        /// "CAN_START_MULTIPLE_STOPS". Renaming a field leaves the key unchanged, but editing a
        /// string changes the key that every reader of that field uses.
        /// </summary>
        public static readonly string g_DRIVER_TRUCK_ID_PREFERENCE_KEY = "LAST_VEHICLE_CODE";
        public static readonly string g_LOAD_COMMENTS_PREFERENCE_KEY = "LOAD_COMMENTS";
        public static readonly string g_COPIES_OF_RECEIPT_TO_PRINT_PREFERENCE_KEY = "RECEIPT_COPIES_TO_PRINT";
        /// <summary>
        /// The five allow-keys from here through g_ALLOW_NEW_ASSET_PREFERENCE_KEY carry a
        /// FUEL_SALES_ prefix in their values, though their field names do not. For example,
        /// g_ALLOW_NEW_ORDER_PREFERENCE_KEY holds "FUEL_SALES_ALLOW_NEW_ORDER".
        /// </summary>
        public static readonly string g_ALLOW_NEW_ORDER_PREFERENCE_KEY = "FUEL_SALES_ALLOW_NEW_ORDER";
        public static readonly string g_ALLOW_REJECT_ORDER_PREFERENCE_KEY = "FUEL_SALES_ALLOW_REJECT_ORDER";
        public static readonly string g_ALLOW_NEW_ITEM_PREFERENCE_KEY = "FUEL_SALES_ALLOW_NEW_ITEM";
        public static readonly string g_ALLOW_NEW_LOAD_PREFERENCE_KEY = "FUEL_SALES_ALLOW_NEW_LOAD";
        public static readonly string g_ALLOW_NEW_ASSET_PREFERENCE_KEY = "FUEL_SALES_ALLOW_NEW_ASSET";
        public static readonly string g_ALLOW_OVERRIDE_FLEET_FUELING_PREFERENCE_KEY = "ALLOW_OVERRIDE_FLEET_FUELING";
        public static readonly string g_ENFORCE_BOL_FOR_ORDER_DETAIL_PREFERENCE_KEY = "ENFORCE_BOL_FOR_ORDER_DETAIL";
        public static readonly string g_XPLAT_ORDER_RECEIPT_TEMPLATE_PREFERENCE_KEY = "XPLAT_ORDER_RECEIPT_TEMPLATE";
        public static readonly string g_BULK_UOM_LIST_PREFERENCE_KEY = "BULK_UOM_LIST";
        public static readonly string g_PUMP_FROM_PACKAGED_UOM_LIST_PREFERENCE_KEY = "PUMP_FROM_PACKAGED_UOM_LIST";
        /// <summary>
        /// Like several others here, this field lacks the _PREFERENCE_KEY suffix, but its value
        /// matches its own name without the g_ prefix. The next field, g_HYBRID_ITEM_TAG, instead
        /// holds the short tag "HYBRID".
        /// </summary>
        public static readonly string g_SERIALIZED_PACKAGED_ITEM_GROUP_LIST = "SERIALIZED_PACKAGED_ITEM_GROUP_LIST";
        public static readonly string g_HYBRID_ITEM_TAG = "HYBRID";

        public static readonly string g_GRAVITY_DROP_ITEM_GROUP_LIST = "GRAVITY_DROP_ITEM_GROUP_LIST";
        public static readonly string g_XPLAT_INVENTORY_TEMPLATE_PREFERENCE_KEY = "XPLAT_INVENTORY_TEMPLATE";
        public static readonly string g_SERVICE_ITEM_LIST_PREFERENCE_KEY = "SERVICE_ITEM_LIST";
        public static readonly string g_REQUIRE_STICK_READING_FOR_TANK_PREFERENCE_KEY = "REQUIRE_STICK_READING_FOR_TANK";
        public static readonly string g_ENFORCE_GEOFENCE_FOR_DELIVERY_PREFERENCE_KEY = "ENFORCE_GEOFENCE_FOR_DELIVERY";
        public static readonly string g_ALLOW_ORDER_APPEND_PREFERENCE_KEY = "ALLOW_ORDER_APPEND";
        public static readonly string g_SHOW_INV_RECONCILIATION_RPT_IN_POST_TRIP_PREFERENCE_KEY = "SHOW_INV_RECONCILIATION_RPT_IN_POST_TRIP";
        public static readonly string g_FUEL_SALES_TRIP_RPT_TEMPLATE_PREFERENCE_KEY = "FUEL_SALES_TRIP_RPT_TEMPLATE";
        /// <summary>
        /// The value is only "REQUIRE_SIGNATURE", with no FUEL_SALES prefix, even though the field
        /// name has one.
        /// </summary>
        public static readonly string g_FUEL_SALES_REQUIRE_SIGNATURE_PREFERENCE_KEY = "REQUIRE_SIGNATURE";
        /// <summary>
        /// The three rejection-reason keys share names with the pipe-delimited lists
        /// g_DEFAULT_REJECTION_REASONS, g_DEFAULT_LOAD_REJECTION_REASONS and
        /// g_DEFAULT_ACTIVITY_REJECTION_REASONS further down. Nothing in this class ties a key to a
        /// list except that naming.
        /// </summary>
        public static readonly string g_ORDER_REJECTION_REASONS_PREFERENCE_KEY = "ORDER_REJECTION_REASONS";
        public static readonly string g_LOAD_REJECTION_REASONS_PREFERENCE_KEY = "LOAD_REJECTION_REASONS";
        public static readonly string g_ACTIVITY_REJECTION_REASONS_PREFERENCE_KEY = "ACTIVITY_REJECTION_REASONS";
        public static readonly string g_VALIDATE_PREPOSTTRIP_ODOMETER_PREFERENCE_KEY = "VALIDATE_PREPOSTTRIP_ODOMETER";
        public static readonly string g_ITEM_LEVEL_VERIFICATION_SUB_GROUPS = "ITEM_LEVEL_VERIFICATION_SUB_GROUPS";

        public static readonly string g_REQUIRE_FINISH_TRIP_PREFERENCE_KEY = "REQUIRE_FINISH_TRIP";
        /// <summary>
        /// Each capture-reason flag key has a companion codes key whose value ends in _CODES. The
        /// lists g_DEFAULT_NONDELIVERY_REASONS and g_DEFAULT_BACKORDER_REASONS below share their
        /// wording, but only by name.
        /// </summary>
        public static readonly string g_CAPTURE_NON_DELIVERY_REASON_PREFERENCE_KEY = "CAPTURE_NON_DELIVERY_REASON";
        public static readonly string g_CAPTURE_NON_DELIVERY_REASON_CODES_PREFERENCE_KEY = "CAPTURE_NON_DELIVERY_REASON_CODES";
        public static readonly string g_CAPTURE_BACKORDER_REASON_PREFERENCE_KEY = "CAPTURE_BACKORDER_REASON";
        public static readonly string g_CAPTURE_BACKORDER_REASON_CODES_PREFERENCE_KEY = "CAPTURE_BACKORDER_REASON_CODES";
        public static readonly string g_AUTO_PRINT_POSTTRIP_SUMMARY_PREFERENCE_KEY = "AUTO_PRINT_POSTTRIP_SUMMARY";
        public static readonly string g_AUTO_PRINT_INVENTORY_REPORT_PREFERENCE_KEY = "AUTO_PRINT_INVENTORY_REPORT";
        public static readonly string g_USE_METER_TICKET_FOR_PRINTING_PREFERENCE_KEY = "FUEL_SALES_USE_METER_TICKET_PRINTER";
        public static readonly string g_DISPLAY_CUSTOMER_PRODUCT_INFO_PREFERENCE_KEY = "DISPLAY_CUSTOMER_PRODUCT_INFO";
        public static readonly string g_SHOW_PRICING_ON_POD_PREFERENCE_KEY = "SHOW_PRICING_ON_POD";
        /// <summary>
        /// The matching fallback string, g_DEFAULT_MASTER_ASSET_READINGS_LIST, uses a two-level
        /// code~label format, described where it is declared.
        /// </summary>
        public static readonly string g_MASTER_ASSET_READINGS_LIST_PREFERENCE_KEY = "MASTER_ASSET_READINGS_LIST";
        public static readonly string g_REQUIRE_COMPARTMENT_PREFERENCE_KEY = "REQUIRE_COMPARTMENT";
        public static readonly string g_PHOTO_TYPES_PREFERENCE_KEY = "PHOTO_TYPE_LIST";
        public static readonly string g_ENFORCE_PRE_POST_TRIP_GEOFENCE_PREFERENCE_KEY = "ENFORCE_PRE_POST_TRIP_GEOFENCE";
        public static readonly string g_REQUIRE_AUTH_FOR_MANUAL_DELIVERY_PREFERENCE_KEY = "REQUIRE_AUTH_FOR_MANUAL_DELIVERY";
        public static readonly string g_REQUIRE_AUTH_FOR_OUT_OF_ROUTE_PREFERENCE_KEY = "REQUIRE_AUTH_FOR_OUT_OF_ROUTE";
        public static readonly string g_LOAD_BY_WEIGHT_PREFERENCE_KEY = "LOAD_BY_WEIGHT";
        /// <summary>
        /// The two driver-permission fields store values worded differently from their names:
        /// "ALLOW_CUSTOMER_EMAIL_EDIT" and "ALLOW_CUSTOMER_EPOD_TOGGLE". Search by the string, not
        /// the field name, to find other uses of the same key.
        /// </summary>
        public static readonly string g_DRIVERS_CAN_EDIT_CUSTOMER_EMAIL_PREFERENCE_KEY = "ALLOW_CUSTOMER_EMAIL_EDIT";
        public static readonly string g_DRIVERS_CAN_TOGGLE_EPOD_PREFERENCE_KEY = "ALLOW_CUSTOMER_EPOD_TOGGLE";
        /// <summary>
        /// The threshold's fallback, g_TOTALIZER_RECONCILIATION_VARIANCE_THRESHOLD_DEFAULT_VALUE,
        /// is a float, unlike most defaults here, which are bool.
        /// </summary>
        public static readonly string g_TOTALIZER_RECONCILIATION_VARIANCE_THRESHOLD_PREFERENCE_KEY = "TOTALIZER_RECONCILIATION_VARIANCE_THRESHOLD";
        public static readonly string g_RECONCILIATION_REASON_LIST_PREFERENCE_KEY = "RECONCILIATION_REASON_LIST";
        public static readonly string g_ALLOW_ACTUAL_VEHICLE_CHANGE_PREFERENCE_KEY = "ALLOW_ACTUAL_VEHICLE_CHANGE";
        public static readonly string g_ALLOW_ADD_STOPS_FROM_ORDER_WELL_PREFERENCE_KEY = "ALLOW_ADD_STOPS_FROM_ORDER_WELL";
        public static readonly string g_ITEM_SUBGROUP_COLOR_MAP_PREFERENCE_KEY = "ITEM_SUBGROUP_COLOR_MAP";
        public static readonly string g_ORDER_TYPE_COLOR_MAP_PREFERENCE_KEY = "ORDER_TYPE_COLOR_MAP";
        public static readonly string g_MONITOR_TYPE_LIST_PREFERENCE_KEY = "MONITOR_TYPES";
        public static readonly string g_RETAIN_BOL_PREFERENCE_KEY = "RETAIN_BOL";
        public static readonly string g_WARN_ON_NOT_ENOUGH_PRODUCT_PREFERENCE_KEY = "WARN_ON_NOT_ENOUGH_PRODUCT";
        public static readonly string g_CUSTOMER_NOT_AVAILABLE_REASONS_PREFERENCE_KEY = "CUSTOMER_NOT_AVAILABLE_REASONS";
        public static readonly string g_GPS_LISTENER_INTERVAL_PREFERENCE_KEY = "GPS_LISTENER_INTERVAL";
        /// <summary>
        /// The value "ACTUAL_PLANNED_DIFFERENCE_REASONS" shares no words with the field name. Its
        /// paired list default is g_DEFAULT_DIFFERENT_VEHICLE_REASONS, which has three entries.
        /// </summary>
        public static readonly string g_DIFFERENT_VEHICLE_REASONS_PREFERENCE_KEY = "ACTUAL_PLANNED_DIFFERENCE_REASONS";
        public static readonly string g_CAPTURE_DIFFERENT_VEHICLE_REASON_PREFERENCE_KEY = "CAPTURE_DIFFERENT_VEHICLE_REASON";
        public static readonly string g_AUTO_BUILD_LOAD_PREFERENCE_KEY = "AUTO_BUILD_LOAD";
        public static readonly string g_ALLOW_SPLIT_DELIVERY_PREFERENCE_KEY = "ALLOW_SPLIT_DELIVERY";
        public static readonly string g_ALLOW_SUBSTITUTE_DELIVERY_PREFERENCE_KEY = "ALLOW_SUBSTITUTE_DELIVERY";
        public static readonly string g_PRINT_UNDELIVERED_ASSETS_PREFERENCE_KEY = "PRINT_UNDELIVERED_ASSETS";
        public static readonly string g_CAN_START_MULTIPLE_ORDERS_PREFERENCE_KEY = "CAN_START_MULTIPLE_STOPS";
        public static readonly string g_MAX_LOAD_VARIANCE_PREFERENCE_KEY = "MAX_LOAD_VARIANCE";
        public static readonly string g_BOL_KEYBOARD_TYPE_PREFERENCE_KEY = "BOL_KEYBOARD_TYPE";
        /// <summary>
        /// The value "ITEM_GROUP_SUBTYPE_ASSET_MAP" contains SUBTYPE, which the field name leaves
        /// out.
        /// </summary>
        public static readonly string g_ITEM_GROUP_ASSETTYPE_MAP_PREFERENCE_KEY = "ITEM_GROUP_SUBTYPE_ASSET_MAP";
        public static readonly string g_ALLOW_CREATE_TRIP_PREFERENCE_KEY = "ALLOW_CREATE_TRIP_FROM_MOBILE";
        public static readonly string g_POSTTRIP_REFID_PREFERENCE_KEY = "POSTTRIP_REFID";
        /// <summary>
        /// The three odometer-date keys differ only by PRETRIP, POSTTRIP or PREPOSTTRIP, so picking
        /// the wrong field by one word reads a different setting.
        /// </summary>
        public static readonly string g_ODOMETER_DATE_PRETRIP_PREFERENCE_KEY = "ODOMETER_DATE_PRETRIP";
        public static readonly string g_ODOMETER_DATE_POSTTRIP_PREFERENCE_KEY = "ODOMETER_DATE_POSTTRIP";
        public static readonly string g_ODOMETER_DATE_PREPOSTTRIP_PREFERENCE_KEY = "ODOMETER_DATE_PREPOSTTRIP";
        public static readonly string g_PRETRIP_ODOMETER_PREFERENCE_KEY = "PRETRIP_ODOMETER";
        public static readonly string g_POSTTRIP_ODOMETER_PREFERENCE_KEY = "POSTTRIP_ODOMETER";
        public static readonly string g_ALLOW_ASSET_OVERFILL_PREFERENCE_KEY = "ALLOW_ASSET_OVERFILL";
        public static readonly string g_REQUIRE_CAPACITY_FOR_NEW_ASSET = "REQUIRE_CAPACITY_FOR_NEW_ASSET";
        public static readonly string g_CAPTURE_TANK_LEVEL_PREFERENCE_KEY = "CAPTURE_TANK_LEVEL";
        public static readonly string g_NO_FLOW_TIMER_PREFERENCE_KEY = "NO_FLOW_TIMER";
        public static readonly string g_NO_FLOW_TIMER_MATRIX_PREFERENCE_KEY = "NO_FLOW_TIMER_MATRIX";
        public static readonly string g_CAPTURE_MANUAL_METER_SALE_NUMBER_PREFERENCE_KEY = "CAPTURE_MANUAL_METER_SALE_NUMBER";
        /// <summary>
        /// The value carries a POD_ prefix that the field name does not.
        /// </summary>
        public static readonly string g_GROUP_ASSETS_BY_UNIT_NUMBER_PREFERENCE_KEY = "POD_GROUP_ASSETS_BY_UNIT_NUMBER";
        public static readonly string g_ALLOW_EDIT_BACKORDER_QTY_PREFERENCE_KEY = "ALLOW_EDIT_BACKORDER_QTY";
        public static readonly string g_BULK_UNDERDELIVER_REASON_VARIANCE_PREFERENCE_KEY = "BULK_UNDERDELIVER_REASON_VARIANCE";
        public static readonly string g_ALLOW_TRANSIENT_ASSETS_PREFERENCE_KEY = "ALLOW_TRANSIENT_ASSETS";
        public static readonly string g_BOL_REQUIRED_FOR_GROUPS_PREFERENCE_KEY = "BOL_REQUIRED_FOR_GROUPS";
        public static readonly string g_CAPTURE_OUT_OF_ROUTE_REASON_PREFERENCE_KEY = "CAPTURE_OUT_OF_ROUTE_REASON";
        public static readonly string g_ORDER_TYPES_FOR_EXTENDED_NO_FLOW_PREFERENCE_KEY = "ORDER_TYPES_FOR_EXTENDED_NO_FLOW";
        public static readonly string g_REQUIRE_ADDITIONAL_CONTEXT_FOR_REJECTION_PREFERENCE_KEY = "REQUIRE_ADDITIONAL_CONTEXT_FOR_REJECTION";
        public static readonly string g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_PREFERENCE_KEY = "REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY";
        /// <summary>
        /// The field name says delivery status, but the stored key is "ORDER_STATUS_CODES".
        /// </summary>
        public static readonly string g_DELIVERY_STATUS_CODES_PREFERENCE_KEY = "ORDER_STATUS_CODES";
        public static readonly string g_ALLOW_ADD_ORDER_FOR_CREDITHOLD_PREFERENCE_KEY = "ALLOW_ADD_ORDER_WHEN_ON_CREDIT_HOLD";
        public static readonly string g_ALLOW_INCOMPLETE_PREPOSTTRIP_TOTALIZER_VALUES_PREFERENCE_KEY = "ALLOW_INCOMPLETE_PREPOSTTRIP_TOTALIZER_VALUES";
        public static readonly string g_ALLOW_LOAD_COMPARTMENT_CHANGE_PREFERENCE_KEY = "ALLOW_LOAD_COMPARTMENT_CHANGE";
        public static readonly string g_NO_ADD_ITEM_GROUP_LIST_PREFERENCE_KEY = "NO_ADD_ITEM_GROUP_LIST";
        public static readonly string g_REQUIRE_BOL_PHOTOS_FOR_LOAD_PREFERENCE_KEY = "REQUIRE_BOL_PHOTOS_FOR_LOAD";
        /// <summary>
        /// Three photo keys word their values differently from their fields:
        /// "REQUIRE_PHOTO_FOR_ORDER_COMPLETION", "ORDER_PHOTO_REQUIRED_REJECTION_REASON_LIST" and
        /// "REQUIRE_PHOTO_ON_NO_FILL" (NO_FILL, where the field says ZERO_FILL).
        /// </summary>
        public static readonly string g_REQUIRE_PHOTOS_TO_COMPLETE_ORDER_PREFERENCE_KEY = "REQUIRE_PHOTO_FOR_ORDER_COMPLETION";
        public static readonly string g_REQUIRE_PHOTO_FOR_ORDER_REJECTION_REASON_LIST_PREFERENCE_KEY = "ORDER_PHOTO_REQUIRED_REJECTION_REASON_LIST";
        public static readonly string g_REQUIRE_ASSET_PHOTO_ON_ZERO_FILL_PREFERENCE_KEY = "REQUIRE_PHOTO_ON_NO_FILL";
        public static readonly string g_NO_FILL_REASON_CODES_PREFERENCE_KEY = "NO_FILL_REASON_CODES";
        public static readonly string g_MINIMUM_OTHER_REASON_LENGTH_PREFERENCE_KEY = "MINIMUM_OTHER_REASON_LENGTH";
        public static readonly string g_REQUIRE_NO_FILL_REASON_PREFERENCE_KEY = "REQUIRE_NO_FILL_REASON";
        public static readonly string g_ASSET_BARCODE_PREFIX_PREFERENCE_KEY = "ASSET_BARCODE_PREFIX";
        public static readonly string g_ALLOW_APPEND_PO_NUMBER_PREFERENCE_KEY = "ALLOW_APPEND_PO_NUMBER";
        public static readonly string g_FUEL_ITEM_GROUP_LIST_PREFERENCE_KEY = "FUEL_ITEM_GROUPS";
        /// <summary>
        /// The value "UNIT_PICK_LIMIT" differs from the field name. Its fallback is named after the
        /// string, g_UNIT_PICK_LIMIT_DEFAULT_VALUE, not after this field.
        /// </summary>
        public static readonly string g_MAX_UNIT_PICK_COUNT_PREFERENCE_KEY = "UNIT_PICK_LIMIT";
        public static readonly string g_ASSET_ITEM_MISMATCH_WARNING_LIMIT_PREFERENCE_KEY = "ASSET_ITEM_MISMATCH_WARNING_LIMIT";
        /// <summary>
        /// The value is "ALLOW_MANUAL_OTW_NOTIFICATION". Its default field,
        /// g_ALLOW_MANUAL_OTW_NOTIFICATION_DEFAULT_VALUE, follows the string's wording.
        /// </summary>
        public static readonly string g_ALLOW_MANUAL_DRIVER_OTW_PREFERENCE_KEY = "ALLOW_MANUAL_OTW_NOTIFICATION";
        public static readonly string g_PRESERVE_LOAD_INFO_ON_NEW_COMPARTMENT_PREFERENCE_KEY = "PRESERVE_LOAD_INFO_ON_NEW_COMPARTMENT";
        public static readonly string g_INSUFFICIENT_PRODUCT_WARNING_VARIANCE_PREFERENCE_KEY = "INSUFFICIENT_PRODUCT_WARNING_VARIANCE";
        public static readonly string g_DRIVER_CAN_REFUSE_ORDER_PREFERENCE_KEY = "DRIVER_CAN_REFUSE_ORDER";
        public static readonly string g_MOBILE_LOG_LEVEL_PREFERENCE_KEY = "MOBILE_LOG_LEVEL";

        /// <summary>
        /// The session keys abbreviate inconsistently: "CURR_TRIP" and "CURR_FUEL_ORDER_DETAIL"
        /// shorten CURRENT, while "CURRENT_TRUCK", "CURRENT_TRAILER" and "CURRENT_PFD_ITEM" spell
        /// it out. Copy the exact value rather than guess it from the pattern.
        /// </summary>
        public static readonly string g_CURR_TRIP_KEY = "CURR_TRIP";
        public static readonly string g_CURR_TRUCK_KEY = "CURRENT_TRUCK";
        public static readonly string g_CURR_TRAILER_KEY = "CURRENT_TRAILER";
        public static readonly string g_CURR_PFD_ITEM_KEY = "CURRENT_PFD_ITEM";
        public static readonly string g_LEGAL_MSG_KEY = "FUELSALES_LEGAL_MSG";
        public static readonly string g_CURR_FUEL_ORDER_DETAIL_KEY = "CURR_FUEL_ORDER_DETAIL";

        /// <summary>
        /// The task names are PascalCase strings, unlike the upper-case keys above. Some differ
        /// from their fields, such as "PostEventLogs" for the EVT field and "PostInvTxns" for the
        /// INV_TXNS field.
        /// </summary>
        public static readonly string g_SEND_COMPLETED_DELIVERIES_TASK_NAME = "SendCompletedFuelDeliveries";
        public static readonly string g_SEND_COMPLETED_LOADS_TASK_NAME = "SendCompletedFuelLoads";
        public static readonly string g_SEND_AND_MAINTAIN_TRIPS_TASK_NAME = "SendAndMaintainFuelTrips";
        public static readonly string g_REFRESH_FUELSALES_TRIPS_TASK_NAME = "RefreshFuelSalesTrips";
        public static readonly string g_POST_INV_TXNS_TASK_NAME = "PostInvTxns";
        public static readonly string g_POST_EVT_LOGS_TASK_NAME = "PostEventLogs";
        public static readonly string g_POST_ASSET_READINGS_TASK_NAME = "PostAssetReadings";
        /// <summary>
        /// The Guid is parsed from its hyphenated literal when the type initializes, so it is the
        /// same value on every run. Guid parsing ignores letter case, so this mixed-case literal
        /// equals the same digits written in any case.
        /// </summary>
        public static readonly Guid g_LEAVE_ON_TRUCK_INV_LOC = new Guid("D2EFE8C8-8E1B-43a3-9678-76BD7E819FA9");

		/// <summary>
		/// The string holds twelve entries separated by '|' with no spaces around the bars.
		/// Splitting on '|' gives "Tank Full" first and "Update cust account" last, and keeps inner
		/// spaces such as those in "Please call ASAP".
		/// </summary>
		public static readonly string g_DEFAULT_LOAD_COMMENTS = "Tank Full|Product Not On Truck|Product Backordered|Product Refused|Product Damaged|Wrong Product Loaded|Change phone|Please call ASAP|Cust Not Avail|Mail copy of invoice|Correct directions|Update cust account";

        /// <summary>
        /// These are eight distinct detail status codes from 0 to 7. For each state, the non-bulk
        /// code is the bulk code plus 2: unedited 0→2, complete 1→3, partial 4→6, no delivery 5→7.
        /// Zero is the default value of an int, so an int field that was never assigned reads as
        /// bulk unedited under these codes.
        /// </summary>
        public static readonly int g_DETAIL_BULK_UNEDITED_STATUS = 0;
        public static readonly int g_DETAIL_BULK_COMPLETE_STATUS = 1;
        public static readonly int g_DETAIL_NONBULK_UNEDITED_STATUS = 2;
        public static readonly int g_DETAIL_NONBULK_COMPLETE_STATUS = 3;
        public static readonly int g_DETAIL_BULK_PARTIAL_STATUS = 4;
        public static readonly int g_DETAIL_BULK_NODELIVERY_STATUS = 5;
        public static readonly int g_DETAIL_NONBULK_PARTIAL_STATUS = 6;
        public static readonly int g_DETAIL_NONBULK_NODELIVERY_STATUS = 7;

        /// <summary>
        /// The payment codes are 1 for edited and 0 for unedited. Because 0 is the default of an
        /// int, a status that was never set matches the unedited code.
        /// </summary>
        public static readonly int g_PAYMENT_EDITED_STATUS = 1;
        public static readonly int g_PAYMENT_UNEDITED_STATUS = 0;

        /// <summary>
        /// These defaults share names with the preference-key fields above, but nothing in the
        /// class links a key to its default except the name. They mix true and false, so check each
        /// one rather than assume false. For example, reject-order is true while new-order is
        /// false.
        /// </summary>
        public static readonly bool g_ALLOW_REJECT_ORDER_DEFAULT_VALUE = true;
        public static readonly bool g_ALLOW_NEW_ORDER_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_NEW_ITEM_DEFAULT_VALUE = true;
        public static readonly bool g_ALLOW_NEW_LOAD_DEFAULT_VALUE = false;
        public static readonly bool g_CAN_START_MULTIPLE_ORDERS_DEFAULT_VALUE = true;
        /// <summary>
        /// Some defaults use TriStateSettingsPreferences instead of bool, which is why the class
        /// imports obbeRa.Models.DataModel. That type has a third value besides TRUE and FALSE.
        /// </summary>
        public static readonly TriStateSettingsPreferences g_ENFORCE_GEOFENCE_DEFAULT_VALUE = TriStateSettingsPreferences.FALSE;
        /// <summary>
        /// Of the seven tri-state defaults in this class, this is the only one set to UNDEFINED;
        /// the other six are FALSE.
        /// </summary>
        public static readonly TriStateSettingsPreferences g_ENFORCE_PRE_POST_TRIP_GEOFENCE_DEFAULT_VALUE = TriStateSettingsPreferences.UNDEFINED;
        public static readonly TriStateSettingsPreferences g_REQUIRE_AUTH_FOR_MANUAL_DELIVERY_DEFAULT_VALUE = TriStateSettingsPreferences.FALSE;
        public static readonly TriStateSettingsPreferences g_REQUIRE_AUTH_FOR_OUT_OF_ROUTE_DEFAULT_VALUE = TriStateSettingsPreferences.FALSE;
        public static readonly bool g_ALLOW_CREATE_TRIP_DEFAULT_VALUE = false;
        public static readonly bool g_SHOW_PRICING_ON_POD_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_ASSET_OVERFILL_DEFAULT_VALUE = false;
        public static readonly bool g_SIMPLE_ORDER_VIEW_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_OVERRIDE_FLEET_FUELING_DEFAULT_VALUE = false;
        public static readonly bool g_ENFORCE_BOL_FOR_ORDER_DETAIL_DEFAULT_VALUE = false;
        public static readonly bool g_DETAILED_TRACKING_DEFAULT_VALUE = false;
        public static readonly bool g_HIDE_ADVANCED_POD_FUNCTIONS_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_SIMULTANEOUS_FLEET_FUELING_DEFAULT_VALUE = false;
        public static readonly bool g_SHOW_INV_RECONCILIATION_RPT_IN_POST_TRIP_DEFAULT_VALUE = false;
        public static readonly bool g_REQUIRE_COMPARTMENT_FOR_FLEET_FUELING_DEFAULT_VALUE = false;
        public static readonly bool g_USE_ZERO_BASED_MANUAL_ENTRY_DEFAULT_VALUE = false;
        public static readonly bool g_CAPTURE_PRE_POST_DELIVERY_TOTALIZER_DEFAULT_VALUE = false;
        public static readonly bool g_CAPTURE_NON_DELIVERY_REASON_DEFAULT_VALUE = false;
        public static readonly bool g_CAPTURE_BACKORDER_REASON_DEFAULT_VALUE = false;
        public static readonly bool g_RUN_INVENTORY_REPORT_AFTER_EVERY_ORDER_DEFAULT_VALUE = false;
        public static readonly bool g_AUDIT_MANUAL_DETAIL_EDIT_DEFAULT_VALUE = false;
        public static readonly bool g_USE_METER_TICKET_FOR_PRINTING_DEFAULT_VALUE = false;
        public static readonly bool g_DISPLAY_CUSTOMER_PRODUCT_INFO_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_SUBSTITUTE_DELIVERY_DEFAULT_VALUE = false;
        public static readonly bool g_WARN_ON_NOT_ENOUGH_PRODUCT_DEFAULT_VALUE = false;
        public static readonly bool g_PRINT_UNDELIVERED_ASSETS_DEFAULT_VALUE = false;
        public static readonly bool g_CAPTURE_TANK_LEVEL_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_ADD_STOPS_FROM_ORDER_WELL_DEFAULT_VALUE = false;
        public static readonly bool g_CAPTURE_DIFFERENT_VEHICLE_REASON_DEFAULT_VALUE = false;
        public static readonly bool g_AUTO_BUILD_LOAD_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_TRANSIENT_ASSETS_DEFAULT_VALUE = false;
        public static readonly bool g_CAPTURE_OUT_OF_ROUTE_REASON_DEFAULT_VALUE = false;
        public static readonly bool g_REQUIRE_ADDITIONAL_CONTEXT_FOR_REJECTION_DEFAULT_VALUE = false;
        public static readonly bool g_REQUIRE_ADDITIONAL_CONTEXT_FOR_NONDELIVERY_DEFAULT_VALUE = false;
        public static readonly bool g_REQUIRE_BOL_PHOTOS_FOR_LOAD_DEFAULT_VALUE = false;
        public static readonly bool g_REQUIRE_PHOTOS_TO_COMPLETE_ORDER_DEFAULT_VALUE = false;
        public static readonly bool g_REQUIRE_ASSET_PHOTO_ON_ZERO_FILL_DEFAULT_VALUE = false;
        public static readonly bool g_REQUIRE_NO_FILL_REASON_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_APPEND_PO_NUMBER_DEFAULT_VALUE = false;

        /// <summary>
        /// The eight fractions step in eighths, and some are written in lowest terms. Index i
        /// stands for i/8: index 2 is "1/4" (2/8), index 4 is "1/2" (4/8), and the last index, 7,
        /// is "7/8", so no entry represents a full 8/8.
        /// </summary>
        public static readonly string[] g_STICK_READING_FRACTIONS = { "0/8", "1/8", "1/4", "3/8", "1/2", "5/8", "3/4", "7/8" };
        /// <summary>
        /// The two tag fields that follow hold exactly the same text as
        /// g_REQUIRE_STICK_READING_FOR_TANK_PREFERENCE_KEY and
        /// g_ENFORCE_GEOFENCE_FOR_DELIVERY_PREFERENCE_KEY. They are separate fields, though, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public static readonly string g_ASSET_READING_REQUIRED_TAG = "ASSET_READING_REQUIRED";
        public static readonly string g_REQUIRE_STICK_READING_FOR_TANK_TAG = "REQUIRE_STICK_READING_FOR_TANK";
        public static readonly string g_ENFORCE_GEOFENCE_FOR_DELIVERY_TAG = "ENFORCE_GEOFENCE_FOR_DELIVERY";
        /// <summary>
        /// This tag is PascalCase, while every other tag in the class is upper case with
        /// underscores. Ordinal comparison is case-sensitive, so the exact casing matters.
        /// </summary>
        public static readonly string g_AUTO_EMAIL_FUEL_INVOICE_TAG = "AutoEmailFuelInvoice";
        public static readonly bool g_DEFAULT_FOR_NO_ODOMETER_READINGS_PREFERENCE = true;
        public static readonly string g_METERED_VEHICLE_TAG = "METERED_VEHICLE";
        /// <summary>
        /// The field name says hybrid, but the value is "MIXED_METERS", unrelated to the "HYBRID"
        /// item tag.
        /// </summary>
        public static readonly string g_HYBRID_METERED_VEHICLE_TAG = "MIXED_METERS";
        /// <summary>
        /// The four pipe-delimited photo types are Receipt, BOL, Damage and General, capitalized as
        /// shown.
        /// </summary>
        public static readonly string g_PHOTO_TYPES_PREFERENCE_DEFAULT_VALUE = "Receipt|BOL|Damage|General";
        /// <summary>
        /// The value is one day after DateTime.MinValue, so it never equals default(DateTime),
        /// which is DateTime.MinValue itself. Code can therefore tell this marker apart from a
        /// DateTime that was never assigned.
        /// </summary>
        public static readonly DateTime MIN_DATE = DateTime.MinValue.AddDays(1);
        /// <summary>
        /// The six lower-case entries include "drum to bulk", whose text contains "drum", an entry
        /// of g_DEFAULT_PUMP_FROM_PACKAGED_ITEM_LIST. A whole-entry comparison keeps the two lists
        /// apart, but a substring check would match both.
        /// </summary>
        public static readonly string g_DEFAULT_BULK_ITEM_LIST = "bulk|drum to bulk|bko|gal|g|l";
        /// <summary>
        /// The format has two levels: '|' separates the five entries, and '~' splits each entry
        /// into a code and a label. For example, "ENGINE_HOURS~Engine Hours" gives code
        /// ENGINE_HOURS and label "Engine Hours". None of the labels contain '~' or '|'.
        /// </summary>
        public static readonly string g_DEFAULT_MASTER_ASSET_READINGS_LIST = "DEF~Diesel Exhaust Fluid|ENGINE_HOURS~Engine Hours|ODOMETER~Odometer|HYD~Hydraulic Fluid|BRAKE~Brake Fluid";
        public static readonly string g_DEFAULT_PUMP_FROM_PACKAGED_ITEM_LIST = "pfd|drum";
        /// <summary>
        /// The list holds both singular and plural forms, service/services and fee/fees, so an
        /// exact match on either spelling finds an entry.
        /// </summary>
        public static readonly string g_DEFAULT_SERVICE_ITEM_LIST = "services|service|fee|fees";
        /// <summary>
        /// This single group is lower-case "fuel", while g_DEFAULT_FUEL_ITEM_GROUP_LIST below uses
        /// upper-case "FUEL|FUELS". The two only match each other under a case-insensitive
        /// comparison.
        /// </summary>
        public static readonly string g_DEFAULT_GRAVITY_DROP_ITEM_GROUPS = "fuel";
        /// <summary>
        /// The string holds five pipe-delimited monitor type names with mixed capitalization,
        /// stored exactly as written.
        /// </summary>
        public static readonly string g_DEFAULT_MONITOR_TYPES = "Centeron|Anova|iTank|Skytracker|Otodata";
        public static readonly string g_MODULE_NAME = "FuelSales";
        public static readonly bool g_SHOW_PAYMENT_FOR_COD_DEFAULT_VALUE = true;
        /// <summary>
        /// The field name speaks of a terminal, but the text is "Load Not Started".
        /// </summary>
        public static readonly string NO_TERMINAL_SELECTED = "Load Not Started";
        public static readonly string g_HOME_TERMINAL_TAG = "HOME_TERMINAL";
        public static readonly bool g_ORDER_DETAILS_ARE_WHOLE_NUMBERS_DEFAULT_VALUE = true;
        public static readonly bool g_PRINT_RECEIPT_FOR_AUTOEMAIL_CUSTOMERS_DEFAULT_VALUE = true;
        /// <summary>
        /// Like g_LEAVE_ON_TRUCK_INV_LOC, these are fixed Guids parsed from literals at type
        /// initialization. Each is distinct from the others and from Guid.Empty, and compares equal
        /// across runs.
        /// </summary>
        public static readonly Guid g_CUST_WASTE_TANK_INV_LOC = new Guid("113729AE-4212-41ad-9FD7-937B44F65B93");
        public static readonly Guid g_NO_ITEM_ITEMREFID = new Guid("2f45d578-a889-4f9c-a7ba-056d8cf50562");
        /// <summary>
        /// Two integer thresholds with different sizes: 1 for meter and 50 for weight. Both are
        /// ints, so no fractional threshold can be stored here.
        /// </summary>
        public static readonly int g_INV_METER_VARIANCE_THRESH_IN_MIN = 1;
        public static readonly int g_INV_WEIGHT_VARIANCE_THRESH_IN_MIN = 50;
        /// <summary>
        /// These event codes are upper-case strings. Two differ from their field names:
        /// "ITEM_NONDELIVERY" for the not-delivered field and "ACTUAL_VEHICLE_DIFFERENT" for the
        /// different-vehicle field.
        /// </summary>
        public static readonly string g_ORDER_REJECTED_EVENT_CODE = "ORDER_REJECTED";
        public static readonly string g_ORDER_ITEM_NOT_DELIVERED_EVENT_CODE = "ITEM_NONDELIVERY";
        public static readonly string g_ORDER_ITEM_BACKORDERED_EVENT_CODE = "ITEM_BACKORDERED";
        public static readonly string g_DIFFERENT_VEHICLE_EVENT_CODE = "ACTUAL_VEHICLE_DIFFERENT";
        /// <summary>
        /// The reason lists are pipe-delimited: three order rejections, five load rejections, three
        /// activity rejections. The slash in "No room on truck/trailer" is part of one entry, not a
        /// separator.
        /// </summary>
        public static readonly string g_DEFAULT_REJECTION_REASONS = "Customer refused order|Missed delivery window|Customer closed";
        public static readonly string g_DEFAULT_LOAD_REJECTION_REASONS = "No room on truck/trailer|Terminal closed|Terminal out of product|Invalid rack code|Contracted amount exceeded";
        public static readonly string g_DEFAULT_ACTIVITY_REJECTION_REASONS = "Nowhere to park|Location Closed|Decided to skip";
        /// <summary>
        /// The non-delivery and backorder defaults are identical strings, each with two entries,
        /// but they are separate fields, so changing one leaves the other as it is.
        /// </summary>
        public static readonly string g_DEFAULT_NONDELIVERY_REASONS = "Item not on truck|Customer refused item";
        /// <summary>
        /// The rejected status text starts with a capital letter, "Rejected", so an ordinal
        /// comparison with "rejected" fails.
        /// </summary>
        public static readonly string g_REJECTED_ORDER_STATUS = "Rejected";
        public static readonly string g_DEFAULT_BACKORDER_REASONS = "Item not on truck|Customer refused item";
        /// <summary>
        /// The reconciliation, customer-not-available and different-vehicle defaults hold three,
        /// two and three pipe-delimited entries respectively.
        /// </summary>
        public static readonly string g_DEFAULT_RECONCILIATION_REASONS = "Flush|Self-fueling|Other";
        public static readonly string g_DEFAULT_CUSTOMER_NOT_AVAILABLE_REASONS = "Customer not available|Customer refused to sign";
        public static readonly string g_DEFAULT_DIFFERENT_VEHICLE_REASONS = "Down for Maintenance|Already on the road|Incompatible Products";
        /// <summary>
        /// The text "Item Not On Truck" differs only in letter case from the first entry of the
        /// non-delivery and backorder lists, "Item not on truck". An ordinal comparison treats them
        /// as different strings.
        /// </summary>
        public static readonly string g_ITEM_NOT_ON_TRUCK_STRING = "Item Not On Truck";
        public static readonly string g_LAST_GOOD_MANUAL_METER_READING_KEY = "MANUAL_METER_LAST_GOOD_READING";

        /// <summary>
        /// This group of defaults is mostly true. It includes g_ALLOW_NEW_ASSET_DEFAULT_VALUE and
        /// g_ALLOW_SPLIT_DELIVERY_DEFAULT_VALUE, whose keys appear above.
        /// </summary>
        public static readonly bool g_WARN_ON_TRANSIENT_ASSET_DEFAULT_VALUE = true;
        public static readonly bool g_REQUIRE_PLANNED_VEHICLE_IN_PRETRIP_DEFAULT_VALUE = true;
        public static readonly bool g_AUTO_PRINT_DELIVERY_RECEIPT_DEFAULT_VALUE = true;
        public static readonly bool g_ALLOW_NEW_ASSET_DEFAULT_VALUE = true;
        public static readonly bool g_ALLOW_SHIP_AS_ORDERED_DEFAULT_VALUE = true;
        public static readonly bool g_ALLOW_SPLIT_DELIVERY_DEFAULT_VALUE = true;
        public static readonly string g_NO_PRINTER = "No Printer";
        /// <summary>
        /// The literal 0.1f is a float, which cannot hold 0.1 exactly. Widened to double it becomes
        /// about 0.100000001490116, so comparisons against double values sit just above 0.1.
        /// </summary>
        public static readonly float g_TOTALIZER_RECONCILIATION_VARIANCE_THRESHOLD_DEFAULT_VALUE = 0.1f;
        public static readonly bool g_ALLOW_ACTUAL_VEHICLE_CHANGE_DEFAULT_VALUE = true;
        /// <summary>
        /// The no-flow timer default is the int 0, unlike the bool flags around it.
        /// </summary>
        public static readonly int g_NO_FLOW_TIMER_DEFAULT_VALUE = 0;
        /// <summary>
        /// This default and the BOL keyboard default are strings, "RETAIN" and "numeric", not
        /// bools, so they have to be compared as text.
        /// </summary>
        public static readonly string g_RETAIN_BOL_DEFAULT_VALUE = "RETAIN";
        public static readonly string g_SYNC_RESULT_KEY = "SyncResult";
        public static readonly string g_BOL_KEYBOARD_TYPE_DEFAULT_VALUE = "numeric";
        public static readonly bool g_GROUP_ASSETS_BY_UNIT_NUMBER_DEFAULT_VALUE = false;
        public static readonly bool g_ALLOW_EDIT_BACKORDER_QTY_DEFAULT_VALUE = true;
        /// <summary>
        /// The under-delivery variance default is a double 0, while the insufficient-product
        /// variance below is a float 50. The two variance defaults use different numeric types.
        /// </summary>
        public static readonly double g_BULK_UNDERDELIVER_REASON_VARIANCE_DEFAULT_VALUE = 0;
        public static readonly bool g_ALLOW_ADD_ORDER_FOR_CREDITHOLD_DEFAULT_VALUE = true;
        /// <summary>
        /// Both tri-state defaults here are FALSE, not UNDEFINED.
        /// </summary>
        public static readonly TriStateSettingsPreferences g_ALLOW_INCOMPLETE_PREPOSTTRIP_TOTALIZER_VALUES_DEFAULT_VALUE = TriStateSettingsPreferences.FALSE;
        public static readonly TriStateSettingsPreferences g_ALLOW_LOAD_COMPARTMENT_CHANGE_DEFAULT_VALUE = TriStateSettingsPreferences.FALSE;
        public static readonly int g_MINIMUM_OTHER_REASON_LENGTH_DEFAULT_VALUE = 0;
        public static readonly string g_ASSET_BARCODE_PREFIX_DEFAULT_VALUE = "";
        /// <summary>
        /// Two upper-case entries, "FUEL" and "FUELS". Matching either exact entry needs its own
        /// case handling if inputs arrive in lower case.
        /// </summary>
        public static readonly string g_DEFAULT_FUEL_ITEM_GROUP_LIST = "FUEL|FUELS";
        public static readonly int g_UNIT_PICK_LIMIT_DEFAULT_VALUE = 0;
        public static readonly bool g_ALLOW_MANUAL_OTW_NOTIFICATION_DEFAULT_VALUE = true;
        public static readonly bool g_PRESERVE_LOAD_INFO_ON_NEW_COMPARTMENT_DEFAULT_VALUE = true;
        /// <summary>
        /// The int literal 50 is stored as a float, which holds it exactly as 50.0f.
        /// </summary>
        public static readonly float g_INSUFFICIENT_PRODUCT_WARNING_VARIANCE_DEFAULT_VALUE = 50;
        /// <summary>
        /// This is the only negative default in the class, -1, while the other integer limit
        /// defaults here are 0 or positive.
        /// </summary>
        public static readonly int g_ASSET_ITEM_MISMATCH_WARNING_LIMIT_DEFAULT_VALUE = -1;
        public static readonly TriStateSettingsPreferences g_DRIVER_CAN_REFUSE_ORDER_DEFAULT_VALUE = TriStateSettingsPreferences.FALSE;
        /// <summary>
        /// An int default of 5. This class gives no unit for it.
        /// </summary>
        public static readonly int g_GPS_LISTENER_INTERVAL_DEFAULT_VALUE = 5;
        /// <summary>
        /// The culture default is the two-letter upper-case string "EN".
        /// </summary>
        public static readonly string g_DEFAULT_CULTURE = "EN";

        /// <summary>
        /// The table holds 70 code/name pairs, with Item1 as the two-letter code and Item2 as the
        /// name: 50 states plus DC, then six territories, then thirteen Canadian provinces and
        /// territories. No code appears twice. It is a plain array, so finding an entry by code
        /// means scanning it in order.
        /// </summary>
        public static readonly Tuple<string, string>[] g_STATE_LIST = new []
        {
                new Tuple<string,string>("AL", "Alabama"),
                new Tuple<string,string>("AK", "Alaska"),
                new Tuple<string,string>("AZ", "Arizona"),
                new Tuple<string,string>("AR", "Arkansas"),
                new Tuple<string,string>("CA", "California"),
                new Tuple<string,string>("CO", "Colorado"),
                new Tuple<string,string>("CT", "Connecticut"),
                new Tuple<string,string>("DE", "Delaware"),
                new Tuple<string,string>("DC", "District Of Columbia"),
                new Tuple<string,string>("FL", "Florida"),
                new Tuple<string,string>("GA", "Georgia"),
                new Tuple<string,string>("HI", "Hawaii"),
                new Tuple<string,string>("ID", "Idaho"),
                new Tuple<string,string>("IL", "Illinois"),
                new Tuple<string,string>("IN", "Indiana"),
                new Tuple<string,string>("IA", "Iowa"),
                new Tuple<string,string>("KS", "Kansas"),
                new Tuple<string,string>("KY", "Kentucky"),
                new Tuple<string,string>("LA", "Louisiana"),
                new Tuple<string,string>("ME", "Maine"),
                new Tuple<string,string>("MD", "Maryland"),
                new Tuple<string,string>("MA", "Massachusetts"),
                new Tuple<string,string>("MI", "Michigan"),
                new Tuple<string,string>("MN", "Minnesota"),
                new Tuple<string,string>("MS", "Mississippi"),
                new Tuple<string,string>("MO", "Missouri"),
                new Tuple<string,string>("MT", "Montana"),
                new Tuple<string,string>("NE", "Nebraska"),
                new Tuple<string,string>("NV", "Nevada"),
                new Tuple<string,string>("NH", "New Hampshire"),
                new Tuple<string,string>("NJ", "New Jersey"),
                new Tuple<string,string>("NM", "New Mexico"),
                new Tuple<string,string>("NY", "New York"),
                new Tuple<string,string>("NC", "North Carolina"),
                new Tuple<string,string>("ND", "North Dakota"),
                new Tuple<string,string>("OH", "Ohio"),
                new Tuple<string,string>("OK", "Oklahoma"),
                new Tuple<string,string>("OR", "Oregon"),
                new Tuple<string,string>("PA", "Pennsylvania"),
                new Tuple<string,string>("RI", "Rhode Island"),
                new Tuple<string,string>("SC", "South Carolina"),
                new Tuple<string,string>("SD", "South Dakota"),
                new Tuple<string,string>("TN", "Tennessee"),
                new Tuple<string,string>("TX", "Texas"),
                new Tuple<string,string>("UT", "Utah"),
                new Tuple<string,string>("VT", "Vermont"),
                new Tuple<string,string>("VA", "Virginia"),
                new Tuple<string,string>("WA", "Washington"),
                new Tuple<string,string>("WV", "West Virginia"),
                new Tuple<string,string>("WI", "Wisconsin"),
                new Tuple<string,string>("WY", "Wyoming"),
                new Tuple<string,string>("AS", "American Samoa"),
                new Tuple<string,string>("GU", "Guam"),
                new Tuple<string,string>("MP", "Northern Mariana Islands"),
                new Tuple<string,string>("PR", "Puerto Rico"),
                new Tuple<string,string>("UM", "United States Minor Outlying Islands"),
                new Tuple<string,string>("VI", "Virgin Islands"),
                new Tuple<string,string>("AB", "Alberta"),
                new Tuple<string,string>("BC", "British Columbia"),
                new Tuple<string,string>("MB", "Manitoba"),
                new Tuple<string,string>("NB", "New Brunswick"),
                new Tuple<string,string>("NL", "Newfoundland and Labrador"),
                new Tuple<string,string>("NS", "Nova Scotia"),
                new Tuple<string,string>("ON", "Ontario"),
                new Tuple<string,string>("PE", "Prince Edward Island"),
                new Tuple<string,string>("QC", "Quebec"),
                new Tuple<string,string>("SK", "Saskatchewan"),
                new Tuple<string,string>("NT", "Northwest Territories"),
                new Tuple<string,string>("NU", "Nunavut"),
                new Tuple<string,string>("YT", "Yukon")
		};

        //different audit types
        public static readonly string g_AUDITTYPE_MOBILE = "MOBILE";
        /// <summary>
        /// The audit type values are upper-case strings, and several differ from their field names.
        /// For example, FLEET_FUELING_OVERRIDE holds "OVERRIDE_FLEET_FUELING", METER_ACTIONS holds
        /// "METER_ACTION", INVENTORY_OPERATION holds "MOBILE_INVENTORY" and SALE_QTY_MISMATCH holds
        /// "SALE_QUANTITY_MISMATCH".
        /// </summary>
        public static readonly string g_AUDITTYPE_BARCODE_SCAN = "BARCODE_SCAN";
        public static readonly string g_AUDITTYPE_FLEET_FUELING_OVERRIDE = "OVERRIDE_FLEET_FUELING";
        public static readonly string g_AUDITTYPE_DELIVERY_TRACKING = "DELIVERY_TRACKING";
        public static readonly string g_AUDITTYPE_LOGON_SUCCESS = "LOGON_SUCCESS";
        public static readonly string g_AUDITTYPE_LOGOFF = "LOGOFF";
        public static readonly string g_AUDITTYPE_LOGON_FAILURE = "LOGON_FAILURE";
        public static readonly string g_AUDITTYPE_ACTION_FAILED = "ACTION_FAILED";
        public static readonly string g_AUDITTYPE_ACTION_SUCCESSFUL = "ACTION_SUCCESSFUL";
        public static readonly string g_AUDITTYPE_METER_ACTIONS = "METER_ACTION";
        public static readonly string g_AUDITTYPE_ASSETFILL_AUDIT = "ASSETFILL_AUDIT";
        public static readonly string g_AUDITTYPE_INVENTORY_RECONCILIATION = "INVENTORY_RECONCILIATION";
        public static readonly string g_AUDITTYPE_INVENTORY_OVERRIDE = "INVENTORY_OVERRIDE";
        public static readonly string g_AUDITTYPE_NEGATIVE_INVENTORY = "NEGATIVE_INVENTORY";
        public static readonly string g_AUDITTYPE_INVENTORY_OPERATION = "MOBILE_INVENTORY";
        public static readonly string g_AUDITTYPE_SALE_QTY_MISMATCH = "SALE_QUANTITY_MISMATCH";
        public static readonly string g_AUDITTYPE_DRIVER_RESPONSE = "DRIVER_RESPONSE";
        public static readonly string g_AUDITTYPE_COMPARTMENT_INVENTORY_UPDATE = "COMPARTMENT_INVENTORY_UPDATE";

        /// <summary>
        /// The navigation parameter keys are camelCase, unlike the rest of the class. Lookups keyed
        /// by these strings must use the same casing.
        /// </summary>
        public static readonly string NavParamKey_isMetered = "isMetered";
        public static readonly string NavParamKey_vehicle = "vehicle";
        public static readonly string NavParamKey_trailer = "trailer";
        public static readonly string NavParamKey_tripCode = "tripCode";
        public static readonly string NavParamKey_primaryVehicle = "primaryVehicle";
        public static readonly string NavParamKey_totalizers = "totalizers";
        public static readonly string NavParamKey_hasDigitalMeters = "hasDigitalMeters";
        public static readonly string NavPageKey_PretripSummaryPage = "PretripSummaryPage";
        /// <summary>
        /// This alias copies NavPageKey_PretripSummaryPage when the type initializes. Static fields
        /// initialize in textual order, so if this line moved above that field, it would copy null
        /// instead of "PretripSummaryPage".
        /// </summary>
        public static readonly string g_PRETRIP_SUMMARY_VIEW_NAME = NavPageKey_PretripSummaryPage;
        public static readonly string g_LOAD_BUILD_PAGE_NAME = "LoadPage";
        public static readonly string g_SELECTED_TRIP_ORG_KEY = "orgRefId";
        /// <summary>
        /// This alias resolves to "vehicle" through NavParamKey_vehicle and relies on that field
        /// being declared earlier in the class.
        /// </summary>
        public static readonly string g_SELECTED_TRIP_VEHICLE_QUERY_KEY = NavParamKey_vehicle;
        public static readonly string g_LOAD_TRIP_REFID_KEY = "tripRefId";
        /// <summary>
        /// This alias resolves to "MOBILE" only because g_AUDITTYPE_MOBILE is declared above it.
        /// Changing g_AUDITTYPE_MOBILE also changes this value.
        /// </summary>
        public static readonly string DEFAULT_ERROR_TYPE = g_AUDITTYPE_MOBILE;
    }
}
