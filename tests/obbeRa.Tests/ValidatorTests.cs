/*
 * Tests OrderValidator, LoadValidator and the authorisation checks in PODHelpers against one
 * freshly stored trip. Each test's constructor saves a trip holding one order with a single
 * 500-gallon diesel line and one load with a single line to load 500. It then wires all three
 * helpers to that same db. A validator returns an empty string to allow an action, or a message
 * from AppResources. The tests build their expected messages from the same resources, so they do
 * not depend on the wording.
 */
using System;
using System.IO;
using System.Resources;
using bulkDelivery.Data;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Services;
using obbeRa.Services.Interfaces;
using obbeRa.Host;
using obbeRa.Services.Loads;
using obbeRa.Services.Orders;
using Prism.Events;
using SQLite.Net;
using SQLite.Net.Interop;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The validators' verdicts and the authorisation settings on a trip stored in DeliveryDb (a
    /// SQLite file in a temp folder; the connection is static, so these run with the DeliveryDb
    /// tests, one at a time).
    /// </summary>
    [Collection("DeliveryDbTests")]
    public class ValidatorTests
    {
        /// <summary>
        /// Loads AppResources from the assembly that holds AppSettings; GetString resolves against
        /// the current UI culture.
        /// </summary>
        static readonly ResourceManager texts = new ResourceManager("obbeRa.Resources.AppResources", typeof(AppSettings).Assembly);

        /// <summary>
        /// The resource text passes through UnescapeFormattingCharacters before string.Format puts
        /// item into any {0} placeholder. For example, "DSL" goes into the LoadItems message.
        /// </summary>
        static string Text(string key, string item) => string.Format(texts.GetString(key).UnescapeFormattingCharacters(), item);

        readonly DeliveryDb db;
        readonly OrderValidator validator;
        readonly LoadValidator loadValidator;
        readonly PODHelpers podHelpers;
        readonly Order order;
        readonly Load load;

        public ValidatorTests()
        {
            var settings = new AppSettings(new EventAggregator());
            db = new DeliveryDb(new DeliveryDbTests.TempSQLite(), settings, new EventAggregator());
            // Tables must exist before SaveTripWithStops writes the trip, orders and loads.
            db.InitTables();
            var trip = new Trip { TripRefId = Guid.NewGuid(), TripCode = "T-200", VehicleCode = "TRUCK2", ChangeStamp = DateTime.UtcNow };
            order = new Order { OrderRefId = Guid.NewGuid(), TripRefId = trip.TripRefId, OrderNo = "SO-7", CustName = "Customer", Eta = DateTime.UtcNow };
            // OrderQty is set but no delivered quantity, so the order starts out failing
            // completion.
            order.OrderDetails.Add(new OrderDetail { DetailRefId = Guid.NewGuid(), OrderRefId = order.OrderRefId, ItemRefId = Guid.NewGuid(), ItemID = "DSL", ItemDesc = "Diesel", Uom = "GAL", LineNum = 1, OrderQty = 500 });
            trip.Orders.Add(order);
            // The load starts with a terminal; a later test clears it to reach the NoTerminal
            // message.
            load = new Load { LoadRefId = Guid.NewGuid(), TripRefId = trip.TripRefId, TicketId = "L-7", TerminalRefId = Guid.NewGuid() };
            // The line has no net quantity, location, BOL or compartment, so load completion fails
            // at first.
            load.LoadDetails.Add(new LoadDetail { DetailRefId = Guid.NewGuid(), LoadRefId = load.LoadRefId, ItemRefId = Guid.NewGuid(), ItemId = "DSL", ItemDesc = "Diesel", Uom = "GAL", QtyToLoad = 500 });
            trip.Loads.Add(load);
            db.SaveTripWithStops(trip);
            validator = new OrderValidator(db);
            podHelpers = new PODHelpers(db, null, new HostInstrumentation(db, settings), settings, validator, null, new EventAggregator());
            loadValidator = new LoadValidator(db, podHelpers);
        }

        [Fact]
        public void An_order_completes_only_when_every_line_has_a_delivered_quantity()
        {
            var verdict = validator.ValidateForCompletion(order.OrderRefId);
            // The failure message names the item id of the line missing a delivered quantity.
            Assert.Contains("DSL", verdict);

            var detail = db.GetDetailsForOrder(order.OrderRefId)[0];
            detail.IsBulk = db.IsBulkItem(detail.Uom);
            // 480 is below the ordered 500, yet completion passes, so only the presence of a
            // delivered quantity is checked.
            detail.ResolvedDeliveredQuantity = 480;
            db.SaveOrderDetail(detail);

            Assert.Equal(string.Empty, validator.ValidateForCompletion(order.OrderRefId));
        }

        [Fact]
        public void An_order_not_yet_started_may_be_rejected()
        {
            // An empty string means rejection is allowed.
            Assert.Equal(string.Empty, validator.ValidateForRejection(order.OrderRefId));
        }

        [Fact]
        public void A_started_or_completed_order_may_not_be_rejected()
        {
            var stored = db.GetOrder(order.OrderRefId, false);
            stored.Rta = DateTime.UtcNow;
            db.SaveOrder(stored);
            Assert.Equal(texts.GetString("OrderValidator_Rejection_AlreadyStarted"), validator.ValidateForRejection(order.OrderRefId));

            // Rta is cleared before Rtd is set so the completed case is checked on its own.
            stored.Rta = null;
            stored.Rtd = DateTime.UtcNow;
            db.SaveOrder(stored);
            Assert.Equal(texts.GetString("OrderValidator_Rejection_AlreadyCompleted"), validator.ValidateForRejection(order.OrderRefId));
        }

        [Fact]
        public void An_unknown_order_is_reported_as_not_found()
        {
            // A random Guid matches no stored order.
            Assert.Equal(texts.GetString("OrderValidator_Rejection_NotFound"), validator.ValidateForRejection(Guid.NewGuid()));
        }
        [Fact]
        public void A_load_completes_only_with_a_net_quantity_and_a_location_on_every_line()
        {
            Assert.Equal(Text("LoadValidator_Completion_LoadItems", "DSL"), loadValidator.ValidateForCompletion(load.LoadRefId));

            var detail = db.GetLoad(load.LoadRefId).LoadDetails[0];
            detail.NetQtyLoaded = 500;
            db.SaveLoadDetail(detail);
            // After net 500 is saved, the next failure is the missing location for the same line.
            Assert.Equal(Text("LoadValidator_Completion_NoLocation", "DSL"), loadValidator.ValidateForCompletion(load.LoadRefId));

            detail.InventoryLocationRefId = Guid.NewGuid();
            detail.BolNumber = "B-1";
            detail.MobileCompartment = "1";
            // These three fields are saved together, so this step doesn't show which of them the
            // validator needs.
            db.SaveLoadDetail(detail);
            Assert.Equal(string.Empty, loadValidator.ValidateForCompletion(load.LoadRefId));
        }

        [Fact]
        public void A_load_without_a_terminal_or_already_started_is_refused()
        {
            var stored = db.GetLoad(load.LoadRefId);
            stored.TerminalRefId = null;
            stored.Rta = DateTime.UtcNow;
            // Both faults are saved at once: completion reports the missing terminal and rejection
            // reports the start. The out value from SaveLoad is discarded.
            db.SaveLoad(stored, out _);

            Assert.Equal(texts.GetString("LoadValidator_Completion_NoTerminal"), loadValidator.ValidateForCompletion(load.LoadRefId));
            Assert.Equal(texts.GetString("LoadValidator_Rejection_AlreadyStarted"), loadValidator.ValidateForRejection(load.LoadRefId));
            // An id not in the db reads as not being on the trip.
            Assert.Equal(texts.GetString("LoadValidator_Rejection_NotOnTrip"), loadValidator.ValidateForRejection(Guid.NewGuid()));
        }

        [Fact]
        public void Manual_delivery_needs_no_pin_and_out_of_route_is_refused_until_the_settings_say_otherwise()
        {
            // With no preference stored, manual delivery reads as Authorized and out-of-route as
            // Off.
            Assert.Equal(TriStateSettingsPreferences.Authorized, podHelpers.ManualDeliveryAuthIsRequired(null));
            Assert.Equal(TriStateSettingsPreferences.Off, podHelpers.OutOfRouteAuthIsRequired(null));

            // Stored 2 maps to PinRequired and 1 to NoPin, as the next assertions show.
            db.SetPreferenceValue(AppConstants.g_REQUIRE_AUTH_FOR_MANUAL_DELIVERY_PREFERENCE_KEY, 2);
            db.SetPreferenceValue(AppConstants.g_REQUIRE_AUTH_FOR_OUT_OF_ROUTE_PREFERENCE_KEY, 1);
            Assert.Equal(TriStateSettingsPreferences.PinRequired, podHelpers.ManualDeliveryAuthIsRequired(null));
            Assert.Equal(TriStateSettingsPreferences.NoPin, podHelpers.OutOfRouteAuthIsRequired(null));

            // The unrecognised value 9 falls back to Authorized, the same as having no value.
            db.SetPreferenceValue(AppConstants.g_REQUIRE_AUTH_FOR_MANUAL_DELIVERY_PREFERENCE_KEY, 9);
            Assert.Equal(TriStateSettingsPreferences.Authorized, podHelpers.ManualDeliveryAuthIsRequired(null));
        }
    }
}
