/*
 * Backs a diagnostics screen where the user can test the printer, the meter connection and the
 * server, open the meter's own web page, and browse stored preferences. The constructor builds
 * Prism DelegateCommands whose can-execute checks read settings and IsBusy, and ObservesProperty
 * re-runs those checks when the named properties raise change notifications. Each test handler
 * sets IsBusy, shows a loading dialog and calls a helper service. It then reports through
 * OnTestPassed or OnTestFailed, which raise TestPassed or TestFailed with a test name of
 * "PRINTER", "METER" or "SERVER". On navigation, OnNavigatedTo fills the current hotspot, the SSID
 * and the preference list from the WiFi manager and the local database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.EventHandlers;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels.Misc;
using MeterService.Models;
using MeterService.Models.Exceptions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    public class DiagnosticsPageViewModel : ViewModelBase
    {
        #region --- private members ---
        private readonly INavigationService navigationService;
        private readonly IAppSettings appSettings;
        private readonly IMeterHelpers meterHelpers;
        private readonly IPODHelpers podHelpers;
        private readonly IPrintingHelpers printingHelpers;
        private readonly IWiFiManager wiFiManager;
        private readonly IUserDialogs userDialogs;
        private readonly IInstrumentation instrumentation;
        private readonly IDeliveryDb database;
        private ObservableCollection<PreferenceListViewModel> _preferenceList;
        /// <summary>
        /// Only OnNavigatedTo writes this, and only when it finds a metered asset with an OBC, so
        /// an earlier value survives later navigations that find none.
        /// </summary>
        private string _ssid;
        private string _currentHotspot;
        /// <summary>
        /// Holds the text of the last meter test, either the connection result or a MeterException
        /// message, and is cleared to null when a new test starts.
        /// </summary>
        private string _meterTestResults;
        #endregion

        #region --- events ---
        /// <summary>
        /// Carries the test name and the failure message, while TestPassed carries only the test
        /// name.
        /// </summary>
        public event TestFailedEventHandler TestFailed;
        public event EventHandler<DataEventArgs<string>> TestPassed;
        public event EventHandler<DataEventArgs<string>> TestReset;
        #endregion

        #region --- constructor ---
        public DiagnosticsPageViewModel(INavigationService navigationService,
                                        IAppSettings appSettings,
                                        IUserPrompts userPrompts,
                                        IMeterHelpers meterHelpers,
                                        IPODHelpers podHelpers,
                                        IPrintingHelpers printingHelpers,
                                        IWiFiManager wiFiManager,
                                        IUserDialogs userDialogs,
                                        IInstrumentation instrumentation,
                                        IDeliveryDb database)
        {
            this.navigationService = navigationService;
            this.appSettings = appSettings;
            this.userPrompts = userPrompts;
            this.meterHelpers = meterHelpers;
            this.podHelpers = podHelpers;
            this.printingHelpers = printingHelpers;
            this.wiFiManager = wiFiManager;
            this.userDialogs = userDialogs;
            this.instrumentation = instrumentation;
            this.database = database;

            // Commands
            TestPrinterCommand = new DelegateCommand(async () => await TestPrinterCommandHandler(), () => CanTestPrinter)
                .ObservesProperty(() => PrinterAddress)
                .ObservesProperty(() => PrinterName)
                .ObservesProperty(() => IsBusy);

            TestMeterCommand = new DelegateCommand(async () => await TestMeterCommandHandler(), () =>
            {
                try
                {
                    // If evaluating CanTestMeter throws a NullReferenceException, the command
                    // reports itself disabled instead of letting the exception escape from the
                    // can-execute check.
                    return CanTestMeter;
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            })
                .ObservesProperty(() => ObcIpAddress)
                .ObservesProperty(() => GlobalManual)
                .ObservesProperty(() => IsBusy);

            // Enabled only for a non-blank meter address that does not start with "MOCK" in any
            // letter case, and only outside manual mode. For example, "mock:8080" leaves it
            // disabled. This check does not consult IsBusy.
            ShowMeterDiagsCommand = new DelegateCommand(async () => await ShowMeterDiagsCommandHandler(), () => !string.IsNullOrWhiteSpace(ObcIpAddress)
                                                                                                                && (ObcIpAddress ?? "").StartsWith("MOCK", StringComparison.CurrentCultureIgnoreCase) == false
                                                                                                                && !GlobalManual)
                .ObservesProperty(() => ObcIpAddress)
                .ObservesProperty(() => GlobalManual);

            // Shows the stored result of the last meter test in an alert, and stays disabled until
            // a test has left non-blank text in MeterTestResults.
            ShowMeterTestResultsCommand = new DelegateCommand(async () => await userPrompts.AlertAsync(MeterTestResults
                                                                                                        ?? "",
                                                                                                        AppResources.SettingsPage_MeterTestResults),
                                                                                    () => !string.IsNullOrWhiteSpace(MeterTestResults) && !GlobalManual)
                .ObservesProperty(() => MeterTestResults)
                .ObservesProperty(() => GlobalManual);

            // Requires only a non-blank server URL and no running test, and does not check manual
            // mode.
            TestServerCommand = new DelegateCommand(async () => await TestServerCommandHandler(), () => !string.IsNullOrWhiteSpace(ServerUrl) && !IsBusy)
                .ObservesProperty(() => ServerUrl)
                .ObservesProperty(() => IsBusy);

            // Has no can-execute check; the argument is the tapped list item, whose full Value is
            // shown with its Key as the alert title.
            ViewEntirePreferenceCommand = new DelegateCommand<PreferenceListViewModel>(async (arg) => await this.userPrompts.AlertAsync(arg.Value, arg.Key, AppResources.Global_Ok));
        }
        #endregion

        #region --- public overrides ---
        public override Task InitializeAsync(INavigationParameters parameters)
        {
            // Adds nothing and only defers to the base implementation.
            return base.InitializeAsync(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // SSID
            using (userDialogs.Loading(AppResources.Global_Loading + "..."))
            {
                // The database reads below are synchronous, so the loading dialog stays up for all
                // of them and is dismissed when the using block disposes it.
                CurrentHotspot = wiFiManager.ConnectedToWhichHotspot();

                var trip = database.GetTrip();
                // With no stored trip, the SSID lookup is skipped entirely and SSID is left
                // unchanged.
                if (trip != null)
                {
                    // SingleOrDefault throws if two assets share the trip's AssetRefId. It returns
                    // null if none matches, and SSID then keeps its previous value.
                    var asset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId);
                    // A null IsMetered or HasObc counts as false through GetValueOrDefault, so
                    // SSID is set only when both flags are true.
                    if (asset != null && asset.IsMetered.GetValueOrDefault())
                        if (asset.HasObc.GetValueOrDefault())
                            SSID = asset.ObcSsid;
                }

                // Preferences are sorted by key, and each navigation replaces the whole collection
                // so the setter raises one change notification for the list.
                var preferenceList = database.GetTable<Preference>().OrderBy(p => p.Key).ToList();
                PreferenceList = new ObservableCollection<PreferenceListViewModel>(preferenceList.ConvertAll(p => new PreferenceListViewModel(p)));
            }
        }

        /// <summary>
        /// Overrides disposal with an empty body and does not call the base implementation.
        /// </summary>
        public override void Dispose()
        {
        }
        #endregion

        #region --- public properties ---

        public ICommand TestServerCommand { get; private set; }
        public ICommand TestMeterCommand { get; private set; }
        public ICommand TestPrinterCommand { get; private set; }
        public ICommand ShowMeterTestResultsCommand { get; private set; }
        public ICommand ShowMeterDiagsCommand { get; private set; }
        public ICommand ViewEntirePreferenceCommand { get; private set; }

        public ObservableCollection<PreferenceListViewModel> PreferenceList 
        { 
            get => _preferenceList; 
            set => SetProperty(ref _preferenceList, value);
        }

        /// <summary>
        /// This and the setting-backed properties below have no backing field and read appSettings
        /// on every get.
        /// </summary>
        public bool GlobalManual
        {
            get => appSettings.GlobalManualMode;
        }

        public string ServerUrl
        {
            get => appSettings.ServerURL;
        }

        public string ObcIpAddress
        {
            get => appSettings.MeterURL;
        }
        public string ObcMacAddress
        {
            get => appSettings.ObcMacAddress;
        }

        public string ObcServiceVersion
        {
            get => appSettings.ObcServiceVersion;
        }

        public string SSID
        {
            get => _ssid;
            set => SetProperty(ref _ssid, value);
        }

        public string CurrentHotspot
        {
            get => _currentHotspot;
            set => SetProperty(ref _currentHotspot, value);
        }

        public string MeterTestResults
        {
            get => _meterTestResults;
            set => SetProperty(ref _meterTestResults, value);
        }

        public string PrinterName
        {
            get => appSettings.PrinterName;
        }

        public string PrinterAddress
        {
            get => appSettings.PrinterAddress;
        }

        /// <summary>
        /// The meter test needs a non-blank meter address, manual mode off and no running test.
        /// </summary>
        public bool CanTestMeter
        {
            get => !string.IsNullOrWhiteSpace(ObcIpAddress)
                   && !GlobalManual
                   && !IsBusy;
        }

        /// <summary>
        /// Both the printer address and the printer name must be non-blank, and no other test may
        /// be running.
        /// </summary>
        public bool CanTestPrinter
        {
            get => !string.IsNullOrWhiteSpace(PrinterAddress)
                   && !string.IsNullOrWhiteSpace(PrinterName)
                   && !IsBusy;
        }
        #endregion

        #region --- private methods ---

        private void OnTestPassed(string testName)
        {
            TestPassed?.Invoke(this, new DataEventArgs<string>(testName));
        }

        /// <summary>
        /// Raises the failure event first, then shows the message to the user as a system alert.
        /// </summary>
        private void OnTestFailed(string testName, string message)
        {
            TestFailed?.Invoke(this, new TestFailedEventArgs(testName, message));

            userPrompts.Alert(message, AppResources.Global_SystemAlert);
        }

        private async Task TestPrinterCommandHandler()
        {
            IsBusy = true;

            using (var dlg = userDialogs.Loading(AppResources.SettingsPage_RunningTest + "..."))
            {
                // The short delay yields before the print starts, so the loading dialog can appear
                // first.
                await Task.Delay(100);

                // PrintTestPage runs on the thread pool. Task.Run unwraps the returned Task<bool>,
                // so the await yields the bool.
                var printingResult = await Task.Run(() => PrintTestPage());

                // The loading dialog is hidden before the confirmation prompt so the prompt is not
                // shown underneath it.
                dlg.Hide();

                // Sending the page is not enough to pass the test: the user must confirm the page
                // came out correctly, and answering No records a failure with the print error
                // message. When printing itself failed, PrintTestPage has already alerted, and
                // OnTestFailed then shows a second alert.
                if (printingResult)
                {
                    var reprintResponse = await userPrompts.ConfirmAsync(AppResources.SettingsPage_TestPageSuccessPromptText,
                                                                        AppResources.Global_Confirm,
                                                                        AppResources.Global_Yes,
                                                                        AppResources.Global_No);
                    if (reprintResponse)
                        OnTestPassed("PRINTER");
                    else
                        OnTestFailed("PRINTER", AppResources.SettingsPage_TestPagePrintErrorMessage);
                }
                else
                {
                    OnTestFailed("PRINTER", AppResources.SettingsPage_TestPagePrintErrorMessage);
                }
            }

            // Clearing IsBusy makes the observing commands re-check their can-execute state and
            // enables them again.
            IsBusy = false;
        }

        private async Task TestMeterCommandHandler()
        {
            IsBusy = true;
            // Clearing the previous result first disables ShowMeterTestResultsCommand until this
            // run stores new text.
            MeterTestResults = null;

            // In manual mode, or with an empty meter address, no test runs and IsBusy is simply
            // set and cleared.
            if (!GlobalManual
                && !string.IsNullOrEmpty(ObcIpAddress))
            {
                using (var dlg = userDialogs.Loading(AppResources.SettingsPage_RunningTest + "..."))
                {
                    try
                    {
                        var connectionResults = await meterHelpers.RunMeterTest();

                        // The result text is stored whether or not the connection succeeded, so it
                        // can be viewed after a failure too.
                        MeterTestResults = connectionResults.ToString();

                        if (connectionResults.IsConnected)
                            OnTestPassed("METER");
                        else
                            OnTestFailed("METER", connectionResults.ToString());
                    }
                    catch (MeterException ex)
                    {
                        MeterTestResults = ex.Message;
                        OnTestFailed("METER", ex.Message);
                    }
                }
            }

            IsBusy = false;
        }

        private async Task ShowMeterDiagsCommandHandler()
        {
            string[] meterIpPieces = ObcIpAddress.Split(':');
            var url = $"http://{meterIpPieces[0]}/lcr.http";

            // An address that cannot form an absolute URI leads to the invalid-address alert
            // instead of opening a browser.
            var validUri = Uri.TryCreate(url, UriKind.Absolute, out var uri);

            if (validUri)
            {
                try
                {
                    await Browser.OpenAsync(uri);
                }
                catch (Exception ex)
                {
                    // A failure to open the browser is logged at info level, and the user then
                    // sees the diagnostics-page error alert.
                    instrumentation.Info("Could not open OBC diagnostics page: " + ex.Message);
                    await userPrompts.AlertAsync(AppResources.SettingsPage_ObcDiagnosticsPageErrorMessage,
                                                AppResources.SettingsPage_ObcDiagnosticsPageErrorTitle);
                    return;
                }
            }
            else
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_InvalidObcAddressMessage);
            }
        }

        private async Task TestServerCommandHandler()
        {
            IsBusy = true;

            // IsBusy is cleared in the finally block, so the commands are re-enabled even when the
            // connection test throws.
            using (var dlg = userDialogs.Loading(AppResources.SettingsPage_RunningTest + "..."))
            {
                try
                {
                    // The helper returns a success flag together with the message that is shown to
                    // the user on failure.
                    var (success, message) = await podHelpers.RunServerConnectionTest(ServerUrl);

                    if (!success)
                    {
                        OnTestFailed("SERVER", message);
                    }
                    else
                    {
                        OnTestPassed("SERVER");
                    }
                }
                catch (Exception error)
                {
                    // Any exception counts as a failure, and its message is inserted into the
                    // localized server-failure text.
                    OnTestFailed("SERVER", string.Format(AppResources.SettingsPage_ServerUrlTestFailureMessage, error.Message));
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Returns false after showing an alert when no printer address is set or when printing
        /// throws, and returns true otherwise. A whitespace-only address passes the emptiness check
        /// here, although CanTestPrinter already rejects it for the command.
        /// </summary>
        public async Task<bool> PrintTestPage()
        {
            if (string.IsNullOrEmpty(PrinterAddress))
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_NoPrinterTestPageMessage,
                            AppResources.SettingsPage_NoPrinterTestPageTitle);
                return false;
            }

            try
            {
                await printingHelpers.PrintTestPage();
            }
            catch (Exception)
            {
                await userPrompts.AlertAsync(AppResources.SettingsPage_TestPageErrorAlertMessage,
                                    AppResources.SettingsPage_TestPageErrorAlertTitle);
                return false;
            }

            return true;
        }
        #endregion
    }
}
