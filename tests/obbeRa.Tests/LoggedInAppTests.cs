/*
 * End-to-end tests that drive the App's view models and pages on the host's main thread against a
 * local server started for each test, then check the device database, the server's API and the
 * logged dialogs and pages. InitializeAsync starts the server on a free port, waits for the
 * settings page the fresh app reaches, fills in the server address, company, user and password,
 * and pulls reference data. Tests build on shared helpers: Execute runs an action on the main
 * thread and waits until a named page has been logged as shown, OpenStartedTrip and
 * DeliverAsOrderedOnTheStartedTrip set up a started trip, and PayInCash and SignAndComplete walk
 * the completion pages. The dialog handlers inherited from the base answer alerts yes, sheets with
 * cancel and prompts with nothing, unless a test replaces them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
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
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.TextInputLayout;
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
        /// <summary>
        /// The server for this test, started in InitializeAsync and disposed in DisposeAsync; its
        /// first URL becomes the app's ServerURL, so each test talks to its own server.
        /// </summary>
        WebApplication server;
        /// <summary>
        /// The app's API client, resolved from the container after the settings are filled in;
        /// tests use it to set up the server's side and to read back what the app posted.
        /// </summary>
        ISolneRenAPI api;

        /// <summary>
        /// xUnit runs this after the constructor has started the app and before the test body. The
        /// server is asked for port 0, so the operating system picks a free port and the real
        /// address is read back from server.Urls rather than fixed.
        /// </summary>
        public async Task InitializeAsync()
        {
            server = await obbeRa.Server.Program.StartAsync(Path.Combine(AppContext.BaseDirectory, "data"), "http://127.0.0.1:0");
            // Start-up runs on the main thread; the settings are changed only once it has reached
            // the settings page.
            WaitFor(() => watcher.Current is SettingsPage);
            var settings = App.IocContainer.Resolve<IAppSettings>();
            settings.ServerURL = server.Urls.First();
            settings.CompanyCode = "LAKESIDE";
            settings.UserName = "dmiller";
            settings.Password = "Tanker#42";
            // Passing true pulls the reference data from the server now, so the local database
            // holds it before any test step reads it instead of waiting for a background sync.
            await App.IocContainer.Resolve<ISyncManager>().RefreshReferenceData(true);
            api = App.IocContainer.Resolve<ISolneRenAPI>();
        }

        /// <summary>
        /// Only the server is disposed here; the base class's Dispose stops the app's sync and
        /// restores the data folder variable.
        /// </summary>
        public async Task DisposeAsync() => await server.DisposeAsync();

        [Fact]
        public async Task AfterTheLogInMainPageRegistersTheUnknownDevice()
        {
            var settings = App.IocContainer.Resolve<IAppSettings>();
            // A fresh device is unknown to the server: Item1 of the returned pair is null before
            // the main page has registered it.
            Assert.Null((await api.CheckIfDeviceExists(settings.DeviceInfoId)).Item1);

            // Run waits for the navigation's task; goodLogin is the parameter the main page
            // receives after a good log-in, so the registration runs without going through the
            // log-in page.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage", new NavigationParameters { { "goodLogin", true } }));
            // Registration runs in the background and ends by storing the asset id, so the test
            // waits for DeviceAssetRefId to leave Guid.Empty.
            WaitFor(() => settings.DeviceAssetRefId != Guid.Empty, "the device registration");

            // The asset id the device stored matches the one the server now returns for the
            // device's id.
            Assert.Equal(settings.DeviceAssetRefId, (await api.CheckIfDeviceExists(settings.DeviceInfoId)).Item1.AssetRefID);
        }

        [Fact]
        public async Task TheSelectedTripIsStartedOnTheServerOnTheTruckTakenAndStoredWithItsOrders()
        {
            var details = await OpenTripOnTruck101(90150);
            // The driver takes another truck than the planned one.
            details.IsActualVehicleDifferent = true;
            // With IsActualVehicleDifferent set, the trip starts on ActualVehicle rather than the
            // planned truck, as the VehicleCode check at the end of the test shows.
            details.ActualVehicle = "TRK-102";
            details.Notes = "Tires checked";

            // Execute runs the command on the main thread, then blocks until PriorCargoPage is in
            // the log of shown pages.
            Execute(() => details.NextButtonCommand.Execute(null), "PriorCargoPage");
            // watcher.Current is the page now on top; its BindingContext is the view model the
            // test drives next.
            var cargo = (PriorCargoPageViewModel)watcher.Current.BindingContext;
            // The compartments are filled from the truck's stock after the page appears, so Next
            // is pressed only once at least one is there.
            WaitFor(() => cargo.Compartments.Any(), "the truck's stock");
            // The truck is not metered, so no totalizers are read.
            Execute(() => cargo.NextButtonCommand.Execute(null), "PretripSummaryPage");
            // Shown() logs every page shown since start-up, so this proves the totalizers page
            // never appeared rather than that it was left.
            Assert.DoesNotContain("PretripTotalizersPage", Shown());
            var summary = (PretripSummaryPageViewModel)watcher.Current.BindingContext;
            // The summary lists exactly one inventory line, and Single fails on more; it holds 36
            // on hand.
            Assert.Equal(36, Assert.Single(summary.InventoryList).QtyOH);
            // StartTripCommand's Execute takes no argument, so the method group converts straight
            // to the Action that Execute expects.
            Execute(summary.StartTripCommand.Execute, "StopListPage");
            // The stop list is built on arrival, with the trip's instructions over it.
            var stops = StopList();
            // StopList is grouped, so the stops are flattened before counting; the instructions
            // page is checked in the same wait because it appears over the list once the stops are
            // built.
            WaitFor(() => stops.StopList?.SelectMany(g => g).Count() == 7 && Shown().Contains("TripInstructionsPage"), "the trip's stops");

            // Locally the trip, one TRIP-START event and the five orders sorted by number are
            // stored; on the server the trip has a start time and the notes and vehicle entered on
            // the details page.
            Assert.Equal("TRIP-5001", db.GetTrip().TripCode);
            Assert.Single(db.GetTable<GpsEventLog>(g => g.EventCode == "TRIP-START"));
            Assert.Equal(new[] { "SO-2001", "SO-2002", "SO-2004", "SO-2021", "SO-2022" }, db.GetOrders().Select(o => o.OrderNo).OrderBy(n => n));
            var onServer = await api.GetTripUpdates();
            Assert.NotNull(onServer.StartTime);
            Assert.Equal("Tires checked", onServer.PreTripNotes);
            Assert.Equal("TRK-102", onServer.VehicleCode);
        }

        // From the stop list's Add a stop, the driver searches for the customer Harbor Marina.
        CustomerSearchPageViewModel SearchAddAStopForHarborMarina()
        {
            // A trip made by DeliveryDbTests.NewTrip is stored directly, so the stop list has a
            // trip without going through the pre-trip pages.
            db.SaveTripWithStops(DeliveryDbTests.NewTrip("Lakeside Farm"));
            // The absolute path builds a stack of navigation page, stop list and customer search,
            // so leaving the search lands on the stop list.
            Execute(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/StopListPage/CustomerSearchPage"), "CustomerSearchPage");
            var search = (CustomerSearchPageViewModel)watcher.Current.BindingContext;
            search.Filter = "Harbor";
            // The search command runs on the main thread and its results arrive later, so the wait
            // checks the first customer's name instead of the list's presence.
            mainThread.Invoke(search.SearchButtonPressedCommand.Execute);
            WaitFor(() => search.Customers?.FirstOrDefault()?.Name == "Harbor Marina", "the customer");
            return search;
        }

        [Fact]
        public void ACustomerChosenInAddAStopGetsANewOrderOnTheStopList()
        {
            var search = SearchAddAStopForHarborMarina();

            // A new order, with the bulk line of the customer's last order copied.
            Execute(() => search.ListItemSelectedCommand.Execute(search.Customers[0]), "OrderPage");

            // StopList finds the stop list's view model on the navigation stack under the order
            // page, where it stays while the order is open.
            var stops = StopList();
            // The new customer's stop appears on the list, and the one order stored for that
            // customer has a single line whose item is ULSD.
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any(s => s.Description == "Harbor Marina") == true, "the new stop");
            Assert.Equal("ULSD", db.GetOrder(db.GetOrders().Single(o => o.CustomerRefId == search.Customers[0].CustomerRefId).OrderRefId).OrderDetails.Single().ItemID);
        }

        [Fact]
        public async Task WithTheServerDownACustomerChosenInAddAStopIsLeftWhenTheDriverDeclinesTheCopiedOrder()
        {
            var search = SearchAddAStopForHarborMarina();
            // With the server stopped the app's calls fail, which leads the app to ask, under the
            // not-connected title, whether to go on.
            await server.StopAsync();
            // Every alert but the not-connected one is answered yes; that one is answered no,
            // which declines the copied order.
            answerAlert = alert => alert.Title != texts.GetString("Global_NotConnected");
            // Dialogs logged during the search are cleared, so the last dialog checked below comes
            // from the selection only.
            ClearLogs();

            // No page is expected to appear, so the command is invoked directly and the test waits
            // on the dialog log instead of a shown page.
            mainThread.Invoke(() => search.ListItemSelectedCommand.Execute(search.Customers[0]));
            WaitFor(() => Dialogs().Any(d => d.StartsWith(texts.GetString("Global_NotConnected") + ":")), "the offer of a copied order");
            // A second's pause lets any navigation or dialog that would follow the declined
            // question happen before the page and the last dialog are checked.
            System.Threading.Thread.Sleep(1000);

            // The app stays on the stop list, and the not-connected question is still the last
            // dialog, so nothing followed the refusal.
            Assert.IsType<StopListPage>(watcher.Current);
            Assert.StartsWith(texts.GetString("Global_NotConnected") + ":", Dialogs().Last());
        }

        [Fact]
        public void SearchingTheOpenOrdersAgainListsEachOrderOnce()
        {
            db.SaveTripWithStops(DeliveryDbTests.NewTrip("Lakeside Farm"));
            // The stop list opens with the order search above it; the search runs once on arrival.
            Execute(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/StopListPage/OrderSearchPage"), "OrderSearchPage");
            var search = (OrderSearchPageViewModel)watcher.Current.BindingContext;
            // The first search has finished once Orders holds at least one order; the second is
            // started only after that.
            WaitFor(() => search.Orders?.Count > 0, "the open orders");

            // The driver searches again.
            mainThread.Run(async () => { await search.PerformSearch(); return 0; });

            // Run awaits PerformSearch on the main thread, so Orders is final when it returns; the
            // repeated search must replace the list, leaving SO-2003 once and not twice.
            Assert.Equal(new[] { "SO-2003" }, search.Orders.Select(o => o.OrderNumber));
        }

        /// <summary>
        /// Single throws if the stack holds no stop list or more than one, so a caller fails at
        /// once when navigation went elsewhere.
        /// </summary>
        StopListPageViewModel StopList() => (StopListPageViewModel)Application.Current.MainPage.Navigation.NavigationStack.OfType<StopListPage>().Single().BindingContext;

        [Fact]
        public async Task CompleteOnTheCompletePageCompletesTheSignedOrderWhichASyncPosts()
        {
            // The trip is started and SO-2002 delivered as ordered up to its summary; for this
            // order OK leads straight to completion, with no payment page.
            var summary = await DeliverAsOrderedOnTheStartedTrip("SO-2002");

            Execute(() => summary.OkCommand.Execute(null), "CompleteOrderPage");
            SignAndComplete();

            Assert.True(db.GetOrders().Single(o => o.OrderNo == "SO-2002").IsComplete);
            // PostOrders is called directly rather than waiting for the background sync, and
            // reports success for the completed order.
            Assert.True(await App.IocContainer.Resolve<ISyncWorker>().PostOrders());
            // The server's copy of the order records, as its signer, the name typed on the
            // complete page in SignAndComplete.
            Assert.Equal("Pat Reyes", (await api.GetTripUpdates()).Orders.Single(o => o.OrderNo == "SO-2002").SignedBy);
        }

        [Fact]
        public async Task AnOrderOfACustomerWithNoEmailAddressIsCompletedToo()
        {
            var summary = await DeliverAsOrderedOnTheStartedTrip("SO-2002");
            // The email address is cleared on the summary's order before OK, so completion runs
            // with no address to send a copy to.
            summary.Order.CustomerEmail = null;

            Execute(() => summary.OkCommand.Execute(null), "CompleteOrderPage");
            SignAndComplete();

            Assert.True(db.GetOrders().Single(o => o.OrderNo == "SO-2002").IsComplete);
        }

        [Fact]
        public async Task ACashOrderPricedOnTheDeviceShowsTheServersTaxAndFeeAndAsksForPayment()
        {
            // SO-2004 is a cash order: after the summary, OK leads to the payment page, as
            // PayInCash relies on.
            var summary = await DeliverAsOrderedOnTheStartedTrip("SO-2004");

            // The summary's HTML lists the delivery fee and the 7.62 amount, which comes from the
            // server rather than from a device calculation.
            Assert.Contains("Delivery fee", summary.SummaryHtml);
            Assert.Contains("7.62", summary.SummaryHtml);
            // The order page under the summary carries the same total, 144.62, compared to two
            // decimal places because OrderTotal is a double.
            Assert.Equal(144.62, ((OrderPageViewModel)Application.Current.MainPage.Navigation.NavigationStack.OfType<OrderPage>().Single().BindingContext).OrderTotal, 2);
            PayInCash(summary);

            // PayInCash pays exactly OrderTotal, so the stored amount paid is 144.62 as a decimal.
            Assert.Equal(144.62m, db.GetOrder(summary.Order.OrderRefId).AmountPaid);
        }

        [Fact]
        public async Task BackOnTheUnchangedPaymentPageAsksOnlyWhetherToLeaveUnpaid()
        {
            var summary = await DeliverAsOrderedOnTheStartedTrip("SO-2004");
            // The back button is sent before anything on the payment page is changed.
            Execute(() => summary.OkCommand.Execute(null), "PaymentPage");
            // Dialogs from the delivery are cleared, so the first logged dialog below is the one
            // back raises.
            ClearLogs();

            // The back button goes to the navigation page that is the app's main page, which hands
            // it to the payment page on top.
            mainThread.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());
            WaitFor(() => Dialogs().Any(), "the question");

            // The first dialog after back carries the leave-unpaid question's title; the default
            // answer, yes, lets the app go back to the summary, which the next wait checks.
            Assert.StartsWith(texts.GetString("PaymentPage_ConfirmPaymentConfirmTitle") + ":", Dialogs()[0]);
            WaitFor(() => watcher.Current is OrderSummaryPage, "the summary");
        }

        [Fact]
        public async Task PrintTicketOnACompletedStopPrintsItsReceiptWithTheDeliveryTheFeeAndTheSigner()
        {
            // With PrinterAddress set to MOCK, each printed text arrives through MockPrinterEvent,
            // which the test collects.
            App.IocContainer.Resolve<IAppSettings>().PrinterAddress = "MOCK";
            var printed = new List<string>();
            // The event may be raised off the test thread, so the list is locked both when a text
            // is added and when it is counted.
            App.IocContainer.Resolve<IEventAggregator>().GetEvent<MockPrinterEvent>().Subscribe(text => { lock (printed) printed.Add(text); });
            PayInCash(await DeliverAsOrderedOnTheStartedTrip("SO-2004"));
            SignAndComplete();
            var stops = StopList();
            // CanPrint turns true for the stop once its order is completed and the list has
            // refreshed, so the test waits for it before opening the menu.
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any(s => s.ID == "SO-2004" && s.CanPrint) == true, "the completed stop");
            var stop = stops.StopList.SelectMany(g => g).Single(s => s.ID == "SO-2004");

            // The stop's action menu is a sheet; answering with the print-ticket text picks
            // printing.
            answerSheet = sheet => texts.GetString("StopViewModel_Menu_PrintTicket");
            mainThread.Invoke(() => stop.ActionListMenuCommand.Execute(stop));
            WaitFor(() => { lock (printed) return printed.Count > 0; }, "the receipt");

            // The receipt's lines are split on CRLF, and each check looks at how a line ends or
            // what it holds, so column spacing does not matter.
            var receipt = printed[0].Split("\r\n");
            // The delivered quantity shows as 2.0 in cases, the fee line ends in 15.00 and one
            // line ends with the signer's name.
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
            // Every other order and the single load are rejected, so no open order or load is left
            // for End trip to stop on.
            Assert.True(App.IocContainer.Resolve<ILoadManager>().RejectLoad(db.GetLoads().Single(), "Closed").Item1);
            // The sync's task is not awaited; it runs in the background until the base class's
            // Dispose stops it.
            _ = App.IocContainer.Resolve<ISyncManager>().Start();
            Execute(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage"), "MainPage");

            // Every prompt on the way, the end odometer among them, is answered 48300.
            answerPrompt = prompt => "48300";
            Execute(((MainPageViewModel)watcher.Current.BindingContext).EndTripCommand.Execute, "PosttripSummaryPage");
            // Ending the trip on the post-trip summary leads to the log-in page.
            Execute(() => ((PosttripSummaryPageViewModel)watcher.Current.BindingContext).EndTripCommand.Execute(null), "LoginPage");

            var settings = App.IocContainer.Resolve<IAppSettings>();
            // The credentials are set again before the server is asked; the server then lists no
            // trip for TRK-101 today, so the trip has ended there too.
            settings.UserName = "dmiller";
            settings.Password = "Tanker#42";
            Assert.Empty(await api.ListTrips("TRK-101", DateTime.Today));
        }

        [Fact]
        public async Task OnATripLoadedByWeightWithNothingDeliveredTheScaleAgreesAndNoReasonIsAsked()
        {
            // The trip is started on the server with a fixed trip id, TRK-101, TRL-201 and
            // odometer 48250, then stored locally with its stops.
            var trip = await api.StartTrip(new Guid("3a000000-0000-4000-8000-000000000001"), "TRK-101", "TRL-201", 48250, "", Guid.Empty, "", "", new Dictionary<int, decimal>());
            db.SaveTripWithStops(trip);
            // With the load-by-weight preference on, End trip goes to the weight reconciliation
            // page instead of the post-trip summary.
            db.SetPreferenceValue(AppConstants.g_LOAD_BY_WEIGHT_PREFERENCE_KEY, true);
            // The truck weighed in at the start of the trip.
            Assert.True((await api.GetPretripInventoryForAssetByWeight("TRK-101", "TRL-201", trip.TripRefId, 60000)).Item1);
            // Every order and the load is rejected, so nothing is delivered and the
            // reconciliation's transaction total stays 0.
            foreach (var order in db.GetOrders())
                Assert.True(App.IocContainer.Resolve<IOrderManager>().RejectOrder(order, "Closed", null).Item1);
            Assert.True(App.IocContainer.Resolve<ILoadManager>().RejectLoad(db.GetLoads().Single(), "Closed").Item1);
            Execute(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage"), "MainPage");

            // The odometer, then the scale's weight at the end of the trip; a further prompt is cancelled.
            var answers = new Queue<string>(new[] { "48300", "48300" });
            // The queue answers the odometer and then the end weight, both 48300, and returns null
            // for any later prompt, which cancels it.
            answerPrompt = prompt => answers.Count > 0 ? answers.Dequeue() : null;
            Execute(((MainPageViewModel)watcher.Current.BindingContext).EndTripCommand.Execute, "PosttripWeightReconciliationPage");
            var reconciliation = (PosttripWeightReconciliationPageViewModel)watcher.Current.BindingContext;

            // HeavyWeight is the 60000 weighed at the start; with a total of 0 delivered the scale
            // agrees, no reason is asked and Next can run.
            Assert.Equal(60000, reconciliation.HeavyWeight);
            Assert.Equal(0, reconciliation.TxnStatsTotal);
            Assert.False(reconciliation.ShouldShowInvalidReconciliationReason);
            Assert.True(reconciliation.NextCommand.CanExecute(null));
        }

        // Pays the cash order of the summary in full, up to the complete page.
        void PayInCash(OrderSummaryPageViewModel summary)
        {
            Execute(() => summary.OkCommand.Execute(null), "PaymentPage");
            var payment = (PaymentPageViewModel)watcher.Current.BindingContext;
            // AmountPaid set to OrderTotal pays the order exactly, leaving nothing owed when Save
            // leads to the complete page.
            payment.AmountPaid = payment.OrderTotal;
            Execute(() => payment.SaveCommand.Execute(null), "CompleteOrderPage");
        }

        // Signs the order on the complete page as Pat Reyes and completes it, up to the stop list.
        void SignAndComplete()
        {
            // The complete page's view model is kept across the signature page, which hands the
            // signature back to it.
            var page = (CompleteOrderPageViewModel)watcher.Current.BindingContext;
            Execute(() => page.SignatureCommand.Execute(null), "SignatureCapture");
            // The signature pad is found on the capture page by its element name.
            var pad = (SignaturePad.Forms.SignaturePadView)watcher.Current.FindByName("signaturePad");
            // Strokes takes a list of strokes, each a list of points; one straight stroke from
            // (0,0) to (40,20) gives the pad something to turn into a signature.
            pad.Strokes = new[] { new[] { new Xamarin.Forms.Point(0, 0), new Xamarin.Forms.Point(40, 20) } };
            // The capture page's CompleteCommand takes the pad itself as its parameter.
            mainThread.Invoke(() => ((SignatureCaptureViewModel)watcher.Current.BindingContext).CompleteCommand.Execute(pad));
            // SignatureBytes on the complete page is set asynchronously once the capture page
            // returns, so the name is filled in only after it.
            WaitFor(() => page.SignatureBytes != null, "the signature");
            // The signer's name is the one the server, receipt and completion checks of the tests
            // look for.
            page.SignedBy = "Pat Reyes";
            Execute(() => page.CompleteCommand.Execute(null), "StopListPage");
        }

        // The trip started on the server and stored, the order opened and delivered as ordered up to its summary.
        async Task<OrderSummaryPageViewModel> DeliverAsOrderedOnTheStartedTrip(string orderNo)
        {
            // The trip is started on the server with a fixed trip id and stored with its stops,
            // bypassing the pre-trip pages.
            var trip = await api.StartTrip(new Guid("3a000000-0000-4000-8000-000000000001"), "TRK-101", "TRL-201", 48250, "", Guid.Empty, "", "", new Dictionary<int, decimal>());
            db.SaveTripWithStops(trip);
            // The order passed is the locally stored one, read by the id the server returned for
            // orderNo; useAutoMeters is false for these deliveries.
            var parameters = new NavigationParameters { { "order", db.GetOrder(trip.Orders.Single(o => o.OrderNo == orderNo).OrderRefId) }, { "useAutoMeters", false } };
            // Run waits for the navigation, so watcher.Current is the order page right after.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/OrderPage", parameters));
            var order = (OrderPageViewModel)watcher.Current.BindingContext;
            // Details fill after the page shows; the menu is opened only once they are there.
            WaitFor(() => order.Details != null);
            // The order menu's sheet is answered with the deliver-as-ordered entry.
            answerSheet = sheet => texts.GetString("OrderPage_Menu_DeliverAsOrdered");
            Execute(() => order.MenuCommand.Execute(null), "OrderSummaryPage");
            var summary = (OrderSummaryPageViewModel)watcher.Current.BindingContext;
            // SummaryHtml is built after the summary page appears; callers read it, so it must be
            // there before the method returns.
            WaitFor(() => summary.SummaryHtml != null, "the summary");
            return summary;
        }

        [Fact]
        public void TheInspectionFormRefusesToCompleteUntilItsRequiredChecksAreTicked()
        {
            // The reference data holds exactly one mobile form, which Single checks.
            var form = db.GetTable<MobileForm>().Single();
            mainThread.Invoke(() => App.IocContainer.Resolve<IMobileFormsHelpers>().ShowMobileForm(form, new Trip(), MobileFormHook.Trip, false));
            // The form opens as a popup page, which the watcher reports as the current page.
            WaitFor(() => watcher.Current is MobileFormViewerPopup, "the form");
            var viewer = (MobileFormViewerPageViewModel)watcher.Current.BindingContext;
            ClearLogs();

            // Complete with no checks ticked is refused with a dialog, and the popup stays open.
            mainThread.Invoke(() => viewer.CompleteCommand.Execute(null));
            WaitFor(() => Dialogs().Any(), "the refusal");
            // The first two questions of the first page are answered with bool.TrueString, "True",
            // the answer a ticked check stores.
            viewer.Form.Pages[0].Questions.Take(2).ToList().ForEach(q => q.Answer = bool.TrueString);
            mainThread.Invoke(() => viewer.CompleteCommand.Execute(null));

            // With the checks ticked, Complete closes the popup, so the current page is no longer
            // the form.
            WaitFor(() => !(watcher.Current is MobileFormViewerPopup), "the completed form");
        }

        // TRIP-5001 started on the server and stored as the pre-trip summary stores it, and the stop list opened on it.
        async Task<StopListPageViewModel> OpenStartedTrip(string vehicle = "TRK-101", string trailer = "TRL-201")
        {
            var settings = App.IocContainer.Resolve<IAppSettings>();
            // Single: the server plans exactly one trip for TRK-101 today, and its id is the one
            // started.
            var planned = (await api.ListTrips("TRK-101", DateTime.Today)).Single().trip;
            // The vehicle and trailer can differ from the planned ones; a null trailer starts the
            // truck alone; the odometer is 90150.
            var trip = await api.StartTrip(planned.tripRefId, vehicle, trailer, 90150, "", settings.DeviceAssetRefId, "", "", new Dictionary<int, decimal>());
            db.SaveTripWithStops(trip);
            // Both the database and the settings hold the started trip before the stop list opens.
            settings.TripRefId = trip.TripRefId;
            return OpenStopList();
        }

        StopListPageViewModel OpenStopList()
        {
            // Navigating the absolute path leaves only the stop list on the navigation page.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/StopListPage"));
            var stops = (StopListPageViewModel)watcher.Current.BindingContext;
            // The stop list is built on the RefreshTrip step, published on the main thread as the
            // app publishes it.
            mainThread.Invoke(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip));
            // The wait ends when the flattened list has any stop, so callers can tap one at once.
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any() == true, "the stops");
            return stops;
        }

        /// <summary>
        /// Finds the one stop matching the condition, failing if none or several do, and runs the
        /// list's selection command for it on the main thread.
        /// </summary>
        void Tap(StopListPageViewModel stops, Func<StopViewModel, bool> stop) => mainThread.Invoke(() => stops.StopItemSelectedCommand.Execute(stops.StopList.SelectMany(g => g).Single(stop)));

        [Fact]
        public async Task ALoadLineAtTheTerminalIsLoadedIntoTheTerminalsInventoryLocation()
        {
            // The load stop is the only stop of type Load on the started trip.
            Tap(await OpenStartedTrip(), s => s.Type == StopViewModel.StopType.Load);
            WaitFor(() => watcher.Current is LoadPage, "the load");
            var load = (LoadPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => load.LoadDetails?.Any() == true, "the load's lines");

            mainThread.Invoke(() => load.LoadDetailSelectedCommand.Execute(load.LoadDetails[0]));

            // The wait's label carries the dialogs seen, so a timeout shows what stopped the
            // navigation.
            WaitFor(() => watcher.Current is EditLoadDetailPage, "the load line: " + string.Join(" | ", Dialogs()));
            // The line offers a single inventory location, the load terminal's own.
            Assert.Equal("Riverside Terminal", ((EditLoadDetailPageViewModel)watcher.Current.BindingContext).InventoryLocations.Single().Name);
        }

        [Fact]
        public async Task ALineLoadedAsOrderedWhoseCompartmentIsCancelledStaysUnloaded()
        {
            var stops = await OpenStartedTrip();
            // The gasoline comes packaged, so the line can be loaded as ordered.
            var line = db.GetTable<LoadDetail>(d => d.ItemId == "GAS87").Single();
            // The unit of measure becomes cases and SaveLoadDetail writes it back before the load
            // page reads its lines.
            line.Uom = "cs";
            db.SaveLoadDetail(line);
            Tap(stops, s => s.Type == StopViewModel.StopType.Load);
            WaitFor(() => watcher.Current is LoadPage, "the load");
            var load = (LoadPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => load.LoadDetails?.Any() == true, "the load's lines");
            var row = load.LoadDetails.Single(r => r.ProductCode == "GAS87");
            // Starting the load is what lets the row be loaded as ordered, so the test waits on
            // CanLoadAsOrdered.
            mainThread.Invoke(() => load.StartLoadCommand.Execute(null));
            WaitFor(() => row.CanLoadAsOrdered, "the started load");
            // The location sheet is answered with the terminal's location and any other sheet
            // cancelled; the compartment prompt that follows gets the default prompt answer, null,
            // and is cancelled.
            answerSheet = sheet => sheet.Title == texts.GetString("LoadDetail_SelectLocationActionSheetTitle") ? "Riverside Terminal" : sheet.Cancel;

            mainThread.Invoke(() => row.ItemLoadedAsOrderedCommand.Execute(row));

            WaitFor(() => Dialogs().Any(d => d.StartsWith(texts.GetString("MainPage_T2T_EnterCompartmentPromptTitle"))), "the compartment: " + string.Join(" | ", Dialogs()));
            // The cancelled compartment leaves the row with no gross quantity and its only detail
            // with no location.
            Assert.Null(row.GrossQty);
            Assert.Null(row.Details.Single().InventoryLocationRefId);
        }

        [Fact]
        public async Task ANewTerminalForTheLoadClearsTheLinesLocationAtTheOldTerminal()
        {
            var stops = await OpenStartedTrip();
            // A second terminal and a location tied to it by AssociatedObjectRefId are inserted
            // locally.
            var lakeview = new Terminal { TerminalRefId = Guid.NewGuid(), Name = "Lakeview Terminal", TerminalId = "LVT" };
            db.BulkInsert(new List<Terminal> { lakeview }, false);
            db.BulkInsert(new List<InventoryLocation> { new InventoryLocation { InventoryLocationRefId = Guid.NewGuid(), Name = "Lakeview Terminal", AssociatedObjectRefId = lakeview.TerminalRefId } }, false);
            // The gasoline line was loaded into Riverside Terminal's location.
            var line = db.GetTable<LoadDetail>(d => d.ItemId == "GAS87").Single();
            // Before the terminal changes, the line holds the first terminal's location.
            line.InventoryLocationRefId = db.GetAllInventoryLocations().Single(l => l.Name == "Riverside Terminal").InventoryLocationRefId;
            db.SaveLoadDetail(line);
            Tap(stops, s => s.Type == StopViewModel.StopType.Load);
            WaitFor(() => watcher.Current is LoadPage, "the load");
            var load = (LoadPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => load.LoadDetails?.Any() == true, "the load's lines");
            // The terminal sheet is the one offering the new terminal, and it is answered with it;
            // other sheets are cancelled.
            answerSheet = sheet => sheet.Buttons.Contains("Lakeview Terminal") ? "Lakeview Terminal" : sheet.Cancel;

            mainThread.Invoke(() => load.SelectTerminalCommand.Execute(null));

            // The load's terminal in the database changes, and with it the line's location at the
            // old terminal is cleared.
            WaitFor(() => db.GetLoad(load.Load.LoadRefId).TerminalRefId == lakeview.TerminalRefId, "the load at the new terminal: " + string.Join(" | ", Dialogs()));
            Assert.Null(db.GetTable<LoadDetail>(d => d.ItemId == "GAS87").Single().InventoryLocationRefId);
        }

        [Fact]
        public async Task AnOrderIsRefusedOnlyWithTheRightPin()
        {
            var order = (await OpenStartedTrip()).StopList.SelectMany(g => g).Single(s => s.ID == "SO-2001");
            // The first PIN is wrong and the second is the company's; once both are used, prompts
            // return null.
            var pins = new Queue<string>(new[] { "1111", "7391" });
            answerPrompt = prompt => pins.Count > 0 ? pins.Dequeue() : null;
            // Every sheet is answered with its first button.
            answerSheet = sheet => sheet.Buttons.First();

            mainThread.Invoke(() => order.RejectCommand.Execute(order));
            // The wrong PIN raises the invalid-PIN dialog, and the order is still not rejected
            // afterwards.
            WaitFor(() => Dialogs().Contains($"{texts.GetString("Global_InvalidPIN")}: {texts.GetString("Global_InvalidPinMessage")}"), "the refused PIN");
            Assert.False(db.GetOrder(order.RefId, false).IsRejected);
            // The second attempt dequeues the right PIN.
            mainThread.Invoke(() => order.RejectCommand.Execute(order));

            WaitFor(() => db.GetOrder(order.RefId, false).IsRejected, "the refused order");
        }

        // Taps the order's stop on the stop list, then its line; out-of-sequence starts take the company's PIN.
        void OpenOrderLine(StopListPageViewModel stops, string orderNo)
        {
            // Every prompt gets the company's PIN.
            answerPrompt = prompt => "7391";
            var order = OpenOrder(stops, orderNo);
            // The first line's product decides which delivery page opens.
            mainThread.Invoke(() => order.OrderDetailSelectedCommand.Execute(order.Details[0]));
        }

        // Taps the order's stop on the stop list and waits for its lines: the order loads after the page shows and,
        // left loading, would run on into the next test's app.
        OrderPageViewModel OpenOrder(StopListPageViewModel stops, string orderNo)
        {
            Tap(stops, s => s.ID == orderNo);
            WaitFor(() => watcher.Current is OrderPage, "the order");
            var order = (OrderPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => order.Details?.Any() == true, "the order's lines");
            return order;
        }

        [Fact]
        public async Task TheSerializedAndTheTransportOrdersOpenTheirDeliveryPages()
        {
            // The driver takes the unmetered truck, so the transport trailer's bulk order is a transport drop.
            var stops = await OpenStartedTrip("TRK-102");
            // A BOL of 1000 is recorded for the item, so the transport line finds BOL inventory
            // when it opens.
            db.UpdateBolInventory(new BolInventory { ItemRefId = new Guid("0d000000-0000-4000-8000-000000000001"), BOLNumber = "BOL-1", Quantity = 1000, OpenDate = DateTimeOffset.Now });

            OpenOrderLine(stops, "SO-2021");
            WaitFor(() => watcher.Current is SerializedPackagedOrderDeliveryPage, "the serialized delivery: " + string.Join(" | ", Dialogs()));
            // OpenStopList rebuilds a stack with the stop list alone before the second order,
            // since the first delivery page is still on top.
            OpenOrderLine(OpenStopList(), "SO-2022");
            WaitFor(() => watcher.Current is TransportOrderDeliveryPage, "the transport delivery: " + string.Join(" | ", Dialogs()));
        }

        [Fact]
        public async Task AnOrdersFilesListTheCustomersFilesAndOpenTheDocument()
        {
            var order = OpenOrder(await OpenStartedTrip(), "SO-2001");
            // The files button is found among the page's elements by the command it is bound to,
            // and its command is run.
            var filesButton = Descendants(watcher.Current).OfType<ImageButton>().Single(b => b.Command == order.LaunchFilesCommand);
            mainThread.Invoke(() => filesButton.Command.Execute(null));
            // The page's type is checked through its binding context, and the files, listed by the
            // server, arrive later.
            WaitFor(() => (watcher.Current?.BindingContext as EntityFilesPageViewModel)?.FileList.Any() == true, "the files: " + string.Join(" | ", Dialogs()));
            var files = (EntityFilesPageViewModel)watcher.Current.BindingContext;
            // Two files are listed, in this order.
            Assert.Equal(new[] { "fuel-dock-tank", "dock-access" }, files.FileList.Select(f => f.FileName));
            string opened = null;
            // Launcher.Requested receives the path of each file the app asks to open.
            Xamarin.Essentials.Launcher.Requested = target => opened = target;

            mainThread.Invoke(() => files.ListItemSelectedCommand.Execute(files.FileList[1]));

            WaitFor(() => opened != null, "the document");
            // Cleared, so launches in later tests are not captured.
            Xamarin.Essentials.Launcher.Requested = null;
            // The opened file begins with %PDF, the PDF header, so the document was written out as
            // a readable file.
            Assert.StartsWith("%PDF", File.ReadAllText(opened));
        }

        [Fact]
        public async Task TruckNavigationToAnOrderOnAFrenchDeviceGetsTheCustomersCoordinates()
        {
            // With truck routing on, the map link carries the customer's coordinates.
            App.IocContainer.Resolve<IAppSettings>().UseTruckRouting = true;
            var order = OpenOrder(await OpenStartedTrip(), "SO-2001");
            string opened = null;
            Xamarin.Essentials.Launcher.Requested = target => opened = target;

            mainThread.Invoke(() =>
            {
                // Only the command runs under fr-FR, where the decimal separator is a comma, and
                // the culture is restored right after.
                var culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                order.LaunchMapCommand.Execute(null);
                CultureInfo.CurrentCulture = culture;
            });

            WaitFor(() => opened != null, "the navigation link");
            Xamarin.Essentials.Launcher.Requested = null;
            // The decoded link holds the coordinates with points and six decimals whatever the
            // culture: -89.58 prints as -89.580000.
            Assert.Contains("coordinateaddr|-89.580000|39.742000|", WebUtility.UrlDecode(opened));
        }

        [Fact]
        public async Task AClickOnAFoundFuelStationsPinAddsItAsAStop()
        {
            await OpenStartedTrip();
            // Geolocation.Current is set only while the GPS manager reads a position, with 3000
            // passed to GetLocationAsync, then cleared.
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(39.83, -89.64);
            await App.IocContainer.Resolve<IGpsManager>().GetLocationAsync(3000);
            Xamarin.Essentials.Geolocation.Current = null;
            // The search page is pushed onto the current stack by its name alone.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("PointOfInterestSearchPage"));
            var search = (PointOfInterestSearchPage)watcher.Current;
            // The map is the page's element named stopListMap.
            var map = (SolneRenMap)search.FindByName("stopListMap");

            mainThread.Invoke(() => ((PointOfInterestSearchPageViewModel)search.BindingContext).SearchButtonPressedCommand.Execute(null));
            // The found stations arrive as pins whose labels start with the station's name.
            WaitFor(() => map.Pins.Any(p => p.Label.StartsWith("Lakeside Cardlock North")), "the found stations");
            // SendMarkerClick raises the pin's marker click as a tap on it would.
            mainThread.Invoke(() => map.Pins.Single(p => p.Label.StartsWith("Lakeside Cardlock North")).SendMarkerClick());

            WaitFor(() => watcher.Current is ActivityPage, "the new stop");
            // The station is stored as an activity whose id starts with its name.
            Assert.Contains(db.GetTable<Activity>(), a => a.ActivityID.StartsWith("Lakeside Cardlock North"));
        }

        [Fact]
        public async Task TheTripsActivityOpensFromTheStopListStartsAndCompletes()
        {
            // ACT-1 is the started trip's activity stop.
            Tap(await OpenStartedTrip(), s => s.ID == "ACT-1");
            WaitFor(() => watcher.Current is ActivityPage, "the activity");
            var activity = (ActivityPageViewModel)watcher.Current.BindingContext;
            Assert.Equal("ACT-1", activity.Description);
            // Started out of sequence, with the company's PIN.
            answerPrompt = prompt => "7391";

            // The first StartStop starts the activity, asking for the PIN since it is out of
            // sequence.
            mainThread.Invoke(() => activity.StartStopCommand.Execute());
            WaitFor(() => activity.StartTime.HasValue, "the start: " + string.Join(" | ", Dialogs()));
            // The second StartStop completes it and returns to the stop list.
            mainThread.Invoke(() => activity.StartStopCommand.Execute());

            WaitFor(() => watcher.Current is StopListPage, "the completion: " + string.Join(" | ", Dialogs()));
            // Completion stamps RtdUTC on the stored activity.
            Assert.NotNull(db.GetTable<Activity>().Single(a => a.ActivityID == "ACT-1").RtdUTC);
        }

        [Fact]
        public async Task OnTheMeteredTruckTheRegistersAreReadAndPostedAndItsBulkLineOpensTheMeteredPage()
        {
            // TRK-101 with the meter set to MOCK, up to its prior cargo.
            var cargo = await OpenPriorCargo("TRK-101");
            // Compartment 1 starts with 300 of its one product.
            Assert.Equal(300, cargo.Compartments.Single(c => c.CompartmentName == "1").Products.Single().Quantity);
            Execute(() => cargo.NextButtonCommand.Execute(null), "PretripSummaryPage");
            // The metered truck does go through the totalizers page.
            Assert.Contains("PretripTotalizersPage", Shown());
            var summary = (PretripSummaryPageViewModel)watcher.Current.BindingContext;
            // The summary holds one totalizer reading; it is cast to double? to be compared with
            // the server's value.
            var totalizer = (double?)Assert.Single(summary.Totalizers).Totalizer;
            Execute(summary.StartTripCommand.Execute, "StopListPage");

            Assert.True(totalizer > 0);
            // The server stores it as the trip's first pre-trip totalizer.
            Assert.Equal(totalizer, (await api.GetTripUpdates()).PreTripTotalizer1);
            Assert.True(App.IocContainer.Resolve<IAppSettings>().IsVehicleMetered);
            // The pre-trip snapshot is queued as a message whose JSON data holds the PRETRIP
            // operation.
            var snapshot = db.GetMessageQtoProcess().Select(m => m.MsgData).Single(d => d.Contains("\"operation\":\"PRETRIP\""));
            // The snapshot lists ULSD in compartment 1 with 300.0, fields in this order and
            // description null.
            Assert.Contains("\"itemId\":\"ULSD\",\"description\":null,\"compartment\":\"1\",\"quantity\":300.0", snapshot);
            var order = db.GetOrder(db.GetOrders().Single(o => o.OrderNo == "SO-2001").OrderRefId);
            // This time useAutoMeters is true for the order.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/OrderPage", new NavigationParameters { { "order", order }, { "useAutoMeters", true } }));
            var orderPage = (OrderPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => orderPage.Details?.Count == 1);
            // The bulk line opens the metered delivery page.
            Execute(() => orderPage.OrderDetailSelectedCommand.Execute(orderPage.Details[0]), "BulkMeteredOrderDeliveryPage");
        }

        [Fact]
        public void TheTermsPageTakesOkOnceItsPageHasLoaded()
        {
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/TermsOfServicePage"));
            var terms = (TermsOfServicePageViewModel)watcher.Current.BindingContext;
            // Accepted alone does not enable OK; OkCommand's CanExecute turns true only after the
            // page has loaded, so the test waits on it.
            terms.Accepted = true;

            WaitFor(() => terms.OkCommand.CanExecute(null), "the terms page");
        }

        [Fact]
        public void ChatWithDispatchIsOfferedAndTwoSentMessagesAreListedWhenTheChatIsOpenedAgain()
        {
            // Only the sheet offering chat with dispatch is answered with it; any other sheet is
            // cancelled.
            answerSheet = sheet => sheet.Buttons.Contains(texts.GetString("Global_ChatWithDispatch")) ? texts.GetString("Global_ChatWithDispatch") : sheet.Cancel;
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage"));
            // The main page is the navigation page's root, and its view model stays there while
            // the chat and find-trip pages are pushed above it.
            var main = (MainPageViewModel)((NavigationPage)Application.Current.MainPage).RootPage.BindingContext;
            // With no trip, MainPage goes on to find one.
            WaitFor(() => watcher.Current is FindTripPage && App.IocContainer.Resolve<ITwilioChatHelper>().IsConnected, "the chat");
            var chat = OpenChat();
            foreach (var text in new[] { "Ten minutes out", "Arrived" })
            {
                // Each message is typed and sent on the main thread, in order.
                mainThread.Invoke(() =>
                {
                    chat.OutgoingMessage = text;
                    chat.SendCommand.Execute(null);
                });
            }
            // Back from the chat returns to the find-trip page under it.
            mainThread.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());
            WaitFor(() => watcher.Current is FindTripPage, "the page under the chat");

            // A new chat view model lists the two messages from the chat's history, in the order
            // sent.
            Assert.Equal(new[] { "Ten minutes out", "Arrived" }, OpenChat().MessageList.Select(m => m.MessageBody));

            DispatcherChatPageViewModel OpenChat()
            {
                // The toolbar command raises the sheet answered above.
                mainThread.Invoke(main.ToolbarCommand.Execute);
                WaitFor(() => watcher.Current is DispatcherChatPage, "the chat page");
                return (DispatcherChatPageViewModel)watcher.Current.BindingContext;
            }
        }

        [Fact]
        public async Task TheStopListsMapPinsTheLoadByItsTicketNumberAtItsTerminal()
        {
            var stops = await OpenStartedTrip();
            // Every sheet is answered with the map view entry.
            answerSheet = sheet => texts.GetString("StopListPage_Menu_MapView");

            Execute(() => stops.MenuCommand.Execute(null), "StopListMapPage");

            var map = (SolneRenMap)watcher.Current.FindByName("stopListMap");
            // Pins are added after the page appears; the terminal's pin is found by its address.
            WaitFor(() => map.Pins.Any(p => p.Address == "Riverside Terminal"), "the terminal's pin");
            var pin = map.Pins.Single(p => p.Address == "Riverside Terminal");
            // Its label is the load's ticket number and its position the terminal's, compared as
            // exact doubles.
            Assert.Equal(("LT-7001", 39.829, -89.64), (pin.Label, pin.Position.Latitude, pin.Position.Longitude));
        }

        [Fact]
        public async Task TenJugsDeliveredCostTenJugPricesAndLeaveTheTruckTenFewer()
        {
            // The truck's stock as the prior cargo page stores it; the trip runs on the truck with no compartments, alone.
            var stock = (await api.GetInventoryForAsset("TRK-102")).Inventory;
            // The truck's server stock is stored locally, so the delivery takes from a known
            // quantity.
            db.SaveInventoryFromDTOs(stock);
            // TRK-102 with a null trailer starts the trip on the truck alone.
            OpenOrderLine(await OpenStartedTrip("TRK-102", null), "SO-2002");
            WaitFor(() => watcher.Current is PackagedOrderDeliveryPage, "the jugs' line");
            var delivery = (PackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext;
            // The delivery page sits above the navigation page, so the navigation page's current
            // page is still the order page.
            var order = (OrderPageViewModel)((NavigationPage)app.MainPage).CurrentPage.BindingContext;
            var reads = 0;
            // reads counts each change of the order page's Order property.
            order.PropertyChanged += (sender, e) => reads += e.PropertyName == nameof(order.Order) ? 1 : 0;
            // Ten jugs on the line.
            delivery.DeliverQty = 10;
            mainThread.Invoke(() => delivery.SaveCommand.Execute(null));
            // The order page reads the order on the saved line's news, and again once it is back.
            WaitFor(() => watcher.Current is OrderPage && reads >= 2, "the saved line");
            // Ten jugs at 13.75: 10 * 13.75 = 137.5 as the order's total price.
            Assert.Equal(10 * 13.75, order.OrderTotalPrice);

            // The other line as ordered; the order's completion is asked once, and taken.
            answerSheet = sheet => texts.GetString("OrderPage_Menu_DeliverAsOrdered");
            // Earlier dialogs are cleared, so the completion question is counted from here.
            ClearLogs();
            Execute(() => order.MenuCommand.Execute(null), "OrderSummaryPage");
            Execute(() => ((OrderSummaryPageViewModel)watcher.Current.BindingContext).OkCommand.Execute(null), "CompleteOrderPage");
            SignAndComplete();

            WaitFor(() => db.GetOrder(order.Order.OrderRefId).IsComplete, "the completed order");
            // The completion question appears exactly once over summary, completion and signature.
            Assert.Single(Dialogs(), d => d.EndsWith(texts.GetString("OrderPage_CompleteOrderConfirmText")));
            var jugs = db.GetInventoryForVehicle(db.GetTrip().VehicleRefId).Single(i => i.ItemID == "DEF25");
            // The truck's DEF25 ends ten below the server stock stored at the start.
            Assert.Equal(stock.Single(i => i.itemId == "DEF25").qtyoh - 10, jugs.QtyOH);
        }

        [Fact]
        public async Task UnloadOfFourDef25MovesFourAndTheServerReceivesTheTransaction()
        {
            await OpenStartedTrip("TRK-102", null);
            // The truck's stock, as the prior cargo page stores it.
            db.SaveInventoryFromDTOs((await api.GetInventoryForAsset("TRK-102")).Inventory);
            // The inventory menu is pushed by name onto the stop list's stack.
            Execute(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("InvMgmtMainMenuPage"), "InvMgmtMainMenuPage");
            var menu = (InvMgmtMainMenuPageViewModel)watcher.Current.BindingContext;
            // VehicleInventory fills after the page shows, so the choice is made only then.
            WaitFor(() => menu.VehicleInventory != null, "the truck's stock");
            // DEF25 and the unload operation are chosen on the menu's view model.
            menu.SelectedInventory = menu.VehicleInventory.Single(i => i.ItemID == "DEF25");
            menu.SelectedOperation = menu.Operations.Single(o => o.OperationName == Inventory.INV_OP_UNLOAD.OperationName);
            Execute(() => menu.StartCommand.Execute(null), "InvMgmtOperationsPage");
            var page = (InvMgmtOperationsPage)watcher.Current;
            var unload = (InvMgmtOperationsPageViewModel)page.BindingContext;
            // The unload has one destination parent and one location, both taken with Single.
            unload.SelectedDestinationParent = unload.DestinationParents.Single();
            unload.DestinationInvLocation = unload.DestinationLocations.Single();
            // The driver types 4 into the unloaded quantity box.
            var unloadView = (ContentView)((ContentView)page.FindByName("quantityContentView")).Content;
            // The quantity box is the numeric text box in the second child of the view's grid; the
            // path follows the page's layout.
            var quantity = (SfNumericTextBox)((SfTextInputLayout)((Grid)unloadView.Content).Children[1]).InputView;
            mainThread.Invoke(() =>
            {
                // SendCompleted raises the box's Completed event after the text is set, so the
                // value 4 is taken as typed.
                quantity.Text = "4";
                quantity.SendCompleted();
            });
            mainThread.Invoke(() => unload.CompleteCommand.Execute(null));
            WaitFor(() => watcher.Current is InvMgmtMainMenuPage, "the completed unload: " + string.Join(" | ", Dialogs()));

            // One inventory transaction of 4 is stored.
            Assert.Equal(4, db.GetTable<InventoryTxn>().Single().Qty);
            Assert.True(await App.IocContainer.Resolve<ISyncWorker>().PostInventoryTransactions());
            // After posting, the server holds 32 DEF25 on TRK-102.
            Assert.Equal(32, (await api.GetInventoryForAsset("TRK-102")).Inventory.Single(i => i.itemId == "DEF25").qtyoh);
        }

        [Fact]
        public async Task TheEventTypePickerListsTheTypesByDescriptionAndTheChosenOneIsLogged()
        {
            var stops = await OpenStartedTrip();
            // Every sheet is answered with the log-event entry.
            answerSheet = sheet => texts.GetString("StopListPage_Menu_LogEvent");
            mainThread.Invoke(() => stops.MenuCommand.Execute(null));
            WaitFor(() => watcher.Current is EventLogPage, "the event log page");
            var page = watcher.Current;
            // The page has one picker, of event types.
            var picker = Descendants(page).OfType<Picker>().Single();
            // The types are listed by description, not by code.
            Assert.Equal(new[] { "Break", "Traffic delay" }, picker.Items);

            // Index 1 is the second description.
            mainThread.Invoke(() => picker.SelectedIndex = 1);
            // The page's only toolbar item saves the event.
            mainThread.Invoke(() => page.ToolbarItems.Single().Command.Execute(null));

            // The event is queued as a PostEvent message; its data carries DELAY, the chosen
            // type's code.
            WaitFor(() => db.GetMessageQtoProcess().Any(m => m.MsgType == "PostEvent"), "the logged event");
            Assert.Contains("\"eventCode\":\"DELAY\"", db.GetMessageQtoProcess().Single(m => m.MsgType == "PostEvent").MsgData);
        }

        /// <summary>
        /// Runs the action on the main thread, waits for it there, then waits until the page is
        /// logged as shown; a page already logged since the last ClearLogs satisfies the wait at
        /// once.
        /// </summary>
        void Execute(Action execute, string page)
        {
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => Shown().Contains(page), page);
        }

        // The trip planned on TRK-101 opened on FindTripDetailsPage, with the odometer entered.
        async Task<FindTripDetailsPageViewModel> OpenTripOnTruck101(double odometer)
        {
            // The one trip planned for TRK-101 today.
            var trip = (await api.ListTrips("TRK-101", DateTime.Today)).Single().trip;
            // The trip is passed as selectedTrip, the parameter the details page reads.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/FindTripDetailsPage", new NavigationParameters { { "selectedTrip", trip } }));
            var details = (FindTripDetailsPageViewModel)watcher.Current.BindingContext;
            // The odometer is set on the view model directly.
            details.Odometer = odometer;
            return details;
        }

        [Fact]
        public async Task AnOdometerAnOrderOfMagnitudeBelowTheTrucksLastReadingIsQuestioned()
        {
            // 4821 is far below the 90150 the other tests enter.
            var details = await OpenTripOnTruck101(4821);

            // Next still reaches prior cargo, since the default answer, yes, confirms the reading.
            Execute(() => details.NextButtonCommand.Execute(null), "PriorCargoPage");

            Assert.Contains(Dialogs(), d => d.StartsWith(texts.GetString("FindTripPage_ConfirmOdometerConfirmTitle") + ":"));
        }

        [Fact]
        public async Task NextWithTheRequiredOdometerLeftEmptyAsksForTheReading()
        {
            var details = await OpenTripOnTruck101(90150);
            // The reading is cleared after it was set.
            details.Odometer = null;

            mainThread.Invoke(() => details.NextButtonCommand.Execute(null));

            // Both the error dialog's title and text come from the resources.
            WaitFor(() => Dialogs().Contains($"{texts.GetString("Global_Error")}: {texts.GetString("FindTripPage_Validation_OdometerReading")}"), "the odometer asked for");
        }

        [Fact]
        public async Task WhereNewLoadsAreNotAllowedTheFoundTripOffersNoLoadToBuild()
        {
            await OpenTripOnTruck101(90150);

            // The build-load check box is found by its resource text.
            var buildLoad = Descendants(watcher.Current).OfType<Syncfusion.XForms.Buttons.SfCheckBox>().Single(c => c.Text == texts.GetString("FindTripPage_BuildLoadLabelText"));
            Assert.False(buildLoad.IsVisible);
        }

        [Fact]
        public async Task AfterTheDispatcherClaimsAnOrderOntoTheTripALaterEtaChangeReachesTheStopList()
        {
            var stops = await OpenStartedTrip();
            var sync = App.IocContainer.Resolve<ISyncWorker>();
            // The server moves the order with that id onto the trip.
            Assert.True(await api.ClaimOrderForTrip(db.GetTrip().TripRefId, new Guid("5a000000-0000-4000-8000-000000000003")));
            await sync.GetTripUpdates();
            // The on-the-way message with 45 is queued, then posted, which changes the order's ETA
            // on the server.
            App.IocContainer.Resolve<IPODHelpers>().CreateDriverOnTheWayMessage(db.GetOrders().Single(o => o.OrderNo == "SO-2002").OrderRefId, null, "45");
            Assert.True(await sync.PostMessages());
            // The new ETA is read from the server.
            var eta = (await api.GetTripUpdates()).Orders.Single(o => o.OrderNo == "SO-2002").Eta;

            // A second pull brings the new ETA down.
            await sync.GetTripUpdates();

            // The stop's SortDate follows the new ETA.
            WaitFor(() => stops.StopList.SelectMany(g => g).Any(s => s.ID == "SO-2002" && s.SortDate == eta), "the new ETA");
        }

        [Fact]
        public async Task TheTotalizersPageRefusesAZeroTotalizerWithItsWarningOnly()
        {
            var details = await OpenTripOnTruck101(48300);
            Execute(() => details.NextButtonCommand.Execute(null), "PriorCargoPage");
            var cargo = (PriorCargoPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => cargo.Compartments.Any(c => c.Products.Any()), "the truck's stock");
            // TRK-101 is metered, so Next on prior cargo goes to the totalizers page.
            Execute(() => cargo.NextButtonCommand.Execute(null), "PretripTotalizersPage");
            var totalizers = (PretripTotalizersPageViewModel)watcher.Current.BindingContext;
            var warning = texts.GetString("PretripTotalizersPage_eMetersTotalizerWithZeroGallonsAlertText");

            // With no meter connected the register reads 0; Next is refused twice, the second time after all the first refusal showed.
            for (var i = 1; i <= 2; i++)
            {
                // Each round waits for the i-th warning before the next press; i is 1, then 2.
                mainThread.Invoke(totalizers.NextButtonCommand.Execute);
                WaitFor(() => Dialogs().Count(d => d.Contains(warning)) == i, "the warning");
            }

            // No navigation error for the pre-trip summary page appears: the refusal stops Next
            // before it navigates.
            Assert.DoesNotContain(Dialogs(), d => d.Contains(string.Format(texts.GetString("Global_GenericNavigationErrorFormat"), "pre-trip summary page", "")));
        }

        // The planned trip taken on the vehicle (TRK-101 with its mock meter), up to its prior cargo with the truck's stock shown.
        async Task<PriorCargoPageViewModel> OpenPriorCargo(string vehicle)
        {
            // MeterURL MOCK, applied by RebindMeter, gives the app a meter that answers without
            // hardware.
            App.IocContainer.Resolve<IAppSettings>().MeterURL = "MOCK";
            App.RebindMeter();
            var details = await OpenTripOnTruck101(90150);
            // Any vehicle other than TRK-101 is taken as a different actual vehicle.
            details.IsActualVehicleDifferent = vehicle != "TRK-101";
            details.ActualVehicle = vehicle;
            Execute(() => details.NextButtonCommand.Execute(null), "PriorCargoPage");
            var cargo = (PriorCargoPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => cargo.Compartments.Any(c => c.Products.Any()), "the truck's stock");
            return cargo;
        }

        // Next and Start trip from prior cargo up to the built stop list, then the inventory's corrections posted; the vehicle's stock on the server.
        async Task<List<Models.DTO.InventoryDTO>> StartTripAndPostCorrections(PriorCargoPageViewModel cargo, string vehicle)
        {
            Execute(() => cargo.NextButtonCommand.Execute(null), "PretripSummaryPage");
            Execute(((PretripSummaryPageViewModel)watcher.Current.BindingContext).StartTripCommand.Execute, "StopListPage");
            var stops = StopList();
            // The stop list is built and the instructions page shown before the corrections are
            // posted.
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any() == true && Shown().Contains("TripInstructionsPage"), "the trip's stops");
            // Posting the inventory transactions sends the prior cargo's corrections.
            Assert.True(await App.IocContainer.Resolve<ISyncWorker>().PostInventoryTransactions());
            // The vehicle's stock on the server, after the corrections.
            return (await api.GetInventoryForAsset(vehicle)).Inventory;
        }

        [Fact]
        public async Task PriorCargoOfTheMeteredTruckHoldsInEachCompartmentAtMostItsCapacity()
        {
            var cargo = await OpenPriorCargo("TRK-101");
            // Compartments 1 and 2 hold at most 2500 and 1500.
            Assert.Equal(new[] { 2500.0, 1500.0 }, new[] { "1", "2" }.Select(n => cargo.Compartments.Single(c => c.CompartmentName == n).Capacity));
            var diesel = cargo.Compartments.Single(c => c.CompartmentName == "1").Products.Single();

            // 3000 exceeds compartment 1's 2500, so the overload alert is shown and the quantity
            // kept.
            answerPrompt = prompt => "3000";
            mainThread.Invoke(() => cargo.EditCompartmentItemCommand.Execute(diesel));
            WaitFor(() => Dialogs().Any(d => d.StartsWith(texts.GetString("PretripInventoryPage_CompartmentOverloadAlertTitle"))), "the refusal");
            // 350 fits, and is taken.
            answerPrompt = prompt => "350";
            mainThread.Invoke(() => cargo.EditCompartmentItemCommand.Execute(diesel));

            WaitFor(() => diesel.Quantity == 350, "the quantity taken");
        }

        [Fact]
        public async Task ACompartmentCardAddsAProductToCompartmentTwoAndEmptiesCompartmentOneAndTheServerTakesBoth()
        {
            var cargo = await OpenPriorCargo("TRK-101");
            var one = cargo.Compartments.Single(c => c.CompartmentName == "1");
            var two = cargo.Compartments.Single(c => c.CompartmentName == "2");
            // Compartment 2's add button is tapped through its card.
            TapOnCard(two, two.AddProductCommand);
            WaitFor(() => watcher.Current is ProductSearchPage, "the product search");
            var search = (ProductSearchPageViewModel)watcher.Current.BindingContext;
            // The search is filtered to the one product GAS87.
            search.Filter = "GAS87";
            mainThread.Invoke(search.SearchButtonPressedCommand.Execute);
            WaitFor(() => search.Products?.Count == 1, "the product");
            // The quantity prompt gets 400.
            answerPrompt = prompt => "400";
            mainThread.Invoke(() => search.ListItemSelectedCommand.Execute(search.Products[0]));
            WaitFor(() => two.Products.Any(), "the product in compartment 2");
            // Compartment 1 is emptied through its card.
            TapOnCard(one, one.EmptyCompartmentCommand);
            WaitFor(() => !one.Products.Any(), "the emptied compartment");

            // The new product is not on a retained BOL.
            answerAlert = alert => alert.Title != texts.GetString("MeteredDeliveryPage_HaveBolPromptTitle");
            // Next and Start trip post the corrections.
            var onServer = await StartTripAndPostCorrections(cargo, "TRK-101");
            // The server holds 400 GAS87 and no ULSD, the emptied product.
            Assert.Equal(400, onServer.Single(i => i.itemId == "GAS87").qtyoh);
            Assert.DoesNotContain(onServer, i => i.itemId == "ULSD");

            // A tap on the card the page shows for the compartment.
            void TapOnCard(object compartment, System.Windows.Input.ICommand command) => mainThread.Invoke(() =>
            {
                // A card is built from the list's item template and bound to the compartment, so
                // its button runs the compartment's command as a tap on the shown card would.
                var card = (View)((CollectionView)watcher.Current.FindByName("inventoryListView")).ItemTemplate.CreateContent();
                card.BindingContext = compartment;
                // The button is matched by its bound command; SendClicked raises its click.
                card.Descendants().OfType<Button>().Single(b => b.Command == command).SendClicked();
            });
        }

        [Fact]
        public async Task APackagedProductEditedInPriorCargoKeepsItsQuantityWhichTheServerTakes()
        {
            var cargo = await OpenPriorCargo("TRK-102");
            // DEF25 on TRK-102.
            var jugs = cargo.Compartments.SelectMany(c => c.Products).Single(p => p.ItemId == "DEF25");
            // The quantity prompt gets 30.
            answerPrompt = prompt => "30";
            mainThread.Invoke(() => cargo.EditCompartmentItemCommand.Execute(jugs));
            WaitFor(() => jugs.Quantity == 30, "the quantity taken");

            // The server keeps 30 DEF25 on TRK-102.
            Assert.Equal(30, (await StartTripAndPostCorrections(cargo, "TRK-102")).Single(i => i.itemId == "DEF25").qtyoh);
        }
    }
}
