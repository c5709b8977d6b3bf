// Stand-in for the sync server's PODData inventory opcodes: truck inventory, weights, posted transactions, transfers and snapshots.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public static class InventoryHandler
    {
        public static void Register(Dictionary<string, Func<Call, JObject>> ops)
        {
            ops["GetInventoryForAsset"] = GetInventoryForAsset;
            ops["GetInventoryForAssetByWeight"] = c =>
            {
                var weight = c.Number("weight") ?? throw new ServerError("No Weight");
                var trip = TripHandler.TripOf(c);
                trip["_pretripWeight"] = weight;
                var rows = new[] { c.Text("tractorid"), c.Text("trailerid") }.Where(v => !string.IsNullOrEmpty(v)).SelectMany(v => Rows(c.Store, v));
                return Call.Reply("inventory", Summary(c.Store, rows));
            };
            ops["GetPosttripDeliveredTotalForAssetByWeight"] = PosttripWeight;
            ops["PostInventoryTxns"] = PostInventoryTxns;
            ops["GetTransfersForTruck"] = GetTransfers;
            ops["RecordTruckToTruckTransfer"] = c =>
            {
                var t = c.Obj("transfer");
                if (Store.ToGuid(t["destinationLocationId"]) == null || c.Store.Item(t["itemRefId"]) == null || !((double?)t["quantity"] > 0))
                    throw new ServerError("A transfer needs a destination, a known item and a quantity above zero");
                c.Stored()["_txnRefId"] = Guid.NewGuid();
                return Call.Reply("destinationLocationId", t["destinationLocationId"]);
            };
            ops["PostInventorySnapshot"] = c =>
            {
                var s = c.Obj("inventory");
                if (string.IsNullOrWhiteSpace((string)s["operation"]) || !(s["inventory"] is JArray))
                    throw new ServerError("A snapshot needs its operation and inventory");
                c.Stored();
                return Call.Reply("operation", s["operation"], "lines", s["inventory"].Count());
            };
        }

        /// <summary>
        /// The stored inventory rows of a vehicle's inventory locations.
        /// </summary>
        private static IEnumerable<JObject> Rows(Store store, string assetId)
        {
            var vehicle = store.Vehicle(assetId) ?? throw new ServerError($"Unknown vehicle '{assetId}'");
            var locations = store.LocationsOf(vehicle).ToList();
            return store.Inventory.OfType<JObject>().Where(r => locations.Any(l => Store.Same(r["inventoryLocationRefId"], l)));
        }

        private static JArray Summary(Store store, IEnumerable<JObject> rows) => Call.Array(rows
            .GroupBy(r => ((string)r["inventoryLocationRefId"], (string)r["itemRefId"]))
            .Where(g => g.Sum(r => (double)r["qtyoh"]) != 0)
            .Select(g =>
            {
                var item = store.Item(g.Key.Item2);
                return new JObject
                {
                    ["inventoryRefId"] = Store.IdFrom(g.Key.Item1 + "/" + g.Key.Item2), ["inventoryLocationRefId"] = g.Key.Item1, ["itemRefId"] = g.Key.Item2,
                    ["itemId"] = item?["ItemId"], ["itemDescription"] = item?["Description"], ["qtyoh"] = g.Sum(r => (double)r["qtyoh"]), ["uom"] = item?["Uom"],
                    ["itemGroup"] = item?["ItemGroupName"], ["itemSubGroup"] = item?["ItemSubGroupName"]
                };
            }));

        private static JObject GetInventoryForAsset(Call c)
        {
            var rows = Rows(c.Store, c.Text("assetid")).ToList();
            var inCompartments = rows.Where(r => !string.IsNullOrEmpty((string)r["compartment"])).ToList();
            JObject line(JObject r) => new JObject { ["ItemRefId"] = r["itemRefId"], ["Location"] = r["compartment"], ["Quantity"] = r["qtyoh"], ["LastDeliveredDate"] = r["lastDeliveredDate"] };
            var bols = inCompartments.Where(r => r["bolNumber"] != null && (double)r["qtyoh"] > 0).Select(r =>
            {
                var b = line(r);
                b["BolNumber"] = r["bolNumber"];
                b["BolDate"] = r["bolDate"];
                return b;
            });
            var prior = inCompartments.Where(r => (double)r["qtyoh"] == 0).Select(r => c.Store.Item(r["itemRefId"])).Where(i => i != null).Distinct().Select(i => i.DeepClone());
            return Call.Reply("inventory", Summary(c.Store, rows), "compartments", Call.Array(inCompartments.Where(r => (double)r["qtyoh"] > 0).Select(line)),
                "bols", Call.Array(bols), "priorCargoItems", Call.Array(prior));
        }

        private static void Move(Store store, JToken location, JToken item, JToken compartment, double qty, JToken date)
        {
            if (Store.ToGuid(location) == null)
                return;
            var row = store.Inventory.OfType<JObject>().FirstOrDefault(r => Store.Same(r["inventoryLocationRefId"], location) && Store.Same(r["itemRefId"], item)
                && string.Equals((string)r["compartment"] ?? "", (string)compartment ?? "", StringComparison.OrdinalIgnoreCase));
            if (row == null)
                store.Inventory.Add(row = new JObject { ["inventoryLocationRefId"] = location.ToString(), ["itemRefId"] = item.ToString(), ["compartment"] = compartment, ["qtyoh"] = 0.0 });
            row["qtyoh"] = (double)row["qtyoh"] + qty;
            if (qty > 0)
                row["lastDeliveredDate"] = date;
        }

        /// <summary>
        /// Applies each new transaction to the stored inventory: out of its from-location, into its to-location.
        /// </summary>
        private static JObject PostInventoryTxns(Call c)
        {
            int applied = 0;
            foreach (JObject txn in c.List("transactions"))
            {
                if (Store.Find(c.Store.Posted(c.Opcode), "InventoryTxnRefID", txn["InventoryTxnRefID"]) != null)
                    continue;
                var item = c.Store.Item(txn["itemrefid"]) ?? throw new ServerError($"Unknown item '{txn["itemrefid"]}' in transaction '{txn["InventoryTxnRefID"]}'");
                // A stock correction adds its signed quantity to its from-location, as the app applies it.
                var qty = "STKCORRECT".Equals((string)txn["transtype"], StringComparison.OrdinalIgnoreCase) ? -(double)txn["qty"] : (double)txn["qty"];
                Move(c.Store, txn["fromlocrefid"], item["ItemRefId"], txn["fromCompartment"], -qty, txn["transdatetime"]);
                Move(c.Store, txn["tolocrefid"], item["ItemRefId"], txn["toCompartment"], qty, txn["transdatetime"]);
                c.Store.Record(c.Opcode, txn, c.User);
                applied++;
            }
            return Call.Reply("applied", applied);
        }

        /// <summary>
        /// Transfers into the truck's location made by others and not yet fetched; each is handed out once.
        /// </summary>
        private static JObject GetTransfers(Call c)
        {
            var location = c.Id("inventorylocation");
            var transfers = new JArray();
            foreach (JObject t in c.Store.Posted("PostInventoryTxns").Where(t => Store.Same(t["tolocrefid"], location) && !Store.Same(t["transuserrefid"], c.UserRefId) && t["_picked"] == null))
            {
                t["_picked"] = Store.Now();
                transfers.Add(Transfer(c.Store, t["InventoryTxnRefID"], t["itemrefid"], t["qty"], t["comment"], t["referenceno"], t["fromlocrefid"], t["tolocrefid"], t["transdatetime"], t["transtype"], t["transuserrefid"], null, t["toCompartment"]));
            }
            foreach (JObject r in c.Store.Posted("RecordTruckToTruckTransfer").Where(r => Store.Same(r["transfer"]["destinationLocationId"], location) && r["_picked"] == null))
            {
                var t = r["transfer"];
                r["_picked"] = Store.Now();
                var user = c.Store.User((string)r["_userName"]);
                transfers.Add(Transfer(c.Store, r["_txnRefId"], t["itemRefId"], t["quantity"], $"Transfer from {t["sourceTruckAssetId"]}", t["bolNumber"], t["sourceLocationId"], t["destinationLocationId"], t["transferTime"], "TRANSFER", user?["UserRefId"], t["bolNumber"], t["compartment"]));
            }
            var products = transfers.Select(t => c.Store.Item(t["itemrefid"])).Where(i => i != null).Distinct().Select(i => i.DeepClone());
            return Call.Reply("transfers", transfers, "products", Call.Array(products));
        }

        private static JObject Transfer(Store store, JToken refId, JToken item, JToken qty, JToken comment, JToken reference, JToken from, JToken to, JToken date, JToken type, JToken user, JToken bol, JToken compartment) => new JObject
        {
            ["InventoryTxnRefID"] = refId, ["itemrefid"] = item, ["itemid"] = store.Item(item)?["ItemId"], ["qty"] = qty, ["uom"] = store.Item(item)?["Uom"], ["comment"] = comment,
            ["referenceno"] = reference, ["fromlocrefid"] = from, ["tolocrefid"] = to, ["transdatetime"] = date, ["transtype"] = type, ["transuserrefid"] = user,
            ["bolNumber"] = bol, ["compartment"] = compartment
        };

        /// <summary>
        /// Heavy (pre-trip) and light (post-trip) weights of the trip and what its posted orders delivered.
        /// </summary>
        private static JObject PosttripWeight(Call c)
        {
            var weight = c.Number("weight") ?? throw new ServerError("No Weight");
            var trip = TripHandler.TripOf(c);
            var heavy = (double?)trip["_pretripWeight"] ?? throw new ServerError($"Trip '{trip["TripCode"]}' has no pre-trip weight");
            var delivered = trip["order"].Where(o => o["_posted"] != null).SelectMany(o => o["OrderDetails"] as JArray ?? new JArray())
                .Sum(d => (double?)d["NetQty"] ?? (double?)d["Qty"] ?? 0);
            trip["_posttripWeight"] = weight;
            return Call.Reply("weight", new JObject { ["HeavyWeight"] = heavy, ["LightWeight"] = weight, ["WeightDifference"] = heavy - weight, ["TotalDelivered"] = delivered });
        }
    }
}
