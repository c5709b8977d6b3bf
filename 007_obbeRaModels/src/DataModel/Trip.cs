/*
 * Holds one trip both as a SQLite row and as a JSON payload: vehicle and trailer, depot, odometer
 * and inspection data, six numbered pre- and post-trip totalizer slots, and lists of contacts,
 * orders, loads, activities, assets and items. The index-based totalizer and product accessors
 * build a property name from an index and read or write it by reflection, mapping index 250 to 1
 * and rejecting anything outside 1 to 6. RoutingProfile decodes a base64 JSON string into a
 * TruckProfile on every read. Through IFormsObjectContext the trip identifies itself to forms by
 * TripRefId, "Trip" and TripCode.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;
using obbeRa.Models.ViewModels;
using obbeRa.Models.Interfaces;
using System.Reflection;

namespace obbeRa.Models.DataModel
{
    public class Trip : IFormsObjectContext
    {
        public const string EntityType = "Trip";

        /// <summary>
        /// Local auto-increment SQLite key; TripRefId is a separate Guid identity that also serves
        /// as ObjectRefId for forms.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public Guid TripRefId { get; set; }

        public string Description { get; set; }

        public string TripCode { get; set; }

        public string VehicleCode { get; set; }

        public Guid VehicleRefId { get; set; }

        public string TrailerCode { get; set; }

        public Guid? TrailerRefId { get; set; }

        public string SiteID { get; set; }

        public Guid? DepotRefId { get; set; }

        public double PretripOdometer { get; set; }

        public double PosttripOdometer { get; set; }

        public string PreTripNotes { get; set; }

        public string PostTripNotes { get; set; }

        public bool PreTripInspection { get; set; }

        public bool PostTripInspection { get; set; }

        public Guid UserRefId { get; set; }

        public string AssignedToUserName { get; set; }

        public DateTimeOffset? StartTime { get; set; }

        public DateTimeOffset? EndTime { get; set; }

        public DateTime ChangeStamp { get; set; }

        public DateTime ServerChangeStamp { get; set; }

        public string pretripexternalactionID { get; set; }

        public string posttripexternalactionID { get; set; }

        public int? ServerVersion { get; set; }

        public int? EtaVersion { get; set; }

        /// <summary>
        /// Null totalizer slots are left out of serialized JSON instead of being written as null;
        /// the same holds for every property marked this way below.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PreTripTotalizer1 { get; set; }

        /// <summary>
        /// Product names stay out of JSON but carry no SQLite Ignore, so they are still kept as
        /// columns.
        /// </summary>
        [JsonIgnore]
        public string PreTripProduct1 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PreTripTotalizer2 { get; set; }

        [JsonIgnore]
        public string PreTripProduct2 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PreTripTotalizer3 { get; set; }

        [JsonIgnore]
        public string PreTripProduct3 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PreTripTotalizer4 { get; set; }

        [JsonIgnore]
        public string PreTripProduct4 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PreTripTotalizer5 { get; set; }

        [JsonIgnore]
        public string PreTripProduct5 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PreTripTotalizer6 { get; set; }
        [JsonIgnore]
        public string PreTripProduct6 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PostTripTotalizer1 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PostTripTotalizer2 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PostTripTotalizer3 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PostTripTotalizer4 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PostTripTotalizer5 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PostTripTotalizer6 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? DepotLatitude { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? DepotLongitude { get; set; }

        /// <summary>
        /// Serialized as "routingProfile"; holds base64 text that, decoded as ASCII, is
        /// TruckProfile JSON.
        /// </summary>
        [JsonProperty("routingProfile", NullValueHandling = NullValueHandling.Ignore)]
        public string RoutingProfileString { get; set; }

        [JsonIgnore]
        public TruckProfile RoutingProfile
        {
            // Decodes afresh on each access and caches nothing; null or empty text gives null, and
            // a JSON deserialization failure is caught and also gives null.
            get
            {
                TruckProfile ret = null;

                if (!string.IsNullOrEmpty(RoutingProfileString))
                {
                    var jsonStr = System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(RoutingProfileString));

                    try
                    {
                        ret = JsonConvert.DeserializeObject<TruckProfile>(jsonStr);
                    }
                    catch
                    {
                        ret = null;
                    }
                }

                return ret;
            }
        }

        [Ignore]
        public Guid ActiveTripAssetRefId
        {
            // The trailer counts only when TrailerCode is non-blank and TrailerRefId is set; for
            // example, a blank code with a trailer Guid still returns VehicleRefId.
            get
            {
                if (string.IsNullOrWhiteSpace(TrailerCode) || TrailerRefId == null)
                    return VehicleRefId;
                else
                    return TrailerRefId.Value;
            }
        }

        [Ignore]
        public string ActiveTripAssetId
        {
            // Looks only at TrailerCode, so a trailer code with a null TrailerRefId gives the
            // trimmed trailer code here while ActiveTripAssetRefId gives the vehicle Guid.
            get
            {
                if (string.IsNullOrWhiteSpace(TrailerCode))
                    return VehicleCode;
                else
                    return TrailerCode.Trim();
            }
        }

        /// <summary>
        /// Excluded from JSON but, with no SQLite Ignore, still stored locally.
        /// </summary>
        [JsonIgnore]
        public bool LastStopComplete { get; set; }

        [JsonIgnore]
        public int RegisterCount { get; set; }

        /// <summary>
        /// Public fields, not properties; the constructor fills each with an empty list so a new
        /// trip can be added to without null checks.
        /// </summary>
        public List<CustomerContact> Contacts;

        /// <summary>
        /// Named "order" in JSON; loads and assets below use singular JSON names the same way.
        /// </summary>
        [JsonProperty("order")]
        public List<Order> Orders;

        [JsonProperty("load")]
        public List<Load> Loads;

        public List<Activity> Activities;

        [JsonProperty("asset")]
        public List<Asset> Assets;

        public List<Item> Items;

        /// <summary>
        /// These three members identify the trip to forms by its Guid, the EntityType constant and
        /// its TripCode.
        /// </summary>
        public Guid ObjectRefId => TripRefId;

        public string AssociatedObjectType => EntityType;

        public string ObjectId => TripCode;

        public Trip()
        {
            Contacts = new List<CustomerContact>();

            Orders = new List<Order>();

            Loads = new List<Load>();

            Assets = new List<Asset>();

            Items = new List<Item>();

            Activities = new List<Activity>();
        }

        public override string ToString() => TripCode;

        public double? GetPostTripTotalizerValue(int totalizerIndex)
        {
            // Index 250 is treated as slot 1.
            if (totalizerIndex == 250)
            {
                totalizerIndex = 1;
            }

            // Out-of-range indexes return 0, not null, so callers cannot tell them from a stored
            // zero.
            if (totalizerIndex < 1 || totalizerIndex > 6)
            {
                return 0;
            }

            // The [..^1] slice drops the trailing "1" from "PostTripTotalizer1", so index 4 reads
            // PostTripTotalizer4; nameof keeps the prefix in step if the property is renamed.
            var propertyName = $"{nameof(PostTripTotalizer1)[..^1]}{totalizerIndex}";

            return GetValueFromProperty<double?>(propertyName);
        }

        public double? GetPreTripTotalizerValue(int totalizerIndex)
        {
            if (totalizerIndex == 250)
            {
                totalizerIndex = 1;
            }

            if (totalizerIndex < 1 || totalizerIndex > 6)
            {
                return 0;
            }

            var propertyName = $"{nameof(PreTripTotalizer1)[..^1]}{totalizerIndex}";
            return GetValueFromProperty<double?>(propertyName);
        }

        public string GetPreTripProductValue(int totalizerIndex)
        {
            if (totalizerIndex == 250)
            {
                totalizerIndex = 1;
            }

            if (totalizerIndex < 1 || totalizerIndex > 6)
            {
                // Unlike the totalizer getters, an out-of-range index returns null.
                return null;
            }

            var propertyName = $"{nameof(PreTripProduct1)[..^1]}{totalizerIndex}";
            return GetValueFromProperty<string>(propertyName);
        }

        /// <summary>
        /// Does nothing for an index outside 1 to 6, and swallows any reflection failure.
        /// </summary>
        public void SetPreTripTotalizerValue(int index, double val)
        {
            if (index == 250)
            {
                index = 1;
            }

            if (index < 1 || index > 6)
            {
                return;
            }

            var propertyName = $"{nameof(PreTripTotalizer1)[..^1]}{index}";

            try
            {
                // GetRuntimeProperty returns null when no property matches; the resulting
                // exception is swallowed, so a failed write leaves the trip unchanged.
                GetType().GetRuntimeProperty(propertyName).SetValue(this, val);
            }
            catch { }
        }

        public void SetPreTripProductValue(int index, string val)
        {
            if (index == 250)
            {
                index = 1;
            }

            if (index < 1 || index > 6)
            {
                return;
            }

            var propertyName = $"{nameof(PreTripProduct1)[..^1]}{index}";

            try
            {
                GetType().GetRuntimeProperty(propertyName).SetValue(this, val);
            }
            catch { }
        }

        /// <summary>
        /// Reads a public property by name; a missing property, a failed cast or any other
        /// exception returns default(T), which is null for both double? and string.
        /// </summary>
        private T GetValueFromProperty<T>(string propertyName)
        {
            try
            {
                return (T)GetType().GetRuntimeProperty(propertyName).GetValue(this);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Picks the trailer whenever TrailerRefId has a value, without checking TrailerCode as
        /// ActiveTripAssetRefId does.
        /// </summary>
        public Guid GetTripVehicleOrTrailerRefId()
        {
            if (TrailerRefId != null)
            {
                return TrailerRefId.Value;
            }
            return VehicleRefId;
        }

        /// <summary>
        /// Collects indexes 1 to 6 whose pre-trip totalizer is non-null; for example, slots 1 =
        /// 120.5 and 3 = 0 give [1, 3], since a zero reading still counts as in use.
        /// </summary>
        public List<byte> RegisterNumbersInUseOnTrip()
        {
            var result = new List<byte>();

            for (int i = 1; i <= 6; i++)
            {
                if (GetPreTripTotalizerValue(i) != null)
                {
                    result.Add(Convert.ToByte(i));
                }
            }
            return result;
        }
    }
}
