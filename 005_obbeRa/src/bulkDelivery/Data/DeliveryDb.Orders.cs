using System;
using System.Collections.Generic;
using System.Linq;
using bulkDelivery.Data;
using SQLite.Net.Interop;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using SQLite.Net;
using Xamarin.Forms;
using obbeRa;

namespace bulkDelivery.Data
{
    /// <summary>
    /// The delivery database.
    /// </summary>
    public partial class DeliveryDb : IDeliveryDb
    {
        /// <summary>
        /// Gets all orders with their details, ordered by arrival time.
        /// </summary>
        /// <returns></returns>
        public List<Order> GetOrdersWithDetails()
        {
            List<Order> orders = new List<Order>();
            List<OrderDetail> orderDetails = new List<OrderDetail>();
            lock (locker)
            {
                orders = db.Table<Order>().ToList();
                orderDetails = db.Table<OrderDetail>().ToList();
            }

            // The bulk list is read once and shared by every detail instead of being looked up per
            // line.
            string[] bulkuoms = GetBulkItemUomArray();
            foreach (var order in orders)
            {
                lock (locker)
                {
                    // Details were read once for all orders and are matched here in memory; a
                    // detail whose OrderRefId matches no order is dropped.
                    order.OrderDetails = orderDetails.Where(d => d.OrderRefId == order.OrderRefId).OrderBy(d => d.LineNum).ToList();
                }
                //
                // Determine if we're a bulk order as well (no asset or bulk uom in details)
                //
                foreach (var detail in order.OrderDetails)
                {
                    detail.IsBulk = IsBulkItemCore(detail.Uom, bulkuoms);
                }
            }

            // Sorted by RTA, so orders that have not been started sort by their unset RTA value.
            return orders
                .OrderBy(o => o.Rta)
                .ToList();
        }

        /// <summary>
        /// Gets an order detail.
        /// </summary>
        /// <param name="detailRefId">The detail reference identifier of the desired order detail.</param>
        /// <returns>OrderDetail.</returns>
        public virtual OrderDetail GetOrderDetail(Guid detailRefId)
        {
            lock (locker)
            {
                return GetOrderDetailCore(detailRefId);
            }
        }

        /// <summary>
        /// Core method meant to be called internally by DB methods.
        /// The DB methods call this directly if they lock already. The DB method can't go through the locked public 
        /// method because of performance.  We call this within a separate lock from the main db.
        /// 
        /// Note that this doesn't get the Order Detail full - it waves off Order, Asset Filling Records, stick readings etc.
        /// </summary>
        /// <param name="detailRefId">The detail reference identifier.</param>
        /// <returns>OrderDetail.</returns>
        private OrderDetail GetOrderDetailCore(Guid detailRefId)
        {
            try
            {
                // db.Get throws when no row matches, which the catch turns into null.
                OrderDetail detail = db.Get<OrderDetail>(d => d.DetailRefId == detailRefId);
                if (detail != null)
                {
                    // IsBulkItem takes locker again; this works only because the C# lock is
                    // re-entrant on the same thread.
                    detail.IsBulk = IsBulkItem(detail.Uom);
                }
                return detail;
            }
            catch (Exception)
            {
                //
                // normal if not found, so catch and just return null
                // 
            }

            return null;
        }
        /// <summary>
        /// Fetches the order detail AND the asset fills, stick readings, and lot numbers for placing in a TreeStackView with step details
        /// </summary>
        /// <param name="detailRefID">The detail reference identifier.</param>
        /// <returns>OrderDetail.</returns>
        public OrderDetail GetFullOrderDetail(Guid detailRefID)
        {

            lock (locker)
            {
                // The whole load runs under one lock; the nested locks in BuildCompleteOrderDetail
                // re-enter it on the same thread.
                OrderDetail detail = GetOrderDetailCore(detailRefID);
                if (detail == null)
                {
                    return null;
                }
                BuildCompleteOrderDetail(detail);

                return detail;
            }
        }

