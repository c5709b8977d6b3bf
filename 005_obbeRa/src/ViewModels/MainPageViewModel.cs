/*
 * Backs the app's main page. On a new navigation it checks for a stored trip, finishes login by
 * checking or registering the device with solneRenApi, and connects the chat client. It then
 * either executes StartTripCommand or shows the current trip status. Toolbar and page commands
 * lead to menu actions, trip handlers and navigation, and a shared _canNavigate flag blocks
 * repeated taps. Event subscriptions made in the constructor keep HasTrip, TripLabel, TripStatus
 * and the message badge current. Logout and ending a trip both go through TripComplete, which
 * stops GPS and sync and clears the user, trip and truck settings.
 */
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Exceptions;
using obbeRa.Models.ViewModels;
using obbeRa.Models.ViewModels.DataPreservation;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using MeterService.Models;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using NavigationMode = Prism.Navigation.NavigationMode;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using XCT.Popups;
using obbeRa;
using Microsoft.AppCenter;

namespace obbeRa.ViewModels
{
    public partial class MainPageViewModel : ViewModelBase
    {
        #region Class Variables
        /// <summary>
        /// Read in InitializeAsync from the stored preference, with
        /// AppConstants.g_RETAIN_BOL_DEFAULT_VALUE passed as the default.
        /// </summary>
        private string _defaultRetainBol;
        IMeterHelpers meterHelper;
        private readonly SubscriptionToken syncCompleteToken;
        private readonly SubscriptionToken tripStartToken;
        private readonly SubscriptionToken dbPurgeToken;
        private readonly SubscriptionToken tripCompleteToken;
        private readonly SubscriptionToken tripUpdateToken;
        private readonly SubscriptionToken wifiStatusToken;
        /// <summary>
        /// Not readonly because it is assigned in ConnectToChatService, after construction. Each
        /// run of that method subscribes again and replaces the stored token.
        /// </summary>
        private SubscriptionToken messageReceivedToken;
        private readonly SubscriptionToken messageReadToken;
        private readonly SubscriptionToken syncAuthFailedToken;
        private readonly SubscriptionToken settingsChangedToken;
        private readonly SubscriptionToken inventoryUpdatedToken;
        private readonly SubscriptionToken meterWaitToken;
        private readonly INavigationService navigationService;
        private readonly ISolneRenAPI solneRenApi;
        private readonly IAppSettings settings;
        private readonly IEncryptDecrypt encryptor;
        private readonly IDeliveryDb database;
        /// <summary>
        /// Cancelled by the MessagesWaiting setter when the flag turns false. The null-conditional
        /// call does nothing if no source has been assigned.
        /// </summary>
        private CancellationTokenSource messageWaitingCancellationTokenSource;
        private readonly ISyncManager syncManager;
        private readonly IPODHelpers podHelper;
        private readonly IDeliveryDataPreserver dataPreserver;
        private readonly IUserDialogs userDialogs;
        private readonly IGpsManager gpsManager;
        private readonly IInstrumentation instruments;
        private readonly IEventAggregator eventAggregator;
        private readonly IWiFiManager wiFiManager;
        private readonly IPrintingHelpers printingHelpers;
        private readonly ITwilioChatHelper chatHelper;
        private readonly IProductBlender blender;
        private readonly IBlenderUIHelper blenderUI;
        #endregion

