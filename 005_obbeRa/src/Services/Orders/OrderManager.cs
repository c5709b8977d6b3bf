/*
 * Runs the delivery lifecycle of an order on the device: starting it behind geofence, sequence,
 * PIN and inventory checks, pricing it with taxes and fees, splitting bulk lines across bills of
 * lading, recording completion with inventory transactions, and rejecting it. Almost every method
 * reads and writes through the delivery database and reports progress through audit records, event
 * messages, GPS events and the event aggregator. Pricing calls the remote API first and falls back
 * to tax lines stored on the device when the call fails. A typical sequence is CanStartStop, then
 * StartOrder to stamp the arrival, then line-level work such as DeliverAsOrdered or
 * AutoSplitOrderDetails, then CompleteOrder. Dialogs and prompts are shown from inside these
 * methods, so several of them wait on driver input before returning.
 */
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Locator.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Interfaces;
using obbeRa.Models.Printing;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Orders;
using Humanizer;
using Plugin.Geolocator.Abstractions;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace obbeRa.Services.Orders
{
    public partial class OrderManager : IOrderManager, IStopValidator
    {
        /// <summary>
        /// Collaborators supplied through the constructor; none of them is replaced after
        /// construction, so every method works against the same database, API and prompt services.
        /// </summary>
        readonly IDeliveryDb database;
        readonly ISolneRenAPI api;
        readonly IEventAggregator eventAggregator;
        readonly IOrderValidator orderValidator;
        readonly IAppSettings settings;
        readonly IGpsManager gpsManager;
        readonly IPODHelpers podHelpers;
        readonly IInstrumentation instrumentation;
        readonly IMobileFormsHelpers mobileForms;
        readonly Acr.UserDialogs.IUserDialogs userDialogs;
        readonly IUserPrompts userPrompts;

        public OrderManager(IDeliveryDb db, ISolneRenAPI api, IEventAggregator eventAggregator, IOrderValidator orderValidator,
            IAppSettings settings, IGpsManager gpsManager, IPODHelpers pODHelpers, IUserPrompts userPrompts, Acr.UserDialogs.IUserDialogs userDialogs,
            IInstrumentation instrumentation, IMobileFormsHelpers mobileForms)
        {
            this.userDialogs = userDialogs;
            this.instrumentation = instrumentation;
            this.mobileForms = mobileForms;
            this.userPrompts = userPrompts;
            this.podHelpers = pODHelpers;
            this.gpsManager = gpsManager;
            this.settings = settings;
            database = db;
            this.api = api;
            this.eventAggregator = eventAggregator;
            this.orderValidator = orderValidator;
        }

        /// <summary>
        /// Returns the DetailRefId of each line that triggers an under-delivery warning but has no
        /// non-delivery reason, so the caller can make the driver supply one. An empty input list
        /// gives an empty result.
        /// </summary>
        public List<Guid> GetUnderDeliveredOrderDetails(List<OrderDetail> details)
        {
            var ret = new List<Guid>();
            var tolerance = database.GetPreferenceValue<double>(AppConstants.g_BULK_UNDERDELIVER_REASON_VARIANCE_PREFERENCE_KEY, AppConstants.g_BULK_UNDERDELIVER_REASON_VARIANCE_DEFAULT_VALUE);
            var allowEdit = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_PREFERENCE_KEY, AppConstants.g_ALLOW_EDIT_BACKORDER_QTY_DEFAULT_VALUE);

            foreach (var d in details)
            {
                // Both conditions must hold: the helper judges the quantities, and a line that
                // already carries a reason is left out even when it is short.
                if (podHelpers.ShouldGetUnderDeliverWarning(d.ResolvedDeliveredQuantity.GetValueOrDefault(), d.ResolvedOrderedQuanity, d.BackorderQuantity, d.IsBulk) && string.IsNullOrEmpty(d.NonDeliveryReason))
                {
                    ret.Add(d.DetailRefId);
                }
            }
            return ret;
        }

        /// <summary>
        /// Prices an order in two steps that share one request: taxes for goods lines, then
        /// auto-added service charges and fees. Service items are kept out of the request, so only
        /// goods lines are sent for tax calculation. The returned order is read back from the
        /// database because both steps save their results there rather than into the passed-in
        /// instance.
        /// </summary>
        public async Task<Order> GetOrderTaxesAndFees(Order order)
        {
            // Service lines are identified by item group name and excluded here; their stored
            // taxes are still deleted later in CalculateTaxes.
            var nonServiceItems = order.OrderDetails.Where(d => !database.IsServiceItem(d.ItemGroupName)).ToList();
            var request = new TaxRequestDTO
            {
                order_ref_id = order.OrderRefId,
                customer_ref_id = order.CustomerRefId,
                order_num = order.OrderNo,
                acct_num = order.CustAccountNo,
                details = nonServiceItems.ConvertAll<TaxRequestLineItemDTO>(d => new TaxRequestLineItemDTO
                {
                    line_num = d.LineNum,
                    line_ref_id = d.DetailRefId,
                    itemID = d.HarmonizedProductCode,
                    qty = d.ResolvedDeliveredQuantity.GetValueOrDefault()
                })
            };


            // Taxes are done before fees, and both await in turn; fees reuse the same request
            // object.
            await CalculateTaxes(order, nonServiceItems, request);
            await AddServicesAndFees(order, request);

            return database.GetOrder(order.OrderRefId);
        }

        /// <summary>
        /// Gets tax lines from the API and, if none came back, rebuilds them from tax rows already
        /// on the device. It then deletes all stored taxes for the order's lines and writes the new
        /// ones. The fallback has to run before the delete, because it reads the line's own stored
        /// tax rows as its first source.
        /// </summary>
        async Task CalculateTaxes(Order order, List<OrderDetail> nonServiceItems, TaxRequestDTO request)
        {
            List<TaxResponseDTO> taxes = null;
            var onlineSuccess = true;

            try
            {
                // Any exception from the API call is swallowed; the failure is recorded only in
                // onlineSuccess and used later to flag a pricing error.
                taxes = await api.GetOrderTaxes(request);
            }
            catch
            {
                taxes = null;
                onlineSuccess = false;
            }

            // try to match taxes and fees from a past invoice if there isn't a real internet connection
            if (taxes == null)
            {
                // find other orders we can use to locate similar items for details needing a tax lookup
                var otherOrderIdsForThisCustomer = database.GetTable<Order>()
                    .Where(o => o.CustomerRefId == order.CustomerRefId && o.OrderRefId != order.OrderRefId && o.GetItemPricing)
                    .OrderByDescending(o => o.Rta)
                    .Select(o => o.OrderRefId)
                    .ToList();

                // For each goods line, its own stored tax rows are the first source; only when it
                // has none are lines for the same item on other orders of this customer searched,
                // newest arrival first.
                foreach (var od in nonServiceItems)
                {
                    var thisOrderDetailTaxes = database.GetTable<LineItemTax>()
                        .Where(t => t.DetailRefId == od.DetailRefId)
                        .OrderBy(t => t.Priority).ToList();

                    OrderDetail lookupItem = null;
                    if (thisOrderDetailTaxes.Any() == false && otherOrderIdsForThisCustomer.Any())
                    {
                        // The first matching line on another order that has any tax rows wins, and
                        // its tax percent and unit price are carried over through lookupItem.
                        var lookupItemDetails = database.GetTable<OrderDetail>().Where(d => otherOrderIdsForThisCustomer.Contains(d.OrderRefId) && d.ItemRefId == od.ItemRefId);
                        foreach (var det in lookupItemDetails)
                        {
                            thisOrderDetailTaxes = database.GetTable<LineItemTax>()
                            .Where(t => t.DetailRefId == det.DetailRefId)
                            .OrderBy(t => t.Priority).ToList();

                            if (thisOrderDetailTaxes.Any())
                            {
                                lookupItem = det;
                                break;
                            }
                        }
                    }

                    // Lines with no tax rows from either source get no response entry, so their
                    // previous taxes are deleted and not replaced.
                    if (thisOrderDetailTaxes.Any())
                    {
                        if (taxes == null)
                        {
                            taxes = new List<TaxResponseDTO>();
                        }
                        var ldto = new TaxResponseDTO()
                        {
                            itemID = od.ItemID,
                            line_ref_id = od.DetailRefId,
                            line_num = od.LineNum,
                            qty = od.ResolvedDeliveredQuantity.GetValueOrDefault(),
                            tax_pct = (lookupItem ?? od).TaxPct,
                            unit_price = Convert.ToDouble((lookupItem ?? od).ItemPrice),
                            tax_amount = od.CalculateTax(od.ResolvedDeliveredQuantity.GetValueOrDefault()),
                            total_price = od.CalculateItemTotal(od.ResolvedDeliveredQuantity.GetValueOrDefault()),
                        };

                        // Parts are built in priority order so that value-based parts can add up
                        // the taxable parts already built with a lower priority.
                        foreach (var t in thisOrderDetailTaxes.OrderBy(t => t.Priority))
                        {
                            var tax_amount = 0.0;
                            switch (t.CalculationMethod)
                            {
                                case LineItemTax.TaxCalculationMethods.Flat:
                                    // Flat parts use the stored amount as is, regardless of
                                    // quantity.
                                    tax_amount = t.TaxAmount;
                                    break;

                                case LineItemTax.TaxCalculationMethods.QuantityBased:
                                    // Rate times delivered quantity, e.g. rate 0.2 on 100 units
                                    // gives 20.
                                    tax_amount = t.TaxRate * od.ResolvedDeliveredQuantity.GetValueOrDefault();
                                    break;
                                
                                case LineItemTax.TaxCalculationMethods.ValueBased:
                                    // The tax base is goods value plus lower-priority taxable
                                    // parts. Example: qty 100 at 2.0 gives 200; an earlier taxable
                                    // part of 10 makes the base 210; rate 0.05 gives 10.5. A part
                                    // with the same priority is not included.
                                    var totalSoFar = ldto.tax_parts.Where(p => p.tax_priority < t.Priority && p.is_taxable).Sum(p => p.tax_amt);
                                    var goodsValue = (ldto.qty * ldto.unit_price);
                                    tax_amount = t.TaxRate * (totalSoFar + goodsValue);
                                    break;
                            }

                            var tpdto = new TaxResponsePartDTO
                            {
                                calculation_method = (int)t.CalculationMethod,
                                description = t.TaxType,
                                tax_amt = tax_amount,
                                is_taxable = t.IsTaxable,
                                tax_priority = t.Priority,
                                tax_pct = t.TaxRate,
                                display_order = t.DisplayOrder
                            };

                            ldto.tax_parts.Add(tpdto);
                        }

                        taxes.Add(ldto);
                    }
                }
            }
            

            // delete whatever taxes might currently exist
            foreach (var d in order.OrderDetails)
            {
                // All lines are cleared, including service lines, before any new tax rows are
                // added.
                database.DeleteTaxesForOrderDetail(d);
            }
            
            // JIRA PODNA4L-278 Scenario 2
            if((taxes == null || taxes.Any() == false) && !onlineSuccess)
            {
                // The pricing error flag is set only when the API call threw and the device
                // fallback also found nothing; an online call that returned nothing is not flagged
                // here.
                order.PricingError = true;
                database.SaveOrderHeader(order);
            }

            // When taxes is still null, this loop runs over an empty list and only the deletion
            // above takes effect.
            foreach (var dto in taxes ?? new List<TaxResponseDTO>())
            {
                // update the order detail with any adjustments returned from the tax-calc service or from historical past records if got to that point
                var det = order.OrderDetails.SingleOrDefault(d => d.DetailRefId == dto.line_ref_id);
                if (det != null)
                {
                    det.TaxPct = dto.tax_pct;
                    det.ItemPrice = Convert.ToDecimal(dto.unit_price);
                    // Extended price is recomputed from the response, e.g. qty 100 at unit price
                    // 2.5 gives 250.
                    det.ItemTotalPrice = dto.qty * dto.unit_price;
                    det.ItemTotalTax = dto.tax_amount;
                    det.ItemTotal = dto.total_price;

                    foreach (var part in dto.tax_parts.OrderBy(t => t.tax_priority))
                    {
                        var lit = new LineItemTax
                        {
                            DetailRefId = det.DetailRefId,
                            TaxAmount = part.tax_amt,
                            TaxType = part.description,
                            TaxRate = part.tax_pct,
                            CalculationMethod = (LineItemTax.TaxCalculationMethods)part.calculation_method,
                            Priority = part.tax_priority,
                            IsTaxable = part.is_taxable,
                            DisplayOrder = part.display_order
                        };

                        database.AddTaxItem(lit);
                    }

                    if (dto.tax_parts.Any())
                    {
                        // When tax parts exist, their sum replaces the response's tax_amount and
                        // the total is rebuilt as tax plus extended price, so the stored parts and
                        // the line total always agree.
                        det.ItemTotalTax = dto.tax_parts.Sum(t => t.tax_amt);
                        det.ItemTotal = det.ItemTotalTax + det.ItemTotalPrice;
                    }

                    // Each matched line is saved individually after its tax rows are added.
                    database.SaveOrderDetailInfo(det);
                }
            }
        }

        /// <summary>
        /// Replaces auto-added charges with those returned by the API. The old charges are deleted
        /// only after the call succeeds, so on failure the existing charges stay and the order is
        /// flagged with a pricing error instead.
        /// </summary>
        async Task AddServicesAndFees(Order order, TaxRequestDTO request)
        {
            List<OrderDetail> charges = null;

            try
            {
                charges = await api.GetOrderCharges(request);

                // delete whatever service charges exist for this order
                database.DeleteAutoAddedCharges(order.OrderRefId);

                if (charges != null && charges.Any())
                {
                    foreach (var c in charges)
                    {
                        // Each returned charge is saved as an order detail; a null or empty result
                        // leaves the order with no auto-added charges.
                        database.SaveOrderDetail(c);
                    }
                }
            }
            catch
            {
                order.PricingError = true;
                database.SaveOrderHeader(order);
            }
        }

        /// <summary>
        /// Starts an order after the pre-arrival mobile form is completed: stamps the arrival time,
        /// saves it, queues a start message for orders that came from the server, then records a
        /// GPS event and audit entry and publishes a started event. Returns false without changing
        /// the order if the form is not completed.
        /// </summary>
        public async Task<bool> StartOrder(Order order, Acr.UserDialogs.IProgressDialog progressDialog)
        {
            // hide the loading popup so the user can view/interact with the Arrival Mobile Form.  
            // Re-show the loading popup when we finish with the Arrival Mobile Form.
            progressDialog.Hide();
            // Only the first tuple item, the completion flag, is used.
            var result = (await mobileForms.ShowMobileForm(MobileFormHook.Order, MobileFormCompletionSequence.Before, order)).Item1;
            progressDialog.Show();
            if (!result)
            {
                return false;
            }

            // Arrival is stamped with local time and saved before any messaging, so the queued
            // message and the audit entry carry this value.
            order.Rta = DateTime.Now;
            database.SaveOrder(order);

            // Orders created on the device get no start message queued.
            if (!order.CreatedOnDevice)
            {
                var s2dMsg = solneRenMsg.CreatePODMessage(settings, Msgs.StartOrder);
                // The message is queued only when an auth token is present; otherwise the order
                // still starts without it.
                if (!s2dMsg.authToken.IsEmpty)
                {
                    s2dMsg.messageData.Add("order", order);
                    // The message is wrapped in an envelope and serialized to JSON for the message
                    // queue table, to be sent later rather than called directly.
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(new MessageEnvelope<solneRenMsg>(s2dMsg));
                    var msgq = new MessageQ() { MsgData = json, MsgType = "StartOrder" };
                    database.SaveMessageQ(msgq);
                }
            }

            // The location lookup, audit and event publication run on a thread-pool thread; the
            // method's result is always true once this point is reached.
            return await Task<bool>.Run(() =>
            {
                Position position = new Position();
                if (gpsManager.IsGeolocationEnabled)
                {
                    try
                    {
                        // A failed lookup falls back to a default Position, so the audit entry is
                        // still written with that position's coordinates.
                        position = gpsManager.GetLastKnownLocation();

                        gpsManager.CreateGpsEvent(position, "ORDER-START", null, "FuelOrderEntity", order.OrderRefId);
                    }
                    catch (Exception ex)
                    {
                        position = new Position { };
                        database.SaveLog(string.Format($"Unable to get location: {ex}"), Log.LogLevel.ERROR);
                    }
                }
                else
                {
                    database.SaveLog("Location services are not available", Log.LogLevel.ERROR);
                }

                // create audit entry
                database.CreateAuditRecord(
                    String.Format($"ORDER-ARRIVE|{order.OrderNo}|{order.Rta:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{order.Rta:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{position.Latitude:f5}|{position.Longitude:f5}|{order.ExternalID}"),
                    "DELIVERY_TRACKING",
                    Audit.LogLevel.INFO,
                    order.OrderRefId,
                    "Order"
                );

                // Rta was set above, so .Value does not throw here.
                var m = new WorkItemStartedEventArgs(order.OrderRefId, order.Rta.Value);

                eventAggregator.GetEvent<WorkItemStartedEvent>().Publish(m);
                return true;
            });
        }

        /// <summary>
        /// Marks the order rejected and has the database record the rejection with reason and
        /// optional photo. Returns success plus a user-facing message: empty on success, a generic
        /// alert text when the database refuses, or a formatted error with the order number if
        /// anything throws.
        /// </summary>
        public Tuple<bool, string> RejectOrder(Order order, string rejectReason, Guid? photoFileRefId)
        {
            var success = false;
            var rejectedMessage = string.Empty;

            try
            {
                order.IsRejected = true;
                // The order's flags are set in memory before the database call; whether they
                // persist depends on database.RejectOrder.
                order.Rta = DateTime.MinValue.AddDays(1);

                // The created message is not used further in this method.
                var s2dMsg = solneRenMsg.CreatePODMessage(settings, Msgs.RejectOrder);

                var errorText = string.Empty;
                success = database.RejectOrder(order, rejectReason, photoFileRefId, out errorText);

                if (success)
                {
                    // The audit record is attached to the current trip, not the order, and names
                    // the trip code read from the database.
                    database.CreateAuditRecord(
                        $"order '{order.OrderNo}' for customer '{order.CustAccountNo}' on trip '{database.GetTrip().TripCode}' was rejected because '{rejectReason}'",
                        AppConstants.g_AUDITTYPE_MOBILE,
                        Audit.LogLevel.INFO,
                        settings.TripRefId,
                        "Trip"
                    );

                    // Subscribers receive the rejected order through the saved event only on
                    // success.
                    eventAggregator.GetEvent<WorkItemSavedEvent>().Publish(order);
                }
                else
                {
                    // Logging failures are written to the console so they cannot turn a refused
                    // rejection into the exception path below.
                    try
                    {
                        database.SaveLog(Log.LogLevel.ERROR, errorText);
                    }
                    catch (Exception ex1)
                    {
                        System.Console.WriteLine(ex1);
                    }

                    rejectedMessage = AppResources.OrderManager_Rejection_ErrorAlertText;
                }

                return new Tuple<bool, string>(success, rejectedMessage);
            }
            catch (Exception ex)
            {
                // Uses null-conditional access so logging still works if the order itself is null.
                instrumentation.Error("Could not reject order " + order?.OrderNo, ex, "MOBILE", order?.OrderRefId, "Order");
                return new Tuple<bool, string>(false, String.Format(AppResources.OrderManager_Rejection_ErrorMessageTextFormat, order?.OrderNo));
            }
            
        }

        /// <summary>
        /// Completes an order in a fixed order: stamp departure and events, build inventory
        /// transactions, save the order with those transactions, then queue an inventory snapshot.
        /// Any exception in these steps is reported with company, user, trip and order properties
        /// and returned as false with a generic message.
        /// </summary>
        public async Task<Tuple<bool, string>> CompleteOrder(Order order)
        {
            try
            {
                // Must run first: it sets Rtd, fills Rta if missing and records the position, all
                // of which are saved by SaveOrder below.
                await RecordOrderComplete(order);

                List<InventoryTxn> txns = RecordOrderInventoryTransactions(order);

                database.SaveOrder(order, txns);

                // The snapshot is queued only after the save succeeds, so a failed save never
                // queues one.
                podHelpers.EnqueueInventorySnapshot("ORDER", order.OrderRefId);

                return new Tuple<bool,string>(true, string.Empty);
            }
            catch (Exception ex)
            {
                var props = new Dictionary<string, string>()
                {
                    { "companyCode", settings.CompanyCode },
                    { "userName", settings.UserName },
                    { "tripCode", settings.TripCode },
                    { "orderNumber", order.OrderNo }
                };

                instrumentation.ReportError(ex, $"Error completing order '{order.OrderNo}' on trip '{settings.TripCode}'", props, order.OrderRefId, "Order");
                return new Tuple<bool, string>(false, AppResources.OrderManager_Completion_ErrorMessage);
            }
        }

        /// <summary>
        /// Builds inventory transactions for a completed order against the trip's vehicle inventory
        /// location. If the active asset has no inventory location, an empty list is returned and
        /// no inventory moves. Service items are skipped; metered bulk lines produce one
        /// transaction per fill record, other lines one per line.
        /// </summary>
        private List<InventoryTxn> RecordOrderInventoryTransactions(Order order)
        {
            var trip = database.GetTrip();

            var txns = new List<InventoryTxn>();

            // this should skip over disconnected vehicles
            var vehicleInvRefId = database.GetInventoryLocationRefIdForAssociatedObject(trip.ActiveTripAssetRefId);

            if (vehicleInvRefId.HasValue)
            {
                var metered = settings.IsVehicleMetered;
                foreach (var fuelDetail in order.OrderDetails)
                {
                    if (database.IsServiceItem(fuelDetail.ItemGroupName))
                    {
                        continue;
                    }

                    // Metered bulk lines use fill records so each transaction carries meter
                    // number, totalizer readings and compartment.
                    if (metered && fuelDetail.IsBulk)
                    {
                        foreach (var fill in fuelDetail.AssetFillingRecords)
                        {
                            var extra = "";

                            // Drop-sale fills get the unload sub-type prepended to the reference
                            // text, separated by a pipe.
                            if (fill.IsDropSale)
                            {
                                extra = InventoryTxn.TXN_SUB_TYPE_UNLOAD + "|";
                            }

                            // A non-negative fill is an issue out of the vehicle; a zero-quantity
                            // fill still produces an issue of 0.
                            if (fill.Quantity >= 0)
                            {
                                txns.Add(podHelpers.BuildInvTxn(InventoryTxn.TXN_TYPE_ISSUE, fuelDetail.ItemRefId, vehicleInvRefId.Value,
                                    null, fill.Quantity, order.OrderNo, null, fill.AssetFillingRecordRefId, 
                                    extra + fill.CustomerAssetId, fuelDetail.BOL,
                                        fill.MeterNumber, fill.BeginTotalizer, fill.EndTotalizer, fill.Compartment));
                            }
                            else
                            {
                                // A negative fill is a receive into the vehicle of its absolute
                                // value, e.g. -40 becomes a receipt of 40.
                                txns.Add(podHelpers.BuildInvTxn(InventoryTxn.TXN_TYPE_RECEIVE, fuelDetail.ItemRefId, null,
                                   vehicleInvRefId.Value, Math.Abs(fill.Quantity), order.OrderNo, null, fill.AssetFillingRecordRefId,
                                   extra + fill.CustomerAssetId, fuelDetail.BOL,
                                        fill.MeterNumber, fill.BeginTotalizer, fill.EndTotalizer, fill.Compartment));
                            }
                        }
                    }
                    else
                    {
                        // Qty must have a value here; pieces fall back to the quantity when PcsQty
                        // is null.
                        var qty = fuelDetail.Qty.Value;
                        var pcs = fuelDetail.PcsQty ?? qty;

                        //!!! PODNA4L-284 inventory transaction for delivery 
                        if (qty > 0)
                        {
                            // Positive quantity issues from the vehicle; the trip code stands in
                            // the reference field that fills use for the asset ID.
                            txns.Add(podHelpers.BuildInvTxn(InventoryTxn.TXN_TYPE_ISSUE, fuelDetail.ItemRefId, vehicleInvRefId.Value,
                                null, qty, order.OrderNo, pcs, fuelDetail.DetailRefId, 
                                trip.TripCode, fuelDetail.BOL, 
                                    null, null, null));
                        }
                        else if (qty < 0)
                        {
                            //!!! PODNA4L-284 inventory transaction for pickup 
                            txns.Add(podHelpers.BuildInvTxn(InventoryTxn.TXN_TYPE_RECEIVE, fuelDetail.ItemRefId, null, 
                                vehicleInvRefId.Value, Math.Abs(qty), order.OrderNo, Math.Abs(pcs), fuelDetail.DetailRefId,
                                trip.TripCode, fuelDetail.BOL, 
                                    null, null, null));
                        }
                    }
                }
            }

            return txns;
        }

        /// <summary>
        /// Stamps the departure, backfills a missing arrival, writes non-delivery and backorder
        /// event messages, records the finish location on the order and writes the depart audit
        /// entry. It changes the order in memory only; CompleteOrder saves it.
        /// </summary>
        public async Task RecordOrderComplete(Order order)
        {
            await Task.Run(() =>
            {
                // mark as completed via the SolneRenMsg.COMPLETE_ORDER enum
                order.Rtd = DateTime.Now.ToLocalTime();
                // When arrival is missing it is set to the ETA if that is earlier than departure,
                // otherwise one minute before departure. Example: departure 9:30 with ETA 8:00
                // gives 8:00; with ETA 10:00 gives 9:29.
                if (!order.Rta.HasValue)
                {
                    // should never happen
                    if (order.Eta.HasValue && order.Rtd.HasValue && order.Eta.Value < order.Rtd.Value)
                    {
                        order.Rta = order.Eta.Value;
                    }
                    else
                    {
                        order.Rta = order.Rtd.Value.AddMinutes(-1);
                    }
                }

                foreach (var detail in order.OrderDetails)
                {
                    if (!string.IsNullOrEmpty(detail.NonDeliveryReason))
                    {
                        string message = null;
                        // For non-bulk units the wording depends on the shortfall after
                        // backorders. Example: ordered 10, delivered 6, backordered 2 gives diff 2
                        // and "under-delivered"; delivered 8, backordered 2 gives diff 0 and "not
                        // delivered". Absolute values keep pickups with negative quantities
                        // comparable.
                        if (!database.IsBulkItem(detail.Uom))
                        {
                            var delusg = Math.Abs(detail.ResolvedDeliveredQuantity.GetValueOrDefault(0.0));
                            var diff = Math.Abs(detail.ResolvedOrderedQuanity) - (delusg + Math.Abs(detail.BackorderQuantity));
                            var underdelivery = "not delivered";
                            if (diff > 0)
                            {
                                underdelivery = "under-delivered";
                            }
                            message = $"line '{detail.LineNum}' for product '{detail.ItemID}' {underdelivery}: {detail.NonDeliveryReason}";
                        }
                        else
                        {
                            // Bulk units always use the "not delivered" wording.
                            message = $"line '{detail.LineNum}' for product '{detail.ItemID}' not delivered: {detail.NonDeliveryReason}";
                        }
                        podHelpers.CreateEventMessage(AppConstants.g_ORDER_ITEM_NOT_DELIVERED_EVENT_CODE,
                            message, DateTime.Now, DateTime.Now, detail.OrderRefId, detail.DetailRefId);
                    }

                    // A line can get both a non-delivery and a backorder message.
                    if (!string.IsNullOrEmpty(detail.BackorderReason))
                    {
                        var message = $"line '{detail.LineNum}' for product '{detail.ItemID}' backordered: {detail.BackorderReason}";
                        podHelpers.CreateEventMessage(AppConstants.g_ORDER_ITEM_BACKORDERED_EVENT_CODE,
                            message, DateTime.Now, DateTime.Now, detail.OrderRefId, detail.DetailRefId);
                    }
                }

                // Same fallback as StartOrder: on failure or disabled location, a default Position
                // is used and then copied onto the order.
                Position position = new Position();
                if (gpsManager.IsGeolocationEnabled)
                {
                    try
                    {
                        position = gpsManager.GetLastKnownLocation();

                        gpsManager.CreateGpsEvent(position, "ORDER-FINISH", null, "FuelOrderEntity", order.OrderRefId);
                    }
                    catch (Exception ex)
                    {
                        position = new Position { };
                        database.SaveLog(string.Format($"Unable to get location: {ex}"), Log.LogLevel.ERROR);
                    }
                }
                else
                {
                    database.SaveLog("Location services are not enabled", Log.LogLevel.ERROR);
                }

                order.Latitude = position.Latitude;
                order.Longitude = position.Longitude;

                // create audit entry
                database.CreateAuditRecord(
                    String.Format($"ORDER-DEPART|{order.OrderNo}|{order.Rta:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{order.Rtd:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{position.Latitude:f5}|{position.Longitude:f5}|{order.ExternalID}"),
                    "DELIVERY_TRACKING",
                    Audit.LogLevel.INFO,
                    order.OrderRefId,
                    "Order"
                );
            });
        }

        /// <summary>
        /// Assigns bills of lading to bulk lines that have none, consuming the open BOL quantities
        /// in fill-start order and splitting a fill when one BOL runs out. Only bulk lines on
        /// non-transport assets with fill records and a non-negative ordered quantity are split;
        /// other lines without a BOL are left alone. Totals are then recalculated for every line
        /// with fills and the order is returned fresh from the database.
        /// </summary>
        public Order AutoSplitOrderDetails(Order order)
        {
            var trip = database.GetTrip();

            // The asset's transport flag is used when the asset row exists; otherwise a TRANSPORT
            // tag on the active asset decides.
            var isTransport = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId)?.IsTransport ?? database.IsTagDefinedFor(trip?.ActiveTripAssetRefId ?? Guid.Empty, "TRANSPORT");

            // Collects the detail lines produced by splits; it is not read again in this method.
            var updatedDetails = new List<OrderDetail>();
            foreach (var d in order.OrderDetails.Where(d => String.IsNullOrEmpty(d.BOL)))
            {
                // det tracks the line that fills currently belong to; it moves to the newest split
                // line after each split.
                var det = d;

                if (database.IsBulkItem(d.Uom) && !isTransport && d.AssetFillingRecords.Any() && d.ResolvedOrderedQuanity >= 0)
                {
                    // get a list of all of the BOLS for the item except those 
                    // for asset-fill items and those that are 0 qty
                    var bols = database.GetBolNumbers(d.ItemRefId, true).Where(b => b.Quantity > 0).ToList();

                    if (bols.Any())
                    {
                        // for each filling record: if the BOL-Qty >= Fill Qty, write bol, inc total, save det, else rotate to next BOL until BOL-Qty >= to then write bol, write total, write det
                        var currentBol = bols.FirstOrDefault();
                        // Example: BOL A has 1000 and the fill is 400, so the first branch applies
                        // and A keeps 600. If A had 300 instead, the fill is cut to 300, A is
                        // cleared and the remaining 200 goes to new split lines.
                        foreach (var fill in d.AssetFillingRecords.OrderBy(f => f.StartTime))
                        {
                            //!!! PODNA4L-83 bugfix - update the order detail ref id to be the detail on the order
                            if (det.DetailRefId != d.DetailRefId)
                            {
                                fill.OrderDetailRefId = det.DetailRefId;
                            }

                            fill.BolNumber = currentBol.BOLNumber;
                            database.SaveAssetFillRecord(fill, d.IsPickup);

                            // !!! PODNA4L-169 -- if the bol has exactly enough quantity we need to go to the next one
                            if (currentBol.Quantity > fill.Quantity)
                            {
                                d.BOL = currentBol.BOLNumber;
                                database.SaveOrderDetailInfo(d);

                                currentBol.Quantity -= fill.Quantity;
                                // The BOL's stored inventory is reduced by the fill quantity
                                // through a negative adjustment.
                                podHelpers.UpdateBolInventory(d.ItemRefId, currentBol.BOLNumber, fill.Quantity * -1);
                            }
                            else
                            {
                                var completedQuantity = currentBol.Quantity;
                                var remainingQuantityForSplit = fill.Quantity - completedQuantity;

                                fill.Quantity = completedQuantity;
                                // The end reading is recomputed from the shortened quantity, e.g.
                                // begin 5000 with 300 completed gives end 5300; split fills
                                // continue from there.
                                fill.EndTotalizer = fill.BeginTotalizer + completedQuantity;
                                if (String.IsNullOrEmpty(d.BOL))
                                {
                                    d.BOL = currentBol.BOLNumber;
                                    database.SaveOrderDetailInfo(d);
                                }
                                database.SaveAssetFillRecord(fill, d.IsPickup);

                                currentBol.Quantity = 0.0;
                                podHelpers.ClearBolInventory(d.ItemRefId, currentBol.BOLNumber);

                                // The fill's customer asset details are copied onto the asset
                                // passed to the split helper so new fill records describe the same
                                // asset.
                                var asset = database.GetTable<Asset>().SingleOrDefault(a => a.AssetRefId == fill.AssetRefId);
                                asset.AssetID = fill.CustomerAssetId;
                                asset.TagID = fill.UnitNumber;
                                asset.Description = fill.AssetDescription;

                                // The remaining quantity is handed to the helper with the full BOL
                                // list, which creates new detail lines and their fill records.
                                var newDetails = podHelpers.AutoSplitBOLs(d, Convert.ToDecimal(remainingQuantityForSplit),
                                    null, "NOBOL", bols, asset,
                                    fill.IsDropSale, fill.StartTime, fill.EndTime, fill.IsManual, fill.MeterNumber, fill.MeterSaleNumber, fill.UnitNumber, fill.WasScanned);

                                // quantity to assign
                                var currentTot = fill.EndTotalizer;
                                // Totalizer readings are chained across the new fills so they
                                // continue where the shortened fill ended, e.g. 5300 then
                                // 5300+120=5420.
                                foreach (var f in newDetails.SelectMany(nd => nd.AssetFillingRecords))
                                {
                                    f.Compartment = fill.Compartment;
                                    f.BeginTotalizer = currentTot;
                                    f.EndTotalizer = f.BeginTotalizer + f.Quantity;
                                    database.SaveAssetFillRecord(f, d.IsPickup);

                                    currentTot = f.EndTotalizer;
                                }

                                // BOL quantities are reloaded because the split helper changes
                                // them; the reload is not filtered to positive quantities, so the
                                // next positive one is picked here.
                                bols = database.GetBolNumbers(d.ItemRefId, true);
                                // When no BOL has quantity left, a NOBOL placeholder is used;
                                // later fills smaller than its quantity take the first branch and
                                // draw it down instead of splitting again.
                                currentBol = bols.Where(b => b.Quantity > 0).FirstOrDefault() ??
                                    new BolViewModel { BOLNumber = "NOBOL", ItemRefId = d.ItemRefId, Quantity = 99999999, OpenDate = DateTime.Now };

                                if (newDetails.Any())
                                {
                                    det = newDetails.Last();
                                }

                                updatedDetails.AddRange(newDetails);
                            }
                        }
                    }
                    else
                    {
                        // there aren't any more bols in order for this product.  the driver likely defined new CBOLs
                        d.BOL = "NOBOL";
                    }

                    // one-last-update to detail
                    d.AssetFillingRecords = database.GetAssetFills(d.DetailRefId);

                    // Delivered quantity becomes the sum of the line's remaining fills, while net
                    // quantity, prices and tax are calculated from Qty.
                    d.ResolvedDeliveredQuantity = d.AssetFillingRecords.Sum(f => f.Quantity);
                    d.NetQty = d.Qty;
                    d.ItemTotalPrice = d.CalculateItemTotal(d.Qty.GetValueOrDefault());
                    d.ItemTotalTax = d.CalculateTax(d.Qty.GetValueOrDefault());
                    d.ItemTotal = d.CalculateItemTotal(d.Qty.GetValueOrDefault());

                    database.SaveOrderDetail(d);
                }
            }

            // The order is re-read because split lines were added in the database and are not in
            // the passed-in instance.
            order = database.GetOrder(order.OrderRefId);

            order.OrderDetails.ForEach(d =>
            {
                // Recalculation covers every line with fills, including split lines and lines that
                // already had a BOL.
                if (d.AssetFillingRecords.Any())
                {
                    d.ResolvedDeliveredQuantity = d.AssetFillingRecords.Sum(f => f.Quantity);
                    d.NetQty = d.Qty;
                    d.ItemTotalPrice = d.CalculateItemTotal(d.Qty.GetValueOrDefault());
                    d.ItemTotalTax = d.CalculateTax(d.Qty.GetValueOrDefault());
                    d.ItemTotal = d.CalculateItemTotal(d.Qty.GetValueOrDefault());

                    database.SaveOrderDetail(d);
                }
            });
            return database.GetOrder(order.OrderRefId);
        }

        /// <summary>
        /// Decides whether the driver may start this stop, checking in turn the geofence, other
        /// started stops, out-of-route sequence with optional PIN and reason, and inventory
        /// shortages. Each check can show a prompt and return false; true means all checks passed
        /// or were confirmed. A loading dialog stays up during the checks and is disposed when the
        /// method leaves.
        /// </summary>
        public async Task<bool> CanStartStop(Order order, DateTime earliestEta)
        {
            var geofenceResult = await TestGeoFenceForOrder(order);
            if (!geofenceResult.Ok)
            {
                instrumentation.Info("geofence violation; stop selection cancelled", "MOBILE");
                return false;
            }

            var progressDialog = userDialogs.Loading($"{AppResources.OrderManager_CanStartStop_LoadingText}...");
            using (progressDialog)
            {
                var trip = database.GetTrip();
                // Despite the variable name, this is the preference that allows several orders to
                // be started at once.
                var anyBlockingStopsStarted = database.GetPreferenceValue<bool>(AppConstants.g_CAN_START_MULTIPLE_ORDERS_PREFERENCE_KEY, AppConstants.g_CAN_START_MULTIPLE_ORDERS_DEFAULT_VALUE);
                if (podHelpers.AreAnyOtherStopsStartedButNotFinished(order))
                {
                    // If another stop is in progress for the same customer, the stop is allowed
                    // immediately and the out-of-route and inventory checks are skipped.
                    if (database.GetOrders().Any(o => o.Status == OrderStatuses.Started && o.CustomerRefId == order.CustomerRefId))
                    {
                        return true;
                    }
                    else if (anyBlockingStopsStarted)
                    {
                        // ignore and continue, allowed preference is set
                    }
                    else
                    {
                        await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_OtherStopStartedAlertText, AppResources.StopManager_CanStartStop_OtherStopStartedAlertTitle);
                        return false;
                    }
                }

                var doIt = false;

                var oosRequiresPin = podHelpers.OutOfRouteAuthIsRequired(settings.UserRefId);
                // A missing ETA counts as DateTime.MinValue, which is never later than an earliest
                // ETA, so such stops are never out of route.
                if (IsStopOutOfRoute(order.Eta.GetValueOrDefault(DateTime.MinValue), earliestEta))
                {
                    doIt = true;

                    // Always lets the stop start without a PIN, Never blocks it with an alert, and
                    // WhenOutOfSequence requires a reset PIN checked for the out-of-route purpose.
                    switch (oosRequiresPin)
                    {
                        case TriStateSettingsPreferences.Always:
                            doIt = true;
                            break;

                        case TriStateSettingsPreferences.Never:
                            doIt = false;
                            await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_OutOfRouteAlertText,
                                AppResources.StopManager_CanStartStop_OutOfRouteAlertTitle);
                            break;

                        case TriStateSettingsPreferences.WhenOutOfSequence:
                            doIt = false;

                            var result1 = await userPrompts.PromptAsync(
                                AppResources.StopManager_CanStartStop_OutOfRoutePromptText,
                                AppResources.Global_EnterPIN,
                                AppResources.StopManager_CanStartStop_GoOutOfRouteButtonText,
                                AppResources.Global_Cancel,
                                AppResources.Global_PinNumber);

                            if (result1.Ok)
                            {
                                // Text is trimmed before checking; an empty entry is treated as
                                // invalid without calling the validator.
                                var text = result1.Text.Trim();
                                var pinProgress = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...");
                                using (pinProgress)
                                {
                                    if (!string.IsNullOrEmpty(text) &&
                                        await podHelpers.IsResetPINValid(text, "outofroute"))
                                    {
                                        doIt = true;
                                    }
                                    else
                                    {
                                        // The loading dialog is hidden before the invalid PIN
                                        // alert so the alert is not covered.
                                        pinProgress.Hide();
                                        await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_InvalidPIN,
                                            AppResources.Global_InvalidPIN);
                                    }
                                }
                            }
                            break;

                    }

                    if (doIt)
                    {
                        if (podHelpers.ShouldCaptureOutOfRouteReason())
                        {
                            // The loop ends only when the driver confirms with a non-blank reason;
                            // Cancel or a blank answer shows the prompt again. Each accepted
                            // reason is sent as an OUT_OF_ROUTE event for the trip and order.
                            while (true)
                            {
                                var result = await userPrompts.PromptAsync(
                                    AppResources.StopManager_CanStartStop_OutOfRouteReasonPromptText,
                                    AppResources.Global_EnterReason, AppResources.Global_Ok, AppResources.Global_Cancel,
                                    AppResources.Global_Reason);

                                if (result.Ok && !string.IsNullOrWhiteSpace(result.Text))
                                {
                                    var msg = "Order " + order.OrderNo + " on trip " + trip.TripCode +
                                              " was started out of sequence because '" + result.Text.Trim() + "'";
                                    podHelpers.CreateEventMessage("OUT_OF_ROUTE", msg, DateTime.Now, DateTime.Now,
                                        order.TripRefId, order.OrderRefId);
                                }

                                if (result.Ok && !string.IsNullOrWhiteSpace(result.Text))
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                // The shortage check runs only when enabled for the active trip asset.
                if (podHelpers.ShouldWarnOnInsufficientInventory(trip.ActiveTripAssetRefId))
                {
                    // !!! PODNA4L-329 check for issuable inventory being less than 0
                    var shortItems = podHelpers
                        .GetInventoryReportContext(false)
                        .Items
                        .Where(i => i.OverShort < 0);

                    if (shortItems.Any())
                    {
                        var shortItemNames = new List<string>();

                        foreach (var y in shortItems)
                        {
                            // Shortage as a percent of quantity on route, e.g. OverShort -50 with
                            // 1000 on route gives 5. Non-bulk items are always considered; bulk
                            // items only above the tolerance preference.
                            var percent = Math.Abs((y.OverShort / y.QtyOnRoute) * 100);
                            var isBulk = database.IsBulkItem(y.UOM);
                            var percentTolerance = (float)database.GetPreferenceValue<float>(AppConstants.g_INSUFFICIENT_PRODUCT_WARNING_VARIANCE_PREFERENCE_KEY,
                                AppConstants.g_INSUFFICIENT_PRODUCT_WARNING_VARIANCE_DEFAULT_VALUE);
                            if (!isBulk || (isBulk && percent > percentTolerance))
                            {
                                // An item is listed only if this order is among the orders the
                                // helper expects to be short for the on-hand quantity.
                                var shortOrders = podHelpers.GetOrdersThatWillBeShort(y.ItemRefId, y.QtyOH);
                                if (shortOrders.Contains(order.OrderNo))
                                {
                                    shortItemNames.Add(y.ItemDescription);
                                }
                            }
                        }

                        if (shortItemNames.Any())
                        {
                            // The short item names are joined into one phrase with the localized
                            // "or" and the driver must confirm delivering anyway.
                            var confirmResult = await userDialogs.ConfirmAsync(
                                string.Format(AppResources.StopManager_CanStartStop_InsufficientInventoryConfirmTextFormat.UnescapeFormattingCharacters(),
                                    shortItemNames.Humanize(AppResources.Global_Or),
                                    order.OrderNo,
                                    order.CustName),
                                AppResources.StopListPage_ShortItemAlertMessageTitle,
                                AppResources.Global_Yes,AppResources.Global_No);
                            if (!confirmResult)
                            {
                                return false;
                            }

                            // A confirmed shortage is audited as a driver response on the order.
                            database.CreateAuditRecord(
                                $"Driver said 'Yes' when asked if he should deliver '{shortItemNames.Humanize("or")}' on order '{order.OrderNo}' despite not having enough product",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                Audit.LogLevel.INFO,
                                order.OrderRefId,
                                "Order");
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Out of route means this stop's time is later than the earliest open stop's time.
        /// Example: ETA 10:00 against earliest 9:00 gives true; equal times give false. A MinValue
        /// earliest date means there is nothing to compare against.
        /// </summary>
        bool IsStopOutOfRoute(DateTime stopStartTime, DateTime firstOpenStopDate)
        {

            if (firstOpenStopDate == DateTime.MinValue)
            {
                return false;
            }

            return stopStartTime > firstOpenStopDate;
        }

        /// <summary>
        /// Checks the driver's last known location against the customer's geofence before filling
        /// an asset identified by barcode. The result is OK when the test is turned off, no
        /// geofence can be built, location is unavailable or empty, or the driver is inside;
        /// otherwise the preference decides between blocking and asking.
        /// </summary>
        public async Task<GeoFenceTestResult> TestGeoFenceForAssetFill(Order order, string barcode, bool showWarning = true)
        {
            var ok = true;
            var warned = false;

            // null = no geofence wanted
            if (order != null)
            {
                var shouldTestGeoFence = podHelpers.ShouldTestGeoFence(order.CustomerRefId);
                if (shouldTestGeoFence == TriStateSettingsPreferences.Never)
                {
                    ok = true;
                }
                else
                {
                    var allowedGeoFence = podHelpers.BuildGeofence(order.CustomerLatitude, order.CustomerLongitude, order.Radius);
                    if (allowedGeoFence != null)
                    {
                        if (gpsManager.IsGeolocationEnabled)
                        {
                            var position = gpsManager.GetLastKnownLocation();
                            var distanceFt = 0.0;
                            // distanceFt is filled in by the geofence test and reported in feet in
                            // the audit record and GPS event.
                            if (position != null && !position.IsEmpty() && !position.IsPositionWithinGeofence(allowedGeoFence, ref distanceFt))
                            {
                                var msg = $"There was a geofence violation for asset with barcode '{barcode}' on order '{order.OrderNo}'. (Driver position={position.Latitude:F5},{position.Longitude:F5}; Distance={distanceFt:N0}ft)";
                                database.CreateAuditRecord(msg, "MOBILE", Audit.LogLevel.WARNING, order.OrderRefId, "Order");
                                gpsManager.CreateGpsEvent(position, "GEOFENCE", "ASSET-FILL", "FuelOrderEntity", order.OrderRefId, $"Barcode={barcode};Distance={distanceFt:N0}ft");

                                switch (shouldTestGeoFence)
                                {
                                    // WhenOutOfSequence blocks the fill after an alert; the driver
                                    // cannot override it here.
                                    case TriStateSettingsPreferences.WhenOutOfSequence:
                                        await userPrompts.AlertAsync(AppResources.OrderManager_CanFillAsset_GeofenceErrorAlertText, AppResources.StopManager_CanStartStop_GeofenceErrorAlertTitle);
                                        ok = false;
                                        warned = true;
                                        break;

                                    // Always asks the driver when showWarning is set; the warning
                                    // counter is increased and saved whatever the answer. With
                                    // showWarning false the fill is allowed without asking.
                                    case TriStateSettingsPreferences.Always:
                                        warned = true;
                                        if (showWarning)
                                        {
                                            var wasOk = await userPrompts.ConfirmAsync(AppResources.OrderManager_CanFillAsset_GeofenceWarningConfirmText,
                                                AppResources.Global_GeofenceViolation,
                                                AppResources.Global_Yes,
                                                AppResources.Global_No);

                                            database.CreateAuditRecord(
                                                $"Driver answered '{(wasOk ? "Yes" : "No")}' when asked to whether to proceed with a unit fill for barcode '{barcode}' outside the geofence for '{order.CustName}' (acct no. {order.CustAccountNo})",
                                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                                Audit.LogLevel.INFO,
                                                order.OrderRefId,
                                                "Order");

                                            order.GeofenceWarnings++;
                                            database.SaveOrderHeader(order);
                                            ok = wasOk;
                                        }
                                        else
                                        {
                                            ok = true;
                                        }

                                        // if user acknowledged geofence violation with order, send a geofence violation event
                                        if (ok)
                                        {
                                            podHelpers.CreateEventMessage("GEOFENCE",
                                                $"There was a geofence violation for asset with barcode '{barcode}' on order '{order.OrderNo}'. " +
                                                    $"The driver has been warned about the discrepancy and proceeded to fill the asset. (Driver position={position.Latitude:F5},{position.Longitude:F5}; Distance={distanceFt:N0}ft)",
                                                DateTime.Now, DateTime.Now, order.OrderRefId);
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Disabled location services are logged as an error but do not block
                            // the fill.
                            instrumentation.Error("Location Services are not enabled", null, "MOBILE", order.OrderRefId, "Order");
                        }
                    }
                }
            }

            return new GeoFenceTestResult
            {
                Ok = ok,
                WasWarned = warned
            };
        }

        /// <summary>
        /// Same geofence decision as the asset-fill check, used by CanStartStop before starting a
        /// stop, with a loading dialog shown while the location is checked.
        /// </summary>
        async Task<GeoFenceTestResult> TestGeoFenceForOrder(Order order)
        {
            var ok = true;
            var warned = false;

            // null/undefined = no geofence wanted
            if (order != null)
            {
                // if not configured, return
                using (var progressDialog = userDialogs.Loading($"{AppResources.StopManager_CanStartStop_CheckingLocationLoadingMessage}..."))
                {
                    var shouldTestGeoFence = podHelpers.ShouldTestGeoFence(order.CustomerRefId);
                    if (shouldTestGeoFence == TriStateSettingsPreferences.Never)
                    {
                        ok = true;
                    }
                    else
                    {
                        var allowedGeoFence = podHelpers.BuildGeofence(order.CustomerLatitude, order.CustomerLongitude, order.Radius);
                        if (allowedGeoFence != null)
                        {
                            if (gpsManager.IsGeolocationEnabled)
                            {
                                var position = gpsManager.GetLastKnownLocation();
                                var distanceFt = 0.0;
                                if (position != null && !position.IsEmpty() && !position.IsPositionWithinGeofence(allowedGeoFence, ref distanceFt))
                                {
                                    gpsManager.CreateGpsEvent(position, "GEOFENCE", "ORDER-START", "FuelOrderEntity", order.OrderRefId, $"Distance={distanceFt:N0}ft");
                                    
                                    var msg = $"There was a geofence violation on order '{order.OrderNo}. (Driver position={position.Latitude:F5},{position.Longitude:F5}; Distance={distanceFt:N0}ft)";
                                    database.CreateAuditRecord(msg, "MOBILE", Audit.LogLevel.WARNING, order.OrderRefId, "Order");

                                    switch (shouldTestGeoFence)
                                    {
                                        case TriStateSettingsPreferences.WhenOutOfSequence:
                                            // The loading dialog is hidden before each prompt so
                                            // the prompt is visible.
                                            progressDialog.Hide();
                                            await userPrompts.AlertAsync(AppResources.OrderManager_CanStartStop_GeofenceErrorAlertText, AppResources.StopManager_CanStartStop_GeofenceErrorAlertTitle);
                                            ok = false;
                                            warned = true;
                                            break;

                                        case TriStateSettingsPreferences.Always:
                                            warned = true;
                                            progressDialog.Hide();
                                            var wasOk = await userPrompts.ConfirmAsync(AppResources.OrderManager_CanStartStop_GeofenceWarningConfirmText,
                                                AppResources.StopManager_CanStartStop_GeofenceErrorAlertTitle,
                                                AppResources.Global_Yes,
                                                AppResources.Global_No);

                                            database.CreateAuditRecord(
                                                $"Driver answered '{(wasOk ? "Yes" : "No")}' when asked to whether to proceed with starting an order outside the geofence for '{order.CustName}' (acct no. {order.CustAccountNo}",
                                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                                Audit.LogLevel.INFO,
                                                order.OrderRefId,
                                                "Order");

                                            // Unlike the asset-fill check, the warning counter and
                                            // GEOFENCE event are recorded only when the driver
                                            // answers yes.
                                            if (wasOk)
                                            {
                                                order.GeofenceWarnings++;
                                                database.SaveOrderHeader(order);

                                                // if user acknowledged geofence violation w/ order start, send a geofence violation event
                                                podHelpers.CreateEventMessage("GEOFENCE",
                                                    $"There was a geofence violation on order '{order.OrderNo}. The driver has been warned about the discrepancy and proceeded with the delivery. (Driver position={position.Latitude:F5},{position.Longitude:F5}; Distance={distanceFt:N0}ft)",
                                                    DateTime.Now, DateTime.Now, order.OrderRefId);
                                            }

                                            ok = wasOk;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                instrumentation.Error("Location Services are not enabled", null, "MOBILE", order.OrderRefId, "Order");
                            }
                        }
                    }
                }
            }

            return new GeoFenceTestResult
            {
                Ok = ok,
                WasWarned = warned
            };
        }
        /// <summary>
        /// Marks every non-bulk, undelivered line as delivered in full, gives it the first
        /// available BOL for its item, audits and saves it, and optionally updates compartment
        /// inventory. Lines are processed one at a time, so a compartment prompt for one line
        /// finishes before the next line starts. The same list is returned with its items changed.
        /// </summary>
        public async Task<List<OrderDetail>> DeliverAsOrdered(List<OrderDetail> details, bool requireCompartment)
        {
            foreach (var d in details.Where(d => !d.IsBulk && !d.IsDelivered))
            {
                var orderNo = database.GetOrder(d.OrderRefId)?.OrderNo;

                var bols = database.GetBolNumbers(d.ItemRefId, false);
                if (bols.Any())
                {
                    // The BOL is only set when the item has BOLs; otherwise the line keeps its
                    // current value.
                    d.BOL = bols.FirstOrDefault()?.BOLNumber;
                }

                // Delivered is set to the resolved ordered quantity, e.g. ordered 12 gives
                // delivered 12.
                d.ResolvedDeliveredQuantity = d.ResolvedOrderedQuanity;
                d.IsDelivered = true;
                database.CreateAuditRecord($"{d.ResolvedDeliveredQuantity}{d.Uom} delivered on line '{d.LineNum}' for product '{d.ItemID}' in order '{orderNo}'",
                        AppConstants.g_AUDITTYPE_MOBILE,
                        Audit.LogLevel.INFO,
                        d.DetailRefId,
                        "OrderDetail");
                database.SaveOrderDetail(d);

                if (requireCompartment)
                {
                   await UpdateCompartmentInventoryForOrderDetail(d, d.ResolvedDeliveredQuantity.GetValueOrDefault());
                }
            }
            return details;
        }

        public string ValidateForCompletion(Guid orderRefId)
        {
            // Delegates to the order validator through its IStopValidator interface; the cast
            // throws InvalidCastException if the validator does not implement it.
            return ((IStopValidator)orderValidator).ValidateForCompletion(orderRefId);
        }

        public string ValidateForRejection(Guid orderRefId)
        {
            return ((IStopValidator)orderValidator).ValidateForRejection(orderRefId);
        }

        /// <summary>
        /// Deducts the line's delivered quantity from the compartment chosen for it. Nothing
        /// happens when the delivered quantity is null. The amount used is the delivered quantity
        /// rounded to two places and negated, e.g. 10.004 becomes -10.0; the qtyToUpdate argument
        /// is not used in that calculation.
        /// </summary>
        public async Task UpdateCompartmentInventoryForOrderDetail(OrderDetail detail, double qtyToUpdate)
        {
            if (detail.ResolvedDeliveredQuantity.HasValue)
            {
                // The compartment may be null if the driver cancelled or declined the Other
                // choice, and the update is still made with that value.
                var compartmentNumber = await GetCompartmentNumber(detail, BuildCompartmentList(detail));
                podHelpers.UpdateCompartmentInventory(detail.ItemRefId, compartmentNumber, Math.Round(detail.ResolvedDeliveredQuantity.Value, 2) * -1, detail.DetailRefId, "OrderDetail");
            }
        }

        /// <summary>
        /// The detail argument is not used; all compartments are returned and GetCompartmentNumber
        /// filters them.
        /// </summary>
        private List<CompartmentViewModel> BuildCompartmentList(OrderDetail detail)
        {
            return database.GetCompartments();
        }

        /// <summary>
        /// Picks the compartment for a line: with exactly one compartment holding the item in stock
        /// it is returned without asking; otherwise the driver chooses from those compartments plus
        /// an Other entry. Returns null when the sheet is cancelled or Other is not confirmed.
        /// </summary>
        protected async Task<string> GetCompartmentNumber(OrderDetail detail, List<CompartmentViewModel> allCompartments)
        {
            string compartment = null;

            // determine which compartment
            var those = allCompartments.Where(c => c.ItemRefId == detail.ItemRefId && c.Quantity > 0).ToList();
            if (those.Count == 1)
            {
                return those.First().Compartment;
            }
            else
            {
                // The Other entry is always offered, so with no stocked compartments the sheet
                // still has one choice besides Cancel.
                those.Add(new CompartmentViewModel { Compartment = AppResources.Global_Other, ItemRefId = detail.ItemRefId, Quantity = 1000000 });

                var compartmentSelection = await userDialogs.ActionSheetAsync(AppResources.MainPage_T2T_AssignCompartmentActionSheetText,
                            AppResources.Global_Cancel, null,
                            buttons: those.Select(c => c.Compartment).ToArray());

                // guard against action sheet being closed without making a compartment selection
                if (compartmentSelection != AppResources.Global_Cancel)
                {
                    // PODNA4L-354 throw warning when the user clicks "Other" for the compartment value
                    if (compartmentSelection == AppResources.Global_Other)
                    {
                        // Choosing Other asks for confirmation; if confirmed, a
                        // MISSING_COMPARTMENT event is sent and the localized Other text is
                        // returned as the compartment.
                        if (await userPrompts.ConfirmAsync(AppResources.Global_OtherPromptText,
                            AppResources.InvMgmtOpsPage_MissingCompartment,
                            AppResources.Global_Yes,
                            AppResources.Global_No))
                        {
                            var orderNo =
                                database.GetOrderNumberForOrderDetail(
                                    detail
                                        .DetailRefId);

                            podHelpers.CreateEventMessage("MISSING_COMPARTMENT",
                                "Compartment for item " + detail.ItemDesc + " on order " + orderNo + " not listed",
                                DateTime.Now, DateTime.Now, detail.OrderRefId);
                        }
                        else
                        {
                            return null;
                        }
                    }

                    compartment = compartmentSelection;
                }
            }

            return compartment;
        }
    }
}
