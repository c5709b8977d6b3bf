/*
 * Saves a downloaded trip and its related records into the local SQLite database, all inside one
 * transaction under a shared lock. SaveTripWithStops first saves the trip row through
 * SaveTripCore. For orders, loads and activities it then deletes the trip's rows that are not
 * fixed, and upserts the incoming rows by their ref id. A row counts as fixed when its Rta (RtaUTC
 * for activities) is on or after minDate, and fixed rows keep their local content. Contacts,
 * assets and items go through the NoDbTxn helpers, which expect the caller to hold the lock and an
 * open transaction. UpdateCustomerContacts supplies both when contacts are saved on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using SQLite.Net;
using SQLite.Net.Interop;
using Xamarin.Essentials;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Components;
using obbeRa.Extensions;
using DataModel = obbeRa.Models.DataModel;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb : IDeliveryDb
    {
        /// <summary>
        /// Returns true only when the whole save was committed. Any exception rolls everything
        /// back, is logged with the trip code, and turns into a false result instead of being
        /// rethrown.
        /// </summary>
        public bool SaveTripWithStops(DataModel.Trip t)
        {
            using (new StopwatchTest("SaveTripWithStops"))
            {
                bool result = false;

                // The lock is held through logging as well, so the rollback and the log write
                // happen before another caller of the same lock can touch the database.
                lock (locker)
                {
                    try
                    {
                        // Every step through UpdateTripItemsNoDbTxn runs in this one transaction,
                        // so a failure halfway leaves none of the trip's changes behind.
                        db.BeginTransaction();

                        
                        // The trip row is written before any of its children, which are deleted or
                        // upserted below.
                        this.SaveTripCore(t);                        
                        
                        // Remove the orders/order details of this trip that were not created on device and are not fixed
                        foreach (DataModel.Order orderToDelete in db.Table<DataModel.Order>().Where(o => 
                            (o.TripRefId.Equals(t.TripRefId) && !o.CreatedOnDevice && 
                            (o.Rta == null || o.Rta < minDate))))
                        {
                            // Delete the taxes for this order
                            db.Execute(
                                "delete from lineitemtax where detailrefid in (" +
                                string.Join(',', orderToDelete.OrderDetails.Select(d => "?")) +
                            ")", orderToDelete.OrderDetails.Select(d => (object)d.DetailRefId).ToArray());

                            // Delete the remaining details for this order
                            db.Execute(
                                "delete from orderdetail where orderRefId = ?",
                                orderToDelete.OrderRefId
                            );

                            // Delete this order
                            db.Delete(orderToDelete);
                        }

                        // The delete loop has already removed this trip's unfixed server orders.
                        // An incoming order therefore finds an existing row only if that row is
                        // fixed, was created on device, or belongs to another trip; otherwise it
                        // is inserted fresh. SingleOrDefault throws if two rows share the
                        // OrderRefId, and that rolls back the whole save.
                        foreach (DataModel.Order order in t.Orders)
                        {                                                                                   
                            //update parent order
                            var oExist = db.Table<DataModel.Order>().SingleOrDefault(o => o.OrderRefId == order.OrderRefId);
                            if (oExist != null && (oExist.Rta == null || oExist.Rta < minDate)) //if it is FIXED, do not update
                            {
                                // Copying the primary key makes Update overwrite the existing row
                                // instead of missing it.
                                order.ID = oExist.ID;
                                db.Update(order);
                            }
                            else if (oExist != null)
                            {
                                // Fixed order: only take over the server change stamp
                                oExist.ServerChangeStamp = order.ChangeStamp;
                                db.Update(oExist);
                            }
                            else if (oExist == null)
                            {
                                // A new order starts with ServerChangeStamp equal to its
                                // ChangeStamp.
                                order.ServerChangeStamp = order.ChangeStamp;
                                db.Insert(order);
                            }
                            //update details                            

                            if (oExist != null && oExist.Rta != null && oExist.Rta >= minDate) continue;

                            // Fixed orders never reach this point because of the continue above.
                            // For every other order, each detail is upserted by DetailRefId.
                            // Stored details that are missing from the incoming list are left as
                            // they are.
                            foreach (OrderDetail dtl in order.OrderDetails)
                            {
                                // Taxes are replaced wholesale. For example, a detail stored with
                                // three tax rows and arriving with two ends with exactly those
                                // two.
                                db.Execute(
                                 "delete from lineitemtax where detailrefid = ?",
                                 dtl.DetailRefId);

                                foreach (LineItemTax tax in dtl.Taxes)
                                {
                                    db.Insert(tax);
                                }

                                //check if detail exist
                                var odExist = db.Table<DataModel.OrderDetail>().SingleOrDefault(od => od.DetailRefId == dtl.DetailRefId);
                                // If the DetailRefId appears more than once, SingleOrDefault
                                // throws and the entire trip save is rolled back.
                                if (odExist != null)
                                {
                                    dtl.ID = odExist.ID;
                                    db.Update(dtl);
                                }
                                else
                                {
                                    db.Insert(dtl);
                                }
                            }
                        }

                        // Remove the loads of this trip that were not created on device and are not fixed
                        foreach (DataModel.Load loadToDelete in db.Table<DataModel.Load>().Where(l =>
                            (l.TripRefId.Equals(t.TripRefId) && !l.CreatedOnDevice &&
                            (l.Rta == null || l.Rta < minDate))))
                        {
                            // A load has no tax rows, so only its details are removed before the
                            // load itself.
                            db.Execute(
                                "delete from loaddetail where loadRefId = ?",
                                loadToDelete.LoadRefId
                            );

                            // Delete this load
                            db.Delete(loadToDelete);
                        }

                        // Loads follow the same upsert rules as orders, including the change-stamp
                        // handling for fixed loads and the skipping of their details.
                        foreach (DataModel.Load load in t.Loads)
                        {
                            //update parent load
                            var oExist = db.Table<DataModel.Load>().SingleOrDefault(l => l.LoadRefId == load.LoadRefId);
                            if (oExist != null && (oExist.Rta == null || oExist.Rta < minDate)) //if it is FIXED, do not update
                            {
                                load.ID = oExist.ID;
                                db.Update(load);
                            }
                            else if (oExist != null)
                            {
                                // Fixed load: only take over the server change stamp
                                oExist.ServerChangeStamp = load.ChangeStamp;
                                db.Update(oExist);
                            }
                            else if (oExist == null)
                            {
                                load.ServerChangeStamp = load.ChangeStamp;
                                db.Insert(load);
                            }

                            //update details                            
                            if (oExist != null && oExist.Rta != null && oExist.Rta >= minDate) continue;

                            // Load details are upserted by DetailRefId only. There is no tax step,
                            // and stored details that are not in the incoming list stay in place.
                            foreach (LoadDetail dtl in load.LoadDetails)
                            {
                                //check if detail exist
                                var odExist = db.Table<DataModel.LoadDetail>().SingleOrDefault(ld => ld.DetailRefId == dtl.DetailRefId);
                                if (odExist != null)
                                {
                                    dtl.ID = odExist.ID;
                                    db.Update(dtl);
                                }
                                else
                                {
                                    db.Insert(dtl);
                                }
                            }
                        }
                        
                        // Remove the activities of this trip that are not fixed
                        foreach (DataModel.Activity activityToDelete in db.Table<DataModel.Activity>().Where(l =>
                            (l.TripRefId.Equals(t.TripRefId) &&
                            (l.RtaUTC == null || l.RtaUTC < minDate))))
                        {
                            // Delete this activity
                            db.Delete(activityToDelete);
                        }

                        // Unlike orders and loads, the delete above ignores CreatedOnDevice, so
                        // every unfixed activity of this trip is removed first. When the existing
                        // activity is fixed, neither branch runs and its row, including any change
                        // stamp, stays untouched.
                        foreach (DataModel.Activity act in t.Activities)
                        {
                            //update parent activity
                            var oExist = db.Table<DataModel.Activity>().SingleOrDefault(l => l.ActivityRefId == act.ActivityRefId);
                            if (oExist != null && (oExist.RtaUTC == null || oExist.RtaUTC < minDate)) //if it is FIXED, do not update
                            {
                                act.ID = oExist.ID;
                                db.Update(act);
                            }
                            else if (oExist == null)
                            {
                                db.Insert(act);
                            }
                        }
                        // These helpers do not open their own transaction, so their writes commit
                        // or roll back together with the trip. A null list throws inside Select,
                        // which lands in the catch below.
                        this.UpdateCustomerContactsNoDbTxn(t.Contacts);
                        this.UpdateCustomerAssetsNoDbTxn(t.Assets);
                        this.UpdateTripItemsNoDbTxn(t.Items);

                        // result is set before Commit. If Commit itself throws, the catch sets it
                        // back to false.
                        result = true;
                        db.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback discards the trip row and every child change made since
                        // BeginTransaction.
                        db.Rollback();
                        this.SaveLogCore($"Could not save stops for trip {t.TripCode}: {ex.Message}", Log.LogLevel.Error);
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Standalone entry point that wraps the contact upsert in its own lock and transaction.
        /// Unlike SaveTripWithStops, it rethrows after rolling back.
        /// </summary>
        public void UpdateCustomerContacts(List<CustomerContact> contacts)
        {
            lock (locker)
            {
                try
                {
                    db.BeginTransaction();
                    this.UpdateCustomerContactsNoDbTxn(contacts);
                    db.Commit();
                }
                catch
                {
                    db.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Upserts contacts by ContactRefId using one query for all matches, then a single
        /// UpdateAll and a single InsertAll. For example, with incoming contacts A and B where A is
        /// stored with ID 7, A gets ID 7 and is updated while B is inserted. An empty list writes
        /// nothing.
        /// </summary>
        private void UpdateCustomerContactsNoDbTxn(List<CustomerContact> contacts)
        {
            var updateContacts = new List<CustomerContact>();
            var insertContacts = new List<CustomerContact>();
            var updatableContactRefIds = contacts.Select(a => a.ContactRefId);
            // ToList runs the query once, so the lookups in the loop are done in memory.
            var existingContacts = db.Table<CustomerContact>().Where(a => updatableContactRefIds.Contains(a.ContactRefId)).ToList();
            foreach (var contact in contacts)
            {
                // This throws if the database holds two contacts with the same ContactRefId. Two
                // incoming contacts that share a new ref id are both inserted.
                var existingContact = existingContacts.SingleOrDefault(i => i.ContactRefId == contact.ContactRefId);
                if (existingContact != null)
                {
                    // The stored ID is what makes UpdateAll target the existing row.
                    contact.ID = existingContact.ID;
                    updateContacts.Add(contact);
                }
                else
                {
                    insertContacts.Add(contact);
                }
            }
            db.UpdateAll(updateContacts);
            db.InsertAll(insertContacts);
        }

        /// <summary>
        /// Items use the same upsert-by-ref-id scheme, keyed on ItemRefId. It relies on the
        /// caller's lock and transaction in the same way.
        /// </summary>
        private void UpdateTripItemsNoDbTxn(List<Item> items)
        {
            var updateItems = new List<Item>();
            var insertItems = new List<Item>();
            var updatableItemRefIds = items.Select(a => a.ItemRefId);
            var existingItems = db.Table<Item>().Where(a => updatableItemRefIds.Contains(a.ItemRefId)).ToList();
            foreach (var item in items)
            {
                var existsItem = existingItems.SingleOrDefault(i => i.ItemRefId == item.ItemRefId);
                if (existsItem != null)
                {
                    item.ID = existsItem.ID;
                    updateItems.Add(item);
                }
                else
                {
                    insertItems.Add(item);
                }
            }
            // Updates are written before inserts. Both lists can be empty, in which case nothing
            // is written.
            db.UpdateAll(updateItems);
            db.InsertAll(insertItems);
        }
    }
}