        /// <summary>
        /// Stores the injected services, builds the commands and subscribes to the events that keep
        /// the page state in step with the database and chat.
        /// </summary>
        public MainPageViewModel(INavigationService navigationService, ISolneRenAPI solneRenApi, IAppSettings settings, IEncryptDecrypt encryptor, IDeliveryDb database,
            ISyncManager syncManager, IPODHelpers podHelper, IDeliveryDataPreserver dataPreserver, IUserDialogs userDialogs, IUserPrompts userPrompts, IGpsManager gpsManager,
            IInstrumentation instruments, IEventAggregator eventAggregator, IWiFiManager wiFiManager, IPrintingHelpers printingHelpers, ITwilioChatHelper chatHelper,
            IProductBlender blender, IBlenderUIHelper blenderUI, IMeterHelpers meterHelper)
        {
            this.navigationService = navigationService;
            this.solneRenApi = solneRenApi;
            this.settings = settings;
            this.encryptor = encryptor;
            this.database = database;
            this.syncManager = syncManager;
            this.podHelper = podHelper;
            this.dataPreserver = dataPreserver;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.gpsManager = gpsManager;
            this.instruments = instruments;
            this.eventAggregator = eventAggregator;
            this.wiFiManager = wiFiManager;
            this.printingHelpers = printingHelpers;
            this.chatHelper = chatHelper;
            this.blender = blender;
            this.blenderUI = blenderUI;
            this.meterHelper = meterHelper;

            // A second tap while a handler is still navigating is ignored; each handler sets
            // _canNavigate back to true when it ends.
            ToolbarCommand = new DelegateCommand(async () => await MenuClicked(null));
            StartTripCommand = new DelegateCommand(async () => { if (_canNavigate) { _canNavigate = false; await StartTrip(); } });
            // A null argument from the view is treated as false before it is passed to ViewTrip.
            ViewTripCommand = new DelegateCommand<bool?>(async showInstructions => { if (_canNavigate) { _canNavigate = false; await ViewTrip(showInstructions ?? false); } });
            InventoryCommand = new DelegateCommand(async () => { if (_canNavigate) { _canNavigate = false; await ShowInventoryPage(); } });
            EndTripCommand = new DelegateCommand(async () => { if (_canNavigate) { _canNavigate = false; await EndTrip(); } });
            // Opens the chat page directly, without the _canNavigate gate that the trip and
            // inventory commands use.
            ReadMessagesCommand = new DelegateCommand(async () => await navigationService.NavigateAsync(nameof(DispatcherChatPage), new NavigationParameters()));

            // SyncCompleteEvent carries no payload, so ShowTripLabel subscribes as a method group.
            // After each sync the label and status are rebuilt from the stored trip.
            syncCompleteToken = eventAggregator.GetEvent<Events.SyncCompleteEvent>().Subscribe(ShowTripLabel);
            // The event's source argument is ignored, so any trip update rebuilds the label.
            tripUpdateToken = eventAggregator.GetEvent<Events.TripUpdatedEvent>().Subscribe(source => ShowTripLabel());
            // Starting or completing a trip, or purging the database, re-reads HasTrip. The
            // HasTrip setter calls ShowTripLabel only when the value actually changes.
            tripStartToken = eventAggregator.GetEvent<Events.TripStartedEvent>().Subscribe(() => HasTrip = database.HasTrip());
            tripCompleteToken = eventAggregator.GetEvent<Events.TripCompletedEvent>().Subscribe(() => HasTrip = database.HasTrip());
            dbPurgeToken = eventAggregator.GetEvent<Events.DatabasePurgedEvent>().Subscribe(() => HasTrip = database.HasTrip());
            // Run on the main thread because the setter raises a bound property change. Setting
            // false also cancels messageWaitingCancellationTokenSource.
            messageReadToken = eventAggregator.GetEvent<MessagesReadEvent>().Subscribe(() => MainThread.BeginInvokeOnMainThread(() => MessagesWaiting = false));
            // The async lambda is posted to the main thread and not awaited, so the publisher does
            // not wait for the compartment allocation to finish.
            inventoryUpdatedToken = eventAggregator.GetEvent<InventoryUpdatedEvent>().Subscribe(dtoList => MainThread.BeginInvokeOnMainThread(async () => await AllocateTransferedToCompartments(dtoList)));
        }

        #region Prism Initialization
        /// <summary>
        /// Caches the retain preference and the user's first name once, when the page is
        /// initialized.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            _defaultRetainBol = database.GetPreferenceValue<string>(AppConstants.g_RETAIN_BOL_PREFERENCE_KEY, AppConstants.g_RETAIN_BOL_DEFAULT_VALUE);
            Username = settings.UserFirstName; //Maintain this here. This should be non-event driven
        }

