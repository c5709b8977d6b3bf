/*
 * Describes one inventory movement: type, item, quantity, source and target locations, meter
 * totalizer readings and compartments. It is stored in SQLite with an auto-increment ID and a
 * reference Guid, and serialized to JSON with explicit lowercase or camelCase names. String
 * constants give the transaction types and sub-types, and a helper turns a meter transaction type
 * into a display label.
 */
using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace obbeRa.Models.DataModel
{
    public class InventoryTxn
    {
        /// <summary>
        /// The type strings differ in case, for example "STKCORRECT" and "issue", so they must be
        /// used exactly as written.
        /// </summary>
        public static readonly string TXN_TYPE_STOCK_CORRECTION = "STKCORRECT";
        public static readonly string TXN_TYPE_ISSUE = "issue";
        public static readonly string TXN_TYPE_RECEIVE = "receive";
        public static readonly string TXN_TYPE_TRANSFER = "transfer";

        /// <summary>
        /// Sub-type strings, such as "PFD" for pumping from a drum.
        /// </summary>
        public static readonly string TXN_SUB_TYPE_DELIVERED = "DELIVER";
        public static readonly string TXN_SUB_TYPE_FLUSHED = "FLUSH";
        public static readonly string TXN_SUB_TYPE_CLEARED = "CLEAR";
        public static readonly string TXN_SUB_TYPE_RETURNED = "RETURN";
        public static readonly string TXN_SUB_TYPE_PUMPEDOUT = "PUMP_OUT";
        public static readonly string TXN_SUB_TYPE_TRANSFER_TO = "TRANSFER_TO";
        public static readonly string TXN_SUB_TYPE_PUMP_FROM_DRUM = "PFD";
        public static readonly string TXN_SUB_TYPE_UNLOAD = "UNLOAD";
        public static readonly string TXN_SUB_TYPE_SELF_FUEL = "SELF_FUELING";

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public Guid InventoryTxnRefID { get; set; }

        /// <summary>
        /// When null this is left out of the JSON entirely, not written as null; the same holds for
        /// ToLocRefID, so a one-sided movement sends only the location it has.
        /// </summary>
        [JsonProperty(PropertyName = "fromlocrefid", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? FromLocRefID { get; set; }

        [JsonProperty(PropertyName = "tolocrefid", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? ToLocRefID { get; set; }

        [JsonProperty(PropertyName = "transtype")]
        public string TransType { get; set; }

        [JsonProperty(PropertyName = "itemrefid")]
        public Guid ItemRefID { get; set; }

        [JsonProperty(PropertyName = "qty")]
        public double Qty { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        [JsonProperty(PropertyName = "transdatetime")]
        public DateTime TransDateTime { get; set; }

        [JsonProperty(PropertyName = "transuserrefid")]
        public Guid TransUserRefID { get; set; }

        /// <summary>
        /// This has no NullValueHandling setting, unlike the location IDs, so a null here is
        /// written to the JSON as null.
        /// </summary>
        [JsonProperty(PropertyName = "assocobjectrefid")]
        public Guid? AssocObjectRefId { get; set; }

        [JsonProperty(PropertyName = "referenceno")]
        public string ReferenceNumber { get; set; }

        [JsonProperty(PropertyName = "alternatequantity")]
        public double? AlternateQuantity { get; set; }

        [JsonProperty(PropertyName = "extradata")]
        public string ExtraData { get; set; }

        /// <summary>
        /// Only a local sync marker. It is never part of the JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsSynced { get; set; }

        /// <summary>
        /// The meter fields use camelCase JSON names, unlike the lowercase names above; the
        /// receiving side must match them exactly.
        /// </summary>
        [JsonProperty(PropertyName = "meterNumber")]
        public int? MeterNumber { get; set; }

        [JsonProperty(PropertyName = "startTotalizer")]
        public double? StartTotalizer { get; set; }

        [JsonProperty(PropertyName = "stopTotalizer")]
        public double? StopTotalizer { get; set; }

        [JsonProperty(PropertyName = "fromCompartment")]
        public string FromCompartment { get; set; }

        [JsonProperty(PropertyName = "toCompartment")]
        public string ToCompartment { get; set; }

        /// <summary>
        /// Maps each listed MeterTxnType to a display label, for example PumpFromDrum to
        /// "PFD/General Meter". Any value without a case gets an empty string instead of an
        /// exception.
        /// </summary>
        public static string GetMeterTxnLabel(MeterTxnType type)
        {
            switch (type)
            {
                case MeterTxnType.Cleared:
                    return "Cleared";
                case MeterTxnType.Delivered:
                    return "Delivered";
                case MeterTxnType.Flushed:
                    return "Flushed";
                case MeterTxnType.PumpFromDrum:
                    return "PFD/General Meter";
                case MeterTxnType.PumpedOut:
                    return "Pumped Out";
                case MeterTxnType.Returned:
                    return "Returned";
                case MeterTxnType.TransferredTo:
                    return "Transferred To";
                default:
                    return "";
            }
        }
    }
}
