using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using bulkDelivery.Data;
using obbeRa.Host;
using obbeRa.Models.DataModel;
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
        class TempSQLite : ISQLite
        {
            readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-services-" + Guid.NewGuid().ToString("N"));

            public SQLiteConnection GetConnection()
            {
                Directory.CreateDirectory(folder);
                return new SQLiteConnection(null, Path.Combine(folder, "solneRen.db3"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            }

            public string CreateDatabaseBackup(SQLiteConnection connection) => connection.CreateDatabaseBackup(null);
        }

        readonly Guid item = Guid.NewGuid();
        readonly Guid truckLocation = Guid.NewGuid();
        readonly AppSettings settings = new AppSettings(new EventAggregator());
        readonly string[] savedLogin;
        readonly DeliveryDb db;
        readonly PODHelpers podHelpers;

        public ServicesTests()
        {
            // Audits and snapshots are queued only for a signed-in user.
            savedLogin = new[] { settings.UserName, settings.Password, settings.CompanyCode, settings.LogLevel };
            settings.UserName = "driver";
            settings.Password = "secret";
            settings.CompanyCode = "ACME";
            settings.LogLevel = "Info";
            var events = new EventAggregator();
            db = new DeliveryDb(new TempSQLite(), settings, events);
            db.InitTables();

            var truck = Guid.NewGuid();
            db.BulkInsert(new List<InventoryLocation> { new InventoryLocation { InventoryLocationRefId = truckLocation, Name = "TRK-1", AssociatedObjectRefId = truck } }, true);
            db.SaveTripWithStops(new Trip { TripRefId = Guid.NewGuid(), TripCode = "T-300", VehicleCode = "TRK-1", VehicleRefId = truck, ChangeStamp = DateTime.UtcNow });
            podHelpers = new PODHelpers(db, null, new HostInstrumentation(db, settings), settings, new OrderValidator(db), null, events);
        }

        public void Dispose()
        {
            settings.UserName = savedLogin[0];
            settings.Password = savedLogin[1];
            settings.CompanyCode = savedLogin[2];
            settings.LogLevel = savedLogin[3];
        }

        [Fact]
        public void Flushing_to_the_waste_tank_issues_from_the_truck_compartment_and_bol_and_queues_a_snapshot()
        {
            db.ProcessInventoryTransactions(new List<InventoryTxn> { new InventoryTxn { InventoryTxnRefID = Guid.NewGuid(), TransType = InventoryTxn.TXN_TYPE_RECEIVE, ToLocRefID = truckLocation, ItemRefID = item, Qty = 400 } }, true);
            podHelpers.UpdateCompartmentInventory(item, "1", 400);
            podHelpers.UpdateBolInventory(item, "B-1", 400);
            var flush = new FlushInventoryManager(podHelpers, db, settings);

            var txn = flush.BuildTransaction(item, truckLocation, AppConstants.g_CUST_WASTE_TANK_INV_LOC, 150, "T-300", null, null, null, null, null, null);
            flush.ExecuteTransaction(txn, "1", null, "B-1");

            Assert.Equal(InventoryTxn.TXN_TYPE_ISSUE, txn.TransType);
            Assert.Null(txn.ToLocRefID);
            Assert.Equal(250, db.GetQuantityOnHandForProduct(item, truckLocation));
            Assert.Equal(250, db.GetCompartmentInventoriesForItem(item).Single().Quantity);
            Assert.Equal(250, db.GetBolInventoriesForItem(item).Single().Quantity);
            var queued = db.GetMessageQtoProcess();
            Assert.Contains(queued, m => m.MsgType == "PostAudit" && m.MsgData.Contains("FLUSH:"));
            Assert.Contains(queued, m => m.MsgData.Contains(Msgs.PostInventorySnapshot));
        }

        [Fact]
        public void Clearing_a_compartment_draws_its_quantity_from_the_oldest_bols_first()
        {
            podHelpers.UpdateCompartmentInventory(item, "2", 600);
            podHelpers.UpdateBolInventory(item, "OLD", 400, DateTimeOffset.Now.AddDays(-2));
            podHelpers.UpdateBolInventory(item, "NEW", 500, DateTimeOffset.Now.AddDays(-1));

            podHelpers.ClearCompartmentInventory(item, " 2");

            Assert.Equal(0, db.GetCompartmentInventoriesForItem(item).Single().Quantity);
            Assert.Equal(new[] { 0d, 300d }, db.GetBolInventoriesForItem(item).Select(b => b.Quantity));
        }
    }
}
