/*
 * Runs the order search screen. It fetches orders from the API, optionally near the device's GPS
 * position, and wraps each order in a view model resolved from the Unity container. The full set
 * is kept in _all, and Orders exposes the copy that matches the text filter. An order can be
 * chosen from the list or from a map pin. After a confirmation prompt, choosing one navigates back
 * and passes it along. The pin subscription made in the constructor is released in Dispose.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using obbeRa.Resources;
using Unity;
using Unity.Resolution;
using obbeRa.Helpers;
using System.Collections.Generic;
using Acr.UserDialogs;
using SkiaSharp;
using Xamarin.CommunityToolkit.Helpers;

namespace obbeRa.ViewModels
{
    public class OrderSearchPageViewModel : ViewModelBase
    {
        /// <summary>
        /// This one instance is cleared and refilled by each search. When the filter is empty,
        /// Orders points at this same collection.
        /// </summary>
        private ObservableCollection<OrderSearchResultViewModel> _all;
        /// <summary>
        /// The token is kept so that Dispose can unsubscribe this instance's handler.
        /// </summary>
        private SubscriptionToken pinClickedToken;
        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IUserDialogs userDialogs;
        private readonly ISolneRenAPI solneRenAPI;
        private readonly IGpsManager gpsManager;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings appSettings;

        public OrderSearchPageViewModel(
                INavigationService navigationService,
                IEventAggregator eventAggregator,
                IUserPrompts userPrompts,
                IUserDialogs userDialogs,
                ISolneRenAPI solneRenAPI,
                IGpsManager gpsManager,
                IInstrumentation instrumentation,
                IAppSettings appSettings) : base()
        {

            this.appSettings = appSettings;
            this.instrumentation = instrumentation;
            this.gpsManager = gpsManager;
            this.solneRenAPI = solneRenAPI;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;

            _all = new ObservableCollection<OrderSearchResultViewModel>();

            ShowOnMapCommand = new DelegateCommand(() => { ShowOnMap = !ShowOnMap; });

            // The flag is flipped before searching, so each press switches between a
            // location-based search and a search without location.
            GeoSearchCommand = new DelegateCommand(async () =>
            {
                SearchNearby = !SearchNearby;
                await PerformSearch();
            });

            SearchButtonPressedCommand = new DelegateCommand(async () => { await PerformSearch(); });

            // Objects of any other type are ignored. If the user declines the prompt, the page
            // stays open.
            ListItemSelectedCommand = new DelegateCommand<object>(async (obj) =>
            {
                if (obj is OrderSearchResultViewModel item)
                    if (await userPrompts.ConfirmAsync(String.Format(AppResources.OrderSearchPage_AddOrderConfirmText, item.OrderNumber, item.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                        await SelectOrder(item);
            });

            // Pins publish themselves through MapPinClickedEvent. Only order results pass the type
            // check, so pins of other types, such as customer results, do nothing here.
            pinClickedToken = this.eventAggregator.GetEvent<Events.MapPinClickedEvent>().Subscribe(async(obj) =>
            {
                if (obj is OrderSearchResultViewModel item)
                    if (await userPrompts.ConfirmAsync(String.Format(AppResources.OrderSearchPage_AddOrderConfirmText, item.OrderNumber, item.Name), AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
                        await SelectOrder(item);
            });
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            ShowOnMap = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A search runs on every navigation to this page, including a return to it.
            SearchButtonPressedCommand.Execute(null);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        public ICommand GeoSearchCommand { get; private set; }
        public ICommand ShowOnMapCommand { get; private set; }
        public ICommand SearchButtonPressedCommand { get; private set; }

        public DelegateCommand<object> ListItemSelectedCommand { get; private set; }

        private string _filter;
        public string Filter
        {
            get => _filter;
            // Prism's SetProperty runs FilterResults only when the value actually changes.
            set => SetProperty(ref _filter, value, FilterResults, nameof(Filter));
        }

        private bool _searchNearby;
        public bool SearchNearby
        {
            get => _searchNearby;
            set => SetProperty(ref _searchNearby, value, nameof(SearchNearby));
        }

        private bool _showOnMap;
        public bool ShowOnMap
        {
            get => _showOnMap;
            set => SetProperty(ref _showOnMap, value, nameof(ShowOnMap));
        }

        private ObservableCollection<OrderSearchResultViewModel> _filtered;
        public ObservableCollection<OrderSearchResultViewModel> Orders { 
            get => _filtered;
            // The result count label depends on Orders, so its change is raised whenever Orders is
            // replaced.
            set => SetProperty(ref _filtered, value, () => { RaisePropertyChanged(nameof(ResultCountString)); }, nameof(Orders));
        }

        /// <summary>
        /// A null Orders is counted as 0.
        /// </summary>
        public LocalizedString ResultCountString => new LocalizedString(() => { return String.Format(AppResources.OrderSearchPage_OrderCountString, Orders?.Count ?? 0); });

        public async Task SelectOrder(OrderSearchResultViewModel order)
        {
            // The previous page receives the chosen order under the key "order".
            await navigationService.GoBackAsync(new NavigationParameters() { { "order", order } });
        }

        /// <summary>
        /// Name, City and State match by case-insensitive prefix, while AccountNumber must equal
        /// the filter exactly and case-sensitively. For example, " spr " is trimmed to "spr" and
        /// matches City "Springfield", but "a12" does not match account "A12". A blank filter shows
        /// the whole set as the same instance, and any other filter builds a new collection.
        /// </summary>
        public void FilterResults()
        {
            if (_all != null)
            {
                if (String.IsNullOrWhiteSpace(_filter))
                {
                    Orders = _all;
                }
                else
                {
                    var filter = _filter.Trim();
                    Orders = new ObservableCollection<OrderSearchResultViewModel>(
                                    _all.Where(
                                        c =>
                                            (c.Name ?? "")
                                                .StartsWith(filter, StringComparison.OrdinalIgnoreCase) ||
                                            c.AccountNumber == filter ||
                                            (c.City ?? "")
                                                .StartsWith(filter, StringComparison.OrdinalIgnoreCase) ||
                                            (c.State ?? "")
                                                .StartsWith(filter, StringComparison.OrdinalIgnoreCase)));
                }
            }
        }

        public async Task PerformSearch()
        {
            // The dialog's cancel button runs a callback that clears the filter and reapplies it.
            using (var progress = userDialogs.Loading(
                    $"{AppResources.OrderSearchPage_SearchingLoadingText}...",
                    () => { Filter = ""; FilterResults(); },
                    AppResources.Global_Cancel,
                    true
                ))
            {
                try
                {
                    // Without SearchNearby, the API is given the position 0,0.
                    var location = new Position() { Latitude = 0, Longitude = 0 };
                    if (SearchNearby)
                        location = await gpsManager.GetLocationAsync(10000);
                    // Earlier results are replaced once the new search returns, so repeated
                    // searches do not add to them.
                    var results = await solneRenAPI.SearchForOrders(location);
                    // Clearing happens only after the API call returns, so if the GPS lookup or
                    // the search throws, the previous results stay in _all.
                    _all.Clear();
                    foreach (var order in results)
                        _all.Add(App.IocContainer.Resolve<OrderSearchResultViewModel>(new ParameterOverride("order", order)));
                }
                catch (Exception ex)
                {
                    // The user sees a generic alert, and the exception is reported with the
                    // company, user and trip context.
                    await userPrompts.AlertAsync(AppResources.OrderSearchPage_SearchErrorAlertText);
                    var ctx = BuildErrorContext();
                    instrumentation.ReportError(ex, $"ORderSearchPageViewModel.{nameof(PerformSearch)}", ctx);
                }
                // This runs after both success and failure. FilterResults is called explicitly
                // because setting Filter to "" when it is already "" does not trigger the
                // callback.
                Filter = "";
                FilterResults();
            }
        }

        protected override Dictionary<string, string> BuildErrorContext()
        {
            return new Dictionary<string, string>()
            {
                { "companyCode", appSettings.CompanyCode },
                { "userName", appSettings.UserName },
                { "tripCode", appSettings.TripCode }
            };
        }

        public override void Dispose()
        {
            // Without this call, the event aggregator would keep invoking this instance's pin
            // handler after the page is gone.
            eventAggregator.GetEvent<Events.MapPinClickedEvent>().Unsubscribe(pinClickedToken);
        }
    }
}
