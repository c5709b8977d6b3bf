using System;
using System.IO;
using System.Resources;
using bulkDelivery.Data;
using obbeRa.Models.DataModel;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Orders;
using Prism.Events;
using SQLite.Net;
using SQLite.Net.Interop;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// OrderValidator's verdicts on orders stored in DeliveryDb (a SQLite file in a temp folder;
    /// the connection is static, so these run with the DeliveryDb tests, one at a time).
    /// </summary>
    [Collection("DeliveryDbTests")]
    public class ValidatorTests
    {
        class TempSQLite : ISQLite
        {
            readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-validator-" + Guid.NewGuid().ToString("N"));

            public SQLiteConnection GetConnection()
            {
                Directory.CreateDirectory(folder);
                return new SQLiteConnection(null, Path.Combine(folder, "solneRen.db3"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            }

            public string CreateDatabaseBackup(SQLiteConnection connection) => connection.CreateDatabaseBackup(null);
        }

        static readonly ResourceManager texts = new ResourceManager("obbeRa.Resources.AppResources", typeof(AppSettings).Assembly);

        readonly DeliveryDb db;
        readonly OrderValidator validator;
        readonly Order order;

        public ValidatorTests()
        {
            db = new DeliveryDb(new TempSQLite(), new AppSettings(new EventAggregator()), new EventAggregator());
            db.InitTables();
            var trip = new Trip { TripRefId = Guid.NewGuid(), TripCode = "T-200", VehicleCode = "TRUCK2", ChangeStamp = DateTime.UtcNow };
            order = new Order { OrderRefId = Guid.NewGuid(), TripRefId = trip.TripRefId, OrderNo = "SO-7", CustName = "Customer", Eta = DateTime.UtcNow };
            order.OrderDetails.Add(new OrderDetail { DetailRefId = Guid.NewGuid(), OrderRefId = order.OrderRefId, ItemRefId = Guid.NewGuid(), ItemID = "DSL", ItemDesc = "Diesel", Uom = "GAL", LineNum = 1, OrderQty = 500 });
            trip.Orders.Add(order);
            db.SaveTripWithStops(trip);
            validator = new OrderValidator(db);
        }

        [Fact]
        public void An_order_completes_only_when_every_line_has_a_delivered_quantity()
        {
            var verdict = validator.ValidateForCompletion(order.OrderRefId);
            Assert.Contains("DSL", verdict);

            var detail = db.GetDetailsForOrder(order.OrderRefId)[0];
            detail.IsBulk = db.IsBulkItem(detail.Uom);
            detail.ResolvedDeliveredQuantity = 480;
            db.SaveOrderDetail(detail);

            Assert.Equal(string.Empty, validator.ValidateForCompletion(order.OrderRefId));
        }

        [Fact]
        public void An_order_not_yet_started_may_be_rejected()
        {
            Assert.Equal(string.Empty, validator.ValidateForRejection(order.OrderRefId));
        }

        [Fact]
        public void A_started_or_completed_order_may_not_be_rejected()
        {
            var stored = db.GetOrder(order.OrderRefId, false);
            stored.Rta = DateTime.UtcNow;
            db.SaveOrder(stored);
            Assert.Equal(texts.GetString("OrderValidator_Rejection_AlreadyStarted"), validator.ValidateForRejection(order.OrderRefId));

            stored.Rta = null;
            stored.Rtd = DateTime.UtcNow;
            db.SaveOrder(stored);
            Assert.Equal(texts.GetString("OrderValidator_Rejection_AlreadyCompleted"), validator.ValidateForRejection(order.OrderRefId));
        }

        [Fact]
        public void An_unknown_order_is_reported_as_not_found()
        {
            Assert.Equal(texts.GetString("OrderValidator_Rejection_NotFound"), validator.ValidateForRejection(Guid.NewGuid()));
        }
    }
}
