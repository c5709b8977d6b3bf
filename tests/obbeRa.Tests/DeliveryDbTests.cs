/*
 * Tests DeliveryDb against a real SQLite file. Each test gets its own TempSQLite folder, points
 * OBBERA_DATA at it, fills AppSettings with a signed-in user and log level, and calls InitTables
 * before the test body runs. The tests then save trips, inventory, queued messages and logs, read
 * them back through the same DeliveryDb, and assert on ordering, in-place updates, purging and
 * filtering. Other tests' rows can still be seen through the shared connection, so several
 * assertions look only at the rows their own test wrote. NewTrip is also used by MainPageTests to
 * seed a trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using bulkDelivery.Data;
using obbeRa.Models.DataModel;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using Prism.Events;
using SQLite.Net;
using SQLite.Net.Interop;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other. MainPageTests
    /// and ServerTests join the same collection by name, so all three run one at a time over the
    /// process-wide database and settings folder.
    /// </summary>
    [CollectionDefinition(nameof(DeliveryDbTests), DisableParallelization = true)]
    public class DeliveryDbCollection
    {
    }

    /// <summary>
    /// DeliveryDb on a real SQLite file in a temp folder. Its connection is static, so these run
    /// alone.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class DeliveryDbTests : IDisposable
    {
        /// <summary>
        /// ISQLite that DeliveryDb asks for its connection. Each instance owns a folder named from
        /// a new GUID, so no two test instances open the same file.
        /// </summary>
        internal class TempSQLite : ISQLite
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "obbeRa-db-" + Guid.NewGuid().ToString("N"));

            /// <summary>
            /// The folder is created on each call rather than at construction, so an instance
            /// touches the disk only when a connection is asked for. ReadWrite with Create opens
            /// the file or makes it, and FullMutex puts SQLite in serialized mode for use from
            /// several threads.
            /// </summary>
            public SQLiteConnection GetConnection()
            {
                Directory.CreateDirectory(Folder);
                return new SQLiteConnection(null, Path.Combine(Folder, "solneRen.db3"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            }

            /// <summary>
            /// The backup is delegated to the connection's own backup method with a null argument.
            /// </summary>
            public string CreateDatabaseBackup(SQLiteConnection connection) => connection.CreateDatabaseBackup(null);
        }

        readonly TempSQLite sqlite = new TempSQLite();
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        readonly AppSettings settings = new AppSettings(new EventAggregator());
        readonly DeliveryDb db;

        public DeliveryDbTests()
        {
            // The settings are kept beside the database, apart from any other run's.
            Environment.SetEnvironmentVariable("OBBERA_DATA", sqlite.Folder);
            // Audits are queued only for a signed-in user.
            settings.UserName = "driver";
            settings.Password = "secret";
            settings.CompanyCode = "ACME";
            settings.LogLevel = "Info";
            // The credentials and log level above are set before DeliveryDb is built, so the
            // database starts out seeing a signed-in user at Info level.
            db = new DeliveryDb(sqlite, settings, new EventAggregator());
            db.InitTables();
        }

        /// <summary>
        /// Only the environment variable is restored here, so the next test in the process reads
        /// its settings from its own folder.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
        }

        /// <summary>
        /// Builds an unsaved trip graph: one order with two details and one load with one detail.
        /// Each child is given its parent's ref id by hand. The details are added with LineNum 2
        /// before LineNum 1, so a read that returns DEF first shows they come back in LineNum
        /// order, not insertion order.
        /// </summary>
        internal static Trip NewTrip(string customer)
        {
            var trip = new Trip { TripRefId = Guid.NewGuid(), TripCode = "T-100", VehicleCode = "TRUCK1", ChangeStamp = DateTime.UtcNow };
            var order = new Order { OrderRefId = Guid.NewGuid(), TripRefId = trip.TripRefId, OrderNo = "SO-1", CustName = customer, Eta = DateTime.UtcNow.AddHours(1) };
            order.OrderDetails.Add(new OrderDetail { DetailRefId = Guid.NewGuid(), OrderRefId = order.OrderRefId, ItemRefId = Guid.NewGuid(), ItemDesc = "Diesel", Uom = "GAL", LineNum = 2, OrderQty = 500 });
            order.OrderDetails.Add(new OrderDetail { DetailRefId = Guid.NewGuid(), OrderRefId = order.OrderRefId, ItemRefId = Guid.NewGuid(), ItemDesc = "DEF", Uom = "GAL", LineNum = 1, OrderQty = 20 });
            trip.Orders.Add(order);
            var load = new Load { LoadRefId = Guid.NewGuid(), TripRefId = trip.TripRefId, TicketId = "L-1" };
            load.LoadDetails.Add(new LoadDetail { DetailRefId = Guid.NewGuid(), LoadRefId = load.LoadRefId, ItemDesc = "Diesel", QtyToLoad = 500 });
            trip.Loads.Add(load);
            return trip;
        }

        [Fact]
        public void TablesAreCreatedOnceAndPassTheIntegrityCheck()
        {
            // The constructor already ran InitTables. Running it again and then finding exactly
            // one Session row shows a second init neither fails nor adds a session.
            db.InitTables();

            // "ok" is the result SQLite's integrity check reports for an undamaged file.
            Assert.Equal("ok", db.CheckDatabaseIntegrity());
            Assert.NotNull(db.GetSession());
            Assert.Single(db.GetTable<Session>());
        }

        [Fact]
        public void TripIsSavedWithItsOrdersAndDetailsAndReloadedFromTheServer()
        {
            var trip = NewTrip("First Customer");
            var order = trip.Orders[0];

            Assert.True(db.SaveTripWithStops(trip));

            Assert.Equal(trip.TripRefId, db.GetTrip().TripRefId);
            var saved = db.GetOrder(order.OrderRefId);
            Assert.Equal("First Customer", saved.CustName);
            Assert.Equal(new[] { "DEF", "Diesel" }, saved.OrderDetails.Select(d => d.ItemDesc));
            Assert.Single(db.GetLoadsWithDetails().Single().LoadDetails);

            // The server sends the trip again: the unstarted order is updated, not duplicated.
            var again = NewTrip("Renamed Customer");
            // Reusing the trip, order and detail parent ids makes the second save land on the same
            // rows. The details, though, carry fresh DetailRefIds from NewTrip.
            again.TripRefId = trip.TripRefId;
            again.Orders[0].OrderRefId = order.OrderRefId;
            again.Orders[0].TripRefId = trip.TripRefId;
            again.Orders[0].OrderDetails.ForEach(d => d.OrderRefId = order.OrderRefId);
            again.Loads.Clear();
            Assert.True(db.SaveTripWithStops(again));

            // Single() proves the order was not duplicated. A count of 2 details, not 4, shows the
            // resend's new details replaced the old ones. With Loads cleared, GetLoads comes back
            // empty, so loads missing from a resend are removed.
            Assert.Equal("Renamed Customer", db.GetOrders().Single().CustName);
            Assert.Equal(2, db.GetOrder(order.OrderRefId).OrderDetails.Count);
            Assert.Empty(db.GetLoads());
        }

        [Fact]
        public void BolAndCompartmentInventoryAreUpdatedInPlace()
        {
            var item = Guid.NewGuid();
            // B-2 is opened now and B-1 a day earlier, so the read below returns B-1 first. Here
            // the oldest open date and the lowest number happen to agree.
            db.UpdateBolInventory(new BolInventory { ItemRefId = item, BOLNumber = "B-2", Quantity = 100, OpenDate = DateTimeOffset.Now });
            db.UpdateBolInventory(new BolInventory { ItemRefId = item, BOLNumber = "B-1", Quantity = 50, OpenDate = DateTimeOffset.Now.AddDays(-1) });
            // Last() therefore picks B-2. Saving it with quantity 0 must update that row, since
            // both numbers are still listed, while GetBolNumbers with false returns only B-1, the
            // one still holding stock.
            var bol = db.GetBolInventoriesForItem(item).Last();
            bol.Quantity = 0;
            db.UpdateBolInventory(bol);

            Assert.Equal(new[] { "B-1", "B-2" }, db.GetBolInventoriesForItem(item).Select(b => b.BOLNumber));
            Assert.Equal(new[] { "B-1" }, db.GetBolNumbers(item, false).Select(b => b.BOLNumber));

            db.UpdateCompartmentInventory(new CompartmentInventory { ItemRefId = item, Compartment = "1", Quantity = 300 });
            // Single() after the second UpdateCompartmentInventory shows the change to 120.5
            // replaced the first row instead of adding one.
            var compartment = db.GetCompartmentInventoriesForItem(item).Single();
            compartment.Quantity = 120.5;
            db.UpdateCompartmentInventory(compartment);

            Assert.Equal(120.5, db.GetCompartmentInventoriesForItem(item).Single().Quantity);
            Assert.Equal(item, db.GetCompartments().Single().ItemRefId);
            db.ClearCompartments(item);
            Assert.Empty(db.GetCompartmentInventoriesForItem(item));
        }

        [Fact]
        public void IssuingMoreThanOnHandFloorsStockAtZeroAndQueuesANegativeInventoryAudit()
        {
            var item = Guid.NewGuid();
            var truck = Guid.NewGuid();
            var receive = new InventoryTxn { InventoryTxnRefID = Guid.NewGuid(), TransType = InventoryTxn.TXN_TYPE_RECEIVE, ToLocRefID = truck, ItemRefID = item, Qty = 30 };
            // Trace: receive 30, then issue 50 gives -20, which the test expects to be floored at
            // 0.
            var issue = new InventoryTxn { InventoryTxnRefID = Guid.NewGuid(), TransType = InventoryTxn.TXN_TYPE_ISSUE, FromLocRefID = truck, ItemRefID = item, Qty = 50 };

            // The connection is the app's one static connection, so only negative-inventory audits are counted.
            IEnumerable<MessageQ> Audits() => db.GetMessageQtoProcess().Where(m => m.MsgData.Contains("NEGATIVE_INVENTORY"));

            db.ProcessInventoryTransactions(new List<InventoryTxn> { receive }, true);
            Assert.Equal(30, db.GetQuantityOnHandForProduct(item, truck));
            Assert.Empty(Audits());

            // The same issue object is passed twice. Two InventoryTxn rows in all (the receive and
            // one issue) and a single audit show the repeated ref id is applied only once.
            db.ProcessInventoryTransactions(new List<InventoryTxn> { issue, issue }, true);

            Assert.Equal(0, db.GetQuantityOnHandForProduct(item, truck));
            Assert.Equal("PostAudit", Assert.Single(Audits()).MsgType);
            Assert.Equal(2, db.GetTable<InventoryTxn>().Count());
        }

        [Fact]
        public void QueuedMessagesComeByPriorityThenAgeUntilPostedOrDeleted()
        {
            // Expected order: urgent has priority 0, so it comes first. Among the priority-1
            // messages, early (created 5 minutes back) comes before late.
            var late = new MessageQ { MsgType = "PostOrder", MsgData = "{}", Priority = 1, CreatedAt = DateTime.UtcNow };
            var urgent = new MessageQ { MsgType = "PostLoad", MsgData = "{}", Priority = 0, CreatedAt = DateTime.UtcNow };
            var early = new MessageQ { MsgType = "PostEvent", MsgData = "{}", Priority = 1, CreatedAt = DateTime.UtcNow.AddMinutes(-5) };
            // Comparing IDs further down relies on SaveMessageQ filling ID on the object it was
            // given.
            new[] { late, urgent, early }.ToList().ForEach(db.SaveMessageQ);

            Assert.Equal(new[] { "PostLoad", "PostEvent", "PostOrder" }, db.GetMessageQtoProcess().Select(m => m.MsgType));

            // Marking early as posted and deleting urgent should leave only late waiting to be
            // processed.
            early.IsPosted = true;
            db.SaveMessageQ(early);
            db.DeleteMessageQ(urgent);

            Assert.Equal(late.ID, db.GetMessageQtoProcess().Single().ID);
        }

        [Fact]
        public void PurgeEmptiesTheTripDataQueueAndLogs()
        {
            db.SaveTripWithStops(NewTrip("Customer"));
            db.SaveMessageQ(new MessageQ { MsgType = "PostOrder", MsgData = "{}" });
            db.SaveLog("before purge", Log.LogLevel.Error);
            db.SaveSetting("server", "x");

            // After the purge the test expects the trip, its orders, the queue, the settings row
            // and this test's log entry all to be gone.
            db.PurgeDatabase();

            Assert.Null(db.GetTrip());
            Assert.Empty(db.GetOrders());
            Assert.Empty(db.GetMessageQtoProcess());
            Assert.Null(db.GetSetting("server"));
            Assert.DoesNotContain(db.GetLogs(DateTimeOffset.MinValue, DateTimeOffset.MaxValue, Log.LogLevel.All), l => l.Msg == "before purge");
        }

        [Fact]
        public void LogsBelowTheSettingAreDroppedAndTheQueryFiltersByLevelTextAndTime()
        {
            // The constructor set the log level to Info, so this Debug entry is expected to be
            // dropped at save and missing from every query.
            db.SaveLog("connected to meter", Log.LogLevel.Debug);
            db.SaveLog("Meter OFFLINE", Log.LogLevel.Warn);
            // This overload formats its arguments, so the stored text is "meter 7 offline".
            db.SaveLog(Log.LogLevel.Error, "meter {0} offline", 7);
            db.SaveLog("printer offline", Log.LogLevel.Info);
            var now = DateTimeOffset.UtcNow;
            // The connection is the app's one static connection, so only this test's texts are counted.
            var saved = new[] { "connected to meter", "Meter OFFLINE", "meter 7 offline", "printer offline" };
            IEnumerable<string> Found(Log.LogLevel level, string filter = "") =>
                db.GetLogs(now.AddMinutes(-1), now.AddMinutes(1), level, filter).Select(l => l.Msg).Where(saved.Contains).OrderBy(m => m, StringComparer.Ordinal);

            // Ordinal ordering puts uppercase "Meter" before lowercase "meter", then "printer".
            Assert.Equal(new[] { "Meter OFFLINE", "meter 7 offline", "printer offline" }, Found(Log.LogLevel.All));
            // Filtering at Warn with "OffLine" matches text regardless of case. The Warn and Error
            // entries pass, but the Info "printer offline" is below the level.
            Assert.Equal(new[] { "Meter OFFLINE", "meter 7 offline" }, Found(Log.LogLevel.Warn, "OffLine"));
            // A window that starts a minute after the saves holds none of them.
            Assert.Empty(db.GetLogs(now.AddMinutes(1), now.AddMinutes(2), Log.LogLevel.All));
        }
    }
}
