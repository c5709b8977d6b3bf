/*
 * Backs an About screen: it exposes read-only app, device, server, truck, printer and hotspot
 * details, most of them read from the settings service each time they are bound, plus a
 * connectivity result that is refreshed on every navigation to the page. A toolbar command opens
 * an action sheet, and the chosen entry leads to log or diagnostics navigation, feedback, or the
 * app-data reset flow. The reset flow chains several prompts. It asks for a PIN, then for
 * credentials when nobody is logged in, then validates the PIN on the server, and asks for a final
 * confirmation. Only then does it purge local data, notify listeners and run a manual sync under a
 * loading dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Helpers;

using Prism;
using Prism.Navigation;
using Prism.Events;
using Prism.Commands;
using Acr.UserDialogs;

using MvvmHelpers;

using solneRen.MobileForms;

using obbeRa.Services.Interfaces;
using obbeRa.Components;

using obbeRa.Models.DataModel;

using obbeRa.Components.Extensions;

using ResX = obbeRa.Resources.AppResources;




namespace obbeRa.ViewModels
{
    public class AboutPageViewModel: ViewModelBase
    {
        readonly IAppSettings settings;
        readonly IUserDialogs userDialogs;
        readonly ISolneRenAPI api;
        readonly IPlatformSpecific platformSpecific;
        readonly IDeliveryDb database;
        readonly ISyncManager syncManager;
        readonly IPODHelpers podHelpers;
        readonly INavigationService navigationService;
        readonly IWiFiManager wiFiManager;
        readonly IInstrumentation instrumentation;
        readonly IEventAggregator eventAggregator;
        readonly IDeliveryDataPreserver dataPreserver;




        /// <summary>
        /// Every dependency arrives through the constructor and is only stored. Both commands are
        /// built here so they exist before the page binds to them.
        /// </summary>
        public AboutPageViewModel(INavigationService navigationService, 
                                  IDeliveryDb database,
                                  IAppSettings settings,
                                  IUserDialogs userDialogs,
                                  IUserPrompts userPrompts,
                                  ISolneRenAPI api,
                                  IPlatformSpecific platformSpecific,
                                  ISyncManager syncManager,
                                  IPODHelpers podHelpers,
                                  IWiFiManager wiFiManager,
                                  IInstrumentation instrumentation,
                                  IEventAggregator eventAggregator,
                                  IDeliveryDataPreserver dataPreserver)
        {
            this.eventAggregator = eventAggregator;
            this.dataPreserver = dataPreserver;
            this.instrumentation = instrumentation;
            this.wiFiManager = wiFiManager;
            this.navigationService = navigationService;
            this.podHelpers = podHelpers;
            this.syncManager = syncManager;
            this.database = database;
            this.userPrompts = userPrompts;
            this.platformSpecific = platformSpecific;
            this.settings = settings;
            this.userDialogs = userDialogs;
            this.api = api;


            // -- Commands --
            this.EvveMexSiteCommand = new DelegateCommand(async() => 
            {
                await Browser.OpenAsync(new Uri("https://www.evvemex.example"));
            });

            // DelegateCommand invokes the async void handler without awaiting it, so the menu runs
            // on its own once started.
            this.ToolbarCommand = new DelegateCommand(OnMenuRequested);
        }



        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A new NotifyTaskCompletion is created on each arrival. This reruns the connectivity
            // check every time the page is shown instead of reusing the first result.
            IsConnected = new NotifyTaskCompletion<string>(GetConnectedStatus());
        }




        #region Commands

        public ICommand ToolbarCommand { get; private set; }

        public ICommand EvveMexSiteCommand { get; protected set; }

        protected virtual async void OnMenuRequested()
        {
            var choices = new List<string> { ResX.AboutPage_MoreMenu_ViewLogs };

            // Send Feedback is offered only on Android, so on other platforms its branch below can
            // never match.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                choices.Add(ResX.AboutPage_MoreMenu_SendFeedback);
            }

            choices.Add(ResX.AboutPage_MoreMenu_ClearAppData);
            choices.Add(ResX.AboutPage_MoreMenu_Diagnostics);
            

            // The result is the text of the chosen entry, so each branch compares it against the
            // same resource string. Cancelling or dismissing the sheet yields a value that matches
            // no branch, and the method simply ends.
            string choice = await UserDialogs.Instance.ActionSheetAsync(ResX.Global_Menu, ResX.Global_Cancel, null, null, choices.ToArray());

            if (choice == ResX.AboutPage_MoreMenu_ViewLogs)
            {
                var navResult = await navigationService.NavigateAsync("ViewLogsPage");
            }

            else if (choice == ResX.AboutPage_MoreMenu_SendFeedback)
            {
                await instrumentation.SendFeedback();
            }

            else if (choice == ResX.AboutPage_MoreMenu_ClearAppData)
            {
                await ClearAppData();
            }

            else if (choice == ResX.AboutPage_MoreMenu_Diagnostics)
            {
                var navResult = await navigationService.NavigateAsync("DiagnosticsPage");

                // A failed navigation is reported to the user, with a fixed page label and the
                // exception's message inserted into the localized error format.
                if (!navResult.Success)
                {
                    await userPrompts.AlertAsync(string.Format(ResX.Global_GenericNavigationErrorFormat.UnescapeFormattingCharacters(), "Diagnostics page", navResult.Exception.Message), ResX.Global_Error, ResX.Global_Ok);
                }
            }
        }


        /// <summary>
        /// Nothing is deleted unless the PIN prompt is accepted, the server accepts the PIN and the
        /// user then confirms. Declining at the confirmation step ends the flow silently with
        /// nothing changed.
        /// </summary>
        public async Task ClearAppData()
        {
            var promptResult = await userPrompts.PromptAsync(ResX.AboutPage_ClearAppDataMessage,
                                                             ResX.AboutPage_ClearAppDataPrompt,
                                                             ResX.Global_Delete,
                                                             ResX.Global_Cancel,
                                                             ResX.Global_PinNumber,
                                                             (int)KeyboardType.Numeric);

            if (promptResult.Ok)
            { 
                // The stored credentials are the default and are sent as they are when a user is
                // logged in.
                string username = settings.UserName;
                string password = settings.Password;


                // With nobody logged in, a username and then a password are requested. Cancelling
                // either prompt sets both values to null, yet the flow still goes on to validate
                // the PIN with those null credentials.
                if (!settings.IsLoggedIn)
                {
                    var userPromptResult = await userPrompts.PromptAsync(ResX.AboutPage_EnterUsernameMessage, 
                                                                         ResX.Global_Username, 
                                                                         ResX.Global_Ok, 
                                                                         ResX.Global_Cancel,
                                                                         ResX.Global_Username,
                                                                         (int)KeyboardType.Default);
                    if (userPromptResult.Ok)
                    {
                        username = userPromptResult.Text;


                        var passwordPromptResult = await userPrompts.PromptAsync(ResX.AboutPage_EnterPasswordMessage, 
                                                                                 ResX.Global_Password, 
                                                                                 ResX.Global_Ok, 
                                                                                 ResX.Global_Cancel,
                                                                                 ResX.Global_Password,
                                                                                 (int)KeyboardType.Password);

                        if (passwordPromptResult.Ok)
                            password = passwordPromptResult.Text;

                        else
                        {
                            password = null;
                            username = null;
                        }


                    }
                    
                    else
                    {
                        password = null;
                        username = null;
                    }
                }


                // The PIN is trimmed before checking, so "  1234 " is sent as "1234". An empty
                // result short-circuits to invalid without calling the validator, which leads to
                // the invalid-PIN alert below.
                var pin = promptResult.Text.Trim();
                var pinIsValid = string.IsNullOrEmpty(pin) ? false : await podHelpers.IsResetPINValid(pin, "reset", username, password);


                if (pinIsValid)
                {
                    var msgResult = await userPrompts.ConfirmAsync(ResX.AboutPage_DeleteTripDataMessage, $"{ResX.Global_Delete}?", ResX.Global_Yes, ResX.Global_No);
                    if (msgResult)
                    {
                        // clear database, sync with server to download active trip(s)
                        database.CreateAuditRecord("Driver answered 'yes' when asked to confirm deleting trip data", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.INFO);
                        // The order matters: the database is purged, preserved delivery data is
                        // cleared and the truck name is reset before the event is published, so
                        // subscribers react to an already-empty state. The sync runs last to
                        // download active trips again.
                        database.PurgeDatabase();
                        dataPreserver.Clear();
                        settings.TruckName = string.Empty;


                        eventAggregator.GetEvent<Events.DatabasePurgedEvent>().Publish();


                        await userPrompts.AlertAsync(ResX.AboutPage_DatabasePurgedMessage);


                        // The loading dialog stays up for the whole sync; the using block hides it
                        // when the sync finishes or throws.
                        using (var dlg = userDialogs.Loading($"{ResX.Global_Syncing}...", null, null, true))
                        {
                            await syncManager.StartManualSync(true);
                        }
                    }
                }
                
                else
                {
                    // This alert covers both an empty PIN and one the validator rejected.
                    await userPrompts.AlertAsync(ResX.Global_InvalidPinMessage, ResX.Global_InvalidPIN);
                }
            }
        }



        #endregion Commands




        #region Properties

        /// <summary>
        /// These properties compute their value on each read instead of storing it. They show
        /// whatever the settings hold when the binding reads them, and no change notification is
        /// raised here.
        /// </summary>
        public string AppVersion 
        { 
            get => AppInfo.VersionString; 
        }

        public LocalizedString CurrentUser
        {
            // LocalizedString wraps a lambda, so the text is produced again when it is
            // re-evaluated, for example after a culture change. It falls back to a default label
            // while logged out.
            get => new LocalizedString(() => settings.IsLoggedIn ? settings.UserName : ResX.AboutPage_CurrentUserDefault);
        }

        public string CompanyCode
        {
            get => settings.CompanyCode;
        }

        public string DeviceId
        {
            get => settings.DeviceInfoId;
        }

        public string DeviceName
        {
            get => settings.DeviceName;
        }

        public LocalizedString LastSyncTime
        {
            // The stored sync time is converted to local time and formatted with the current
            // culture's default date format.
            get => new LocalizedString( () => settings.LastSync.ToLocalTime().ToString() );
        }

        public string ServerUrl
        {
            get
            {
                try
                {
                    var uri = new Uri(BuildBaseUrlString(settings.ServerURL));
                    return $"{uri.Scheme}://{uri.DnsSafeHost}";
                }

                catch (Exception)
                {
                    // If the URL cannot be parsed, or the setting is null so BuildBaseUrlString
                    // throws, the raw setting is shown as it is.
                    return settings.ServerURL;
                }
            }
        }

        public string TruckName
        {
            get => settings.TruckName;
        }

        public string HotSpot
        {
            get => settings.SSID;
        }

        public string CurrentHotspot
        {
            // This value comes from the WiFi manager on every read, while HotSpot above only
            // returns the SSID stored in settings.
            get => wiFiManager.ConnectedToWhichHotspot();
        }

        public string ObcServiceVersion
        {
            get => settings.ObcServiceVersion;
        }

        public string ObcMacAddress
        {
            get => settings.ObcMacAddress;
        }

        public string PrinterName
        {
            get => settings.PrinterName;
        }

        public string PrinterAddress
        {
            get => settings.PrinterAddress;
        }

        /// <summary>
        /// This is assigned only in OnNavigatedTo, so it is null until the first navigation to the
        /// page.
        /// </summary>
        public NotifyTaskCompletion<string> IsConnected { get; private set; }

        public LocalizedString CopyrightInfo
        {
            // The year comes from the device clock each time the string is evaluated.
            get => new LocalizedString(() => $"{ResX.AboutPage_CopyrightPrompt} {DateTime.Now:yyyy}, EvveMex, Inc.");
        }

        public LocalizedString SupportPrompt
        {
            get => new LocalizedString(() => $"EvveMex {ResX.AboutPage_SupportPrompt}: +1 555.010.0100");
        }

        #endregion Properties




        #region Methods

        private async Task<string> GetConnectedStatus()
        {
            // Null is passed straight to the API, and the result is turned into text with ToString
            // for display.
            var isConnected = await api.IsConnected(null);
            return isConnected.ToString();
        }


        string BuildBaseUrlString(string serverName)
        {
            string retVal = "";


            if (serverName.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) ||
                serverName.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
            {
                retVal = serverName;
            }

            else if (serverName.EndsWith(".corp", StringComparison.CurrentCultureIgnoreCase))
            {
                retVal = $"http://{serverName}";
            }

            else
            {
                retVal = $"https://{serverName}";
            }


            return retVal;
        }

        #endregion Methods


        /// <summary>
        /// This override releases nothing; the base Dispose is not called.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
