using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using BarcodeScanning.Components;
using obbeRa.Events;
using obbeRa.Host;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Views;
using Prism.Events;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The order page opened by navigation in the App started through HostInitializer, on a trip
    /// saved in its database; dialogs are answered as the driver would.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class OrderPageTests : IDisposable
    {
        static readonly ResourceManager texts = new ResourceManager("obbeRa.Resources.AppResources", typeof(App).Assembly);
        readonly string folder = Path.Combine(Path.GetTempPath(), "obbeRa-order-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("OBBERA_DATA");
        readonly List<string> dialogs = new List<string>();
        readonly MainThread mainThread;
        readonly PageWatcher watcher = new PageWatcher();
        readonly IDeliveryDb db;
        readonly Trip trip = DeliveryDbTests.NewTrip("Lakeside Farm");
        Func<string, bool> confirm = message => true;
        string choice;

        public OrderPageTests()
        {
            Environment.SetEnvironmentVariable("OBBERA_DATA", folder);
            mainThread = MainThread.Start();
            HostForms.Init(mainThread);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Record(alert.Title);
                Record(alert.Message);
                alert.SetResult(confirm(alert.Message));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Record(sheet.Title);
                sheet.SetResult(sheet.Buttons.Contains(choice) ? choice : sheet.Cancel);
            });
            mainThread.Run(() =>
            {
                var app = new App(new HostInitializer());
                watcher.Watch(app);
                app.SendStart();
                return Task.FromResult(app);
            });
            db = App.IocContainer.Resolve<IDeliveryDb>();
            var order = trip.Orders[0];
            order.Etd = order.Eta.Value.AddMinutes(30);
            order.OrderDetails.ForEach(d => { d.Uom = "EA"; d.ItemGroupName = "LUBES"; d.OrderPieces = d.OrderQty / 10; });
            order.OrderDetails[0].Barcode = "0711";
            trip.VehicleRefId = Guid.NewGuid();
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId, AssetID = "TRUCK1" } }, false);
            db.SaveTripWithStops(trip);
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            Environment.SetEnvironmentVariable("OBBERA_DATA", previousFolder);
            Xamarin.Essentials.MediaPicker.PhotoPath = null;
        }

        void Record(string text)
        {
            lock (dialogs)
            {
                dialogs.Add(text);
            }
        }

        bool Asked(string key)
        {
            lock (dialogs)
            {
                return dialogs.Contains(texts.GetString(key));
            }
        }

        Order SavedOrder() => db.GetOrder(trip.Orders[0].OrderRefId);

        OrderPageViewModel OpenOrder()
        {
            var parameters = new NavigationParameters { { "order", SavedOrder() }, { "useAutoMeters", false } };
            var result = mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/OrderPage", parameters));
            Assert.True(result.Success, result.Exception?.ToString());
            var vm = (OrderPageViewModel)watcher.Current.BindingContext;
            Until(() => vm.Details != null);
            return vm;
        }

        void OnMain(Action action) => mainThread.Run(() =>
        {
            action();
            return Task.FromResult(true);
        });

        void Scan(string barcode) => OnMain(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<BarcodeEvent>().Publish(new BarcodeEventArgs(barcode, "CODE128")));

        static void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition() && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public void OpeningAnOrderListsItsLinesInLineOrder()
        {
            var vm = OpenOrder();

            Assert.Equal("Lakeside Farm", vm.CustomerName);
            Assert.Equal(new[] { "DEF", "Diesel" }, vm.Details.Select(d => d.Detail.ItemDesc));
            Assert.True(vm.IsNotStarted);
        }

        [Fact]
        public void TappingTheOrdersStopInTheStopListOpensTheOrder()
        {
            var result = mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/StopListPage"));
            Assert.True(result.Success, result.Exception?.ToString());
            var stops = (StopListPageViewModel)watcher.Current.BindingContext;
            OnMain(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip));
            Until(() => stops.StopList?.SelectMany(g => g).Any() == true);

            OnMain(() => stops.StopItemSelectedCommand.Execute(stops.StopList.SelectMany(g => g).Single(s => s.Type == StopViewModel.StopType.Order)));

            Until(() => watcher.Current is OrderPage);
            var vm = (OrderPageViewModel)watcher.Current.BindingContext;
            Until(() => vm.Details?.Count == 2);
            Assert.Equal("SO-1", vm.Order.OrderNo);
        }

        [Fact]
        public void DeliverAsOrderedFromTheMenuStartsTheOrderSavesEachLineAsOrderedAndOffersToComplete()
        {
            var vm = OpenOrder();
            choice = texts.GetString("OrderPage_Menu_DeliverAsOrdered");
            confirm = message => message != texts.GetString("OrderPage_CompleteOrderConfirmText");

            OnMain(() => vm.MenuCommand.Execute(null));

            Until(() => Asked("OrderPage_CompleteOrderConfirmText"));
            var saved = SavedOrder();
            Assert.NotNull(saved.Rta);
            Assert.Equal(new double?[] { 2, 50 }, saved.OrderDetails.OrderBy(d => d.LineNum).Select(d => d.ResolvedDeliveredQuantity));
        }

        [Fact]
        public void ScanningALinesBarcodeOpensItsDeliveryPage()
        {
            OpenOrder();

            Scan("0711\r\n");

            Until(() => watcher.Current is PackagedOrderDeliveryPage);
            Assert.Equal("Diesel", ((PackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext).Detail.ItemDesc);
            Assert.NotNull(SavedOrder().Rta);
        }

        [Fact]
        public void ALineOfASerializedItemGroupOpensTheSerializedDeliveryPage()
        {
            var line = trip.Orders[0].OrderDetails[1];
            line.ItemGroupName = "SERIALIZED";
            db.SaveOrderDetail(line);
            var vm = OpenOrder();

            OnMain(() => vm.OrderDetailSelectedCommand.Execute(vm.Details.Single(d => d.Detail.ItemGroupName == "SERIALIZED")));

            Until(() => watcher.Current is SerializedPackagedOrderDeliveryPage);
            Assert.Equal("DEF", ((SerializedPackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext).Detail.ItemDesc);
        }

        [Fact]
        public void ACameraScanFromTheMenuOpensTheScannedLine()
        {
            Xamarin.Essentials.MediaPicker.PhotoPath = Path.Combine(folder, "camera.jpg");
            var vm = OpenOrder();
            choice = texts.GetString("OrderPage_Menu_ScanBarcode");

            OnMain(() => vm.MenuCommand.Execute(null));
            Until(() => watcher.Current is ZXingScannerPage);
            var scanner = (ZXingScannerView)((Grid)((ZXingScannerPage)watcher.Current).Content).Children[0];
            OnMain(() => scanner.RaiseScanResult(new ZXing.Result("0711\r\n", null, null, ZXing.BarcodeFormat.CODE_128)));

            Until(() => watcher.Current is PackagedOrderDeliveryPage);
            Assert.Equal("Diesel", ((PackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext).Detail.ItemDesc);
        }

        [Fact]
        public void ABarcodeNoLineCarriesIsRefused()
        {
            OpenOrder();

            Scan("9999");

            Until(() => Asked("OrderPage_NoProductBarcodeAlertText"));
            Assert.IsType<OrderPage>(watcher.Current);
        }

        [Fact]
        public void DecliningToStartLeavesTheOrderUnstartedAndTheLinesOpenToAnotherTap()
        {
            var vm = OpenOrder();
            confirm = message => message != texts.GetString("OrderPage_OrderNotStartedConfirmText");

            OnMain(() => vm.OrderDetailSelectedCommand.Execute(vm.Details[0]));
            Until(() => Asked("OrderPage_OrderNotStartedConfirmText"));
            lock (dialogs)
            {
                dialogs.Clear();
            }
            OnMain(() => vm.OrderDetailSelectedCommand.Execute(vm.Details[0]));

            Until(() => Asked("OrderPage_OrderNotStartedConfirmText"));
            Assert.Null(SavedOrder().Rta);
            Assert.IsType<OrderPage>(watcher.Current);
        }

        [Fact]
        public void AfterPumpFromDrumTheNextScanIsTheDrumsBarcode()
        {
            var vm = OpenOrder();

            OnMain(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<PumpFromDrumEvent>().Publish(vm.Details[1]));
            Scan("0711");

            Until(() => vm.PfdAssetBarcode == "0711");
            Assert.True(vm.ShowPfdAssetPicker);
            Assert.IsType<OrderPage>(watcher.Current);
        }

        [Fact]
        public void ANotToExceedLinePresetsWhatIsLeftAndRefusesWhenNothingIs()
        {
            var vm = OpenOrder();
            var line = vm.Details[1].Detail;
            line.NotToExceed = true;
            line.OrderQty = 500;
            line.IsBulk = true;
            line.ResolvedDeliveredQuantity = 120;

            Assert.Equal(380, mainThread.Run(() => vm.ResolveQuantityPresetFromOrderDetailListAsync(line)));

            line.ResolvedDeliveredQuantity = 500;
            Assert.Null(mainThread.Run(() => vm.ResolveQuantityPresetFromOrderDetailListAsync(line)));
            Assert.True(Asked("OrderPage_PresetAlertTitle"));
        }
    }
}
