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
using Xamarin.Forms;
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

            Execute(() => details.NextButtonCommand.Execute(null), "PretripSummaryPage");
            var summary = (PretripSummaryPageViewModel)watcher.Current.BindingContext;
            Assert.Equal(500, Assert.Single(summary.InventoryList).QtyOH);
            Execute(summary.StartTripCommand.Execute, "StopListPage");
            // The stop list is built on arrival, with the trip's instructions over it.
            var stops = StopList();
            WaitFor(() => stops.StopList?.SelectMany(g => g).Count() == 4 && Shown().Contains("TripInstructionsPage"), "the trip's stops");

            Assert.Equal("TRIP-5001", db.GetTrip().TripCode);
            Assert.Equal(new[] { "SO-2001", "SO-2002" }, db.GetOrders().Select(o => o.OrderNo).OrderBy(n => n));
            var onServer = await api.GetTripUpdates();
            Assert.NotNull(onServer.StartTime);
            Assert.Equal("Tires checked", onServer.PreTripNotes);
            Assert.Equal("TRK-102", onServer.VehicleCode);
        }

        [Fact]
        public void ACustomerChosenInAddAStopGetsANewOrderOnTheStopList()
        {
            db.SaveTripWithStops(DeliveryDbTests.NewTrip("Lakeside Farm"));
            Execute(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/StopListPage/CustomerSearchPage"), "CustomerSearchPage");
            var search = (CustomerSearchPageViewModel)watcher.Current.BindingContext;
            search.Filter = "Harbor";
            mainThread.Invoke(search.SearchButtonPressedCommand.Execute);
            WaitFor(() => search.Customers?.FirstOrDefault()?.Name == "Harbor Marina", "the customer");

            // A new order, with no lines copied from the customer's last one.
            answerAlert = alert => alert.Message != texts.GetString("StopListPage_AddStop_CopyDetailsConfirmMessage");
            Execute(() => search.ListItemSelectedCommand.Execute(search.Customers[0]), "OrderPage");

            var stops = StopList();
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any(s => s.Description == "Harbor Marina") == true, "the new stop");
        }

        StopListPageViewModel StopList() => (StopListPageViewModel)Application.Current.MainPage.Navigation.NavigationStack.OfType<StopListPage>().Single().BindingContext;

        void Execute(Action execute, string page)
        {
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => Shown().Contains(page), page);
        }
    }
}
