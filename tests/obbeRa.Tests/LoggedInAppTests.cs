using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Views;
using Prism.Navigation;
using Unity;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The App started through HostInitializer and logged in to the server stand-in; dialogs are
    /// answered yes.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class LoggedInAppTests : AppTestBase, IAsyncLifetime
    {
        WebApplication server;
        ISolneRenAPI api;

        public async Task InitializeAsync()
        {
            server = await obbeRa.Server.Program.StartAsync(Path.Combine(AppContext.BaseDirectory, "data"), "http://127.0.0.1:0");
            WaitFor(() => watcher.Current is SettingsPage);
            var settings = App.IocContainer.Resolve<IAppSettings>();
            settings.ServerURL = server.Urls.First();
            settings.CompanyCode = "LAKESIDE";
            settings.UserName = "dmiller";
            settings.Password = "Tanker#42";
            await App.IocContainer.Resolve<ISyncManager>().RefreshReferenceData(true);
            api = App.IocContainer.Resolve<ISolneRenAPI>();
        }

        public async Task DisposeAsync() => await server.DisposeAsync();

        [Fact]
        public async Task AfterTheLogInMainPageRegistersTheUnknownDevice()
        {
            var settings = App.IocContainer.Resolve<IAppSettings>();
            Assert.Null((await api.CheckIfDeviceExists(settings.DeviceInfoId)).Item1);

            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage", new NavigationParameters { { "goodLogin", true } }));
            WaitFor(() => settings.DeviceAssetRefId != Guid.Empty, "the device registration");

            Assert.Equal(settings.DeviceAssetRefId, (await api.CheckIfDeviceExists(settings.DeviceInfoId)).Item1.AssetRefID);
        }

        [Fact]
        public async Task TheSelectedTripIsStartedOnTheServerOnTheTruckTakenAndStoredWithItsOrders()
        {
            var trip = (await api.ListTrips("TRK-101", DateTime.Today)).Single().trip;
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/FindTripDetailsPage", new NavigationParameters { { "selectedTrip", trip } }));
            var details = (FindTripDetailsPageViewModel)watcher.Current.BindingContext;
            // The driver takes another truck than the planned one.
            details.IsActualVehicleDifferent = true;
            details.ActualVehicle = "TRK-102";
            details.Odometer = 90150;
            details.Notes = "Tires checked";

            Execute(() => details.NextButtonCommand.Execute(null), "PriorCargoPage");
            var cargo = (PriorCargoPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => cargo.Compartments.Any(), "the truck's stock");
            // The truck is not metered, so no totalizers are read.
            Execute(() => cargo.NextButtonCommand.Execute(null), "PretripSummaryPage");
            Assert.DoesNotContain("PretripTotalizersPage", Shown());
            var summary = (PretripSummaryPageViewModel)watcher.Current.BindingContext;
            Assert.Equal(36, Assert.Single(summary.InventoryList).QtyOH);
            Execute(summary.StartTripCommand.Execute, "StopListPage");

            Assert.Equal("TRIP-5001", db.GetTrip().TripCode);
            Assert.Equal(new[] { "SO-2001", "SO-2002" }, db.GetOrders().Select(o => o.OrderNo).OrderBy(n => n));
            var onServer = await api.GetTripUpdates();
            Assert.NotNull(onServer.StartTime);
            Assert.Equal("Tires checked", onServer.PreTripNotes);
            Assert.Equal("TRK-102", onServer.VehicleCode);
        }

        [Fact]
        public async Task OnTheMeteredTruckTheRegistersAreReadAndPostedAndItsBulkLineOpensTheMeteredPage()
        {
            App.IocContainer.Resolve<IAppSettings>().MeterURL = "MOCK";
            App.RebindMeter();
            var trip = (await api.ListTrips("TRK-101", DateTime.Today)).Single().trip;
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/FindTripDetailsPage", new NavigationParameters { { "selectedTrip", trip } }));
            var details = (FindTripDetailsPageViewModel)watcher.Current.BindingContext;
            details.Odometer = 48300;

            Execute(() => details.NextButtonCommand.Execute(null), "PriorCargoPage");
            var cargo = (PriorCargoPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => cargo.Compartments.Any(c => c.Products.Any()), "the truck's stock");
            Assert.Equal(300, cargo.Compartments.Single(c => c.CompartmentName == "1").Products.Single().Quantity);
            Execute(() => cargo.NextButtonCommand.Execute(null), "PretripSummaryPage");
            Assert.Contains("PretripTotalizersPage", Shown());
            var summary = (PretripSummaryPageViewModel)watcher.Current.BindingContext;
            var totalizer = (double?)Assert.Single(summary.Totalizers).Totalizer;
            Execute(summary.StartTripCommand.Execute, "StopListPage");

            Assert.True(totalizer > 0);
            Assert.Equal(totalizer, (await api.GetTripUpdates()).PreTripTotalizer1);
            Assert.True(App.IocContainer.Resolve<IAppSettings>().IsVehicleMetered);
            var snapshot = db.GetMessageQtoProcess().Select(m => m.MsgData).Single(d => d.Contains("\"operation\":\"PRETRIP\""));
            Assert.Contains("\"itemId\":\"ULSD\",\"description\":null,\"compartment\":\"1\",\"quantity\":300.0", snapshot);
            var order = db.GetOrder(db.GetOrders().Single(o => o.OrderNo == "SO-2001").OrderRefId);
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/OrderPage", new NavigationParameters { { "order", order }, { "useAutoMeters", true } }));
            var orderPage = (OrderPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => orderPage.Details?.Count == 1);
            Execute(() => orderPage.OrderDetailSelectedCommand.Execute(orderPage.Details[0]), "BulkMeteredOrderDeliveryPage");
        }

        void Execute(Action execute, string page)
        {
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => Shown().Contains(page), page);
        }
    }
}
