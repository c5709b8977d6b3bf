/*
 * Reads lookup, site, terminal, vendor, tag and preference data from the local table store `db`,
 * and records order rejections. Public methods take the shared static `locker` around their `db`
 * access. The private Core, NoLock and Ex helpers take no lock themselves, so they are called from
 * inside a caller's lock. RejectOrder saves the changed order header and an outbound queued
 * message in one transaction, so both commit or both roll back. GetPreferenceValue turns a stored
 * preference string into the requested type through JSON, pipe-delimited dictionary or list
 * formats, or Convert.ChangeType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace bulkDelivery.Data {
    public partial class DeliveryDb : IDeliveryDb {
        /// <summary>
        /// Static, so one lock serializes `db` access across every DeliveryDb instance in the
        /// process, not just within one object.
        /// </summary>
        static object locker = new object();
        /// <summary>
        /// One day after DateTime.MinValue; RejectOrder writes it into the rejected order's Rta.
        /// </summary>
        internal static readonly DateTime minDate = DateTime.MinValue.AddDays(1);

        /// <summary>
        /// The passed order is changed before the token check, so after a false return the caller's
        /// object still shows IsRejected and the new Rta even though nothing was saved.
        /// </summary>
        public bool RejectOrder(Order order, string rejectReason, Guid? photoFileRefId, out string message) {
            message = "";

            order.IsRejected = true;
            order.Rta = minDate;

            solneRenMsg m = solneRenMsg.CreatePODMessage(this.appSettings, "RejectOrder");

            // With no auth token the method returns false and leaves `message` empty, so callers
            // cannot tell this case from a failure by the text alone.
            if (!m.authToken.IsEmpty) {
                m.messageData.Add("order", order);
                m.messageData.Add("reason", rejectReason);

                if (photoFileRefId.HasValue) {
                    m.messageData.Add("fileRefId", photoFileRefId.Value);
                }

                // The message is wrapped in a TransportMessage and serialized to JSON so the queue
                // row stores it as plain text.
                string msgData = JsonConvert.SerializeObject(new TransportMessage() {
                    msg = m
                });

                MessageQ messageQ = new MessageQ() { MsgData = msgData, MsgType = "RejectOrder" };

                // The header save and the queue insert share one transaction; if either throws,
                // both are rolled back and the exception text is returned through `message`.
                lock (locker) {
                    try {
                        db.BeginTransaction();
                        SaveOrderHeaderNoDbTxn(order);
                        SaveMessageQCore(messageQ);
                        db.Commit();
                        return true;
                    }
                    catch (Exception x) {
                        db.Rollback();
                        message = x.Message;
                        return false;
                    }
                }
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Two lookups, detail then order; null if either row is missing. SingleOrDefault throws if
        /// two details share the id.
        /// </summary>
        public string GetOrderNumberForOrderDetail(Guid detailRefId) {
            lock (locker) {
                Guid? orderRefId = db.Table<OrderDetail>().SingleOrDefault(d => d.DetailRefId == detailRefId)?.OrderRefId;
                return orderRefId == null ? null : db.Table<Order>().SingleOrDefault(o => o.OrderRefId == orderRefId.Value)?.OrderNo;
            }
        }

        public decimal GetTotalAssetFilledQuantity(Guid assetRefId) {
            lock (locker) {
                // Sum over no matching rows gives 0, so an asset that was never filled reports 0
                // rather than null.
                return Convert.ToDecimal(db.Table<AssetFillingRecord>().Where(f => f.AssetRefId == assetRefId).Sum(f => f.Quantity));
            }
        }

        /// <summary>
        /// Does nothing if no detail has this id.
        /// </summary>
        public void SetOrderDetailBol(Guid refId, string bolNumber) {
            lock (locker) {
                OrderDetail detailItem = db.Table<OrderDetail>().SingleOrDefault(d => d.DetailRefId == refId);

                if (detailItem != null) {
                    detailItem.BOL = bolNumber;
                    db.Update(detailItem);
                }
            }
        }

        /// <summary>
        /// The vendor filter applies only when the terminal has supplier rows. A null terminal or
        /// one with no TerminalSupplier rows returns every vendor, sorted by name.
        /// </summary>
        public List<FuelVendor> GetFuelVendorList(Guid? terminalRefId = null) {
            lock (locker) {
                List<Guid> _suppliersForTerminal = new List<Guid>();

                if (terminalRefId != null) {
                    _suppliersForTerminal = db.Table<TerminalSupplier>()
                        .Where(ts => ts.TerminalRefId == terminalRefId.Value)
                        .Select(ts => ts.SupplierRefId).ToList();
                }

                var q = db.Table<FuelVendor>();

                if (_suppliersForTerminal.Any()) {
                    q = q.Where(v => _suppliersForTerminal.Contains(v.VendorRefId));
                }
                return q.OrderBy(x => x.VendorName).ToList();
            }
        }

        /// <summary>
        /// Locking wrapper; use GetPreferenceCore when the lock is already held.
        /// </summary>
        Preference GetPreference(string preferenceKey) {
            lock (locker) {
                return GetPreferenceCore(preferenceKey);
            }
        }

        Preference GetPreferenceCore(string preferenceKey) {
            // Keys match case-insensitively by uppercasing both sides, so "Foo" finds a row keyed
            // "FOO".
            var q = db.Table<Preference>().Where(p => p.Key.ToUpper() == preferenceKey.ToUpper());

            try {
                return q.SingleOrDefault();
            }
            catch (InvalidOperationException) {
                // Reached when several rows share the key and SingleOrDefault throws; the first
                // one is returned instead.
                return q.FirstOrDefault();
            }
        }

        /// <summary>
        /// Public, virtual, locking entry point; the conversion itself is in
        /// GetPreferenceValueCore.
        /// </summary>
        public virtual T GetPreferenceValue<T>(string preferenceKey, object defaultValue) {
            lock (locker) {
                return GetPreferenceValueCore<T>(preferenceKey, defaultValue);
            }
        }

        /// <summary>
        /// Tries JSON for generic or non-System types, then pipe-delimited Dictionary or List
        /// parsing, then Convert.ChangeType. Any exception ends in default(T), never in
        /// defaultValue.
        /// </summary>
        T GetPreferenceValueCore<T>(string preferenceKey, object defaultValue) {
            var pref = GetPreferenceCore(preferenceKey);

            try {
                if (pref == null && defaultValue == null) {
                    return default(T);
                }

                // A stored value wins over the default, whose ToString text is used instead;
                // surrounding whitespace is trimmed.
                string s = (pref?.Value ?? defaultValue?.ToString() ?? "").Trim();

                if (string.IsNullOrEmpty(s)) {
                    // An empty string converts to "" for string; for types such as int the
                    // conversion throws and the catch returns default(T).
                    return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
                }

                var type = typeof(T);

                // Text that is not valid JSON fails here, is logged and falls through to the
                // delimited formats below.
                if (type.IsGenericType || type.Namespace.StartsWith("system", StringComparison.OrdinalIgnoreCase) == false) {
                    // probably an object..attempt to deserialize via JSON
                    try {
                        return JsonConvert.DeserializeObject<T>(s);
                    }
                    catch (Exception x) {
                        Console.WriteLine("Error deserializing " + s + " into " + typeof(T).FullName + ": " + x.Message);
                    }
                }

                // Dictionary<string, <object>>
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
                    // Dictionary
                    Type keyvaluetype1 = type.GetGenericArguments()[0];
                    // Format is "key:value|key:value"; for example, "a:1|b:2" as
                    // Dictionary<string,int> gives a=1 and b=2.
                    Type keyvaluetype2 = type.GetGenericArguments()[1];

                    string[] items = s.Split('|', StringSplitOptions.RemoveEmptyEntries);
                    T ret = Activator.CreateInstance<T>();

                    foreach (string kvp in items) {
                        string[] pair = kvp.Split(':', StringSplitOptions.RemoveEmptyEntries);

                        // Entries that do not split into exactly two parts, such as "k:v:x" or
                        // "k", are skipped without error. A repeated key makes Add throw, so the
                        // whole result becomes default(T).
                        if (pair.Length == 2) {
                            var key = Convert.ChangeType(pair[0], keyvaluetype1);

                            if (keyvaluetype2.IsGenericType == false) {
                                (ret as IDictionary).Add(key, Convert.ChangeType(pair[1], keyvaluetype2));
                            }
                            else {
                                // simulate a Dictionary<string, List<string>> collection
                                // create a nested collection for each keyvalue in the pair
                                object subCollection = Activator.CreateInstance(keyvaluetype2); // List<string>()
                                // For generic values the value part is split on '~'; for example,
                                // "a:x~y" as Dictionary<string,List<string>> gives a mapped to [x,
                                // y].
                                Type subCollectionType = keyvaluetype2.GetGenericArguments().First();

                                foreach (string i in pair[1].Split('~', StringSplitOptions.RemoveEmptyEntries)) {
                                    (subCollection as IList).Add(Convert.ChangeType(i, subCollectionType));
                                }

                                (ret as IDictionary).Add(key, subCollection);
                            }
                        }
                    }

                    return ret;
                }

                // List<string> - created from Preference DB as a list of values separated by "|"
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                    Type genType = type.GetGenericArguments().First();
                    // For example, "1|2|3" as List<int> gives [1, 2, 3]; empty segments from
                    // "1||2" are dropped.
                    var items = new List<string>(s.Split('|', StringSplitOptions.RemoveEmptyEntries));

                    T ret = Activator.CreateInstance<T>();
                    items.ForEach(i => {
                        (ret as IList).Add(Convert.ChangeType(i, genType));
                    });

                    return ret;
                }

                if (typeof(T).Equals(typeof(bool))) {
                    // Convert.ChangeType parses only "True"/"False" for bool, so "0" and "1" are
                    // mapped to those strings first.
                    if (s == "0" || s == "1") {
                        if (s == "0") {
                            s = bool.FalseString;
                        }
                        else {
                            s = bool.TrueString;
                        }
                    }
                }

                // Invariant culture makes "1.5" parse the same way whatever the machine's locale
                // is.
                return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception) {
                return default(T);
            }
        }

        public List<Lookup> GetLookups(string lookupType) {
            lock (locker) {
                // Ordered by DisplaySequence so callers get the configured display order.
                return db.Table<Lookup>().Where(l => l.LookupType == lookupType).OrderBy(l => l.DisplaySequence).ToList();
            }
        }

        public Lookup GetLookup(string lookupType, string lookupKey) {
            lock (locker) {
                // Null if nothing matches; SingleOrDefault throws if two rows share both type and
                // value.
                return db.Table<Lookup>().Where(l => l.LookupType == lookupType && l.DataValue == lookupKey).SingleOrDefault();
            }
        }

        public List<Site> GetAllSites() {
            lock (locker) {
                return db.Table<Site>().OrderBy(s => s.Name).ToList();
            }
        }

        public Site GetSiteByRefId(Guid? refId) {
            lock (locker) {
                // A null refId is compared as Guid.Empty.
                return db.Table<Site>().SingleOrDefault(s => s.SiteRefId == refId.GetValueOrDefault(Guid.Empty));
            }
        }

        /// <summary>
        /// Same rule as the vendor filter: a depot with no DepotTerminal rows, or no depot, yields
        /// every terminal. The query is returned unmaterialized, so it must be enumerated while the
        /// lock is held.
        /// </summary>
        IEnumerable<Terminal> GetAllTerminalsCore(Guid? depotRefId = null) {
            List<Guid> _terminalsForDepot = new List<Guid>();

            if (depotRefId != null) {
                _terminalsForDepot = db.Table<DepotTerminal>()
                    .Where(dt => dt.DepotRefId == depotRefId.Value)
                    .Select(dt => dt.TerminalRefId).ToList();
            }

            var q = db.Table<Terminal>();

            if (_terminalsForDepot.Any()) {
                q = q.Where(t => _terminalsForDepot.Contains(t.TerminalRefId));
            }

            return q.OrderBy(t => t.Name);
        }

        public virtual List<Terminal> GetTerminals() {
            lock (locker) {
                return GetAllTerminalsCore().ToList();
            }
        }

        public List<Terminal> GetTerminalsHavingLocations(Guid? depotRefId) {
            lock (locker) {
                // Keeps only terminals whose TerminalRefId is the AssociatedObjectRefId of some
                // inventory location.
                var locationRefIds = GetInventoryLocationsCore().Select(l => l.AssociatedObjectRefId).ToList();
                return GetAllTerminalsCore(depotRefId).Where(t => locationRefIds.Contains(t.TerminalRefId)).ToList();
            }
        }

        IEnumerable<InventoryLocation> GetInventoryLocationsCore() {
            // Materialized here, so callers enumerate a list rather than a live query.
            return db.Table<InventoryLocation>().OrderBy(x => x.Name).ToList();
        }

        public List<InventoryLocation> GetAllInventoryLocations() {
            lock (locker) {
                return GetInventoryLocationsCore().ToList();
            }
        }

        public Customer GetCustomer(Guid customerRefId) {
            lock (locker) {
                return db.Table<Customer>().SingleOrDefault(c => c.CustomerRefId == customerRefId);
            }
        }

        public bool IsTagDefinedFor(Guid associatedObjectRefID, string tagName) {
            lock (locker) {
                return IsTagDefinedForEx(associatedObjectRefID, tagName);
            }
        }

        bool IsTagDefinedForEx(Guid associatedObjectRefID, string tagName) {
            // True when at least one tag for the object has exactly this name; the comparison is
            // case-sensitive.
            return GetTagsForObject(associatedObjectRefID)
                .FirstOrDefault(t => t.AssociatedObjectRefId == associatedObjectRefID && t.Name == tagName) != null;
        }

        class stopInstructions {
            public string StopNumber { get; set; }
            public string Description { get; set; }
            public DateTime Eta { get; set; }
            public string Instructions { get; set; }
        }

        /// <summary>
        /// For a specific tag definition (example: "TAKE 2099 OFF", where we would only care about the "TAKE 2099"
        /// portion of the definition), determines if the object is defined so we can determine if the
        /// object opts in or opts out.
        /// </summary>
        public Tuple<bool, bool> DoesObjectOptInOrOut(Guid associatedObjectRefID, string tagName) {
            // The lock covers only the tag read; the matching below runs on the copied list. Item1
            // tells whether a tag is defined, Item2 whether it opts in. Tags "X" give (true,
            // true), "NO_X" gives (true, false), none gives (false, false), and both give (true,
            // true) because the exact name is checked first.
            var tags = new List<Tag>();

            lock (locker) {
                tags = GetTagsForObject(associatedObjectRefID).ToList();
            }

            var matchingTag = tags.FirstOrDefault(t => t.Name == tagName);
            Tag otherTag = null;

            if (matchingTag == null) {
                // No opt in found, so check for opt out
                otherTag = tags.FirstOrDefault(t => t.Name == "NO_" + tagName);
            }

            var definedStatus = (matchingTag != null || otherTag != null);
            var optInStatus = false;

            if (definedStatus) {
                if (matchingTag != null) {
                    optInStatus = true;
                }
                else if (otherTag != null) {
                    optInStatus = false;
                }
            }

            return new Tuple<bool, bool>(definedStatus, optInStatus);
        }

        IEnumerable<Tag> GetTagsForObject(Guid objectRefId) {
            // Deferred query; IsTagDefinedFor enumerates it inside its lock, and
            // DoesObjectOptInOrOut copies it to a list before releasing the lock.
            return db.Table<Tag>().Where(t => t.AssociatedObjectRefId == objectRefId);
        }

        public Organization GetOrg() {
            lock (locker) {
                // Returns the first Organization row, or null if the table is empty.
                return db.Table<Organization>().FirstOrDefault();
            }
        }

        public virtual InventoryLocation GetInventoryLocationForVehicle(Guid vehicleRefID) {
            lock (locker) {
                return GetInventoryLocationForVehicleNoLock(vehicleRefID);
            }
        }

        InventoryLocation GetInventoryLocationForVehicleNoLock(Guid vehicleRefId) {
            // The first location tied to the vehicle, or null; with several matches, which row
            // comes first is not ordered here.
            return db.Table<InventoryLocation>().FirstOrDefault(i => i.AssociatedObjectRefId == vehicleRefId);
        }
    }
}