        /// <summary>
        /// Returns Detail records for an order.  Does not read child records.
        /// </summary>
        /// <param name="orderRefId">The order reference identifier of the desired order detail.</param>
        /// <returns>List&lt;OrderDetail&gt;.</returns>
        public virtual List<OrderDetail> GetDetailsForOrder(Guid orderRefId)
        {
            List<OrderDetail> orderDetails = new List<OrderDetail>();
            lock (locker)
            {
                try
                {
                    // An order with no details gives an empty list; the catch also returns an
                    // empty list on a query error.
                    orderDetails = db.Table<OrderDetail>().Where(d => d.OrderRefId == orderRefId).OrderBy(d => d.LineNum).ToList();
                }
                catch (Exception)
                {
                    //
                    // normal if not found, so catch and just return an empty list
                    // 
                }

                return orderDetails;
            }
        }
        /// <summary>
        /// Gets the unsynced orders that are actually started (RTAs set).
        /// This method may be a perforamnce problem and can be refactored to only find IDs of unsynced
        /// </summary>
        /// <returns>IEnumerable&lt;Order&gt;.</returns>
        public IEnumerable<Order> GetStartedOrders()
        {
            lock (locker)
            {
                //
                // Get all of the orders that aren't rejected.  If there is a date for RTA then the order was started..
                // or if the order is rejected we also include it because those won't be started and it could be the mechanism
                // we use to do history for orders.
                var orders = db.Table<Order>().Where(o => (!o.IsRejected && o.Rta > minDate) || o.IsRejected).ToList();
                // The query is run into a list while the lock is still held.
                return orders;
            }
        }

        /// <summary>
        /// Gets an order by order reference.  Optionally loads asset readings and lot numbers as well.
        /// </summary>
        /// <param name="orderRefID">Order reference identifier.</param>
        /// <param name="getAssetReadings">if set to <c>true</c> then we load asset readings as well for the order.</param>
        /// <returns>Order.</returns>
        public virtual Order GetOrder(Guid orderRefID, bool getAssetReadings = false)
        {
            Order order = null;
            lock (locker)
            {
                try
                {
                    // A missing order makes Get throw; it is mapped to null and the method returns
                    // null.
                    order = db.Get<Order>(o => o.OrderRefId == orderRefID);
                }
                catch
                {
                    order = null;
                }
            }
            if (order != null)
            {

                List<OrderDetail> detailList = new List<OrderDetail>();
                lock (locker)
                {
                    detailList = db.Table<OrderDetail>().Where(od => od.OrderRefId == order.OrderRefId).OrderBy(od => od.LineNum).ToList();
                }

                foreach (OrderDetail od in detailList)
                {
                    // getAssetReadings is never read; every detail is always built in full with
                    // stick readings, fills, asset readings and taxes.
                    BuildCompleteOrderDetail(od);
                }

                // Clearing first keeps details from being appended twice when the order object
                // already held them.
                order.OrderDetails.Clear();
                order.OrderDetails.AddRange(detailList);
            }

            return order;
        }

        /// <summary>
        /// Replaces each child list on the detail, so whatever was in memory before is discarded
        /// rather than merged.
        /// </summary>
        private void BuildCompleteOrderDetail(OrderDetail od)
        {
            od.IsBulk = IsBulkItem(od.Uom);

            // get stick readings
            List<StickReading> stickReadings = new List<StickReading>();
            lock (locker)
            {
                stickReadings = db.Table<StickReading>().Where(st => st.DetailRefId == od.DetailRefId).ToList();
            }
            od.StickReadings.Clear();
            od.StickReadings.AddRange(stickReadings);


            // lot numbers
            List<AssetFillingRecord> lotNumbers = GetAssetFills(od.DetailRefId);
            od.AssetFillingRecords.Clear();
            od.AssetFillingRecords.AddRange(lotNumbers);

            // asset readings
            List<Guid> fillingRefIds = lotNumbers.Select(af => af.AssetFillingRecordRefId).ToList();
            List<AssetReading> assetReadings = new List<AssetReading>();
            lock (locker)
            {
                // Readings are matched on AssociatedObjectRefId against the fill record ids of
                // this detail.
                assetReadings = db.Table<AssetReading>().Where(ar => fillingRefIds.Contains(ar.AssociatedObjectRefId)).ToList();
            }
            od.AssetReadings.Clear();
            od.AssetReadings.AddRange(assetReadings);


            // Get Taxes
            // List tax info for the item
            List<LineItemTax> taxList = new List<LineItemTax>();
            lock (locker)
            {
                taxList = db.Table<LineItemTax>().Where(t => t.DetailRefId == od.DetailRefId).ToList();
            }
            od.Taxes.Clear();
            od.Taxes.AddRange(taxList);
        }
        /// <summary>
        /// Gets the asset fills for a given order detail reference.
        /// </summary>
        /// <param name="detailRefId">The detail reference identifier for the desired asset filling record (lot number).</param>
        /// <returns>List&lt;AssetFillingRecord&gt;.</returns>
        public List<AssetFillingRecord> GetAssetFills(Guid detailRefId)
        {
            List<AssetFillingRecord> fills = new List<AssetFillingRecord>();
            lock (locker)
            {
                fills = db.Table<AssetFillingRecord>().Where(af => af.OrderDetailRefId == detailRefId).ToList();
            }

            return fills;
        }

