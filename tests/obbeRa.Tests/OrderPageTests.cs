/*
 * Drives the order page the way a driver would, through navigation, commands, barcode events and
 * dialog answers, and then checks the view models and what the database holds. The constructor
 * shapes the first order of a new trip and saves it, with a vehicle asset for the trip, before
 * each test opens that order. The fields confirm and choice decide every alert and action-sheet
 * answer, and a test can reassign them at any point, including after the page is open. The helpers
 * run navigation, commands and scans through mainThread and then poll with WaitFor until the page
 * or view model reaches the awaited state, so each step finishes before the next assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BarcodeScanning.Components;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Views;
using Prism.Events;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The order page opened by navigation in the App started through HostInitializer, on a trip
    /// saved in its database; dialogs are answered as the driver would.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class OrderPageTests : AppTestBase
    {
        /// <summary>
        /// xUnit builds a new class instance for each fact, so every test gets a fresh trip.
        /// SavedOrder and OpenOrder both work on this trip's first order.
        /// </summary>
        readonly Trip trip = DeliveryDbTests.NewTrip("Lakeside Farm");
        /// <summary>
        /// Decides each alert's answer from its message. The default accepts every confirmation;
        /// tests replace it with a predicate that declines one specific message.
        /// </summary>
        Func<string, bool> confirm = message => true;
        /// <summary>
        /// The action-sheet button to pick. While it is null, or not among a sheet's buttons, the
        /// sheet's cancel button is returned instead.
        /// </summary>
        string choice;

        public OrderPageTests()
        {
            // The answers read the fields at the moment a dialog appears, not when the test is
            // built. That is why a later change to confirm or choice applies to the dialogs that
            // follow.
            answerAlert = alert => confirm(alert.Message);
            answerSheet = sheet => sheet.Buttons.Contains(choice) ? choice : sheet.Cancel;
            var order = trip.Orders[0];
            // Eta.Value throws if the order has no ETA, so this line relies on the new trip's
            // order carrying one.
            order.Etd = order.Eta.Value.AddMinutes(30);
            // Every line becomes an each-counted line in the LUBES group, with pieces set to a
            // tenth of its ordered quantity. Individual tests then change a single line's group,
            // unit or quantities.
            order.OrderDetails.ForEach(d => { d.Uom = "EA"; d.ItemGroupName = "LUBES"; d.OrderPieces = d.OrderQty / 10; });
            // Only the first stored line gets a barcode, so scanning it resolves to exactly one
            // line. That line is Diesel, which the page lists second.
            order.OrderDetails[0].Barcode = "0711";
            trip.VehicleRefId = Guid.NewGuid();
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId, AssetID = "TRUCK1" } }, false);
            // Saved last, after all the in-memory edits, so the page opened from the database sees
            // every value set above.
            db.SaveTripWithStops(trip);
        }

        public override void Dispose()
        {
            // The photo path is static and outlives this instance. Clearing it after base cleanup
            // stops the camera test's image from reaching later tests in the collection.
            base.Dispose();
            Xamarin.Essentials.MediaPicker.PhotoPath = null;
        }

        /// <summary>
        /// True when any recorded dialog contains the localized text for the key. Because it
        /// matches by containment, it works even when the dialog adds a title or extra wording.
        /// </summary>
        bool Asked(string key) => Dialogs().Any(d => d.Contains(texts.GetString(key)));

        /// <summary>
        /// Reads the order back from the database instead of using the in-memory trip, so
        /// assertions see only what the app persisted.
        /// </summary>
        Order SavedOrder() => db.GetOrder(trip.Orders[0].OrderRefId);

        OrderPageViewModel OpenOrder()
        {
            // The order is passed as it is stored, with automatic meters turned off.
            var parameters = new NavigationParameters { { "order", SavedOrder() }, { "useAutoMeters", false } };
            // A leading slash in the URI resets the navigation stack, so each call starts from a
            // single NavigationPage holding the order page.
            var result = mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/OrderPage", parameters));
            // On failure, the navigation exception text becomes the assertion message.
            Assert.True(result.Success, result.Exception?.ToString());
            var vm = (OrderPageViewModel)watcher.Current.BindingContext;
            // Details load after navigation returns, so callers get the view model only once its
            // lines are present.
            WaitFor(() => vm.Details != null);
            return vm;
        }

        /// <summary>
        /// Wraps a plain action as a finished task, so the same mainThread.Run used for navigation
        /// can run it on the main thread and wait for it.
        /// </summary>
        void OnMain(Action action) => mainThread.Run(() =>
        {
            action();
            return Task.FromResult(true);
        });

        /// <summary>
        /// Publishes the same BarcodeEvent a scanner would, tagged as CODE128, so whichever page is
        /// open reacts as it would to a real scan.
        /// </summary>
        void Scan(string barcode) => OnMain(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<BarcodeEvent>().Publish(new BarcodeEventArgs(barcode, "CODE128")));

        // The driver scans the packaged line's barcode on the open order.
        PackagedOrderDeliveryPageViewModel OpenScannedLine()
        {
            Scan("0711");
            WaitFor(() => watcher.Current is PackagedOrderDeliveryPage);
            var delivery = (PackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext;
            // Returns only after the compartment picker has loaded, so tests set quantities and
            // save against a fully loaded page.
            WaitFor(() => delivery.Compartments.Any(), "the compartment picker");
            return delivery;
        }

        SerializedPackagedOrderDeliveryPageViewModel OpenSerializedLine(OrderPageViewModel vm)
        {
            // Single throws unless the test has set exactly one line to the SERIALIZED group.
            OnMain(() => vm.OrderDetailSelectedCommand.Execute(vm.Details.Single(d => d.Detail.ItemGroupName == "SERIALIZED")));
            WaitFor(() => watcher.Current is SerializedPackagedOrderDeliveryPage);
            return (SerializedPackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext;
        }

        [Fact]
        public void OpeningAnOrderListsItsLinesInLineOrder()
        {
            var vm = OpenOrder();

            Assert.Equal("Lakeside Farm", vm.CustomerName);
            // DEF comes first even though Diesel is the first stored line, so the list follows
            // line numbers rather than storage order.
            Assert.Equal(new[] { "DEF", "Diesel" }, vm.Details.Select(d => d.Detail.ItemDesc));
            // No arrival time has been recorded yet, so the order shows as not started.
            Assert.True(vm.IsNotStarted);
        }

        [Fact]
        public void TappingTheOrdersStopInTheStopListOpensTheOrder()
        {
            var result = mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/StopListPage"));
            Assert.True(result.Success, result.Exception?.ToString());
            var stops = (StopListPageViewModel)watcher.Current.BindingContext;
            // The stop list fills only after a trip refresh is published, so the test waits for at
            // least one grouped stop before tapping.
            OnMain(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip));
            WaitFor(() => stops.StopList?.SelectMany(g => g).Any() == true);

            OnMain(() => stops.StopItemSelectedCommand.Execute(stops.StopList.SelectMany(g => g).Single(s => s.Type == StopViewModel.StopType.Order)));

            WaitFor(() => watcher.Current is OrderPage);
            var vm = (OrderPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => vm.Details?.Count == 2);
            // The order number comes from the trip builder, which confirms that the tapped stop
            // opened this trip's order.
            Assert.Equal("SO-1", vm.Order.OrderNo);
        }

        [Fact]
        public void DeliverAsOrderedFromTheMenuStartsTheOrderSavesEachLineAsOrderedAndOffersToComplete()
        {
            var vm = OpenOrder();
            choice = texts.GetString("OrderPage_Menu_DeliverAsOrdered");
            // Declines only the complete-order question. The deliver-as-ordered run then stops at
            // that offer, leaving its saved state to inspect.
            confirm = message => message != texts.GetString("OrderPage_CompleteOrderConfirmText");

            OnMain(() => vm.MenuCommand.Execute(null));

            WaitFor(() => Asked("OrderPage_CompleteOrderConfirmText"));
            var saved = SavedOrder();
            // The order start is saved because the default confirm accepted the start prompt.
            Assert.NotNull(saved.Rta);
            // Quantities are sorted by line number, so 2 belongs to DEF and 50 to Diesel.
            Assert.Equal(new double?[] { 2, 50 }, saved.OrderDetails.OrderBy(d => d.LineNum).Select(d => d.ResolvedDeliveredQuantity));
        }

        [Fact]
        public void ScanningALinesBarcodeOpensItsDeliveryPage()
        {
            OpenOrder();

            // The trailing carriage return and line feed must not stop the match with the stored
            // barcode.
            Scan("0711\r\n");

            WaitFor(() => watcher.Current is PackagedOrderDeliveryPage);
            Assert.Equal("Diesel", ((PackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext).Detail.ItemDesc);
            // Scanning a line on an unstarted order also starts it, with the start prompt accepted
            // by the default confirm.
            Assert.NotNull(SavedOrder().Rta);
        }

        [Fact]
        public void SavingTheLastLineOnItsDeliveryPageEnablesComplete()
        {
            var other = trip.Orders[0].OrderDetails[1];
            other.IsDelivered = true;
            other.ResolvedDeliveredQuantity = 20;
            // With the other line already delivered and saved, the scanned line is the last open
            // one.
            db.SaveOrderDetail(other);
            var vm = OpenOrder();
            // Declines the completion prompt so the page stays on the order, where CanComplete can
            // be read.
            confirm = message => message != texts.GetString("OrderPage_CompleteOrderConfirmText");
            var delivery = OpenScannedLine();

            OnMain(() => { delivery.DeliverQty = 50; delivery.SaveCommand.Execute(null); });

            WaitFor(() => vm.CanComplete && watcher.Current is OrderPage, "Complete");
        }

        [Fact]
        public void APickupLineTakesABackorderOfWhatWasNotPickedUp()
        {
            var line = trip.Orders[0].OrderDetails[0];
            // Negative ordered quantity and pieces make this a pickup line.
            line.OrderQty = -500;
            line.OrderPieces = -50;
            db.SaveOrderDetail(line);
            OpenOrder();
            var pickup = OpenScannedLine();

            OnMain(() => { pickup.DeliverQty = 30; pickup.BackorderedQuantity = 20; pickup.SaveCommand.Execute(null); });

            // The wait also ends on an invalid-entry alert, so a refused save fails at once, with
            // the dialog texts in its message, instead of timing out.
            WaitFor(() => watcher.Current is OrderPage || Asked("Global_Invalid"), "the saved line");
            Assert.False(Asked("Global_Invalid"), string.Join(" | ", Dialogs()));
            Assert.Equal(20, db.GetOrderDetail(line.DetailRefId).BackorderQuantity);
        }

        [Fact]
        public void ReopeningASavedLineToChangeOnlyItsBackorderSavesTheBackorder()
        {
            var line = trip.Orders[0].OrderDetails[0];
            // The line already has a delivered quantity. The page then opens with it, and the test
            // changes only the backorder.
            line.ResolvedDeliveredQuantity = 30;
            db.SaveOrderDetail(line);
            OpenOrder();
            var delivery = OpenScannedLine();

            OnMain(() => { delivery.BackorderedQuantity = 20; delivery.SaveCommand.Execute(null); });

            WaitFor(() => watcher.Current is OrderPage, "the saved line");
            Assert.Equal(20, db.GetOrderDetail(line.DetailRefId).BackorderQuantity);
        }

        [Fact]
        public void ReopeningASavedBulkLineToChangeOnlyItsBackorderSavesTheBackorder()
        {
            var line = trip.Orders[0].OrderDetails[0];
            line.Uom = "GAL";
            // A bulk line in gallons is tapped rather than scanned and opens the non-metered bulk
            // page. That page saves through its menu sheet, so choice is set to the save button.
            line.IsBulk = true;
            line.ResolvedDeliveredQuantity = 300;
            db.SaveOrderDetail(line);
            var vm = OpenOrder();
            OnMain(() => vm.OrderDetailSelectedCommand.Execute(vm.Details.Single(d => d.Detail.IsBulk)));
            WaitFor(() => watcher.Current is BulkNonMeteredOrderDeliveryPage);
            var delivery = (BulkNonMeteredOrderDeliveryPageViewModel)watcher.Current.BindingContext;
            WaitFor(() => delivery.Compartments.Any(), "the compartment picker");
            choice = texts.GetString("Global_Save");

            OnMain(() => { delivery.BackorderedQuantity = 200; delivery.MenuCommand.Execute(); });

            WaitFor(() => watcher.Current is OrderPage, "the saved line");
            Assert.Equal(200, db.GetOrderDetail(line.DetailRefId).BackorderQuantity);
        }

        [Fact]
        public void ALineSoldInPiecesOfTenSavesADeliveryOfAsManyPiecesAsItsQuantityHad()
        {
            var line = trip.Orders[0].OrderDetails[0];
            line.PcsToQtyMultiplier = 10;
            // Stored quantity 3 with a multiplier of 10. The assertion checks that the entered 30
            // is saved as entered, not scaled again and not left at the stored value.
            line.ResolvedDeliveredQuantity = 3;
            db.SaveOrderDetail(line);
            OpenOrder();
            var delivery = OpenScannedLine();

            OnMain(() => { delivery.DeliverQty = 30; delivery.SaveCommand.Execute(null); });

            WaitFor(() => watcher.Current is OrderPage, "the saved line");
            Assert.Equal(30, db.GetOrderDetail(line.DetailRefId).ResolvedDeliveredQuantity);
        }

        [Fact]
        public void ALineOfASerializedItemGroupOpensTheSerializedDeliveryPage()
        {
            var line = trip.Orders[0].OrderDetails[1];
            line.ItemGroupName = "SERIALIZED";
            db.SaveOrderDetail(line);
            var vm = OpenOrder();

            var delivery = OpenSerializedLine(vm);

            Assert.Equal("DEF", delivery.Detail.ItemDesc);
        }

        [Fact]
        public void ReopeningASavedSerializedLineToChangeOnlyItsBackorderSavesTheBackorder()
        {
            var line = trip.Orders[0].OrderDetails[1];
            line.ItemGroupName = "SERIALIZED";
            line.ResolvedDeliveredQuantity = 1;
            // A single filling record of one unit matches the stored delivered quantity, so the
            // reopened page starts with one batch already present.
            line.AssetFillingRecords.Add(new AssetFillingRecord { OrderDetailRefId = line.DetailRefId, AssetBarcode = "LOT-7", Quantity = 1, ItemRefId = line.ItemRefId });
            db.SaveOrderDetail(line);
            var vm = OpenOrder();
            var delivery = OpenSerializedLine(vm);

            OnMain(() => { delivery.BackorderedQuantity = 1; delivery.MenuCommand.Execute(null); });

            WaitFor(() => watcher.Current is OrderPage, "the saved line");
            Assert.Equal(1, db.GetOrderDetail(line.DetailRefId).BackorderQuantity);
        }

        [Fact]
        public void ASerializedLineSoldInPiecesOfTenSavesBatchesOfAsManyPiecesAsItsQuantityHad()
        {
            var line = trip.Orders[0].OrderDetails[1];
            line.ItemGroupName = "SERIALIZED";
            line.PcsToQtyMultiplier = 10;
            line.ResolvedDeliveredQuantity = 2;
            db.SaveOrderDetail(line);
            var vm = OpenOrder();
            // Every prompt, including the batch quantity asked after the serial is entered, is
            // answered with 20. The saved quantity asserted below is that answer.
            answerPrompt = prompt => "20";
            var delivery = OpenSerializedLine(vm);

            OnMain(() => { delivery.SerialNumber = "LOT-7"; delivery.EnterBatchNumberCommand.Execute(null); });
            WaitFor(() => delivery.BatchNumbers.Count == 1);
            OnMain(() => delivery.MenuCommand.Execute(null));

            WaitFor(() => watcher.Current is OrderPage, "the saved line");
            Assert.Equal(20, db.GetOrderDetail(line.DetailRefId).ResolvedDeliveredQuantity);
            Assert.Equal("LOT-7", db.GetAssetFills(line.DetailRefId).Single().AssetBarcode);
        }

        [Fact]
        public void ACameraScanFromTheMenuOpensTheScannedLine()
        {
            // Path.Combine throws if the environment variable is unset, so this test needs the
            // data folder variable defined.
            Xamarin.Essentials.MediaPicker.PhotoPath = Path.Combine(Environment.GetEnvironmentVariable("OBBERA_DATA"), "camera.jpg");
            var vm = OpenOrder();
            choice = texts.GetString("OrderPage_Menu_ScanBarcode");

            OnMain(() => vm.MenuCommand.Execute(null));
            WaitFor(() => watcher.Current is ZXingScannerPage);
            // The scanner view is taken as the first child of the page's grid, so this line
            // depends on the scanner page's layout.
            var scanner = (ZXingScannerView)((Grid)((ZXingScannerPage)watcher.Current).Content).Children[0];
            // The camera result carries the same barcode with a line ending that the hardware scan
            // test uses.
            OnMain(() => scanner.RaiseScanResult(new ZXing.Result("0711\r\n", null, null, ZXing.BarcodeFormat.CODE_128)));

            WaitFor(() => watcher.Current is PackagedOrderDeliveryPage);
            Assert.Equal("Diesel", ((PackagedOrderDeliveryPageViewModel)watcher.Current.BindingContext).Detail.ItemDesc);
        }

        [Fact]
        public void ABarcodeNoLineCarriesIsRefused()
        {
            OpenOrder();

            Scan("9999");

            WaitFor(() => Asked("OrderPage_NoProductBarcodeAlertText"));
            // The refused scan leaves the order page in place rather than navigating.
            Assert.IsType<OrderPage>(watcher.Current);
        }

        [Fact]
        public void DecliningToStartLeavesTheOrderUnstartedAndTheLinesOpenToAnotherTap()
        {
            var vm = OpenOrder();
            // Declines only the start question, so tapping a line asks to start the order and then
            // goes nowhere.
            confirm = message => message != texts.GetString("OrderPage_OrderNotStartedConfirmText");

            OnMain(() => vm.OrderDetailSelectedCommand.Execute(vm.Details[0]));
            WaitFor(() => Asked("OrderPage_OrderNotStartedConfirmText"));
            // Clearing the dialog log means the second Asked can only match a prompt raised by the
            // second tap. This proves the line still responds after a refusal.
            ClearLogs();
            OnMain(() => vm.OrderDetailSelectedCommand.Execute(vm.Details[0]));

            WaitFor(() => Asked("OrderPage_OrderNotStartedConfirmText"));
            Assert.Null(SavedOrder().Rta);
            Assert.IsType<OrderPage>(watcher.Current);
        }

        [Fact]
        public void AfterPumpFromDrumTheNextScanIsTheDrumsBarcode()
        {
            var vm = OpenOrder();

            // Pump-from-drum is raised for the barcoded Diesel line. The scan that follows fills
            // the drum barcode and shows the asset picker, instead of opening the line's delivery
            // page.
            OnMain(() => App.IocContainer.Resolve<IEventAggregator>().GetEvent<PumpFromDrumEvent>().Publish(vm.Details[1]));
            Scan("0711");

            WaitFor(() => vm.PfdAssetBarcode == "0711");
            Assert.True(vm.ShowPfdAssetPicker);
            Assert.IsType<OrderPage>(watcher.Current);
        }

        [Fact]
        public void ANotToExceedLinePresetsWhatIsLeftAndRefusesWhenNothingIs()
        {
            var vm = OpenOrder();
            var line = vm.Details[1].Detail;
            // The line is edited in memory only, and the preset is computed straight from these
            // values.
            line.NotToExceed = true;
            line.OrderQty = 500;
            line.IsBulk = true;
            line.ResolvedDeliveredQuantity = 120;

            // 500 ordered minus 120 delivered leaves 380 as the preset.
            Assert.Equal(380, mainThread.Run(() => vm.ResolveQuantityPresetFromOrderDetailListAsync(line)));

            line.ResolvedDeliveredQuantity = 500;
            // Once delivered equals ordered, nothing is left, so the preset is null and an alert
            // is shown.
            Assert.Null(mainThread.Run(() => vm.ResolveQuantityPresetFromOrderDetailListAsync(line)));
            Assert.True(Asked("OrderPage_PresetAlertTitle"));
        }
    }
}
