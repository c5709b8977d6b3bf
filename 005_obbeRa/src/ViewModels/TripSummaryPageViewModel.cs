/*
 * Shows a printable HTML summary of the current trip and prints it on request. InitializeAsync
 * builds the page title from the stored trip code. OnNavigatedTo generates the summary HTML behind
 * a loading overlay and then re-signals printability. Printing is allowed only when a real printer
 * name is configured. The print runs off the UI thread, and a failure is reported with an alert.
 */
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace obbeRa.ViewModels
{
    public class TripSummaryPageViewModel : ViewModelBase
    {

        Order _order;

        private readonly INavigationService navigationService;
        private readonly IPrintingHelpers printingHelpers;
        private readonly IInstrumentation instrumentation;
        private readonly IUserDialogs userDialogs;
        private readonly IDeliveryDb database;
        private readonly IAppSettings settings;

        public TripSummaryPageViewModel(INavigationService navigationService, IPrintingHelpers printingHelpers, IUserPrompts userPrompts, IInstrumentation instrumentation, IUserDialogs userDialogs, IDeliveryDb database, IAppSettings settings)
        {
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;
            this.userDialogs = userDialogs;
            this.database = database;
            this.settings = settings;
            this.printingHelpers = printingHelpers;
            this.navigationService = navigationService;

            this.PrintSummaryCommand = new DelegateCommand(async () => {

                bool result = false;
                // The overlay is disposed when the print finishes, before any failure alert
                // appears.
                using (userDialogs.Loading($"{AppResources.Global_Printing}..."))
                {
                    // Task.Run keeps the awaited print off the UI thread while the overlay is
                    // showing.
                    result = await Task.Run(() => this.PrintTripSummary());
                }

                if (!result)
                {
                    // This alert reuses the settings page's test-print error texts.
                    await userPrompts.AlertAsync(AppResources.SettingsPage_TestPageErrorAlertMessage, AppResources.SettingsPage_TestPageErrorAlertTitle, AppResources.Global_Ok);
                }

            }, () =>
            {
                return CanPrintSummary;
            });
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            var trip = database.GetTrip();
            // If no trip is stored, the title shows the literal "No Trip Found" in place of a
            // code.
            var tripCode = trip?.TripCode ?? "No Trip Found";

            this.Title = string.Format(AppResources.TripSummaryPage_TitleFormat, tripCode);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            string summary;
            // The HTML is built synchronously inside the overlay on each navigation to the page.
            using (userDialogs.Loading($"{AppResources.TripSummaryPage_BuildingSummaryLoadingText}..."))
            {
                summary = this.printingHelpers.GenerateTripSummaryHtml();
            }
            SummaryHtml = summary;

            // CanPrintSummary is computed from settings and raises no change of its own. It is
            // re-announced here, and the command's state is refreshed, so a printer chosen
            // elsewhere takes effect on return.
            this.RaisePropertyChanged(nameof(CanPrintSummary));
            (this.PrintSummaryCommand as DelegateCommand)?.RaiseCanExecuteChanged();
        }

        public bool CanPrintSummary
        {
            get {
                // A blank name or "No Printer" in any letter case both give false.
                return !string.IsNullOrWhiteSpace(settings.PrinterName)
                    && !settings.PrinterName.Equals("no printer", StringComparison.OrdinalIgnoreCase);
            }
        }

        public ICommand PrintSummaryCommand { get; private set; }

        private string _summaryHtml;
        public string SummaryHtml
        {
            get { return _summaryHtml; }
            set { SetProperty(ref _summaryHtml, value, nameof(SummaryHtml)); }
        }

        public async Task<bool> PrintTripSummary()
        {
            // The result reports whether the Bluetooth print succeeded, and a false result makes
            // the command show its error alert.
            return await this.printingHelpers.PrintBluetoothTripSummary();
        }

        public override void Dispose()
        {
        }
    }
}
