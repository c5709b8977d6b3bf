using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using obbeRa.Events;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Loads;
using obbeRa.Services.Interfaces.Orders;
using obbeRa.ViewModels;
using obbeRa.Views;
using Prism.Events;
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
            WaitFor(() => stops.StopList?.SelectMany(g => g).Count() == 5 && Shown().Contains("TripInstructionsPage"), "the trip's stops");

            Assert.Equal("TRIP-5001", db.GetTrip().TripCode);
            Assert.Equal(new[] { "SO-2001", "SO-2002", "SO-2004" }, db.GetOrders().Select(o => o.OrderNo).OrderBy(n => n));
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

        [Fact]
        public async Task CompleteOnTheCompletePageCompletesTheSignedOrderWhichASyncPosts()
        {
            var summary = await DeliverAsOrderedOnTheStartedTrip("SO-2002");

            Execute(() => summary.OkCommand.Execute(null), "CompleteOrderPage");
            SignAndComplete();

            Assert.True(db.GetOrders().Single(o => o.OrderNo == "SO-2002").IsComplete);
            Assert.True(await App.IocContainer.Resolve<ISyncWorker>().PostOrders());
            Assert.Equal("Pat Reyes", (await api.GetTripUpdates()).Orders.Single(o => o.OrderNo == "SO-2002").SignedBy);
        }

        [Fact]
        public async Task ACashOrderPricedOnTheDeviceShowsTheServersTaxAndFeeAndAsksForPayment()
        {
            var summary = await DeliverAsOrderedOnTheStartedTrip("SO-2004");

            Assert.Contains("Delivery fee", summary.SummaryHtml);
            Assert.Contains("7.62", summary.SummaryHtml);
            PayInCash(summary);

            Assert.Equal(144.62m, db.GetOrder(summary.Order.OrderRefId).AmountPaid);
        }

        [Fact]
        public async Task PrintTicketOnACompletedStopPrintsItsReceiptWithTheDeliveryTheFeeAndTheSigner()
        {
            App.IocContainer.Resolve<IAppSettings>().PrinterAddress = "MOCK";
            var printed = new List<string>();
            App.IocContainer.Resolve<IEventAggregator>().GetEvent<MockPrinterEvent>().Subscribe(text => { lock (printed) printed.Add(text); });
            PayInCash(await DeliverAsOrderedOnTheStartedTrip("SO-2004"));
            SignAndComplete();
            var stops = StopList();
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any(s => s.ID == "SO-2004" && s.CanPrint) == true, "the completed stop");
            var stop = stops.StopList.SelectMany(g => g).Single(s => s.ID == "SO-2004");

            answerSheet = sheet => texts.GetString("StopViewModel_Menu_PrintTicket");
            mainThread.Invoke(() => stop.ActionListMenuCommand.Execute(stop));
            WaitFor(() => { lock (printed) return printed.Count > 0; }, "the receipt");

            var receipt = printed[0].Split("\r\n");
            Assert.Contains(receipt, line => line.EndsWith(" 2.0 cs"));
            Assert.Contains(receipt, line => line.Contains("Delivery fee") && line.EndsWith("15.00"));
            Assert.Contains(receipt, line => line.EndsWith("Pat Reyes"));
        }

        [Fact]
        public async Task EndTripWithEveryOrderDoneRunsThePosttripPagesAndEndsTheTripOnTheServer()
        {
            var summary = await DeliverAsOrderedOnTheStartedTrip("SO-2002");
            Execute(() => summary.OkCommand.Execute(null), "CompleteOrderPage");
            SignAndComplete();
            // The other orders and the load are refused; the sync runs, as the log-in starts it.
            foreach (var order in db.GetOrders().Where(o => !o.IsComplete))
                Assert.True(App.IocContainer.Resolve<IOrderManager>().RejectOrder(order, "Closed", null).Item1);
            Assert.True(App.IocContainer.Resolve<ILoadManager>().RejectLoad(db.GetLoads().Single(), "Closed").Item1);
            _ = App.IocContainer.Resolve<ISyncManager>().Start();
            Execute(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage"), "MainPage");

            answerPrompt = prompt => "48300";
            Execute(((MainPageViewModel)watcher.Current.BindingContext).EndTripCommand.Execute, "PosttripSummaryPage");
            Execute(() => ((PosttripSummaryPageViewModel)watcher.Current.BindingContext).EndTripCommand.Execute(null), "LoginPage");

            var settings = App.IocContainer.Resolve<IAppSettings>();
            settings.UserName = "dmiller";
            settings.Password = "Tanker#42";
            Assert.Empty(await api.ListTrips("TRK-101", DateTime.Today));
        }

        // Pays the cash order of the summary in full, up to the complete page.
        void PayInCash(OrderSummaryPageViewModel summary)
        {
            Execute(() => summary.OkCommand.Execute(null), "PaymentPage");
            var payment = (PaymentPageViewModel)watcher.Current.BindingContext;
            payment.AmountPaid = 144.62m;
            Execute(() => payment.SaveCommand.Execute(null), "CompleteOrderPage");
        }

        // Signs the order on the complete page as Pat Reyes and completes it, up to the stop list.
        void SignAndComplete()
        {
            var page = (CompleteOrderPageViewModel)watcher.Current.BindingContext;
            Execute(() => page.SignatureCommand.Execute(null), "SignatureCapture");
            var pad = (SignaturePad.Forms.SignaturePadView)watcher.Current.FindByName("signaturePad");
            pad.Strokes = new[] { new[] { new Xamarin.Forms.Point(0, 0), new Xamarin.Forms.Point(40, 20) } };
            mainThread.Invoke(() => ((SignatureCaptureViewModel)watcher.Current.BindingContext).CompleteCommand.Execute(pad));
            WaitFor(() => page.SignatureBytes != null, "the signature");
            page.SignedBy = "Pat Reyes";
            Execute(() => page.CompleteCommand.Execute(null), "StopListPage");
        }

        // The trip started on the server and stored, the order opened and delivered as ordered up to its summary.
        async Task<OrderSummaryPageViewModel> DeliverAsOrderedOnTheStartedTrip(string orderNo)
        {
            var trip = await api.StartTrip(new Guid("3a000000-0000-4000-8000-000000000001"), "TRK-101", "TRL-201", 48250, "", Guid.Empty, "", "", new Dictionary<int, decimal>());
            db.SaveTripWithStops(trip);
            var parameters = new NavigationParameters { { "order", db.GetOrder(trip.Orders.Single(o => o.OrderNo == orderNo).OrderRefId) }, { "useAutoMeters", false } };
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/OrderPage", parameters));
            var order = (OrderPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => order.Details != null);
            answerSheet = sheet => texts.GetString("OrderPage_Menu_DeliverAsOrdered");
            Execute(() => order.MenuCommand.Execute(null), "OrderSummaryPage");
            var summary = (OrderSummaryPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => summary.SummaryHtml != null, "the summary");
            return summary;
        }

        void Execute(Action execute, string page)
        {
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => Shown().Contains(page), page);
        }
    }
}
