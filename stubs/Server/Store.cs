// Stand-in for the sync server's database: the data set loaded from a folder's JSON files, held in memory and changed by what the app posts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public class Store
    {
        private readonly Dictionary<string, JToken> tables = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);

        private static readonly string[] ServerOnly = { "ScheduledDate", "ScheduledTime", "IsPreloaded", "OriginalVehicleCode" };

        public readonly object Lock = new object();

        /// <summary>
        /// The day the server started: trips stored without a date are scheduled on it.
        /// </summary>
        public DateTime Today { get; } = DateTime.Today;

        public static Store Load(string folder)
        {
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException("Data folder not found: " + folder);
            var store = new Store();
            foreach (var file in Directory.GetFiles(folder, "*.json"))
                store.tables[Path.GetFileNameWithoutExtension(file)] = Parse(File.ReadAllText(file));
            foreach (JObject trip in store.Trips)
                store.PrepareTrip(trip);
            return store;
        }

        public static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                return JToken.ReadFrom(reader);
        }

        public JObject Company => Doc("company");
        public JObject Reference => Doc("reference");
        public JObject Readings => Doc("readings");
        public JArray Users => Table("users");
        public JArray Devices => Table("devices");
        public JArray Customers => Table("customers");
        public JArray Trips => Table("trips");
        public JArray OpenOrders => Table("orders");
        public JArray Inventory => Table("inventory");
        public JArray Forms => Table("forms");
        public JArray Files => Table("files");
        public JArray Items => RefTable("Items");
        public JArray OrgAssets => RefTable("OrgAssets");

        public JArray Table(string name)
        {
            if (!tables.TryGetValue(name, out var t))
                tables[name] = t = new JArray();
            return (JArray)t;
        }

        public JObject Doc(string name)
        {
            if (!tables.TryGetValue(name, out var t))
                tables[name] = t = new JObject();
            return (JObject)t;
        }

        public JArray RefTable(string name)
        {
            if (!(Reference[name] is JArray a))
                Reference[name] = a = new JArray();
            return a;
        }

        /// <summary>
        /// Messages the app posted, by opcode, each with the time and user it came from.
        /// </summary>
        public JArray Posted(string opcode) => Table("posted:" + opcode);

        public JObject Record(string opcode, JObject data, JObject user)
        {
            var entry = (JObject)data.DeepClone();
            entry["_received"] = Now();
            entry["_userName"] = user?["UserName"];
            Posted(opcode).Add(entry);
            return entry;
        }

        public static bool Same(JToken token, object value)
        {
            if (token == null || token.Type == JTokenType.Null || value == null)
                return false;
            return string.Equals(token.ToString().Trim(), value.ToString().Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public static JObject Find(JArray table, string key, object value) =>
            table?.OfType<JObject>().FirstOrDefault(o => Same(o[key], value));

        public static Guid? ToGuid(JToken token) =>
            token != null && token.Type != JTokenType.Null && Guid.TryParse(token.ToString(), out var g) ? g : (Guid?)null;

        public static DateTime? ToDate(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            return DateTimeOffset.TryParse(token.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d.DateTime : (DateTime?)null;
        }

        public static string Now() => DateTimeOffset.Now.ToString("O");

        public static string Local(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>
        /// A stable id made from a text, for lines the server computes again on each request.
        /// </summary>
        public static Guid IdFrom(string text) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text)));

        public static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
            return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public JObject User(string userName) => Find(Users, "UserName", userName);
        public JObject Customer(object customerRefId) => Find(Customers, "CustomerRefId", customerRefId);
        public JObject Item(object itemId) => Find(Items, "ItemId", itemId) ?? Find(Items, "ItemRefId", itemId);
        public JObject Vehicle(object assetId) => Find(OrgAssets, "AssetID", assetId) ?? Find(OrgAssets, "AssetRefId", assetId);
        public JObject Trip(object tripRefId) => Find(Trips, "TripRefId", tripRefId);

        public IEnumerable<Guid> LocationsOf(JObject vehicle) =>
            RefTable("InventoryLocations").OfType<JObject>().Where(l => Same(l["AssociatedObjectRefId"], vehicle?["AssetRefId"])).Select(l => ToGuid(l["InventoryLocationRefId"]).Value);

        /// <summary>
        /// The trip's day: its ScheduledDate, or the day the server started.
        /// </summary>
        public DateTime TripDay(JObject trip) => ToDate(trip["ScheduledDate"])?.Date ?? Today;

        public DateTime At(JObject trip, JToken time)
        {
            var text = (string)time;
            if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var t) && !text.Contains('-'))
                return TripDay(trip) + t;
            return ToDate(time) ?? TripDay(trip);
        }

        /// <summary>
        /// Completes the stored stops from the customers and items they name, and turns times of day into dates.
        /// </summary>
        public void PrepareTrip(JObject trip)
        {
            trip["_status"] = trip["_status"] ?? "Planned";
            trip["ServerVersion"] = trip["ServerVersion"] ?? 1;
            trip["EtaVersion"] = trip["EtaVersion"] ?? 1;
            foreach (var list in new[] { "order", "load", "Activities" })
            {
                if (!(trip[list] is JArray))
                    trip[list] = new JArray();
                foreach (JObject stop in trip[list])
                {
                    stop["TripRefId"] = trip["TripRefId"];
                    foreach (var key in new[] { "Eta", "Etd" })
                        if (stop[key] != null)
                            stop[key] = Local(At(trip, stop[key]));
                }
            }
            foreach (JObject order in trip["order"])
                PrepareOrder(order, trip);
            foreach (JObject load in trip["load"])
            {
                foreach (JObject detail in load["LoadDetails"] as JArray ?? new JArray())
                {
                    detail["LoadRefId"] = load["LoadRefId"];
                    var item = Item(detail["ItemId"] ?? detail["ItemRefId"]) ?? throw new InvalidDataException("Unknown item in load " + load["LoadRefId"]);
                    detail["ItemRefId"] = item["ItemRefId"];
                    detail["ItemId"] = item["ItemId"];
                    detail["ItemDesc"] = item["Description"];
                    detail["Uom"] = item["Uom"];
                    detail["PcsToQtyMultiplier"] = item["PcsToQtyMultiplier"] ?? 1;
                }
            }
        }

        public void PrepareOrder(JObject order, JObject trip)
        {
            var customer = Customer(order["CustomerRefId"]) ?? throw new InvalidDataException("Unknown customer in order " + order["OrderNo"]);
            if (trip != null)
                order["TripRefId"] = trip["TripRefId"];
            order["OrderDate"] = order["OrderDate"] ?? Local(trip != null ? TripDay(trip) : Today);
            order["CustName"] = customer["Name"];
            order["CustAccountNo"] = customer["AccountNumber"];
            order["ParentAccountNumber"] = customer["ParentAccountNumber"];
            order["Addr1"] = customer["Address"];
            order["City"] = customer["City"];
            order["State"] = customer["State"];
            order["Zip"] = customer["Zip"];
            order["Phone"] = customer["Phone"];
            order["CustomerEmail"] = customer["Email"];
            order["SendEmailReceipts"] = customer["SendEmailReceipts"] ?? false;
            order["CustomerLatitude"] = customer["Latitude"];
            order["CustomerLongitude"] = customer["Longitude"];
            int line = 0;
            foreach (JObject detail in order["OrderDetails"] as JArray ?? (JArray)(order["OrderDetails"] = new JArray()))
            {
                var item = Item(detail["ItemID"] ?? detail["ItemRefId"]) ?? throw new InvalidDataException("Unknown item in order " + order["OrderNo"]);
                detail["OrderRefId"] = order["OrderRefId"];
                detail["DetailRefId"] = detail["DetailRefId"] ?? IdFrom(order["OrderRefId"] + "/" + line);
                detail["LineNum"] = ++line;
                detail["ItemRefId"] = item["ItemRefId"];
                detail["ItemID"] = item["ItemId"];
                detail["ItemDesc"] = item["Description"];
                detail["Uom"] = item["Uom"];
                detail["PcsToQtyMultiplier"] = item["PcsToQtyMultiplier"] ?? 1;
                detail["PkgDesc"] = item["PkgDesc"];
                detail["ItemGroupName"] = item["ItemGroupName"];
                detail["ItemSubGroupName"] = item["ItemSubGroupName"];
                detail["ItemPrice"] = Price(customer, item);
                detail["TaxPct"] = customer["TaxPct"] ?? 0;
            }
        }

        public decimal Price(JObject customer, JObject item) =>
            (decimal?)customer?["Prices"]?[(string)item["ItemId"]] ?? (decimal?)item["Msrp"] ?? 0m;

        /// <summary>
        /// The trip as the app's Trip reads it: stored fields, the vehicles' ids, the depot's place, and the stops' customers' assets, contacts and items.
        /// </summary>
        public JObject FullTrip(JObject trip)
        {
            var o = new JObject(trip.Properties().Where(p => !p.Name.StartsWith("_") && !ServerOnly.Contains(p.Name)).Select(p => new JProperty(p.Name, p.Value.DeepClone())));
            var vehicle = Vehicle(trip["VehicleCode"]);
            var trailer = Vehicle(trip["TrailerCode"]);
            var depot = Find(RefTable("Sites"), "SiteRefId", trip["DepotRefId"]);
            o["VehicleRefId"] = vehicle?["AssetRefId"] ?? (JToken)Guid.Empty;
            o["TrailerRefId"] = trailer?["AssetRefId"];
            o["SiteID"] = depot?["SiteID"];
            o["DepotLatitude"] = depot?["Latitude"];
            o["DepotLongitude"] = depot?["Longitude"];
            // An activity's times go under the names the app's Activity reads, in UTC.
            foreach (JObject activity in o["Activities"] as JArray ?? new JArray())
                foreach (var key in new[] { "Eta", "Etd" })
                    if (activity[key] != null)
                        activity.Property(key).Replace(new JProperty(key + "UTC", ToDate(activity[key])?.ToUniversalTime().ToString("O")));
            var customers = trip["order"].Select(x => Customer(x["CustomerRefId"])).Where(c => c != null).Distinct().ToList();
            o["asset"] = new JArray(customers.SelectMany(c => c["Assets"] as JArray ?? new JArray()).Select(a => a.DeepClone()));
            o["Contacts"] = new JArray(customers.SelectMany(c => c["Contacts"] as JArray ?? new JArray()).Select(a => a.DeepClone()));
            var itemIds = trip["order"].SelectMany(x => x["OrderDetails"] as JArray ?? new JArray()).Concat(trip["load"].SelectMany(x => x["LoadDetails"] as JArray ?? new JArray()))
                .Select(d => (string)d["ItemRefId"]).Distinct();
            o["Items"] = new JArray(itemIds.Select(id => Item(id)).Where(i => i != null).Select(i => i.DeepClone()));
            return o;
        }
    }
}
