using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Views;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// Starts the App as the host does, through HostInitializer, with the app's data in a temp folder
    /// and no server URL set.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class AppStartTests : AppTestBase
    {
        [Fact]
        public void WithNoServerUrlTheAppShowsAppInitThenSettings()
        {
            WaitFor(() => Shown().Contains("SettingsPage"));

            Assert.Equal("AppInitPage", Shown().First());
            Assert.Contains("SettingsPage", Shown());
        }

        [Fact]
        public void TheHostPrinterIsPickedInSettingsAndPrintsATestPage()
        {
            WaitFor(() => watcher.Current is SettingsPage);
            var settings = (SettingsPageViewModel)watcher.Current.BindingContext;
            answerSheet = sheet => sheet.Buttons.First();
            var printed = new StringWriter();
            var output = Console.Out;
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                mainThread.Invoke(() => settings.RefreshPrinterListCommand.Execute(null));
                WaitFor(() => settings.PrinterName == "Standard output" && settings.TestPrinterCommand.CanExecute(null), "the printer");
                mainThread.Invoke(() => settings.TestPrinterCommand.Execute(null));
                WaitFor(() => printed.ToString().Contains("PRINTER TEST PAGE"), "the test page");
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        [Fact]
        public void TheWiFiScanInSettingsEndsWithNoNetworks()
        {
            WaitFor(() => watcher.Current is SettingsPage);
            var settings = (SettingsPageViewModel)watcher.Current.BindingContext;

            mainThread.Invoke(() => settings.ShowWiFiNetworksComand.Execute(null));

            WaitFor(() => Dialogs().Any(d => d.StartsWith(OrderPageTests.texts.GetString("SettingsPage_NoNetworksFoundTitle"))), "the scan");
        }

        [Fact]
        public void EveryRegisteredPopupBuildsAndEveryPageWithItsViewModel()
        {
            var failed = new List<string>();
            var views = App.IocContainer.Registrations
                .Where(r => (r.RegisteredType == typeof(object) && typeof(Page).IsAssignableFrom(r.MappedToType)) || r.RegisteredType == typeof(XCT.Popups.Prism.PrismPopup))
                .ToList();
            Assert.NotEmpty(views);
            foreach (var view in views)
            {
                var name = view.Name;
                try
                {
                    var built = mainThread.Run(() => System.Threading.Tasks.Task.FromResult(App.IocContainer.Resolve(view.RegisteredType, name)));
                    if (view.RegisteredType == typeof(object) && built is Page page && !(page is NavigationPage))
                    {
                        mainThread.Run(() => { Prism.Mvvm.ViewModelLocator.SetAutowireViewModel(page, true); return System.Threading.Tasks.Task.FromResult(page); });
                        if (page.BindingContext == null)
                        {
                            failed.Add($"{name}: no view model");
                        }
                    }
                }
                catch (Exception ex)
                {
                    failed.Add($"{name}: {ex.GetBaseException().Message}");
                }
            }
            Assert.Empty(failed);
        }

        [Fact]
        public void ReportTemplatesRenderForAnOrderAndItsTrip()
        {
            var trip = DeliveryDbTests.NewTrip("Lakeside Farm");
            db.BulkInsert(new List<Organization> { new Organization { Name = "Lakeside Fuels", Addr1 = "1 Harbour Road" } }, false);
            trip.Orders[0].ShowPrice = true;
            trip.Orders[0].OrderDetails.ForEach(d => d.ItemPrice = 3.5m);
            db.SaveTripWithStops(trip);
            var printing = App.IocContainer.Resolve<IPrintingHelpers>();

            var orderSummary = mainThread.Run(() => System.Threading.Tasks.Task.FromResult(printing.GenerateOrderSummaryHtml(trip.Orders[0])));
            var tripSummary = mainThread.Run(() => System.Threading.Tasks.Task.FromResult(printing.GenerateTripSummaryHtml()));

            Assert.Contains("SO-1", orderSummary);
            Assert.Contains("Lakeside Farm", orderSummary);
            Assert.Contains("$3.50", orderSummary);
            Assert.Contains("T-100", tripSummary);
        }

        [Fact]
        public void LoadPageOpensALoadGroupedByProductAndStartsIt()
        {
            var trip = DeliveryDbTests.NewTrip("Lakeside Farm");
            trip.VehicleRefId = Guid.NewGuid();
            var load = trip.Loads[0];
            load.TerminalRefId = Guid.NewGuid();
            var diesel = load.LoadDetails[0].ItemRefId = Guid.NewGuid();
            load.LoadDetails.Add(new LoadDetail { DetailRefId = Guid.NewGuid(), LoadRefId = load.LoadRefId, ItemRefId = diesel, ItemDesc = "Diesel", QtyToLoad = 100 });
            db.SaveTripWithStops(trip);
            var truckStock = new InventoryLocation { InventoryLocationRefId = Guid.NewGuid(), AssociatedObjectRefId = trip.VehicleRefId };
            db.BulkInsert(new List<InventoryLocation> { truckStock }, false);
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId } }, false);
            db.SaveInventory(new Inventory { ItemRefID = diesel, InventoryLocationRefID = truckStock.InventoryLocationRefId, QtyOH = -3 });

            var vm = App.IocContainer.Resolve<LoadPageViewModel>();
            mainThread.Run(async () =>
            {
                await vm.InitializeAsync(new Prism.Navigation.NavigationParameters { { "load", db.GetLoadsWithDetails().Single() } });
                return vm;
            });
            var row = Assert.Single(vm.LoadDetails);
            Assert.Equal(2, row.Details.Count());
            Assert.Equal(0, row.OnBoardQty);
            Assert.True(vm.IsNotStarted);

            mainThread.Invoke(() => vm.StartLoadCommand.Execute(null));
            WaitFor(() => !vm.IsNotStarted);

            Assert.NotNull(db.GetLoad(load.LoadRefId).Rta);
        }
    }
}
