/*
 * Reads and writes loads, load details, the current trip and related rows in the local SQLite
 * store. Public methods do their database work inside lock(locker) and hand off to private Core,
 * NoLock and NoDbTxn helpers, which expect the caller to already hold the lock. Loads are read
 * first, and their details are then attached either by one query per load or by a single in-memory
 * join. SaveTripCore merges an incoming trip with the stored row and keeps the stored pre-trip
 * product values. UpdateTripEtas applies server ETA changes in one transaction, then logs and
 * audits the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DTO;
using Xamarin.Forms;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb : IDeliveryDb
    {
        /// <summary>
        /// Sorts by Eta in memory after AsEnumerable, then fills details outside the lock. Each
        /// load costs one more query, so 20 loads means 21 queries in all.
        /// </summary>
        public virtual List<Load> GetLoads()
        {
            List<Load> loads = new List<Load>();

            lock (locker)
            {
                // Define  Loads for this Date as the List to Return
                loads = (from l in db.Table<Load>().AsEnumerable()
                         orderby l.Eta
                         select l).ToList();
            }

            PopulateLoads(loads);

            return loads;
        }

        /// <summary>
        /// Reads both tables once and joins them in memory, so the cost does not grow by one query
        /// per load. Unlike GetLoads, the result is sorted by Rta, not Eta.
        /// </summary>
        public virtual List<Load> GetLoadsWithDetails()
        {
            List<Load> loads = new List<Load>();
            List<LoadDetail> details = new List<LoadDetail>();
            lock (locker)
            {
                loads = db.Table<Load>().ToList();
                details = db.Table<LoadDetail>().ToList();
            }

            GetBulkItemUomArray();

            foreach (Load load in loads)
            {
                lock (locker)
                {
                    // Each load gets a fresh list, which is empty when it has no details. Details
                    // whose LoadRefId matches no load are dropped.
                    load.LoadDetails = details.Where(d => d.LoadRefId == load.LoadRefId).ToList();
                }
            }

            // NOTE: Do Not Populate as the LoadDetails is already joined Inline.
            //	     No need to run a separate query for loadDetails as each load.

            return loads.OrderBy(o => o.Rta).ToList();
        }

        /// <summary>
        /// Any exception from db.Get, including the one for no matching row, is turned into null.
        /// Callers must check for null rather than catch.
        /// </summary>
        public Load GetLoad(Guid refId)
        {
            Load load = null;
            lock (locker)
            {
                try
                {
                    load = db.Get<Load>(l => l.LoadRefId == refId);
                }
                catch
                {
                    load = null;
                }
            }

            if (load != null)
                PopulateLoad(load);

            return load;
        }

        /// <summary>
        /// Appends to the existing LoadDetails and does not replace it, so calling it twice on the
        /// same object lists each detail twice.
        /// </summary>
        private void PopulateLoad(Load load)
        {
            // Ensures the list exists so the Add calls below cannot fail on null.
            if (load.LoadDetails == null)
            {
                load.LoadDetails = new List<LoadDetail>();
            }

            var loadDetails = new List<LoadDetail>();
            lock (locker)
            {
                // The lock covers only the query; the results are appended to the load after it is
                // released.
                loadDetails = db.Table<LoadDetail>().Where(d => d.LoadRefId == load.LoadRefId).ToList();
            }
            foreach (var detail in loadDetails)
            {
                load.LoadDetails.Add(detail);
            }
        }

        private void PopulateLoads(IEnumerable<Load> loads)
        {
            foreach (var load in loads)
            {
                PopulateLoad(load);
            }
        }
        /// <summary>
        /// Returns loads whose Rtd is later than minDate and that are not yet synced, each with its
        /// details appended, ordered by Rta.
        /// </summary>
        public List<Load> GetLoadsToSync()
        {
            List<Load> loadDetailToSync = new List<Load>();

            lock (locker)
            {
                loadDetailToSync = db.Table<Load>().Where(x => x.Rtd > minDate && x.IsSynced == false).ToList();
            }

            var loadsToSend = new List<Load>();
            foreach (var load in loadDetailToSync)
            {
                lock (locker)
                {
                    // get all details for the load
                    TableQuery<LoadDetail> details = db.Table<LoadDetail>().Where(dtl => dtl.LoadRefId == load.LoadRefId);
                    // AddRange enumerates the TableQuery, so the detail query actually runs here,
                    // while the lock is still held.
                    load.LoadDetails.AddRange(details);
                }

                loadsToSend.Add(load);
            }

            loadsToSend = loadsToSend.OrderBy(x => x.Rta).ToList();

            return loadsToSend;
        }

        /// <summary>
        /// Must run with locker held and inside an open transaction. ID 0 marks a row that was
        /// never inserted; such a row also gets ServerChangeStamp equal to the new UTC ChangeStamp.
        /// </summary>
        private void SaveLoadHeaderNoDbTxn(Load load)
        {
            load.ChangeStamp = DateTime.UtcNow;
            if (load.ID == 0)
            {
                load.ServerChangeStamp = load.ChangeStamp;
                db.Insert(load);
            }
            else
                db.Update(load);
        }

        /// <summary>
        /// The load object is changed in memory before the auth check. When the token is empty it
        /// returns false with an empty message, the object still shows as rejected and nothing is
        /// saved.
        /// </summary>
        public bool RejectLoad(Load load, string rejectReason, out string message)
        {
            message = "";

            load.IsRejected = true;
            load.Rta = DateTime.MinValue.AddDays(1);

            // The message is queued only when it carries an auth token.
            var msg = solneRenMsg.CreatePODMessage(appSettings, "RejectLoad");
            if (!msg.authToken.IsEmpty)
            {
                msg.messageData.Add("load", load);
                msg.messageData.Add("reason", rejectReason);

                // The whole load and the reason are serialized to JSON and stored as a MessageQ
                // row of type RejectLoad for later sending.
                var msgObj = new TransportMessage() { msg = msg };
                var s = Newtonsoft.Json.JsonConvert.SerializeObject(msgObj);
                var imessage = new MessageQ()
                {
                    MsgData = s,
                    MsgType = "RejectLoad"
                };
                lock (locker)
                {
                    try
                    {
                        // Saving the header and queuing the message share one transaction, so
                        // either both are stored or neither is.
                        db.BeginTransaction();
                        SaveLoadHeaderNoDbTxn(load);
                        SaveMessageQCore(imessage);
                        // from here on we will always answer true though
                        db.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Rollback undoes both writes. The exception text goes back to the caller,
                        // but the in-memory load keeps IsRejected and the changed Rta.
                        db.Rollback();
                        message = ex.Message;
                        return false;
                    }
                }
            }

            // user not logged in //
            return false;
        }

        public void DeleteTaxesForOrderDetail(OrderDetail detail)
        {
            lock (locker)
            {
                // Removes every tax row tied to this detail, using a parameterised raw SQL
                // statement.
                db.Execute("DELETE FROM LineItemTax WHERE DetailRefId = ?", detail.DetailRefId);
            }
        }

        public void DeleteAutoAddedCharges(Guid orderRefid)
        {
            lock (locker)
            {
                // Only order lines whose LineNotes equal exactly 'AUTO-ADDED' are removed; other
                // lines on the order stay.
                db.Execute("DELETE FROM OrderDetail WHERE OrderRefId = ? AND LineNotes = 'AUTO-ADDED'", orderRefid);
            }

        }

        public void AddTaxItem(LineItemTax tax)
        {
            lock (locker)
            {
                db.Insert(tax);
            }
        }

        /// <summary>
        /// Deletes by local ID only.
        /// </summary>
        public void DeleteStickReading(StickReading reading)
        {
            // Do not do anything if the reading was never saved.
            if (reading.ID == 0)
                return;

            lock (locker)
            {
                db.Table<StickReading>().Delete(s => s.ID == reading.ID);
            }
        }

        /// <summary>
        /// Returns false when there is no trip or the trip is already flagged as complete.
        /// Otherwise it returns true only when every order, load and activity is complete and every
        /// InventoryTxn row is synced.
        /// </summary>
        public bool ShouldSendNotificationThatAllTripStopsAreComplete()
        {
            var trip = GetTrip();
            if (trip != null)
            {
                if (trip.LastStopComplete == true)
                    return false;

                lock (locker)
                {
                    var result1 = AllOrdersOnTripAreCompleteNoLock();
                    // All on an empty table is true, so having no inventory transactions does not
                    // block the result.
                    var result2 = db.Table<InventoryTxn>().All(t => t.IsSynced);

                    return result1 && result2;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Locking wrapper for callers that do not already hold locker.
        /// </summary>
        public bool AllOrdersOnTripAreComplete()
        {
            lock (locker)
            {
                return AllOrdersOnTripAreCompleteNoLock();
            }
        }

        /// <summary>
        /// Counts a row as complete when its Rtd is at least MinValue plus one day, or when it is
        /// rejected. A null Rtd becomes MinValue and fails the test, so one unrejected order with
        /// no Rtd makes the whole result false. Empty tables count as complete.
        /// </summary>
        private bool AllOrdersOnTripAreCompleteNoLock()
        {
            var orderMinDate = DateTime.MinValue.AddDays(1);
            var orders = db.Table<Order>().All(o => (o.Rtd.GetValueOrDefault(DateTime.MinValue) >= orderMinDate) || o.IsRejected);
            var loads = db.Table<Load>().All(l => (l.Rtd.GetValueOrDefault(DateTime.MinValue) >= orderMinDate) || l.IsRejected);
            var activities = db.Table<Activity>().All(a => (a.RtdUTC.GetValueOrDefault(DateTime.MinValue) >= orderMinDate) || a.IsRejected);
            return orders && loads && activities;
        }

        /// <summary>
        /// Does nothing when there is no trip. The save goes through SaveTripCore, so the totalizer
        /// and register merge runs again against the stored row.
        /// </summary>
        public void SetLastStopComplete(bool areAllStopsComplete = true)
        {
            lock (locker)
            {
                var trip = GetTripCore();
                if (trip != null)
                {
                    trip.LastStopComplete = areAllStopsComplete;
                    SaveTripCore(trip);
                }
            }
        }

        /// <summary>
        /// Takes the first Trip row; the store is treated as holding the single current trip. The
        /// caller must hold locker.
        /// </summary>
        private Trip GetTripCore()
        {
            return db.Table<Trip>().FirstOrDefault();
        }
        public virtual Trip GetTrip()
        {
            lock (locker)
            {
                return GetTripCore();
            }
        }

        public virtual bool HasTrip()
        {
            lock (locker)
            {
                var trip = GetTripCore();
                return trip != null;
            }
        }

        /// <summary>
        /// The caller must hold locker. The stored row is matched by TripRefId, and SingleOrDefault
        /// throws if two rows share it.
        /// </summary>
        private void SaveTripCore(Trip trip)
        {
            Trip dbtrip = db.Table<Trip>().SingleOrDefault(x => x.TripRefId == trip.TripRefId);

            trip.ServerChangeStamp = trip.ChangeStamp;

            if (dbtrip != null)
            {
                // we do not overwrite the pre-trip (or post-trip) stuff with the server data //

                var cntTotalizers = 0;
                // Counts how many of the six pre-trip totalizer slots on the incoming trip are
                // filled.
                if (trip.PreTripTotalizer1 != null)
                    cntTotalizers++;
                if (trip.PreTripTotalizer2 != null)
                    cntTotalizers++;
                if (trip.PreTripTotalizer3 != null)
                    cntTotalizers++;
                if (trip.PreTripTotalizer4 != null)
                    cntTotalizers++;
                if (trip.PreTripTotalizer5 != null)
                    cntTotalizers++;
                if (trip.PreTripTotalizer6 != null)
                    cntTotalizers++;

                // If the incoming asset reference matches no OrgAsset, it falls back to the stored
                // trip's asset and keeps the stored vehicle and trailer fields.
                OrgAsset orgAsset = db.Table<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);
                if (orgAsset == null)
                {
                    orgAsset = db.Table<OrgAsset>().SingleOrDefault(a => a.AssetRefId == dbtrip.ActiveTripAssetRefId);
                    trip.VehicleRefId = dbtrip.VehicleRefId;
                    trip.VehicleCode = dbtrip.VehicleCode;
                    trip.TrailerRefId = dbtrip.TrailerRefId;
                    trip.TrailerCode = dbtrip.TrailerCode;
                }

                if (orgAsset != null)
                {
                    // The vehicle is metered only when some totalizer or asset register exists. In
                    // that case it uses orgAsset.IsMetered, or the metered-vehicle tag check when
                    // IsMetered is null.
                    appSettings.IsVehicleMetered = ((cntTotalizers > 0) || (orgAsset?.RegisterCount > 0)) ? orgAsset?.IsMetered ?? IsTagDefinedForEx(trip.ActiveTripAssetRefId, obbeRa.AppConstants.g_METERED_VEHICLE_TAG) : false;
                    // Takes the larger count. For example, 2 totalizers and an asset RegisterCount
                    // of 4 give 4, and registers 3 and 4 then get totalizer 0 and an empty
                    // product.
                    trip.RegisterCount = Math.Max(cntTotalizers, orgAsset?.RegisterCount ?? 0);

                    for (int i = 1; i <= trip.RegisterCount; i++)
                    {
                        // no totalizer entered for this one. this would occur if the server update came in just
                        // after the driver sent their totalizer list but before they dropped into their car
                        if (trip.GetPreTripTotalizerValue(i) == null)
                        {
                            trip.SetPreTripTotalizerValue(i, 0);
                            trip.SetPreTripProductValue(i, "");
                        }
                        else
                        {
                            // For registers that have a totalizer, the product comes from the
                            // stored row and overrides the incoming value; null becomes "".
                            var s = dbtrip.GetPreTripProductValue(i);
                            trip.SetPreTripProductValue(i, s ?? "");
                        }
                    }
                }
                else
                {
                    // When no asset is found, it logs and audits an error, but the row is still
                    // updated and the register values are left as they are.
                    var msg = $"Could not find active org asset ({trip.ActiveTripAssetId}) for trip {trip.TripCode}";
                    SaveLogCore(msg, obbeRa.Models.DataModel.Log.LogLevel.Error);
                    CreateAuditRecordNoLocks(DateTime.UtcNow, msg, "MOBILE", obbeRa.Models.DataModel.Audit.LogLevel.Error, trip.TripRefId, "Trip");
                }

                // Copies the stored ID so that Update targets the existing row.
                trip.ID = dbtrip.ID;
                db.Update(trip);
            }
            else
            {
                // trip data not in system..insert
                var id = db.Insert(trip);
                trip.ID = id;
            }
        }

        /// <summary>
        /// Locking wrapper around the merge-or-insert logic in SaveTripCore.
        /// </summary>
        public void SaveTrip(Trip trip)
        {
            lock (locker)
            {
                SaveTripCore(trip);
            }
        }

        /// <summary>
        /// Refuses updates when there is no trip or the TripRefId differs, logs an error and
        /// returns false without touching the database.
        /// </summary>
        public bool UpdateTripEtas(obbeRa.Models.DTO.TripEtaUpdateDTO t)
        {
            lock (locker)
            {
                var trip = GetTripCore();
                if (trip == null || trip.TripRefId != t.tripRefId)
                {
                    SaveLogCore("The trip in the local database does not match the trip updates from the MobileHub", obbeRa.Models.DataModel.Log.LogLevel.Error);
                    return false;
                }

                try
                {
                    db.BeginTransaction();
                    // The old versions are captured before they are overwritten so the log can
                    // show old and new. A null version is shown as 0.
                    var oldServerVersion = trip.ServerVersion ?? 0;
                    var oldEtaVersion = trip.EtaVersion ?? 0;

                    trip.ServerVersion = t.serverVersion;
                    trip.EtaVersion = t.etaVersion;
                    // SaveTripCore runs inside this transaction, so its merge is rolled back too
                    // if a later step throws.
                    SaveTripCore(trip);

                    // update the orders on the trip
                    t.orders.ForEach(x =>
                    {
                        // only update eta of those orders that have no prior vendor provided eta //
                        var order = db.Table<Order>().SingleOrDefault(o => (o.OrderRefId == x.refId) && ((o.Rta ?? DateTime.MinValue) < minDate));
                        // Orders that are missing, or whose Rta is already at or after minDate,
                        // are skipped without notice. Duplicate OrderRefIds make SingleOrDefault
                        // throw, which rolls back the whole update.
                        if (order != null)
                        {
                            order.Eta = x.eta;
                            order.Etd = x.etd;

                            db.Update(order);
                        }
                    });

                    // update the loads on the trip
                    t.loads.ForEach(x =>
                    {
                        // only update eta of those loads that have no prior vendor provided eta //
                        var load = db.Table<Load>().SingleOrDefault(l => (l.LoadRefId == x.refId) && ((l.Rta ?? DateTime.MinValue) < minDate));
                        if (load != null)
                        {
                            load.Eta = x.eta;
                            load.Etd = x.etd;

                            db.Update(load);
                        }
                    });

                    // activity dates are kept in UTC
                    t.activities.ForEach(x =>
                    {
                        // only update eta of those activities that have no prior vendor provided eta //
                        var activity = db.Table<Activity>().SingleOrDefault(a => (a.ActivityRefId == x.refId) && ((a.RtaUTC ?? DateTime.MinValue) < minDate));
                        if (activity != null)
                        {
                            // Activities store their times in the UTC fields, so the DTO times are
                            // written there.
                            activity.EtaUTC = x.eta;
                            activity.EtdUTC = x.etd;

                            db.Update(activity);
                        }
                    });

                    // if we make it this far, we made no errors so commit the trip update
                    db.Commit();

                    // Logging and auditing happen after Commit, so a success entry is recorded
                    // only when all changes were kept.
                    SaveLogCore($"Trip '{trip.TripCode}' updated from version {oldServerVersion}.{oldEtaVersion} to version {t.serverVersion}.{t.etaVersion}", obbeRa.Models.DataModel.Log.LogLevel.Info);
                    CreateAuditRecordNoLocks(DateTime.UtcNow, $"Trip '{trip.TripCode}' updated from version {oldServerVersion}.{oldEtaVersion} to version {t.serverVersion}.{t.etaVersion}", "MOBILE_TRIP_UPDATE", obbeRa.Models.DataModel.Audit.LogLevel.Info, trip.TripRefId, "Trip");

                    return true;
                }
                catch (Exception ex)
                {
                    // Rollback undoes the version bump and every ETA change. The log and audit are
                    // written afterwards, so the rollback does not erase them.
                    db.Rollback();
                    SaveLogCore($"Could not update trip ETAs for trip {trip.TripCode}: " + ex.Message, obbeRa.Models.DataModel.Log.LogLevel.Error);
                    CreateAuditRecordNoLocks(DateTime.UtcNow, $"Could not update trip ETAs for trip {trip.TripCode}: " + ex.Message, "MOBILE_TRIP_UPDATE", obbeRa.Models.DataModel.Audit.LogLevel.Error, trip.TripRefId, "Trip");

                    return false;
                }
            }
        }
    }
}
