/*
 * Drives the trip's stop list page. InitializeAsync loads the active trip and its permission flags
 * once; after that, trip, work-item and navigation events call UpdateStopList to rebuild a
 * status-grouped list of order, load and activity stops from the local database. Selecting a stop
 * loads its database record, decides whether meters are used, and opens the matching detail page,
 * while a static flag blocks further taps until this page is shown again. Subscriptions made in
 * the constructor last until Dispose; those made in OnNavigatedTo last only until OnNavigatedFrom.
 */
using obbeRa.Components.Extensions;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Locator.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Interfaces;
using obbeRa.Models.Printing;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Views;
using MeterService.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using NavigationMode = Prism.Navigation.NavigationMode;
using Prism.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Text;
using Humanizer;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// View model for the stop list page. It owns two sets of event subscriptions with different
    /// lifetimes and rebuilds its bound collections wholesale rather than editing them in place.
    /// </summary>
    public class StopListPageViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Tokens for the event-aggregator subscriptions. pinClickedToken and serverTripUpdateToken
        /// are created in OnNavigatedTo and released in OnNavigatedFrom; the rest are created in
        /// the constructor and released in Dispose. mobileTripUpdateToken and serverTripUpdateToken
        /// both listen to TripUpdatedEvent, each filtering on a different TripUpdateSource.
        /// </summary>
        private SubscriptionToken manualOrderToken;
        private SubscriptionToken tripUpdatedToken;
        private SubscriptionToken mobileTripUpdateToken;
        private SubscriptionToken serverTripUpdateToken;
        private SubscriptionToken workItemSavedToken;
        private SubscriptionToken workItemStartedToken;
        private SubscriptionToken messageReceivedToken;
        private SubscriptionToken messageReadToken;
        private SubscriptionToken pinClickedToken;
        private SubscriptionToken poiSearchToken;
        private SubscriptionToken formsGalleryToken;
        private SubscriptionToken completedFormsToken;
        private SubscriptionToken onTheWayToken;

        /// <summary>
        /// Static, so every instance of this view model shares it. HandleStopItemSelected sets it
        /// false before opening a stop. It becomes true again in OnNavigatedTo, or when SelectStop
        /// fails or aborts, so row taps made while the next page is loading are dropped.
        /// </summary>
        private static bool isSafeToSelect = true;

        /// <summary>
        /// These permission flags stay false until InitializeAsync reads them from stored
        /// preferences; they decide which stop actions and menu entries are offered.
        /// </summary>
        private bool canAppend = false;
        private bool canReject = false;
        private bool canAddStop = false;
        private bool canAddLoad = false;
        private bool canAddStopFromOrderWell = false;
        private bool warnOnInsufficientInventory = false;
        /// <summary>
        /// Starts as Unauthorized, so a manual-mode request that arrives before InitializeAsync
        /// runs is refused with an alert; InitializeAsync replaces it with the rule for the
        /// signed-in user.
        /// </summary>
        private TriStateSettingsPreferences requireAuthForManualDelivery = obbeRa.Models.DataModel.TriStateSettingsPreferences.Unauthorized;
        /// <summary>
        /// Copied from the trip in InitializeAsync; the order claim API call and the error and
        /// instrumentation reports use it.
        /// </summary>
        private Guid _tripRefId;
        /// <summary>
        /// The active trip, loaded in InitializeAsync, which throws when there is none; later
        /// methods read its vehicle, trailer and codes without checking it again.
        /// </summary>
        private Trip trip;
        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly IEventAggregator eventAggregator;
        private readonly IAppSettings settings;
        private readonly Acr.UserDialogs.IUserDialogs userDialogs;
        private readonly IPODHelpers podHelpers;
        private readonly IPrintingHelpers printingHelpers;
        private readonly IMeterHelpers meterHelpers;
        private readonly IGpsManager gpsManager;
        private readonly IDeviceService deviceService;
        private readonly IInstrumentation instrumentation;
        private readonly IStatusColorGenerator colorGenerator;
        private readonly ISolneRenAPI solneRenAPI;
        private readonly ISyncWorker syncWorker;
        private readonly IAppLifecycle appLifecycle;
        private readonly ITwilioChatHelper chatHelper;
        private readonly IProductBlender blender;
        private readonly IBlenderUIHelper blenderUI;
        private readonly IMobileFormsHelpers mobileForms;

        #region async-bound properties
        /// <summary>
        /// RefreshCommand sets this false as soon as it starts and shows its own loading dialog for
        /// the sync instead.
        /// </summary>
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        /// <summary>
        /// True while the popup for choosing orders for a new load is shown. The Load My Truck menu
        /// entry sets it when OrderListForLoads is not empty; LoadByOrderSelectedCommand and
        /// CancelLoadCommand clear it.
        /// </summary>
        private bool _showOrderListPopup;
        public bool ShowOrderListPopup
        {
            get { return _showOrderListPopup; }
            set { SetProperty(ref _showOrderListPopup, value); }
        }

        private bool _allSelected;
        public bool AllSelected
        {
            get { return _allSelected; }
            set { SetProperty(ref _allSelected, value); }
        }

        /// <summary>
        /// Stops grouped by StopStatus. PopulateSynchronizedStopList replaces the whole collection
        /// on each rebuild, and the setter also raises ShouldShowFooter because that value is
        /// computed from this list.
        /// </summary>
        private ObservableCollection<MvvmHelpers.Grouping<StopViewModel.StopStatus, StopViewModel>> _stopList;
        public ObservableCollection<MvvmHelpers.Grouping<StopViewModel.StopStatus, StopViewModel>> StopList
        {
            get { return _stopList; }
            set { SetProperty(ref _stopList, value, () => RaisePropertyChanged(nameof(ShouldShowFooter))); }
        }

        /// <summary>
        /// Open orders wrapped with a selection flag. Each list rebuild creates new wrappers, so
        /// checked orders are not carried across refreshes.
        /// </summary>
        private ObservableCollection<SelectableData<Order>> _orderList;
        public ObservableCollection<SelectableData<Order>> OrderListForLoads
        {
            get { return _orderList; }
            set { SetProperty(ref _orderList, value); }
        }

        /// <summary>
        /// SelectStop clears this after every selection attempt so that the same row can be tapped
        /// again.
        /// </summary>
        private StopViewModel _selectedStop;
        public StopViewModel SelectedStop
        {
            get { return _selectedStop; }
            set { SetProperty(ref _selectedStop, value); }
        }

        /// <summary>
        /// The stops that have a usable map position; the Map View menu entry passes this list to
        /// the map page.
        /// </summary>
        private List<StopViewModel> _mapStopList;
        public List<StopViewModel> MapStopList
        {
            get { return _mapStopList; }
            set { SetProperty(ref _mapStopList, value); }
        }

        /// <summary>
        /// Set from settings on each arrival, set true by an incoming chat message from someone
        /// else, and cleared when the messages are read.
        /// </summary>
        private bool _messagesWaiting;
        public bool MessagesWaiting
        {
            get { return _messagesWaiting; }
            set { SetProperty(ref _messagesWaiting, value); }
        }

        private string _tripCode;
        public string TripCode
        {
            get { return _tripCode; }
            set { SetProperty(ref _tripCode, value); }
        }

        public Guid TripRefId
        {
            get { return _tripRefId; }
        }

        /// <summary>
        /// The setter also raises MapStopList, so views bound to the map list refresh when the map
        /// is toggled.
        /// </summary>
        private bool _showOnMap;
        public bool ShowOnMap
        {
            get { return _showOnMap; }
            set { SetProperty(ref _showOnMap, value, () => RaisePropertyChanged(nameof(MapStopList))); }
        }

        /// <summary>
        /// Gives true when StopList is null or has no groups and null otherwise, never false. For
        /// example, a list with one group of stops gives null.
        /// </summary>
        public bool? ShouldShowFooter =>
            StopList?.Any() != true ? (bool?)true : null;
        #endregion async-bound properties

        /// <summary>
        /// Stores the services, builds the commands, and subscribes to the events that must be
        /// handled for the whole life of the view model; Dispose releases those subscriptions. No
        /// database work happens here, because the trip is read later in InitializeAsync.
        /// </summary>
        public StopListPageViewModel(INavigationService navigationService
            , IDeliveryDb database
            , IEventAggregator eventAggregator
            , IAppSettings settings
            , IUserPrompts userPrompts
            , Acr.UserDialogs.IUserDialogs userDialogs
            , IPODHelpers podHelpers
            , IPrintingHelpers printingHelpers
            , IMeterHelpers meterHelpers
            , IGpsManager gpsManager
            , IDeviceService deviceService
            , IInstrumentation instrumentation
            , IStatusColorGenerator colorGenerator
            , ISyncWorker syncWorker
            , ISolneRenAPI solneRenAPI
            , IAppLifecycle appLifecycle
            , ITwilioChatHelper chatHelper
            , IProductBlender blender
            , IBlenderUIHelper blenderUI
            , IMobileFormsHelpers mobileForms) 
        {
            this.appLifecycle = appLifecycle;
            this.chatHelper = chatHelper;
            this.blender = blender;
            this.blenderUI = blenderUI;
            this.mobileForms = mobileForms;
            this.syncWorker = syncWorker;
            this.solneRenAPI = solneRenAPI;
            this.colorGenerator = colorGenerator;
            this.instrumentation = instrumentation;
            this.deviceService = deviceService;
            this.gpsManager = gpsManager;
            this.meterHelpers = meterHelpers;
            this.printingHelpers = printingHelpers;
            this.podHelpers = podHelpers;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.settings = settings;
            this.eventAggregator = eventAggregator;
            this.database = database;
            this.navigationService = navigationService;

            // Shows a loading dialog before selecting. HandleStopItemSelected and SelectStop hide
            // it again on their success, abort and failure paths.
            StopItemSelectedCommand = new DelegateCommand<StopViewModel>(async args =>
            {
                await userDialogs.ShowLoadingWithDelay($"{AppResources.Global_Loading}...", 250);
                await HandleStopItemSelected(args);
            });

            MenuCommand = new DelegateCommand(async () => await HandleMenuCommand());
            ReadMessagesCommand = new DelegateCommand(async () => 
                await navigationService.NavigateAsync($"{nameof(DispatcherChatPage)}", new NavigationParameters()));

            // Passes only the checked orders' data. With none checked, AddLoadToRoute creates an
            // empty load on the device instead.
            LoadByOrderSelectedCommand = new DelegateCommand(async () =>
            {
                // resolve order items to trip items and hydrate a load
                ShowOrderListPopup = false;
                await AddLoadToRoute(OrderListForLoads.Where(o => o.IsSelected).Select(d => d.Data));
            });

            // Unchecks every order through ToggleAllItemsCommand with false before closing the
            // popup, so the next opening starts with no orders chosen.
            CancelLoadCommand = new DelegateCommand(() =>
            {
                ToggleAllItemsCommand.Execute(false);
                ShowOrderListPopup = false;
            });

            // Sets every order's IsSelected to the argument. A null argument counts as true, so
            // running the command with no value selects all orders.
            ToggleAllItemsCommand = new DelegateCommand<bool?>(obj =>
            {
                foreach (var o in OrderListForLoads)
                    o.IsSelected = obj ?? true;
            });

            // Clears IsRefreshing at once and shows a blocking loading dialog while
            // syncWorker.GetTripUpdates runs. The using block disposes the dialog even if the sync
            // throws.
            RefreshCommand = new DelegateCommand(async () =>
            {
                IsRefreshing = false;

                using (userDialogs.Loading($"{AppResources.StopListPage_GettingTripUpdatesLoadingText}...", null, null, true))
                {
                    await syncWorker.GetTripUpdates();
                }
            });

            // Handles a request to open a stop in manual mode; requireAuthForManualDelivery
            // decides the outcome. Unauthorized alerts and refuses, Authorized proceeds at once,
            // and PinRequired prompts for a PIN. Only an authorized request shows the toast and
            // calls SelectStop with manualMode true, which skips the meter check.
            manualOrderToken = this.eventAggregator.GetEvent<ManualOrderEvent>().Subscribe(async obj =>
            {
                var isAuthorized = false;
                switch (requireAuthForManualDelivery)
                {
                    case TriStateSettingsPreferences.Unauthorized:
                        await userPrompts.AlertAsync(AppResources.Global_ManualModeUnauthorizedMessage, AppResources.Global_Unauthorized);
                        isAuthorized = false;
                        break;
                    case TriStateSettingsPreferences.Authorized:
                        isAuthorized = true;
                        break;
                    case TriStateSettingsPreferences.PinRequired:
                        // Cancelling the prompt leaves isAuthorized false without any alert. An
                        // empty PIN after trimming is refused before podHelpers.IsResetPINValid is
                        // called. A PIN that the check refuses hides the checking dialog before
                        // the invalid-PIN alert is shown.
                        var pinResult = await userPrompts.PromptAsync(AppResources.SettingsPage_ManualModePinPromptMessage,
                            AppResources.Global_EnterPIN,
                            AppResources.Global_ManualModePromptMessage,
                            AppResources.Global_Cancel,
                            AppResources.Global_PinNumber,
                            3);
                        if (pinResult.Ok)
                        {
                            var pin = pinResult.Text.Trim();
                            using (var checkingPin = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true))
                            {
                                if (!string.IsNullOrEmpty(pin) && await podHelpers.IsResetPINValid(pin, "manual"))
                                {
                                    isAuthorized = true;
                                }
                                else
                                {
                                    checkingPin.Hide();
                                    await userPrompts.AlertAsync(AppResources.Global_ManualModeInvalidPinMessage, AppResources.Global_InvalidPIN);
                                }
                            }
                        }
                        break;
                }

                if (isAuthorized)
                {
                    userDialogs.Toast(AppResources.Global_ManualModeEnabled, TimeSpan.FromSeconds(4));
                    await SelectStop(obj, true);
                }
            });

            // Lives as long as the view model and reacts only to updates made on the device.
            // OnNavigatedTo adds the subscription for server updates, and only while the page is
            // shown.
            mobileTripUpdateToken = this.eventAggregator.GetEvent<TripUpdatedEvent>().Subscribe(arg =>
            {
                if (arg == TripUpdateSource.FromMobile)
                {
                    userDialogs.HideLoading();
                    UpdateStopList();
                }
            });

            // Any trip lifecycle change hides an open loading dialog and rebuilds the list; the
            // payload is not read.
            tripUpdatedToken = this.eventAggregator.GetEvent<TripLifecycleEvent>().Subscribe(obj =>
            {
                userDialogs.HideLoading();
                UpdateStopList();
            });
            // Saving or starting a work item rebuilds the list so the stop moves to its new status
            // group and color. This payload and the started-event payload are both ignored.
            workItemSavedToken = this.eventAggregator.GetEvent<WorkItemSavedEvent>().Subscribe(obj =>
            {
                UpdateStopList();
            });

            workItemStartedToken = this.eventAggregator.GetEvent<WorkItemStartedEvent>().Subscribe(obj =>
            {
                UpdateStopList();
            });

            // Marshals to the main thread because MessagesWaiting is bound to the UI. A message
            // whose Author matches the signed-in user name, ignoring case, is the user's own and
            // does not raise the flag.
            messageReceivedToken = this.eventAggregator.GetEvent<ChatMessageReceivedEvent>().Subscribe(obj =>
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (obj.Author.Equals(this.settings.UserName, StringComparison.OrdinalIgnoreCase)) {
                        return;
                    }
                    MessagesWaiting = true;
                });
            });

            // Clearing the flag also goes through the main thread for the same binding reason.
            messageReadToken = this.eventAggregator.GetEvent<MessagesReadEvent>().Subscribe(() =>
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => MessagesWaiting = false);
            });

            // Builds a Placemark from the stop's coordinates, description and address, and opens
            // the point-of-interest search with it under the key centeredOn.
            poiSearchToken = this.eventAggregator.GetEvent<PoiSearchRequestedEvent>().Subscribe(async stop =>
            {
                var p = new Placemark
                {
                    Location = new Location(stop.Location.Latitude, stop.Location.Longitude),
                    FeatureName = stop.Description,
                    Thoroughfare = stop.Address
                };

                await this.navigationService.NavigateAsync(nameof(Views.PointOfInterestSearchPage), new Prism.Navigation.NavigationParameters
                {
                    {"centeredOn",p}
                }, useModalNavigation: false);
            });

            // A forms request from a stop row goes through the StopViewModel overload of
            // HandleFormsCommand, which maps the stop to its order or load.
            formsGalleryToken = this.eventAggregator.GetEvent<FormsGalleryRequestedEvent>().Subscribe(async stop =>
            {
                await HandleFormsCommand(stop);
            });

            // A completed-forms request from a row is filtered to that stop's object type and ref
            // id.
            completedFormsToken = this.eventAggregator.GetEvent<CompletedFormsRequestedEvent>().Subscribe(async stop =>
            {
                await HandleCompletedFormsCommand(stop);
            });

            // handlingOTW is checked and set before the first await, so a second request that
            // arrives while the first one's prompts are open is dropped rather than queued. The
            // finally block clears the flag even when the handler throws.
            onTheWayToken = this.eventAggregator.GetEvent<DriverOneTheWayRequestedEvent>().Subscribe(async stop =>
            {
                // do all this in a non awaitable async handler so we don't block anything
                if (handlingOTW) return;
                handlingOTW = true;
                try
                {
                    await this.HandleDriverOnTheWayRequestedEvent(stop);
                }
                finally
                {
                    handlingOTW = false;
                }
            });
        }

        /// <summary>
        /// Must finish before the list is populated, because it loads the active trip and the
        /// permission flags that PopulateSynchronizedStopList and the menu read. A missing trip
        /// throws with the localized no-active-trip message. The inventory warning is taken for the
        /// trip's active asset, and the manual-delivery rule for the signed-in user.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            trip = database.GetTrip();
            if (trip == null)
            {
                throw new Exception(AppResources.StopListPage_NoActiveTripMessage);
            }

            canAppend = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_ORDER_APPEND_PREFERENCE_KEY, false);
            canReject = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_REJECT_ORDER_PREFERENCE_KEY, AppConstants.g_ALLOW_REJECT_ORDER_DEFAULT_VALUE);
            canAddStop = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_ORDER_PREFERENCE_KEY, AppConstants.g_ALLOW_NEW_ORDER_DEFAULT_VALUE);
            canAddLoad = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_NEW_LOAD_PREFERENCE_KEY, AppConstants.g_ALLOW_NEW_LOAD_DEFAULT_VALUE);
            canAddStopFromOrderWell = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_ADD_STOPS_FROM_ORDER_WELL_PREFERENCE_KEY, AppConstants.g_ALLOW_ADD_STOPS_FROM_ORDER_WELL_DEFAULT_VALUE);
            warnOnInsufficientInventory = podHelpers.ShouldWarnOnInsufficientInventory(trip.ActiveTripAssetRefId);
            requireAuthForManualDelivery = podHelpers.ManualDeliveryAuthIsRequired(settings.UserRefId);

            this.TripCode = trip.TripCode;
            this._tripRefId = trip.TripRefId;
        }

        /// <summary>
        /// Async void, so exceptions thrown after the first await are not returned to the caller.
        /// The parameters decide the work. A search page going back carries an added customer or a
        /// claimed order. Any other arrival carries a completion toast or trip instructions.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Re-enables stop selection on every arrival, which is what lets a user open another
            // stop after returning from one.
            isSafeToSelect = true;

            // Takes the stored waiting-messages flag from settings on each arrival rather than
            // relying only on the chat events this instance received.
            MessagesWaiting = this.settings.MessagesWaiting;
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // A customer result creates a new order through HandleStopAddedEvent. An order
                // result is claimed for this trip through the API instead.
                if (parameters.TryGetValue("customer", out CustomerSearchResultViewModel customerResult))
                {
                    await HandleStopAddedEvent(customerResult);
                }
                else if (parameters.TryGetValue("order", out OrderSearchResultViewModel orderResult))
                {
                    // The loading text names the order number, and the dialog stays up until the
                    // claim and any sync that follows have finished.
                    using (userDialogs.Loading(string.Format(AppResources.StopListPage_AddOrderLoadingMessage, orderResult.OrderNumber), null, null, true))
                    {
                        // The claimed order is pulled in only when the claim succeeds; the list is
                        // rebuilt below.
                        var apiSuccess = await solneRenAPI.ClaimOrderForTrip(_tripRefId, orderResult.OrderRefId);
                        if (apiSuccess)
                        {
                            await syncWorker.GetTripUpdates();
                        }
                    }
                }
                // Rebuilds after either back path, and also when neither parameter is present.
                UpdateStopList();
            }
            else
            {
                // Builds the list first on every arrival, before any toast or alert below.
                UpdateStopList();
                // Only the first key present is acted on, checked in this order: load_complete,
                // activity_complete, order_complete, showInstructions. Each date is formatted into
                // its localized toast.
                if (parameters.TryGetValue("load_complete", out DateTime loadDt))
                {
                    userDialogs.Toast(string.Format(AppResources.StopListPage_LoadCompletedAtToastMessage, loadDt));
                }
                else if (parameters.TryGetValue("activity_complete", out DateTime actDt))
                {
                    userDialogs.Toast(string.Format(AppResources.StopListPage_ActivityCompletedAtToastMessage, actDt));
                }
                else if (parameters.TryGetValue("order_complete", out DateTime ordDt))
                {
                    // The order toast also needs the order number. Without one no toast is shown,
                    // but the inventory check below still runs.
                    if (parameters.TryGetValue("order_number", out string ordNum))
                    {
                        userDialogs.Toast(string.Format(AppResources.StopListPage_OrderCompletedAtToastMessage, ordNum, ordDt));
                    }

                    if (this.warnOnInsufficientInventory)
                    {
                        // okay, we want to pop up an alert message if the user has a negative qty on any inventory items
                        var inventoryReport = podHelpers.GetInventoryReportContext(false);
                        // Items with a negative OverShort are the ones the route is short of.
                        var shorts = inventoryReport.Items.Where(i => i.OverShort < 0);

                        if (shorts.Any())
                        {
                            var itemShortBuilder = new StringBuilder();
                            var alertMessageBuilder = new StringBuilder();
                            foreach (InventoryReportItem _short in shorts)
                            {
                                // The shortfall as a percentage of the quantity on route, made
                                // positive: OverShort -200 against QtyOnRoute 100 gives 200. Bulk
                                // items at or under the stored variance preference are skipped, so
                                // small bulk shortfalls raise no alert, while non-bulk items are
                                // reported whatever their size.
                                var percentageOverUnder = Math.Abs((_short.OverShort / _short.QtyOnRoute)*100);
                                bool isBulk = database.IsBulkItem(_short.UOM);
                                if (isBulk && percentageOverUnder <= database.GetPreferenceValue<float>(AppConstants.g_INSUFFICIENT_PRODUCT_WARNING_VARIANCE_PREFERENCE_KEY, AppConstants.g_INSUFFICIENT_PRODUCT_WARNING_VARIANCE_DEFAULT_VALUE))
                                {
                                    continue;
                                }
                                // The orders that will be short, given the quantity on hand, are
                                // joined below as quoted, comma-separated values, for example
                                // 'A','B'.
                                var ordersImpacted = podHelpers.GetOrdersThatWillBeShort(_short.ItemRefId, _short.QtyOH);

                                var ordersList = $"'{string.Join("','", ordersImpacted)}'";

                                // alertMessageBuilder collects item, amount and unit for the
                                // driver's alert; itemShortBuilder also carries the affected
                                // orders for the event message.
                                alertMessageBuilder.AppendLine(string.Format(AppResources.StopListPage_ShortItemStringHeader, _short.ItemDescription, Math.Abs(_short.OverShort), _short.UOM));

                                itemShortBuilder.AppendLine(string.Format(AppResources.StopListPage_ShortItemStringList, _short.ItemDescription, Math.Abs(_short.OverShort), _short.UOM, ordersList));
                            }

                            // If every short item was a tolerated bulk item, both builders stay
                            // empty and no event or alert is produced.
                            if (itemShortBuilder.Length > 0)
                            {
                                string ordInfo = string.Format(AppResources.StopListPage_ShortItemAlertMessage, ordNum, alertMessageBuilder).UnescapeFormattingCharacters();
                                // The vehicle code, followed by a slash and the trailer code when
                                // there is one.
                                var vtInfo = $"{trip.VehicleCode}{(!string.IsNullOrEmpty(trip.TrailerCode) ? $"/{trip.TrailerCode}" : "")}";

                                var eventDesc = string.Format(AppResources.StopListPage_ShortItemEventMessage,
                                    settings.UserName, ordNum, trip.TripCode, vtInfo, itemShortBuilder);
                                // Records a PRODUCT_SHORT event for the trip before the alert is
                                // shown, with the current time used for both of its times.
                                podHelpers.CreateEventMessage("PRODUCT_SHORT", eventDesc, DateTime.Now, DateTime.Now, trip.TripRefId);

                                var alertMsg = string.Format(AppResources.StopListPage_ShortItemAlertMessageText, ordInfo).UnescapeFormattingCharacters();

                                await userPrompts.AlertAsync(alertMsg, AppResources.StopListPage_ShortItemAlertMessageTitle);
                            }
                        }
                    }
                }
                else if (parameters.TryGetValue("showInstructions", out bool showInstructions))
                {
                    // Opens the instructions page only when it is requested and at least one order
                    // has instructions. The page is pushed modally inside its own NavigationPage
                    // in startTrip mode.
                    if (showInstructions && database.DoAnyOrdersHaveInstructions()) {
                        await Task.Delay(250);

                        var apiResult = await navigationService.NavigateAsync($"{nameof(NavigationPage)}/{nameof(TripInstructionsPage)}", new NavigationParameters
                        {
                            { "mode", "startTrip" },
                            { "tripCode", this._tripCode }
                        }, useModalNavigation: true);

                        // A failure here is only logged, and the stop list stays usable.
                        if (!apiResult.Success)
                        {
                            instrumentation.Verbose($"could not show trip instructions page: {apiResult.Exception}");
                        }
                    }
                }
            }

            // The null checks keep a single subscription across repeated arrivals. OnNavigatedFrom
            // sets the tokens back to null, so the next arrival subscribes again.
            if (pinClickedToken == null)
            {
                // Payloads that are not a StopViewModel are ignored. A pin goes straight to
                // SelectStop without the isSafeToSelect check that row taps pass through.
                pinClickedToken = eventAggregator.GetEvent<MapPinClickedEvent>().Subscribe(async arg =>
                {
                    if (arg is StopViewModel stop)
                    {
                        await SelectStop(stop);
                    }
                });
            }

            if (serverTripUpdateToken == null)
            {
                // Trip changes the sync brings from the server rebuild the list while the page is
                // shown; the constructor's handler takes those made on the device.
                serverTripUpdateToken = eventAggregator.GetEvent<TripUpdatedEvent>().Subscribe(arg =>
                {
                    if (arg == TripUpdateSource.FromServer)
                    {
                        userDialogs.HideLoading();
                        UpdateStopList();
                    }
                });
            }
        }

        /// <summary>
        /// Drops the two subscriptions that matter only while this page is on screen, so map pin
        /// taps and server updates do not open stops or rebuild this list while another page is
        /// shown.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            eventAggregator.GetEvent<MapPinClickedEvent>().Unsubscribe(pinClickedToken);
            pinClickedToken = null;
            eventAggregator.GetEvent<TripUpdatedEvent>().Unsubscribe(serverTripUpdateToken);
            serverTripUpdateToken = null;

            base.OnNavigatedFrom(parameters);
        }

        #region commands
        /// <summary>
        /// Static, so every instance shares it; it is set only while a driver-on-the-way request is
        /// being handled.
        /// </summary>
        private static bool handlingOTW = false;

        public ICommand MenuCommand { get; private set; }
        public ICommand StopItemSelectedCommand { get; private set; }
        public ICommand ReadMessagesCommand { get; private set; }
        public ICommand LoadByOrderSelectedCommand { get; private set; }
        public ICommand CancelLoadCommand { get; private set; }
        public ICommand ToggleAllItemsCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        #endregion commands

        #region command handlers
        /// <summary>
        /// Builds the menu from fixed and conditional entries, then compares the returned text with
        /// each resource string to pick an action. The inserts run after the forms entries are
        /// appended, so positions shift: with loads and stops both allowed, the menu starts Map
        /// View, Add A Stop, Load My Truck, Find A Gas Station, View Trip Summary, View Inventory
        /// Report. Cancelling matches no entry, so nothing happens.
        /// </summary>
        private async Task HandleMenuCommand()
        {
            var menu = new List<string>(new[]
            {
                AppResources.StopListPage_Menu_MapView,
                AppResources.StopListPage_Menu_FindAGasStation,
                AppResources.StopListPage_Menu_ViewInventoryReport,
                AppResources.StopListPage_Menu_AttachPhoto,
                AppResources.StopListPage_Menu_LogEvent
            });

            if (this.mobileForms.GetOptionalFormsForObjectType(MobileFormHook.Trip).Any())
            {
                menu.Add(AppResources.StopViewModel_Menu_FormsGallery);
            }

            // The completed-forms entry appears only when the MessageQ table holds a PostForm
            // message.
            if (database.GetTable<MessageQ>().Any(m => m.MsgType == Msgs.PostForm))
            {
                menu.Add(AppResources.StopViewModel_Menu_ViewCompletedForms);
            }

            menu.Insert(2, AppResources.StopListPage_Menu_ViewTripSummary);

            if (canAddLoad)
            {
                menu.Insert(1, AppResources.StopListPage_Menu_LoadMyTruck);
            }

            if (canAddStop || canAddStopFromOrderWell)
            {
                menu.Insert(1, AppResources.StopListPage_Menu_AddAStop);
            }

            // The chat entry is always the last entry, and it is added only while the chat helper
            // reports a connection.
            if (chatHelper.IsConnected)
            {
                menu.Add(AppResources.StopListPage_Menu_ChatWithDispatch);
            }

            var selected = await userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, null, null, menu.ToArray());

            if (selected == AppResources.StopListPage_Menu_MapView)
            {
                await navigationService.NavigateAsync(nameof(StopListMapPage), new NavigationParameters
                {
                    { "stopList", MapStopList },
                    { "tripCode", _tripCode }
                }, useModalNavigation: false);
            }
            else if (selected == AppResources.StopListPage_Menu_ViewInventoryReport)
            {
                var apiResult = await navigationService.NavigateAsync(nameof(InventorySummaryPage), null, useModalNavigation: false);
                if (!apiResult.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "inventory summary", apiResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                }
            }
            else if (selected == AppResources.StopListPage_Menu_ViewTripSummary)
            {
                var apiResult = await navigationService.NavigateAsync(nameof(TripSummaryPage), null, useModalNavigation: false);
                if (!apiResult.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "trip summary", apiResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                }
            }
            else if (selected == AppResources.StopListPage_Menu_FindAGasStation)
            {
                var apiResult = await navigationService.NavigateAsync(nameof(Views.PointOfInterestSearchPage), null, useModalNavigation: false);
                if (!apiResult.Success)
                {
                    await userPrompts.AlertAsync(string.Format(AppResources.StopListPage_POISearchPageNavigationError, apiResult.Exception.Message), AppResources.Global_NavigationErrorTitle);
                }
            }
            else if (selected == AppResources.StopListPage_Menu_LoadMyTruck)
            {
                // With open orders available, the selection popup is shown and
                // LoadByOrderSelectedCommand finishes the work. With none, an empty load is
                // created at once.
                if (OrderListForLoads.Any())
                {
                    ShowOrderListPopup = true;
                }
                else
                {
                    await AddLoadToRoute(new List<Order>());
                }
            }
            else if (selected == AppResources.StopListPage_Menu_AddAStop)
            {
                await AddStopToRoute();
            }
            else if (selected == AppResources.StopListPage_Menu_AttachPhoto)
            {
                await navigationService.NavigateAsync(nameof(Views.PhotoPage), new NavigationParameters
                {
                    { "parentRefId", TripRefId },
                    { "parentType", Photo.PARENT_TYPE_TRIP },
                    { "parentNumber", TripCode }
                }, useModalNavigation: false);
            }
            else if (selected == AppResources.StopListPage_Menu_LogEvent)
            {
                // The trip's own ref id is the object the logged event is attached to.
                await HandleEventLogEvent(new DataEventArgs<Guid>(TripRefId));
            }
            else if (selected == AppResources.StopViewModel_Menu_FormsGallery)
            {
                await HandleFormsCommand(trip);
            }
            else if (selected == AppResources.StopViewModel_Menu_ViewCompletedForms)
            {
                // With no stop given, the completed forms page receives no filter parameters.
                await HandleCompletedFormsCommand(null);
            }
            else if (selected == AppResources.StopListPage_Menu_ChatWithDispatch)
            {
                await navigationService.NavigateAsync(nameof(DispatcherChatPage), new NavigationParameters());
            }
        }

        /// <summary>
        /// Asks whether to add a note, collects it if so, then asks how many minutes out the driver
        /// is. A cancelled or blank note leaves extraText null, and a typed note is trimmed. The
        /// chosen minutes text (15, 30, 45, 60 or &gt; 60) is passed on unchanged; cancelling the
        /// minutes sheet sends nothing, even if a note was typed.
        /// </summary>
        private async Task HandleDriverOnTheWayRequestedEvent(StopViewModel stop)
        {
            var shouldSend = await userDialogs.ConfirmAsync(AppResources.StopListPage_ExtraDeliveryInfoConfirmText,
                        AppResources.Global_Confirm,
                        AppResources.Global_Yes,
                        AppResources.Global_No);

            string extraText = null;

            if (shouldSend)
            {
                var extraResult = await userDialogs.PromptAsync(AppResources.StopListPage_ExtraDeliveryPromptText,
                            AppResources.StopListPage_ExtraDeliveryInfoPromptTitle,
                            AppResources.Global_Send,
                            AppResources.Global_Cancel);

                if (extraResult.Ok && !string.IsNullOrWhiteSpace(extraResult.Text))
                {
                    extraText = extraResult.Text.Trim();
                }
            }

            var selectedTime = await userDialogs.ActionSheetAsync(AppResources.StopListPage_DriverOnTheWay_MinutesOutActionSheetTitle, AppResources.Global_Cancel, null, null, "15", "30", "45", "60", "> 60");
            
            if (!selectedTime.Equals(AppResources.Global_Cancel))
            {
                this.podHelpers.CreateDriverOnTheWayMessage(stop.RefId, extraText, selectedTime);
            }
        }

        /// <summary>
        /// With a stop, a Load stop filters by the Load hook and any other stop type by the Order
        /// hook, together with the stop's RefId.
        /// </summary>
        private async Task HandleCompletedFormsCommand(StopViewModel stop = null)
        {
            var parms = new NavigationParameters();
            if (stop != null)
            {
                parms.Add("objectType", stop.Type == StopViewModel.StopType.Load ? MobileFormHook.Load : MobileFormHook.Order);
                parms.Add("objectRefId", stop.RefId);
            }

            await this.navigationService.NavigateAsync(nameof(Views.Misc.CompletedFormsPage), parms, useModalNavigation: false);
        }

        private async Task HandleFormsCommand(Trip trip)
        {
            await HandleFormsCommand(trip, MobileFormHook.Trip);
        }

        /// <summary>
        /// Resolves the stop to its database order or load to serve as the forms context;
        /// activities and any other type return without opening anything.
        /// </summary>
        private async Task HandleFormsCommand(StopViewModel item)
        {
            MobileFormHook formObjectType;
            IFormsObjectContext context;
            switch (item.Type)
            {
                case StopViewModel.StopType.Order:
                    formObjectType = MobileFormHook.Order;
                    context = database.GetOrder(item.RefId);
                    break;
                case StopViewModel.StopType.Load:
                    formObjectType = MobileFormHook.Load;
                    context = database.GetLoad(item.RefId);
                    break;
                default:
                    return;
            }

            await HandleFormsCommand(context, formObjectType);
        }

        /// <summary>
        /// Shows a loading dialog, then picks the form on the main thread. No forms for the hook
        /// gives an alert naming the hook; one form opens directly; several are offered by name,
        /// and the first form with the chosen name opens. Cancelling, or a name that matches none,
        /// returns without showing a form.
        /// </summary>
        private async Task HandleFormsCommand(IFormsObjectContext context, MobileFormHook formObjectType)
        {
            userDialogs.ShowLoading(AppResources.Global_Working);
            await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var forms = this.mobileForms.GetOptionalFormsForObjectType(formObjectType);

                if (!forms.Any())
                {
                    userDialogs.HideLoading();
                    await userDialogs.AlertAsync(string.Format(AppResources.MobileForms_NoFormsForObjectAlertTextFormat.UnescapeFormattingCharacters(), formObjectType.ToString()),
                            AppResources.Global_Alert,
                            AppResources.Global_Ok);
                    return;
                }

                var selectedForm = forms.First();
                
                if (forms.Count > 1)
                {
                    // We have to prompt for which form
                    var menu = forms.ConvertAll(f => f.Name);
                    userDialogs.HideLoading();
                    var selectedFormName = await userDialogs.ActionSheetAsync(AppResources.MobileFormsPage_PickAFormTitleText, AppResources.Global_Cancel, null, null, menu.ToArray());
                    if (selectedFormName == AppResources.Global_Cancel)
                    {
                        // User has canceled
                        return;
                    }

                    selectedForm = forms.FirstOrDefault(f => f.Name == selectedFormName);
                    if (selectedForm == null)
                        return;
                }

                await this.mobileForms.ShowMobileForm(selectedForm, context, formObjectType, true);
            });
        }

        /// <summary>
        /// With orders, collects their products, lets the user split blendable bulk products into a
        /// base line and an added line, and has podHelpers build the load. With no orders, creates
        /// a bare load on the device. The load is then saved, the list rebuilt so it shows as a
        /// stop, and LoadPage opened for it; a null load from BuildLoadForProducts skips all three.
        /// </summary>
        private async Task AddLoadToRoute(IEnumerable<Order> orders = null)
        {
            Load load = null;

            if (orders.Any())
            {
                // get all of the items from orders
                var productsOnTrip = this.podHelpers.GetProductsOnOrders(orders);
                // ok, for any item that has a blend, we want to popup the info about blending and stuff
                List<TripItem> resolvedProductsOnTrip = new List<TripItem>();
                foreach (var prod in productsOnTrip)
                {
                    // Only bulk items are considered for blending. A bulk item with no recipe that
                    // becomes it is kept as it is.
                    if (this.database.IsBulkItem(prod.uom))
                    {
                        var blendForItem = blender.GetBlendingRecipes(b => b.BecomesItemRefId == prod.refId);
                        if (blendForItem?.Any() == false)
                        {
                            resolvedProductsOnTrip.Add(prod);
                            continue;
                        }

                        // The confirm button means splash blend and the other button means
                        // pre-blend; choosing pre-blend keeps the product unchanged.
                        var makeBlend = await userDialogs.ConfirmAsync(string.Format(AppResources.StopListPage_AddLoad_BlendConfirmText, prod.name), AppResources.StopListPage_AddLoad_BlendConfirmTitle, AppResources.StopListPage_AddLoad_SplashBlendButton, AppResources.StopListPage_AddLoad_PreBlendButton);
                        if (makeBlend)
                        {
                            var selectedProductBlend = await this.blenderUI.SelectProductBlend(blendForItem);
                            if (selectedProductBlend == null)
                            {
                                resolvedProductsOnTrip.Add(prod);
                                continue;
                            }

                            var qtyResult = await userDialogs.PromptAsync(string.Format(AppResources.StopListPage_AddLoad_EnterAmountPromptText,
                                prod.qty, prod.uom, prod.name, selectedProductBlend.FromItem.Description), AppResources.StopListPage_AddLoad_EnterAmountPromptTitle, AppResources.Global_Ok, AppResources.Global_Cancel, inputType: Acr.UserDialogs.InputType.DecimalNumber);

                            // A cancelled prompt, or text that does not parse as a double, keeps
                            // the original product line.
                            if (!qtyResult.Ok || !double.TryParse(qtyResult.Text, out var qty))
                            {
                                resolvedProductsOnTrip.Add(prod);
                            }
                            else
                            {
                                // add a code that is the base, with the qty entered
                                resolvedProductsOnTrip.Add(new TripItem
                                {
                                    refId = selectedProductBlend.FromItem.ItemRefId,
                                    productCode = selectedProductBlend.FromItem.ItemId,
                                    uom = selectedProductBlend.FromItem.Uom,
                                    name = selectedProductBlend.FromItem.Description,
                                    mult = 1,
                                    itemGroup = selectedProductBlend.FromItem.ItemGroupName,
                                    qty = qty,
                                    pcs = qty
                                });
                                // ok, user wants to blend the item
                                double quantityBlended = prod.qty - qty;
                                // The added item gets the remainder of the ordered quantity:
                                // ordering 1000 of the blend and entering 900 of the base gives a
                                // 900 base line and a 100 added line.
                                resolvedProductsOnTrip.Add(new TripItem
                                {
                                    refId = selectedProductBlend.AddItem.ItemRefId,
                                    productCode = selectedProductBlend.AddItem.ItemId,
                                    uom = selectedProductBlend.AddItem.Uom,
                                    name = selectedProductBlend.AddItem.Description,
                                    mult = 1,
                                    itemGroup = selectedProductBlend.AddItem.ItemGroupName,
                                    qty = quantityBlended,
                                    pcs = quantityBlended
                                });
                            }
                        }
                        else
                        {
                            resolvedProductsOnTrip.Add(prod);
                        }
                    }
                    else
                    {
                        resolvedProductsOnTrip.Add(prod);
                    }
                }

                load = this.podHelpers.BuildLoadForProducts(resolvedProductsOnTrip);
            }
            else
            {
                // TicketId is the local time formatted yyyyMMddHHmmss, then an underscore and the
                // vehicle code; Eta, Etd and LoadDateTime are all set to now.
                load = new Load
                {
                    TripRefId = this.trip.TripRefId,
                    LoadRefId = Guid.NewGuid(),
                    CreatedOnDevice = true,
                    TicketId = $"{DateTime.Now:yyyyMMddHHmmss}_{trip.VehicleCode}",
                    Eta = DateTime.Now,
                    Etd = DateTime.Now,
                    LoadDateTime = DateTime.Now
                };
            }

            if (load != null)
            {
                this.database.SaveLoad(load, out _);
                UpdateStopList();
                await this.navigationService.NavigateAsync(nameof(LoadPage), new NavigationParameters
                {
                    {"load",load }
                }, useModalNavigation: false);
            }
        }

        /// <summary>
        /// Offers each candidate's resulting ItemId and returns the first candidate with the chosen
        /// id, or null when the chosen text matches none of them, as when the sheet is cancelled.
        /// </summary>
        private async Task<ProductBlendViewModel> SelectProductBlend(IEnumerable<ProductBlendViewModel> possibleBlends)
        {
            var menu = possibleBlends.ToList().ConvertAll(b => b.BecomesItem.ItemId);
            var blendedProduct = await userDialogs.ActionSheetAsync(AppResources.StopListPage_AddLoad_SelectBlendPickerTitle, AppResources.Global_Cancel, null, null, menu.ToArray());
            return possibleBlends.FirstOrDefault(b => b.BecomesItem.ItemId == blendedProduct);
        }

        /// <summary>
        /// Chooses the search page from the two permissions: customer search when only adding stops
        /// is allowed, order search when only adding from the order well is allowed, and otherwise
        /// the user picks. OnNavigatedTo handles the customer or order parameter that comes back on
        /// back navigation. orderOrCustomer keeps the chosen label for the error text.
        /// </summary>
        private async Task AddStopToRoute()
        {
            string orderOrCustomer = "";
            INavigationResult apiResult = null;
            if (canAddStop && !canAddStopFromOrderWell)
            {
                orderOrCustomer = AppResources.StopListPage_AddStop_ByCustomer;
                apiResult = await navigationService.NavigateAsync($"{nameof(Views.CustomerSearchPage)}", useModalNavigation: false);
            }
            else if (!canAddStop && canAddStopFromOrderWell)
            {
                orderOrCustomer = AppResources.StopListPage_AddStop_ByOrder;
                apiResult = await navigationService.NavigateAsync($"{nameof(Views.OrderSearchPage)}", useModalNavigation: false);
            }
            else
            {
                var options = new string[]
                {
                    AppResources.StopListPage_AddStop_ByOrder,
                    AppResources.StopListPage_AddStop_ByCustomer
                };
                orderOrCustomer = await userDialogs.ActionSheetAsync(AppResources.StopListPage_AddStop_SearchTypePickerTitle, AppResources.Global_Cancel, null, null, options);
                if (orderOrCustomer == AppResources.StopListPage_AddStop_ByOrder)
                {
                    apiResult = await navigationService.NavigateAsync($"{nameof(Views.OrderSearchPage)}", useModalNavigation: false);
                }
                else if (orderOrCustomer == AppResources.StopListPage_AddStop_ByCustomer)
                {
                    apiResult = await navigationService.NavigateAsync($"{nameof(Views.CustomerSearchPage)}", useModalNavigation: false);
                }
                else
                {
                    return;
                }
            }

            // A failed or missing navigation result alerts the user and reports the error with the
            // trip's ref id and error context.
            if (apiResult?.Success != true)
            {
                await userPrompts.AlertAsync(string.Format(AppResources.StopListPage_AddStop_NavigationErrorMessage, orderOrCustomer, apiResult.Exception.Message), AppResources.Global_NavigationErrorTitle);

                instrumentation.ReportError(apiResult.Exception, $"Could not open add a stop page by {orderOrCustomer}: {apiResult.Exception.Message}", BuildErrorContext(), _tripRefId, "Trip");
            }
        }
        #endregion command handlers

        /// <summary>
        /// Every handler and command rebuilds the list through here. PopulateSynchronizedStopList
        /// is queued on the main thread instead of running on the caller's thread.
        /// </summary>
        private void UpdateStopList() {
            this.deviceService.BeginInvokeOnMainThread(PopulateSynchronizedStopList);
        }

        /// <summary>
        /// Rebuilds the whole list from the database. IsBusy stops a second rebuild from starting
        /// while one is running; a request that arrives then is dropped, not queued. Orders, loads
        /// and activities are read in separate try blocks, so a failure in one source is logged and
        /// the other stops still appear.
        /// </summary>
        private void PopulateSynchronizedStopList()
        {
            if (IsBusy)
                return;

            // Unhooks the old stops' events before they are replaced, so discarded view models no
            // longer hold handlers on this instance.
            if (StopList != null && StopList.Any())
            {
                foreach (var group in StopList)
                {
                    group.ToList().ForEach(svm =>
                    {
                        svm.LogEvent -= OnLogEvent;
                        svm.AttachPhoto -= OnAttachPhoto;
                    });
                }
            }

            IsBusy = true;

            // When the app is finishing, the rebuild stops here with IsBusy still true, so later
            // calls on this instance return at the first check.
            if (appLifecycle.IsFinishing())
                return;

            using (userDialogs.Loading($"{AppResources.StopListPage_RefreshingStopsLoadingMessage}...", null, null, true))
            {
                var stops = new List<StopViewModel>();

                try
                {
                    // Rejected orders never become stops; the remaining orders are ordered by Eta.
                    var orders = database.GetOrdersWithDetails().Where(o => !o.IsRejected).OrderBy(o => o.Eta);

                    // The load popup offers only orders that are neither rejected nor completed.
                    OrderListForLoads = new ObservableCollection<SelectableData<Order>>(orders
                        .Where(o => o.Status != OrderStatuses.Rejected && o.Status != OrderStatuses.Completed)
                        .Select(o => new SelectableData<Order> { Data = o }));

                    foreach (var order in orders)
                    {
                        // Each stop is resolved from the container so it gets its own services,
                        // and its LogEvent and AttachPhoto events are routed back to this view
                        // model.
                        var stop = App.IocContainer.Resolve<StopViewModel>();
                        stop.LogEvent += OnLogEvent;
                        stop.AttachPhoto += OnAttachPhoto;
                        stop.RefId = order.OrderRefId;
                        // Appending needs the preference, a complete order with bulk products, and
                        // a metered vehicle.
                        stop.CanAppend = canAppend && order.IsComplete && podHelpers.OrderHasBulkProducts(order.OrderDetails) && settings.IsVehicleMetered;
                        stop.CanReject = canReject && !order.IsRejected && !order.IsStarted;
                        stop.CanPrint = order.IsComplete;
                        // Manual mode is offered only for an unfinished order with bulk products
                        // on a metered vehicle, and not while global manual mode is already on.
                        stop.CanGoManual = !order.IsComplete && podHelpers.OrderHasBulkProducts(order.OrderDetails) && settings.IsVehicleMetered && !settings.GlobalManualMode;
                        stop.Description = order.CustName;
                        stop.Address = order.Addr1;
                        stop.Address2 = order.Addr2;
                        stop.City = order.City;
                        stop.State = order.State;
                        stop.ArrivalTimeInfo = order.GetStartTimeInfo(AppResources.Culture);
                        stop.DepartTimeInfo = order.GetEndTimeInfo(AppResources.Culture);
                        stop.CityStateZip = ModelFormattingUtils.FormatCityStateZip(order.City, order.State, order.Zip);
                        stop.StatusColor = colorGenerator.GetColorForStatus(order.Status);
                        stop.Type = StopViewModel.StopType.Order;
                        stop.HasBulkItems = podHelpers.OrderHasBulkProducts(order.OrderDetails);
                        stop.ID = order.OrderNumberDisplay;
                        stop.ExtraInfo = order.IsRequiredCod ? "**COD**" : "";
                        stop.SortDate = order.Eta;
                        stop.StopSubType = order.OrderType;
                        // Started maps to Started, Completed to Delivered, and any other order
                        // status to NotStarted.
                        stop.Status = order.Status switch
                        {
                            OrderStatuses.Started => StopViewModel.StopStatus.Started,
                            OrderStatuses.Completed => StopViewModel.StopStatus.Delivered,
                            _ => StopViewModel.StopStatus.NotStarted
                        };
                        // A missing coordinate is set to 0.
                        stop.Location = new Xamarin.Forms.Maps.Position(order.CustomerLatitude ?? 0, order.CustomerLongitude ?? 0);
                        stops.Add(stop);
                    }
                }
                catch (Exception ex)
                {
                    instrumentation.Error($"Could not fetch orders for trip {_tripCode}", ex, "MOBILE", _tripRefId, "Trip");
                }

                try
                {
                    // Rejected loads are skipped. Loads get no append, print or manual option, and
                    // only rejection depends on the preference.
                    foreach (var load in database.GetLoads().Where(o => !o.IsRejected))
                    {
                        var stop = App.IocContainer.Resolve<StopViewModel>();
                        stop.LogEvent += OnLogEvent;
                        stop.AttachPhoto += OnAttachPhoto;
                        stop.RefId = load.LoadRefId;
                        stop.CanAppend = false;
                        stop.CanPrint = false;
                        stop.CanReject = canReject && !load.IsRejected && !load.IsStarted;
                        stop.CanGoManual = false;

                        // The terminal record is read only when the load has a TerminalRefId, and
                        // SingleOrDefault expects at most one match.
                        Terminal terminal = null;
                        if (load.TerminalRefId.HasValue)
                        {
                            terminal = database.GetTable<Terminal>(t => t.TerminalRefId == load.TerminalRefId).SingleOrDefault();
                        }

                        // The description tries TerminalName, then TerminalId, then the terminal
                        // record's Name, and finally the NO_TERMINAL_SELECTED constant. The
                        // address fields below prefer the load's own value and fall back to the
                        // terminal record.
                        stop.Description = load.TerminalName ?? load.TerminalId ?? terminal?.Name ?? AppConstants.NO_TERMINAL_SELECTED;
                        stop.Address = load.TerminalAddress ?? terminal?.Address;
                        stop.City = load.TerminalCity ?? terminal?.City;
                        stop.State = load.TerminalState ?? terminal?.State;
                        stop.CityStateZip = ModelFormattingUtils.FormatCityStateZip(load.TerminalCity ?? terminal?.City,
                            load.TerminalState ?? terminal?.State,
                            load.TerminalZip ?? terminal?.Zip);
                        stop.Type = StopViewModel.StopType.Load;
                        stop.ArrivalTimeInfo = load.GetStartTimeInfo(AppResources.Culture);
                        stop.DepartTimeInfo = load.GetEndTimeInfo(AppResources.Culture);
                        stop.StatusColor = colorGenerator.GetColorForStatus(load.LoadStatus);
                        // A load without a TicketId shows a fixed placeholder text as its ID.
                        stop.ID = load.TicketId ?? "No Ticket Number Assigned";
                        stop.SortDate = load.Eta;
                        stop.StopSubType = stop.ItemTypeName;
                        // Started maps to Started, Loaded to Delivered, and any other load status
                        // to NotStarted.
                        stop.Status = load.LoadStatus switch
                        {
                            LoadStatuses.Started => StopViewModel.StopStatus.Started,
                            LoadStatuses.Loaded => StopViewModel.StopStatus.Delivered,
                            _ => StopViewModel.StopStatus.NotStarted
                        };
                        // Each coordinate comes from the load, then the terminal record, and is 0
                        // when neither has one.
                        stop.Location = new Xamarin.Forms.Maps.Position(load.TerminalLatitude ?? terminal?.Latitude ?? 0, load.TerminalLongitude ?? terminal?.Longitude ?? 0);
                        stops.Add(stop);
                    }
                }
                catch (Exception ex)
                {
                    instrumentation.Error($"Could not fetch loads for trip {_tripCode}", ex, "MOBILE", _tripRefId, "Trip");
                }

                try
                {
                    // Rejected activities are skipped. The activity type becomes the stop's
                    // description, and the activity's own description goes into ItemNumber.
                    foreach (var activity in database.GetTable<Activity>(a => !a.IsRejected))
                    {
                        var stop = App.IocContainer.Resolve<StopViewModel>();
                        stop.LogEvent += OnLogEvent;
                        stop.AttachPhoto += OnAttachPhoto;
                        stop.RefId = activity.ActivityRefId;
                        stop.CanAppend = false;
                        stop.CanPrint = false;
                        stop.CanGoManual = false;
                        stop.CanReject = canReject && !activity.IsRejected && !activity.IsStarted;
                        stop.Description = activity.ActivityType;
                        stop.Type = StopViewModel.StopType.Activity;
                        stop.ItemNumber = activity.Description;
                        stop.Address = activity.Address;
                        stop.City = activity.City;
                        stop.State = activity.State;
                        stop.CityStateZip = ModelFormattingUtils.FormatCityStateZip(activity.City, activity.State, activity.Zipcode);
                        stop.StatusColor = colorGenerator.GetStatusColorForActivity(activity);
                        stop.SortDate = activity.GetEta();
                        stop.ID = activity.ActivityID;
                        stop.ArrivalTimeInfo = activity.GetStartTimeInfo(AppResources.Culture);
                        stop.DepartTimeInfo = activity.GetEndTimeInfo(AppResources.Culture);
                        // Started maps to Started, Complete to Delivered, and any other activity
                        // status to NotStarted.
                        stop.Status = activity.ActivityStatus switch
                        {
                            ActivityStatuses.Started => StopViewModel.StopStatus.Started,
                            ActivityStatuses.Complete => StopViewModel.StopStatus.Delivered,
                            _ => StopViewModel.StopStatus.NotStarted
                        };
                        stop.StopSubType = stop.ItemTypeName;
                        stop.Location = new Xamarin.Forms.Maps.Position(activity.Latitude ?? 0, activity.Longitude ?? 0);
                        stops.Add(stop);
                    }
                }
                catch (Exception ex)
                {
                    instrumentation.Error($"Could not fetch activities for trip {_tripCode}", ex, "MOBILE", _tripRefId, "Trip");
                }

                // Sorting by status and then SortDate before grouping keeps both orders: the
                // groups come out in StopStatus order, and inside each group the stops run by
                // SortDate. For example, two started stops and one not-started stop give one group
                // per status, each holding its stops in date order.
                var groupedStops = stops
                    .OrderBy(s => s.Status)
                    .ThenBy(s => s.SortDate)
                    .GroupBy(s => s.Status)
                    .Select(statusGroup => new MvvmHelpers.Grouping<StopViewModel.StopStatus, StopViewModel>(statusGroup.Key, statusGroup));

                StopList = new ObservableCollection<MvvmHelpers.Grouping<StopViewModel.StopStatus, StopViewModel>>(groupedStops);
                // Registers the new collection with Xamarin.Forms so bindings may reach it from
                // other threads, with every access going through StopListSynchronizationCallback.
                // Registration applies to one collection instance, so it is repeated after each
                // rebuild.
                BindingBase.EnableCollectionSynchronization(StopList, null, StopListSynchronizationCallback);

                // Stops whose position IsEmpty reports as empty are left off the map.
                MapStopList = stops.Where(x => !x.Location.IsEmpty()).ToList();

                IsBusy = false;
            }
        }

        /// <summary>
        /// Takes a lock on the collection itself for every access, whether read or write, so
        /// concurrent accesses run one at a time; a null accessMethod is ignored.
        /// </summary>
        private void StopListSynchronizationCallback(IEnumerable collection, object context, Action accessMethod, bool writeAccess)
        {
            lock (collection)
            {
                if (accessMethod == null)
                    return;
                accessMethod();
            }
        }

        /// <summary>
        /// An async void handler for a stop's LogEvent, so exceptions thrown after the first await
        /// do not reach the stop view model that raised it.
        /// </summary>
        public async void OnLogEvent(object sender, DataEventArgs<Guid> e)
        {
            await HandleEventLogEvent(e);
        }

        /// <summary>
        /// Event logging needs EventLogType lookups; without them the user is told that recording
        /// events is disabled. The value passed is the ref id of a stop or of the trip, and it
        /// reaches the event log page as objectRefId.
        /// </summary>
        private async Task HandleEventLogEvent(DataEventArgs<Guid> e)
        {
            if (database.GetLookups("EventLogType").Any())
            {
                var apiResult = await navigationService.NavigateAsync(nameof(Views.EventLogPage), new NavigationParameters
                {
                    { "objectRefId",e.Value }
                }, useModalNavigation: false);

                if (!apiResult.Success)
                {
                    await userPrompts.AlertAsync(AppResources.StopListPage_EventLogNavigationErrorAlertText);
                    instrumentation.Verbose($"Could not open event log page: {apiResult.Exception}");
                }
            }
            else
            {
                await userPrompts.AlertAsync(AppResources.StopListPage_RecordingEventsDisabledAlertText, AppResources.Global_Alert);
            }

        }

        /// <summary>
        /// Item1 is the parent's ref id, Item2 its stop type and Item3 its number. A Load maps to
        /// the load parent type and every other stop type to the order type.
        /// </summary>
        public async void OnAttachPhoto(object sender, DataEventArgs<Tuple<Guid, StopViewModel.StopType, string>> e)
        {
            var apiResult = await navigationService.NavigateAsync(nameof(Views.PhotoPage), new NavigationParameters
                {
                    { "parentRefId",e.Value.Item1 },
                    { "parentType",e.Value.Item2 == StopViewModel.StopType.Load ? Photo.PARENT_TYPE_LOAD : Photo.PARENT_TYPE_ORDER },
                    { "parentNumber",e.Value.Item3 }
                }, useModalNavigation: false);

            if (!apiResult.Success)
            {
                await userPrompts.AlertAsync(AppResources.StopListPage_AttachPhotoDisabledAlertText);
                instrumentation.Verbose($"Could not open AttachPhoto page: {apiResult.Exception}");
            }
        }

        public async Task HandleStopItemSelected(StopViewModel arg)
        {
            // A null stop, or a selection already under way, hides the loading dialog the command
            // opened and returns.
            if (arg == null || isSafeToSelect == false)
            {
                userDialogs.HideLoading();
                return;
            }

            // throw away any other touches that may happen in the time it takes to get the next page to display
            isSafeToSelect = false;

            await SelectStop(arg);

            SelectedStop = null;
        }

        /// <summary>
        /// Opens the detail page for an order, load or activity stop. Each page receives
        /// sequenceEta, the earliest SortDate among stops not yet delivered. A failed navigation is
        /// thrown into the catch, which alerts and re-enables selection; a successful open leaves
        /// isSafeToSelect false until this page is shown again. SelectedStop is cleared in every
        /// case.
        /// </summary>
        public async Task SelectStop(StopViewModel stop, bool manualMode = false)
        {
            try
            {
                var sequenceEta = GetNextAvailableEta();

                // we're using a StopViewModel but we still need to resolve out to the actual instance of an order on Touch
                if (stop.Type == StopViewModel.StopType.Order)
                {
                    var order = database.GetOrder(stop.RefId);
                    bool useAutoMeters;
                    try
                    {
                        // Manual mode skips the meter check. ShouldUseMeters signals a Wi-Fi
                        // mismatch by throwing InvalidOperationException after it has shown its
                        // own alert, so this path only re-enables selection and hides the loading
                        // dialog.
                        useAutoMeters = (!manualMode) ? (await ShouldUseMeters(order)) : false;
                    }
                    catch (InvalidOperationException)
                    {
                        isSafeToSelect = true;
                        userDialogs.HideLoading();
                        return;
                    }

                    // Instructions are shown on arrival only when Rta is null or not after
                    // AppConstants.MIN_DATE, and the order's instructions text is not blank.
                    var etaMax = order.Rta ?? AppConstants.MIN_DATE;
                    bool showInstructions = etaMax <= AppConstants.MIN_DATE && !string.IsNullOrWhiteSpace(order.Instructions);

                    NavigationParameters parms = new NavigationParameters
                    {
                        { "order",order},
                        { "useAutoMeters",useAutoMeters},
                        { "showInstructions", showInstructions },
                        { "sequenceEta", sequenceEta }
                    };

                    var apiResult = await navigationService.NavigateAsync($"{nameof(OrderPage)}", parms, useModalNavigation: false);

                    // Rethrowing sends a failed navigation to the shared catch below.
                    if (!apiResult.Success)
                    {
                        throw apiResult.Exception;
                    }

                    // there are no cases where we'd keep using the loading dialog
                    userDialogs.HideLoading();
                }
                else if (stop.Type == StopViewModel.StopType.Load)
                {
                    var load = database.GetLoad(stop.RefId);
                    // Loads follow the same rule as orders, using their Comments as the
                    // instructions text.
                    var etaMax = load.Rta ?? AppConstants.MIN_DATE;
                    bool showInstructions = etaMax <= AppConstants.MIN_DATE && !string.IsNullOrWhiteSpace(load.Comments);
                    var apiResult = await navigationService.NavigateAsync($"{nameof(LoadPage)}", new NavigationParameters
                    {
                        { "load",load },
                        { "sequenceEta", sequenceEta },
                        { "showInstructions", showInstructions }
                    }, useModalNavigation: false);

                    if (!apiResult.Success)
                    {
                        throw apiResult.Exception;
                    }

                    userDialogs.HideLoading();
                }
                else if (stop.Type == StopViewModel.StopType.Activity)
                {
                    // Activities receive no meter or instructions parameter, only the record and
                    // sequenceEta.
                    var activity = database.GetActivity(stop.RefId);

                    var apiResult = await navigationService.NavigateAsync($"{nameof(ActivityPage)}", new NavigationParameters
                    {
                        { "activity",activity },
                        { "sequenceEta", sequenceEta }
                    }, useModalNavigation: false);

                    if (!apiResult.Success)
                    {
                        throw apiResult.Exception;
                    }

                    userDialogs.HideLoading();
                }
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                instrumentation.Verbose($"An error occurred attempting to open the selected stop: {ex}");
                await userPrompts.AlertAsync(AppResources.StopListPage_OpenStopNavigationErrorAlertText, AppResources.Global_Error);
                isSafeToSelect = true;
            }
            finally
            {
                SelectedStop = null;
            }
        }

        /// <summary>
        /// Min over nullable dates skips nulls and gives null when there are no values. So when
        /// every stop is delivered, or no open stop has a SortDate, DateTime.MinValue is returned.
        /// Open stops at 09:00 and 11:00 give 09:00.
        /// </summary>
        private DateTime GetNextAvailableEta()
        {
            var soonestComplete = (from stop in StopList.Where(arg => arg.Key != StopViewModel.StopStatus.Delivered).SelectMany(x => x)
                                   orderby stop.SortDate
                                   select stop.SortDate).Min();

            return soonestComplete ?? DateTime.MinValue;
        }

        /// <summary>
        /// Creates and opens a new order for a customer picked on the customer search. A customer
        /// on credit hold is refused unless the credit-hold preference allows it, and then the user
        /// decides whether the order is COD. The order is built through podHelpers on a worker
        /// task; if that throws and the user agrees, a local order is copied from the customer's
        /// latest stored order instead.
        /// </summary>
        private async Task HandleStopAddedEvent(CustomerSearchResultViewModel arg)
        {
            if (arg != null)
            {
                var isCod = false;
                var copyLast = false;
                var newOrder = null as Order;
                var ld = null as Acr.UserDialogs.IProgressDialog;
                var hasDigitalMeters = false;

                if (arg.CreditHold)
                {
                    if (!database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_ADD_ORDER_FOR_CREDITHOLD_PREFERENCE_KEY, AppConstants.g_ALLOW_ADD_ORDER_FOR_CREDITHOLD_DEFAULT_VALUE))
                    {
                        await userDialogs.AlertAsync(string.Format(AppResources.StopListPage_AddStop_CanAddCustomerOnCreditHoldAlertTextFormat.UnescapeFormattingCharacters(), arg.Name), AppResources.StopListPage_AddStop_CanAddCustomerOnCreditHoldAlertTitle, AppResources.Global_Ok);

                        // We want to escape out of this and do nothing else
                        return;
                    }
                    else
                    {
                        isCod = await userDialogs.ConfirmAsync(AppResources.StopListPage_AddStop_CODCOnfirmMessage, AppResources.StopListPage_AddStop_CODConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);
                    }
                }

                copyLast = await userDialogs.ConfirmAsync(AppResources.StopListPage_AddStop_CopyDetailsConfirmMessage, AppResources.StopListPage_AddStop_CopyDetailsConfirmTitle, AppResources.Global_Yes, AppResources.Global_No);

                // The loading dialog has a cancel button whose action does nothing. It is hidden
                // before any later prompt and disposed in the finally block.
                ld = userDialogs.Loading($"{AppResources.StopListPage_AddStop_CreatingOrderLoadingMessage}...", () => { }, AppResources.Global_Cancel, true);

                try
                {
                    newOrder = null;
                    hasDigitalMeters = false;

                    // The work runs through Task.Run and writes the captured newOrder and
                    // hasDigitalMeters, which the code after the await reads.
                    await Task.Run(async () =>
                        {
                            try
                            {
                                newOrder = await podHelpers.BuildNewOrder(arg.CustomerRefId, null, copyLast, isCod, !arg.IsLocal);
                                newOrder.TripRefId = trip.TripRefId; // This will ensure debtor and shipment number get created
                                newOrder.OrderType = "";
                            }
                            catch
                            {
                                // if we could not connect to service to get the customer, then say so
                                newOrder = null;
                                ld.Hide();
                                if (await userDialogs.ConfirmAsync(AppResources.StopListPage_AddStop_NewOrderNumberErrorAlertText, AppResources.Global_NotConnected, AppResources.Global_Yes, AppResources.Global_No))
                                {
                                    // The customer's most recent stored order, by Etd, supplies
                                    // the copied fields. When none is found, newOrder stays null.
                                    var lastOrdUpd = database.GetTable<Order>().OrderByDescending(o => o.Etd).FirstOrDefault(o => o.CustomerRefId == arg.CustomerRefId);

                                    if (lastOrdUpd != null)
                                    {
                                        // OrderNo is the local time formatted yyMMddHHmmss
                                        // followed by the user name, Etd is thirty minutes after
                                        // Eta, and TripRefId is taken from the copied order.
                                        newOrder = new Order
                                        {
                                            OrderRefId = Guid.NewGuid(),
                                            OrderNo = $"{DateTime.Now:yyMMddHHmmss}{settings.UserName}",
                                            Eta = DateTime.Now,
                                            Etd = DateTime.Now.AddMinutes(30),
                                            DeliveryScheduledDatetime = lastOrdUpd.DeliveryScheduledDatetime,
                                            CustomerRefId = lastOrdUpd.CustomerRefId,
                                            CustomerLatitude = lastOrdUpd.CustomerLatitude,
                                            CustomerLongitude = lastOrdUpd.CustomerLongitude,
                                            CustName = lastOrdUpd.CustName,
                                            CustAccountNo = lastOrdUpd.CustAccountNo,
                                            ParentAccountNumber = lastOrdUpd.ParentAccountNumber,
                                            CustomerEmail = lastOrdUpd.CustomerEmail,
                                            SendEmailReceipts = lastOrdUpd.SendEmailReceipts,
                                            OrderType = lastOrdUpd.OrderType,
                                            OrderDate = DateTime.Now,
                                            Instructions = lastOrdUpd.Instructions,
                                            TripRefId = lastOrdUpd.TripRefId,
                                            SalesmanName = lastOrdUpd.SalesmanName,
                                            AlternateOrderNo = lastOrdUpd.AlternateOrderNo,
                                            Addr1 = lastOrdUpd.Addr1,
                                            Addr2 = lastOrdUpd.Addr2,
                                            City = lastOrdUpd.City,
                                            State = lastOrdUpd.State,
                                            Zip = lastOrdUpd.Zip,
                                            BillName = lastOrdUpd.BillName,
                                            BillAddr1 = lastOrdUpd.BillAddr1,
                                            BillAddr2 = lastOrdUpd.BillAddr2,
                                            BillCity = lastOrdUpd.BillCity,
                                            BillState = lastOrdUpd.BillState,
                                            BillZip = lastOrdUpd.BillZip,
                                            Radius = lastOrdUpd.Radius,
                                            CreatedOnDevice = true,
                                            ShipmentNumber = lastOrdUpd.ShipmentNumber,
                                            ShipperTerminal = lastOrdUpd.ShipperTerminal,
                                            ShowPrice = lastOrdUpd.ShowPrice,
                                            GetItemPricing = lastOrdUpd.GetItemPricing,
                                            ChangeStamp = DateTime.UtcNow,
                                            IsRequiredCod = isCod
                                        };

                                        if (copyLast)
                                        {
                                            // copy the details form the last order entry we have
                                            foreach (var detail in lastOrdUpd.OrderDetails)
                                            {
                                                newOrder.OrderDetails.Add(new OrderDetail(newOrder.OrderRefId, detail, false, false));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    newOrder = null;
                                    // Declining leaves newOrder null, so nothing is opened.
                                    return;
                                }
                            }

                            // The order is saved before the meter check, so it stays stored even
                            // when that check aborts.
                            database.SaveOrder(newOrder, null);

                            try
                            {
                                hasDigitalMeters = await ShouldUseMeters(newOrder);
                            }
                            catch (InvalidOperationException)
                            {
                                isSafeToSelect = true;
                                return;
                            }
                        });

                    // Null here means the user declined to create the order offline, so nothing is
                    // opened.
                    if (newOrder == null) return;

                    ld.Hide();
                    UpdateStopList();

                    var apiResult = await navigationService.NavigateAsync($"{nameof(OrderPage)}", new NavigationParameters
                    {
                        { "useAutoMeters",hasDigitalMeters },
                        { "order",newOrder },
                        { "showInstructions", false }
                    }, useModalNavigation: false);

                    if (!apiResult.Success)
                    {
                        await userPrompts.AlertAsync(string.Format(AppResources.StopListPage_AddStop_NewStopNavigationErrorMessage, apiResult.Exception.Message).UnescapeFormattingCharacters(), AppResources.Global_NavigationErrorTitle);
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure, including one thrown inside the worker task, hides the
                    // dialog and shows the exception message.
                    ld.Hide();
                    await userPrompts.AlertAsync(string.Format(AppResources.StopListPage_AddStop_CreateNewOrderErrorAlertText, ex.Message).UnescapeFormattingCharacters());
                }
                finally
                {
                    if (ld != null)
                        ld.Dispose();
                }

            }
        }

        /// <summary>
        /// Returns false at once when meter connections are unsupported, the vehicle is not
        /// metered, or global manual mode is on. An order with bulk products checks the Wi-Fi
        /// configuration of the metered vehicle or trailer and then tries to connect. An order
        /// without bulk products uses meters only when it has PFD products.
        /// </summary>
        public async Task<bool> ShouldUseMeters(Order order)
        {
            if (!this.meterHelpers.IsMeterConnectionSupported() || !settings.IsVehicleMetered || settings.GlobalManualMode)
                return false;

            if (podHelpers.OrderHasBulkProducts(order.OrderDetails))
            {
                var meteredAsset = meterHelpers.CoalesceMeteredVehicleForTrip(trip.VehicleRefId, trip.TrailerRefId);
                var wifiCheck = meterHelpers.ConfirmWiFiConfiguration(meteredAsset);
                if (!wifiCheck.Item1)
                {
                    userDialogs.HideLoading();
                    await userPrompts.AlertAsync(string.Format(AppResources.PostTripTotalizerPage_WiFiMismatchAlertTextFormat.UnescapeFormattingCharacters(), wifiCheck.Item2, meteredAsset.ObcSsid),
                        AppResources.Global_Warning,
                        AppResources.Global_Ok);
                    // The alert has already been shown; this exception is the signal that
                    // SelectStop and HandleStopAddedEvent catch to abandon the order.
                    throw new InvalidOperationException();
                }

                // Connects with null arguments and returns the IsConnected state of the result.
                return (await meterHelpers.Connect(null, null)).IsConnected;
            }

            return podHelpers.OrderHasPfdProducts(order.OrderDetails);
        }

        /// <summary>
        /// Returns the result of printingHelpers.PrintBluetoothTripSummary unchanged.
        /// </summary>
        public async Task<bool> PrintTripSummary()
        {
            return await this.printingHelpers.PrintBluetoothTripSummary();
        }

        #region destructors
        /// <summary>
        /// Releases the subscriptions made in the constructor. The map-pin and server-update
        /// subscriptions are released in OnNavigatedFrom instead.
        /// </summary>
        public override void Dispose()
        {
            this.eventAggregator.GetEvent<WorkItemSavedEvent>().Unsubscribe(workItemSavedToken);
            this.eventAggregator.GetEvent<TripLifecycleEvent>().Unsubscribe(tripUpdatedToken);
            this.eventAggregator.GetEvent<WorkItemStartedEvent>().Unsubscribe(workItemStartedToken);
            this.eventAggregator.GetEvent<ManualOrderEvent>().Unsubscribe(manualOrderToken);
            this.eventAggregator.GetEvent<MessagesReadEvent>().Unsubscribe(messageReadToken);
            this.eventAggregator.GetEvent<ChatMessageReceivedEvent>().Unsubscribe(messageReceivedToken);
            this.eventAggregator.GetEvent<TripUpdatedEvent>().Unsubscribe(mobileTripUpdateToken);
            this.eventAggregator.GetEvent<PoiSearchRequestedEvent>().Unsubscribe(poiSearchToken);
            this.eventAggregator.GetEvent<FormsGalleryRequestedEvent>().Unsubscribe(formsGalleryToken);
            this.eventAggregator.GetEvent<CompletedFormsRequestedEvent>().Unsubscribe(completedFormsToken);
            this.eventAggregator.GetEvent<DriverOneTheWayRequestedEvent>().Unsubscribe(onTheWayToken);
        }
        #endregion destructors
    }
}
