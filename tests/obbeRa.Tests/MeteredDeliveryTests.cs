/*
 * Runs the metered delivery pages end to end inside the started App. Each test seeds a trip, an
 * order line, a metered truck and a customer asset, then opens the page modally through Prism
 * navigation. It drives the page by publishing barcode events, picking menu entries through the
 * action-sheet hook and answering text prompts from a queue. Manual-page tests type the ending
 * readings, while automatic-page tests connect the app's mock meter and open its nozzle so that a
 * quantity builds up. Results are checked in the database: asset fills, the line's delivered state
 * and quantity, meter readings and inventory transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BarcodeScanning.Components;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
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
    /// The metered delivery screens run in the started App: the page is opened as OrderPage opens
    /// it, the scanner's barcode event and the driver's dialog answers drive it.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class MeteredDeliveryTests : AppTestBase
    {
        /// <summary>
        /// Answers for text prompts, taken in order. Tests queue them before the menu action that
        /// asks. For example, "-5" then "30" means a refused reading is followed by the accepted
        /// one.
        /// </summary>
        readonly Queue<string> promptAnswers = new Queue<string>();
        /// <summary>
        /// Entry to pick in the next action sheet; the sheet hook clears it after one use.
        /// </summary>
        string sheetChoice;

        public MeteredDeliveryTests()
        {
            // Each prompt takes the next queued answer, and an empty queue answers null.
            answerPrompt = prompt => promptAnswers.Count > 0 ? promptAnswers.Dequeue() : null;
            answerSheet = sheet =>
            {
                // A pending choice is used once. Any sheet shown without a preceding Menu call
                // gets its Cancel entry instead.
                var choice = sheetChoice ?? sheet.Cancel;
                sheetChoice = null;
                return choice;
            };
        }

        /// <summary>
        /// Looks up a localized string in the app's resource set, so menu entries and dialog texts
        /// are matched by key rather than by wording. A new ResourceManager is built on every call.
        /// </summary>
        static string Text(string key) => new System.Resources.ResourceManager("obbeRa.Resources.AppResources", typeof(App).Assembly).GetString(key);

        // A trip on metered truck TRUCK1 with the Diesel line of order SO-1 for a customer who owns the truck TRUCK-7.
        OrderDetail SeedOrder()
        {
            // The trip's first order is used. Its Diesel line gets item D2 and subgroup DIESEL,
            // the same values that the customer's asset below carries as LastDeliveredProductId
            // and AssetClass.
            var trip = DeliveryDbTests.NewTrip("Lakeside Farm");
            var order = trip.Orders[0];
            order.CustomerRefId = Guid.NewGuid();
            var detail = order.OrderDetails.First(d => d.ItemDesc == "Diesel");
            detail.ItemID = "D2";
            detail.ItemSubGroupName = "DIESEL";
            // A fresh vehicle id links the trip to the OrgAsset TRUCK1, which is inserted after
            // the trip is saved, as metered with one register.
            trip.VehicleRefId = Guid.NewGuid();
            db.SaveTripWithStops(trip);
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId, AssetID = "TRUCK1", IsMetered = true, RegisterCount = 1 } }, false);
            db.SaveAsset(new Asset { AssetRefId = Guid.NewGuid(), CustomerRefId = order.CustomerRefId, AssetBarcode = "TRUCK-7", AssetID = "7", AssetType = "vehicle", AssetClass = "DIESEL", LastDeliveredProductId = "D2", IsInService = true });
            // Returns the line reloaded from the database, not the in-memory object that was
            // changed above.
            return db.GetOrderDetail(detail.DetailRefId);
        }

        // Opens the page as OrderPage does, modally in a NavigationPage, and returns its view model.
        T Open<T>(Type pageType, OrderDetail detail, NavigationParameters parameters)
        {
            // Adds the keys shared by every page opened here to the page-specific parameters the
            // caller passed. The customer id is read from the stored order.
            parameters.Add("orderDetail", detail);
            parameters.Add("customerRefId", db.GetOrder(detail.OrderRefId, false).CustomerRefId);
            parameters.Add("orderNumber", "SO-1");
            parameters.Add("canEdit", true);
            var navigation = App.IocContainer.Resolve<INavigationService>();
            // The "NavigationPage/" prefix wraps the page in a navigation page that is pushed
            // modally. The call runs through the mainThread helper.
            var result = mainThread.Run(() => navigation.NavigateAsync("NavigationPage/" + pageType.Name, parameters, useModalNavigation: true));
            Assert.True(result.Success, result.Exception?.ToString());
            // The view model comes from the current page of the last modal NavigationPage, which
            // is the one just pushed.
            return (T)((NavigationPage)app.MainPage.Navigation.ModalStack.Last()).CurrentPage.BindingContext;
        }

        // The app's own mock meter, connected as OrderPage connects before it opens a metered page.
        solneRen.Mobile.LCMeterService.Mock.MeterService ConnectMockMeter()
        {
            // Setting the meter URL to "MOCK" and rebinding makes the container resolve the mock
            // meter service. The cast below throws if any other implementation is bound.
            App.IocContainer.Resolve<IAppSettings>().MeterURL = "MOCK";
            App.RebindMeter();
            var meter = (solneRen.Mobile.LCMeterService.Mock.MeterService)App.IocContainer.Resolve<MeterService.IMeterService>();
            // Connects through IMeterHelpers on the main thread. The assert fails the test here if
            // the mock did not report a connection.
            mainThread.Run(() => App.IocContainer.Resolve<IMeterHelpers>().Connect());
            Assert.True(meter.IsConnected);
            return meter;
        }

        /// <summary>
        /// Simulates a scanner read by publishing the barcode event with a trailing CR LF and the
        /// CODE128 symbology.
        /// </summary>
        void Scan(string barcode) => App.IocContainer.Resolve<IEventAggregator>().GetEvent<BarcodeEvent>().Publish(new BarcodeEventArgs(barcode + "\r\n", "CODE128"));

        void Menu(MeteredDeliveryViewModelBase viewModel, string choice)
        {
            // The localized entry is stored first, so the sheet hook returns it when MenuCommand
            // shows the action sheet. Task.FromResult(0) only gives mainThread.Run a task to
            // await.
            sheetChoice = Text(choice);
            mainThread.Run(() => { viewModel.MenuCommand.Execute(null); return Task.FromResult(0); });
        }

        /// <summary>
        /// Joins the texts of the dialogs so far. The result is used both as a wait condition and
        /// as failure detail.
        /// </summary>
        string DialogText() => string.Join(" | ", Dialogs());

        // Opens the manual metered page; the driver confirms the register was reset, so the delivery
        // starts at zero, and scans the customer's truck TRUCK-7.
        BulkMeteredManualOrderDeliveryPageViewModel OpenManualAndScanTheTruck(OrderDetail detail)
        {
            var viewModel = Open<BulkMeteredManualOrderDeliveryPageViewModel>(typeof(BulkMeteredManualOrderDeliveryPage), detail, new NavigationParameters());
            // The page opens by asking whether the register was reset. Scanning before this
            // question has appeared would race the page's start-up.
            WaitFor(() => DialogText().Contains(Text("ManualMeteredDeliveryPage_MeterResetConfirmTitle")), "the meter reset question");
            Thread.Sleep(500);
            Scan("TRUCK-7");
            // The filling record exists only once the scanned barcode has been matched to an
            // asset. Its AssetId "7" is what the first test checks.
            WaitFor(() => viewModel.CurrentAssetFillingRecord != null, "the scanned asset's filling record: " + DialogText());
            return viewModel;
        }

        [Fact]
        public void ManualMeteredDeliverySavesTheFilledAssetAndTheOrderDetail()
        {
            var detail = SeedOrder();
            var viewModel = OpenManualAndScanTheTruck(detail);
            Assert.Equal("7", viewModel.AssetId);

            // Next asset asks for the ending meter reading and stores the fill.
            promptAnswers.Enqueue("120");
            // With "120" queued, the ending reading is 120 against a start of zero, so the fill
            // and the line both end up at 120.
            Menu(viewModel, "MeteredDeliveryPage_Menu_NextAsset");
            WaitFor(() => db.GetAssetFills(detail.DetailRefId).Any(), "the saved fill: " + DialogText());

            Menu(viewModel, "MeteredDeliveryPage_Menu_SaveDelivery");
            // Both conditions are needed: the line marked delivered and an empty modal stack,
            // which means the page has closed.
            WaitFor(() => db.GetOrderDetail(detail.DetailRefId).IsDelivered && app.MainPage.Navigation.ModalStack.Count == 0, "the saved detail: " + DialogText());

            Assert.Equal(120, db.GetOrderDetail(detail.DetailRefId).ResolvedDeliveredQuantity);
            Assert.Equal(120, db.GetAssetFills(detail.DetailRefId).Single().Quantity);
        }

        [Fact]
        public void TheManualSaleNumberOnATrailerTaggedAsMeteredIsSavedWithTheFill()
        {
            var detail = SeedOrder();
            // The trip pulls a trailer tagged as metered whose asset record is not on the device; the truck is not metered.
            var truck = db.GetTable<OrgAsset>().Single();
            // With metering turned off on TRUCK1 and the metered tag placed on the trailer, the
            // trailer id is the one the meter reading must carry.
            truck.IsMetered = false;
            db.BulkUpdate(new List<OrgAsset> { truck }, false);
            var trip = db.GetTrip();
            trip.TrailerCode = "TRL-3";
            trip.TrailerRefId = Guid.NewGuid();
            db.BulkUpdate(new List<Trip> { trip }, false);
            db.BulkInsert(new List<Tag> { new Tag { TagRefId = Guid.NewGuid(), Name = AppConstants.g_METERED_VEHICLE_TAG, AssociatedObjectRefId = trip.TrailerRefId.Value } }, false);
            // With this preference on, saving the delivery asks for a sale number. That is why a
            // second answer, "42", is queued before Save delivery.
            db.SetPreferenceValue(AppConstants.g_CAPTURE_MANUAL_METER_SALE_NUMBER_PREFERENCE_KEY, true);
            // Opened on the register the driver picks, as OrderPage opens it.
            var viewModel = Open<BulkMeteredManualOrderDeliveryPageViewModel>(typeof(BulkMeteredManualOrderDeliveryPage), detail, new NavigationParameters
            {
                { "registerToUse", new MeterService.Models.RegisterInfo { RegisterNumber = 1, Name = "test 1" } }
            });
            WaitFor(() => DialogText().Contains(Text("ManualMeteredDeliveryPage_MeterResetConfirmTitle")), "the meter reset question");
            Thread.Sleep(500);
            Scan("TRUCK-7");
            WaitFor(() => viewModel.CurrentAssetFillingRecord != null, "the scanned asset's filling record: " + DialogText());

            // "120" answers the ending reading at Next asset, and "42" answers the sale-number
            // prompt at save.
            promptAnswers.Enqueue("120");
            Menu(viewModel, "MeteredDeliveryPage_Menu_NextAsset");
            WaitFor(() => db.GetAssetFills(detail.DetailRefId).Any(), "the saved fill: " + DialogText());
            promptAnswers.Enqueue("42");
            Menu(viewModel, "MeteredDeliveryPage_Menu_SaveDelivery");
            WaitFor(() => db.GetOrderDetail(detail.DetailRefId).IsDelivered && app.MainPage.Navigation.ModalStack.Count == 0, "the saved detail: " + DialogText());

            Assert.Equal(42, db.GetAssetFills(detail.DetailRefId).Single().MeterSaleNumber);
            // Exactly one METER_BLOCK reading is stored, and it belongs to the trailer, which has
            // no asset record on the device.
            Assert.Equal(trip.TrailerRefId, db.GetTable<AssetReading>(r => r.ReadingType == "METER_BLOCK").Single().AssetRefId);
        }

        [Fact]
        public void TheCustomersTruckFilledTwiceCountsAsOneAssetFilledAndNoneTransient()
        {
            var detail = SeedOrder();
            var viewModel = OpenManualAndScanTheTruck(detail);
            promptAnswers.Enqueue("120");
            Menu(viewModel, "MeteredDeliveryPage_Menu_NextAsset");
            // The wait also requires the current asset and filling record to be cleared, so the
            // second scan starts a new fill rather than continuing the first.
            WaitFor(() => db.GetAssetFills(detail.DetailRefId).Count == 1 && viewModel.CurrentAsset == null && viewModel.CurrentAssetFillingRecord == null, "the first fill: " + DialogText());

            Scan("TRUCK-7");
            WaitFor(() => viewModel.CurrentAssetFillingRecord != null, "the second scan: " + DialogText());
            promptAnswers.Enqueue("200");
            Menu(viewModel, "MeteredDeliveryPage_Menu_NextAsset");
            WaitFor(() => db.GetAssetFills(detail.DetailRefId).Count == 2, "the second fill: " + DialogText());

            // Two fills are stored but they are for one distinct asset, and because the customer
            // owns TRUCK-7 none of them counts as transient.
            Assert.Equal(1, viewModel.TotalAssetsFilled);
            Assert.Equal(0, viewModel.TransientAssetsFilled);
        }

        [Fact]
        public void ViewFilledAssetsFromTheMenuOpensTheFilledAssetsSummary()
        {
            var viewModel = OpenManualAndScanTheTruck(SeedOrder());

            Menu(viewModel, "MeteredDeliveryPage_Menu_ViewFilledAssets");

            // The watcher reports the page now shown, and the summary page is the
            // WetHosingSummaryPage.
            WaitFor(() => watcher.Current is WetHosingSummaryPage, "the summary: " + DialogText());
        }

        [Fact]
        public void AnEndingReadingBelowTheStartingReadingIsRefusedAndAskedAgain()
        {
            var detail = SeedOrder();
            var viewModel = OpenManualAndScanTheTruck(detail);

            // "-5" is below the zero start reading, so it is refused with the alert checked below.
            // "30" is then accepted, which makes the single fill 30.
            promptAnswers.Enqueue("-5");
            promptAnswers.Enqueue("30");
            Menu(viewModel, "MeteredDeliveryPage_Menu_NextAsset");
            WaitFor(() => db.GetAssetFills(detail.DetailRefId).Any(), "the saved fill: " + DialogText());

            Assert.Contains(Text("ManualMeteredDeliveryPage_EnterMeterValueLessThanPreviousAlertText"), DialogText());
            Assert.Equal(30, db.GetAssetFills(detail.DetailRefId).Single().Quantity);
        }

        [Fact]
        public void ViewUndeliveredAssetsListsTheCustomersAssetsAlsoOneWithoutAType()
        {
            var detail = SeedOrder();
            var customerRefId = db.GetOrder(detail.OrderRefId, false).CustomerRefId;
            // TANK-9 is given no AssetType, unlike TRUCK-7, and it must still be listed.
            db.SaveAsset(new Asset { AssetRefId = Guid.NewGuid(), CustomerRefId = customerRefId, AssetBarcode = "TANK-9", AssetID = "9", AssetClass = "DIESEL", IsInService = true });
            var viewModel = Open<BulkMeteredManualOrderDeliveryPageViewModel>(typeof(BulkMeteredManualOrderDeliveryPage), detail, new NavigationParameters());
            WaitFor(() => DialogText().Contains(Text("ManualMeteredDeliveryPage_MeterResetConfirmTitle")), "the meter reset question");

            // No asset is scanned here; the list comes straight from the menu after the reset
            // question.
            Menu(viewModel, "MeteredDeliveryPage_Menu_ViewUndeliveredAssets");
            WaitFor(() => (watcher.Current?.BindingContext as UndeliveredAssetsPageViewModel)?.UndeliveredAssets?.Count > 0, "the undelivered assets: " + DialogText());

            var assets = ((UndeliveredAssetsPageViewModel)watcher.Current.BindingContext).UndeliveredAssets;
            // Barcodes are sorted before comparing, so the order of the list does not matter.
            Assert.Equal(new[] { "TANK-9", "TRUCK-7" }, assets.Select(a => a.AssetBarcode).OrderBy(b => b));
        }

        [Fact]
        public void ClosingWithNoFilledAssetLeavesWithoutSavingTheDetail()
        {
            var detail = SeedOrder();
            var viewModel = Open<BulkMeteredManualOrderDeliveryPageViewModel>(typeof(BulkMeteredManualOrderDeliveryPage), detail, new NavigationParameters());
            WaitFor(() => DialogText().Contains(Text("ManualMeteredDeliveryPage_MeterResetConfirmTitle")), "the meter reset question");

            // Saving with no asset filled shows the close confirmation and leaves the page without
            // marking the line delivered.
            Menu(viewModel, "MeteredDeliveryPage_Menu_SaveDelivery");
            WaitFor(() => app.MainPage.Navigation.ModalStack.Count == 0, "the page to close: " + DialogText());

            Assert.Contains(Text("MeteredDeliveryPage_CloseConfirmPromptTitle"), DialogText());
            Assert.False(db.GetOrderDetail(detail.DetailRefId).IsDelivered);
        }

        // Opens the automatic metered page on the mock meter; the scan of TRUCK-7 opens the register and product flows.
        BulkMeteredOrderDeliveryPageViewModel OpenAutomaticAndFillTheTruck(OrderDetail detail)
        {
            var meter = ConnectMockMeter();
            var viewModel = Open<BulkMeteredOrderDeliveryPageViewModel>(typeof(BulkMeteredOrderDeliveryPage), detail, new NavigationParameters
            {
                { "registerToUse", new MeterService.Models.RegisterInfo { RegisterNumber = 1, Name = "test 1" } },
                { "useAutoMeters", true }
            });

            // A non-null Detail is taken as the sign that the page has loaded before the scan.
            WaitFor(() => viewModel.Detail != null, "the detail");
            Thread.Sleep(1000);
            Scan("TRUCK-7");
            // The scan opens the register. Once it is Flowing, opening the nozzle lets the mock
            // meter accumulate quantity for 1.5 seconds, which is why the fill is only asserted to
            // be above zero.
            WaitFor(() => viewModel.MeterState == MeterService.Models.MeterStates.Flowing, "the open register: " + DialogText());
            meter.IsNozzleOpen = true;
            Thread.Sleep(1500);
            return viewModel;
        }

        [Fact]
        public void AutomaticMeteredDeliveryOpensTheRegisterOnTheScanAndSavesTheMeteredQuantity()
        {
            var detail = SeedOrder();
            var viewModel = OpenAutomaticAndFillTheTruck(detail);

            Menu(viewModel, "MeteredDeliveryPage_Menu_NextAsset");
            WaitFor(() => db.GetAssetFills(detail.DetailRefId).Any(), "the saved fill: " + DialogText());
            Menu(viewModel, "MeteredDeliveryPage_Menu_SaveDelivery");
            WaitFor(() => db.GetOrderDetail(detail.DetailRefId).IsDelivered && app.MainPage.Navigation.ModalStack.Count == 0, "the saved detail: " + DialogText());

            var fill = db.GetAssetFills(detail.DetailRefId).Single();
            Assert.True(fill.Quantity > 0, DialogText());
            // The line's delivered quantity equals the fill rounded to two decimals.
            Assert.Equal(Math.Round(fill.Quantity, 2), db.GetOrderDetail(detail.DetailRefId).ResolvedDeliveredQuantity);
        }
    
        [Fact]
        public void MeteredPumpFromDrumRecordsTheMeteredQuantityIssuedFromTheTruck()
        {
            var detail = SeedOrder();
            // The truck's inventory location is tied to the trip's active asset. The recorded
            // issue must come from this location.
            var truckLocation = new InventoryLocation { InventoryLocationRefId = Guid.NewGuid(), Name = "TRUCK1", AssociatedObjectRefId = db.GetTrip().ActiveTripAssetRefId };
            db.BulkInsert(new List<InventoryLocation> { truckLocation }, false);
            var meter = ConnectMockMeter();
            var navigation = App.IocContainer.Resolve<INavigationService>();
            var item = Guid.NewGuid();

            // As OrderPage opens it for a metered pump from drum.
            var result = mainThread.Run(() => navigation.NavigateAsync("NavigationPage/MeteredOffloadPage", new NavigationParameters
            {
                { "productCode", "D2" },
                { "itemRefId", item },
                { "itemDesc", "Diesel" },
                { "inventoryWorkType", Inventory.INV_OP_PFD.OperationName },
                { "referenceNumber", "SO-1" },
                { "qtyOnHand", 0f },
                { "registers", new List<MeterService.Models.RegisterInfo> { new MeterService.Models.RegisterInfo { RegisterNumber = 1, Name = "test 1" } } }
            }, useModalNavigation: true));
            Assert.True(result.Success, result.Exception?.ToString());
            var viewModel = (MeteredOffloadPageViewModel)((NavigationPage)app.MainPage.Navigation.ModalStack.Last()).CurrentPage.BindingContext;
            Assert.Equal("test 1", viewModel.Register.Name);

            // ControlCommand opens the register. After flow, CompleteCommand finishes the offload
            // and records the transaction.
            mainThread.Run(() => { viewModel.ControlCommand.Execute(); return Task.FromResult(0); });
            WaitFor(() => viewModel.MeterState == MeterService.Models.MeterStates.Flowing, "the open register: " + DialogText());
            meter.IsNozzleOpen = true;
            Thread.Sleep(1500);
            mainThread.Run(() => { viewModel.CompleteCommand.Execute(); return Task.FromResult(0); });
            WaitFor(() => db.GetTable<InventoryTxn>().Any(), "the recorded transaction: " + DialogText());

            var txn = db.GetTable<InventoryTxn>().Single();
            // The single transaction is an issue of the passed item from the truck location, with
            // a positive metered quantity.
            Assert.Equal(InventoryTxn.TXN_TYPE_ISSUE, txn.TransType);
            Assert.Equal(truckLocation.InventoryLocationRefId, txn.FromLocRefID);
            Assert.Equal(item, txn.ItemRefID);
            Assert.True(txn.Qty > 0);
        }

        [Fact]
        public void SaveDeliveryWithTheAssetStillOpenStoresItsFillBeforeTheLine()
        {
            var detail = SeedOrder();
            var viewModel = OpenAutomaticAndFillTheTruck(detail);

            // Saved from the menu right after the meter is stopped, without Next asset.
            mainThread.Invoke(() => viewModel.ControlCommand.Execute(null));
            WaitFor(() => viewModel.MeterState != MeterService.Models.MeterStates.Flowing, "the stopped register: " + DialogText());
            Menu(viewModel, "MeteredDeliveryPage_Menu_SaveDelivery");
            WaitFor(() => db.GetOrderDetail(detail.DetailRefId).IsDelivered && app.MainPage.Navigation.ModalStack.Count == 0, "the saved detail: " + DialogText());

            // Even without Next asset, saving stores exactly one fill for the open asset, and the
            // line's quantity matches it.
            var fill = db.GetAssetFills(detail.DetailRefId).Single();
            Assert.True(fill.Quantity > 0, DialogText());
            Assert.Equal(Math.Round(fill.Quantity, 2), db.GetOrderDetail(detail.DetailRefId).ResolvedDeliveredQuantity);
        }
    }
}
