using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using obbeRa.Controls;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Loads;
using obbeRa.Services.Interfaces.Orders;
using obbeRa.ViewModels;
using obbeRa.ViewModels.Popups;
using obbeRa.Views;
using obbeRa.Views.Popups;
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

            Execute(() => details.NextButtonCommand.Execute(null), "PriorCargoPage");
            var cargo = (PriorCargoPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => cargo.Compartments.Any(), "the truck's stock");
            // The truck is not metered, so no totalizers are read.
            Execute(() => cargo.NextButtonCommand.Execute(null), "PretripSummaryPage");
            Assert.DoesNotContain("PretripTotalizersPage", Shown());
            var summary = (PretripSummaryPageViewModel)watcher.Current.BindingContext;
            Assert.Equal(36, Assert.Single(summary.InventoryList).QtyOH);
            Execute(summary.StartTripCommand.Execute, "StopListPage");
            // The stop list is built on arrival, with the trip's instructions over it.
            var stops = StopList();
            WaitFor(() => stops.StopList?.SelectMany(g => g).Count() == 7 && Shown().Contains("TripInstructionsPage"), "the trip's stops");

            Assert.Equal("TRIP-5001", db.GetTrip().TripCode);
            Assert.Single(db.GetTable<GpsEventLog>(g => g.EventCode == "TRIP-START"));
            Assert.Equal(new[] { "SO-2001", "SO-2002", "SO-2004", "SO-2021", "SO-2022" }, db.GetOrders().Select(o => o.OrderNo).OrderBy(n => n));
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

            // A new order, with the bulk line of the customer's last order copied.
            Execute(() => search.ListItemSelectedCommand.Execute(search.Customers[0]), "OrderPage");

            var stops = StopList();
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any(s => s.Description == "Harbor Marina") == true, "the new stop");
            Assert.Equal("ULSD", db.GetOrder(db.GetOrders().Single(o => o.CustomerRefId == search.Customers[0].CustomerRefId).OrderRefId).OrderDetails.Single().ItemID);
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

        [Fact]
        public void TheInspectionFormRefusesToCompleteUntilItsRequiredChecksAreTicked()
        {
            var form = db.GetTable<MobileForm>().Single();
            mainThread.Invoke(() => App.IocContainer.Resolve<IMobileFormsHelpers>().ShowMobileForm(form, new Trip(), MobileFormHook.Trip, false));
            WaitFor(() => watcher.Current is MobileFormViewerPopup, "the form");
            var viewer = (MobileFormViewerPageViewModel)watcher.Current.BindingContext;
            ClearLogs();

            mainThread.Invoke(() => viewer.CompleteCommand.Execute(null));
            WaitFor(() => Dialogs().Any(), "the refusal");
            viewer.Form.Pages[0].Questions.Take(2).ToList().ForEach(q => q.Answer = bool.TrueString);
            mainThread.Invoke(() => viewer.CompleteCommand.Execute(null));

            WaitFor(() => !(watcher.Current is MobileFormViewerPopup), "the completed form");
        }

        // TRIP-5001 started on the server and stored as the pre-trip summary stores it, and the stop list opened on it.
        async Task<StopListPageViewModel> OpenStartedTrip(string vehicle = "TRK-101")
        {
            var settings = App.IocContainer.Resolve<IAppSettings>();
            var planned = (await api.ListTrips("TRK-101", DateTime.Today)).Single().trip;
            var trip = await api.StartTrip(planned.tripRefId, vehicle, "TRL-201", 90150, "", settings.DeviceAssetRefId, "", "", new Dictionary<int, decimal>());
            db.SaveTripWithStops(trip);
            settings.TripRefId = trip.TripRefId;
            return OpenStopList();
        }

        StopListPageViewModel OpenStopList()
        {
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/StopListPage"));
            var stops = (StopListPageViewModel)watcher.Current.BindingContext;
            mainThread.Invoke(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip));
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any() == true, "the stops");
            return stops;
        }

        void Tap(StopListPageViewModel stops, Func<StopViewModel, bool> stop) => mainThread.Invoke(() => stops.StopItemSelectedCommand.Execute(stops.StopList.SelectMany(g => g).Single(stop)));

        [Fact]
        public async Task ALoadLineAtTheTerminalIsLoadedIntoTheTerminalsInventoryLocation()
        {
            Tap(await OpenStartedTrip(), s => s.Type == StopViewModel.StopType.Load);
            WaitFor(() => watcher.Current is LoadPage, "the load");
            var load = (LoadPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => load.LoadDetails?.Any() == true, "the load's lines");

            mainThread.Invoke(() => load.LoadDetailSelectedCommand.Execute(load.LoadDetails[0]));

            WaitFor(() => watcher.Current is EditLoadDetailPage, "the load line: " + string.Join(" | ", Dialogs()));
            Assert.Equal("Riverside Terminal", ((EditLoadDetailPageViewModel)watcher.Current.BindingContext).InventoryLocations.Single().Name);
        }

        [Fact]
        public async Task AnOrderIsRefusedOnlyWithTheRightPin()
        {
            var order = (await OpenStartedTrip()).StopList.SelectMany(g => g).Single(s => s.ID == "SO-2001");
            var pins = new Queue<string>(new[] { "1111", "7391" });
            answerPrompt = prompt => pins.Count > 0 ? pins.Dequeue() : null;
            answerSheet = sheet => sheet.Buttons.First();

            mainThread.Invoke(() => order.RejectCommand.Execute(order));
            WaitFor(() => Dialogs().Contains($"{texts.GetString("Global_InvalidPIN")}: {texts.GetString("Global_InvalidPinMessage")}"), "the refused PIN");
            Assert.False(db.GetOrder(order.RefId, false).IsRejected);
            mainThread.Invoke(() => order.RejectCommand.Execute(order));

            WaitFor(() => db.GetOrder(order.RefId, false).IsRejected, "the refused order");
        }

        // Taps the order's stop on the stop list, then its line; out-of-sequence starts take the company's PIN.
        void OpenOrderLine(StopListPageViewModel stops, string orderNo)
        {
            answerPrompt = prompt => "7391";
            Tap(stops, s => s.ID == orderNo);
            WaitFor(() => watcher.Current is OrderPage, "the order");
            var order = (OrderPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => order.Details?.Any() == true, "the order's lines");
            mainThread.Invoke(() => order.OrderDetailSelectedCommand.Execute(order.Details[0]));
        }

        [Fact]
        public async Task TheSerializedAndTheTransportOrdersOpenTheirDeliveryPages()
        {
            // The driver takes the unmetered truck, so the transport trailer's bulk order is a transport drop.
            var stops = await OpenStartedTrip("TRK-102");
            db.UpdateBolInventory(new BolInventory { ItemRefId = new Guid("0d000000-0000-4000-8000-000000000001"), BOLNumber = "BOL-1", Quantity = 1000, OpenDate = DateTimeOffset.Now });

            OpenOrderLine(stops, "SO-2021");
            WaitFor(() => watcher.Current is SerializedPackagedOrderDeliveryPage, "the serialized delivery: " + string.Join(" | ", Dialogs()));
            OpenOrderLine(OpenStopList(), "SO-2022");
            WaitFor(() => watcher.Current is TransportOrderDeliveryPage, "the transport delivery: " + string.Join(" | ", Dialogs()));
        }

        [Fact]
        public async Task AnOrdersFilesListTheCustomersFilesAndOpenTheDocument()
        {
            Tap(await OpenStartedTrip(), s => s.ID == "SO-2001");
            WaitFor(() => watcher.Current is OrderPage, "the order");
            var filesButton = Descendants(watcher.Current).OfType<ImageButton>().Single(b => b.Command == ((OrderPageViewModel)watcher.Current.BindingContext).LaunchFilesCommand);
            mainThread.Invoke(() => filesButton.Command.Execute(null));
            WaitFor(() => (watcher.Current?.BindingContext as EntityFilesPageViewModel)?.FileList != null, "the files: " + string.Join(" | ", Dialogs()));
            var files = (EntityFilesPageViewModel)watcher.Current.BindingContext;
            Assert.Equal(new[] { "fuel-dock-tank", "dock-access" }, files.FileList.Select(f => f.FileName));
            string opened = null;
            Xamarin.Essentials.Launcher.Requested = target => opened = target;

            mainThread.Invoke(() => files.ListItemSelectedCommand.Execute(files.FileList[1]));

            WaitFor(() => opened != null, "the document");
            Xamarin.Essentials.Launcher.Requested = null;
            Assert.StartsWith("%PDF", File.ReadAllText(opened));
        }

        [Fact]
        public async Task AClickOnAFoundFuelStationsPinAddsItAsAStop()
        {
            await OpenStartedTrip();
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(39.83, -89.64);
            await App.IocContainer.Resolve<IGpsManager>().GetLocationAsync(3000);
            Xamarin.Essentials.Geolocation.Current = null;
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("PointOfInterestSearchPage"));
            var search = (PointOfInterestSearchPage)watcher.Current;
            var map = (SolneRenMap)search.FindByName("stopListMap");

            mainThread.Invoke(() => ((PointOfInterestSearchPageViewModel)search.BindingContext).SearchButtonPressedCommand.Execute(null));
            WaitFor(() => map.Pins.Any(p => p.Label.StartsWith("Lakeside Cardlock North")), "the found stations");
            mainThread.Invoke(() => map.Pins.Single(p => p.Label.StartsWith("Lakeside Cardlock North")).SendMarkerClick());

            WaitFor(() => watcher.Current is ActivityPage, "the new stop");
            Assert.Contains(db.GetTable<Activity>(), a => a.ActivityID.StartsWith("Lakeside Cardlock North"));
        }

        [Fact]
        public async Task TheTripsActivityOpensFromTheStopListStartsAndCompletes()
        {
            Tap(await OpenStartedTrip(), s => s.ID == "ACT-1");
            WaitFor(() => watcher.Current is ActivityPage, "the activity");
            var activity = (ActivityPageViewModel)watcher.Current.BindingContext;
            Assert.Equal("ACT-1", activity.Description);
            // Started out of sequence, with the company's PIN.
            answerPrompt = prompt => "7391";

            mainThread.Invoke(() => activity.StartStopCommand.Execute());
            WaitFor(() => activity.StartTime.HasValue, "the start: " + string.Join(" | ", Dialogs()));
            mainThread.Invoke(() => activity.StartStopCommand.Execute());

            WaitFor(() => watcher.Current is StopListPage, "the completion: " + string.Join(" | ", Dialogs()));
            Assert.NotNull(db.GetTable<Activity>().Single(a => a.ActivityID == "ACT-1").RtdUTC);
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

        [Fact]
        public void TheTermsPageTakesOkOnceItsPageHasLoaded()
        {
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/TermsOfServicePage"));
            var terms = (TermsOfServicePageViewModel)watcher.Current.BindingContext;
            terms.Accepted = true;

            WaitFor(() => terms.OkCommand.CanExecute(null), "the terms page");
        }

        [Fact]
        public void ChatWithDispatchIsOfferedAndTwoSentMessagesAreListedWhenTheChatIsOpenedAgain()
        {
            answerSheet = sheet => sheet.Buttons.Contains(texts.GetString("Global_ChatWithDispatch")) ? texts.GetString("Global_ChatWithDispatch") : sheet.Cancel;
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage"));
            var main = (MainPageViewModel)((NavigationPage)Application.Current.MainPage).RootPage.BindingContext;
            // With no trip, MainPage goes on to find one.
            WaitFor(() => watcher.Current is FindTripPage && App.IocContainer.Resolve<ITwilioChatHelper>().IsConnected, "the chat");
            var chat = OpenChat();
            foreach (var text in new[] { "Ten minutes out", "Arrived" })
            {
                mainThread.Invoke(() =>
                {
                    chat.OutgoingMessage = text;
                    chat.SendCommand.Execute(null);
                });
            }
            mainThread.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());
            WaitFor(() => watcher.Current is FindTripPage, "the page under the chat");

            Assert.Equal(new[] { "Ten minutes out", "Arrived" }, OpenChat().MessageList.Select(m => m.MessageBody));

            DispatcherChatPageViewModel OpenChat()
            {
                mainThread.Invoke(main.ToolbarCommand.Execute);
                WaitFor(() => watcher.Current is DispatcherChatPage, "the chat page");
                return (DispatcherChatPageViewModel)watcher.Current.BindingContext;
            }
        }

        [Fact]
        public async Task TheEventTypePickerListsTheTypesByDescriptionAndTheChosenOneIsLogged()
        {
            var stops = await OpenStartedTrip();
            answerSheet = sheet => texts.GetString("StopListPage_Menu_LogEvent");
            mainThread.Invoke(() => stops.MenuCommand.Execute(null));
            WaitFor(() => watcher.Current is EventLogPage, "the event log page");
            var page = watcher.Current;
            var picker = Descendants(page).OfType<Picker>().Single();
            Assert.Equal(new[] { "Break", "Traffic delay" }, picker.Items);

            mainThread.Invoke(() => picker.SelectedIndex = 1);
            mainThread.Invoke(() => page.ToolbarItems.Single().Command.Execute(null));

            WaitFor(() => db.GetMessageQtoProcess().Any(m => m.MsgType == "PostEvent"), "the logged event");
            Assert.Contains("\"eventCode\":\"DELAY\"", db.GetMessageQtoProcess().Single(m => m.MsgType == "PostEvent").MsgData);
        }

        void Execute(Action execute, string page)
        {
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => Shown().Contains(page), page);
        }
    }
}
