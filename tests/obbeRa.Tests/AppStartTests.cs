/*
 * Drives the started app through its pages the way a user would, then checks what it shows, stores
 * or prints. Each test waits with WaitFor for a page or a view-model state and runs commands on
 * the app's main thread through mainThread. Where an action sheet appears, answerSheet is set to a
 * function that chooses the button for each sheet. Scanner tests hand a result to the stub scanner
 * view instead of using a camera. Data tests insert rows through db before resolving services from
 * App.IocContainer. Because they share DeliveryDbTests' xUnit collection, these tests never run in
 * parallel with those.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using obbeRa.Views;
using Prism.Navigation;
using Unity;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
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

            // AppInitPage must be the first page shown, so the settings page comes after it rather
            // than replacing it.
            Assert.Equal("AppInitPage", Shown().First());
            Assert.Contains("SettingsPage", Shown());
        }

        [Fact]
        public void ChangeLanguageToFrenchGivesFrenchTextsFromEachTableAndEnglishAgain()
        {
            WaitFor(() => watcher.Current?.BindingContext is SettingsPageViewModel);
            var settings = (SettingsPageViewModel)watcher.Current.BindingContext;
            var texts = LocalizationResourceManager.Current;
            void ChangeLanguage(string language)
            {
                // The toolbar opens a menu sheet titled Global_Menu, which is answered with the
                // change-language entry; the next sheet, the language list, is answered with the
                // localized name asked for. For example, ChangeLanguage("Global_French") picks
                // texts["Global_French"] there.
                answerSheet = sheet => sheet.Title == texts["Global_Menu"] ? texts["SettingsPage_Menu_ChangeLanguage"] : texts[language];
                mainThread.Invoke(() => settings.ToolbarCommand.Execute(null));
            }
            // Reads a key from one named resource table of the app assembly in a given culture,
            // whatever the current UI culture is, so each table is checked for its own French
            // entry.
            string Text(string table, string key, string culture) => new ResourceManager(table, typeof(App).Assembly).GetString(key, CultureInfo.GetCultureInfo(culture));

            ChangeLanguage("Global_French");
            // The culture changes first, then the setting is stored.
            WaitFor(() => App.IocContainer.Resolve<IAppSettings>().AppCulture == "fr", "French");

            // texts follows the current culture, so once the setting reads fr the shared cancel
            // text is French.
            Assert.Equal("Annuler", texts["Global_Cancel"]);
            // The three lookups cover three separate resource tables: one in the app's models and
            // two under MeterService.
            Assert.Equal("PRIORITÉ HAUTE de {0}", Text("obbeRa.Models.Resources.AppResources", "ChatMessage_HighPriority", "fr"));
            Assert.Equal("En ligne", Text("MeterService.Models.Resources.AppResources", "MeterConnectionResults_Online", "fr"));
            Assert.Equal("Connecté", Text("MeterService.Resources.AppResources", "Connected", "fr"));

            // Switching back to en-US must restore English texts, so the change is not one-way.
            ChangeLanguage("Global_English_US");
            WaitFor(() => App.IocContainer.Resolve<IAppSettings>().AppCulture == "en-US", "English");
            Assert.Equal("Cancel", texts["Global_Cancel"]);
        }

        [Fact]
        public void ScanConfigBarcodeFromTheSettingsMenuFillsTheSettingsFromTheScannedCode()
        {
            Xamarin.Essentials.MediaPicker.PhotoPath = Path.Combine(Environment.GetEnvironmentVariable("OBBERA_DATA"), "camera.jpg");
            WaitFor(() => watcher.Current is SettingsPage);
            var vm = (SettingsPageViewModel)watcher.Current.BindingContext;
            // Every sheet gets the scan-config entry, so the toolbar menu leads straight to the
            // scanner.
            answerSheet = sheet => texts.GetString("SettingsPage_Menu_ScanConfigBarcode");

            mainThread.Invoke(() => vm.ToolbarCommand.Execute(null));
            WaitFor(() => watcher.Current is ZXingScannerPage, "the scanner");
            // In the stub scanner page, Content is a Grid whose first child is the
            // ZXingScannerView; the test reaches the view by that path.
            var scanner = (ZXingScannerView)((Grid)((ZXingScannerPage)watcher.Current).Content).Children[0];
            // The code is URL|company|truck with a trailing CRLF, and the settings must receive
            // the three parts without the line end. The stub view passes a result on only while
            // scanning, which the page turns on in OnAppearing.
            mainThread.Invoke(() => scanner.RaiseScanResult(new ZXing.Result("http://127.0.0.1:5999|LAKESIDE|TRK-101\r\n", null, null, ZXing.BarcodeFormat.QR_CODE)));

            // CompanyCode is the last thing waited on; the URL and truck name are then checked
            // together in one tuple.
            WaitFor(() => vm.CompanyCode == "LAKESIDE", "the scanned settings");
            Assert.Equal(("http://127.0.0.1:5999", "TRK-101"), (vm.ServerURL, vm.TruckName));
            Xamarin.Essentials.MediaPicker.PhotoPath = null;
        }

        [Fact]
        public void TheLogInPagesCameraItemScansASetupBarcodeIntoTheSettings()
        {
            Xamarin.Essentials.MediaPicker.PhotoPath = Path.Combine(Environment.GetEnvironmentVariable("OBBERA_DATA"), "camera.jpg");
            WaitFor(() => watcher.Current is SettingsPage);
            // The leading slash makes Prism replace the whole navigation stack with a LoginPage
            // inside a NavigationPage.
            mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync("/NavigationPage/LoginPage"));
            var login = (LoginPage)watcher.Current;
            // Finds the toolbar item bound to the view model's ScanBarcode command; Single fails
            // if there is none or more than one.
            var camera = login.ToolbarItems.Single(t => t.Command == ((LoginPageViewModel)login.BindingContext).ScanBarcode);

            mainThread.Invoke(() => camera.Command.Execute(null));
            WaitFor(() => watcher.Current is ZXingScannerPage, "the scanner");
            var scanner = (ZXingScannerView)((Grid)((ZXingScannerPage)watcher.Current).Content).Children[0];
            mainThread.Invoke(() => scanner.RaiseScanResult(new ZXing.Result("http://127.0.0.1:5999|LAKESIDE|TRK-101\r\n", null, null, ZXing.BarcodeFormat.QR_CODE)));

            // Here the result is checked in the stored IAppSettings rather than in a view model.
            var settings = App.IocContainer.Resolve<IAppSettings>();
            WaitFor(() => settings.ServerURL == "http://127.0.0.1:5999", "the scanned settings");
            Assert.Equal(("http://127.0.0.1:5999", "LAKESIDE", "TRK-101"), (settings.ServerURL, settings.CompanyCode, settings.TruckName));
            Xamarin.Essentials.MediaPicker.PhotoPath = null;
        }

        [Fact]
        public void TheHostPrinterIsPickedInSettingsAndPrintsATestPage()
        {
            WaitFor(() => watcher.Current is SettingsPage);
            var settings = (SettingsPageViewModel)watcher.Current.BindingContext;
            // Any sheet is answered with its first button, so the first printer listed is chosen.
            answerSheet = sheet => sheet.Buttons.First();
            var printed = new StringWriter();
            var output = Console.Out;
            // Console output is captured in a synchronized writer because printing and the test's
            // reads may run on different threads. The finally block restores the real console even
            // when a wait fails.
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                mainThread.Invoke(() => settings.RefreshPrinterListCommand.Execute(null));
                // The command must also be able to run, not just have the printer name set, before
                // the test page is requested.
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

            // Passes once a shown dialog begins with the no-networks title, which is how a scan
            // that finds nothing ends.
            WaitFor(() => Dialogs().Any(d => d.StartsWith(texts.GetString("SettingsPage_NoNetworksFoundTitle"))), "the scan");
        }

        [Fact]
        public void EveryRegisteredPopupBuildsAndEveryPageWithItsViewModel()
        {
            var failed = new List<string>();
            // Prism's RegisterForNavigation registers each page as object under its name, mapped
            // to the page type. Popups are registered as PrismPopup. This filter therefore
            // collects every navigable page and every popup.
            var views = App.IocContainer.Registrations
                .Where(r => (r.RegisteredType == typeof(object) && typeof(Page).IsAssignableFrom(r.MappedToType)) || r.RegisteredType == typeof(XCT.Popups.Prism.PrismPopup))
                .ToList();
            // Guards against a filter that matches nothing, which would let the loop pass
            // vacuously.
            Assert.NotEmpty(views);
            foreach (var view in views)
            {
                var name = view.Name;
                try
                {
                    // Resolved on the main thread because building a view creates UI elements;
                    // Task.FromResult only fits the task-returning shape that Run takes.
                    var built = mainThread.Run(() => System.Threading.Tasks.Task.FromResult(App.IocContainer.Resolve(view.RegisteredType, name)));
                    // NavigationPage is skipped because it is a container with no view model of
                    // its own.
                    if (view.RegisteredType == typeof(object) && built is Page page && !(page is NavigationPage))
                    {
                        // After autowiring, a null BindingContext means the ViewModelLocator found
                        // no view model for the page.
                        mainThread.Run(() => { Prism.Mvvm.ViewModelLocator.SetAutowireViewModel(page, true); return System.Threading.Tasks.Task.FromResult(page); });
                        if (page.BindingContext == null)
                        {
                            failed.Add($"{name}: no view model");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // GetBaseException gives the innermost error, such as the exception a
                    // constructor threw inside the container's resolution error. Failures are
                    // collected so that one run lists every broken view.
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
            // With prices shown and each detail priced at 3.5, the order summary is expected to
            // show $3.50.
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
            // The chained assignment gives the first detail's item and the variable the same new
            // Guid. The added detail then repeats that item, so both details must fold into the
            // single row checked below.
            var diesel = load.LoadDetails[0].ItemRefId = Guid.NewGuid();
            load.LoadDetails.Add(new LoadDetail { DetailRefId = Guid.NewGuid(), LoadRefId = load.LoadRefId, ItemRefId = diesel, ItemDesc = "Diesel", QtyToLoad = 100 });
            db.SaveTripWithStops(trip);
            var truckStock = new InventoryLocation { InventoryLocationRefId = Guid.NewGuid(), AssociatedObjectRefId = trip.VehicleRefId };
            db.BulkInsert(new List<InventoryLocation> { truckStock }, false);
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId } }, false);
            // The truck's stock holds -3 of that item, yet the row's on-board quantity is expected
            // to be 0.
            db.SaveInventory(new Inventory { ItemRefID = diesel, InventoryLocationRefID = truckStock.InventoryLocationRefId, QtyOH = -3 });

            var vm = App.IocContainer.Resolve<LoadPageViewModel>();
            mainThread.Run(async () =>
            {
                // The load is read back from db with its details and passed as the load parameter,
                // as navigation would pass it.
                await vm.InitializeAsync(new Prism.Navigation.NavigationParameters { { "load", db.GetLoadsWithDetails().Single() } });
                return vm;
            });
            var row = Assert.Single(vm.LoadDetails);
            Assert.Equal(2, row.Details.Count());
            Assert.Equal(0, row.OnBoardQty);
            Assert.True(vm.IsNotStarted);

            mainThread.Invoke(() => vm.StartLoadCommand.Execute(null));
            WaitFor(() => !vm.IsNotStarted);

            // Starting the load must set Rta on the stored load, not just clear IsNotStarted in
            // the view model.
            Assert.NotNull(db.GetLoad(load.LoadRefId).Rta);
        }
    }
}
