// Stand-in for the sync server's PODData order and customer opcodes: searches, new orders, pricing, fees, posted orders, assets and readings.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public static class OrderHandler
    {
        public static void Register(Dictionary<string, Func<Call, JObject>> ops)
        {
            ops["SearchCustomers"] = SearchCustomers;
            ops["SearchOrders"] = SearchOrders;
            ops["SearchItems"] = SearchItems;
            ops["CreateOrder"] = CreateOrder;
            ops["PostOrder"] = c => TripHandler.Replace(c, "order", c.Obj("order"));
            ops["ConfirmPostOrder"] = c =>
            {
                var (_, order) = TripHandler.FindStop(c.Store, "order", c.Data["orderRefId"]);
                if (order?["_posted"] == null)
                    throw new ServerError($"Order '{c.Data["orderRefId"]}' has not been posted");
                order["_confirmed"] = Store.Now();
                return Call.Reply("orderRefId", order["OrderRefId"], "posted", order["_posted"]);
            };
            ops["GetOrderPricing"] = GetOrderPricing;
            ops["GetOrderChargesAndFees"] = GetOrderCharges;
            ops["UploadNewAssets"] = UploadNewAssets;
            ops["PostAssetReadings"] = c =>
            {
                var readings = c.List("readings");
                foreach (JObject r in readings)
                    c.Store.Record(c.Opcode, r, c.User);
                return Call.Reply("count", readings.Count);
            };
            ops["GenerateMeterTicketDocument"] = c =>
            {
                var orderRefId = c.Id("orderRefId");
                var file = FileHandler.AddFile(c.Store, Guid.NewGuid(), orderRefId, "Order", $"MeterTicket-{orderRefId:N}.txt", "Meter ticket", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(c.Text("ticketText") ?? "")));
                return Call.Reply("fileRefId", file["FileRefId"]);
            };
        }

        private static double? DistanceFrom(Call c, JToken place)
        {
            var p = c.Data["position"] as JObject;
            if (p == null || place?["Latitude"] == null || place["Latitude"].Type == JTokenType.Null)
                return null;
            return Store.Miles((double)p["Latitude"], (double)p["Longitude"], (double)place["Latitude"], (double)place["Longitude"]);
        }

        private static bool Matches(string text, params JToken[] fields) =>
            string.IsNullOrWhiteSpace(text) || fields.Any(f => ((string)f ?? "").IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);

        private static JObject Position(JToken place) => new JObject { ["Latitude"] = place["Latitude"], ["Longitude"] = place["Longitude"] };

        private static JObject SearchCustomers(Call c)
        {
            var found = c.Store.Customers.OfType<JObject>().Where(x => Matches(c.Text("searchText"), x["Name"], x["AccountNumber"], x["City"]))
                .OrderBy(x => DistanceFrom(c, x) ?? 0).ThenBy(x => (string)x["Name"])
                .Select(x => new JObject
                {
                    ["CustomerRefId"] = x["CustomerRefId"], ["Name"] = x["Name"], ["AccountNumber"] = x["AccountNumber"], ["Address"] = x["Address"],
                    ["City"] = x["City"], ["State"] = x["State"], ["Zip"] = x["Zip"], ["GeoLocation"] = Position(x), ["CreditHold"] = x["CreditHold"] ?? false
                });
            return Call.Reply("customers", Call.Array(found));
        }

        /// <summary>
        /// Orders not yet on a trip, nearest first when the driver's position is given.
        /// </summary>
        private static JObject SearchOrders(Call c)
        {
            var found = c.Store.OpenOrders.OfType<JObject>().Select(o => (o, cust: c.Store.Customer(o["CustomerRefId"]))).Where(x => x.cust != null)
                .OrderBy(x => DistanceFrom(c, x.cust) ?? 0)
                .Select(x => new JObject
                {
                    ["OrderRefId"] = x.o["OrderRefId"], ["OrderNo"] = x.o["OrderNo"], ["Name"] = x.cust["Name"], ["AccountNumber"] = x.cust["AccountNumber"],
                    ["Address"] = x.cust["Address"], ["City"] = x.cust["City"], ["State"] = x.cust["State"], ["Zip"] = x.cust["Zip"],
                    ["GeoLocation"] = Position(x.cust), ["Instructions"] = x.o["Instructions"]
                });
            return Call.Reply("orders", Call.Array(found));
        }

        private static JObject Product(JObject item, JObject customer)
        {
            var p = (JObject)item.DeepClone();
            p["CustomerItemPrice"] = customer?["Prices"]?[(string)item["ItemId"]]?.ToString();
            return p;
        }

        private static JObject SearchItems(Call c)
        {
            var customer = c.Store.Customer(c.Text("customerRefId"));
            var found = c.Store.Items.OfType<JObject>().Where(i => Matches(c.Text("searchText"), i["ItemId"], i["Description"], i["Barcode"])).Select(i => Product(i, customer));
            return Call.Reply("items", Call.Array(found));
        }

        /// <summary>
        /// A new order for the customer, numbered from the company's sequence; a copy takes the lines of the customer's last order.
        /// </summary>
        private static JObject CreateOrder(Call c)
        {
            var customer = c.Store.Customer(c.Text("customerRefId")) ?? throw new ServerError($"Customer '{c.Text("customerRefId")}' not found");
            bool cod = c.Flag("cod");
            if (((bool?)customer["CreditHold"] ?? false) && !cod)
                throw new ServerError($"Customer '{customer["Name"]}' is on credit hold: only a cash-on-delivery order can be made");
            var number = ((int?)c.Store.Company["NextOrderNo"] ?? 1);
            c.Store.Company["NextOrderNo"] = number + 1;
            var order = new JObject
            {
                ["OrderRefId"] = Guid.NewGuid(), ["OrderNo"] = $"M{number:D5}", ["CustomerRefId"] = customer["CustomerRefId"], ["OrderType"] = "",
                ["IsRequiredCod"] = cod, ["CreatedOnDevice"] = true, ["OrderDetails"] = new JArray()
            };
            if (c.Flag("copy"))
            {
                var last = c.Store.Trips.SelectMany(t => t["order"]).Where(o => Store.Same(o["CustomerRefId"], customer["CustomerRefId"])).LastOrDefault();
                foreach (var d in last?["OrderDetails"] ?? new JArray())
                    ((JArray)order["OrderDetails"]).Add(new JObject { ["ItemID"] = d["ItemID"], ["OrderQty"] = d["OrderQty"], ["OrderPieces"] = d["OrderPieces"] ?? 0 });
            }
            c.Store.PrepareOrder(order, null);
            order.Remove("TripRefId");
            var priced = (customer["Prices"] as JObject ?? new JObject()).Properties().Select(p => c.Store.Item(p.Name)).Where(i => i != null).Select(i => i.DeepClone());
            var reply = Call.Reply("order", order, "items", Call.Array(priced), "contacts", customer["Contacts"] ?? new JArray());
            if (c.Flag("download"))
                reply["assets"] = customer["Assets"] ?? new JArray();
            return reply;
        }

        private static JObject CustomerOf(Call c, JObject request) =>
            c.Store.Customer(request["customer_ref_id"]) ?? Store.Find(c.Store.Customers, "AccountNumber", request["acct_num"]) ?? throw new ServerError($"Customer '{request["acct_num"] ?? request["customer_ref_id"]}' not found");

        /// <summary>
        /// Each line priced at the customer's price (or the item's list price) with the customer's sales tax.
        /// </summary>
        private static JObject GetOrderPricing(Call c)
        {
            var request = c.Obj("request");
            var customer = CustomerOf(c, request);
            var pct = (double?)customer["TaxPct"] ?? 0;
            var lines = new JArray();
            foreach (JObject line in request["details"] as JArray ?? new JArray())
            {
                var item = c.Store.Item(line["itemID"]) ?? throw new ServerError($"Unknown item '{line["itemID"]}'");
                var qty = (double?)line["qty"] ?? 0;
                var price = (double)c.Store.Price(customer, item);
                var taxable = (bool?)item["Taxable"] ?? true;
                var tax = taxable ? Math.Round(qty * price * pct / 100, 2) : 0;
                lines.Add(new JObject
                {
                    ["line_ref_id"] = line["line_ref_id"], ["line_num"] = line["line_num"], ["itemID"] = item["ItemId"], ["qty"] = qty,
                    ["tax_pct"] = taxable ? pct : 0, ["tax_amount"] = tax, ["unit_price"] = price, ["total_price"] = Math.Round(qty * price, 2) + tax,
                    ["tax_parts"] = !taxable || pct == 0 ? new JArray() : new JArray(new JObject
                    {
                        ["description"] = $"Sales tax {customer["State"]}", ["tax_pct"] = pct, ["tax_amt"] = tax, ["calculation_method"] = 0,
                        ["tax_priority"] = 1, ["display_order"] = 1, ["is_taxable"] = true
                    })
                });
            }
            return Call.Reply("response", lines);
        }

        /// <summary>
        /// The customer's fees as untaxed order lines with their totals, each fee once per order with the same line id on every request.
        /// </summary>
        private static JObject GetOrderCharges(Call c)
        {
            var request = c.Obj("request");
            var customer = CustomerOf(c, request);
            var lines = new JArray();
            foreach (JObject fee in customer["Fees"] as JArray ?? new JArray())
            {
                var item = c.Store.Item(fee["ItemId"]) ?? throw new ServerError($"Unknown fee item '{fee["ItemId"]}'");
                double qty = 1, pct = 0, price = Math.Round((double)fee["Amount"] * qty, 2), tax = Math.Round(price * pct / 100, 2);
                lines.Add(new JObject
                {
                    ["OrderRefId"] = request["order_ref_id"], ["DetailRefId"] = Store.IdFrom($"{request["order_ref_id"]}/{item["ItemId"]}"), ["ItemRefId"] = item["ItemRefId"],
                    ["ItemID"] = item["ItemId"], ["ItemDesc"] = item["Description"], ["Uom"] = item["Uom"], ["OrderQty"] = qty, ["Qty"] = qty, ["PcsQty"] = qty, ["ItemPrice"] = fee["Amount"],
                    ["ItemGroupName"] = item["ItemGroupName"], ["TaxPct"] = pct, ["ItemTotalPrice"] = price, ["ItemTotalTax"] = tax, ["ItemTotal"] = price + tax
                });
            }
            return Call.Reply("response", lines);
        }

        private static JObject UploadNewAssets(Call c)
        {
            var assets = c.List("assets");
            foreach (JObject asset in assets)
            {
                var customer = c.Store.Customer(asset["CustomerRefId"]) ?? throw new ServerError($"Customer '{asset["CustomerRefId"]}' of asset '{asset["AssetID"]}' not found");
                var list = customer["Assets"] as JArray ?? (JArray)(customer["Assets"] = new JArray());
                var copy = (JObject)asset.DeepClone();
                copy["IsNew"] = false;
                var old = Store.Find(list, "AssetRefId", asset["AssetRefId"]);
                if (old != null)
                    old.Replace(copy);
                else
                    list.Add(copy);
            }
            c.Stored();
            return Call.Reply("count", assets.Count);
        }
    }
}
