/*
 * Drives the transport delivery, stick reading and log pages through the app's own navigation and
 * checks what each one stores in the database or shows. Each test seeds rows through db, opens a
 * page with Open, and acts on its view model on the main thread through mainThread. It then polls
 * with WaitFor until a dialog appears or the page closes back to SettingsPage. Dialogs are
 * answered through the answerSheet, answerPrompt and answerAlert delegates, which a test may
 * replace before acting, and ClearLogs empties the Dialogs() record so that later counts start
 * from zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Models.DataModel;
using obbeRa.ViewModels;
using obbeRa.Views;
using Prism.Navigation;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// The transport delivery and the log viewer, opened through the app's navigation in the App
    /// started as the host starts it; every dialog is answered as the driver would.
    /// </summary>
    [Collection(nameof(DeliveryDbTests))]
    public class TransportOrderTests : AppTestBase
    {
        public TransportOrderTests()
        {
            // Action sheets get their last button, which in the first test is "Other", the only
            // compartment choice offered.
            answerSheet = sheet => sheet.Buttons.Last();
            // Every prompt gets "30", which is why the first test expects an after reading of 30.
            answerPrompt = prompt => "30";
            // Tests later wait for this same SettingsPage as the sign that the page they pushed
            // has closed.
            WaitFor(() => watcher.Current is SettingsPage);
        }

        /// <summary>
        /// Awaits the action inside mainThread.Run; the true exists only to give Run a result.
        /// </summary>
        void OnMain(Func<Task> action) => mainThread.Run(async () => { await action(); return true; });

        T Open<T>(string name, NavigationParameters parameters) where T : class
        {
            // Prism's NavigateAsync with modal navigation on and animation off, run on the main
            // thread.
            var result = mainThread.Run(() => App.IocContainer.Resolve<INavigationService>().NavigateAsync(name, parameters, true, false));
            // On failure the assertion message carries the navigation exception's text.
            Assert.True(result.Success, result.Exception?.ToString());
            // Returns null if the current page's binding context is not a T.
            return watcher.Current.BindingContext as T;
        }

        // A transport truck's trip with one order whose diesel line goes into the customer's tank TANK1,
        // loaded on BOL B-1.
        TransportOrderDeliveryPageViewModel OpenTransportDelivery(out OrderDetail detail)
        {
            var trip = DeliveryDbTests.NewTrip("Lakeside Farm");
            var order = trip.Orders[0];
            order.CustomerRefId = Guid.NewGuid();
            detail = order.OrderDetails[0];
            detail.ItemID = "D1";
            detail.ItemSubGroupName = "DIESEL";
            trip.VehicleRefId = Guid.NewGuid();
            // Registering the trip's vehicle as an asset with IsTransport set makes this a
            // transport truck trip.
            db.BulkInsert(new List<OrgAsset> { new OrgAsset { AssetRefId = trip.VehicleRefId, AssetID = "TRUCK1", IsTransport = true } }, false);
            db.SaveTripWithStops(trip);
            // 1000 on BOL B-1: the first test expects 1000 − 120 = 880 after its drop, and the
            // overfill test expects 1000 to remain.
            db.UpdateBolInventory(new BolInventory { ItemRefId = detail.ItemRefId, BOLNumber = "B-1", Quantity = 1000, OpenDate = DateTimeOffset.Now });
            // The tank's barcode TANK1 is what the scans send; its capacity of 500 is what a drop
            // of 600 exceeds.
            db.SaveAsset(new Asset { AssetRefId = Guid.NewGuid(), AssetBarcode = "TANK1", AssetID = "T1", CustomerRefId = order.CustomerRefId, AssetType = "tank", AssetClass = "DIESEL", LastDeliveredProductId = "D1", Capacity = 500, IsInService = true });

            var vm = Open<TransportOrderDeliveryPageViewModel>("NavigationPage/TransportOrderDeliveryPage", new NavigationParameters
            {
                { "orderDetail", detail }, { "customerRefId", order.CustomerRefId }, { "orderNumber", order.OrderNo }, { "canEdit", true }
            });
            // Returns only after the view model has loaded its compartments.
            WaitFor(() => vm.Compartments.Any());
            return vm;
        }

        [Fact]
        public void TransportDropIntoATankIsSavedWithItsBolAndStickReading()
        {
            var vm = OpenTransportDelivery(out var detail);
            // B-1 is already chosen on opening, since it is the only BOL inventory for the item.
            Assert.Equal("B-1", vm.BOL.BOLNumber);

            OnMain(() => vm.ProcessCameraScan("TANK1"));
            // The scan is matched on the barcode, but the page shows the tank's AssetID, T1.
            Assert.Equal("T1", vm.AssetId);
            vm.BeforeReadingString = "20";
            // The compartment sheet offers only "Other": the truck has no compartment loaded.
            mainThread.Invoke(() => vm.PickCompartmentCommand.Execute(null));
            // Picking a compartment is what creates the filling record that DropCommand acts on.
            WaitFor(() => vm.CurrentAssetFillingRecord != null);
            vm.DropQuantity = 120;
            Assert.True(vm.DropCommand.CanExecute(null));
            // Drop; the tank is full, the delivery complete and saved, the after reading 30.
            mainThread.Invoke(() => vm.DropCommand.Execute(null));
            WaitFor(() => watcher.Current is SettingsPage);

            // Read back from the database, not from the view model's copy.
            var saved = db.GetOrder(detail.OrderRefId).OrderDetails.Single(d => d.DetailRefId == detail.DetailRefId);
            Assert.True(saved.IsDelivered);
            Assert.Equal("B-1", saved.BOL);
            Assert.Equal(120, saved.ResolvedDeliveredQuantity);
            Assert.Equal(880, db.GetBolInventoriesForItem(detail.ItemRefId).Single().Quantity);
            var reading = db.GetTable<StickReading>().Single();
            // 20 was typed as the before reading; 30 comes from the prompt answer set in the
            // constructor.
            Assert.Equal((20d, 30d, "T1"), (reading.BeforeReading, reading.AfterReading, reading.TankID));
        }

        [Fact]
        public void AnOverfillTheDriverDeclinesIsAskedOnceAndNotDropped()
        {
            var vm = OpenTransportDelivery(out _);
            var overfill = texts.GetString("MeteredDeliveryPage_AssetOverfilledAlertTitle");
            // Every alert is accepted except the overfill question, which is declined.
            answerAlert = alert => alert.Title != overfill;
            OnMain(() => vm.ProcessCameraScan("TANK1"));
            vm.BeforeReadingString = "20";
            mainThread.Invoke(() => vm.PickCompartmentCommand.Execute(null));
            WaitFor(() => vm.CurrentAssetFillingRecord != null);
            // Clears the dialogs recorded so far, so that only those from the drop are counted.
            ClearLogs();

            // The tank holds 500; the driver declines the overfill of 600.
            vm.DropQuantity = 600;
            mainThread.Invoke(() => vm.DropCommand.Execute(null));
            // Recorded dialogs start with their title followed by a colon.
            WaitFor(() => Dialogs().Any(d => d.StartsWith(overfill + ":")), "the overfill question");
            // Lets work already queued on the main thread run, so that a second overfill question
            // would be recorded before the count.
            OnMain(() => Task.CompletedTask);

            Assert.Single(Dialogs(), d => d.StartsWith(overfill + ":"));
            // The BOL still holds 1000, so nothing was drawn from it.
            Assert.Equal(1000, vm.BOL.Quantity);
        }

        [Fact]
        public void ABeforeReadingThatIsNotANumberIsNotSavedAsZero()
        {
            var vm = OpenTransportDelivery(out _);
            OnMain(() => vm.ProcessCameraScan("TANK1"));
            mainThread.Invoke(() => vm.PickCompartmentCommand.Execute(null));
            WaitFor(() => vm.CurrentAssetFillingRecord != null);
            // From here on, the menu sheet is answered with its save-delivery item.
            answerSheet = sheet => texts.GetString("MeteredDeliveryPage_Menu_SaveDelivery");

            // A quantity is entered, then the reading mistyped; the delivery is saved.
            vm.BeforeReadingString = "20";
            vm.DropQuantity = 120;
            // "20..5" does not parse as a number, so the save must stop with an alert rather than
            // store 0.
            vm.BeforeReadingString = "20..5";
            mainThread.Invoke(() => vm.MenuCommand.Execute(null));
            WaitFor(() => Dialogs().Any(d => d.EndsWith(texts.GetString("StickReadingPage_Validation_BeforeNotNumber"))), "the reading's alert");
            // The failed save left no stick reading.
            Assert.Empty(db.GetTable<StickReading>());

            // Corrected, the reading is saved with the delivery.
            vm.BeforeReadingString = "20";
            mainThread.Invoke(() => vm.MenuCommand.Execute(null));
            WaitFor(() => watcher.Current is SettingsPage);
            Assert.Equal(20d, db.GetTable<StickReading>().Single().BeforeReading);
        }

        StickReadingPageViewModel OpenStickReading(StickReading reading, NavigationParameters parameters)
        {
            // Gives the page one TankType lookup entry.
            db.BulkInsert(new List<Lookup> { new Lookup { LookupType = "TankType", Description = "Above-ground tank" } }, false);
            // Adds to the caller's collection, which is then passed to the page.
            parameters.Add("stickReading", reading);
            return Open<StickReadingPageViewModel>("NavigationPage/StickReadingPage", parameters);
        }

        [Fact]
        public void AReadingWithNoTankIdIsNotSavedWhenThePageIsClosed()
        {
            var vm = OpenStickReading(new StickReading(Guid.NewGuid()), new NavigationParameters());
            vm.BeforeReadingString = "20";
            vm.AfterReadingString = "30";

            // Back, and yes to saving the changes.
            mainThread.Invoke(() => watcher.Current.SendBackButtonPressed());
            var required = texts.GetString("StickReadingPage_Validation_TankIdRequired");
            // Waits for either the required-tank-ID alert or the page closing, so the test ends
            // either way; the assertion below decides.
            WaitFor(() => Dialogs().Any(d => d.Contains(required)) || watcher.Current is SettingsPage);

            Assert.Empty(db.GetTable<StickReading>());
        }

        [Fact]
        public void AStoredReadingSavedAgainKeepsItsMaxReading()
        {
            var reading = new StickReading(Guid.NewGuid()) { TankID = "T1", BeforeReading = 20, AfterReading = 30, MaxReading = 96 };
            // Stored first, so that the page's save writes over an existing row.
            db.SaveStickReading(reading.DetailRefId, reading);
            var vm = OpenStickReading(reading, new NavigationParameters());

            mainThread.Invoke(() => vm.SaveCommand.Execute(null));
            WaitFor(() => watcher.Current is SettingsPage);

            Assert.Equal(96d, db.GetTable<StickReading>().Single().MaxReading);
        }

        [Fact]
        public void APickupsAfterReadingBelowItsStoredBeforeReadingIsSaved()
        {
            var reading = new StickReading(Guid.NewGuid()) { TankID = "T1", BeforeReading = 50 };
            // A pickup opened at its After state, with 50 already stored as the before reading.
            var vm = OpenStickReading(reading, new NavigationParameters { { "isPickup", true }, { "state", StickReadingStates.After } });
            vm.AfterReadingString = "30";

            mainThread.Invoke(() => vm.SaveCommand.Execute(null));
            var invalid = texts.GetString("Global_ValidationError");
            // Like above, waits for either a validation alert or the page closing, so that the
            // stored values decide.
            WaitFor(() => Dialogs().Any(d => d.StartsWith(invalid)) || watcher.Current is SettingsPage);

            // The after reading of 30 is saved next to the before reading of 50, although it is
            // the lower of the two.
            Assert.Equal((50d, 30d), db.GetTable<StickReading>().Select(r => (r.BeforeReading, r.AfterReading)).Single());
        }

        [Fact]
        public void ATankIsNotTakenUntilABolIsChosen()
        {
            var vm = OpenTransportDelivery(out _);
            // Clearing the BOL undoes the automatic choice made on opening.
            vm.BOL = null;
            ClearLogs();

            OnMain(() => vm.ProcessCameraScan("TANK1"));

            // One alert (BOL required) and no tank; with a BOL the tank is taken (test above).
            Assert.Single(Dialogs());
            Assert.Null(vm.CurrentAsset);
        }

        [Fact]
        public void ViewLogsListsTheSavedLogsAndSearchesTheirText()
        {
            // Both logs are at Error level, so the level filter cannot be what hides one of them.
            db.SaveLog("Meter OFFLINE", Models.DataModel.Log.LogLevel.Error);
            db.SaveLog("printer ready", Models.DataModel.Log.LogLevel.Error);

            var vm = Open<ViewLogsPageViewModel>("ViewLogsPage", null);
            WaitFor(() => vm.Logs.Count >= 2);
            // Lower case here against "OFFLINE" in the log text, so the search ignores case.
            vm.Filter = "offline";
            mainThread.Invoke(() => vm.SearchButtonPressedCommand.Execute(null));
            WaitFor(() => vm.Logs.Count == 1);

            Assert.Equal("Meter OFFLINE", vm.Logs.Single().LogMsg);
        }

        [Fact]
        public void TheLogFiltersLevelPickerShowsTheLevelChosenAndAbove()
        {
            // One log below Error and one at Error, so choosing Error must leave only the second.
            db.SaveLog("printer ready", Models.DataModel.Log.LogLevel.Info);
            db.SaveLog("Meter OFFLINE", Models.DataModel.Log.LogLevel.Error);
            var vm = Open<ViewLogsPageViewModel>("ViewLogsPage", null);
            WaitFor(() => vm.Logs.Count >= 2);
            mainThread.Invoke(() => vm.SetFilterCommand.Execute(null));
            // The page's content is an SfPopupLayout; the filter form sits in its PopupView, which
            // is filled only once the popup opens.
            var popup = ((SfPopupLayout)((ContentPage)watcher.Current).Content).PopupView;
            WaitFor(() => popup.Content != null, "the filter popup");
            // Walks a fixed layout to the level picker: the second child of the popup's
            // StackLayout, then its SfTextInputLayout's input view; the casts throw if that layout
            // changes.
            var picker = (Picker)((SfTextInputLayout)((StackLayout)((StackLayout)popup.Content).Children[1]).Children[0]).InputView;

            // Set on the main thread; IndexOf gives −1 if the picker has no "Error" item.
            mainThread.Invoke(() => picker.SelectedIndex = picker.Items.IndexOf("Error"));
            // Waits for the picker's binding to push the chosen level into the view model.
            WaitFor(() => vm.LogLevel == Models.DataModel.Log.LogLevel.Error);
            mainThread.Invoke(() => vm.ApplyFilterCommand.Execute(null));

            // The list is read on the main thread, where the page loads it.
            List<string> messages() => mainThread.Run(() => Task.FromResult(vm.Logs.Select(l => l.LogMsg).ToList()));
            // Polled, since the filtered list fills in after ApplyFilterCommand returns.
            WaitFor(() => messages().Contains("Meter OFFLINE"));
            Assert.DoesNotContain("printer ready", messages());
        }
    }
}