        /// <summary>
        /// Gets the stick readings for a given order detail reference.
        /// </summary>
        /// <param name="detailRefId">The detail reference identifier for the desired order detail.</param>
        /// <returns>List&lt;StickReading&gt;.</returns>
        public List<StickReading> GetStickReadings(Guid detailRefId)
        {
            List<StickReading> readings = new List<StickReading>();
            lock (locker)
            {
                readings = db.Table<StickReading>().Where(sr => sr.DetailRefId == detailRefId).ToList();
            }

            return readings;
        }

        /// <summary>
        /// Gets the orders that have not yet been synced.  Note that this may need to be updated if we
        /// need to workaround a pattern of posting, returning the resolved order, and then marking it as posted.
        /// Depends on if we ever need to lose external edits after the first attempt is made at posting.
        /// </summary>
        /// <returns>List&lt;Order&gt;.</returns>
        public List<Order> GetOrdersToSync()
        {
            List<Guid> orderRefs = new List<Guid>();
            lock (locker)
            {
                // Get all of the orders that aren't rejected, have an RTD set and haven't been synced.
                orderRefs = db.Table<Order>().Where(x => x.Rtd > minDate && x.IsRejected == false && x.IsSynced == false).Select(x => x.OrderRefId).ToList();
            }
            List<Order> orders = new List<Order>();
            foreach (var refID in orderRefs)
            {
                // GetOrder can return null if the row was removed in between, and the Rta sort
                // below would then throw.
                var order = GetOrder(refID, true);
                orders.Add(order);
            }
            orders = orders
                .OrderBy(x => x.Rta)
                .ToList();

            return orders;
        }

