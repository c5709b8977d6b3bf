// Stand-in for the sync server's PODData trip opcodes: listing, creating, starting, updating and ending trips and their stops.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public static class TripHandler
    {
        private static readonly Dictionary<string, (string list, string key)> Stops = new Dictionary<string, (string, string)>
        {
            ["order"] = ("order", "OrderRefId"),
            ["load"] = ("load", "LoadRefId"),
            ["activity"] = ("Activities", "ActivityRefId")
        };

        public static void Register(Dictionary<string, Func<Call, JObject>> ops)
        {
            ops["ListTrips"] = ListTrips;
            ops["GetPlannedVehiclesForDate"] = c => Call.Reply("vehicles", new JArray(OnDay(c, Store.ToDate(c.Data["plannedDate"]) ?? c.Store.Today).Select(t => (string)t["VehicleCode"]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray()));
            ops["CreateTripFromMobile"] = CreateTrip;
            ops["StartTripPhase1"] = c => Call.Reply("trip", c.Store.FullTrip(StartPhase1(c)), "phase", 2);
            ops["StartTripPhase2"] = StartPhase2;
            ops["StartTrip"] = c =>
            {
                StartPhase1(c);
                StartPhase2(c);
                return Call.Reply("trip", c.Store.FullTrip(TripOf(c)));
            };
            ops["GetTrip"] = c => Call.Reply("trip", c.Store.FullTrip(TripOf(c)));
            ops["GetTripEtas"] = GetTripEtas;
            ops["CheckIfTripHasUpdates"] = c =>
            {
                var trip = TripOf(c);
                bool full = (int)trip["ServerVersion"] > (c.Number("serverVersion") ?? 0);
                return Call.Reply("isChanged", full || (int)trip["EtaVersion"] > (c.Number("etaVersion") ?? 0), "fullChange", full);
            };
            ops["UnstartTrip"] = UnstartTrip;
            ops["AddEndplates"] = c =>
            {
                var trip = TripOf(c);
                trip["Endplates"] = c.Text("endplates");
                c.Stored();
                return Call.Reply("tripRefId", trip["TripRefId"]);
            };
            ops["EndTrip"] = EndTrip;
            ops["RegisterTripLastOrderComplete"] = c =>
            {
                var trip = TripOf(c);
                trip["_lastOrderComplete"] = c.Stored()["_received"];
                return Call.Reply("tripRefId", trip["TripRefId"]);
            };
            ops["ClaimOrderForTrip"] = ClaimOrder;
            ops["UpdateTrip"] = c =>
            {
                var posted = c.Obj("trip");
                var trip = c.Store.Trip(posted["tripRefId"]) ?? throw new ServerError($"Trip '{posted["tripCode"]}' not found");
                trip["VehicleCode"] = posted["vehicleCode"];
                trip["OriginalVehicleCode"] = posted["originalVehicleCode"];
                trip["TrailerCode"] = posted["trailerId"];
                c.Stored();
                return Call.Reply("tripRefId", trip["TripRefId"]);
            };
            ops["PostOdometerReading"] = c =>
            {
                var vehicle = c.Text("vehicleCode") ?? throw new ServerError("'vehicleCode' is missing");
                c.Stored();
                return Call.Reply("Last_Odometer_Reading", new JObject { ["DateTime"] = c.Data["readingTime"], ["Odometer"] = (double?)c.Store.Readings[vehicle]?["odometer"] ?? 0 });
            };
            ops["GetLastOdometerForVehicle"] = c => Call.Reply("odometer", ReadingsOf(c)["odometer"] ?? 0);
            ops["GetLastTotalizerForVehicle"] = c => Call.Reply("totalizers", ReadingsOf(c)["totalizers"] ?? new JArray());
            ops["PostLoad"] = c => Replace(c, "load", c.Obj("load"));
            ops["PostActivity"] = c => Replace(c, "activity", c.Obj("activity"));
            ops["StartOrder"] = c => Mark(c, "order", c.Obj("order")["OrderRefId"], s => s["Rta"] = c.Obj("order")["Rta"] ?? Store.Local(DateTime.Now));
            ops["StartLoad"] = c => Mark(c, "load", c.Obj("load")["LoadRefId"], s => s["Rta"] = c.Obj("load")["Rta"] ?? Store.Local(DateTime.Now));
            ops["RejectOrder"] = c => Mark(c, "order", c.Obj("order")["OrderRefId"], s => Reject(s, c.Text("reason")));
            ops["RejectLoad"] = c => Mark(c, "load", c.Obj("load")["LoadRefId"], s => Reject(s, c.Text("reason")));
            ops["StartActivity"] = c =>
            {
                var a = c.Obj("activity");
                return Mark(c, "activity", a["refID"], s =>
                {
                    s["Rta"] = a["startTime"];
                    s["ActualLatitude"] = a["latitude"];
                    s["ActualLongitude"] = a["longitude"];
                });
            };
            ops["RejectActivity"] = c => Mark(c, "activity", c.Data["activityRefID"], s => Reject(s, c.Text("reason")));
            ops["DriverOnTheWay"] = DriverOnTheWay;
            ops["PostEvent"] = c =>
            {
                var e = c.Obj("event");
                if (string.IsNullOrWhiteSpace((string)e["eventCode"]))
                    throw new ServerError("An event needs an event code");
                return Call.Reply("received", c.Stored()["_received"]);
            };
        }

        public static JObject TripOf(Call c)
        {
            var refId = c.Data["tripRefId"] ?? c.Data["triprefid"];
            return c.Store.Trip(refId) ?? Store.Find(c.Store.Trips, "TripCode", c.Data["tripCode"]) ?? throw new ServerError($"Trip '{refId ?? c.Data["tripCode"]}' not found");
        }

        private static IEnumerable<JObject> OnDay(Call c, DateTime day) =>
            c.Store.Trips.OfType<JObject>().Where(t => c.Store.TripDay(t) == day.Date && (string)t["_status"] != "Ended");

        /// <summary>
        /// Trips of a day not yet ended, for a vehicle (by code) or a driver (by user id).
        /// </summary>
        private static JObject ListTrips(Call c)
        {
            var day = Store.ToDate(c.Data["tripDate"]) ?? throw new ServerError("A trip date is required");
            var trips = OnDay(c, day).Where(t => c.Data["vehicleId"] != null ? Store.Same(t["VehicleCode"], c.Text("vehicleId")) : Store.Same(t["UserRefId"], c.Text("userRefId")));
            return Call.Reply("trips", Call.Array(trips.Select(t => new JObject { ["trip"] = TripDto(c.Store, t) })));
        }

        public static JObject TripDto(Store store, JObject t)
        {
            var start = store.At(t, t["ScheduledTime"] ?? "00:00");
            var stops = t["load"].Select(s => (s, name: (string)Store.Find(store.RefTable("Terminals"), "TerminalRefId", s["TerminalRefId"])?["Name"] ?? "Load")).Concat(t["order"].Select(s => (s, name: (string)s["CustName"])))
                .Concat(t["Activities"].Select(s => (s, name: (string)s["Description"]))).OrderBy(x => (string)x.s["Eta"] ?? "");
            var instructions = stops.Select((x, i) => (x.s, x.name, number: (i + 1).ToString())).Where(x => !string.IsNullOrWhiteSpace((string)x.s["Instructions"]))
                .Select(x => new JObject { ["StopNumber"] = x.number, ["StopName"] = x.name, ["StopInstructions"] = x.s["Instructions"] });
            return new JObject
            {
                ["tripRefId"] = t["TripRefId"], ["tripCode"] = t["TripCode"], ["vehicleCode"] = t["VehicleCode"], ["trailerId"] = t["TrailerCode"],
                ["depotRefId"] = t["DepotRefId"], ["orgRefId"] = store.Company["Org"]?["OrgRefid"], ["scheduledStartDate"] = start.ToUniversalTime().ToString("O"),
                ["localScheduledStartDate"] = Store.Local(start), ["stopInstructions"] = Call.Array(instructions), ["isPreloaded"] = t["IsPreloaded"] ?? false,
                ["originalVehicleCode"] = t["OriginalVehicleCode"], ["truckTrailerDisplay"] = string.Join(" / ", new[] { (string)t["VehicleCode"], (string)t["TrailerCode"] }.Where(v => !string.IsNullOrEmpty(v))),
                ["assignedTo"] = t["AssignedToUserName"], ["depotName"] = Store.Find(store.RefTable("Sites"), "SiteRefId", t["DepotRefId"])?["Name"], ["stopCount"] = stops.Count()
            };
        }

        private static JObject CreateTrip(Call c)
        {
            var dto = c.Obj("trip");
            if (c.Store.Trip(dto["tripRefId"]) != null || Store.Find(c.Store.Trips, "TripCode", dto["tripCode"]) != null)
                throw new ServerError($"Trip '{dto["tripCode"]}' already exists");
            if (c.Store.Vehicle(dto["vehicleCode"]) == null)
                throw new ServerError($"Unknown vehicle '{dto["vehicleCode"]}'");
            var trip = new JObject
            {
                ["TripRefId"] = dto["tripRefId"], ["TripCode"] = dto["tripCode"], ["VehicleCode"] = dto["vehicleCode"], ["DepotRefId"] = dto["depotRefId"],
                ["UserRefId"] = c.User["UserRefId"], ["AssignedToUserName"] = c.User["UserName"], ["ScheduledTime"] = DateTime.Now.ToString("HH:mm"), ["CreatedOnDevice"] = true
            };
            c.Store.PrepareTrip(trip);
            c.Store.Trips.Add(trip);
            return Call.Reply("tripRefId", trip["TripRefId"]);
        }

        /// <summary>
        /// First start phase: the trip takes the vehicle, trailer, odometer, notes, totalizers and start time the driver gave.
        /// </summary>
        private static JObject StartPhase1(Call c)
        {
            var trip = TripOf(c);
            var status = (string)trip["_status"];
            if (status == "Ended")
                throw new ServerError($"Trip '{trip["TripCode"]}' has already ended");
            if (status != "Planned" && !Store.Same(trip["_deviceRefId"], c.Data["deviceRefId"]))
                throw new ServerError($"Trip '{trip["TripCode"]}' was started on another device");
            var vehicle = c.Store.Vehicle(c.Text("vehicleId")) ?? throw new ServerError($"Unknown vehicle '{c.Text("vehicleId")}'");
            if (c.Data["trailerCode"] != null && c.Store.Vehicle(c.Text("trailerCode")) == null)
                throw new ServerError($"Unknown trailer '{c.Text("trailerCode")}'");
            var odometer = c.Number("odometer") ?? 0;
            var last = (double?)c.Store.Readings[(string)vehicle["AssetID"]]?["odometer"] ?? 0;
            if (odometer > 0 && odometer < last)
                throw new ServerError($"Odometer {odometer} is below the last reading {last} of vehicle '{vehicle["AssetID"]}'");
            if (!Store.Same(trip["VehicleCode"], vehicle["AssetID"]))
            {
                trip["OriginalVehicleCode"] = trip["VehicleCode"];
                trip["VehicleCode"] = vehicle["AssetID"];
            }
            trip["TrailerCode"] = c.Data["trailerCode"] ?? trip["TrailerCode"];
            trip["PretripOdometer"] = odometer;
            trip["PreTripNotes"] = c.Data["notes"];
            trip["StartTime"] = c.Data["startTime"] ?? Store.Now();
            trip["UserRefId"] = c.User["UserRefId"];
            trip["AssignedToUserName"] = c.User["UserName"];
            foreach (var t in c.Data["totalizers"] as JObject ?? new JObject())
                if (int.TryParse(t.Key, out var n) && n >= 1 && n <= 6)
                    trip["PreTripTotalizer" + n] = t.Value;
            trip["_deviceRefId"] = c.Data["deviceRefId"];
            if (status == "Planned")
                trip["_status"] = "Starting";
            return trip;
        }

        /// <summary>
        /// Second start phase: the trip counts as started and the vehicle's last readings become the ones given at start.
        /// </summary>
        private static JObject StartPhase2(Call c)
        {
            var trip = TripOf(c);
            if ((string)trip["_status"] == "Planned" || (string)trip["_status"] == "Ended")
                throw new ServerError($"Trip '{trip["TripCode"]}' is not being started");
            if (!Store.Same(trip["_deviceRefId"], c.Data["deviceRefId"]))
                throw new ServerError($"Trip '{trip["TripCode"]}' was started on another device");
            trip["_status"] = "Started";
            SetReadings(c.Store, (string)trip["VehicleCode"], (double?)trip["PretripOdometer"], c.Data["totalizers"] as JObject);
            return Call.Reply("tripRefId", trip["TripRefId"], "startTime", trip["StartTime"]);
        }

        private static void SetReadings(Store store, string vehicleCode, double? odometer, JObject totalizers)
        {
            var readings = store.Readings[vehicleCode] as JObject ?? (JObject)(store.Readings[vehicleCode] = new JObject { ["totalizers"] = new JArray() });
            if (odometer > 0)
                readings["odometer"] = odometer;
            foreach (var t in totalizers ?? new JObject())
            {
                var register = (JObject)((JArray)readings["totalizers"]).FirstOrDefault(r => Store.Same(r["registerNumber"], t.Key));
                if (register == null)
                    ((JArray)readings["totalizers"]).Add(register = new JObject { ["registerNumber"] = int.Parse(t.Key), ["lastProduct"] = null });
                register["totalizer"] = t.Value;
            }
        }

        private static JObject ReadingsOf(Call c)
        {
            var vehicle = c.Store.Vehicle(c.Data["vehicleRefId"]) ?? throw new ServerError($"Unknown vehicle '{c.Data["vehicleRefId"]}'");
            return c.Store.Readings[(string)vehicle["AssetID"]] as JObject ?? new JObject();
        }

        private static JObject UnstartTrip(Call c)
        {
            var trip = TripOf(c);
            if ((string)trip["_status"] != "Started" && (string)trip["_status"] != "Starting")
                throw new ServerError($"Trip '{trip["TripCode"]}' is not started");
            trip["_status"] = "Planned";
            trip["StartTime"] = null;
            trip.Remove("_deviceRefId");
            c.Stored();
            return Call.Reply("tripRefId", trip["TripRefId"]);
        }

        /// <summary>
        /// Ends the posted trip (or, when the app has none, the caller's started trip) and keeps its post-trip readings.
        /// </summary>
        private static JObject EndTrip(Call c)
        {
            var posted = c.Data["trip"] as JObject;
            var trip = posted != null ? c.Store.Trip(posted["TripRefId"])
                : c.Store.Trips.OfType<JObject>().FirstOrDefault(t => (string)t["_status"] == "Started" && Store.Same(t["UserRefId"], c.User["UserRefId"]));
            if (trip == null)
                throw new ServerError(posted != null ? $"Trip '{posted["TripCode"]}' not found" : "No started trip to end");
            if ((string)trip["_status"] == "Ended")
                return Call.Reply("tripRefId", trip["TripRefId"], "endTime", trip["EndTime"]);
            if ((string)trip["_status"] != "Started")
                throw new ServerError($"Trip '{trip["TripCode"]}' is not started");
            trip["_status"] = "Ended";
            trip["EndTime"] = posted?["EndTime"]?.Type == JTokenType.String ? posted["EndTime"] : Store.Now();
            trip["PosttripOdometer"] = posted?["PosttripOdometer"] ?? trip["PretripOdometer"];
            trip["PostTripNotes"] = posted?["PostTripNotes"];
            trip["_endInventory"] = c.Data["inventory"];
            SetReadings(c.Store, (string)trip["VehicleCode"], (double?)trip["PosttripOdometer"], c.Data["totalizers"] as JObject);
            c.Stored();
            return Call.Reply("tripRefId", trip["TripRefId"], "endTime", trip["EndTime"]);
        }

        private static JObject ClaimOrder(Call c)
        {
            var trip = TripOf(c);
            var order = Store.Find(c.Store.OpenOrders, "OrderRefId", c.Text("orderRefId")) ?? throw new ServerError($"Order '{c.Text("orderRefId")}' is not open for claiming");
            c.Store.OpenOrders.Remove(order);
            c.Store.PrepareOrder(order, trip);
            ((JArray)trip["order"]).Add(order);
            trip["ServerVersion"] = (int)trip["ServerVersion"] + 1;
            return Call.Reply("orderRefId", order["OrderRefId"], "tripRefId", trip["TripRefId"]);
        }

        private static JObject GetTripEtas(Call c)
        {
            var trip = TripOf(c);
            JArray etas(string list, string key) => Call.Array(trip[list].Select(s =>
            {
                var times = new JObject { ["refId"] = s[key], ["eta"] = s["Eta"], ["etd"] = s["Etd"] };
                // A time the stop does not have is left out.
                foreach (var name in new[] { "eta", "etd" })
                    if (times[name]?.Type is null or JTokenType.Null)
                        times.Remove(name);
                return times;
            }));
            return Call.Reply("trip", new JObject
            {
                ["tripRefId"] = trip["TripRefId"], ["serverVersion"] = trip["ServerVersion"], ["etaVersion"] = trip["EtaVersion"],
                ["orders"] = etas("order", "OrderRefId"), ["loads"] = etas("load", "LoadRefId"), ["activities"] = etas("Activities", "ActivityRefId")
            });
        }

        /// <summary>
        /// The stop of that kind on any trip, with its trip.
        /// </summary>
        public static (JObject trip, JObject stop) FindStop(Store store, string kind, JToken refId)
        {
            var (list, key) = Stops[kind];
            foreach (JObject trip in store.Trips)
            {
                var stop = Store.Find((JArray)trip[list], key, refId);
                if (stop != null)
                    return (trip, stop);
            }
            return (null, null);
        }

        /// <summary>
        /// Stores a stop the app posted over the trip's copy, or adds it to its trip.
        /// </summary>
        public static JObject Replace(Call c, string kind, JObject posted)
        {
            var (list, key) = Stops[kind];
            var (trip, stop) = FindStop(c.Store, kind, posted[key]);
            trip = trip ?? c.Store.Trip(posted["TripRefId"]) ?? throw new ServerError($"Trip '{posted["TripRefId"]}' of {kind} '{posted[key]}' not found");
            var copy = (JObject)posted.DeepClone();
            copy["_posted"] = Store.Now();
            if (stop != null)
                stop.Merge(copy, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            else
                ((JArray)trip[list]).Add(copy);
            c.Stored();
            return Call.Reply(key, posted[key]);
        }

        private static JObject Mark(Call c, string kind, JToken refId, Action<JObject> change)
        {
            var (_, stop) = FindStop(c.Store, kind, refId);
            if (stop == null)
                throw new ServerError($"The {kind} '{refId}' is on no trip");
            change(stop);
            c.Stored();
            return Call.Reply(Stops[kind].key, refId);
        }

        private static void Reject(JObject stop, string reason)
        {
            stop["IsRejected"] = true;
            stop["_rejectReason"] = reason;
        }

        /// <summary>
        /// The driver's notice moves the order's ETA to now plus the minutes given, which the trip's ETAs then show.
        /// </summary>
        private static JObject DriverOnTheWay(Call c)
        {
            var (trip, order) = FindStop(c.Store, "order", c.Data["orderRefId"]);
            if (order == null)
                throw new ServerError($"Order '{c.Data["orderRefId"]}' is on no trip");
            order["Eta"] = Store.Local(DateTime.Now.AddMinutes(c.Number("minutesOut") ?? 0));
            trip["EtaVersion"] = (int)trip["EtaVersion"] + 1;
            c.Stored();
            return Call.Reply("orderRefId", order["OrderRefId"], "eta", order["Eta"]);
        }
    }
}
