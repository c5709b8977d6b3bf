/*
 * Keeps local on-hand inventory in SQLite: it replaces it in bulk from DTOs, answers item and
 * location lookups, and applies inventory transactions. ProcessInventoryTransactions takes locker,
 * Core wraps the work in a database transaction, and NoDbTxn turns each transaction into quantity
 * changes through AddToInventory. AddToInventory adds every existing row it touches to a shared
 * list, which is written with BulkUpdate at the end, before the transactions themselves are bulk
 * inserted. Methods ending in Core or NoDbTxn take no lock and rely on the caller holding locker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using obbeRa;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using obbeRa.Components;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb : IDeliveryDb
    {
        /// <summary>
        /// Clears both the on-hand levels and the transaction history.
        /// </summary>
        public void DeleteAllInventory() {
            lock (locker) {
                db.DeleteAll<Inventory>();
                db.DeleteAll<InventoryTxn>();
            }
        }
        public void SaveInventory(Inventory inventory)
        {
            lock (locker)
            {
                SaveInventoryCore(inventory);
            }
        }
        /// <summary>
        /// An ID of 0 marks a row not yet stored, so it is inserted; any other ID updates the
        /// existing row.
        /// </summary>
        void SaveInventoryCore(Inventory inventory)
        {
            if (inventory.ID != 0) {
                db.Update(inventory);
            } else {
                db.Insert(inventory);
            }
        }
        /// <summary>
        /// Replaces the whole Inventory table with the DTO list, so an empty list leaves the table
        /// empty.
        /// </summary>
        public void SaveInventoryFromDTOs(List<InventoryDTO> dtos)
        {
            lock (locker) {
                db.DeleteAll<Inventory>();

                foreach (var dto in dtos) {
                    var inventory = new Inventory(dto);
                    db.Insert(inventory);
                }
            }
        }
        public Guid? GetInventoryLocationRefIdForAssociatedObject(Guid objectRefId) {
            Guid? refId = null;

            lock (locker) {
                // Only the first matching location is used; with no match the method returns null.
                var location = db.Table<InventoryLocation>().FirstOrDefault(l => l.AssociatedObjectRefId == objectRefId);
                if (location != null) {
                    refId = location.InventoryLocationRefId;
                }
            }

            return refId;
        }
        public virtual IEnumerable<InventoryLocation> GetInventoryLocationsForAssociatedObject(Guid? objectRefId) {
            // A null id returns an empty list without taking the lock.
            if (!objectRefId.HasValue) {
                return new List<InventoryLocation>();
            }

            lock (locker) {
                return db.Table<InventoryLocation>().Where(i => i.AssociatedObjectRefId == objectRefId).ToList();
            }
        }
        public virtual List<Inventory> GetCurrentInventory () {
            lock (locker) {
                return db.Table<Inventory>().ToList();
            }
        }
        /// <summary>
        /// Sums QtyOH over every row for the item and location. For example, rows of 3.5 and 1.5
        /// give 5, and no rows give 0.
        /// </summary>
        public float GetQuantityOnHandForProduct(Guid itemRefId, Guid locationRefId) {
            List<Inventory> records = new List<Inventory>();
            lock (locker) {
                records = db.Table<Inventory>().Where(i => i.ItemRefID == itemRefId && i.InventoryLocationRefID == locationRefId).ToList();
            }

            float qtyOH = 0;
            if (records != null && records.Any()) {
                qtyOH = records.Sum(q => q.QtyOH);
            }
            return qtyOH;
        }
        
        /// <summary>
        /// On any exception the error is logged with SaveLogCore, the database transaction is
        /// rolled back and the exception is raised again. No inventory change from the batch is
        /// kept.
        /// </summary>
        void ProcessInventoryTransactionsCore(List<InventoryTxn> transactions, bool recordNewTxn) {

            db.BeginTransaction();
            try {
                ProcessInventoryTransactionsCoreNoDbTxn(transactions, recordNewTxn);
                db.Commit();
            } catch (Exception ex) {
                SaveLogCore("Error processing inventory txns: " + ex.Message, Log.LogLevel.Error);
                db.Rollback();
                throw ex;
            }

        }
        void ProcessInventoryTransactionsCoreNoDbTxn(List<InventoryTxn> transactions, bool recordNewTxn) {

            // Keyed by InventoryTxnRefID; this skips repeats within the batch and becomes the
            // insert list at the end.
            var processed = new Dictionary<Guid, InventoryTxn>();
            // Existing Inventory rows changed by this batch. They are shared by reference with
            // AddToInventory, so later transactions adjust the same objects.
            var records = new List<Inventory>();
            // Caches the UOM chosen for each item when AddToInventory creates a new row.
            var itemUoms = new Dictionary<Guid, string>();

            using (var mainOpTimer = new StopwatchTest($"ProcessInventoryTransactionsCoreNoDbTxn: Saving '{transactions.Count}' inventory transactions.")) {
                //Record the assoc refids for the txns, handle assoc transactions as one transaction.
                List<Guid> transactionRefIdWithInventoryQty;

                // Lists the associated object ids of stored transactions that name a real item.
                // When recordNewTxn is false, these ids mark associated objects whose quantities
                // were already applied.
                transactionRefIdWithInventoryQty = db
                                            .Table<InventoryTxn>()
                                            .Where(t => t.AssocObjectRefId != null && t.ItemRefID != Guid.Empty && t.ItemRefID != AppConstants.g_NO_ITEM_ITEMREFID)
                                            .Select(t => t.AssocObjectRefId.Value)
                                            .Distinct()
                                            .ToList();
                using (var inventoryCalcWatch = new StopwatchTest($"ProcessInventoryTransactionsCoreNoDbTxn: calculating inventory levels")) {
                    foreach (InventoryTxn txn in transactions) {
                        // A transaction already in the table or already seen in this batch is
                        // skipped entirely.
                        if (db.Table<InventoryTxn>().SingleOrDefault(t => t.InventoryTxnRefID == txn.InventoryTxnRefID) == null &&
                            ! processed.ContainsKey (txn.InventoryTxnRefID)) {

                            using (new StopwatchTest ($"ProcessInventoryTransactionsCoreNoDbTxn: Saving transaction with refid '{txn.InventoryTxnRefID}'"))
                            {
                                // When recordNewTxn is false, only the first transaction for an
                                // associated object is applied. Its id is added to the list, so
                                // later ones in the same batch are skipped and never inserted.
                                if (! recordNewTxn) {
                                    if (txn.AssocObjectRefId.HasValue && transactionRefIdWithInventoryQty.Contains (txn.AssocObjectRefId.Value)) {
                                        //we already recorded this txn, skipping...
                                        continue;
                                    }
                                    if (txn.AssocObjectRefId.HasValue) {
                                        transactionRefIdWithInventoryQty.Add(txn.AssocObjectRefId.Value);
                                    }
                                }

                                // Quantities are rounded to two decimals, for example 4.567
                                // becomes 4.57.
                                double qty = Math.Round(txn.Qty, 2);
                                String transType = txn.TransType.ToLowerInvariant();
                                var fromLocRefId = txn.FromLocRefID;
                                var toLocRefId = txn.ToLocRefID;
                                var itemRefId = txn.ItemRefID;

                                //handle mislabeled txns
                                if (qty < 0) {
                                    //Issue == -Receive, Transfers can be either sign
                                    //Keep all locations and user info associated with the transaction even if mislabeled then just flip qty
                                    if (transType.Equals(InventoryTxn.TXN_TYPE_ISSUE, StringComparison.OrdinalIgnoreCase) || transType.Equals(InventoryTxn.TXN_TYPE_RECEIVE, StringComparison.OrdinalIgnoreCase)) {
                                        // Only issues and receives are flipped; negative transfers
                                        // and stock corrections keep their sign. For example, an
                                        // Issue of -5 from A to B becomes a Receive of 5 from B to
                                        // A, which adds 5 to A. That is the same result as taking
                                        // -5 from A.
                                        qty = Math.Abs(qty);
                                        //Stock corrections/Adjustment currently do not support flipping the qty

                                        //Since we are changing to a receive or issue "flip" the from and to locations and set the type to the proper type (Receive or Issue):
                                        var tmpLoc = fromLocRefId;
                                        // The locations are swapped because the type changes to
                                        // its opposite below.
                                        fromLocRefId = toLocRefId;
                                        toLocRefId = tmpLoc;
                                        if (transType.Equals(InventoryTxn.TXN_TYPE_RECEIVE, StringComparison.OrdinalIgnoreCase)) {
                                            transType = InventoryTxn.TXN_TYPE_ISSUE;
                                        } else if (transType.Equals(InventoryTxn.TXN_TYPE_ISSUE, StringComparison.OrdinalIgnoreCase)) {
                                            transType = InventoryTxn.TXN_TYPE_RECEIVE;
                                        }
                                    }
                                }

                                //handle no from location with transfer
                                if (transType.Equals(InventoryTxn.TXN_TYPE_TRANSFER, StringComparison.OrdinalIgnoreCase) && !fromLocRefId.HasValue) {
                                    //No from location, this is really a receive, convert it to a receive
                                    transType = InventoryTxn.TXN_TYPE_RECEIVE;
                                }

                                //handle parameters
                                if (transType.Equals(InventoryTxn.TXN_TYPE_RECEIVE, StringComparison.OrdinalIgnoreCase)) {
                                    // After the changes above, a receive needs a 'to' location.
                                    // Issues and stock corrections need a 'from' location, and
                                    // transfers need both. Other types pass unchecked and change
                                    // no quantity.
                                    if (!toLocRefId.HasValue) {
                                        throw new ArgumentException("'To' location required.");
                                    }
                                } else if (transType.Equals(InventoryTxn.TXN_TYPE_ISSUE, StringComparison.OrdinalIgnoreCase) || transType.Equals(InventoryTxn.TXN_TYPE_STOCK_CORRECTION, StringComparison.OrdinalIgnoreCase)) {
                                    if (!fromLocRefId.HasValue) {
                                        throw new ArgumentException("'From' location required.");
                                    }
                                } else if (transType.Equals(InventoryTxn.TXN_TYPE_TRANSFER, StringComparison.OrdinalIgnoreCase)) {
                                    if (!fromLocRefId.HasValue) {
                                        throw new ArgumentException("'From' location required.");
                                    }
                                    if (!toLocRefId.HasValue) {
                                        throw new ArgumentException("'To' location required.");
                                    }
                                }


                                // Transactions using the no-item ref id change no inventory but
                                // are still recorded below.
                                if (itemRefId != AppConstants.g_NO_ITEM_ITEMREFID) {
                                    if (transType.Equals(InventoryTxn.TXN_TYPE_TRANSFER, StringComparison.OrdinalIgnoreCase) || transType.Equals(InventoryTxn.TXN_TYPE_ISSUE, StringComparison.OrdinalIgnoreCase)) {
                                        // A transfer or issue takes the quantity out of the 'from'
                                        // location. For example, a transfer of 10 from A to B
                                        // gives A -10 here and B +10 below.
                                        AddToInventory(ref records, ref itemUoms, itemRefId, fromLocRefId, qty * -1, txn.InventoryTxnRefID, auditIfInvBecomesNegative: true);
                                    }

                                    if (transType.Equals(InventoryTxn.TXN_TYPE_STOCK_CORRECTION, StringComparison.OrdinalIgnoreCase)) {
                                        // A stock correction adds the signed quantity to the
                                        // 'from' location, so a negative correction lowers it.
                                        AddToInventory(ref records, ref itemUoms, itemRefId, fromLocRefId, qty * 1, txn.InventoryTxnRefID, auditIfInvBecomesNegative: true);
                                    }

                                    if (transType.Equals(InventoryTxn.TXN_TYPE_TRANSFER, StringComparison.OrdinalIgnoreCase) || transType.Equals(InventoryTxn.TXN_TYPE_RECEIVE, StringComparison.OrdinalIgnoreCase)) {
                                        AddToInventory(ref records, ref itemUoms, itemRefId, toLocRefId, qty, txn.InventoryTxnRefID, auditIfInvBecomesNegative: true);
                                    }
                                }

                                if (!processed.ContainsKey(txn.InventoryTxnRefID)) {
                                    processed.Add(txn.InventoryTxnRefID, txn);
                                }
                            }
                        }
                    }
                }
                using (new StopwatchTest($"ProcessInventoryTransactionsCoreNoDbTxn: Updating {records.Count} Inventory records")) {
                    // Writes every existing row touched by the batch. New rows were already
                    // inserted inside AddToInventory.
                    BulkUpdate<Inventory>(records, true);
                }
                using (new StopwatchTest($"ProcessInventoryTransactionsCoreNoDbTxn: Inserting {processed.Count} transactions")) {
                    // The stored transactions keep their original type, quantity and locations.
                    // The flipped and converted values were only local variables.
                    BulkInsert<InventoryTxn>(processed.Values.ToList(), true);
                }
            }
        }
        public void ProcessInventoryTransactions(List<InventoryTxn> transactions, bool recordNewTxn) {
            // Takes locker so the whole batch runs as one locked, transactional unit.
            lock (locker) {
                ProcessInventoryTransactionsCore(transactions, recordNewTxn);
            }
        }
        /// <summary>
        /// Finds the row for the item and location first in the shared list, then in the table. It
        /// adjusts an existing row or inserts a new one, and never stores a negative quantity. For
        /// example, 3 on hand plus -5 gives -2, which is audited and then stored as 0.
        /// </summary>
        void AddToInventory(ref List<Inventory> inventoryRecords, ref Dictionary<Guid, string> itemUoms, Guid itemRefId, Guid? locRefId, double qty, Guid inventoryTxnsRefID, bool auditIfInvBecomesNegative = true, string uom = "") {
            using (new StopwatchTest($"AddToInventory: item={itemRefId}, location={locRefId}, qty={qty:f2}")) {
                Inventory inventoryRecord = null;

                using (new StopwatchTest($"AddToInventory.LookForExistingInventoryRecords: item={itemRefId}, location={locRefId}, qty={qty:f2}")) {
                    // SingleOrDefault throws when more than one row matches. Inside a batch, that
                    // rolls everything back through the Core method.
                    inventoryRecord = inventoryRecords.SingleOrDefault(i => i.ItemRefID == itemRefId && i.InventoryLocationRefID == locRefId.Value);
                    if (inventoryRecord == null) {
                        inventoryRecord = db.Table<Inventory>().SingleOrDefault(i => i.ItemRefID == itemRefId && i.InventoryLocationRefID == locRefId.Value); ;
                        if (inventoryRecord != null) {
                            // A row loaded from the table joins the list so BulkUpdate writes it
                            // and later transactions in the batch reuse it.
                            inventoryRecords.Add(inventoryRecord);
                        }
                    }
                }
                if (inventoryRecord != null) {
                    inventoryRecord.QtyOH = (float)Math.Round(inventoryRecord.QtyOH + (float)qty, 2);
                    if (auditIfInvBecomesNegative) {
                        // The audit check sees the unclamped value before it is raised to 0.
                        AuditIfInventoryIsNegative(inventoryRecord.QtyOH, inventoryTxnsRefID, itemRefId, locRefId.Value);
                    }
                    inventoryRecord.QtyOH = Math.Max(0, inventoryRecord.QtyOH);
                    return;
                }

                using (new StopwatchTest($"AddToInventory.NewInventoryRecord: item={itemRefId}, location={locRefId}, qty={qty:f2}")) {
                    // If the item is missing or has an empty Uom, ItemId or Description,
                    // GetProductInfo is used instead. Its five values are taken by position as
                    // UOM, id, description, group and subgroup.
                    var item = db.Table<Item>().SingleOrDefault(i => i.ItemRefId == itemRefId);
                    Tuple<string, string, string, string, string> itemNameData = new Tuple<string, string, string, string, string>("", "", "", "", "");
                    if (string.IsNullOrEmpty(item?.Uom) || string.IsNullOrEmpty(item?.ItemId) || string.IsNullOrEmpty(item?.Description)) {
                        itemNameData = GetProductInfo(itemRefId);
                    } else {
                        itemNameData = new Tuple<string, string, string, string, string>(item.Uom, item.ItemId, item.Description, item.ItemGroupName, item.ItemSubGroupName);
                    }
                    // A supplied uom is used as given. Otherwise the cached UOM for the item is
                    // used, or the product UOM is taken and cached, with null stored as "".
                    if (String.IsNullOrEmpty(uom) && !itemUoms.TryGetValue(itemRefId, out uom)) {
                        uom = itemNameData.Item1;
                        itemUoms.Add(itemRefId, uom ?? "");
                    }

                    inventoryRecord = new Inventory {
                        ItemRefID = itemRefId,
                        ItemID = item?.ItemId ?? itemNameData.Item2,
                        ItemDescription = item?.Description ?? itemNameData.Item3,
                        QtyOH = Math.Max(0, (float)Math.Round(qty, 2)),
                        Uom = uom,
                        InventoryLocationRefID = locRefId.Value,
                        ItemGroup = item?.ItemGroupName ?? itemNameData.Item4,
                        ItemSubGroup = item?.ItemSubGroupName ?? itemNameData.Item5
                    };

                    // The new row is inserted at once and is not added to the list. A later
                    // transaction for the same pair finds it through the table query and adds it
                    // then.
                    db.Insert(inventoryRecord);
                }
            }
        }
    }
}
