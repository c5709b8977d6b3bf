/*
 * Drives a map page that finds fuel and other points of interest around the device, around a stop
 * passed in by navigation, or along the next undelivered orders. Commands open action sheets to
 * pick the radius and search mode, and a third command builds a search request, calls the remote
 * API and replaces the bound pin list with the user's own pin, any stop pins and the result pins.
 * A map pin tap, received through the event aggregator, can turn a result into a new activity
 * saved to the local database and then opens that activity. The mode set during initialization
 * decides whether a search starts by itself on arrival.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Events;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Interfaces;
using obbeRa.Services.Interfaces;
using MvvmHelpers;
using Prism.Events;
using Prism.Navigation;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.ViewModels
{
    public class PointOfInterestSearchPageViewModel : ViewModelBase
    {
        public PointOfInterestSearchPageViewModel(INavigationService navigationService,
            ISolneRenAPI solneRenApi,
            IUserPrompts userPrompts,
            IUserDialogs userDialogs,
            IEventAggregator eventAggregator,
            IGpsManager gpsManager,
            IDeliveryDb database)
        {
            this.navigationService = navigationService;
            this.solneRenApi = solneRenApi;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.eventAggregator = eventAggregator;
            this.gpsManager = gpsManager;
            this.database = database;

            this.SearchButtonPressedCommand = new Prism.Commands.DelegateCommand(async () => await this.SearchForPois());
            this.SearchTypeCommand = new Prism.Commands.DelegateCommand(async () => await this.SetSearchType());
            this.SearchRadiusCommand = new Prism.Commands.DelegateCommand(async () => await this.SetSearchRadius());

            // Kept so Dispose can remove this handler. On confirmation the tapped pin becomes a
            // thirty-minute "Fuel Stop" activity on the current trip, starting now. It is saved
            // locally, announced to other subscribers and then opened in place of this page.
            this.pinClickedToken = this.eventAggregator
                .GetEvent<MapPinClickedEvent>()
                .Subscribe(async (pin) =>
                {
                    if (await this.userDialogs.ConfirmAsync(Resources.AppResources.POISearchPage_AddStopConfirmText,
                        Resources.AppResources.POISearchPage_AddStopConfirmTitle,
                        Resources.AppResources.Global_Yes,
                        Resources.AppResources.Global_No))
                    {
                        var trip = this.database.GetTrip();

                        // Pins of another type give null here, so the address, city, state and zip
                        // of the activity stay null rather than failing.
                        var tappedPin = pin as PoiSearchPin;

                        var newActivity = new Models.DataModel.Activity
                        {
                            TripRefId = trip.TripRefId,
                            ActivityID = pin.Title,
                            ActivityRefId = Guid.NewGuid(),
                            Latitude = pin.Location.Latitude,
                            Longitude = pin.Location.Longitude,
                            EtaUTC = DateTime.UtcNow,
                            EtdUTC = DateTime.UtcNow.AddMinutes(30),
                            Description = pin.Description,
                            ActivityType = "Fuel Stop",
                            Address = tappedPin?.Address,
                            City = tappedPin?.City,
                            State = tappedPin?.State,
                            Zipcode = tappedPin?.Zip
                        };

                        this.database.SaveActivity(newActivity);

                        // Publishing after the save means any listener that reloads from the
                        // database already sees the new activity.
                        this.eventAggregator
                            .GetEvent<WorkItemSavedEvent>()
                            .Publish(newActivity);

                        var navigationParams = new NavigationParameters
                        {
                            { "activity", newActivity }
                        };

                        var navigationResult = await this.navigationService
                            .NavigateAsync("../ActivityPage", navigationParams, false, true);

                        // On failure the exception message is placed into the localized alert
                        // text.
                        if (!navigationResult.Success)
                        {
                            await this.userDialogs.AlertAsync(
                                string.Format(Resources.AppResources.POISearchPage_ActivityNavigationErrorAlertText,
                                navigationResult.Exception.Message),
                                Resources.AppResources.Global_NavigationErrorTitle);
                        }
                    }
                });

            // Metric regions start at the metric minimum radius value, while the label keeps its
            // initial text.
            if (RegionInfo.CurrentRegion.IsMetric) this._radius = 6;

            this.MapStopList = new ObservableRangeCollection<PoiSearchPin>();
        }

        /// <summary>
        /// Null unless navigation supplied a "centeredOn" placemark, and the stop-location search
        /// reads its Location without a null check.
        /// </summary>
        private Placemark aroundPosition = null;
        /// <summary>
        /// Radius sent in the search request. RadiusText keeps it in step with the label the user
        /// picked.
        /// </summary>
        private int _radius = 5;
        private string _radiusText = "5 miles";
        private enum PoiSearchModes { MyLocation, StopLocation, OnRoute }
        /// <summary>
        /// Stop-location mode is reached only through InitializeAsync. The search-type sheet offers
        /// only the other two modes.
        /// </summary>
        private PoiSearchModes _searchMode;
        private string _searchTypeText = Resources.AppResources.POISearchPage_MyLocation;
        private SubscriptionToken pinClickedToken;
        private readonly INavigationService navigationService;
        private readonly ISolneRenAPI solneRenApi;
        private readonly IUserDialogs userDialogs;
        private readonly IEventAggregator eventAggregator;
        private readonly IGpsManager gpsManager;
        private readonly IDeliveryDb database;
        private ObservableRangeCollection<PoiSearchPin> _mapStopList;

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The backing fields are set directly, so the SearchTypeText setter does not run and
            // cannot switch the mode away from StopLocation. That is why the change notifications
            // are raised by hand.
            if (parameters.TryGetValue<Placemark>("centeredOn", out this.aroundPosition))
            {
                this._searchMode = PoiSearchModes.StopLocation;
                this._searchTypeText = aroundPosition.FeatureName;

                this.RaisePropertyChanged(nameof(SearchTypeText));
                this.RaisePropertyChanged(nameof(RadiusText));
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Searches at once when the page was opened around a stop, so the user sees results
            // without pressing search.
            if (this._searchMode == PoiSearchModes.StopLocation && this.aroundPosition != null)
            {
                this.SearchButtonPressedCommand.Execute(null);
            }
        }

        public System.Windows.Input.ICommand SearchButtonPressedCommand { get; private set; }
        public System.Windows.Input.ICommand SearchTypeCommand { get; private set; }
        public System.Windows.Input.ICommand SearchRadiusCommand { get; private set; }

        public string RadiusText
        {
            get => this._radiusText;
            // The callback maps the chosen label to the numeric radius. Metric labels map to their
            // rounded mile equivalents: 10 km is about 6.2 miles and becomes 6, 25 km becomes 15,
            // and 50 km becomes 30. So _radius stays in one unit across regions. Text matching no
            // case leaves the previous radius.
            set => this.SetProperty(ref this._radiusText, value, () =>
            {
                switch (this._radiusText)
                {
                    case "5 miles":
                        this._radius = 5;
                        break;
                    case "10 miles":
                        this._radius = 10;
                        break;
                    case "25 miles":
                        this._radius = 25;
                        break;
                    case "10km":
                        this._radius = 6;
                        break;
                    case "25km":
                        this._radius = 15;
                        break;
                    case "50km":
                        this._radius = 30;
                        break;
                }
            },
            nameof(this.RadiusText));
        }

        public string SearchTypeText
        {
            get => this._searchTypeText;
            // Only the two localized labels change the mode. Any other text, such as a stop's
            // feature name, leaves the current mode as it is.
            set => this.SetProperty(ref this._searchTypeText, value, () =>
            {
                if (this._searchTypeText == Resources.AppResources.POISearchPage_MyLocation)
                {
                    this._searchMode = PoiSearchModes.MyLocation;
                }
                else if (this._searchTypeText == Resources.AppResources.POISearchPage_MyRoute)
                {
                    this._searchMode = PoiSearchModes.OnRoute;
                }
            },
            nameof(this.SearchTypeText));
        }

        public ObservableRangeCollection<PoiSearchPin> MapStopList
        {
            get => this._mapStopList;
            set => this.SetProperty(ref this._mapStopList, value);
        }

        /// <summary>
        /// The offered labels must match the cases in the RadiusText setter exactly, or a choice
        /// would change the label without changing the radius.
        /// </summary>
        private async Task SetSearchRadius()
        {
            var availableRadii = new List<string>
            {
                "5 miles",
                "10 miles",
                "25 miles"
            };

            if (RegionInfo.CurrentRegion.IsMetric)
            {
                availableRadii = new List<string>
                {
                    "10km",
                    "25km",
                    "50km"
                };
            }

            var searchRadiusText = await this.userDialogs.ActionSheetAsync(
                Resources.AppResources.POISearchPage_SearchRadiusActionSheetTitle,
                Resources.AppResources.Global_Cancel,
                null,
                null,
                availableRadii.ToArray());

            // The action sheet returns the cancel button's text when dismissed, so comparing
            // against it keeps the current radius.
            if(searchRadiusText == Resources.AppResources.Global_Cancel)
            {
                return;
            }

            this.RadiusText = searchRadiusText;
        }

        private async Task SetSearchType()
        {
            var searchTypeText = await this.userDialogs.ActionSheetAsync(
                Resources.AppResources.POISearchPage_SearchTypeActionSheetTitle,
                Resources.AppResources.Global_Cancel,
                null,
                null,
                new[] { Resources.AppResources.POISearchPage_MyLocation, Resources.AppResources.POISearchPage_MyRoute });

            if (searchTypeText == Resources.AppResources.Global_Cancel)
            {
                return;
            }

            this.SearchTypeText = searchTypeText;
        }

        /// <summary>
        /// Pins are collected in a local list and assigned at the end in one step, so the bound map
        /// is replaced once and earlier results stay shown if the search fails.
        /// </summary>
        private async Task SearchForPois()
        {
            var searchRequest = new PointOfInterestSearchDTO
            {
                radius = this._radius
            };

            var newPins = new List<PoiSearchPin>();

            var myPin = App.IocContainer.Resolve<PoiSearchPin>();
            myPin.Description = myPin.Title = Resources.AppResources.POISearchPage_MyLocation;

            // One last-known fix serves three jobs: the user's pin, the starting point for
            // my-location searches and the reference for every result's distance.
            var myLocation = this.gpsManager.GetLastKnownLocation();

            myPin.Location = new Position(myLocation.Latitude, myLocation.Longitude);
            myPin.PinType = PinType.SavedPin;
            myPin.PinColor = Xamarin.Forms.Color.FromHex("48cae4");

            newPins.Add(myPin);

            switch (this._searchMode)
            {
                case PoiSearchModes.MyLocation:
                    searchRequest.startingPoints.Add(new PositionDTO
                    {
                        Latitude = myLocation.Latitude,
                        Longitude = myLocation.Longitude
                    });

                    break;

                case PoiSearchModes.StopLocation:
                    searchRequest.startingPoints.Add(new PositionDTO
                    {
                        Latitude = this.aroundPosition.Location.Latitude,
                        Longitude = this.aroundPosition.Location.Longitude
                    });

                    var stopPin = App.IocContainer.Resolve<PoiSearchPin>();
                    stopPin.Title = this.aroundPosition.FeatureName;
                    stopPin.Description = this.aroundPosition.Thoroughfare;
                    stopPin.PinType = PinType.Place;
                    stopPin.PinColor = App.EvvemexRed;
                    stopPin.Location = new Position(this.aroundPosition.Location.Latitude, this.aroundPosition.Location.Longitude);

                    newPins.Add(stopPin);

                    break;

                // Uses at most three undelivered orders that have both coordinates, ordered by
                // earliest ETA. With five such orders due at 9, 10, 11, 12 and 13, the three due
                // at 9, 10 and 11 become starting points and red stop pins.
                case PoiSearchModes.OnRoute:
                    var orders = this.database.GetOrders();

                    var incompleteOrdersWithLocations = orders
                        .Where(o => o.Status == Models.DataModel.OrderStatuses.NotDelivered && o.CustomerLatitude.HasValue && o.CustomerLongitude.HasValue)
                        .OrderBy(o => o.Eta)
                        .Take(3)
                        .ToList();

                    // With no usable orders, the user is told so and the search falls back to the
                    // current position. The ForEach below then adds nothing.
                    if (!incompleteOrdersWithLocations.Any())
                    {
                        await this.userDialogs.AlertAsync(
                            Resources.AppResources.POISearchPage_NoStopsOnRouteAlertText,
                            Resources.AppResources.Global_Alert);

                        searchRequest.startingPoints.Add(new PositionDTO
                        {
                            Latitude = myLocation.Latitude,
                            Longitude = myLocation.Longitude
                        });
                    }

                    incompleteOrdersWithLocations.ForEach(o =>
                    {
                        var nextStop = new PositionDTO
                        {
                            Latitude = o.CustomerLatitude.Value,
                            Longitude = o.CustomerLongitude.Value
                        };

                        searchRequest.startingPoints.Add(nextStop);

                        var stopPin = App.IocContainer.Resolve<PoiSearchPin>();
                        stopPin.Title = o.CustName;
                        stopPin.Description = o.Addr1;
                        stopPin.PinType = PinType.Place;
                        stopPin.PinColor = App.EvvemexRed;

                        stopPin.Location = new Position(o.CustomerLatitude.Value, o.CustomerLongitude.Value);

                        newPins.Add(stopPin);
                    });

                    break;
            }

            // The loading dialog is shown only around the API call. Each exit path below hides or
            // disposes it.
            var progressDialog = this.userDialogs.Loading(Resources.AppResources.POISearchPage_FindingFuelingStationsLoadingText + "...");

            try
            {
                var results = await this.solneRenApi.SearchPointsOfInterest(searchRequest);

                // Distances are shown in the same unit system as the radius labels for the current
                // region.
                var distanceUnit = DistanceUnits.Miles;
                var distanceUnitString = "miles";
                if (RegionInfo.CurrentRegion.IsMetric)
                {
                    distanceUnit = DistanceUnits.Kilometers;
                    distanceUnitString = "km";
                }

                results.results.ForEach(r =>
                {
                    var pin = App.IocContainer.Resolve<PoiSearchPin>();
                    pin.Description = r.address;
                    pin.Location = new Position(r.Latitude, r.Longitude);
                    // Distance is measured from the user's position, not from the search starting
                    // point. In stop or route mode, a result near a distant stop can therefore
                    // show a large value.
                    pin.Distance = new Location(r.Latitude, r.Longitude)
                        .CalculateDistance(new Location(myLocation.Latitude, myLocation.Longitude), distanceUnit);

                    // One decimal place with no space before the unit. For example, a distance of
                    // 3.456 miles gives a name followed by "(3.5miles)".
                    pin.Title = $"{r.name} ({pin.Distance:F1}{distanceUnitString})";
                    pin.PinType = PinType.SearchResult;
                    // Results the API marks as preferred get a distinct green pin. All other
                    // results use the app's blue.
                    pin.PinColor = r.preferred ? Color.FromHex("9ee9a5") : App.EvvemexBlue;
                    pin.Address = r.address;
                    pin.City = r.city;
                    pin.State = r.state;
                    pin.Zip = r.zip;

                    newPins.Add(pin);
                });
            }
            catch (NotSupportedException ex)
            {
                progressDialog.Hide();

                await this.userDialogs.AlertAsync(String.Format(
                    Resources.AppResources.POISearchPage_NotSupportedAlertText,
                    ex.Message),
                    Resources.AppResources.Global_Error);
                return;
            }
            catch (Exception)
            {
                progressDialog.Hide();

                await this.userDialogs.AlertAsync(
                    Resources.AppResources.POISearchPage_PoiSearchErrorAlertText,
                    Resources.AppResources.Global_Error);
                return;
            }
            finally
            {
                // Runs after either catch has already hidden the dialog, and also on success, so
                // the loading indicator is always released.
                progressDialog.Dispose();
            }

            if (!newPins.Any())
            {
                await this.userDialogs.AlertAsync(String.Format(
                    Resources.AppResources.POISearchPage_NoStopsFoundAlertText,
                    this.RadiusText,
                    this.SearchTypeText),
                    Resources.AppResources.Global_Error);
                return;
            }

            // A new collection instance, rather than edits to the old one, raises a single
            // property change for the whole map.
            this.MapStopList = new ObservableRangeCollection<PoiSearchPin>(newPins);
        }

        /// <summary>
        /// Removes the pin-tap handler so taps on other map pages no longer create activities
        /// through this view model.
        /// </summary>
        public override void Dispose()
        {
            this.eventAggregator
                .GetEvent<MapPinClickedEvent>()
                .Unsubscribe(pinClickedToken);
        }
    }
}
