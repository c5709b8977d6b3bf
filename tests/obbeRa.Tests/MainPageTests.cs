/*
 * Drives MainPage's view model inside a started app. The constructor waits for the settings page,
 * navigates to MainPage, waits for the pre-trip failure alert that opening it raises, then clears
 * the logs so each test sees only its own dialogs and pages. Tests seed trips straight into the
 * database, run a command on the main thread, and assert on the dialog and page logs or on the
 * next page's view model. Action sheets are answered with sheetChoice, or cancelled when it is
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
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
    /// MainPage's commands on the view model bound to it, with the app started through HostInitializer
    /// (no server URL set); each shows the page or dialog its handler leads to.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class MainPageTests : AppTestBase
    {
        readonly MainPageViewModel viewModel;
        string sheetChoice;

        public MainPageTests()
        {
            // A test sets sheetChoice to a button's text before opening a menu. When it is left
            // null, every sheet is cancelled.
            answerSheet = sheet => sheetChoice ?? sheet.Cancel;
            // With no server URL the app ends start-up on SettingsPage. Waiting for it means
            // start-up navigation has finished before the test replaces the stack.
            WaitFor(() => watcher.Current is SettingsPage);
            // MainPage, as the log-in leads to it; with no trip it starts the pre-trip checks itself.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage"));
            // The view model is read on the main thread from the current page of the
            // NavigationPage that the absolute navigation just built.
            viewModel = mainThread.Run(() => Task.FromResult((MainPageViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext));
            // Waiting for IsBusy to clear as well keeps the checks' handler from logging into a
            // test after ClearLogs.
            WaitFor(() => Dialogs().Any(s => s.StartsWith(texts.GetString("MainPage_PreTripTest_FailureAlertTitle") + ":")) && !viewModel.IsBusy);
            ClearLogs();
        }

        [Fact]
        public void StartTripRunsThePretripChecksWhichStopWithoutAServer()
        {
            Execute(viewModel.StartTripCommand.Execute);

            Assert.Contains(Dialogs(), s => s.StartsWith(texts.GetString("MainPage_PreTripTest_FailureAlertTitle") + ":"));
        }

        /// <summary>
        /// Seeds a trip whose first order departs 30 minutes after its arrival, unless asked not
        /// to. It also adds an asset whose id is the trip's vehicle, coded like NewTrip's
        /// VehicleCode.
        /// </summary>
        void StoreTrip(bool plannedDeparture = true)
        {
            var trip = DeliveryDbTests.NewTrip("Lakeside Farm");
            if (plannedDeparture)
                trip.Orders[0].Etd = trip.Orders[0].Eta.Value.AddMinutes(30);
            trip.VehicleRefId = Guid.NewGuid();
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId, AssetID = "TRUCK1" } }, false);
            db.SaveTripWithStops(trip);
        }

        [Fact]
        public void ViewTripOpensTheStopList()
        {
            StoreTrip();

            Execute(() => viewModel.ViewTripCommand.Execute(false));

            Assert.Contains("StopListPage", Shown());
        }

        [Fact]
        public void AfterABackPressFromAnOrderTheStopListTakesATapOnAStop()
        {
            StoreTrip();
            Execute(() => viewModel.ViewTripCommand.Execute(false));
            var stopList = (StopListPageViewModel)watcher.Current.BindingContext;
            // The list is built on a trip refresh; opening the page alone leaves it empty.
            App.IocContainer.Resolve<IEventAggregator>().GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip);
            WaitFor(() => stopList.StopList?.Count > 0, "the stops");
            // Two rounds: each tap must open one more OrderPage (the count reaches 1, then 2).
            // This shows the list still acts on a tap after a back press.
            for (var opened = 1; opened <= 2; opened++)
            {
                // Picks the first stop of the Order type across all of the list's groups.
                mainThread.Invoke(() => stopList.StopItemSelectedCommand.Execute(stopList.StopList.SelectMany(g => g).First(s => s.Type == StopViewModel.StopType.Order)));
                WaitFor(() => Shown().Count(p => p == "OrderPage") == opened, "the order");
                mainThread.Invoke(() => Application.Current.MainPage.SendBackButtonPressed());
                WaitFor(() => watcher.Current is StopListPage, "the stop list");
            }
        }

        [Fact]
        public void TheStopListListsAnOrderWithAPlannedArrivalButNoPlannedDeparture()
        {
            StoreTrip(plannedDeparture: false);
            Execute(() => viewModel.ViewTripCommand.Execute(false));
            var stopList = (StopListPageViewModel)watcher.Current.BindingContext;

            App.IocContainer.Resolve<IEventAggregator>().GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip);

            // "SO-1" is the OrderNo NewTrip gives the order. The test passes once a stop with that
            // ID is listed even though the order has no Etd.
            WaitFor(() => stopList.StopList?.SelectMany(g => g).Any(s => s.ID == "SO-1") == true, "the order's stop");
        }

        [Fact]
        public void InventoryOpensTheInventoryMenuOfTheTrip()
        {
            StoreTrip();

            Execute(viewModel.InventoryCommand.Execute);
            // The menu reads the truck's stock in the background when it opens.
            WaitFor(() => (watcher.Current?.BindingContext as InvMgmtMainMenuPageViewModel)?.VehicleInventory != null, "the truck's stock");

            Assert.Contains("InvMgmtMainMenuPage", Shown());
        }

        [Fact]
        public void EndTripNeedsTheServer()
        {
            Execute(viewModel.EndTripCommand.Execute);

            Assert.Contains($"{texts.GetString("Global_NotConnected")}: {texts.GetString("MainPage_EndTrip_NoInternetConnection")}", Dialogs());
        }

        [Fact]
        public void TheMenuOffersLogOutWithoutATripAndOpensAbout()
        {
            sheetChoice = texts.GetString("Global_About");

            mainThread.Invoke(viewModel.ToolbarCommand.Execute);
            WaitFor(() => Shown().Contains("AboutPage"));

            // With no trip stored, the menu is expected to hold exactly these four buttons in this
            // order.
            Assert.Contains($"{texts.GetString("Global_Menu")}: {string.Join(", ", new[] { "Global_Settings", "Global_SyncNow", "Global_LogOut", "Global_About" }.Select(texts.GetString))}", Dialogs());
            Assert.Contains("AboutPage", Shown());
        }

        [Fact]
        public void AboutOffersSendFeedbackWhichZipsTheDatabaseIntoTheCache()
        {
            // Reuses the menu test to reach AboutPage with logs in place, then changes the sheet
            // answer before opening the About menu.
            TheMenuOffersLogOutWithoutATripAndOpensAbout();
            sheetChoice = texts.GetString("AboutPage_MoreMenu_SendFeedback");

            mainThread.Invoke(() => ((AboutPageViewModel)watcher.Current.BindingContext).ToolbarCommand.Execute(null));

            // The cache folder may not exist until the zip is written, so its existence is checked
            // before the files are listed.
            WaitFor(() => Directory.Exists(Xamarin.Essentials.FileSystem.CacheDirectory) && Directory.GetFiles(Xamarin.Essentials.FileSystem.CacheDirectory, "solneRen_*.zip").Any(), "the feedback zip");
        }

        [Fact]
        public void TheChatButtonOpensTheDispatcherChat()
        {
            mainThread.Invoke(viewModel.ReadMessagesCommand.Execute);
            WaitFor(() => Shown().Contains("DispatcherChatPage"));

            Assert.Contains("DispatcherChatPage", Shown());
        }

        [Fact]
        public void DialogsAreStillAnsweredAfterFortyNavigationsAndACollection()
        {
            var navigation = App.IocContainer.Resolve<INavigationService>();
            // Twenty rounds of forward and back make forty navigations. The collection that
            // follows checks that the MessagingCenter subscriptions in AppTestBase still answer
            // dialogs.
            for (var i = 0; i < 20; i++)
            {
                mainThread.Run(() => navigation.NavigateAsync("AboutPage"));
                mainThread.Run(() => navigation.GoBackAsync());
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();

            EndTripNeedsTheServer();
        }

        [Fact]
        public void FindTripDetailsPageViewModelIsBuiltByTheContainer()
        {
            Assert.NotNull(mainThread.Run(() => Task.FromResult(App.IocContainer.Resolve<FindTripDetailsPageViewModel>())));
        }

        /// <summary>
        /// Runs a command as a tap does and waits until its handler has ended.
        /// </summary>
        void Execute(Action execute)
        {
            // The counts are summed, so any new dialog or page counts as progress. A command that
            // shows neither would hit the 60-second timeout in WaitFor.
            var before = Dialogs().Count + Shown().Count;
            // Wrapping the call in Task.FromResult makes Run return only once execute has run on
            // the main thread.
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => Dialogs().Count + Shown().Count > before && !viewModel.IsBusy);
        }
    }
}
