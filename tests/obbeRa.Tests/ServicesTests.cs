/*
 * Exercises the app's services against a real DeliveryDb in a temporary SQLite file that holds one
 * truck inventory location and one trip. PODHelpers and FlushInventoryManager move quantities
 * between on-hand, compartment and BOL inventory and queue audit and snapshot messages.
 * OrderManager rebuilds line taxes from stored rows when pricing calls fail. SyncManager is driven
 * through DispatchProxy-based fakes to show that a background pass defers to a manual sync.
 * SyncWorker posts queued messages to a local server started by its base class. The constructor
 * overwrites shared login settings that Dispose writes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using bulkDelivery.Data;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using obbeRa.Host;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services;
using obbeRa.Services.InventoryManagement;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Orders;
using Prism.Events;
using SQLite.Net;
using SQLite.Net.Interop;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The app's services (PODHelpers, the inventory managers) on a DeliveryDb in a temp folder; the
    /// connection is static, so these run with the DeliveryDb tests, one at a time.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// Each test creates its own item, location and trip ids, so inventory and message rows are
        /// told apart by id.
        /// </summary>
        readonly Guid item = Guid.NewGuid();
        readonly Guid truckLocation = Guid.NewGuid();
        readonly Guid tripRefId = Guid.NewGuid();
        readonly AppSettings settings = new AppSettings(new EventAggregator());
        /// <summary>
        /// Dispose writes these values back by position, so their order must match the order used
        /// there.
        /// </summary>
        readonly string[] savedLogin;
        readonly DeliveryDb db;
        readonly PODHelpers podHelpers;

        public ServicesTests()
        {
            // Audits and snapshots are queued only for a signed-in user.
            savedLogin = new[] { settings.UserName, settings.Password, settings.CompanyCode, settings.LogLevel, settings.ServerURL };
            settings.UserName = "driver";
            settings.Password = "secret";
            settings.CompanyCode = "ACME";
            settings.LogLevel = "Info";
            var events = new EventAggregator();
            // The database gets its own event aggregator, which PODHelpers shares; the settings
            // object keeps a separate one.
            db = new DeliveryDb(new DeliveryDbTests.TempSQLite(), settings, events);
            db.InitTables();

            var truck = Guid.NewGuid();
            // The location's associated object is the trip's vehicle id, which ties the truck's
            // inventory location to the saved trip.
            db.BulkInsert(new List<InventoryLocation> { new InventoryLocation { InventoryLocationRefId = truckLocation, Name = "TRK-1", AssociatedObjectRefId = truck } }, true);
            db.SaveTripWithStops(new Trip { TripRefId = tripRefId, TripCode = "T-300", VehicleCode = "TRK-1", VehicleRefId = truck, ChangeStamp = DateTime.UtcNow });
            // PODHelpers and OrderValidator share this database, so every write they make is
            // visible to the assertions.
            podHelpers = new PODHelpers(db, null, new HostInstrumentation(db, settings), settings, new OrderValidator(db), null, events);
        }

        public void Dispose()
        {
            // ServerURL is restored as well, because the offline tax test points it at a closed
            // port.
            settings.UserName = savedLogin[0];
            settings.Password = savedLogin[1];
            settings.CompanyCode = savedLogin[2];
            settings.LogLevel = savedLogin[3];
            settings.ServerURL = savedLogin[4];
        }

        [Fact]
        public void Flushing_to_the_waste_tank_issues_from_the_truck_compartment_and_bol_and_queues_a_snapshot()
        {
            // Receiving 400 and seeding compartment 1 and BOL B-1 with 400 each makes the three
            // inventories start equal.
            db.ProcessInventoryTransactions(new List<InventoryTxn> { new InventoryTxn { InventoryTxnRefID = Guid.NewGuid(), TransType = InventoryTxn.TXN_TYPE_RECEIVE, ToLocRefID = truckLocation, ItemRefID = item, Qty = 400 } }, true);
            podHelpers.UpdateCompartmentInventory(item, "1", 400);
            podHelpers.UpdateBolInventory(item, "B-1", 400);
            var flush = new FlushInventoryManager(podHelpers, db, settings);

            // Flushing 150 to the waste tank location becomes an issue with no destination, and
            // each inventory drops from 400 to 250.
            var txn = flush.BuildTransaction(item, truckLocation, AppConstants.g_CUST_WASTE_TANK_INV_LOC, 150, "T-300", null, null, null, null, null, null);
            flush.ExecuteTransaction(txn, "1", null, "B-1");

            Assert.Equal(InventoryTxn.TXN_TYPE_ISSUE, txn.TransType);
            Assert.Null(txn.ToLocRefID);
            Assert.Equal(250, db.GetQuantityOnHandForProduct(item, truckLocation));
            Assert.Equal(250, db.GetCompartmentInventoriesForItem(item).Single().Quantity);
            Assert.Equal(250, db.GetBolInventoriesForItem(item).Single().Quantity);
            var queued = db.GetMessageQtoProcess();
            // The audit entry is tagged with a FLUSH prefix, and a separate inventory snapshot is
            // queued.
            Assert.Contains(queued, m => m.MsgType == "PostAudit" && m.MsgData.Contains("FLUSH:"));
            Assert.Contains(queued, m => m.MsgData.Contains(Msgs.PostInventorySnapshot));
        }

        [Fact]
        public void Clearing_a_compartment_draws_its_quantity_from_the_oldest_bols_first()
        {
            podHelpers.UpdateCompartmentInventory(item, "2", 600);
            // The older BOL holds 400 and the newer 500, against 600 in the compartment.
            podHelpers.UpdateBolInventory(item, "OLD", 400, DateTimeOffset.Now.AddDays(-2));
            podHelpers.UpdateBolInventory(item, "NEW", 500, DateTimeOffset.Now.AddDays(-1));

            // The compartment is named with a leading space, and it still matches compartment 2.
            podHelpers.ClearCompartmentInventory(item, " 2");

            Assert.Equal(0, db.GetCompartmentInventoriesForItem(item).Single().Quantity);
            // 600 drawn oldest first empties the older BOL (400 to 0) and takes the remaining 200
            // from the newer one (500 to 300).
            Assert.Equal(new[] { 0d, 300d }, db.GetBolInventoriesForItem(item).Select(b => b.Quantity));
        }

        [Fact]
        public async Task Offline_a_lines_taxes_are_rebuilt_from_its_stored_rows_each_by_its_method()
        {
            // Nothing listens on this port, so the pricing calls fail as they do with no connection.
            settings.ServerURL = "http://127.0.0.1:9";
            var order = new Order { OrderRefId = Guid.NewGuid(), TripRefId = tripRefId, OrderNo = "SO-9", CustName = "Customer", CustomerRefId = Guid.NewGuid(), Eta = DateTime.UtcNow };
            // 100 gallons at a price of 2 gives a line value of 200, which the value-based tax
            // builds on.
            var detail = new OrderDetail { DetailRefId = Guid.NewGuid(), OrderRefId = order.OrderRefId, ItemRefId = item, ItemID = "DSL", ItemDesc = "Diesel", Uom = "GAL", LineNum = 1, OrderQty = 100, ItemPrice = 2m, ResolvedDeliveredQuantity = 100 };
            order.OrderDetails.Add(detail);
            db.SaveOrder(order);
            db.AddTaxItem(new LineItemTax { DetailRefId = detail.DetailRefId, TaxType = "Per gallon", TaxRate = 0.18, Priority = 0, IsTaxable = true, CalculationMethod = LineItemTax.TaxCalculationMethods.QuantityBased });
            db.AddTaxItem(new LineItemTax { DetailRefId = detail.DetailRefId, TaxType = "Inspection", TaxAmount = 10, Priority = 1, IsTaxable = true, CalculationMethod = LineItemTax.TaxCalculationMethods.Flat });
            // The sales tax comes last by priority and is applied to the value plus the earlier
            // taxable amounts.
            db.AddTaxItem(new LineItemTax { DetailRefId = detail.DetailRefId, TaxType = "Sales", TaxRate = 0.05, Priority = 2, CalculationMethod = LineItemTax.TaxCalculationMethods.ValueBased });
            var instrumentation = new HostInstrumentation(db, settings);
            var api = new solneRenAPI(db, settings, instrumentation, new EventAggregator(), new HostPlatformSpecific());
            var manager = new OrderManager(db, api, new EventAggregator(), new OrderValidator(db), settings, null, podHelpers, null, null, instrumentation, null);

            var priced = await manager.GetOrderTaxesAndFees(order);

            // 100 x 0.18 = 18, then 10 as stored, then 0.05 x (200 + 18 + 10) = 11.4.
            var line = priced.OrderDetails.Single();
            // Doubles are compared to six decimal places so rounding in the sums does not fail the
            // test.
            Assert.Equal(39.4, line.ItemTotalTax.Value, 6);
            Assert.Equal(239.4, line.ItemTotal.Value, 6);
            // The failed server calls are reported through PricingError, even though the totals
            // were still rebuilt.
            Assert.True(priced.PricingError);
        }

        [Fact]
        public async Task The_background_sync_waits_for_a_manual_sync_under_way_rather_than_starting_a_second()
        {
            // Continuations run asynchronously, so releasing a task does not run the sync code
            // inline on the test thread.
            var backgroundConnected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var manualTransfers = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var toasted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            int connects = 0, transfers = 0;
            // The background pass is still asking for the network when the manual sync starts; the manual sync
            // then holds the state at Syncing while it fetches the transfers.
            var api = Fake<ISolneRenAPI>.With((name, args) => name != nameof(ISolneRenAPI.IsConnected) ? null
                : Interlocked.Increment(ref connects) == 1 ? backgroundConnected.Task : Task.FromResult(true));
            // Only the first transfer fetch, made by the manual sync, hangs. A second fetch would
            // raise the count above 1.
            var worker = Fake<ISyncWorker>.With((name, args) =>
                name == nameof(ISyncWorker.GetTruckToTruckTransfers) && Interlocked.Increment(ref transfers) == 1 ? manualTransfers.Task : null);
            var dialogs = Fake<IUserDialogs>.With((name, args) =>
            {
                if (name == nameof(IUserDialogs.Toast))
                    toasted.TrySetResult(true);
                return null;
            });
            // Sign-in always succeeds, so it never ends the manual sync early.
            var authentication = Fake<IAuthentication>.With((name, args) => Task.FromResult(Tuple.Create(true, "")));
            var sync = new SyncManager(worker, Fake<IDeliveryDb>.With((name, args) => null), Fake<IAppSettings>.With((name, args) => null),
                api, dialogs, Fake<IInstrumentation>.With((name, args) => null), new EventAggregator(), authentication);
            try
            {
                // Start is not awaited; the background pass runs on its own while the test steers
                // it through the pending tasks.
                _ = sync.Start();
                Assert.True(SpinWait.SpinUntil(() => connects == 1, 30000));
                var manual = sync.StartManualSync();
                Assert.True(SpinWait.SpinUntil(() => transfers == 1, 30000));

                // The background pass finds the state taken and reports no network.
                backgroundConnected.SetResult(true);
                await toasted.Task.WaitAsync(TimeSpan.FromSeconds(30));
                // The extra second gives a wrongly started second pass time to reach the transfer
                // fetch before the count is checked.
                await Task.Delay(1000);

                Assert.Equal(1, transfers);
                Assert.Equal(SyncState.Syncing, sync.State);
                // Releasing the transfer fetch lets the manual sync finish, so it can be awaited
                // before Stop.
                manualTransfers.SetResult(true);
                await manual.WaitAsync(TimeSpan.FromSeconds(30));
            }
            finally
            {
                // Stop runs even when an assertion fails, so no sync loop keeps running into other
                // tests.
                sync.Stop();
            }
        }
    }

    // An interface answered by a handler given each call's method name and arguments; a null answer gives the
    // return type's default, a finished task for a task.
    public class Fake<T> : DispatchProxy
    {
        /// <summary>
        /// One handler per proxy, set by With right after the proxy is created.
        /// </summary>
        Func<string, object[], object> answer;

        public static T With(Func<string, object[], object> answer)
        {
            // The proxy is created as T, so it is cast through object to reach its Fake<T> side
            // and store the handler.
            var fake = Create<T, Fake<T>>();
            ((Fake<T>)(object)fake).answer = answer;
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var type = method.ReturnType;
            // A non-null answer is returned as it is, so the handler must produce a value of the
            // method's return type.
            if (answer(method.Name, args) is object answered)
                return answered;
            if (type == typeof(Task))
                return Task.CompletedTask;
            // For a Task<TResult> return type, Task.FromResult is built by reflection around the
            // result type's default. For example, a Task<bool> method gets a finished task of
            // false.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()).Invoke(null, new[] { Default(type.GetGenericArguments()[0]) });
            return Default(type);
        }

        /// <summary>
        /// Value types get their zero value; void and reference types get null.
        /// </summary>
        static object Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    /// <summary>
    /// SyncWorker posting the queued messages to the server stand-in on a free loopback port, with the
    /// settings and database in a temp folder.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class SyncWorkerTests : ServerTestBase
    {
        SyncWorker worker;

        public override async Task InitializeAsync()
        {
            // The base class prepares the server, settings and database. A user is then signed in
            // because queued messages carry the login.
            await base.InitializeAsync();
            settings.UserName = "dmiller";
            settings.Password = "Tanker#42";
            settings.LogLevel = "Info";
            worker = new SyncWorker(api, db, new HostFileManager(), events, settings, instrumentation, null);
        }

        [Fact]
        public async Task Posted_messages_leave_the_queue_and_a_refused_one_stays_with_an_attempt()
        {
            // The audit record is queued as a message, alongside the hand-built event below.
            db.CreateAuditRecord("Pre-trip inspection done", "MOBILE", Audit.LogLevel.Info);
            var refused = solneRenMsg.CreatePODMessage(settings, Msgs.PostEvent);
            // An event with an empty event code is the message the server refuses.
            refused.messageData.Add("event", new Dictionary<string, object> { ["eventCode"] = "" });
            db.SaveMessageQ(new MessageQ { MsgType = Msgs.PostEvent, MsgData = JsonConvert.SerializeObject(new TransportMessage { msg = refused }) });

            // PostMessages reports false when any message fails, even though the audit posted.
            Assert.False(await worker.PostMessages());

            var queued = db.GetMessageQtoProcess();
            Assert.DoesNotContain(queued, m => m.MsgData.Contains("Pre-trip inspection done"));
            // The refused message stays queued with one recorded attempt, so a later pass retries
            // it.
            Assert.Equal(1, Assert.Single(queued, m => m.MsgType == Msgs.PostEvent).Attempts);
        }
    }
}
