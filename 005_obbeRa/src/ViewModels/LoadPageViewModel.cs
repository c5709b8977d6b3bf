/*
 * Drives a page that shows and edits one load for the current trip. The constructor connects Prism
 * commands, whose enabled state follows observed properties, and a set of event-aggregator
 * subscriptions that react to start and complete clicks, edited or updated load details, terminal
 * changes and item moves. InitializeAsync must run before the page is usable: it reads the trip,
 * the vehicle, the terminals, the vehicle's on-hand inventory and the required "load" parameter.
 * The event handlers then keep shared state current, including Load, the on-board quantity
 * dictionaries, the terminal's inventory locations and CanCompleteLoad.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using Acr.UserDialogs;
using Humanizer;
using MvvmHelpers;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Exceptions;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Loads;
using obbeRa.Resources;
using obbeRa.Views;
using Humanizer.Localisation;
using MoreLinq.Extensions;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using obbeRa.Models.Events;
using obbeRa.Models.Events.Loads;
using obbeRa.Models;
using obbeRa.Components;
using obbeRa.Models.ViewModels;

namespace obbeRa.ViewModels
{
    public partial class LoadPageViewModel : ViewModelBase
    {
        #region fields
        /// <summary>
        /// Tokens returned by Subscribe for the subscriptions made in the constructor.
        /// </summary>
        SubscriptionToken _workItemStartedToken;
        SubscriptionToken _navigationToken;
        SubscriptionToken _detailEditedToken;
        SubscriptionToken _detailUpdatedToken;
        SubscriptionToken loadStartedToken;
        SubscriptionToken terminalChangedToken;
        SubscriptionToken _moveLoadItemToken;

        Guid _vehicleInventoryRefId;
        Trip _trip;
        DateTime _sequenceEta;
        bool _inited;
        /// <summary>
        /// Keyed by item ref id at the vehicle's inventory location. _origOnBoardQty keeps QtyOH as
        /// read, while _currentOnBoardQty clamps it at zero and is then overwritten by
        /// LoadDetailEditedEvent. For example, a QtyOH of -3 is stored as -3 and 0.
        /// </summary>
        Dictionary<Guid, float> _origOnBoardQty = new Dictionary<Guid, float>();
        Dictionary<Guid, float> _currentOnBoardQty = new Dictionary<Guid, float>();
        List<InventoryLocation> _inventoryLocations;
        List<CompartmentViewModel> compartmentsInUse = new List<CompartmentViewModel>();

        bool _canCompleteLoad;
        ObservableCollection<Terminal> _terminals;
        Terminal _selectedTerminal;
        string _terminalName;
        bool _isNotStarted;
        string _fullAddress;
        string _terminalPhone;
        Load _load;
        bool _hasPhone;
        string terminalId;
        double _imageWidth;
        double _imageHeight;
        bool _canEdit;
        string _ticketNumber;
        Color _statusColor;
        Color _statusTextColor;
        bool _completeButtonVisible;
        string _startTimeInfo;
        ObservableCollection<ILocationViewModel> _mapPinList;
        string _endTimeInfo;
        string _comments;
        string _instructions;
        ObservableRangeCollection<LoadDetailViewModel> _loadDetails;
        #endregion

        #region events
        public event EventHandler StartButtonClicked;
        public event EventHandler CompleteButtonClicked;
        #endregion

        #region injected services
        /// <summary>
        /// Copied from settings at the end of the constructor.
        /// </summary>
        bool useTruckRouting;
        readonly IStatusColorGenerator _statusColorGenerator;
        readonly IEventAggregator eventAggregator;
        readonly IGpsManager gpsManager;
        readonly ILoadManager loadManager;
        readonly IStatusColorGenerator colorGenerator;
        readonly IPODHelpers podHelpers;
        readonly IInstrumentation instrumentation;
        readonly IAppSettings settings;
        readonly IPrintingHelpers printingHelpers;
        readonly IProductBlender blender;
        readonly IBlenderUIHelper blenderUI;
        readonly IPlatformSpecific platform;
        readonly IPhotoCaptureHelpers photoHelpers;
        readonly IDeliveryDb database;
        readonly IUserDialogs userDialogs;
        readonly INavigationService navigationService;
        #endregion

        #region ctor
        public LoadPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IUserDialogs userDialogs,
            IUserPrompts userPrompts,
            IGpsManager gpsManager,
            IDeliveryDb database,
            ILoadManager loadManager,
            IStatusColorGenerator colorGenerator,
            IPODHelpers podHelpers,
            IInstrumentation instrumentation,
            IAppSettings settings,
            IPrintingHelpers printingHelpers,
            IProductBlender blender,
            IBlenderUIHelper blenderUI,
            IPlatformSpecific platform,
            IPhotoCaptureHelpers photoHelpers)
        {
            this.instrumentation = instrumentation;
            this.settings = settings;
            this.printingHelpers = printingHelpers;
            this.blender = blender;
            this.blenderUI = blenderUI;
            this.platform = platform;
            this.photoHelpers = photoHelpers;
            this.podHelpers = podHelpers;
            this.colorGenerator = colorGenerator;
            this.loadManager = loadManager;
            this.gpsManager = gpsManager;
            this.eventAggregator = eventAggregator;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.navigationService = navigationService;
            this.database = database;

            // Re-raises the aggregated start-click event as this view model's StartButtonClicked.
            this.eventAggregator.GetEvent<StartButtonClickedEvent>().Subscribe(() =>
            {
                StartButtonClicked?.Invoke(this, EventArgs.Empty);
            });

            this.eventAggregator.GetEvent<CompleteButtonClickedEvent>().Subscribe(() =>
            {
                // CanCompleteLoad is recomputed before CompleteButtonClicked is raised, so
                // handlers read a fresh value. Guid.Empty is passed when there is no Load.
                EvaluateForCompletability(Load?.LoadRefId ?? Guid.Empty);
                CompleteButtonClicked?.Invoke(this, EventArgs.Empty);
            });

            StartLoadCommand = new DelegateCommand(async () => await StartLoadCommandHandler());

            // Completion runs only when the BOL photo check returns true. The button is
            // re-evaluated whenever IsBusy or CanCompleteLoad changes.
            CompleteLoadCommand = new DelegateCommand(async () =>
            {
                var hasImages = await CanPerformLoadAfterBolPhotoCaptureAsync();
                if (hasImages)
                    await CompleteCommandHandler();
            }, () => !IsBusy && CanCompleteLoad)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => CanCompleteLoad);

            // Enabled only when a terminal is selected and the load is editable.
            SelectTerminalCommand = new DelegateCommand(async () => await SelectTerminalCommandHandler(), () => SelectedTerminal != null && CanEdit)
                .ObservesProperty(() => SelectedTerminal)
                .ObservesProperty(() => CanEdit);

            InstructionsCommand = new DelegateCommand(async () => await SpecialInstructionsHandler());

            // Enabled only once TerminalId is non-empty.
            LaunchMapCommand = new DelegateCommand(async () => await LaunchMapCommandHandler(), () => !string.IsNullOrEmpty(TerminalId))
                .ObservesProperty(() => TerminalId); //restrict the button clicking until we actually have an address to launch with

            LaunchPhoneCommand = new DelegateCommand(async () => await CallTerminalCommandHandler(), () => HasPhone)
                .ObservesProperty(() => HasPhone);

            // Opens PhotoPage with the load's ref id, the load parent type and the ticket id. A
            // failed navigation shows an alert that includes the exception message.
            AddPhotoCommand = new DelegateCommand(async () =>
            {
                var navResult = await navigationService.NavigateAsync("PhotoPage", new NavigationParameters { { "parentRefId", Load.LoadRefId },
                                                                                                              { "parentType", Photo.PARENT_TYPE_LOAD },
                                                                                                              { "parentNumber", Load.TicketId }  }, false, true);
                if (!navResult.Success)
                    await userPrompts.AlertAsync(string.Format(AppResources.LoadPage_AttachPhotoPageNavigationErrorAlertTextFormat, navResult.Exception.Message),
                                                               AppResources.Global_NavigationErrorTitle);
            });
            if (_workItemStartedToken == null)
            {
                // Looks up the started item by RefId. Ids that match no load are ignored; a match
                // replaces Load and rebuilds the map pins. OnLoadStarted is subscribed to the same
                // event further down, so both handlers run.
                _workItemStartedToken = eventAggregator.GetEvent<WorkItemStartedEvent>().Subscribe(async args =>
                {
                    var load = database.GetLoad(args.RefId);

                    if (load != null)
                    {
                        Load = load;
                        await InitMapPins();
                    }
                });
            }

            if (_navigationToken == null)
            {
                // Hides the loading indicator once a route has been calculated.
                _navigationToken = eventAggregator.GetEvent<RouteCalculatedEvent>().Subscribe(userDialogs.HideLoading);
            }

            if (_detailEditedToken == null)
            {
                // Item1 is the item ref id and Item2 the new quantity. The indexer adds the key if
                // it is absent and overwrites it otherwise.
                _detailEditedToken = this.eventAggregator.GetEvent<LoadDetailEditedEvent>().Subscribe(obj =>
                {
                    _currentOnBoardQty[obj.Item1] = obj.Item2;
                });
            }

            // Re-checks completability for the load that the updated detail belongs to.
            _detailUpdatedToken = this.eventAggregator.GetEvent<LoadDetailUpdatedEvent>().Subscribe(obj =>
            {
                EvaluateForCompletability(obj.LoadRefId);
            });

            // _canSelectItem is cleared before the await, so further taps are ignored until it is
            // set again. A null item also clears the flag.
            LoadDetailSelectedCommand = new Xamarin.Forms.Command<LoadDetailViewModel>(async (LoadDetailViewModel item) =>
            {
                if (!_canSelectItem)
                    return;

                _canSelectItem = false;
                if (item != null)
                    await ExecuteSelectItemCommand(item.Details);
            });

            // A null Load makes the expression true, so the menu stays disabled until a Load
            // exists that is not complete.
            MenuCommand = new DelegateCommand(async () => await MenuCommandHandler(), () => !(Load?.IsComplete ?? true))
                .ObservesProperty(() => Load);

            LoadDetails = new ObservableRangeCollection<LoadDetailViewModel>();

            loadStartedToken = eventAggregator.GetEvent<WorkItemStartedEvent>().Subscribe(OnLoadStarted);
            terminalChangedToken = this.eventAggregator.GetEvent<LoadTerminalChangedEvent>().Subscribe((arg) =>
            {
                // The terminal's inventory locations are rebuilt, sorted by name; a null arg
                // leaves an empty list. Detail locations are cleared only when a previous terminal
                // was set and differs from the new one: A to B clears, null to B does not, and A
                // to null clears.
                if (Load != null)
                {
                    _inventoryLocations = new List<InventoryLocation>();

                    if (arg != null)
                        _inventoryLocations = database.GetInventoryLocationsForAssociatedObject(arg.TerminalRefId).OrderBy(i => i.Name).ToList();

                    if (Load.TerminalRefId != null && Load.TerminalRefId != arg?.TerminalRefId)
                        this.loadManager.ClearInventoryLocation(Load.LoadDetails);

                    Load.TerminalRefId = arg?.TerminalRefId;
                    FillTerminalInfo(arg);

                    // Every detail row receives the new location list so that its picker matches
                    // the terminal.
                    foreach (LoadDetailViewModel item in LoadDetails)
                    {
                        item.InventoryLocations = _inventoryLocations;
                    }
                }
            });
            _moveLoadItemToken = this.eventAggregator.GetEvent<MoveLoadItemEvent>().Subscribe(async (LoadDetail arg) =>
            {
                await HandleMoveLoadItemEvent(arg);
            });
            useTruckRouting = this.settings.UseTruckRouting;
        }

        /// <summary>
        /// Moves one load detail into another load. The user may pick a terminal. If not-started
        /// loads exist at that terminal, an action sheet offers their ticket ids or "Create a new
        /// one", and Cancel aborts. The item is either appended to the chosen load or placed in a
        /// newly built load. The result is then saved, a trip update is published and the user is
        /// told where the item went.
        /// </summary>
        private async Task HandleMoveLoadItemEvent(LoadDetail arg)
        {
            Terminal newTerminal = null;
            if (await userDialogs.ConfirmAsync("Do you know where you will be loading this product?", AppResources.Global_Confirm, AppResources.Global_Yes, AppResources.Global_No))
            {
                newTerminal = await GetTerminal("Select a Terminal");
            }

            var loadItems = new List<TripItem>
            {
                new TripItem
                {
                    // qty and pcs both take QtyToLoad; mult carries the pieces-to-quantity
                    // multiplier.
                    itemGroup = string.Empty,
                    mult = arg.PcsToQtyMultiplier,
                    refId = arg.ItemRefId,
                    name = arg.ItemDesc,
                    productCode = arg.ItemId,
                    qty = arg.QtyToLoad,
                    uom = arg.Uom,
                    pcs = arg.QtyToLoad,
                }
            };

            Load load = null;
            string loadToUse;
            if (newTerminal != null)
            {
                // The filter is lazy, so Any, the action-sheet list and FirstOrDefault each
                // re-scan the loads returned by GetLoads.
                var loadsForTerminal = database.GetLoads().Where(l => l.TerminalRefId == newTerminal.TerminalRefId && l.LoadStatus == LoadStatuses.NotStarted);
                if (loadsForTerminal.Any())
                {
                    loadToUse = await userDialogs.ActionSheetAsync("Select a Load", AppResources.Global_Cancel, "Create a new one", null,
                                                            loadsForTerminal.Select(l => l.TicketId).ToArray());
                    if (loadToUse == AppResources.Global_Cancel)
                        return;
                    // Matches on TicketId, so if two loads share a ticket id the first one is
                    // used.
                    if (loadToUse != "Create a new one")
                        load = loadsForTerminal.FirstOrDefault(l => l.TicketId == loadToUse);
                }
            }
            if (load == null)
            {
                // Covers no terminal chosen, no matching loads, or "Create a new one".
                // TerminalRefId stays null when no terminal was picked.
                load = podHelpers.BuildLoadForProducts(loadItems, _trip);
                if(load != null)
                    load.TerminalRefId = newTerminal?.TerminalRefId;
            }
            else
            {
                load.LoadDetails.AddRange(podHelpers.BuildLoadDetailListForItems(loadItems, load.LoadRefId));
            }
            if (load != null)
            {
                // The out count is discarded.
                database.SaveLoad(load, out int __);
                eventAggregator.GetEvent<TripUpdatedEvent>().Publish(TripUpdateSource.FromMobile);
                await userDialogs.AlertAsync("Item " + arg.ItemDesc + " moved to load " + load.TicketId + " at terminal " + (newTerminal?.TerminalId ?? "'not specified'"), AppResources.Global_Alert);
            }
        }

        void EvaluateForCompletability(Guid loadRefId)
        {
            // True only when a load is present, started and not complete, and the manager's
            // validation returns a null or empty message.
            CanCompleteLoad = _load != null && !_load.IsComplete && _load.IsStarted && string.IsNullOrEmpty(loadManager.ValidateForCompletion(loadRefId));
        }
        #endregion

        #region base overrides
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Runs once per instance. _inited is set only at the end, so a call that throws leaves
            // the next call free to retry.
            if (_inited)
                return;

            await base.InitializeAsync(parameters);

            _trip = database.GetTrip();
            // Uses the vehicle or trailer id. The same id selects both the asset and its inventory
            // location.
            var vehicleRefId = _trip.GetTripVehicleOrTrailerRefId();
            var vehicle = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == vehicleRefId);

            //get all the terminals for this vehicle &  trip
            Terminals = new ObservableCollection<Terminal>(database.GetTerminalsHavingLocations(_trip.DepotRefId ?? vehicle?.SiteRefId));

            // The vehicle must have an inventory location, or navigation fails with
            // InvalidNavigationException.
            var loc = database.GetInventoryLocationForVehicle(vehicleRefId);

            if (loc == null)
                throw new InvalidNavigationException(AppResources.LoadPage_Init_InventoryLocationNotFound);

            _vehicleInventoryRefId = loc.InventoryLocationRefId;

            // ToDictionary throws if the location holds two rows for the same ItemRefID.
            var currentInv = database.GetCurrentInventory().Where(i => i.InventoryLocationRefID == _vehicleInventoryRefId);
            _origOnBoardQty = currentInv.ToDictionary(i => i.ItemRefID, i => i.QtyOH);
            _currentOnBoardQty = currentInv.ToDictionary(i => i.ItemRefID, i => Math.Max(0, i.QtyOH));

            // A "load" parameter is required; without it NavigationParameterException is thrown.
            if (parameters.TryGetValue<Load>("load", out var load))
            {
                // Name falls back to the terminal id, then to the no-terminal constant.
                TerminalName = load.TerminalName ?? load.TerminalId ?? AppConstants.NO_TERMINAL_SELECTED;
                Load = load;
                await InitMapPins();
            }
            else
                throw new NavigationParameterException("load", AppResources.LoadPage_Init_LoadParameterMissing);

            if (parameters.ContainsKey("sequenceEta"))
            {
                // Optional; when absent, _sequenceEta keeps default(DateTime).
                _sequenceEta = parameters.GetValue<DateTime>("sequenceEta");
            }

            if (Load != null)
            {
                // The locations come from the load's current terminal, sorted by name, as in the
                // terminal-changed handler.
                _inventoryLocations = database.GetInventoryLocationsForAssociatedObject(Load.TerminalRefId).OrderBy(i => i.Name).ToList();

                // A missing Rta, or one no later than a day past DateTime.MinValue, counts as not
                // started. A default(DateTime) value therefore reads as not started.
                IsNotStarted = !Load.Rta.HasValue || (Load.Rta.HasValue && Load.Rta.Value <= DateTime.MinValue.AddDays(1));
                // Runs LoadTappedAsync with false and blocks until it finishes, before the
                // instance is marked initialized.
                LoadTappedAsync(false).Wait();

            }

            _inited = true;
        }

        /// <summary>
        /// Adds nothing beyond the base behavior.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        #endregion


    }
}
