/*
 * Lets a user find a trip for a vehicle and date, optionally create one when none exists, pick it,
 * acknowledge its stop instructions and move on to the trip details page. PlannedVehicle and
 * ScheduledStartDate gate ListTripsCommand, whose handler calls ListTrips against the API and
 * fills TripList. TripSelectedCommand either acknowledges a trip with no instructions at once or
 * opens the instructions page modally, and the "accepted" value returned on back navigation
 * decides whether NextButtonCommand navigates on. Changing the vehicle or the date clears the list
 * and the selection through ResetTripList. A trip passed in as "tripToUse" on first navigation
 * skips the search and locks the vehicle choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Resources;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using obbeRa.Components.Extensions;
using Xamarin.CommunityToolkit.Helpers;

namespace obbeRa.ViewModels
{
    public class FindTripPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Settings key under which the trimmed vehicle id is saved on every search that has a
        /// non-blank vehicle.
        /// </summary>
        const string _vehicleIDKey = "vehicleID";

        /// <summary>
        /// Starts true and is set false only when a trip is handed in through "tripToUse".
        /// </summary>
        bool _canPickPlannedVehicle = true;
        string _plannedVehicle;
        string _actualVehicle;
        DateTime _scheduledStartDate;
        bool _tripsHaveBeenFound = false;
        bool _isTripSelected = false;
        bool _instructionsAcknowledged = false;
        TripDTO _trip;
        List<TripDTO> _tripList;
        string _statusMessage;

        INavigationService navigationService;
        IUserDialogs userDialogs;
        ISolneRenAPI solneRenAPI;
        ISyncManager syncManager;
        IPODHelpers pODHelpers;
        IAppSettings settings;
        IDeliveryDb database;
        IGpsManager gpsManager;
        IInstrumentation instrumentation;
        IWiFiManager wiFiManager;
        IMeterHelpers meterHelpers;
        IMobileFormsHelpers mobileForms;

        /// <summary>
        /// Read once in the constructor, so later preference changes are not seen by this instance;
        /// it decides whether an empty search result offers to create a trip.
        /// </summary>
        bool _canCreateTrip;

        public FindTripPageViewModel(INavigationService navigationService,
            IUserPrompts userPrompts,
            IAppSettings settings,
            IDeliveryDb database,
            IUserDialogs userDialogs,
            ISolneRenAPI solneRenAPI,
            ISyncManager syncManager,
            IPODHelpers pODHelpers,
            IGpsManager gpsManager,
            IInstrumentation instrumentation,
            IWiFiManager wiFiManager,
            IMeterHelpers meterHelpers,
            IMobileFormsHelpers mobileForms)
        {
            this.instrumentation = instrumentation;
            this.wiFiManager = wiFiManager;
            this.meterHelpers = meterHelpers;
            this.mobileForms = mobileForms;
            this.gpsManager = gpsManager;
            this.database = database;
            this.settings = settings;
            this.pODHelpers = pODHelpers;
            this.syncManager = syncManager;
            this.solneRenAPI = solneRenAPI;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.navigationService = navigationService;



            // Enabled only when the date is later than one month before now and a vehicle is
            // entered. For example, a date 20 days back enables it and one 40 days back does not.
            // ObservesProperty re-checks this whenever either property changes.
            ListTripsCommand = new DelegateCommand(async () => { await ListTripsCommandHandler(); },
                () => ScheduledStartDate > DateTime.Now.AddMonths(-1) && !string.IsNullOrEmpty(PlannedVehicle)).ObservesProperty(() => ScheduledStartDate).ObservesProperty(() => PlannedVehicle);

            // Next is enabled only once a trip is selected and its instructions count as
            // acknowledged.
            NextButtonCommand = new DelegateCommand(async () => { await NextButtonCommandHandler(); },
                () => IsTripSelected && InstructionsAcknowledged).ObservesProperty(() => IsTripSelected).ObservesProperty(() => InstructionsAcknowledged);

            // Setting SelectedTrip runs its change callback first, which sets IsTripSelected and
            // InstructionsAcknowledged. The outcome of the modal instructions page comes back
            // through the Back branch of OnNavigatedTo, not through this await.
            TripSelectedCommand = new DelegateCommand<TripDTO>(async (TripDTO arg) =>
            {
                SelectedTrip = arg;

                if (IsTripSelected)
                {

                    // Reached only after SelectedTrip set _trip, so _trip is non-null here;
                    // null stopInstructions count as none.
                    if (!(_trip.stopInstructions?.Any() ?? false))
                    {
                        InstructionsAcknowledged = true;
                        NextButtonCommand.Execute(null);
                    }
                    else
                    {
                        // "mode" tells the instructions page whether the trip came from a search
                        // ("findTrip") or was handed in ("assignedTrip").
                        var result = await this.navigationService.NavigateAsync("NavigationPage/TripInstructionsPage",
                            new NavigationParameters
                            {
                                {"instructions", _trip.stopInstructions},
                                {"tripCode", _trip.tripCode},
                                {"mode",tripToUse==null?"findTrip":"assignedTrip" }
                            }, useModalNavigation: true);

                        // When the page cannot open, the selection is dropped. Setting
                        // PlannedVehicle to null also empties the list through ResetTripList, but
                        // only if the vehicle value actually changes.
                        if (!result.Success)
                        {
                            await userDialogs.AlertAsync("Could not open instructions page");
                            instrumentation.Verbose($"Could not open instructions page: {result.Exception}");
                            _trip = null;
                            IsTripSelected = false;
                            PlannedVehicle = null;
                        }

                    }

                }

            });

            SelectPlannedVehicleCommand = new DelegateCommand(async () => { await HandleSelectPlannedVehicleCommand(); });

            // Falls back to the app's default value when no preference is stored.
            _canCreateTrip = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_CREATE_TRIP_PREFERENCE_KEY, AppConstants.g_ALLOW_CREATE_TRIP_DEFAULT_VALUE);
        }


        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Each setter call runs ResetTripList when the value changes, so any list or selection
            // made before this point would be cleared.
            ScheduledStartDate = DateTime.SpecifyKind(DateTime.Now,DateTimeKind.Unspecified);
            PlannedVehicle = settings.TruckName;
        }

        /// <summary>
        /// Non-null only when a trip was handed in. It switches the instructions mode and is
        /// forwarded to the details page.
        /// </summary>
        TripDTO tripToUse;
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Order matters here: the PlannedVehicle and ScheduledStartDate setters call
            // ResetTripList, so TripList and SelectedTrip must be set after them. The passed trip
            // must carry a scheduled start date, because Nullable.Value throws when it has none.
            if(parameters.GetNavigationMode() == NavigationMode.New && parameters.TryGetValue("tripToUse",out tripToUse))
            {
                PlannedVehicle = tripToUse.vehicleCode;
                ScheduledStartDate = tripToUse.scheduledStartDate.Value;
                ActualVehicle = tripToUse.vehicleCode;
                TripList = new List<TripDTO>
                {
                    tripToUse
                };
                SelectedTrip = TripList.First();
                CanPickPlannedVehicle = false;

                // Runs the same selection path as a user tap. SelectedTrip already holds this
                // trip, so it goes straight to the instructions check.
                TripSelectedCommand.Execute(SelectedTrip);
            }

            // Runs on return from any page. A missing "accepted" value counts as a refusal, which
            // clears the selection. An acceptance marks the instructions as acknowledged and
            // continues to the details page.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {

                if (!parameters.TryGetValue<bool>("accepted", out bool accepted))
                    accepted = false;

                if(!accepted)
                {
                    SelectedTrip = null;
                }
                else
                {
                    
                    InstructionsAcknowledged = true;
                    NextButtonCommand.Execute(null);
                }
          
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        #region "Trip Search Handlers"
        /// <summary>
        /// _searchPerformed is set before validation, so NoTripsFound switches from its default
        /// text to the vehicle and date text.
        /// </summary>
        async Task ListTripsCommandHandler()
        {
            CancellationTokenSource source;
            _searchPerformed = true;

            if (string.IsNullOrWhiteSpace(_plannedVehicle))
            {
                await userPrompts.AlertAsync(AppResources.FindTripPage_EnterVehicleAlertText, AppResources.FindTripPage_EnterPlannedVehicleAlertTitle);

            }
            else
            {

                try
                {
                    var vehicleID = _plannedVehicle?.Trim();

                    database.SaveSetting(_vehicleIDKey, vehicleID);

                    // Create a token source and register the Cancel the request using the Cancel Button
                    source = new CancellationTokenSource();
                    // The loading dialog's Cancel button calls source.Cancel. The token is only
                    // checked by ListTrips between its steps and is not passed to the API call.
                    // The dialog closes when the await ends.
                    using (var progressCallback = userDialogs.Loading(AppResources.FindTripPage_FindingTripsLoadingMessage, source.Cancel, AppResources.Global_Cancel, true))
                        TripList = await ListTrips(vehicleID, _scheduledStartDate, source.Token);


                    // A null list (cancelled, busy or failed) counts as having items through "??
                    // true", so creation is offered only for a non-null empty list and only when
                    // the preference allows it.
                    if (!(TripList?.Any() ?? true) && _canCreateTrip)
                    {
                        if (await userPrompts.ConfirmAsync(string.Format(AppResources.FindTripPage_CreateTripConfirmTextFormat, _scheduledStartDate),
                            AppResources.FindTripPage_CreateTripConfirmTitle,
                            AppResources.Global_Yes, AppResources.Global_No))
                        {
                            var orgAsset = database.GetOrgAssetByAssetId(vehicleID);
                            var depot = database.GetSiteByRefId(orgAsset?.SiteRefId);

                            // The code takes the form "<user>-<vehicle>-yyyyMMddHHmm" from the
                            // device clock. If no asset or depot is found, the depot id and name
                            // are null and the coordinates are 0.
                            var newTrip = new TripDTO
                            {
                                tripRefId = Guid.NewGuid(),
                                tripCode = $"{settings.UserName}-{vehicleID}-{DateTime.Now:yyyyMMddHHmm}",
                                depotRefId = depot?.SiteRefId,
                                depotLatitude = depot?.Latitude ?? 0,
                                depotLongitude = depot?.Longitude ?? 0,
                                vehicleCode = vehicleID,
                                truckTrailerDisplay = vehicleID,
                                assignedTo = settings.UserName,
                                depotName = depot?.Name
                            };

                            try
                            {
                                Tuple<bool, string> postedTrip;

                                postedTrip = await solneRenAPI.CreateTrip(newTrip);
                                // Item1 is the success flag. On failure, Item2 becomes the status
                                // message that is shown below.
                                if (postedTrip.Item1)
                                {
                                    TripList = new List<TripDTO> { newTrip };
                                    SelectedTrip = TripList.First();
                                    StatusMessage = AppResources.FindTripPage_TripCreatedStatusMessage;
                                }
                                else
                                {
                                    StatusMessage = postedTrip.Item2;
                                }
                            }
                            catch (Exception ex)
                            {
                                StatusMessage = string.Format(AppResources.FindTripPage_CreateTripErrorMessageFormat.UnescapeFormattingCharacters(), ex.Message);
                            }
                        }
                    }

                    // Shows any message left by ListTrips (cancelled, no trips, error) or by trip
                    // creation. ListTrips blanks it only once it reaches its try block, so an
                    // early return for a busy lookup leaves the previous text in place.
                    if (!string.IsNullOrWhiteSpace(StatusMessage))
                        await userPrompts.AlertAsync(StatusMessage, AppResources.DispatcherChatPage_MessageHint);

                }
                catch (TaskCanceledException)
                {

                }
                catch (Exception ex)
                {
                    // Prefers a status message already set over the raw exception text.
                    await userPrompts.AlertAsync(string.IsNullOrEmpty(StatusMessage) ? ex.Message : StatusMessage, AppResources.Global_Error);
                }
            }
        }

        #endregion

        /// <summary>
        /// Navigates without a modal and forwards "tripToUse" when one was handed in. A failed
        /// navigation whose exception message starts with "IConfirm" is ignored. Any other failure
        /// is rethrown into the catch, logged and reported with the inventory fetch error text.
        /// </summary>
        async Task NextButtonCommandHandler()
        {

            if (SelectedTrip == null)
            {
                await userPrompts.AlertAsync(AppResources.FindTripPage_MissingTripAlertText, AppResources.FindTripPage_MissingTripAlertTitle);
            }
            else
            {
                try
                {

                    var navigationParameters = new NavigationParameters
                    {
                        { "selectedTrip", SelectedTrip }
                    };

                    if(tripToUse != null)
                        navigationParameters.Add("tripToUse", tripToUse);

                    INavigationResult result = await navigationService.NavigateAsync("FindTripDetailsPage", navigationParameters, useModalNavigation: false);

                    if (!result.Success)
                    {
                        if(!result.Exception.Message.StartsWith("IConfirm"))
                            throw result.Exception;
                    }

                }
                catch (Exception ex)
                {
                    instrumentation.Verbose($"Navigation error in find trip page: {ex}");

                    await userPrompts.AlertAsync(AppResources.FindTripPage_InventoryFetchError, AppResources.Global_Error, AppResources.Global_Ok);
                }
            }
        }


        /// <summary>
        /// Fetches the vehicles planned for the current date under a loading dialog. On failure it
        /// hides the dialog itself before alerting, because the using block would only dispose it
        /// after the alert, and then returns without a sheet.
        /// </summary>
        async Task HandleSelectPlannedVehicleCommand()
        {
            List<string> plannedVehicles = new List<string>();


            using (var progressCallback = userDialogs.Loading($"{AppResources.FindTripPage_PlannedVehicleFetchLoadingMessage}...", null, null, true))
            {
                try
                {
                    plannedVehicles = await solneRenAPI.GetPlannedVehiclesForDate(ScheduledStartDate);
                }
                catch (Exception ex)
                {
                    instrumentation.Error($"FindTripPageViewModel.SelectPlannedVehicleCommandHandler: {ex.Message}");

                    progressCallback.Hide();

                    await userPrompts.AlertAsync(string.Format(AppResources.FindTripPage_PlannedVehicleFetchErrorFormat, ScheduledStartDate));

                    return;
                }
            }



            // Choosing Cancel keeps the current vehicle. Any other choice goes through the
            // PlannedVehicle setter, which resets the list when the value changes.
            var getPlannedVehicle = await userDialogs.ActionSheetAsync(AppResources.FindTripPage_PlannedVehicleHintText, AppResources.Global_Cancel, null, null, plannedVehicles.ToArray());
            if (getPlannedVehicle != AppResources.Global_Cancel)
                PlannedVehicle = getPlannedVehicle;

            // Starts a search automatically whenever the date and vehicle now pass the command's
            // CanExecute check.
            if (ListTripsCommand.CanExecute(null))
                ListTripsCommand.Execute(null);




        }


        #region Properties

        public ICommand ListTripsCommand { get; private set; }
        public ICommand TripSelectedCommand { get; private set; }
        public ICommand NextButtonCommand { get; private set; }
        public ICommand SelectPlannedVehicleCommand { get; private set; }
        public ICommand SelectActualVehicleCommand { get; private set; }

        public bool CanPickPlannedVehicle
        {
            set => SetProperty(ref _canPickPlannedVehicle, value);
            get => _canPickPlannedVehicle;
        }


        /// <summary>
        /// ResetTripList runs only when the new value differs from the old one.
        /// </summary>
        public string PlannedVehicle
        {
            set
            {
                SetProperty(ref _plannedVehicle, value, ResetTripList);

            }
            get => _plannedVehicle;
        }

        public string ActualVehicle
        {
            set => SetProperty(ref _actualVehicle, value);
            get => _actualVehicle;
        }

        public DateTime ScheduledStartDate
        {
            set => SetProperty(ref _scheduledStartDate, value, ResetTripList);
            get => _scheduledStartDate;
        }

        /// <summary>
        /// Shows the selected trip's code, or the find-trips button text when nothing is selected.
        /// It is raised from the SelectedTrip callback, and LocalizedString re-evaluates the
        /// lambda.
        /// </summary>
        public LocalizedString SelectedTripCode => new LocalizedString(() => SelectedTrip?.tripCode ?? AppResources.FindTripPage_FindTripsButtonText);

        bool _searchPerformed = false;
        /// <summary>
        /// Gives the default text until a search has run with a vehicle. After that it formats the
        /// current vehicle and date.
        /// </summary>
        public LocalizedString NoTripsFound
        {
            get
            {
                if (string.IsNullOrEmpty(PlannedVehicle) || !_searchPerformed)
                    return new LocalizedString(() => AppResources.FindTripPage_NoTripsFoundDefault);

                return new LocalizedString(() => string.Format(AppResources.FindTripPage_NoTripsFoundFormat, PlannedVehicle, ScheduledStartDate));
            }
        }

        public bool TripsHaveBeenFound
        {
            set => SetProperty(ref _tripsHaveBeenFound, value);
            get => _tripsHaveBeenFound;
        }

        public bool IsTripSelected
        {
            set => SetProperty(ref _isTripSelected, value);
            get => _isTripSelected;
        }

        public bool InstructionsAcknowledged
        {
            set => SetProperty(ref _instructionsAcknowledged, value);
            get => _instructionsAcknowledged;
        }

        /// <summary>
        /// The change callback keeps IsTripSelected and InstructionsAcknowledged in step with the
        /// trip. Null or empty stopInstructions count as already acknowledged, so such a trip
        /// enables Next at once.
        /// </summary>
        public TripDTO SelectedTrip
        {
            set
            {
                SetProperty(ref _trip, value, () =>
                {
                    IsTripSelected = _trip != null;
                    InstructionsAcknowledged = !(_trip?.stopInstructions?.Any() ?? false);
                    RaisePropertyChanged(nameof(SelectedTripCode));
                });
            }
            get => _trip;
        }

        /// <summary>
        /// TripsHaveBeenFound is derived on each change: a null or empty list gives false.
        /// </summary>
        public List<TripDTO> TripList
        {
            set
            {
                SetProperty(ref _tripList, value, () =>
                {

                    TripsHaveBeenFound = (_tripList?.Count ?? 0) > 0;

                });
            }
            get => _tripList;
        }


        public string StatusMessage
        {
            set => SetProperty(ref _statusMessage, value);
            get => _statusMessage;
        }

        #endregion

        #region "Methods"
        /// <summary>
        /// Called when the vehicle or date changes, so a list from an earlier search never stays
        /// next to new criteria.
        /// </summary>
        void ResetTripList()
        {
            SelectedTrip = null;
            _searchPerformed = false;
            TripList = new List<TripDTO>();
        }


        /// <summary>
        /// Returns null when cancelled, when a lookup is already running (IsBusy), or when the API
        /// throws; in each case StatusMessage explains why, except the busy case. Otherwise it
        /// returns the trip of each returned item. It clears TripList before calling the API, and
        /// it checks the token both before and after that call.
        /// </summary>
        public async Task<List<TripDTO>> ListTrips(string vehicleID, DateTime tripdate, CancellationToken token)
        {
            var tripNumbers = new List<TripDTO>();

            if (token.IsCancellationRequested)
            {
                StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                IsBusy = false;
                return null;
            }

            if (_isBusy)
                return null;

            IsBusy = true;

            if (token.IsCancellationRequested)
            {
                StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                IsBusy = false;
                return null;
            }

            try
            {
                TripList = tripNumbers;
                StatusMessage = "";

                if (token.IsCancellationRequested)
                {
                    // Another button press has occurred, presumably cancel button
                    StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                    IsBusy = false;
                    return null;
                }

                // With ConfigureAwait(false), the code after this await, including the
                // StatusMessage and IsBusy updates, may run off the UI thread.
                var tripListDtoList = await solneRenAPI.ListTrips(vehicleID, tripdate).ConfigureAwait(false);
                if (token.IsCancellationRequested)
                {
                    // Another button press has occurred, presumably cancel button
                    StatusMessage = AppResources.FindTripPage_CancelTripLookup;
                    IsBusy = false;
                    return null;
                }


                // An empty result still returns an empty, non-null list, which lets the caller
                // offer to create a trip.
                if (tripListDtoList.Count == 0)
                {
                    StatusMessage = string.Format(AppResources.FindTripPage_NoTripsFoundFormat, vehicleID, tripdate);
                }
                return tripListDtoList.Select(t=>t.trip).ToList();
            }
            catch (Exception ex)
            {
                StatusMessage = ex.Message;
                return null;
            }
            finally
            {
                // Clears the busy flag on every path that reaches the try block.
                IsBusy = false;
            }


        }
        #endregion

        /// <summary>
        /// Releases nothing.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
