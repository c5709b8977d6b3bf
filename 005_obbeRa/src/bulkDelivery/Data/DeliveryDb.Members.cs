using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb
    {
        const string SyncPassedSettingKey = "sync_passed";
        const string LastEndplateSequenceSettingKey = "last_endplate_sequence";

        #region Transactions
        /// <summary>
        /// Opens a transaction that spans several calls; the calls' own transactions nest inside it.
        /// Returns false when it cannot be opened.
        /// </summary>
        public Task<bool> BeginTransactionAsync()
        {
            lock (locker)
            {
                try
                {
                    db.BeginTransaction();
                    return Task.FromResult(true);
                }
                catch (Exception e)
                {
                    SaveLogCore($"BeginTransactionAsync: {e.Message}", Log.LogLevel.Error);
                    return Task.FromResult(false);
                }
            }
        }

        /// <summary>
        /// Commits the transaction opened by BeginTransactionAsync, if it is still open.
        /// </summary>
        public void EndTransaction()
        {
            lock (locker)
            {
                db.Commit();
            }
        }

        public Task RollbackAsync()
        {
            lock (locker)
            {
                db.Rollback();
                return Task.CompletedTask;
            }
        }
        #endregion

        #region Trip
        public Task<Trip> GetTripByRefIdAsync(Guid tripRefId)
        {
            lock (locker)
            {
                return Task.FromResult(db.Table<Trip>().FirstOrDefault(t => t.TripRefId == tripRefId));
            }
        }

        /// <summary>
        /// A stored trip with the same TripRefId takes the server trip's vehicle, trailer and depot.
        /// No row is added before the start: a stored trip counts as started.
        /// </summary>
        public Task InsertTripAsync(TripDTO trip)
        {
            lock (locker)
            {
                var dbTrip = db.Table<Trip>().FirstOrDefault(t => t.TripRefId == trip.tripRefId);
                if (dbTrip == null)
                {
                    return Task.CompletedTask;
                }
                dbTrip.TripCode = trip.tripCode;
                dbTrip.VehicleCode = trip.vehicleCode;
                dbTrip.TrailerCode = trip.trailerId;
                dbTrip.DepotRefId = trip.depotRefId;
                dbTrip.DepotLatitude = trip.depotLatitude;
                dbTrip.DepotLongitude = trip.depotLongitude;
                dbTrip.ChangeStamp = DateTime.UtcNow;
                db.Update(dbTrip);
                return Task.CompletedTask;
            }
        }

        public void UpdateTripEndTime(DateTimeOffset endTime)
        {
            lock (locker)
            {
                var trip = GetTripCore();
                if (trip != null)
                {
                    trip.EndTime = endTime;
                    trip.ChangeStamp = DateTime.UtcNow;
                    db.Update(trip);
                }
            }
        }

        /// <summary>
        /// The lines of the orders that are neither delivered nor rejected.
        /// </summary>
        public IEnumerable<OrderDetail> GetUndeliveredOrderDetails()
        {
            lock (locker)
            {
                var openOrders = db.Table<Order>().ToList().Where(o => !o.IsComplete).Select(o => o.OrderRefId).ToList();
                return db.Table<OrderDetail>().Where(d => openOrders.Contains(d.OrderRefId)).ToList();
            }
        }
        #endregion

        #region Preferences and settings
        /// <summary>
        /// Stores the value as invariant text, as GetPreferenceValue reads it back.
        /// </summary>
        public void SetPreferenceValue(string preferenceKey, object value)
        {
            lock (locker)
            {
                var preference = GetPreferenceCore(preferenceKey) ?? new Preference { PreferenceRefId = Guid.NewGuid(), Key = preferenceKey };
                preference.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
                preference.ChangeStamp = DateTime.UtcNow;
                if (preference.ID != 0)
                {
                    db.Update(preference);
                }
                else
                {
                    db.Insert(preference);
                }
            }
        }

        public string GetPreferenceValue(string preferenceKey, string defaultValue)
        {
            return GetPreferenceValue<string>(preferenceKey, defaultValue);
        }

        public T GetPreferenceValue<T>(string preferenceKey)
        {
            return GetPreferenceValue<T>(preferenceKey, null);
        }

        public void SetSyncPassed(bool passed)
        {
            SaveSetting(SyncPassedSettingKey, passed.ToString());
        }

        public Task MarkSyncFailureAsync()
        {
            SetSyncPassed(false);
            SaveLog("Sync marked as failed", Log.LogLevel.Warn);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The last endplate sequence kept on the device; null when there is none.
        /// </summary>
        public string GetLastEndplateSequence()
        {
            return GetSetting(LastEndplateSequenceSettingKey);
        }
        #endregion

        #region Inventory locations and items
        public InventoryLocation GetInventoryLocation(Guid inventoryLocationRefId)
        {
            lock (locker)
            {
                return db.Table<InventoryLocation>().FirstOrDefault(l => l.InventoryLocationRefId == inventoryLocationRefId);
            }
        }

        /// <summary>
        /// Hands the location to onFound and returns true when it exists.
        /// </summary>
        public bool TryGetInventoryLocation(Guid inventoryLocationRefId, Action<InventoryLocation> onFound)
        {
            var location = GetInventoryLocation(inventoryLocationRefId);
            if (location != null)
            {
                onFound(location);
            }
            return location != null;
        }

        public Task<string> GetItemName(Guid itemRefId)
        {
            return Task.FromResult(GetItem(itemRefId)?.Description);
        }
        #endregion
    }
}