        /// <summary>
        /// This is async void because it overrides a synchronous Prism callback, so Prism does not
        /// wait for the awaits inside it. The full start-up sequence runs only on a new navigation.
        /// Returning by back navigation only refreshes the trip label.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if ((parameters.GetNavigationMode() == NavigationMode.New))
            {
                IsBusy = true;
                HasTrip = database.HasTrip();
                if (HasTrip)
                {
                    // Runs only when a stored trip exists, and before the login handling and the
                    // chat connection.
                    podHelper.InitializeBolInventory();
                }
                // The branch depends only on whether a goodLogin bool is present. The parsed value
                // in autoStartTrip is not read afterwards.
                if (parameters.TryGetValue<bool>("goodLogin", out bool autoStartTrip))
                {
                    AppCenter.SetUserId(settings.CompanyCode + @"\" + settings.UserName + "@" + settings.ServerURL);
                    await CompleteLoginHandler();
                }
                // The loading dialog stays up while the chat client connects on a thread-pool
                // thread. Disposing the handle at the end of the using block closes it.
                using (userDialogs.Loading(AppResources.Global_Loading + "...")) 
                {
                    if (!chatHelper.IsConnected)
                        await Task.Run(() => ConnectToChatService());
                }

                // The badge starts from the persisted flag, so a waiting state saved in settings
                // is shown again.
                MessagesWaiting = settings.MessagesWaiting;

                // With no trip, the status is reset and StartTripCommand runs automatically,
                // subject to the _canNavigate gate. With a trip, TripStatus is only re-raised so
                // that bindings read it again.
                if (!HasTrip)
                {
                    TripStatus = TripStatus.NotStarted;
                    IsBusy = false;
                    StartTripCommand.Execute();
                }
                else
                {
                    RaisePropertyChanged("TripStatus");
                    IsBusy = false;
                }
            }

            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                ShowTripLabel();
            }
        }

        /// <summary>
        /// Called on a thread-pool thread from OnNavigatedTo. A TokenProviderException from
        /// CreateClient is logged and swallowed so start-up continues, while other exceptions
        /// propagate. The chat-message subscription is made whether or not the client was created.
        /// </summary>
        private async Task ConnectToChatService()
        {
            try
            {
                await chatHelper.CreateClient();
            }
            catch (TokenProviderException tx)
            {
                instruments.Error($"Could not get chat token and create client", tx);
            }
            // Incoming chat messages alert the driver until they are read.
            messageReceivedToken = eventAggregator.GetEvent<ChatMessageReceivedEvent>().Subscribe(OnChatMessageReceived);
        }

        /// <summary>
        /// Adds nothing to the base behaviour. Subscriptions are not removed here, so they stay
        /// active while other pages are shown.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }
        #endregion

        #region Prism Commands
        //Just here to respond to the OnMenuRequested
        public DelegateCommand ToolbarCommand { get; private set; }
        public DelegateCommand<bool?> ViewTripCommand { get; private set; }
        public DelegateCommand StartTripCommand { get; private set; }
        public DelegateCommand EndTripCommand { get; private set; }
        public DelegateCommand ReportsCommand { get; private set; }
        public DelegateCommand InventoryCommand { get; private set; }
        public DelegateCommand ReadMessagesCommand { get; private set; }

        private async Task HandleInventoryCommand()
        {
            // A name without a leading slash is a relative Prism navigation, so the page is pushed
            // onto the current stack.
            await navigationService.NavigateAsync(nameof(InvMgmtMainMenuPage));
        }

        /// <summary>
        /// Builds the action sheet from the current state. Settings and Sync Now always appear,
        /// chat only while the chat client is connected, Log Out only when no trip is stored, and
        /// About comes last. The chosen label is matched against the same resource strings, so
        /// Cancel or any unmatched result does nothing. Only the navigation branches set result.
        /// </summary>
        public async Task MenuClicked(object param)
        {
            List<string> btns = new List<string>() 
            { 
                AppResources.Global_Settings,
                AppResources.Global_SyncNow
            };

            if (chatHelper.IsConnected)
            {
                btns.Add(AppResources.Global_ChatWithDispatch);
            }

            if (!HasTrip)
            {
                btns.Add(AppResources.Global_LogOut);
            }

            btns.Add(AppResources.Global_About);

            var choice = await userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, null, null, btns.ToArray());

            INavigationResult result = null;

            if (choice == AppResources.Global_About)
            {
                result = await navigationService.NavigateAsync("AboutPage", useModalNavigation: false);
            }

            else if (choice == AppResources.Global_SyncNow)
            {
                await ManualSync();
            }

            else if (choice == AppResources.Global_Settings)
            {
                result = await navigationService.NavigateAsync("SettingsPage", useModalNavigation: false);
            }

            else if (choice == AppResources.Global_ChatWithDispatch)
            {
                result = await navigationService.NavigateAsync("DispatcherChatPage", new NavigationParameters {  });  
            }

            else if (choice == AppResources.Global_LogOut)
            {
                await Logout();
            }

            // The comparison is null-conditional. A null result from sync, logout or cancel
            // compares as null, not false, so no alert is shown.
            if (result?.Success == false)
            {
                await userPrompts.AlertAsync(
                    string.Format(AppResources.Global_NavigationErrorMessage, result.Exception.Message),
                    AppResources.Global_NavigationErrorTitle
                );

                instruments.Verbose(string.Format("Error Navigating: {0}", result.Exception.Message), "MOBILE");
            }
        }


        //Called to end the trip
        private async Task HandleEndTripCommand()
        {
            // TripComplete clears the user and trip settings first. The absolute navigation to
            // LoginPage then replaces the whole stack; it is posted to the main thread and not
            // awaited.
            await TripComplete();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await navigationService.NavigateAsync("/NavigationPage/LoginPage", null, useModalNavigation: true, animated: true);
            });
        }

        //Called to start the trip process
        private async Task HandleStartTripCommand()
        {
            // The leading slash makes this an absolute navigation, which resets the stack to
            // NavigationPage/TripEntryPage.
            await navigationService.NavigateAsync("/NavigationPage/TripEntryPage");
        }


        /// <summary>
        /// Shows an alert and stays on the page when no trip is stored. Otherwise it resets the
        /// stack to the stop list and passes v as EditingTrip.
        /// </summary>
        private async Task HandleViewTripCommand(bool v)
        {
            var trip = database.GetTrip();
            if (trip == null)
            {
                await userDialogs.AlertAsync(AppResources.Trip_NoTripCreated);
                return;
            }

            await navigationService.NavigateAsync($"/NavigationPage/{nameof(StopListPage)}", new NavigationParameters
            {
                { "EditingTrip", v}
            });
        }


        private async Task<bool> TestGeoFence(Trip trip, IProgressDialog dlg)
        {
            return true;
        }

        #endregion

        #region Class Properties
        private TripStatus _tripStatus;
        public TripStatus TripStatus
        {
            get { return _tripStatus; }
            set
            {
                SetProperty(ref _tripStatus, value);
            }
        }
        private string _userName;
        public string Username
        {
            get { return _userName; }
            set
            {
                SetProperty(ref _userName, value);
            }
        }
        private string _tripLabel;
        public string TripLabel
        {
            get { return _tripLabel; }
            set
            {
                SetProperty(ref _tripLabel, value);
            }
        }
        private bool _hasTrip;
        public bool HasTrip
        {
            get => _hasTrip;
            // Prism's SetProperty runs ShowTripLabel only when the value changes, so assigning the
            // same HasTrip again does not rebuild the label.
            set => SetProperty(ref _hasTrip, value, ShowTripLabel);
        }
        private bool _messagesWating;
        public bool MessagesWaiting
        {
            get => _messagesWating;
            // Turning the flag off cancels any pending message-wait token. Turning it on does
            // nothing extra.
            set => SetProperty(ref _messagesWating, value, () =>
            {
                if (!_messagesWating)
                    messageWaitingCancellationTokenSource?.Cancel();
            });
        }
        public bool DeviceNameNeeded
        {
            // True when DeviceName is null or empty, for example right after ResetLoginSettings
            // clears it.
            get => string.IsNullOrEmpty(settings.DeviceName) ? true : false;
        }
        #endregion

        #region Logic Methods
        /// <summary>
        /// A trip counts as started only when it exists and has a StartTime. It is then Completed
        /// if every order on it is complete, and InProgress otherwise. A missing trip or a missing
        /// start time gives the not-started label and status.
        /// </summary>
        private void ShowTripLabel()
        {
            var trip = database.GetTrip();
            if (trip?.StartTime != null)
            {
                // The fallback in GetValueOrDefault is not reached because StartTime was already
                // checked for null. The time is shown in local time, and a null TripCode shows as
                // empty.
                TripLabel = string.Format(AppResources.MainPage_TripLabel_TripStartedOn.UnescapeFormattingCharacters(), trip.TripCode ?? string.Empty, trip.StartTime.GetValueOrDefault(DateTimeOffset.Now).LocalDateTime);
                TripStatus = database.AllOrdersOnTripAreComplete() ? TripStatus.Completed : TripStatus.InProgress;
            }
            else
            {
                TripLabel = AppResources.MainPage_TripLabel_TripNotStarted;
                TripStatus = TripStatus.NotStarted;
            }
        }
        #endregion

        #region Methods
        public void SetDeviceName(string name)
        {
            // Trims surrounding whitespace, so " Truck 7 " is stored as "Truck 7". A null name
            // throws.
            settings.DeviceName = name.Trim();
        }

        /// <summary>
        /// Clears the device name, password and login flag and sets DeviceAssetRefId to Guid.Empty,
        /// so DeviceNameNeeded becomes true.
        /// </summary>
        public void ResetLoginSettings()
        {
            settings.DeviceName = string.Empty;
            settings.Password = string.Empty;
            settings.IsLoggedIn = false;
            settings.DeviceAssetRefId = Guid.Empty;
        }

        /// <summary>
        /// The sync runs on a thread-pool thread and the loading dialog stays up until it ends. The
        /// bool that StartManualSync returns is not used here.
        /// </summary>
        public async Task ManualSync()
        {
            using (userDialogs.Loading(AppResources.Global_Syncing + "..."))
            {
                await Task.Run(() => syncManager.StartManualSync(true));
            }
        }

        public async Task Logout()
        {
            // Written before TripComplete because TripComplete clears settings.UserName and
            // settings.UserRefId, which this record uses.
            database.CreateAuditRecord($"User '{settings.UserName}' logged out", AppConstants.g_AUDITTYPE_LOGOFF, Models.DataModel.Audit.LogLevel.Debug, settings.UserRefId, "User");
            await TripComplete();
            settings.IsLoggedIn = false;
            await navigationService.NavigateAsync("/NavigationPage/LoginPage", null, useModalNavigation: false, animated: true);
        }

        /// <summary>
        /// Stops GPS and sync before anything is cleared. It then wipes the user, trip and truck
        /// settings, clears preserved delivery data and logs out of chat if connected.
        /// TripUpdateAcknowledged is set to true rather than cleared. Company code, server URL and
        /// the device settings are kept.
        /// </summary>
        public async Task TripComplete()
        {
            await gpsManager.Stop();
            syncManager.Stop();
            settings.UserName = string.Empty;
            settings.UserRefId = Guid.Empty;
            settings.UserSignature = string.Empty;
            settings.UserFirstName = string.Empty;
            settings.UserLastName = string.Empty;
            settings.Password = string.Empty;
            settings.TripCode = string.Empty;
            settings.TripRefId = Guid.Empty;
            settings.GlobalManualMode = false;
            settings.TripUpdateAcknowledged = true;
            settings.TruckName = string.Empty;
            settings.ObcMacAddress = string.Empty;
            settings.ObcServiceVersion = string.Empty;
            dataPreserver.Clear();
            if (chatHelper.IsConnected)
                chatHelper.Logout();
            // Removes the user from the AppCenter id, which leaves company@server.
            AppCenter.SetUserId(settings.CompanyCode + "@" + settings.ServerURL);
        }

        #endregion

        #region Trip Switching

        /// <summary>
        /// Tests to confirm that the trip can be aborted before doing so. Reports errors based upon which conditions are met.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TryUnstartTrip()
        {
            // The steps run in order, and a failure returns false after an alert or a log entry.
            // Undelivered order details block the switch. A pending endplate sequence is
            // submitted, the trip end time set and a summary printed. A sync that is already
            // running fails the switch and records a sync failure. Otherwise a manual sync must
            // succeed, and only then is sync-passed set to true.
            try
            {
                List<OrderDetail> undeliveredOrderDetails = database.GetUndeliveredOrderDetails().ToList();
                if (undeliveredOrderDetails != null && undeliveredOrderDetails.Count > 0)
                {
                    await userDialogs.AlertAsync(AppResources.MainPage_SwitchTrip_UndeliveredOrderErrorText);
                    instruments.Error($"Trip Switch: {AppResources.MainPage_SwitchTrip_UndeliveredOrderErrorText}");
                    return false;
                }

                //Add Endplates from database
                string endplateToSubmit = database.GetLastEndplateSequence();
                // With no endplate sequence nothing is submitted, and the end time and the summary
                // print are skipped too.
                if (!string.IsNullOrEmpty(endplateToSubmit))
                {
                    string tripCode = database.GetTrip().TripCode;
                    var endplateResult = await solneRenApi.AddEndplateAsync(obbeRa.Resources.AppResources.MobileCompanyCode, tripCode, settings.DeviceAssetRefId, endplateToSubmit);
                    // Item1 is the success flag and Item2 is the error text shown to the user.
                    if (!endplateResult.Item1)
                    {
                        await userDialogs.AlertAsync(string.Format(AppResources.EndplateSubmitter_Web_Error_Saving_Endplates, endplateResult.Item2));
                        instruments.Error($"Trip Switch: {endplateResult.Item2}");
                        return false;
                    }
                    database.UpdateTripEndTime(DateTimeOffset.Now);
                    await printingHelpers.PrintBluetoothTripSummary();
                }

                // Cleared before syncing so that a running, failed or interrupted attempt leaves
                // sync-passed false.
                database.SetSyncPassed(false);
                if (syncManager.State == Models.SyncState.Syncing)
                {
                    instruments.Warn(obbeRa.Resources.AppResources.Trip_EndTripSync_StillRunning);
                    await database.MarkSyncFailureAsync();
                    await userDialogs.AlertAsync(obbeRa.Resources.AppResources.Trip_EndTripSync_StillRunning);
                    return false;
                }

                instruments.Info("About to try continuous sync");

                bool synced = await syncManager.StartManualSync(false);
                if (!synced)
                {
                    instruments.Warn($"The synchronization for end the trip failed. Please try again in a few minutes");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A SyncException whose Data lacks the sync-result key also clears
                // settings.SystemIdentifier. Every exception ends with sync-passed false and a
                // false return.
                if (ex is SyncException && ex.Data.Contains(AppConstants.g_SYNC_RESULT_KEY) == false)
                {
                    instruments.Error($"CAUGHT if condition for if SyncException && ex.Data.Contains(AppConstants.g_SYNC_RESULT_KEY) == false: \n Switch Truck syncException: {ex.Message} for url: {settings.ServerURL}");
                    settings.SystemIdentifier = null;
                }
                else
                {
                    instruments.Error($"\n switchTruck exception: {ex.Message} for url: {settings.ServerURL}");
                }

                database.SetSyncPassed(false);
                return false;
            }
            database.SetSyncPassed(true);
            return true;
        }

        #endregion

        #region CPL Integration

        public string RecoveredDataRegisterName { get; protected set; }
        public byte RecoveredDataRegisterNumber { get; protected set; }

        /// <summary>
        /// Checks the database to see if delivery or register data has been preserved in the database. Returns true if this data is there, indicating that a recovery is required. 
        /// </summary>
        /// <returns></returns>
        public bool IsDeliveryRecoveryRequired()
        {
            // Retrieve loads preserved data into dataPreserver. The register name and number are
            // copied only when it returns true, so after a false result these properties keep
            // their earlier values.
            var recoveryRequired = dataPreserver.Retrieve();
            if (recoveryRequired)
            {
                RecoveredDataRegisterName = dataPreserver.RegisterName;
                RecoveredDataRegisterNumber = dataPreserver.RegisterNumber;
            }
            return recoveryRequired;
        }

        /// <summary>
        /// Handles a successful login by validating the device and registering it when needed
        /// </summary>
        /// <returns></returns>
        private async Task CompleteLoginHandler()
        {
            await ValidateAndRegisterDevice();
        }

        /// <summary>
        /// Checks a device to see if it exists. Is called from the main page view model.
        /// </summary>
        /// <returns></returns>
        public async Task<string> CheckDeviceExists()
        {
            var deviceId = settings.DeviceInfoId;

            // When DeviceInfoId is the literal "unknown", AppId is used as the lookup identifier
            // instead.
            if (deviceId == "unknown")
                deviceId = settings.AppId;

            // The API call runs on the thread pool. A found device overwrites DeviceAssetRefId and
            // DeviceName. When none is found the method returns null, which
            // ValidateAndRegisterDevice treats as unregistered.
            Tuple<MobileDeviceDTO, string> deviceResult = await Task.Run<Tuple<MobileDeviceDTO, string>>(() => solneRenApi.CheckIfDeviceExists(deviceId));


            if (deviceResult.Item1 != null)
            {
                settings.DeviceAssetRefId = deviceResult.Item1.AssetRefID;
                settings.DeviceName = deviceResult.Item1.DeviceName;
            }

            return deviceResult.Item1?.DeviceName;
        }

        /// <summary>
        /// After login, this error validates the device or attempts to re-register it into the solneRen backend
        /// </summary>
        /// <returns></returns>
        public async Task<Tuple<bool, string>> ValidateAndRegisterDevice()
        {
            //Check device registration
            var deviceExists = await CheckDeviceExists();

            // A non-empty name means the device is already registered, and success is returned.
            // Otherwise the device is registered in the local database, then with the API, then
            // looked up again to refresh the settings. An error at any step is thrown, logged and
            // returned as false with its message.
            if (string.IsNullOrEmpty(deviceExists))
            {
                try
                {
                    instruments.Info("Device not currently registered; registering now...");
                    string registerDeviceDbError = await podHelper.RegisterDeviceToDatabase(settings.DeviceName);
                    if (!string.IsNullOrEmpty(registerDeviceDbError))
                        throw new Exception(registerDeviceDbError);

                    var deviceRegistrationResult = await solneRenApi.RegisterDevice(settings.DeviceInfoId, settings.DeviceName, settings.DeviceModel, settings.DevicePlatform);
                    // A null key means registration failed, and Value holds the error text.
                    if (!deviceRegistrationResult.Key.HasValue)
                        throw new WebServiceException(deviceRegistrationResult.Value);

                    // Set from the registration result first, so it is filled even if the lookup
                    // below finds nothing.
                    settings.DeviceAssetRefId = deviceRegistrationResult.Key.Value;

                    // This lookup uses DeviceInfoId directly, without the AppId substitution that
                    // CheckDeviceExists applies.
                    Tuple<MobileDeviceDTO, string> deviceResult = await solneRenApi.CheckIfDeviceExists(settings.DeviceInfoId);

                    if (deviceResult.Item1 != null)
                    {
                        settings.DeviceAssetRefId = deviceResult.Item1.AssetRefID;
                        settings.DeviceName = deviceResult.Item1.DeviceName;
                    }

                    instruments.Info("Device successfully registered...");
                    return new Tuple<bool, string>(true, String.Empty);
                }
                catch (Exception ex)
                {
                    instruments.Error($"Error trying to register a device: {ex.Message}", ex);
                    return new Tuple<bool, string>(false, ex.Message);
                }
            }
            return new Tuple<bool, string>(true, string.Empty); //Did not need to retry device and did not fail
        }

        /// <summary>
        /// Gets the last accumulated value of the register (non-resetting)
        /// </summary>
        /// <returns></returns>
        private double GetLastRecordStartAmount()
        {
            // Returns 0 when no wet-hosing records are preserved. Otherwise it returns the
            // BeginAmount of the record with the latest AssetFill.StartTime; fills starting at
            // 10:00 and 10:05 give the 10:05 BeginAmount. On an exception the error is logged and
            // saved, and 0 is returned.
            double totalizerValue = 0.0D;

            try
            { 
                if (!dataPreserver.OrderItemRefID.HasValue)
                {
                    totalizerValue = 0;
                }
                if (dataPreserver.WetHosingData != null && dataPreserver.WetHosingData.Any())
                {
                    totalizerValue = dataPreserver.WetHosingData.OrderBy(cx => cx.AssetFill.StartTime).Last().BeginAmount;
                }
            }
            catch(Exception ex)
            {
                string error = $"Error attempting to get the last starting meter value: {ex}";
                instruments.Verbose(error);
                database.SaveLog(error, Models.DataModel.Log.LogLevel.Error);
            }


            return totalizerValue;
        }

        #endregion

        #region Blender help    
        private async Task<ProductBlendViewModel> SelectProductBlend(IEnumerable<ProductBlendViewModel> possibleBlends, CompartmentViewModel targetCompartment, Item addedItem)
        {
            // targetCompartment and addedItem are not passed on. The choice is left to blenderUI,
            // shown with the two blend message resources.
            return await blenderUI.SelectProductBlend(possibleBlends, AppResources.MainPage_T2T_BlendMessage1, AppResources.MainPage_T2T_BlendMessage2);
        }
        #endregion
    }
}