        /// <summary>
        /// Saves an order and all of its children, including the inventory txns
        /// </summary>
        /// <param name="order">The order.</param>
        public void SaveOrder(Order order, List<InventoryTxn> transactions = null)
        {
            lock (locker)
            {
                try
                {
                    // The header, all details, their children and the inventory transactions
                    // commit or roll back as one unit.
                    db.BeginTransaction();
                    SaveOrderNoDbTxn(order, transactions);
                    db.Commit();
                }
                catch (Exception ex)
                {
                    // The log is written before the rollback, inside the same lock.
                    SaveLogCore("Error saving order '" + order?.OrderNo + "': " + ex.Message, Log.LogLevel.ERROR);
                    db.Rollback();
                    // Rethrown so the caller sees the failure after the rollback.
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves the order header in the database.  Also sets the ChangeStamp to
        /// the current UTC time.  This is protected by locks.
        /// </summary>
        /// <param name="order">The order.</param>
        public void SaveOrderHeader(Order order)
        {
            lock (locker)
            {
                SaveOrderHeaderNoDbTxn(order);
            }
        }

        /// <summary>
        /// Saves the order header in the database.  Also sets the ChangeStamp and ServerChangeStamp to
        /// the current UTC time.  However if it is updating an existing record, it will not change the
        /// ServerChangeStamp, as that should always be based off the time it is received from a Peer
        /// This method does NOT use locking and is considered a "core" method.
        /// </summary>
        /// <param name="order">The order.</param>
        private void SaveOrderHeaderNoDbTxn(Order order)
        {
            order.ChangeStamp = DateTime.UtcNow;
            // ID 0 means the row has never been stored; only new rows take ServerChangeStamp from
            // the local time, so an update keeps the stamp received from the server.
            if (order.ID == 0)
            {
                order.ServerChangeStamp = order.ChangeStamp; // we did NOT get this from the server
                db.Insert(order);
            }
            else
            {
                db.Update(order);
            }
        }


        /// <summary>
        /// Saves an order and all of its children.
        /// This method does NOT lock on the DB, and is designed as a core method.
        /// </summary>
        /// <param name="order">The order.</param>
        private void SaveOrderNoDbTxn(Order order, List<InventoryTxn> transactions)
        {
            SaveOrderHeaderNoDbTxn(order);

            foreach (var detail in order.OrderDetails)
            {
                SaveOrderDetailCoreNoDbTxn(detail);
            }

            if (transactions != null)
            {
                ProcessInventoryTransactionsCoreNoDbTxn(transactions, false);
            }
        }

        /// <summary>
        /// Marks an order as posted. This also sets the ChangeStamp so that
        /// we can detect changes. The ChangeStamp is set to DateTime.UtcNow.
        /// </summary>
        /// <param name="order">The order.</param>
        public void MarkOrderPosted(Order order)
        {
            // Fields are set before the lock is taken, so the in-memory order changes even if
            // Update throws.
            order.IsSynced = true;
            order.ChangeStamp = DateTime.UtcNow;
            lock (locker)
            {
                db.Update(order);
            }
        }

        /// <summary>
        /// Saves the order detail.... This method is broken down into a core method because in
        /// many cases we need to save the details from code that already has the locks established.
        /// </summary>
        /// <param name="detail">The detail.</param>
        private void SaveOrderDetailCore(OrderDetail detail)
        {
            try
            {
                // Called from SaveOrderDetail under locker; the transaction makes the detail and
                // its children one unit. Calling it inside another open transaction would nest
                // BeginTransaction.
                db.BeginTransaction();
                SaveOrderDetailCoreNoDbTxn(detail);
                db.Commit();
            }
            catch (Exception)
            {
                db.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Saves the order detail.... This method is broken down into a core method because in
        /// many cases we need to save the details from code that already has the locks established.
        /// </summary>
        /// <param name="detail">The detail.</param>
        private void SaveOrderDetailCoreNoDbTxn(OrderDetail detail)
        {
            // The system doesn't set the quantity (pcs) when using the Lot# records.  So let's do this for them.
            // Get the total sum of lot records if they matter and then set qty to that value.  We don't 
            // necessarily need to reset the ships remaining based on the quantity they sent since all readings
            // match, we really need to keep track of the stick readings at this point.. and let the automatic
            // process move on from there.
            //
            var actualFillingRecords = detail.AssetFillingRecords.Count > 0;
            // Quantity is only derived when every fill record is tied to an asset; one record
            // without AssetRefId leaves Qty untouched.
            if (actualFillingRecords && detail.AssetFillingRecords.All(f => f.AssetRefId.HasValue))
            {
                // The lot sum is taken before SaveAssetFillRecordCore runs the totalizer fixup
                // below, so Qty reflects the quantities as passed in.
                var lotQty = detail.AssetFillingRecords.Sum(f => f.Quantity);
                if (!lotQty.Equals(0))
                {
                    // Qty is filled in only when it is still zero; a quantity the driver entered
                    // is never overwritten.
                    if (detail.Qty.Equals(0d))
                    {
                        detail.Qty = detail.PcsQty = detail.AssetFillingRecords.Sum(f => f.Quantity);
                        // A negative OrderQty marks a return line, so the derived positive
                        // quantity is flipped; e.g. lots summing to 50 give Qty -50.
                        if (detail.OrderQty < 0)
                        {
                            if (detail.Qty > 0)
                            {
                                detail.Qty = detail.Qty * -1;
                                detail.PcsQty = detail.PcsQty * -1;
                            }
                        }
                    }
                }
            }


            // Looks up the stored row by guid so a detail built in memory with ID 0 updates its
            // existing row instead of inserting a duplicate. SingleOrDefault throws if two rows
            // share the guid.
            var detailID = db.Table<OrderDetail>().SingleOrDefault(d => d.DetailRefId == detail.DetailRefId)?.ID ?? 0;
            //
            // Since we're looking up by guid, we're not keeping in memory IDs.  
            //
            if (detail.ID == 0 && detailID != 0)
            {
                detail.ID = detailID;
            }
            if (detail.ID == 0)
            {
                db.Insert(detail);
            }
            else
            {
                db.Update(detail);
            }

            // Children are saved after the detail row so they refer to a detail that is already
            // stored.
            foreach (var stick in detail.StickReadings)
            {
                SaveStickReadingCore(detail.DetailRefId, stick);
            }

            foreach (var fillRecord in detail.AssetFillingRecords)
            {
                SaveAssetFillRecordCore(fillRecord, detail.IsPickup);
            }
        }


        /// <summary>
        /// Core method for saving a stick reading
        /// </summary>
        /// <param name="detailRefId">The detail reference identifier.</param>
        /// <param name="st">The st.</param>
        private static void SaveStickReadingCore(Guid detailRefId, StickReading st)
        {
            if (st.ID != 0)
            {
                db.Update(st);
            }
            else
            {
                if (st.DetailRefId.Equals(Guid.Empty))
                {
                    st.DetailRefId = detailRefId;
                }
                db.Insert(st);
            }
        }

        /// <summary>
        /// Saves the stick reading.
        /// </summary>
        /// <param name="detailRefId">The detail reference identifier.</param>
        /// <param name="st">The st.</param>
        public void SaveStickReading(Guid detailRefId, StickReading st)
        {
            lock (locker)
            {
                SaveStickReadingCore(detailRefId, st);
            }
        }

        /// <summary>
        /// Saves only the details of an order detail including any asset filling records or stick readings.
        /// </summary>
        /// <param name="detail">The detail.</param>
        public void SaveOrderDetail(OrderDetail detail)
        {
            lock (locker)
            {
                SaveOrderDetailCore(detail);
            }
        }

        /// <summary>
        /// Saves only the top level order detail info (ie: not the lot numbers, stickreadings)
        /// note frequently called when updating just the ship remaining in order detail
        /// </summary>
        /// <param name="detail"></param>
        public void SaveOrderDetailInfo(OrderDetail detail)
        {
            lock (locker)
            {
                if (detail.ID == 0)
                {
                    db.Insert(detail);
                }
                else
                {
                    db.Update(detail);
                }
            }

        }

        /// <summary>
        /// Saves a single asset fill record to the database (ie lot#)
        /// </summary>
        /// <param name="fillRecord">The fill record.</param>
        private void SaveAssetFillRecordCore(AssetFillingRecord fillRecord, bool isPickup)
        {
            var qty = FixupAssetFillingRecord(fillRecord, isPickup);
            fillRecord.Quantity = qty;

            // ID is tested against null here, not zero, so a record whose ID is null falls through
            // to the guid lookup below.
            if (fillRecord.ID != null)
            {
                db.Update(fillRecord);
            }
            else
            {
                // An existing row with the same guid gets only quantity, compartment, meter sale
                // number and totalizers copied across; other changed fields on fillRecord are not
                // stored.
                var rec = db.Table<AssetFillingRecord>().SingleOrDefault(r => r.AssetFillingRecordRefId == fillRecord.AssetFillingRecordRefId);
                if (rec != null)
                {
                    rec.Quantity = fillRecord.Quantity;
                    rec.Compartment = fillRecord.Compartment;
                    rec.MeterSaleNumber = fillRecord.MeterSaleNumber;
                    rec.BeginTotalizer = fillRecord.BeginTotalizer;
                    rec.EndTotalizer = fillRecord.EndTotalizer;
                    db.Update(rec);
                    return;
                }
                // An empty guid gets a fresh one before insert so SaveAssetFillRecord can read the
                // row back by guid.
                if (fillRecord.AssetFillingRecordRefId == Guid.Empty)
                {
                    fillRecord.AssetFillingRecordRefId = Guid.NewGuid();
                }
                db.Insert(fillRecord);
            }
        }

        private double FixupAssetFillingRecord(AssetFillingRecord record, bool isPickup)
        {

            // Negative totalizer spans clamp to zero, rounded to two decimals; e.g. begin
            // 1000.004, end 1250.5 gives 250.5.
            var totalizerQty = Math.Max(Math.Round(record.EndTotalizer - record.BeginTotalizer, 2), 0);
            var newQty = record.Quantity;

            // Only meter-driven records are corrected: not manual, a nonzero start reading, and a
            // span above 0 and under 20000. A span of 20000 or more is left alone.
            if (!record.IsManual && (record.BeginTotalizer > 0) && (totalizerQty > 0) && (totalizerQty < 20000))
            {
                // The quantity is only ever raised toward the meter span, never lowered; a
                // recorded 240 against a span of 250.5 becomes 250.5, while a recorded 260 stays.
                if (record.Quantity < totalizerQty)
                {
                    var msg = string.Format("Final Fixup: Totalizer discrepancy on asset: barcode={0};meter={1};old quantity={2:F1}; start totalizer:{3:F1};end totalizer:{4:F1};new quantity:{5:F1}",
                        record.AssetBarcode, record.MeterNumber, record.Quantity, record.BeginTotalizer, record.EndTotalizer, totalizerQty);
                    Console.WriteLine(msg);
                    // No lock is taken here, so this must run inside a caller that already holds
                    // locker.
                    CreateAuditRecordNoLocks(DateTime.UtcNow, msg, "TOTALIZER_DISCREPANCY", Audit.LogLevel.WARN, record.OrderDetailRefId, "OrderDetail");

                    //
                    // Create a log message so that we can see this in the logs
                    SaveLogCore(msg, Log.LogLevel.WARN);
                    // Pickups are stored as negative quantities, so a span of 250.5 on a pickup
                    // becomes -250.5; Min/Max keep the sign from flipping.
                    newQty = isPickup ? Math.Min(totalizerQty * -1, 0) : Math.Max(totalizerQty, 0);
                }
            }
            return newQty;
        }

        /// <summary>
        /// Saves a single asset fill records and sets the ChangeStamp.  
        /// This method DOES use locking with the database.
        /// </summary>
        /// <param name="fillRecord">The fill record.</param>
        public AssetFillingRecord SaveAssetFillRecord(AssetFillingRecord fillRecord, bool isPickup = false)
        {
            lock (locker)
            {
                SaveAssetFillRecordCore(fillRecord, isPickup);
                // Single throws if the row is missing or the guid appears more than once.
                return db.Table<AssetFillingRecord>().Single(f => f.AssetFillingRecordRefId == fillRecord.AssetFillingRecordRefId);
            }
        }
        public void UpdateOrderDetailQty(Guid detailRefID)
        {
            List<AssetFillingRecord> fills = new List<AssetFillingRecord>();
            lock (locker)
            {
                fills = db.Table<AssetFillingRecord>().Where(cx => cx.OrderDetailRefId == detailRefID).ToList();
                if (fills.Any())
                {
                    // Fille lot record found → update detail
                    var detail = db.Get<OrderDetail>(cx => cx.DetailRefId == detailRefID);
                    if (detail != null)
                    {
                        // Qty becomes the raw sum of fills, signed as stored; PcsQty is left as it
                        // was.
                        detail.Qty = fills.Sum(cx => cx.Quantity);
                        db.Update(detail);
                    }
                }
            }
        }

        /// <summary>
        /// Gets all order details regardless of (parent) order.
        /// Used to verify sum of lot record quantities with detail records.  Used by a reporting (debugging) routine
        /// and doesn't complete the full detail models.
        /// </summary>
        /// <returns>List&lt;OrderDetail&gt;.</returns>
        public List<OrderDetail> GetAllOrderDetails()
        {
            lock (locker)
            {
                return db.Table<OrderDetail>().ToList();
            }
        }
        /// <summary>
        /// Determines whether the specified item group name is a service item.
        /// This method returns true if the group matches any of the values
        /// in the service item list preference, or the default service item list when that preference is missing.
        /// </summary>
        /// <param name="itemGroupName">Name of the item group.</param>
        /// <returns><c>true</c> if the specified item group name is a service item; otherwise, <c>false</c>.</returns>
        private bool IsServiceItemCore(string itemGroupName)
        {
            //
            // Send a default value and overright it if we have a preference value..
            //
            var setting = AppConstants.g_DEFAULT_SERVICE_ITEM_LIST;
            var preference = GetPreference(AppConstants.g_SERVICE_ITEM_LIST_PREFERENCE_KEY);
            // Matching ignores case; the list is pipe-separated, and a null group name compares as
            // an empty string.
            var values = setting.ToLowerInvariant().Split('|');
            if (preference != null)
            {
                // When the preference exists it fully replaces the default list rather than adding
                // to it.
                values = preference.Value.ToLowerInvariant().Split('|');
            }
            return values.Contains((itemGroupName ?? "").ToLowerInvariant());
        }
        /// <summary>
        /// The serivces can use this to determine if we are a service item.
        /// This method checks the service item list preference
        /// and defaults to the default service item list if the preference doesn't exist
        /// </summary>
        /// <param name="itemGroupName">Name of the item group.</param>
        /// <returns><c>true</c> if the specified item group name is a service item; otherwise, <c>false</c>.</returns>
        public bool IsServiceItem(string itemGroupName)
        {
            lock (locker)
            {
                return IsServiceItemCore(itemGroupName);
            }
        }
        /// <summary>
        /// Gets the bulk item uom array.
        /// </summary>
        /// <returns>System.String[].</returns>
        private string[] GetBulkItemUomArray()
        {
            //
            // Send a default value and overright it if we have a preference value..
            //
            var setting = AppConstants.g_DEFAULT_BULK_ITEM_LIST;
            var preference = GetPreference(AppConstants.g_BULK_UOM_LIST_PREFERENCE_KEY);
            // Unlike the preference value, the default list is not lower-cased, so any default
            // entry that contains capitals never matches the lower-cased uom.
            var values = setting.Split('|');
            if (preference != null)
            {
                values = preference.Value.ToLowerInvariant().Split('|');
            }
            return values;
        }
        /// <summary>
        /// Core method for checking if an item matches our Bulk list.
        /// Used when fetching orders to calculate if a detail is considered a bulk unit.
        /// </summary>
        /// <param name="uom">The uom.</param>
        /// <param name="bulkUoms">The bulk uoms.</param>
        /// <returns><c>true</c> if the specified uom is a bulk item, <c>false</c> otherwise.</returns>
        private bool IsBulkItemCore(string uom, string[] bulkUoms)
        {
            // The uom is lower-cased before lookup; a null uom is checked as an empty string.
            return bulkUoms.Contains((uom ?? "").ToLowerInvariant());
        }
        /// <summary>
        /// Core method for checking if an item matches our Bulk list.
        /// Looks up the Bulk item array and then calls IsBulkItemCore with it
        /// as its bulk uom set
        /// </summary>
        /// <param name="uom">The uom.</param>
        /// <returns><c>true</c> if the specified uom is a bulk item, <c>false</c> otherwise.</returns>
        private bool IsBulkItemCore(string uom)
        {
            // Reads the preference on every call; callers checking many lines should fetch the
            // array once and use the overload that takes it.
            var bulkUoms = GetBulkItemUomArray();
            return IsBulkItemCore(uom, bulkUoms);
        }
        /// <summary>
        /// Used to analyze if the specified item and UOM is considered a bulk item or not.
        /// Uses the Bulk UOM preferences or a default list
        /// </summary>
        /// <param name="uom">The uom.</param>
        /// <returns><c>true</c> if the specified uom is a bulk item; otherwise, <c>false</c>.</returns>
        public virtual bool IsBulkItem(string uom)
        {
            lock (locker)
            {
                return IsBulkItemCore(uom);
            }
        }
    }
}
