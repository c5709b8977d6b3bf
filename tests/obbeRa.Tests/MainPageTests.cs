using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using obbeRa.Host;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// MainPage's commands on the view model bound to it, with the app started through HostInitializer
    /// (no server URL set); each shows the page or dialog its handler leads to.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class MainPageTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-main-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        readonly List<string> seen = new List<string>();
        readonly MainThread mainThread;
        readonly MainPageViewModel viewModel;
        string sheetChoice;

        public MainPageTests()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", folder);
            mainThread = MainThread.Start();
            HostForms.Init(mainThread);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Add($"{alert.Title}: {alert.Message}");
                alert.SetResult(true);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Add($"{sheet.Title}: {string.Join(", ", sheet.Buttons)}");
                sheet.SetResult(sheetChoice ?? sheet.Cancel);
            });
            var watcher = new PageWatcher();
            watcher.Shown += page => Add(page.GetType().Name);
            mainThread.Run(() =>
            {
                var app = new App(new HostInitializer());
                watcher.Watch(app);
                app.SendStart();
                return Task.FromResult(app);
            });
            WaitFor(() => seen.Contains("SettingsPage"));
            // MainPage, as the log-in leads to it; with no trip it starts the pre-trip checks itself.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/MainPage"));
            viewModel = mainThread.Run(() => Task.FromResult((MainPageViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext));
            WaitFor(() => seen.Any(s => s.StartsWith("Pre trip test failure:")) && !viewModel.IsBusy);
            lock (seen) seen.Clear();
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
        }

        [Fact]
        public void StartTripRunsThePretripChecksWhichStopWithoutAServer()
        {
            Execute(viewModel.StartTripCommand.Execute);

            Assert.Contains(Seen(), s => s.StartsWith("Pre trip test failure:"));
        }

        static void StoreTrip()
        {
            var trip = DeliveryDbTests.NewTrip("Lakeside Farm");
            trip.VehicleRefId = Guid.NewGuid();
            var db = App.IocContainer.Resolve<IDeliveryDb>();
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId, AssetID = "TRUCK1" } }, false);
            db.SaveTripWithStops(trip);
        }

        [Fact]
        public void ViewTripOpensTheStopList()
        {
            StoreTrip();

            Execute(() => viewModel.ViewTripCommand.Execute(false));

            Assert.Contains("StopListPage", Seen());
        }

        [Fact]
        public void InventoryOpensTheInventoryMenuOfTheTrip()
        {
            StoreTrip();

            Execute(viewModel.InventoryCommand.Execute);

            Assert.Contains("InvMgmtMainMenuPage", Seen());
        }

        [Fact]
        public void EndTripNeedsTheServer()
        {
            Execute(viewModel.EndTripCommand.Execute);

            Assert.Contains("Not connected: No internet connection", Seen());
        }

        [Fact]
        public void TheMenuOffersLogOutWithoutATripAndOpensAbout()
        {
            sheetChoice = "About";

            mainThread.Invoke(viewModel.ToolbarCommand.Execute);
            WaitFor(() => seen.Contains("AboutPage"));

            Assert.Contains("Menu: Settings, Sync now, Log out, About", Seen());
            Assert.Contains("AboutPage", Seen());
        }

        [Fact]
        public void TheChatButtonOpensTheDispatcherChat()
        {
            mainThread.Invoke(viewModel.ReadMessagesCommand.Execute);
            WaitFor(() => seen.Contains("DispatcherChatPage"));

            Assert.Contains("DispatcherChatPage", Seen());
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
            var before = Seen().Count;
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => seen.Count > before && !viewModel.IsBusy);
        }

        void Add(string text)
        {
            lock (seen) seen.Add(text);
        }

        List<string> Seen()
        {
            lock (seen) return seen.ToList();
        }

        void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline)
            {
                lock (seen)
                {
                    if (condition()) return;
                }
                Thread.Sleep(100);
            }
        }
    }
}
