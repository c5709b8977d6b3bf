using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using obbeRa;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using SQLite.Net;

namespace bulkDelivery.Data
{
	public partial class DeliveryDb : IDeliveryDb
	{
		/// <summary>
		/// Merges the server's copy of a trip into the local database in one transaction. Returns
		/// false and rolls back everything, including contacts, assets and items, if any step
		/// throws.
		/// </summary>
		public bool UpdateTripStops(Trip t)
		{
			var rc = false;

			lock (locker)
			{
				try
				{
					db.BeginTransaction();

					// first delete all orders that are not in the check-in data (and have never been touched) because they have been deleted on the server
					var ordersToDel = db.Table<Order>().Where(o => o.TripRefId.Equals(t.TripRefId) && !o.CreatedOnDevice &&
						(o.Rta == null || o.Rta < minDate));

					foreach (var od in ordersToDel)
					{
						//remove the line item taxes
						db.Execute("delete from lineitemtax where detailrefid in (" + String.Join(",", od.OrderDetails.Select(d => "?")) + ")",
							od.OrderDetails.Select(d => (object)d.DetailRefId).ToArray());

						// remove the line items
						db.Execute("delete from orderdetail where orderRefId = ?", od.OrderRefId);

						// remove the order itself
						db.Delete(od);
						SaveLogCore("UpdateTripStops: Order " + od.OrderNo + " deleted because it wasn't already started", Log.LogLevel.Verbose);
					}

					// now get the orders from the server
					foreach (var order in t.Orders)
					{
						// SingleOrDefault throws if two local rows share this OrderRefId, which
						// rolls back the whole merge.
						var existing = db.Table<Order>().SingleOrDefault(o => o.OrderRefId == order.OrderRefId);

						// A rejected order is treated like an unstarted one: the server copy
						// replaces it and its Rta and rejection flag are cleared, so the driver
						// can deliver it again.
						if (existing != null && (existing.Rta == null || existing.Rta < minDate || existing.IsRejected))
						{
							// the order hasn't been started or has been rejected, so take the server's version
							order.ID = existing.ID;
							order.Rta = null;
							order.IsRejected = false;
							db.Update(order);

							SaveLogCore("UpdateTripStops: Order " + order.OrderNo + " updated from server", Log.LogLevel.Verbose);
						}
						else if (existing != null)
						{
							// the order has been started already, so keep any localized info we have
							existing.ServerChangeStamp = order.ChangeStamp;
							db.Update(existing);
							SaveLogCore("UpdateTripStops: Server changestamp for Order " + existing.OrderNo + " updated from server", Log.LogLevel.Verbose);
						}
						else
						{
							// the order hasn't been checked in yet, so just bring it in as-is
							order.ServerChangeStamp = order.ChangeStamp;
							db.Insert(order);
							SaveLogCore("UpdateTripStops: Order header for " + order.OrderNo + " inserted from server", Log.LogLevel.Verbose);
						}

						// Orders already started (Rta at or after minDate) keep their local line
						// items and taxes, so server lines are applied only to new, unstarted or
						// rejected orders.
						if (existing != null && !existing.IsRejected && existing.Rta != null && existing.Rta >= minDate) continue;

						foreach (var line in order.OrderDetails)
						{
							// remove the line item taxes
							db.Execute("delete from lineitemtax where detailrefid = ?", line.DetailRefId);

							foreach (var tax in line.Taxes)
							{
								db.Insert(tax);
							}

							var existingLine = db.Table<OrderDetail>().SingleOrDefault(od => od.DetailRefId == line.DetailRefId);

							if (existingLine != null)
							{
								line.ID = existingLine.ID;
								db.Update(line);

								SaveLogCore("UpdateTripStops: Line " + line.ItemID + " in order " + order.OrderNo + " updated from server", Log.LogLevel.Verbose);
							}
							else
							{
								db.Insert(line);
								SaveLogCore("UpdateTripStops: Line " + line.ItemID + " in order " + order.OrderNo + " inserted from server", Log.LogLevel.Verbose);
							}
						}
					}

					// deal with loads
					var loadsToDelete = db.Table<Load>().Where(l => l.TripRefId.Equals(t.TripRefId) && l.CreatedOnDevice == false &&
						(l.Rta == null || l.Rta < minDate));

					foreach (var load in loadsToDelete)
					{
						//remove the load detail
						db.Execute("delete from loaddetail where loadRefId = ?", load.LoadRefId);

						//remove the load itself
						db.Delete(load);
					}

					foreach (var load in t.Loads)
					{
						var existing = db.Table<Load>().SingleOrDefault(l => l.LoadRefId == load.LoadRefId);

						if (existing != null && (existing.Rta == null || existing.Rta < minDate))
						{
							// the load hasn't been started yet, so take the server's version
							load.ID = existing.ID;
							db.Update(load);
						}
						else if (existing != null)
						{
							existing.ServerChangeStamp = load.ChangeStamp;
							db.Update(existing);
						}
						else
						{
							// the load hasn't been checked in yet, so just bring it in as-is
							load.ServerChangeStamp = load.ChangeStamp;
							db.Insert(load);
						}

						// Unlike orders, this skip tests Rtd rather than Rta: a load with an
						// arrival time but a departure before minDate, or none at all, still gets
						// its details refreshed.
						if (existing != null && existing.Rta != null && !(existing.Rtd < minDate))
						{
							// load has already been started
							continue;
						}

						// bring in load details
						foreach (var line in load.LoadDetails)
						{
							var existingLine = db.Table<LoadDetail>().SingleOrDefault(ld => ld.DetailRefId == line.DetailRefId);

							if (existingLine != null)
							{
								line.ID = existingLine.ID;
								db.Update(line);
							}
							else
							{
								db.Insert(line);
							}
						}
					}

					// deal with activities
					var actsToDelete = db.Table<Activity>().Where(a => a.TripRefId.Equals(t.TripRefId) && 
						(a.RtaUTC == null || a.RtaUTC < minDate));

					foreach (var act in actsToDelete)
					{
						db.Delete(act);
					}

					foreach (var act in t.Activities)
					{
						var existing = db.Table<Activity>().SingleOrDefault(l => l.ActivityRefId == act.ActivityRefId);

						// An activity already started is left exactly as on the device; its server
						// change stamp is not recorded, unlike orders and loads.
						if (existing != null && (existing.RtaUTC == null || existing.RtaUTC < minDate))
						{
							act.ID = existing.ID;
							db.Update(act);
						}
						else if (existing == null)
						{
							db.Insert(act);
						}

					}

					//deal with customer contacts
					UpdateCustomerContactsNoDbTxn(t.Contacts);

					//deal with customer assets
					UpdateCustomerAssetsNoDbTxn(t.Assets);

					//deal with items
					UpdateTripItemsNoDbTxn(t.Items);

					// Set before Commit; if Commit throws, the catch resets it to false.
					rc = true;

					db.Commit();
				}
				catch (Exception ex)
				{
					db.Rollback();
					SaveLogCore("Could not update stops for trip "+t.TripCode+": "+ex.Message, Log.LogLevel.Error);
					rc = false;
				}
			}

			return rc;
		}


