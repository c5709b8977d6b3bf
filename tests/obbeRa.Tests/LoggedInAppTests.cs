using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using obbeRa.Models.DataModel;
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

            Assert.Equal("TRIP-5001", db.GetTrip().TripCode);
            Assert.Single(db.GetTable<GpsEventLog>(g => g.EventCode == "TRIP-START"));
            Assert.Equal(new[] { "SO-2001", "SO-2002" }, db.GetOrders().Select(o => o.OrderNo).OrderBy(n => n));
            var onServer = await api.GetTripUpdates();
            Assert.NotNull(onServer.StartTime);
            Assert.Equal("Tires checked", onServer.PreTripNotes);
            Assert.Equal("TRK-102", onServer.VehicleCode);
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
            answerSheet = sheet => sheet.Buttons.Contains("Chat with dispatch") ? "Chat with dispatch" : sheet.Cancel;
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

        void Execute(Action execute, string page)
        {
            mainThread.Run(() => { execute(); return Task.FromResult(0); });
            WaitFor(() => Shown().Contains(page), page);
        }
    }
}
