using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BarcodeScanning.Components;
using obbeRa.Host;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Views;
using Prism.Events;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The metered delivery screens run in the started App: the page is opened as OrderPage opens
    /// it, the scanner's barcode event and the driver's dialog answers drive it.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class MeteredDeliveryTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-metered-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        readonly List<string> dialogs = new List<string>();
        readonly Queue<string> promptAnswers = new Queue<string>();
        readonly MainThread mainThread;
        string sheetChoice;
        App app;

        public MeteredDeliveryTests()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", folder);
            mainThread = MainThread.Start();
            HostForms.Init(mainThread);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => { Log(alert.Title + ": " + alert.Message); alert.SetResult(true); });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) => { Log(prompt.Title + ": " + prompt.Message); prompt.SetResult(promptAnswers.Count > 0 ? promptAnswers.Dequeue() : null); });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => { Log(sheet.Title); sheet.SetResult(sheetChoice ?? sheet.Cancel); sheetChoice = null; });
            mainThread.Run(() =>
            {
                app = new App(new HostInitializer());
                new PageWatcher().Watch(app);
                app.SendStart();
                return Task.FromResult(app);
            });
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
        }

        void Log(string text)
        {
            lock (dialogs) dialogs.Add(text);
        }

        static string Text(string key) => new System.Resources.ResourceManager("obbeRa.Resources.AppResources", typeof(App).Assembly).GetString(key);

        static void WaitFor(Func<bool> condition, string what)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void ManualMeteredDeliverySavesTheFilledAssetAndTheOrderDetail()
        {
            var db = App.IocContainer.Resolve<IDeliveryDb>();
            var trip = DeliveryDbTests.NewTrip("Lakeside Farm");
            var order = trip.Orders[0];
            order.CustomerRefId = Guid.NewGuid();
            var detail = order.OrderDetails.First(d => d.ItemDesc == "Diesel");
            detail.ItemID = "D2";
            detail.ItemSubGroupName = "DIESEL";
            db.SaveTripWithStops(trip);
            var truck = new Asset { AssetRefId = Guid.NewGuid(), CustomerRefId = order.CustomerRefId, AssetBarcode = "TRUCK-7", AssetID = "7", AssetType = "vehicle", AssetClass = "DIESEL", LastDeliveredProductId = "D2", IsInService = true };
            db.SaveAsset(truck);
            App.IocContainer.RegisterType(typeof(object), typeof(BulkMeteredManualOrderDeliveryPage), nameof(BulkMeteredManualOrderDeliveryPage));

            var navigation = App.IocContainer.Resolve<INavigationService>();
            var result = mainThread.Run(() => navigation.NavigateAsync("NavigationPage/BulkMeteredManualOrderDeliveryPage", new NavigationParameters
            {
                { "orderDetail", db.GetOrderDetail(detail.DetailRefId) },
                { "customerRefId", order.CustomerRefId },
                { "orderNumber", order.OrderNo },
                { "canEdit", true }
            }, useModalNavigation: true));
            Assert.True(result.Success, result.Exception?.ToString());
            var page = (BulkMeteredManualOrderDeliveryPage)((NavigationPage)app.MainPage.Navigation.ModalStack.Last()).CurrentPage;
            var viewModel = (BulkMeteredManualOrderDeliveryPageViewModel)page.BindingContext;

            // The driver confirms the register was reset, so the delivery starts at zero.
            WaitFor(() => dialogs.Any(d => d.Contains(Text("ManualMeteredDeliveryPage_MeterResetConfirmTitle"))), "the meter reset question: " + string.Join(" | ", dialogs));
            Thread.Sleep(500);
            App.IocContainer.Resolve<IEventAggregator>().GetEvent<BarcodeEvent>().Publish(new BarcodeEventArgs("TRUCK-7\r\n", "CODE128"));
            WaitFor(() => viewModel.CurrentAssetFillingRecord != null, "the scanned asset's filling record: " + string.Join(" | ", dialogs));
            Assert.Equal("7", viewModel.AssetId);

            // Next asset asks for the ending meter reading and stores the fill.
            promptAnswers.Enqueue("120");
            sheetChoice = Text("MeteredDeliveryPage_Menu_NextAsset");
            mainThread.Run(() => { viewModel.MenuCommand.Execute(null); return Task.FromResult(0); });
            WaitFor(() => db.GetAssetFills(detail.DetailRefId).Any(), "the saved fill: " + string.Join(" | ", dialogs));

            sheetChoice = Text("MeteredDeliveryPage_Menu_SaveDelivery");
            mainThread.Run(() => { viewModel.MenuCommand.Execute(null); return Task.FromResult(0); });
            WaitFor(() => db.GetOrderDetail(detail.DetailRefId).IsDelivered, "the saved detail: " + string.Join(" | ", dialogs));

            var saved = db.GetOrderDetail(detail.DetailRefId);
            Assert.Equal(120, saved.ResolvedDeliveredQuantity);
            Assert.Equal(120, db.GetAssetFills(detail.DetailRefId).Single().Quantity);
        }
    }
}
