using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using obbeRa.Host;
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
    /// A trip found and started from FindTripDetailsPage through PretripSummaryPage, in the App started
    /// through HostInitializer and logged in to the server stand-in; dialogs are answered yes.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class StartTripTests : IAsyncLifetime
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-start-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        readonly List<string> seen = new List<string>();
        readonly PageWatcher watcher = new PageWatcher();
        MainThread mainThread;
        WebApplication server;
        ISolneRenAPI api;

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", folder);
            server = await obbeRa.Server.Program.StartAsync(Path.Combine(AppContext.BaseDirectory, "data"), "http://127.0.0.1:0");
            mainThread = MainThread.Start();
            HostForms.Init(mainThread);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Add($"{alert.Title}: {alert.Message}");
                alert.SetResult(true);
            });
            watcher.Shown += page => Add(page.GetType().Name);
            mainThread.Run(() =>
            {
                var app = new App(new HostInitializer());
                watcher.Watch(app);
                app.SendStart();
                return Task.FromResult(app);
            });
            WaitFor(() => seen.Contains("SettingsPage"));
            var settings = App.IocContainer.Resolve<IAppSettings>();
            settings.ServerURL = server.Urls.First();
            settings.CompanyCode = "LAKESIDE";
            settings.UserName = "dmiller";
            settings.Password = "Tanker#42";
            await App.IocContainer.Resolve<ISyncManager>().RefreshReferenceData(true);
            api = App.IocContainer.Resolve<ISolneRenAPI>();
        }

        public async Task DisposeAsync()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            await server.DisposeAsync();
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
        }

        [Fact]
        public async Task The_selected_trip_is_started_on_the_server_and_stored_with_its_orders()
        {
            var trip = (await api.ListTrips("TRK-101", DateTime.Today)).Single().trip;
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/FindTripDetailsPage", new NavigationParameters { { "selectedTrip", trip } }));
            var details = (FindTripDetailsPageViewModel)watcher.Current.BindingContext;
            details.Odometer = 48250;
            details.Notes = "Tires checked";

            Execute(() => details.NextButtonCommand.Execute(null), "PretripSummaryPage");
            var summary = (PretripSummaryPageViewModel)watcher.Current.BindingContext;
            Assert.Equal(500, Assert.Single(summary.InventoryList).QtyOH);
            Execute(summary.StartTripCommand.Execute, "StopListPage");

            var db = App.IocContainer.Resolve<IDeliveryDb>();
            Assert.Equal("TRIP-5001", db.GetTrip().TripCode);
            Assert.Equal(new[] { "SO-2001", "SO-2002" }, db.GetOrders().Select(o => o.OrderNo).OrderBy(n => n));
            var onServer = await api.GetTripUpdates();
            Assert.NotNull(onServer.StartTime);
            Assert.Equal("Tires checked", onServer.PreTripNotes);
            Assert.Contains("StopListPage", Seen());
        }

        void Execute(Action execute, string page)
        {
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => seen.Contains(page));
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
