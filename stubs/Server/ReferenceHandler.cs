// Stand-in for the sync server's ReferenceData, MobileForms and AssetTracking opcodes: reference tables, forms, points of interest, asset checks.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public static class ReferenceHandler
    {
        private static readonly string[] Tables = { "FuelVendors", "Preferences", "Lookups", "Sites", "Tags", "Terminals", "InventoryLocations", "Orgs", "Items", "OrgAssets", "ProductCompatibilityMatrix", "ProductBlendingMatrix", "DepotTerminals", "TerminalSuppliers" };

        public static void Register(Dictionary<string, Func<Call, JObject>> ops)
        {
            ops["GetAllReferenceData"] = GetAllReferenceData;
            ops["GetAllForms"] = c => Call.Reply("forms", Call.Array(c.Store.Forms.OfType<JObject>().Select(Form)));
            ops["PostForm"] = PostForm;
            ops["SearchPointsOfInterest"] = SearchPointsOfInterest;
            ops["CheckIfAssetIsInactiveBySerialNum"] = CheckAsset;
        }

        private static JObject GetAllReferenceData(Call c)
        {
            var reply = new JObject();
            foreach (var name in Tables.Where(t => c.Store.Reference[t] != null))
                reply[name] = c.Store.Reference[name].DeepClone();
            reply["Orgs"] = reply["Orgs"] ?? new JArray(c.Store.Company["Org"].DeepClone());
            // A vehicle's compartments travel as the JSON text the app's OrgAsset reads them from.
            foreach (JObject asset in reply["OrgAssets"] ?? new JArray())
                asset["CompartmentsString"] = asset["Compartments"]?.ToString(Formatting.None);
            return reply;
        }

        /// <summary>
        /// A form as the app's entity reads it: its definition travels as a JSON text.
        /// </summary>
        private static JObject Form(JObject form)
        {
            var o = (JObject)form.DeepClone();
            o["Definition"] = form["Definition"].ToString(Formatting.None);
            o["Name"] = o["Name"] ?? form["Definition"]["Name"];
            return o;
        }

        private static JObject PostForm(Call c)
        {
            var formRefId = c.Id("formRefId");
            if (Store.Find(c.Store.Forms, "FormRefId", formRefId) == null)
                throw new ServerError($"Unknown form '{formRefId}'");
            if (c.Data["form"] == null)
                throw new ServerError("The completed form is missing");
            c.Stored();
            return Call.Reply("formRefId", formRefId, "objectRefId", c.Data["objectRefId"]);
        }

        /// <summary>
        /// Fuel stations within the radius (miles) of any starting point, nearest first.
        /// </summary>
        private static JObject SearchPointsOfInterest(Call c)
        {
            var request = c.Obj("request");
            var radius = (double?)request["radius"] ?? 5;
            var points = (request["startingPoints"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (points.Count == 0)
                throw new ServerError("No starting point to search from");
            double distance(JObject s) => points.Min(p => Store.Miles((double)p["Latitude"], (double)p["Longitude"], (double)s["Latitude"], (double)s["Longitude"]));
            var found = c.Store.RefTable("FuelStations").OfType<JObject>().Select(s => (s, d: distance(s))).Where(x => x.d <= radius).OrderBy(x => x.d).Select(x => x.s.DeepClone());
            return Call.Reply("response", new JObject { ["results"] = Call.Array(found) });
        }

        /// <summary>
        /// Finds a customer asset by its serial number: out of service, another customer's, or active.
        /// </summary>
        private static JObject CheckAsset(Call c)
        {
            var barcode = c.Text("barcode");
            foreach (JObject customer in c.Store.Customers)
            {
                var asset = Store.Find(customer["Assets"] as JArray, "SerialNum", barcode);
                if (asset == null)
                    continue;
                var status = !((bool?)asset["InServiceFlag"] ?? true) ? "outofservice"
                    : Store.Same(customer["AccountNumber"], c.Text("accountNumber")) || Store.Same(asset["ParentAccountNumber"], c.Text("parentAccountNumber")) ? "active"
                    : "othercustomer";
                return Call.Reply("assetStatus", status, "asset", asset.DeepClone());
            }
            return Call.Reply("assetStatus", "notfound");
        }
    }
}