		public void DeleteAllTrips()
		{
			lock (locker)
			{
				try
				{
					db.BeginTransaction();

					DeleteAllTripsNoLock();

					db.Commit();
					// VACUUM runs after the commit because SQLite cannot vacuum inside an open
					// transaction; it reclaims the space freed by the deletes.
					db.Execute("VACUUM");
				}
				catch (Exception)
				{
					db.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Callers must already hold locker. This clears every trip table plus logs, GPS events and
		/// items, not just the current trip.
		/// </summary>
		private void DeleteAllTripsNoLock()
		{
			// we don't use a transaction here because it's already in one or we don't care
			db.DeleteAll<StickReading>();
			db.DeleteAll<AssetFillingRecord>();
			db.DeleteAll<OrderDetail>();
			db.DeleteAll<Order>();
			db.DeleteAll<LoadDetail>();
			db.DeleteAll<Load>();
			db.DeleteAll<EntityPhoto>();
			db.DeleteAll<Activity>();
			db.DeleteAll<Trip>();
			db.DeleteAll<Asset>();
			db.DeleteAll<AssetReading>();
			db.DeleteAll<GpsEventLog>();
			db.DeleteAll<Item>();
			db.DeleteAll<Log>();
			db.DeleteAll<LineItemTax>();
			db.DeleteAll<CustomerContact>();

			// A missing MessageQ table must not abort the wipe, so any failure of this delete is
			// ignored. Only queued PostForm messages are removed.
			try //this messageq may not be here
			{
				db.Execute($"DELETE FROM MessageQ WHERE MsgType = '{Msgs.PostForm}'");
			} catch {}


		}



		public bool DoAnyOrdersHaveInstructions()
		{
			lock (locker)
			{
				// Loads are checked only for Comments here, while GetTripInstructions also lists
				// loads that have only Instructions.
				var aO = db.Table<Order>().Any(o => !String.IsNullOrEmpty(o.Instructions));
				var aL = db.Table<Load>().Any(l => !String.IsNullOrEmpty(l.Comments));
				return aO || aL;
			}
		}

		public List<StopInstructionDTO> GetTripInstructions()
		{
			var ret = new List<StopInstructionDTO>();

			lock (locker)
			{
				// An order with instructions but no Eta uses the default date.
				var oi = db.Table<Order>().Where(o => o.Instructions != null && o.Instructions != "")
					.Select(o => new stopInstructions { StopNumber = o.OrderNumberDisplay, Description = o.CustName, Eta = o.Eta.GetValueOrDefault(), Instructions = o.Instructions })
					.ToList();

				// Left join to Terminal, so loads with no matching terminal are still listed as
				// "No Terminal".
				var li = db.Table<Load>().SelectMany(l => db.Table<Terminal>().Where(t => l.TerminalRefId == t.TerminalRefId)
					.DefaultIfEmpty(), (l, t) => new { l = l, t = t })
					.Where(at => (at.l.Instructions != null && at.l.Instructions != "") || (at.l.Comments != null && at.l.Comments != ""))
					.Select(at => new stopInstructions
					{
						StopNumber = at.l.TicketId ?? "Load",
						Description = at.t?.Name ?? "No Terminal",
						Eta = at.l.Eta.GetValueOrDefault(),
						Instructions = at.l.Instructions ?? at.l.Comments
					})
					.ToList();

				oi.AddRange(li);

				// sort oi on eta
				oi.Sort((x, y) => x.Eta.CompareTo(y.Eta));

				oi.ForEach(o => ret.Add(new StopInstructionDTO()
				{
					StopNumber = o.StopNumber + ": " + o.Description,
					StopInstructions = o.Instructions
				}));

			}

			return ret;
		}

		public virtual List<Order> GetOrders()
		{
			lock (locker)
			{
				// Orders with a null Eta sort according to SQLite's ordering of nulls.
				var q = db.Table<Order>()
					.OrderBy(x => x.Eta)
					.ToList();

				return q;
			}
		}
	}

}
