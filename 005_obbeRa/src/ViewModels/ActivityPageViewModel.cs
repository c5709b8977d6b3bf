/*
 * Shows one activity and lets the driver start it, finish it with optional notes, add photos and
 * open turn-by-turn directions, while a one-second timer keeps an elapsed-time label current.
 * InitializeAsync stores the activity passed in navigation parameters, copies its planned times
 * and address into bound properties and resolves a map pin, geocoding the address when coordinates
 * are missing. OnNavigatedTo then reads that stored activity to restore whether work is not
 * started, running or done, and subscribes to WorkItemStartedEvent, which supplies the start time
 * after a successful start. Finishing hands the activity to the activity manager and, on success,
 * replaces the navigation stack with the stop list. CanNavigateAsync stops the driver from leaving
 * a running activity without finishing it.
 */
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Helpers;
using obbeRa.Locator.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Resources;
using obbeRa.Services.Interfaces.Activities;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Implementing IConfirmNavigationAsync lets Prism call CanNavigateAsync before leaving this
    /// page, which is how a running activity blocks back navigation.
    /// </summary>
    public class ActivityPageViewModel : ViewModelBase, IConfirmNavigationAsync
    {
        readonly INavigationService navigationService;

        readonly ISolneRenAPI api;
        readonly IDeliveryDb database;
        readonly IUserDialogs dialogs;
        readonly IAppSettings settings;
        readonly IEventAggregator events;
        readonly IInstrumentation instruments;
        readonly IGpsManager gpsManager;
        readonly IDeviceService deviceService;

        readonly IActivityManager activityManager;
        readonly IStatusColorGenerator colorGenerator;

        /// <summary>
        /// Assigned the same instance as instruments in the constructor; the map error paths below
        /// log through this field.
        /// </summary>
        readonly IInstrumentation instrumentation;
        readonly IPlatformSpecific platform;

        /// <summary>
        /// Set only in InitializeAsync; every handler dereferences it without a null check, so an
        /// "activity" parameter must have been supplied first.
        /// </summary>
        Activity _activity;

        /// <summary>
        /// _navigationToken lives as long as the view model and is released in Dispose, while
        /// startedToken is renewed on each OnNavigatedTo and released in OnNavigatedFrom.
        /// </summary>
        SubscriptionToken _navigationToken, startedToken;

        /// <summary>
        /// Stays null unless a "sequenceEta" parameter arrives, and when null the activity
        /// manager's CanStartStop check is skipped entirely.
        /// </summary>
        DateTime? _sequenceEta;

        public ActivityPageViewModel(INavigationService navigationService, ISolneRenAPI api, IDeliveryDb database, IUserDialogs dialogs, IAppSettings settings,
            IEventAggregator events, IInstrumentation instrumentation, IGpsManager gpsManager, IDeviceService deviceService, IActivityManager activityManager,
            IStatusColorGenerator colorGenerator, IPlatformSpecific platform)
        {
            this.navigationService = navigationService;
            this.api = api;
            this.database = database;
            this.dialogs = dialogs;
            this.settings = settings;
            this.events = events;
            this.instruments = instrumentation;
            this.instrumentation = instrumentation;
            this.gpsManager = gpsManager;
            this.deviceService = deviceService;
            this.activityManager = activityManager;
            this.colorGenerator = colorGenerator;
            this.platform = platform;

            // ObservesProperty re-queries CanStartStop whenever EndTime changes, so the button
            // disables once a finish time is recorded and re-enables if a failed finish clears it.
            StartStopCommand = new DelegateCommand(async () => await StartStopCommandHandler(), () => CanStartStop)
                .ObservesProperty(() => EndTime);
            AddPhotoCommand = new DelegateCommand(async () => await AddPhotoCommandHandler(), () => CanAddPhoto)
                .ObservesProperty(() => StartTime)
                .ObservesProperty(() => EndTime);
            LaunchMapCommand = new DelegateCommand(async () => await LaunchMapCommandHandler());

            // Route calculation finishing dismisses the loading indicator shown while a map is opened.
            _navigationToken = events.GetEvent<RouteCalculatedEvent>().Subscribe(dialogs.HideLoading);
        }



        Color _statusColor;
        public Color StatusColor
        {
            get => _statusColor;
            set => SetProperty(ref _statusColor, value);
        }

        public DelegateCommand StartStopCommand { get; private set; }
        public DelegateCommand AddPhotoCommand { get; private set; }
        public DelegateCommand LaunchMapCommand { get; protected set; }

        public string StartButtonTextString
        {
            get => startButtonTextString;
            set => SetProperty(ref startButtonTextString, value);
        }

        /// <summary>
        /// The branch is chosen from StartTime and EndTime: with neither set the activity is
        /// started, otherwise it is finished. Starting does not set StartTime here; it arrives
        /// through the WorkItemStartedEvent handler subscribed in OnNavigatedTo.
        /// </summary>
        async Task StartStopCommandHandler()
        {
            if (!StartTime.HasValue && !EndTime.HasValue)
            {
                // Attempt to start activity
                if (_sequenceEta.HasValue && !(await activityManager.CanStartStop(_activity, (DateTime)_sequenceEta)))
                {
                    // A refusal from the sequence check ends the handler with no alert raised
                    // here.
                    return;
                }
                var startResults = await activityManager.StartActivity(_activity);
                // Item1 is the success flag and Item2 the text substituted into the alert; on
                // failure the button keeps its start caption.
                if (!startResults.Item1)
                {
                    await dialogs.AlertAsync(string.Format(AppResources.ActivityPage_ActivityStartAlertText.UnescapeFormattingCharacters(), startResults.Item2));
                }
                else
                {
                    StartButtonTextString = AppResources.Global_Complete;
                }
            }
            else 
            {
                // Attempt to finish activity
                stopTimer = true;
                // EndTime and RtdUTC are set before the notes prompt and before FinishActivity. If
                // the finish call fails, they are cleared again and the timer restarts, so the
                // button can retry.
                EndTime = DateTime.UtcNow;

                // Copied onto the activity so FinishActivity receives it and the success path can
                // pass it on as the completion time.
                _activity.RtdUTC = EndTime;

                //Set notes
                var result = await dialogs.PromptAsync(AppResources.ActivityPage_EnterCommentsPromptText, 
                    AppResources.Global_EnterCommentsPromptTitle, 
                    AppResources.Global_EnterCommentsAddCommentButtonText, 
                    AppResources.Global_EnterCommentsNoCommentButtonText, 
                    AppResources.Global_EnterCommentsPlaceholderText + "...");
                // Cancelling the prompt leaves any existing DriverNotes untouched.
                if (result.Ok)
                {
                    _activity.DriverNotes = result.Text;
                }

                var finishResults = await activityManager.FinishActivity(_activity);
                if (finishResults.Item1)
                {
                    // The navigation runs as a queued main-thread callback, so this handler
                    // returns before the stop list has been shown and navigation errors are
                    // alerted from inside that callback.
                    deviceService.BeginInvokeOnMainThread(async () => {

                        // The finish time is sent in local time, e.g. an RtdUTC of 14:30Z on a
                        // device at UTC+2 arrives as 16:30.
                        NavigationParameters param = new NavigationParameters()
                        {
                            { "activity_complete", _activity.RtdUTC.Value.ToLocalTime() }
                        };

                        // The path starts with "/", so Prism rebuilds the stack and this page is
                        // not left behind to return to.
                        var result = await navigationService.NavigateAsync("/NavigationPage/MainPage/StopListPage", param);

                        if (!result.Success)
                        {
                            await dialogs.AlertAsync(string.Format(AppResources.ActivityPage_StopListNavigationErrorMessage, result.Exception.Message).UnescapeFormattingCharacters(), AppResources.Global_NavigationErrorTitle);
                        }

                    });
                }
                else
                {
                    await dialogs.AlertAsync(string.Format(AppResources.ActivityPage_ActivityFinishAlertText, finishResults.Item2).UnescapeFormattingCharacters());
                    EndTime = null;
                    _activity.RtdUTC = null;
                    stopTimer = false;
                    // A fresh timer is needed because OnTimerTick returned false once stopTimer
                    // was set, which ended the previous repeating timer.
                    deviceService.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);
                }
            }

        }

        /// <summary>
        /// The "mode" value "takePicture" is what CanNavigateAsync looks for to let the photo page
        /// open while the activity is still running.
        /// </summary>
        async Task AddPhotoCommandHandler()
        {
            var param = new NavigationParameters()
            {
                { "refId", _activity.ActivityRefId },
                { "type", Photo.PARENT_TYPE_ACTIVITY },
                { "id", _activity.ActivityID },
                { "mode", "takePicture" }
            };
            await navigationService.NavigateAsync("PhotoPage", param, useModalNavigation:false);
        }


        async Task LaunchMapCommandHandler()
        {
             // Nothing happens when the activity has no full address, even if it carries
             // coordinates.
             if (!string.IsNullOrEmpty(_activity.GetFullAddress()))
             {
                var destination = _activity.DestinationForNavigation;

                if (useTruckRouting)
                {
                    var trip = database.GetTrip();

                    NavigationParameters p = new NavigationParameters
                    {
                        { "destination", _activity.DestinationForNavigation }
                    };
                    // The routing profile may be null; it is added to the parameters only when
                    // present but is passed to the URL builder either way.
                    var truck = trip.RoutingProfile;
                    if (truck is not null)
                    {
                        p.Add("truck", truck);
                    }

                    string url = MapHelper.BuildTbtNavigationUrl(_activity.DestinationForNavigation, truck, database, settings);

                    try
                    {
                        platform.OpenCustomUrl(url);
                    }
                    catch (Exception mapsEx)
                    {
                        _ = mapsEx;

                        // Any exception from opening the custom URL is logged as the navigation
                        // app being absent, and the driver falls back to the platform maps app.
                        instrumentation.Error("Commercial TBT navigation app not installed", category: "NAVIGATION", parentRefId: _activity.ActivityRefId, parentType: "Activity");

                        await OpenViaMapsApp(destination);
                    }

                }
                else
                {
                    await OpenViaMapsApp(destination);
                }
             }                
        }

        /// <summary>
        /// Stored coordinates are preferred, labelled with the activity description; otherwise the
        /// placemark is used. Errors are reported rather than rethrown, so the map command never
        /// faults, and the report names LaunchMapCommandHandler as the source.
        /// </summary>
        async Task OpenViaMapsApp(Placemark destination)
        {

            try
            {
                if (_activity.Latitude.HasValue && _activity.Longitude.HasValue)
                {
                    // Use the provided coordinates if available
                    await LocationExtensions.OpenMapsAsync(new Location(_activity.Latitude.Value, _activity.Longitude.Value), new MapLaunchOptions
                    {
                        NavigationMode = Xamarin.Essentials.NavigationMode.Driving,
                        Name = _activity.Description
                    });
                }
                else
                {
                    // Fallback to address if no lat/lng provided
                    await PlacemarkExtensions.OpenMapsAsync(destination, new MapLaunchOptions
                    {
                        NavigationMode = Xamarin.Essentials.NavigationMode.Driving
                    });
                }
            }
            catch(Exception err)
            {
                var context = BuildErrorContext();

                instrumentation.ReportError(err, $"{nameof(ActivityPageViewModel)}.{nameof(LaunchMapCommandHandler)}", context, parentRefId: _activity.ActivityRefId, parentType: "Activity");
            }
        }
       
        /// <summary>
        /// Elapsed time is local now minus the local StartTime, e.g. a 10:00:00 start ticked at
        /// 10:05:30 gives 0:05:30. Returning false stops the repeating timer, so setting stopTimer
        /// ends it on the next tick; StartTime must be set before any timer starts.
        /// </summary>
        bool OnTimerTick()
        {
            Duration = DateTime.Now - StartTime.Value;

            return !stopTimer;
        }

        public bool CanAddPhoto => StartTime.HasValue && !EndTime.HasValue;

        public bool CanStartStop => !EndTime.HasValue;


        public override void OnNavigatedFrom(INavigationParameters parameters)
        {            
            events.GetEvent<WorkItemStartedEvent>().Unsubscribe(startedToken);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Each start arrives here with the recorded arrival time, which becomes the local
            // StartTime before the one-second timer is started.
            startedToken = events.GetEvent<WorkItemStartedEvent>().Subscribe(args =>
            {
                StartTime = args.RtaUtc.ToLocalTime();
                stopTimer = false;
                deviceService.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);
            });

            // Restoring from the activity's RTA and RTD yields three states: both set gives a
            // fixed duration, start only gives a running timer with the Complete caption, and
            // neither leaves the not-started text.
            if (_activity.RtaUTC.HasValue)
            {
                StartTime = _activity.RtaUTC.Value.ToLocalTime();
            }
            else
            {
                StartTime = null;
            }

            EndTime = _activity.RtdUTC?.ToLocalTime();
            // Set before Duration, because the Duration setter rewrites this text only for a
            // non-zero value, so an unstarted activity keeps this text.
            TimeElapsedString = AppResources.Global_NotStartedYet;
            StartButtonTextString = AppResources.ActivityPage_StartActivityButtonText;

            if (StartTime.HasValue && EndTime.HasValue)
            {
                // For example an RTA of 09:00 and RTD of 09:45 gives 0:45:00, shown as the elapsed
                // text.
                Duration = EndTime.Value - StartTime.Value;
            }
            else if (StartTime.HasValue && !EndTime.HasValue)
            {
                StartButtonTextString = AppResources.Global_Complete;

                Duration = DateTime.Now - StartTime.Value;
                stopTimer = false;
                deviceService.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);
            }

            StatusColor = colorGenerator.GetStatusColorForActivity(_activity);
        }

        /// <summary>
        /// A null latitude or longitude is replaced by 0 before the IsEmpty check. Without a usable
        /// position the address is geocoded up to two times: an exception is swallowed and retried,
        /// while the first call that returns, even with no results, ends the loop. If both attempts
        /// throw, MapPinList stays as it was.
        /// </summary>
        protected async Task InitMapPins()
        {
            if (!new Position(_activity.Latitude ?? 0, _activity.Longitude ?? 0).IsEmpty())
            {
                MapPinList = new ObservableCollection<ActivityMapViewModel>()
                {
                    new ActivityMapViewModel(_activity)
                };
            }
            else
            {
                Geocoder geoCoder = new Geocoder();
                for (var i = 0; i < 2; ++i)
                {
                    try
                    {
                        var resultAA = (await geoCoder.GetPositionsForAddressAsync(_activity.AddressForGeocoding)).ToList();

                        if (resultAA.Count > 0)
                        {
                            MapPinList = new ObservableCollection<ActivityMapViewModel>()
                            {
                                new ActivityMapViewModel(_activity, resultAA[0])
                            };
                        }
                        break;
                    }
                    catch 
                    {
                        
                    }
                }
            }
        }

        public string StopLocationUrl
        {
            get
            {
                // The first pin's location wins; with no pin the last known GPS fix becomes both
                // the centre and the marked point.
                var pos = MapPinList?.FirstOrDefault()?.Location;
                var geo = gpsManager.GetLastKnownLocation();
                var p = pos.HasValue ? pos.Value : new Position(geo.Latitude, geo.Longitude);
                // Invariant culture keeps a dot as the decimal separator, e.g. 52.37 rather than
                // 52,37 under a comma locale, and F0 rounds sizes to whole pixels, e.g. 320.6
                // becomes 321.
                return string.Format("https://image.maps.ls.hereapi.com/mia/1.6/mapview?apikey=YOUR_HERE_API_KEY&f=0&c={0},{1}&z=14&w={2:F0}&h={3:F0}&poi={4},{5}",
                        p.Latitude.ToString(CultureInfo.InvariantCulture),
                        p.Longitude.ToString(CultureInfo.InvariantCulture),
                        ImageWidth, ImageHeight,
                        p.Latitude.ToString(CultureInfo.InvariantCulture),
                        p.Longitude.ToString(CultureInfo.InvariantCulture));
            }
        }

        double _imageWidth;
        public double ImageWidth
        {
            get => _imageWidth;
            set {
                // The URL embeds the image size, so a size change raises StopLocationUrl and the
                // bound image reloads at the new dimensions.
                SetProperty(ref _imageWidth, value, () =>
                {
                    RaisePropertyChanged(nameof(StopLocationUrl));
                });
            }
        }

        double _imageHeight;
        public double ImageHeight
        {
            get => _imageHeight;
            set
            {
                SetProperty(ref _imageHeight, value, () =>
                {
                    RaisePropertyChanged(nameof(StopLocationUrl));
                });
            }
        }


        #region Databound Properties

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Only an empty parameter set returns early; otherwise "activity" must be present.
            if (parameters?.Count == 0) return;


            if (parameters.ContainsKey("sequenceEta"))
            {
                _sequenceEta = parameters.GetValue<DateTime>("sequenceEta");
            }

            var activity = parameters["activity"] as Activity;

            _activity = activity;

            // The .Value calls require the activity to have both a planned arrival and departure
            // time.
            PlannedStartTime = _activity.GetEta().Value;
            PlannedFinishTime = _activity.GetEtd().Value;
            Description = _activity.ActivityID;

            Location = _activity.GetFullAddress();
            ActivityType = _activity.ActivityType;

            await InitMapPins();

        }
     
        public DateTime PlannedStartTime
        {
            get => plannedStartTime;
            set => SetProperty(ref plannedStartTime, value);
        }
        public DateTime PlannedFinishTime
        {
            get => plannedFinishTime;
            set => SetProperty(ref plannedFinishTime, value);
        }
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }
        public string Location
        {
            get => location;
            set => SetProperty(ref location, value);
        }
        public TimeSpan Duration
        {
            get => duration;
            set {
                // The callback runs only when the value actually changes, and zero leaves the
                // previous text in place. The h specifier shows the Hours component only, e.g.
                // 1:05:30 after an hour and five minutes, so whole days do not appear.
                SetProperty(ref duration, value, () => {
                    if (Duration != TimeSpan.Zero)
                    {
                        TimeElapsedString = string.Format("{0}: {1:h\\:mm\\:ss}",
                            AppResources.Global_Elapsed, Duration);
                    }

                });
            }
        }

        public DateTime? StartTime
        {
            get => startTime;
            set {
                // The label uses the current culture's short time pattern, and
                // StartTimeStringVisible is raised here because it is computed from startTime and
                // has no setter.
                SetProperty(ref startTime, value, () => {
                    StartTimeString = AppResources.EventLogPage_StartedAtPickerLabel + ": " + (StartTime.HasValue?StartTime.Value.ToString("t"): AppResources.Global_NotStartedYet);
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(StartTimeStringVisible)));

                });
            }
        }

        public bool StartTimeStringVisible
        {
            get => startTime != null;
        }

        public DateTime? EndTime
        {
            get => endTime;
            set { SetProperty(ref endTime, value); }
        }
        public string StartTimeString
        {
            get => startTimeString;
            set { SetProperty(ref startTimeString, value); }
        }
        public string TimeElapsedString
        {
            get => timeElapsedString;
            set { SetProperty(ref timeElapsedString, value); }
        }


        public string ActivityType
        {
            get => activityType;
            set => SetProperty(ref activityType, value);
        }

        public ObservableCollection<ActivityMapViewModel> MapPinList
        {
            get => _mapPinList;
            set => SetProperty(ref _mapPinList, value);
        }

        #endregion

        #region Private Variables

        DateTime plannedStartTime;
        DateTime plannedFinishTime;
        string description;
        string location;
        string activityType;

        TimeSpan duration;
        DateTime? startTime;
        string startTimeString;
        DateTime? endTime;
        string timeElapsedString;
        string startButtonTextString;
        bool startTimeStringVisible;

        ObservableCollection<ActivityMapViewModel> _mapPinList;

        bool useTruckRouting;
        bool stopTimer;
        #endregion

        /// <summary>
        /// Photo navigation is always allowed. While the activity is running the driver is asked to
        /// finish; confirming runs the finish path, which navigates to the stop list itself, and
        /// either answer returns false so the requested navigation is cancelled. Any other state
        /// allows navigation.
        /// </summary>
        public async Task<bool> CanNavigateAsync(INavigationParameters parameters)
        {
            if (parameters?.TryGetValue<string>("mode", out var mode) == true && mode == "takePicture")
            {
                return true;
            }

            if (StartTime.HasValue && !EndTime.HasValue)
            {
                var confirmed = await dialogs.ConfirmAsync(AppResources.ActivityPage_FinishActivityConfirmText, AppResources.Global_FinishConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                if (confirmed)
                    await StartStopCommandHandler();

                return false;
            }

            return true;
        }

        public async override Task Close()
        {
            // Passing null means the photo-mode check cannot match, so a running activity triggers
            // the finish prompt.
            if (await CanNavigateAsync(null))
            {
                await navigationService.GoBackAsync(useModalNavigation: false);
            }
        }

        public override void Dispose()
        {
            // Only the route event is released here; the WorkItemStartedEvent subscription is
            // released in OnNavigatedFrom.
            events.GetEvent<RouteCalculatedEvent>().Unsubscribe(_navigationToken);
        }
    }
}
