/*
 * Reads and updates inventory transaction data in the local database for the delivery app.
 * GetProductInfo fills item details by falling back from Item to Inventory, OrderDetail and
 * LoadDetail rows. Sync support works as a cycle: unsynced rows are read oldest first, flagged by
 * MarkedTransactionsSynced, and later removed by DeleteSyncedInventoryTransactions.
 * GetReconRptInvTxnsForVehicle builds SQL text per meter transaction type, bound to the vehicle
 * and the current trip's start time. Most public methods hold the shared `locker` while touching
 * `db`, and negative quantities are recorded as audits against the current trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prism.Unity.Forms;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Components;
using Xamarin.Forms;
using static obbeRa.Models.DataModel.Audit;
using System.Linq.Expressions;
using obbeRa.Models;
using obbeRa;
using System.Text;
using AuditLogLevel = obbeRa.Models.DataModel.Audit.LogLevel;
using LogLevel = obbeRa.Models.DataModel.Log.LogLevel;
namespace bulkDelivery.Data
{
    /// <inheritdoc cref="IDeliveryDb" />
    public partial class DeliveryDb : IDeliveryDb
    {
        #region Protected Helper Methods

        /// <summary>
        /// Returns (uom, itemId, description, group name, sub-group name) for an item. Each field
        /// is resolved on its own: the Item row first, then Inventory, OrderDetail and LoadDetail
        /// in that order, with group and sub-group checking only Inventory and OrderDetail. For
        /// example, if Item has no Uom but an Inventory row has "GAL", uom becomes "GAL" and the
        /// later tables are not queried for it. Each fallback is a separate query, so a sparse item
        /// can cost many lookups.
        /// </summary>
        private Tuple<string, string, string, string, string> GetProductInfo(Guid itemRefId)
        {
            using var timer = new StopwatchTest(nameof(GetProductInfo));
            string uom = null;
            string itemId = null;
            string desc = null;
            string itemGroupName = null;
            string subGroupName = null;
            var item = db.Table<Item>().FirstOrDefault(i => i.ItemRefId == itemRefId);
            uom = item?.Uom;
            itemId = item?.ItemId;
            // A null Description falls back to the Item's own id here. An empty or blank one is
            // left for the whitespace checks below.
            desc = item?.Description ?? itemId;
            itemGroupName = item?.ItemGroupName;
            subGroupName = item?.ItemSubGroupName;
            // Each step runs only while the value is still null or blank, so the first source with
            // a real value wins.
            if (string.IsNullOrWhiteSpace(uom))
                uom = db.Table<Inventory>().FirstOrDefault(o => o.ItemRefID == itemRefId)?.Uom;
            if (string.IsNullOrWhiteSpace(uom))
                uom = db.Table<OrderDetail>().FirstOrDefault(o => o.ItemRefId == itemRefId)?.Uom;
            if (string.IsNullOrWhiteSpace(uom))
                uom = db.Table<LoadDetail>().FirstOrDefault(l => l.ItemRefId == itemRefId)?.Uom;

            if (string.IsNullOrWhiteSpace(itemId))
                itemId = db.Table<Inventory>().FirstOrDefault(o => o.ItemRefID == itemRefId)?.ItemID;
            if (string.IsNullOrWhiteSpace(itemId))
                itemId = db.Table<OrderDetail>().FirstOrDefault(o => o.ItemRefId == itemRefId)?.ItemID;
            if (string.IsNullOrWhiteSpace(itemId))
                itemId = db.Table<LoadDetail>().FirstOrDefault(l => l.ItemRefId == itemRefId)?.ItemId;

            if (string.IsNullOrWhiteSpace(desc))
                desc = db.Table<Inventory>().FirstOrDefault(o => o.ItemRefID == itemRefId)?.ItemDescription;
            if (string.IsNullOrWhiteSpace(desc))
                desc = db.Table<OrderDetail>().FirstOrDefault(o => o.ItemRefId == itemRefId)?.ItemDesc;
            if (string.IsNullOrWhiteSpace(desc))
                desc = db.Table<LoadDetail>().FirstOrDefault(l => l.ItemRefId == itemRefId)?.ItemDesc;

            if (string.IsNullOrWhiteSpace(itemGroupName))
                itemGroupName = db.Table<Inventory>().FirstOrDefault(o => o.ItemRefID == itemRefId)?.ItemGroup;
            if (string.IsNullOrWhiteSpace(itemGroupName))
                itemGroupName = db.Table<OrderDetail>().FirstOrDefault(o => o.ItemRefId == itemRefId)?.ItemGroupName;

            if (string.IsNullOrWhiteSpace(subGroupName))
                subGroupName = db.Table<Inventory>().FirstOrDefault(o => o.ItemRefID == itemRefId)?.ItemSubGroup;
            if (string.IsNullOrWhiteSpace(subGroupName))
                subGroupName = db.Table<OrderDetail>().FirstOrDefault(o => o.ItemRefId == itemRefId)?.ItemSubGroupName;
            

            // Only a null description is replaced by the resolved itemId, which may itself come
            // from a fallback table. A blank description from the last lookup passes through
            // unchanged.
            return Tuple.Create(uom, itemId, desc ?? itemId, itemGroupName, subGroupName);
        }

        #endregion
        #region Public
        /// <inheritdoc/>
        public void AuditIfInventoryIsNegative(double qtyOH, Guid inventoryTxnsRefId, Guid itemRefId, Guid invLocRefId)
        {
            // Zero and positive quantities return before any timing or audit work, so callers can
            // invoke this after every transaction.
            if (qtyOH >= 0)
                return;
            using var timer = new StopwatchTest(nameof(AuditIfInventoryIsNegative));
            string message = String.Format("Just recorded an inventory transaction (id='{0}') which caused an inventory record (item id='{1}', location id='{2}') to become negative (qty='{3}').",
                inventoryTxnsRefId, itemRefId, invLocRefId, qtyOH);
            try
            {
                // The audit is attached to the trip in appSettings, with the object type given as
                // the name "Trip".
                CreateAuditRecord(message, AppConstants.g_AUDITTYPE_NEGATIVE_INVENTORY, AuditLogLevel.WARN, appSettings.TripRefId,
                    nameof(Trip));
            }
            catch (Exception ex)
            {
                // If the audit cannot be written, the message is still kept in the log at DEBUG,
                // followed by the exception at ERROR. Nothing is rethrown to the caller.
                SaveLogCore(message, LogLevel.DEBUG);
                SaveLogCore(string.Format("An error occurred recording the negative inventory audit: {0}", ex), LogLevel.ERROR);
            }
        }
       
        public List<InventoryTxn> GetUnsyncedInventoryTxns()
        {
            lock (locker)
            {
                // Placeholder rows carrying the no-item id are never returned. Ordering by
                // TransDateTime sends the oldest transactions first.
                return db.Table<InventoryTxn>().Where(t => t.IsSynced == false 
                                                        && t.ItemRefID != AppConstants.g_NO_ITEM_ITEMREFID).OrderBy(t => t.TransDateTime).ToList();
            }
        }

        public int DeleteSyncedInventoryTransactions()
        {
            lock (locker)
            {
                // Removes synced rows together with the no-item placeholder rows.
                // GetUnsyncedInventoryTxns never returns the placeholders, so this is where they
                // leave the table. The int result is what the table delete reports.
                return db.Table<InventoryTxn>().Delete(t => t.IsSynced == true
                                                        || t.ItemRefID == AppConstants.g_NO_ITEM_ITEMREFID);
            }
            
        }

        public void MarkedTransactionsSynced(List<InventoryTxn> txns)
        {
            lock (locker)
            {
                try
                {
                    foreach (var txn in txns)
                    {
                        // The flags are set on the caller's objects before the database write. If
                        // UpdateAll throws, those objects stay flagged in memory while the stored
                        // rows are unchanged, and the error is only logged.
                        txn.IsSynced = true;
                    }
                    db.UpdateAll(txns, true);
                }
                catch (Exception ex)
                {
                    SaveLogCore("Error marking inventory txns as synced: " + ex.Message, LogLevel.ERROR);
                }
                
            }
        }

        public List<InventoryTxn> GetTransferInventoryTxns()
        {
            var filtered = new List<InventoryTxn>();
            var subTxnTypes = new List<string>() {  InventoryTxn.TXN_SUB_TYPE_CLEARED,
                                                    InventoryTxn.TXN_SUB_TYPE_FLUSHED,
                                                    InventoryTxn.TXN_SUB_TYPE_UNLOAD,
                                                    InventoryTxn.TXN_SUB_TYPE_RETURNED,
                                                    InventoryTxn.TXN_SUB_TYPE_TRANSFER_TO};
            lock (locker)
            {
                // TransType is filtered in the database. The list is then materialized so the
                // Comment check against the in-memory subtype list runs in LINQ to Objects.
                // Comment holds the transfer subtype.
                filtered = db.Table<InventoryTxn>().Where(i => i.TransType == InventoryTxn.TXN_TYPE_TRANSFER)
                    .ToList()
                    .Where(i => subTxnTypes.Contains(i.Comment))
                    .ToList();
            }
            return filtered;
        }

        public List<InventoryTxn> GetOffloadInventoryTxns()
        {
            var filtered = new List<InventoryTxn>();
            lock (locker)
            {
                // Same two-stage filter as GetTransferInventoryTxns, keeping only transfers whose
                // Comment is the pumped-out subtype.
                filtered = db.Table<InventoryTxn>().Where(i => i.TransType == InventoryTxn.TXN_TYPE_TRANSFER)
                    .ToList()
                    .Where(i => i.Comment == InventoryTxn.TXN_SUB_TYPE_PUMPEDOUT)
                    .ToList();
            }
            return filtered;
        }

        public List<ReconRptInventoryTxn> GetReconRptInvTxnsForVehicle(Guid vehicleRefId, MeterTxnType type)
        {
            using var timer = new StopwatchTest($"{nameof(GetReconRptInvTxnsForVehicle)}: vehiclr={vehicleRefId},txnType={type}");
            DateTimeOffset sinceTime = DateTimeOffset.Now;
            // Without a trip the method throws. With a trip lacking StartTime, the window starts
            // at local midnight of the previous day. For example, a call at 14:00 on a given day
            // counts from 00:00 the day before.
            var trip = GetTrip();
            if (trip != null)
                sinceTime = trip.StartTime ?? DateTimeOffset.Now.AddDays(-1).Date;
            else
                throw new Exception("No active trip could be found");
            StringBuilder sbTripInventory = new StringBuilder();
            // Every statement built below has exactly two ? placeholders, the vehicle id and then
            // sinceTime, matching the argument order used when the queries run. A type with no
            // case leaves the query text empty.
            switch (type)
            {
                case MeterTxnType.Clear:
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT JOIN InventoryLocation IL ON IT.FromLocRefId = IL.InventoryLocationRefId ");
                    // Subtype constants are written into the SQL as quoted literals rather than
                    // bound parameters.
                    sbTripInventory.AppendFormat("WHERE IL.AssociatedObjectRefId = ? AND Comment = '{0}' ", InventoryTxn.TXN_SUB_TYPE_CLEARED).AppendLine();
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.Append("ORDER BY TransDateTime");
                    break;
                // IssueProduct produces two statements: issues out of the vehicle's locations and
                // receipts into them. Both name the joined location column FromLocation. Flush,
                // clear, pump-out, drum, unload and blended rows are excluded.
                case MeterTxnType.IssueProduct:
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT JOIN InventoryLocation IL ON IT.FromLocRefId = IL.InventoryLocationRefId ");
                    sbTripInventory.AppendFormat("WHERE IL.AssociatedObjectRefId = ? AND Comment NOT IN ('{0}', '{1}', '{2}', '{3}', '{4}') ",
                        InventoryTxn.TXN_SUB_TYPE_FLUSHED, InventoryTxn.TXN_SUB_TYPE_CLEARED, InventoryTxn.TXN_SUB_TYPE_PUMPEDOUT,
                        InventoryTxn.TXN_SUB_TYPE_PUMP_FROM_DRUM, InventoryTxn.TXN_SUB_TYPE_UNLOAD).AppendLine();
                    // Also excludes unload comments that carry a "|" suffix after the unload
                    // subtype, which the NOT IN list above cannot match.
                    sbTripInventory.AppendLine("AND Comment NOT LIKE '" + InventoryTxn.TXN_SUB_TYPE_UNLOAD + "|%' ");
                    sbTripInventory.AppendLine("AND Comment NOT LIKE 'Blended%' ");
                    sbTripInventory.AppendLine("AND TransType = 'issue' ");
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.AppendLine("ORDER BY IT.TransDateTime");
                    // This ";" is the separator split on below, so each half runs as its own
                    // query. Any constant inserted into these statements must not itself contain
                    // ";".
                    sbTripInventory.AppendLine(";");
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT JOIN InventoryLocation IL ON IT.ToLocRefId = IL.InventoryLocationRefId ");
                    sbTripInventory.AppendFormat("WHERE IL.AssociatedObjectRefId = ? AND Comment NOT IN ('{0}', '{1}', '{2}', '{3}', '{4}') ",
                        InventoryTxn.TXN_SUB_TYPE_FLUSHED, InventoryTxn.TXN_SUB_TYPE_CLEARED, InventoryTxn.TXN_SUB_TYPE_PUMPEDOUT,
                        InventoryTxn.TXN_SUB_TYPE_PUMP_FROM_DRUM, InventoryTxn.TXN_SUB_TYPE_UNLOAD).AppendLine();
                    sbTripInventory.AppendLine("AND Comment NOT LIKE '" + InventoryTxn.TXN_SUB_TYPE_UNLOAD + "|%'");
                    sbTripInventory.AppendLine("AND Comment NOT LIKE 'Blended%' ");
                    sbTripInventory.AppendLine("AND TransType = 'receive' ");
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.AppendLine("ORDER BY IT.TransDateTime");
                    break;
                case MeterTxnType.Flush:
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT LEFT OUTER JOIN InventoryLocation IL ON IT.FromLocRefId = IL.InventoryLocationRefId ");
                    // The LEFT join keeps flushes whose source location is missing, so the IS
                    // NULL test below can admit them alongside flushes from this vehicle.
                    sbTripInventory.AppendFormat("WHERE ((IT.FromLocRefId IS NULL) OR (IL.AssociatedObjectRefId = ?)) AND Comment = '{0}' ", InventoryTxn.TXN_SUB_TYPE_FLUSHED).AppendLine();
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.Append("ORDER BY TransDateTime");
                    break;

                case MeterTxnType.PumpFromDrum:
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT JOIN InventoryLocation IL ON IT.FromLocRefId = IL.InventoryLocationRefId ");
                    sbTripInventory.AppendFormat("WHERE IL.AssociatedObjectRefId = ? AND Comment = '{0}' ", InventoryTxn.TXN_SUB_TYPE_PUMP_FROM_DRUM).AppendLine();
                    sbTripInventory.AppendFormat("AND TransType = '{0}' ", InventoryTxn.TXN_TYPE_ISSUE).AppendLine();
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.Append("ORDER BY TransDateTime");
                    break;
                // The vehicle is matched through the source location. A missing source is still
                // admitted by the LEFT join and IS NULL test, but the inner join on the
                // destination requires it to exist.
                case MeterTxnType.PumpOut:
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS ToLocation, ILFrom.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT JOIN InventoryLocation IL ON IT.ToLocRefId = IL.InventoryLocationRefId ");
                    sbTripInventory.AppendLine("LEFT OUTER JOIN InventoryLocation ILFrom ON IT.FromLocRefId = ILFrom.InventoryLocationRefID ");
                    sbTripInventory.AppendFormat("WHERE ((IT.FromLocRefId IS NULL) OR (ILFrom.AssociatedObjectRefId = ?)) AND Comment = '{0}' ", InventoryTxn.TXN_SUB_TYPE_PUMPEDOUT).AppendLine();
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.Append("ORDER BY TransDateTime");
                    break;
                // Both joins are inner, so an unload appears only when both locations exist and
                // the source belongs to the vehicle.
                case MeterTxnType.Unload:
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS ToLocation, ILFrom.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT JOIN InventoryLocation IL ON IT.ToLocRefId = IL.InventoryLocationRefId ");
                    sbTripInventory.AppendLine("JOIN InventoryLocation ILFrom ON IT.FromLocRefId = ILFrom.InventoryLocationRefID ");
                    sbTripInventory.AppendFormat("WHERE ILFrom.AssociatedObjectRefId = ? AND Comment = '{0}' ", InventoryTxn.TXN_SUB_TYPE_UNLOAD).AppendLine();
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.Append("ORDER BY TransDateTime");
                    break;
                // Unlike the other cases, the vehicle is matched on the destination location.
                // Moves from a location back to itself are excluded.
                case MeterTxnType.Transfer:
                    sbTripInventory.AppendLine("SELECT IT.*, IL.Name AS ToLocation, ILFrom.Name AS FromLocation ");
                    sbTripInventory.AppendLine("FROM InventoryTxn IT JOIN InventoryLocation IL ON IT.ToLocRefId = IL.InventoryLocationRefId ");
                    sbTripInventory.AppendLine("JOIN InventoryLocation ILFrom ON IT.FromLocRefId = ILFrom.InventoryLocationRefID ");
                    sbTripInventory.AppendLine("WHERE IL.AssociatedObjectRefId = ? ");
                    sbTripInventory.AppendLine("AND TransType = 'transfer' ").AppendLine();
                    sbTripInventory.AppendLine("AND IT.FromLocRefId <> IT.ToLocRefId ");
                    sbTripInventory.AppendLine("AND TransDateTime >= ? ");
                    sbTripInventory.Append("ORDER BY TransDateTime");
                    break;
            }

            string query = sbTripInventory.ToString();
            List<string> queries = query.Split(';').ToList();
            List<ReconRptInventoryTxn> retVal = new List<ReconRptInventoryTxn>();
            lock (locker)
            {
                foreach (string queryString in queries)
                {
                    // Each split statement is bound to the same two arguments, and the results are
                    // concatenated in statement order.
                    retVal.AddRange(db.Query<ReconRptInventoryTxn>(queryString, vehicleRefId, sinceTime).ToList());
                }
                // Order details are loaded once and searched in memory. The first detail with the
                // same ItemRefId supplies the description and UOM. Transactions with no matching
                // detail keep what the query returned.
                var products = db.Table<OrderDetail>().ToList();
                foreach (ReconRptInventoryTxn txn in retVal)
                {
                    var orderDetail = products.FirstOrDefault(d => d.ItemRefId == ((InventoryTxn)txn).ItemRefID);
                    if (orderDetail != null)
                    {
                        ((InventoryTxn)txn).ItemRefID = orderDetail.ItemRefId;
                        ((ReconRptInventoryTxn)txn).ItemDescription = orderDetail.ItemDesc;
                        ((ReconRptInventoryTxn)txn).UOM = orderDetail.Uom;
                    }
                }
            }
                
            // The final sort interleaves the separately ordered IssueProduct halves. For example,
            // a receipt at 09:00 from the second query ends up before an issue at 10:00 from the
            // first.
            return retVal.OrderBy(t => ((InventoryTxn)t).TransDateTime).ToList();
        }

        public virtual List<Inventory> GetInventoryForVehicle(Guid vehicleRefId)
        {
            List<Inventory> retVal = new List<Inventory>();
            lock (locker)
            {
                try
                {
                    // Any failure here, including when no location matches the vehicle, is caught
                    // below, so the caller gets an empty list rather than an exception.
                    var invLocation = db.Get<InventoryLocation>(i => i.AssociatedObjectRefId == vehicleRefId);
                    retVal = db.Table<Inventory>().Where(i => i.InventoryLocationRefID == invLocation.InventoryLocationRefId).ToList();
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. The empty list is returned, so an
                    // error cannot be told apart from a vehicle with no inventory.
                    SaveLogCore("Error occurred attempting to retrieve inventory for vehicle: " + ex.Message, LogLevel.ERROR);
                }
            }

            return retVal;
        }
        #endregion
    }
}
