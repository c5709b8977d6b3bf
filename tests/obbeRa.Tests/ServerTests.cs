/*
 * Starts the server program on a loopback port chosen at bind time, loading data from the test
 * output's data folder. It then builds AppSettings, DeliveryDb, HostInstrumentation and
 * solneRenAPI aimed at it, in a fresh OBBERA_DATA folder per test. ServerTests adds
 * Authentication, logs in, starts a trip through the API, saves it, and asserts on what the server
 * returned. Tear-down disposes the API before stopping the server, then restores the variable and
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using bulkDelivery.Data;
using Microsoft.AspNetCore.Builder;
using obbeRa.Host;
using obbeRa.Models.DataModel;
using obbeRa.Services;
using Prism.Events;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, and the app's settings, database and solneRenAPI
    /// pointed at it, in a temp folder. Shares the DeliveryDb tests' collection, as the database
    /// connection and the settings folder are process-wide.
    /// </summary>
    public abstract class ServerTestBase : IAsyncLifetime
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-server-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        WebApplication server;
        protected readonly EventAggregator events = new EventAggregator();
        protected AppSettings settings;
        protected DeliveryDb db;
        protected HostInstrumentation instrumentation;
        protected solneRenAPI api;

        public virtual async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", folder);
            // Port 0 lets the OS pick a free port. Urls.First() reads the bound address back, so
            // ServerURL can only be set after StartAsync returns.
            server = await obbeRa.Server.Program.StartAsync(Path.Combine(AppContext.BaseDirectory, "data"), "http://127.0.0.1:0");
            settings = new AppSettings(events);
            settings.ServerURL = server.Urls.First();
            settings.CompanyCode = "LAKESIDE";
            db = new DeliveryDb(new HostSQLite(), settings, events);
            db.InitTables();
            instrumentation = new HostInstrumentation(db, settings);
            api = new solneRenAPI(db, settings, instrumentation, events, new HostPlatformSpecific());
        }

        public async Task DisposeAsync()
        {
            api.Dispose();
            await server.DisposeAsync();
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
            // The recursive delete removes the settings and database files that were written under
            // the folder during the test.
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// The app's solneRenAPI and Authentication against the server stand-in.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class ServerTests : ServerTestBase
    {
        /// <summary>
        /// The trip is started by this fixed id, and the assertions expect the server's data to
        /// return its trip code, orders and load.
        /// </summary>
        static readonly Guid TripRefId = new Guid("3a000000-0000-4000-8000-000000000001");

        Authentication authentication;

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            authentication = new Authentication(api, settings, db, instrumentation, new HostFileManager());
        }

        async Task LogIn()
        {
            // Item1 of CheckLogin's result is whether the log-in succeeded. The same credentials
            // are then copied into settings for the calls that follow.
            Assert.True((await authentication.CheckLogin("dmiller", "Tanker#42", "LAKESIDE", true)).Item1);
            settings.UserName = "dmiller";
            settings.Password = "Tanker#42";
        }

        async Task<Trip> StartTrip()
        {
            await LogIn();
            var trip = await api.StartTrip(TripRefId, "TRK-101", "TRL-201", 48250, "Tires checked", settings.DeviceAssetRefId, "", "", new Dictionary<int, decimal> { [1] = 1534250m });
            db.SaveTripWithStops(trip);
            return trip;
        }

        [Theory]
        [InlineData("Tanker#42", true, "Dana")]
        [InlineData("tanker#42", false, "")]
        public async Task Log_in_checks_the_password(string password, bool accepted, string firstName)
        {
            // The right password is accepted with an empty error and fills the first name. The
            // same password with a changed case is rejected, returns an error and leaves the first
            // name empty, so the check is case-sensitive.
            var (valid, error) = await authentication.CheckLogin("dmiller", password, "LAKESIDE", true);

            Assert.Equal(accepted, valid);
            Assert.Equal(accepted, error == "");
            Assert.Equal(firstName, settings.UserFirstName);
        }

        [Fact]
        public async Task Starting_a_trip_runs_both_phases_and_brings_its_stops()
        {
            var trip = await StartTrip();

            Assert.Equal("TRIP-5001", trip.TripCode);
            Assert.NotNull(trip.StartTime);
            Assert.Equal(48250, trip.PretripOdometer);
            // Five orders and one load are what the server's data holds for this trip, and
            // StartTrip returns them with the trip.
            Assert.Equal(5, trip.Orders.Count);
            Assert.Single(trip.Loads);
            // Phase 2 makes the start readings the vehicle's last ones.
            Assert.Equal(48250, await api.GetLastOdometerReading(trip.VehicleRefId));
        }
    }
}
