/*
 * Backs the login screen. It holds the company code, user name and password that the user types,
 * plus labels for the stored truck, hotspot and meter controller, which are read from app
 * settings. Login first checks connectivity and then the credentials, each off the UI thread; on
 * success it stores the credentials, starts GPS and sync in the background and replaces the
 * navigation stack with the main page. Setup barcodes arrive through the event aggregator and
 * overwrite stored settings with any non-empty scanned values, and may switch the Wi-Fi hotspot.
 * Wi-Fi and setting-change events refresh the labels, and a flag set on navigating to and from the
 * page gates the barcode handling.
 */
using Acr.UserDialogs;
using BarcodeScanning.Components;
using obbeRa.Components;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using obbeRa.Models;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Models.Events;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Plugin.Media;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.Sample.Models;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Tokens returned by the event aggregator subscriptions made in the constructor, kept so
        /// Dispose can unsubscribe them.
        /// </summary>
        SubscriptionToken barcodeToken;
        SubscriptionToken wifiChangedToken;
        SubscriptionToken settingsToken;

        /// <summary>
        /// Starts as an empty list so ChangeLanguage and bindings have something to enumerate
        /// before InitializeAsync calls LoadLanguages.
        /// </summary>
        private IList<Language> _supportedLanguages = Enumerable.Empty<Language>().ToList();
        private bool _isCompanyCodeEmpty;
        private string _companyCode;
        private string _userName;
        private string _password;
        private string _truckName;
        private string _hotspot;
        /// <summary>
        /// Backing field for CurrentHotspot; ProcessBarcode compares the scanned SSID with it to
        /// decide whether to connect.
        /// </summary>
        private string _currentSSID;
        private string _meterController;
        /// <summary>
        /// Gate for barcode events: OnNavigatedTo sets it true and OnNavigatedFrom sets it false,
        /// so scans are ignored while another page is on top.
        /// </summary>
        private bool _safeToScan = true;
        /// <summary>
        /// Set by CancelLogin, the loading dialog's cancel action, and read after the credential
        /// check returns, so a cancelled attempt stops before it stores credentials or navigates.
        /// </summary>
        private bool _loginCancelled;

        private readonly INavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private readonly IAppSettings appSettings;
        private readonly IDeliveryDb database;
        private readonly IInstrumentation instrumentation;
        private readonly IWiFiManager wiFiManager;
        private readonly ISolneRenAPI solneRenAPI;
        private readonly IAuthentication authentication;
        private readonly IEventAggregator events;
        private readonly ISyncManager syncManager;
        private readonly IGpsManager gpsManager;

        /// <summary>
        /// The view model only raises this event; any camera handling is left to subscribers.
        /// </summary>
        public event EventHandler CameraScanRequested;

        public LoginPageViewModel(INavigationService navigationService,
                                  IUserDialogs userDialogs,
                                  IAppSettings appSettings,
                                  IDeliveryDb database,
                                  IInstrumentation instrumentation,
                                  IWiFiManager wiFiManager,
                                  ISolneRenAPI solneRenAPI,
                                  IAuthentication authentication,
                                  IEventAggregator events,
                                  ISyncManager syncManager,
                                  IGpsManager gpsManager,
                                  IUserPrompts userPrompts)
        {
            this.userPrompts = userPrompts;
            this.gpsManager = gpsManager;
            this.syncManager = syncManager;
            this.events = events;
            this.authentication = authentication;
            this.solneRenAPI = solneRenAPI;
            this.wiFiManager = wiFiManager;
            this.database = database;
            this.instrumentation = instrumentation;
            this.appSettings = appSettings;
            this.userDialogs = userDialogs;
            this.navigationService = navigationService;

            // The action sheet returns the label that was picked, so the branches below match on
            // the same localized AppResources strings that built the options.
            MenuCommand = new DelegateCommand(async () =>
            {
                var action = await this.userDialogs.ActionSheetAsync(
                    AppResources.Global_Menu,
                    AppResources.Global_Cancel,
                    null,
                    null,
                    new string[] { AppResources.Global_Settings, AppResources.SettingsPage_Menu_ChangeLanguage, AppResources.LoginPage_ResetPasswordLabelText, AppResources.Global_About }
                    );

                // Stays null for the branches that return early and for an unmatched or dismissed
                // choice, so the failure check below runs only after a real navigation attempt.
                INavigationResult navigationResult = null;

                if (action == AppResources.Global_Settings)
                {
                    navigationResult = await this.navigationService.NavigateAsync("SettingsPage", null, false);
                }
                else if (action == AppResources.SettingsPage_Menu_ChangeLanguage)
                {
                    await ChangeLanguage();
                    return;
                }
                else if (action == AppResources.Global_About)
                {
                    navigationResult = await this.navigationService.NavigateAsync("AboutPage", null, false);
                }
                else if (action == AppResources.LoginPage_ResetPasswordLabelText)
                {
                    await HandleResetPasswordCommand();
                    return;
                }
                else if (action == AppResources.Global_Cancel)
                {
                    return;
                }

                //If we failed show a message and log it
                if (navigationResult != null && !navigationResult.Success)
                {
                    // The localized error template receives the picked menu label as the page
                    // name.
                    await userDialogs.AlertAsync(
                        string.Format(AppResources.Global_GenericPageLoadError, action),
                        AppResources.Global_NavigationErrorTitle);

                    this.instrumentation.Verbose($"Could not open '{action}' page: {navigationResult.Exception}");
                }
            });

            // Enabled only while CanSave holds; ObservesProperty re-evaluates that whenever any of
            // the three fields changes, so typing the last missing value enables the button.
            LoginCommand = new DelegateCommand(async () => await LoginCommandHandler(),
                () => CanSave
                ).ObservesProperty(() => CompanyCode)
                .ObservesProperty(() => UserName)
                .ObservesProperty(() => Password);

            // CanUseCamera is computed from the device each time it is read, not stored.
            ScanBarcode = new DelegateCommand(ScanBarcodeCommandHandler, () => CanUseCamera)
                .ObservesProperty(() => CanUseCamera);

            ResetPasswordCommand = new DelegateCommand(async () => await HandleResetPasswordCommand());

            // Barcodes arrive from the event aggregator. Trailing carriage returns and newlines
            // are trimmed before parsing, and null payloads or events that arrive while
            // _safeToScan is false are dropped.
            barcodeToken = this.events.GetEvent<BarcodeEvent>().Subscribe((obj) =>
            {
                if (obj == null) return;

                if (_safeToScan)
                    ProcessBarcode(obj.Barcode.TrimEnd(new char[] { '\r', '\n' }));
            });

            // Only a change to the "current_ssid_key" setting refreshes the labels; other setting
            // changes are ignored here.
            settingsToken = this.events.GetEvent<SettingChangedEvent>().Subscribe(args =>
            {
                if (args == null) return;
                if (args.SettingKey == "current_ssid_key") RefreshSettingsLabels();
            });

            // Any Wi-Fi change refreshes the labels, which also asks the Wi-Fi manager again which
            // hotspot is connected.
            wifiChangedToken = this.events.GetEvent<WiFiChangedEvent>().Subscribe(_ =>
            {
                RefreshSettingsLabels();
            });
        }

        /// <summary>
        /// Opens the password reset web page in the system browser, prefilled with the company code
        /// and user name typed on this page. For example, CompanyCode "ACME" and UserName "bob"
        /// give the API base string followed by
        /// "/WebApp/#/reset-password?companyCode=ACME&amp;userName=bob". A failure is reported with
        /// BuildErrorContext and shown as an alert instead of being thrown.
        /// </summary>
        private async Task HandleResetPasswordCommand()
        {
            var advancedAppLaunchDomainName = solneRenAPI.BuildRaptorApiString();
            var url = $"{advancedAppLaunchDomainName}/WebApp/#/reset-password?companyCode={CompanyCode}&userName={UserName}";
            try
            {
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                instrumentation.ReportError(ex, $"Cannot open reset password page. The URL was: {url}. The error returned was: {ex.Message}",
                    BuildErrorContext());

                await userPrompts.AlertAsync(AppResources.LoginPage_PasswordResetUrlErrorAlertText,
                    AppResources.Global_Error,
                    AppResources.Global_Ok);

            }
        }

        /// <summary>
        /// Re-enables barcode handling and refreshes the labels each time the page appears, so
        /// settings changed on another page, such as Settings, show on return.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _safeToScan = true;

            base.OnNavigatedTo(parameters);
            this.RefreshSettingsLabels();
        }

        /// <summary>
        /// Prefills the form from saved settings. The password is not restored, so the user types
        /// it again each time.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {

            await base.InitializeAsync(parameters);
            CompanyCode = appSettings.CompanyCode;
            UserName = appSettings.UserName;
            LoadLanguages();
        }

        /// <summary>
        /// Stops barcode events from changing settings while the page is not shown.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            _safeToScan = false;
            base.OnNavigatedFrom(parameters);
        }

        #region Public Properties

        /// <summary>
        /// Created once in the constructor; the private setters keep the same command instances for
        /// bindings.
        /// </summary>
        public DelegateCommand LoginCommand { get; private set; }
        public DelegateCommand MenuCommand { get; private set; }
        public DelegateCommand ScanBarcode { get; private set; }
        public DelegateCommand ResetPasswordCommand { get; private set; }

        /// <summary>
        /// The setter raises change notification, so the list rebuilt by LoadLanguages replaces the
        /// bound list.
        /// </summary>
        public IList<Language> SupportedLanguages
        {
            get => _supportedLanguages;
            private set => SetProperty(ref _supportedLanguages, value);
        }

        public bool IsCompanyCodeEmpty
        {
            get
            {
                return _isCompanyCodeEmpty;
            }
            set
            {
                SetProperty(ref _isCompanyCodeEmpty, value);
            }
        }

        public string CompanyCode
        {
            get
            {
                return _companyCode;
            }
            set
            {
                SetProperty(ref _companyCode, value);
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                SetProperty(ref _userName, value);
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }

        public string TruckName
        {
            get
            {
                return _truckName;
            }
            set
            {
                SetProperty(ref _truckName, value);
            }
        }

        public string Hotspot
        {
            get
            {
                return _hotspot;
            }
            set
            {
                SetProperty(ref _hotspot, value);
            }
        }

        /// <summary>
        /// Set only inside this class. It holds the hotspot the Wi-Fi manager reports as connected,
        /// while Hotspot shows the configured SSID.
        /// </summary>
        public string CurrentHotspot
        {
            get
            {
                return _currentSSID;
            }
            private set
            {
                SetProperty(ref _currentSSID, value);
            }
        }

        public string MeterController
        {
            get
            {
                return _meterController;
            }
            set
            {
                SetProperty(ref _meterController, value);
            }
        }

        /// <summary>
        /// Evaluated on every read and false on emulators and simulators because of the device type
        /// check.
        /// </summary>
        public bool CanUseCamera => DeviceInfo.DeviceType == DeviceType.Physical && CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        /// <summary>
        /// User name, company code and password must each contain at least one non-whitespace
        /// character.
        /// </summary>
        public bool CanSave => !string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(CompanyCode) && !string.IsNullOrWhiteSpace(Password);

        #endregion

        #region Commands

        /// <summary>
        /// Lists the language names, maps the picked name back to its culture code, applies that
        /// culture to the localization manager and saves it in settings. LoadLanguages then
        /// rebuilds the list so the names come from the new culture's resources, and
        /// RefreshSettingsLabels re-reads labels such as the localized "not set" text.
        /// </summary>
        private async Task ChangeLanguage()
        {
            var options = _supportedLanguages.Select(l => l.Name).ToArray();

            var selectedLanguage = await userDialogs.ActionSheetAsync(
                AppResources.SettingsPage_Menu_ChangeLanguageTitle,
                AppResources.Global_Cancel,
                null,
                null,
                options
            );

            if (selectedLanguage == AppResources.Global_Cancel)
            {
                return;
            }

            var selected = _supportedLanguages.FirstOrDefault(l => l.Name == selectedLanguage);

            LocalizationResourceManager.Current.CurrentCulture = CultureInfo.GetCultureInfo(selected.CI);

            appSettings.AppCulture = selected.CI;

            LoadLanguages();
            RefreshSettingsLabels();
        }

        /// <summary>
        /// The names come from localized resources while the culture codes are fixed, so this must
        /// run again after a culture change for the displayed names to follow it.
        /// </summary>
        private void LoadLanguages()
        {
            SupportedLanguages = new List<Language>()
           {
                new Language(AppResources.Global_English_US, "en-US"),
                new Language(AppResources.Global_French, "fr"),
                new Language(AppResources.Global_Spanish, "es")
           };
        }

        /// <summary>
        /// The order of steps matters. The typed company code and truck name are saved first. If
        /// truck, SSID and meter URL are all configured, the user must confirm that configuration,
        /// and declining shows a message and stops. Otherwise a cancellable loading dialog covers a
        /// connectivity check and then the credential check.
        /// </summary>
        private async Task LoginCommandHandler()
        {
            try
            {
                //if all required info has been entered to log in
                if (!string.IsNullOrWhiteSpace(_userName)
                    && !string.IsNullOrWhiteSpace(_password)
                    && !string.IsNullOrWhiteSpace(_companyCode))
                {
                    // Set when the user declines the configuration prompt, which skips the whole
                    // login attempt.
                    var preventRelogin = false;
                    // Saved before any check, so these values persist even when login later fails.
                    appSettings.CompanyCode = _companyCode?.Trim();
                    appSettings.TruckName = _truckName?.Trim();

                    // if the app is configured, make sure we show a prompt to re-confirm
                    if (!string.IsNullOrEmpty(appSettings.TruckName) && !string.IsNullOrEmpty(appSettings.SSID) && !string.IsNullOrEmpty(appSettings.MeterURL))
                    {
                        //ask user to confirm
                        var promptConfirm = string.Format(AppResources.LoginPage_ConfirmConfigPromptMessage.UnescapeFormattingCharacters(),
                            appSettings.TruckName, appSettings.SSID, appSettings.MeterURL, appSettings.PrinterName);
                        // The prompt fills truck, SSID, meter URL and printer name into the
                        // localized template after its formatting characters are unescaped.
                        var confirmConfiguration = await userDialogs.ConfirmAsync(promptConfirm,
                                                                                  AppResources.LoginPage_ConfirmConfigPromptTitle,
                                                                                  AppResources.Global_Yes,
                                                                                  AppResources.Global_No);

                        if (!confirmConfiguration)
                        {
                            await userDialogs.AlertAsync(AppResources.LoginPage_ConfirmConfigDeclineMessage);

                            preventRelogin = true;
                        }
                    }

                    if (!preventRelogin)
                    {
                        // Cleared before each attempt so a cancel from an earlier attempt does not
                        // abort this one.
                        _loginCancelled = false;
                        // The dialog's cancel button calls CancelLogin. Disposing the dialog at
                        // the end of the using block hides it on the success path.
                        using (var loading = userDialogs.Loading($"{AppResources.LoginPage_CheckingLogin}...", CancelLogin, AppResources.Global_Cancel, true))
                        {
                            try
                            {
                                // Connectivity is tested first, so an unreachable server gets its
                                // own message instead of the invalid-login one.
                                var canConnect = await Task.Run(() => solneRenAPI.IsConnected());
                                if (canConnect)
                                {
                                    //try to at least connect to the server on another thread
                                    var can = await Task.Run(() => CheckLogin());
                                    // Cancelling does not interrupt the check; its result is
                                    // discarded here and the user stays on this page.
                                    if (_loginCancelled) return;

                                    if (can)
                                    {
                                        // Credentials are stored trimmed, the same form CheckLogin
                                        // sent to the authentication service.
                                        appSettings.IsLoggedIn = true;
                                        appSettings.UserName = UserName?.Trim();

                                        appSettings.Password = Password?.Trim();

                                        //only start this up after we've logged in
                                        Task.Run(() =>
                                       {
                                           // Started on a pool thread without awaiting, so the
                                           // navigation below does not wait for GPS or sync
                                           // startup.
                                           gpsManager.Start();
                                           syncManager.Start();
                                       });


                                        // These flags travel with the navigation to MainPage.
                                        var navigationParams = new NavigationParameters
                                        {
                                            { "fromLogin", true },
                                            { "goodLogin", true }
                                        };

                                        // The leading "/" makes this an absolute Prism navigation
                                        // that resets the stack, so the login page is no longer
                                        // beneath the main page.
                                        var result = await navigationService.NavigateAsync("/NavigationPage/MainPage", navigationParams, false);

                                        if (!result.Success)
                                        {
                                            // The dialog is hidden explicitly before each alert so
                                            // the alert is not covered by the loading overlay.
                                            loading.Hide();

                                            await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericPageLoadError, "main"),
                                                AppResources.Global_NavigationErrorTitle
                                            );

                                            instrumentation.Verbose($"Cannot navigate to main page: {result.Exception.Message}");
                                        }
                                    }
                                    else
                                    {
                                        // CheckLogin returned false. That happens when the service
                                        // rejects the credentials, when it threw inside
                                        // CheckLogin, or when another check was already busy.
                                        loading.Hide();
                                        await userDialogs.AlertAsync(AppResources.LoginPage_InvalidLoginMessage);
                                    }
                                }
                                else
                                {
                                    loading.Hide();
                                    await userDialogs.AlertAsync(AppResources.LoginPage_NoConnectionErrorMessage);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception from the two checks is written to the local log at
                                // critical level and shown to the user as a connection error.
                                database.SaveLog($"Could not connect to server: {ex.Message}", LogLevel.Critical);

                                loading.Hide();
                                await userDialogs.AlertAsync(AppResources.LoginPage_ConnectionErrorErrorMessage);
                            }
                        }
                    }
                }
                else
                {
                    await userDialogs.AlertAsync(AppResources.LoginPage_ValidationErrorMessage, AppResources.LoginPage_ValidationErrorTitle);
                }
            }
            catch (TaskCanceledException ex)
            {
                // Cancelled tasks are only logged, with no alert to the user.
                instrumentation.Verbose(ex.Message);
            }
            catch (Exception ex)
            {
                instrumentation.Verbose(ex.Message);

                await userDialogs.AlertAsync(AppResources.LoginPage_DefaultLoginErrorMessage);
            }
        }

        private void ScanBarcodeCommandHandler()
        {
            CameraScanRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        public string StatusMsg { get; private set; }

        #region Public Methods

        /// <summary>
        /// Returns false without calling the service while IsBusy is already set, so overlapping
        /// checks do not run together. IsBusy is reset in finally even when the service throws.
        /// Such exceptions are logged and also yield false. Only the first element of the tuple the
        /// service returns is used.
        /// </summary>
        public async Task<bool> CheckLogin()
        {
            var isValidLogin = false;

            if (IsBusy) return isValidLogin;

            IsBusy = true;

            try
            {
                var (valid, _) = await authentication.CheckLogin(UserName?.Trim(), Password?.Trim(), CompanyCode?.Trim(), false).ConfigureAwait(false);
                isValidLogin = valid;
            }
            catch (Exception e)
            {
                instrumentation.Error("Error checking login: " + e.Message);
            }
            finally
            {
                IsBusy = false;
            }

            return isValidLogin;
        }

        /// <summary>
        /// Parses the scanned text into setup fields and, for each field, keeps the stored value
        /// when the scan has none. For example, a scan with an SSID and truck number but no server
        /// URL updates SSID and truck name and leaves ServerURL unchanged. If the scanned SSID
        /// differs from the connected hotspot, it connects to the stored SSID under a loading
        /// dialog. Parse and connection errors are shown as an alert with the exception message.
        /// </summary>
        public void ProcessBarcode(string barcode)
        {
            if (!string.IsNullOrWhiteSpace(barcode))
            {
                try
                {
                    AppSetupInformation appSetup = new AppSetupInformation(barcode);

                    //hang onto the current for later
                    var oldSsid = appSettings.SSID;

                    //we take the scanned values if they have values, otherwise we keep what was in the box before
                    appSettings.SSID = string.IsNullOrEmpty(appSetup.SSID) ? appSettings.SSID : appSetup.SSID;
                    appSettings.ChatTokenURL = string.IsNullOrEmpty(appSetup.ChatUrl) ? appSettings.ChatTokenURL : appSetup.ChatUrl;
                    appSettings.CompanyCode = string.IsNullOrEmpty(appSetup.CompanyCode) ? appSettings.CompanyCode : appSetup.CompanyCode;
                    appSettings.TruckName = string.IsNullOrEmpty(appSetup.TruckNumber) ? appSettings.TruckName : appSetup.TruckNumber;
                    appSettings.ServerURL = string.IsNullOrEmpty(appSetup.ServerUrl) ? appSettings.ServerURL : appSetup.ServerUrl;
                    // Recomputed from whichever server URL results, scanned or kept.
                    appSettings.UseDefaultURL = appSettings.ServerURL.IsSaasUrl();

                    //only update the key if it has changed
                    if (!appSettings.WPAKey.Equals(appSetup.WiFiKey))
                    {
                        appSettings.WPAKey = appSetup.WiFiKey;
                    }

                    appSettings.MeterURL = string.IsNullOrEmpty(appSetup.MeterControllerName) ? appSettings.MeterURL : appSetup.MeterControllerName;

                    //now try to connect
                    if (!appSetup.SSID.Equals(_currentSSID ?? ""))
                    {
                        using (userDialogs.Loading(string.Format(AppResources.LoginPage_ConnectingToHotspot, appSettings.SSID)))
                        {
                            if (!string.IsNullOrWhiteSpace(appSettings.SSID))
                                wiFiManager.ConnectToHotspot(oldSsid, appSettings.SSID, appSettings.WPAKey);
                        }

                        // On Android 10 and later the reconnection alert resource is shown after
                        // the connection attempt.
                        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version >= new Version(10, 0))
                            userDialogs.Alert(AppResources.LoginPage_ReconnectionAlertMessage);
                    }
                }
                catch (Exception ex)
                {
                    userDialogs.Alert(ex.Message, AppResources.LoginPage_ConfigurationErrorAlertTitle);
                }
            }

            //feels a bit flickery when calling this instantly so fading it in after a little bit
            //we still want to refresh the settings in case we didn't connect to the SSID
            Task.Delay(10000).ContinueWith(t => RefreshSettingsLabels());

        }

        /// <summary>
        /// Copies stored settings into the bound properties, using the localized "not set" text for
        /// a blank SSID or meter URL, and asks the Wi-Fi manager which hotspot is connected. It
        /// runs when the page appears, after a language change, on Wi-Fi and SSID-setting events,
        /// and ten seconds after each scan. It also overwrites CompanyCode, so typed text that was
        /// not yet saved is replaced.
        /// </summary>
        public void RefreshSettingsLabels()
        {
            CompanyCode = appSettings.CompanyCode;
            TruckName = appSettings.TruckName;
            Hotspot = string.IsNullOrWhiteSpace(appSettings.SSID) ? AppResources.Global_NotSet : appSettings.SSID;
            MeterController = string.IsNullOrWhiteSpace(appSettings.MeterURL) ? AppResources.Global_NotSet : appSettings.MeterURL;
            CurrentHotspot = wiFiManager.ConnectedToWhichHotspot();
        }

        /// <summary>
        /// Sets the flag LoginCommandHandler reads after the credential check and clears the typed
        /// password, which also disables the login command through CanSave. It then shows a
        /// cancellation alert.
        /// </summary>
        public void CancelLogin()
        {
            _loginCancelled = true;
            Password = string.Empty;
            //tell them canceled
            userDialogs.Alert(AppResources.LoginPage_LoginCancelledAlertMessage, AppResources.Global_Alert);
        }

        #endregion

        /// <summary>
        /// Removes the barcode and Wi-Fi subscriptions made in the constructor.
        /// </summary>
        public override void Dispose()
        {
            events.GetEvent<BarcodeEvent>().Unsubscribe(barcodeToken);
            events.GetEvent<WiFiChangedEvent>().Unsubscribe(wifiChangedToken);
        }

        /// <summary>
        /// Supplies company code and user name as context for error reports, such as the one sent
        /// when the reset-password page fails to open.
        /// </summary>
        protected override Dictionary<string, string> BuildErrorContext()
        {
            return new Dictionary<string, string>
            {
                { "companyCode", CompanyCode },
                { "userName", UserName }
            };
        }
    }
}
