/*
 * Runs the startup sequence once the page is shown: it checks local database integrity, shows an
 * upgrade notice and any unseen onboarding images, then asks for each device permission in turn,
 * logging failures without stopping. InitAppHandler then chooses a route under a loading dialog:
 * logged-in users go to the terms step, logged-out users with a connection must pass a server
 * check first, and users without a connection are sent to settings. CheckTermsOfService either
 * opens the terms page or calls OnTermsOfServiceAccepted, which starts GPS and sync for logged-in
 * users and opens the main or login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Helpers;
using obbeRa.Resources;
using obbeRa.Components.Extensions;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels.Popups;
using Humanizer;
using Newtonsoft.Json;
using Prism.Navigation;
using Xamarin.Essentials;
using XCT.Popups.Prism;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Keeps no state of its own beyond the injected services; progress between steps is carried by
    /// app settings, Preferences and the loading dialog passed down the call chain.
    /// </summary>
    public class AppInitPageViewModel : ViewModelBase
    {
        readonly INavigationService navigationService;
        readonly ISolneRenAPI api;
        readonly ISyncManager syncManager;
        readonly IGpsManager gpsManager;
        readonly IUserDialogs userDialogs;
        readonly IAppSettings appSettings;
        readonly IInstrumentation instrumentation;
        readonly IAppLifecycle appLifecycle;
        readonly IDeliveryDb deliveryDb;
        readonly IPlatformSpecific platform;
        readonly IPODHelpers podHelpers;
        readonly IPopupService popups;
        readonly IAppTrackingTransparency appTracking;
        readonly ResourceHelper resourceHelper;
        readonly IMeterHelpers meterHelpers;

        /// <summary>
        /// Only stores the injected services; no startup work happens until OnNavigatedTo runs.
        /// </summary>
        public AppInitPageViewModel(INavigationService navigationService, ISolneRenAPI api, ISyncManager syncManager, IGpsManager gpsManager, IUserDialogs userDialogs, IUserPrompts userPrompts, IAppSettings appSettings, IInstrumentation instrumentation, IAppLifecycle appLifecycle, IDeliveryDb deliveryDb, IPlatformSpecific platform, IPODHelpers podHelpers, IPopupService popups, IAppTrackingTransparency appTracking, ResourceHelper resourceHelper, IMeterHelpers meterHelpers)
        {
            this.deliveryDb = deliveryDb;
            this.platform = platform;
            this.podHelpers = podHelpers;
            this.popups = popups;
            this.appTracking = appTracking;
            this.resourceHelper = resourceHelper;
            this.meterHelpers = meterHelpers;
            this.appLifecycle = appLifecycle;
            this.instrumentation = instrumentation;
            this.appSettings = appSettings;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.gpsManager = gpsManager;
            this.syncManager = syncManager;
            this.api = api;
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Because this override returns void, the navigation framework does not wait for it, so
        /// the whole sequence below runs after the page is already on screen.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            await Task.Delay(1000);

            // The integrity check returns text, and only a result equal to "ok" in any letter case
            // lets startup continue, so "OK" passes and any other message stops it.
            var integrityResult = deliveryDb.CheckDatabaseIntegrity();

            if (integrityResult.ToLower() != "ok")
            {
                var ex = new Exception(AppResources.AppInit_DbCorruptPrompt);
                await userPrompts.AlertAsync(AppResources.AppInit_DbCorruptMessage);
                instrumentation.ReportError(ex, integrityResult);
                // The user is alerted and the error reported before the throw, so no permission
                // prompt, server check or navigation runs on a corrupt database.
                throw ex;
            }


            // The upgrade alert and onboarding popup come before the permission prompts, so they
            // are not interleaved with system dialogs.
            await CheckVersionUpgrade();

            // Each request has its own try block so that one failure is reported and the next
            // request still runs; the returned statuses are not used, so a denied permission never
            // blocks startup.
            try
            {
                var bluetoothResult = await platform.RequestBluetoothPermissions();    
            }
            catch (Exception ex)
            {
                instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "LOCATION"));
            }

            try
            {
                var requestResult = await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            }
            catch (Exception ex)
            {
                instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "LOCATION"));
            }

            try
            {
                // Write access is requested only after read access is granted; if read is denied,
                // write is neither checked nor requested.
                if (await CheckAndRequestPermissionAsync(new Permissions.StorageRead()) == PermissionStatus.Granted)
                    await CheckAndRequestPermissionAsync(new Permissions.StorageWrite());
            }
            catch (Exception ex)
            {
                instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "STORAGE"));   
            }

            // Media, microphone and phone access are requested only on a physical device, so
            // emulators skip these three prompts.
            if (DeviceInfo.DeviceType == DeviceType.Physical)
            {
                try
                {
                    var requestResult = await CheckAndRequestPermissionAsync(new Permissions.Media());
                }
                catch (Exception ex)
                {
                    instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "MEDIALIBRARY"));
                }
            } 

            if (DeviceInfo.DeviceType == DeviceType.Physical)
            {
                try
                {
                    var requestResult = await CheckAndRequestPermissionAsync(new Permissions.Microphone());
                }
                catch (Exception ex)
                {
                    instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "MICROPHONE"));
                }
            }
            
            try
            {
                var requestResult = await CheckAndRequestPermissionAsync(new Permissions.Photos());
            }
            catch (Exception ex)
            {
                instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "PHOTOS"));
            }
            
            try
            {
                var requestResult = await CheckAndRequestPermissionAsync(new Permissions.Camera());
            }
            catch (Exception ex)
            {
                instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "CAMERA"));
            }

            if (DeviceInfo.DeviceType == DeviceType.Physical)
            {
                try
                {
                    var requestResult = await CheckAndRequestPermissionAsync(new Permissions.Phone());
                }
                catch (Exception ex)
                {
                    instrumentation.ReportError(ex, string.Format(AppResources.AppInit_NoPermissionMessage, "Phone"));
                }
            }
            
            await Task.Delay(500);

            // Startup routing begins only after every permission prompt has been awaited.
            await InitAppHandler();
        }

        /// <summary>
        /// Acts only when this version is new and an earlier version was installed, so a fresh
        /// install sees neither the upgrade alert nor the onboarding images. Images are recorded as
        /// seen only after the popup closes without an exception.
        /// </summary>
        private async Task CheckVersionUpgrade()
        {
            if (VersionTracking.IsFirstLaunchForCurrentVersion && !VersionTracking.IsFirstLaunchEver)
            {
                //This wasn't the first launch on this version, but it is the first launch of a new version!
                await userPrompts.AlertAsync(string.Format(AppResources.AppInit_VersionUpgradeMessage, VersionTracking.PreviousVersion, VersionTracking.CurrentVersion).UnescapeFormattingCharacters(), AppResources.AppInit_VersionUpgradeTitle);
                
                // Each entry in the embedded JSON list is identified by its ImageSource, which is
                // the key stored in the seen list.
                var imageRawJson = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.OnBoarding.imagelist.json");

                var popupsOnThisOrNewerVersions = JsonConvert.DeserializeObject<List<OnboardingImageViewModel>>(imageRawJson);

                // The seen list is one comma-separated string; the empty default gives an empty
                // list because RemoveEmptyEntries drops blank pieces.
                var seenPopupImages = Preferences.Get("onboarding_image_list", string.Empty);

                var seenPopups = new List<string>(seenPopupImages.Split(',', StringSplitOptions.RemoveEmptyEntries));

                // Example: if the JSON lists a.png, b.png and c.png and the preference holds
                // "a.png", the images to show are b.png and c.png.
                var imagesToShow = new List<string>(popupsOnThisOrNewerVersions.Select(i => i.ImageSource).Except(seenPopups).Distinct());
                
                if (imagesToShow.Any())
                {
                    // Filtering the deserialized entries instead of the string list keeps their
                    // JSON order and the other fields each entry carries.
                    var popupImages = popupsOnThisOrNewerVersions.Where(i => imagesToShow.Contains(i.ImageSource));

                    // TakeLast(10) keeps the last ten matching entries in JSON order, so with
                    // twelve unseen images the first two in the file are not passed to the popup.
                    var result = await popups.ShowPopupAsync("OnBoardingPopup", new PopupParameters { { "imagesToShow", new List<OnboardingImageViewModel>(popupImages.TakeLast(10)) } });

                    // When the popup reports an exception, the stored seen list is left unchanged.
                    if (result.Exception != null)
                        await userPrompts.AlertAsync($"Error showing the onboarding page: {result.Exception.Message}");
                    else
                    {
                        seenPopups.AddRange(imagesToShow);
                        // The new names are appended to the earlier ones and saved as one
                        // comma-separated string, which the split above reads back on a later
                        // upgrade.
                        Preferences.Set("onboarding_image_list", string.Join(',', seenPopups));
                    }

                }
            }
        }

        /// <summary>
        /// Releases nothing; the injected services are not disposed here.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Prompts only when the current status is not Granted, so an already granted permission
        /// shows no dialog; the returned status reflects the request and may still be a refusal.
        /// </summary>
        private async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }

            return status;
        }

        private async Task InitAppHandler()
        {
            // Stops at once while the app is finishing, so no dialog is shown and no navigation
            // starts during shutdown.
            if (appLifecycle.IsFinishing())
                return;

            try
            {
                // The dialog is disposed when the using block ends; every branch hides it before
                // showing an alert so the alert is not hidden behind it.
                using (var dialog = userDialogs.Loading($"{AppResources.Global_StartingUp}...", null, null, true))
                {
                    try
                    {
                        // Logged-in users go on to the terms step without the server URL check
                        // that logged-out users must pass.
                        if (appSettings.IsLoggedIn)
                        {
                            var serverCheckResult = new Tuple<bool, string>(true, "");

                            if (serverCheckResult.Item1)
                                await CheckTermsOfService(dialog);
                            else
                            {
                                dialog?.Hide();
                                await userPrompts.AlertAsync(serverCheckResult.Item2 + " " + AppResources.AppInit_AppStoreLinkMessage, AppResources.Global_InvalidServerUrlTitle, AppResources.Global_Ok);
                                Browser.OpenAsync(platform.GetStoreLink());
                            }
                        }
                        else if (api.ConnectionAvailable())
                        {
                            // A logged-out user needs a company code, a server URL and a server
                            // that answers before the terms step is reached.
                            var serverCheckResult = await CheckServerUrl();
                            if (serverCheckResult.Item1)
                            {
                                var versionCheckResult = new Tuple<bool, string>(true,"");
                                if (versionCheckResult.Item1)
                                    await CheckTermsOfService(dialog);
                                else
                                {
                                    dialog?.Hide();
                                    await userPrompts.AlertAsync(versionCheckResult.Item2 + " " + AppResources.AppInit_AppStoreLinkMessage, AppResources.Global_InvalidServerUrlTitle, AppResources.Global_Ok);
                                    Browser.OpenAsync(platform.GetStoreLink());
                                }
                            }
                            else
                            {
                                dialog?.Hide();
                                // The reason returned by CheckServerUrl comes first in the alert,
                                // then the user is sent to settings to correct it.
                                await userPrompts.AlertAsync(serverCheckResult.Item2 + " " + AppResources.AppInit_InvalidServerUrlMessage, AppResources.Global_InvalidServerUrlTitle, AppResources.Global_Ok);
                                var result = await navigationService.NavigateAsync("SettingsPage");
                                if (!result.Success)
                                {
                                    await userPrompts.AlertAsync(string.Format(AppResources.AppInit_SettingsPageNavError, result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                                    // A failed navigation to settings is rethrown into the catch
                                    // below, which adds the generic startup error alert.
                                    throw result.Exception;
                                }
                            }
                        }
                        else
                        {
                            // Without a connection no server check is tried; the user is alerted
                            // and sent to settings.
                            dialog?.Hide();
                            await userPrompts.AlertAsync(AppResources.AppInit_NoConnectionErrorMessage, AppResources.AppInit_NoConnectionErrorTitle, AppResources.Global_Ok);
                            var result = await navigationService.NavigateAsync("SettingsPage");
                            if (!result.Success)
                            {
                                await userPrompts.AlertAsync(string.Format(AppResources.AppInit_SettingsPageNavError, result.Exception.Message), AppResources.Global_NavigationErrorTitle);
                                throw result.Exception;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures from every branch, including rethrown navigation
                        // errors, logs them to the console and shows the generic startup error.
                        Console.WriteLine(ex);
                        dialog?.Hide();
                        await userPrompts.AlertAsync(AppResources.AppInit_StartupError, AppResources.Global_Error);
                    }
                    finally
                    {
                        // Hides the dialog if a path left it showing, so the loading overlay does
                        // not stay on screen after startup ends.
                        if (dialog?.IsShowing ?? false)
                            dialog?.Hide();
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the inner block, such as creating the loading dialog or
                // the alert inside the inner catch.
                Console.WriteLine(ex);
                await userPrompts.AlertAsync(AppResources.AppInit_StartupError, AppResources.Global_Error);
            }
        }

        /// <summary>
        /// Returns a pair of success flag and message; the message is empty on success and
        /// otherwise says why the server cannot be used.
        /// </summary>
        private async Task<Tuple<bool, string>> CheckServerUrl()
        {
            // The stored URL is replaced only when one is already set and the default-URL setting
            // is on; otherwise the stored URL is checked as it is.
            if (!String.IsNullOrEmpty(appSettings.ServerURL) && appSettings.UseDefaultURL)
            {
                // BaseUtcOffset ignores daylight saving, so a device at UTC-06:00 standard time
                // selects the central server all year; only whole hours are compared, so UTC-03:30
                // gives Hours -3 and falls to the last branch.
                var offset = TimeZoneInfo.Local.BaseUtcOffset; // returns -05:00 for Eastern UTC Offset

                //Change server URL based on UTC Offset
                if (offset.Hours == -5)
                {
                    appSettings.ServerURL = "https://est.server.example"; //Eastern Time Zone (EST)
                }
                else if (offset.Hours == -6)
                {
                    appSettings.ServerURL = "https://cst.server.example"; //Central Time Zone
                }
                else if (offset.Hours == -7)
                {
                    appSettings.ServerURL = "https://mst.server.example"; //Mountain Time Zone
                }
                else if (offset.Hours == -8)
                {
                    appSettings.ServerURL = "https://pst.server.example"; //Pacific Time Zone
                }
                else if (offset.Hours == -9)
                {
                    appSettings.ServerURL = "https://akst.server.example"; //Alaska Time Zone
                }
                else
                {
                    // Any offset not listed above, including all positive ones, uses the same
                    // server as the eastern zone.
                    appSettings.ServerURL = "https://est.server.example";
                }
            }

            var serverURL = appSettings.ServerURL;

            // The company code is checked before the URL, so when both are missing only the
            // company code message is returned.
            if (string.IsNullOrEmpty(appSettings.CompanyCode))
                return new Tuple<bool, string>(false, AppResources.AppInit_NoCompanyCodeMessage);

            if (string.IsNullOrEmpty(serverURL))
                return new Tuple<bool, string>(false, AppResources.AppInit_NoServerUrlMessage);

            // Reachability is tested only after both values are present, so a missing setting
            // never causes a network call.
            var isConnected = await api.IsConnected(serverURL);

            if (isConnected)
                return new Tuple<bool, string>(true, string.Empty);

            return new Tuple<bool, string>(false, String.Format(AppResources.AppInit_ServerUrlUnreachableMessage, appSettings.ServerURL));
        }

        /// <summary>
        /// Compares the installed build number with the one the server reports; both must be
        /// unsigned integers. Example: build "120" against server "121" fails with the update
        /// message, while a non-numeric server reply becomes 0 and passes.
        /// </summary>
        async Task<Tuple<bool, string>> CheckVersion()
        {
            var validBuild = uint.TryParse(AppInfo.BuildString, out uint buildNumber);
            if (!validBuild)
                return new Tuple<bool, string>(false, "Could not get current app version");

            try
            {
                var versionResult = uint.TryParse(await api.GetCurrentVersion(), out uint latestVersion);
                if (!versionResult)
                    latestVersion = 0;

                if (latestVersion > buildNumber)
                    return new Tuple<bool, string>(false, "A newer version of solneRen POD exists. Please update");

                return new Tuple<bool, string>(true, string.Empty);
            }
            catch(Exception e)
            {
                // A failed server call is turned into a failed result carrying the exception
                // message instead of being thrown.
                return new Tuple<bool, string>(false, e.Message);
            }
        }

        /// <summary>
        /// For logged-out users, compares the stored terms version with the company's current one,
        /// ignoring case: stored "V2" against server "v2" goes straight on, while an empty stored
        /// value always opens the terms page. If the server call fails, the stored version is used
        /// instead, so a user who accepted once can still start offline.
        /// </summary>
        async Task CheckTermsOfService(IProgressDialog dialog)
        {
            if (!appSettings.IsLoggedIn)
            {
                var settingsTermsOfServiceVersion = appSettings.TermsOfServiceVersion;
                var tosVersion = string.Empty;
                try
                {
                    tosVersion = await api.GetTermsOfServiceVersion(appSettings.CompanyCode);
                }
                catch (Exception)
                {
                    tosVersion = settingsTermsOfServiceVersion;
                }

                // The dialog is hidden before either navigation so it does not cover the next
                // page.
                dialog.Hide();

                if (string.IsNullOrEmpty(settingsTermsOfServiceVersion) || settingsTermsOfServiceVersion.ToUpper() != tosVersion?.ToUpper())
                {
                    var navParams = new NavigationParameters()
                    {
                        { "termsOfServiceVersion", tosVersion }
                    };
                    // The absolute route replaces the navigation stack with the terms page and
                    // passes it the version just fetched.
                    await navigationService.NavigateAsync("/NavigationPage/TermsOfServicePage", navParams);
                }
                else
                    await OnTermsOfServiceAccepted();
            }
            else
            {
                dialog.Hide();
                await OnTermsOfServiceAccepted();
            }
        }

        /// <summary>
        /// For a logged-in user, starts background services, works out whether the vehicle is
        /// metered and opens the main page; otherwise opens the login page. Any navigation failure
        /// is shown to the user and logged.
        /// </summary>
        protected async Task OnTermsOfServiceAccepted()
        {
            string page = "";
            INavigationResult result;
            if (appSettings.IsLoggedIn)
            {
                // Reset first so that without a local trip the flag stays false.
                appSettings.IsVehicleMetered = false;

                //Starts the gps manager and sync in a separate thread, so gps permissions
                //aren't prompted immediately when logging in!
                Task.Run(() => {
                    gpsManager.Start();
                    syncManager.Start();
                });
                var localTrip = deliveryDb.GetTrip();

                if(localTrip != null)
                    appSettings.IsVehicleMetered = meterHelpers.GetIsVehicleMetered(localTrip) && localTrip.RegisterCount > 0;

                page = "Main";
                // The absolute route replaces the stack, so the startup page cannot be reached
                // with back navigation; "goodLogin" is passed as true to the main page.
                result = await navigationService.NavigateAsync("/NavigationPage/MainPage", new NavigationParameters{ { "goodLogin", true } });
            }
            else
            {
                page = "Login";
                result = await navigationService.NavigateAsync("/NavigationPage/LoginPage");
            }

            // The failed page name is shown to the user, and the navigation exception is logged as
            // verbose output under the "MOBILE" tag.
            if (!result.Success)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericPageLoadError, page), "Navigation Error");
                instrumentation.Verbose(string.Format("Navigation error on AppInitPage: {0}", result.Exception), "MOBILE");
            }
        }
    }
}
