/*
 * Models an asset such as a vehicle, tank or trailer for both SQLite storage and JSON exchange,
 * and several properties carry JSON names that differ from their C# names. Asset exposes its ref
 * id, id and entity type through IFormsObjectContext. Two comparers decide equality, either by
 * AssetRefId alone or by AssetRefId plus CustomerRefId.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite.Net.Attributes;
using obbeRa.Models.Interfaces;

namespace obbeRa.Models.DataModel
{
    public class Asset : IFormsObjectContext
    {
        public const string EntityType = "Asset";
        [JsonIgnore]
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }

        [Indexed]
        public Guid AssetRefId { get; set; }

        [Indexed]
        public Guid CustomerRefId { get; set; }

        public string AssetID { get; set; }

        /// <summary>
        /// Serialized as SerialNum but indexed locally under this name.
        /// </summary>
        [Indexed]
        [JsonProperty("SerialNum")]
        public string AssetBarcode { get; set; }
        public string VehicleIdentificationNumber { get; set; }
        [JsonProperty("LeasedFlag")]
        public bool IsRentalEquipment { get; set; }
        public string ValidAssetReadings { get; set; }
        public decimal Capacity { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public string AssetGroup { get; set; }

        public string AssetClass { get; set; }

        [JsonProperty("Type")]
        public string AssetType { get; set; }
        public string TagID { get; set; }
        public string LastDeliveredProductId { get; set; }
        [JsonProperty("InServiceFlag")]
        public bool IsInService { get; set; }

        [JsonProperty("StartOfServiceDate")]
        public DateTime? InServiceDate { get; set; }

        /// <summary>
        /// The JSON name ParentAccountNumber maps to this indexed grouping key.
        /// </summary>
        [Indexed]
        [JsonProperty("ParentAccountNumber")]
        public string AssetGroupingKey { get; set; }

        [JsonIgnore]
        public bool IsNew { get; set; }

        public bool DoNotFill { get; set; }

        public bool? IsBelowGround { get; set; }
        public string TankShape { get; set; }
        public string MonitorType { get; set; }
        public string MonitorId { get; set; }

        public string LicensePlate { get; set; }

        public string LicenseState { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        /// <summary>
        /// Sort key that places transient assets, matched case-insensitively, before all other
        /// types: transient gives 1, and anything else, including null, gives 2.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int TypeSort => string.Equals(AssetType, "transient", StringComparison.OrdinalIgnoreCase) ? 1 : 2;

        /// <summary>
        /// Neither stored in SQLite nor serialized, so it holds runtime state only.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool AlreadyFilled { get; set; }

        /// <summary>
        /// A static list shared by all instances.
        /// </summary>
        [JsonIgnore]
        public static List<string> AssetTypes = new List<string>() { "Vehicle", "Equipment", "Tank", "Trailer", "Transient" };

        [JsonIgnore]
        public Guid ObjectRefId => AssetRefId;

        /// <summary>
        /// Explicit implementation, reachable only through the interface, returning the EntityType
        /// constant.
        /// </summary>
        [JsonIgnore]
        string IFormsObjectContext.AssociatedObjectType => EntityType;
        [JsonIgnore]
        public string ObjectId => AssetID;
    }

    /// <summary>
    /// Two assets match when their AssetRefId values are equal; two nulls match, but a single null
    /// does not.
    /// </summary>
    public class AssetEqualityComparer : IEqualityComparer<Asset>
    {
        public bool Equals(Asset x, Asset y)
        {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;
            return x.AssetRefId.Equals(y.AssetRefId);
        }

        public int GetHashCode(Asset obj)
        {
            return obj.AssetRefId.GetHashCode();
        }
    }

    /// <summary>
    /// Matches only when both AssetRefId and CustomerRefId agree, so the same asset under two
    /// customers stays distinct.
    /// </summary>
    public class CustomerAssetEqualityComparer : IEqualityComparer<Asset>
    {
        public bool Equals(Asset x, Asset y)
        {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;

            if (x.AssetRefId.Equals(y.AssetRefId))
            {
                return x.CustomerRefId.Equals(y.CustomerRefId);
            }
            return false;
        }

        public int GetHashCode(Asset obj)
        {
            // Hashes the pair joined as "asset|customer" text, so pairs that are equal under
            // Equals also hash alike.
            return string.Format("{0}|{1}", obj.AssetRefId, obj.CustomerRefId).GetHashCode();
        }
    }
}
