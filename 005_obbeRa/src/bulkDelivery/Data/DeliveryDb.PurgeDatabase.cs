/*
 * Empties every local table in one database transaction under locker, then compacts the file. If
 * any delete or the commit fails, the whole transaction is rolled back and the error is logged
 * rather than thrown. A compaction failure is logged separately and does not undo the committed
 * deletes.
 */
using System;
using System.Linq;

using obbeRa.Models.DataModel;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb
    {
        public void PurgeDatabase() {
            lock (locker) {
                try {
                    db.BeginTransaction();
                    db.DeleteAll<Setting>();
                    db.DeleteAll<Log>();
                    db.DeleteAll<MessageQ>();
                    db.DeleteAll<GpsEventLog>();
                    db.DeleteAll<Session>();
                    db.DeleteAll<Customer>();
                    db.DeleteAll<Asset>();
                    db.DeleteAll<OrgAsset>();
                    // The trip tables are cleared through DeleteAllTripsNoLock inside the same
                    // database transaction.
                    DeleteAllTripsNoLock();
                    db.DeleteAll<Inventory>();
                    db.DeleteAll<InventoryTxn>();
                    db.DeleteAll<CompartmentInventory>();
                    db.DeleteAll<BolInventory>();
                    db.DeleteAll<Preference>();
                    db.DeleteAll<Site>();
                    db.DeleteAll<Tag>();
                    db.DeleteAll<FuelVendor>();
                    db.DeleteAll<Terminal>();
                    db.DeleteAll<TerminalSupplier>();
                    db.DeleteAll<DepotTerminal>();
                    db.DeleteAll<InventoryLocation>();
                    db.DeleteAll<Lookup>();
                    db.DeleteAll<ProductCompatibilityMatrix>();
                    db.DeleteAll<ProductBlendingMatrix>();
                    db.DeleteAll<Organization>();
                    db.DeleteAll<Item>();
                    db.DeleteAll<Photo>();
                    db.Commit();

                    try {
                        // VACUUM runs only after Commit, because SQLite cannot vacuum inside an
                        // open transaction.
                        db.Execute("VACUUM");                        
                    } catch (Exception ex1) {
                        SaveLog(Log.LogLevel.Error, "Failed to compact database: {0}", ex1);
                    }
                }
                catch (Exception ex2) {
                    // Reached when a delete or the commit fails, so the tables keep their earlier
                    // contents.
                    db.Rollback();
                    SaveLog (Log.LogLevel.Error, "Failed to purge database: {0}", ex2);
                }

            }
        }
    }
}
