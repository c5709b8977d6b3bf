/*
 * Lists the inventory still held on the trip's trailer or vehicle after a trip, so each item can
 * be offloaded, and then moves the post-trip flow onward. InitializeAsync loads the trip and
 * chooses the trailer over the vehicle. OnNavigatedTo fills the list on forward navigation and
 * advances automatically when the total left is zero. Each offload opens inventory management for
 * one item, and a subscribed event lowers on-hand quantities as offloads finish, which keeps the
 * list current on return without a reload. Dispose ends that subscription.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace obbeRa.ViewModels
{
    public class PosttripOffloadPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Loaded in InitializeAsync. Both navigation paths pass the trip on, as its TripCode or as
        /// the object itself, so initialization has to run before any command fires.
        /// </summary>
        private Trip _trip;
        private string _vehicleID;
        /// <summary>
        /// Holds the trailer's ref ID when the trip has a trailer, otherwise the vehicle's.
        /// PopulateInventory queries inventory by this ID.
        /// </summary>
        private Guid _vehicleRefID;
        private bool _isGoingBack = false;

        /// <summary>
        /// Kept so HandleOffloadNext can forward an "odometer" value that arrived with this page's
        /// own navigation.
        /// </summary>
        private INavigationParameters originalParams;

        #region event subscription tokens
        /// <summary>
        /// Held so Dispose can unsubscribe the handler registered in the constructor.
        /// </summary>
        private readonly SubscriptionToken _inventoryOperationCompletedToken;
        #endregion

        #region interface implementations
        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;
        private readonly IUserDialogs userDialogs;
        private readonly IDeliveryDb database;
        private readonly IPODHelpers podHelpers;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings settings;
        private readonly IMeterHelpers meterHelpers;
        private readonly IGpsManager gpsManager;
        #endregion

        #region properties
        private FullyObservableCollection<InventoryViewModel> _inventoryList;
        #endregion
        #region constructor / bootstrap

        public PosttripOffloadPageViewModel(
            INavigationService navigationService, 
            IEventAggregator eventAggregator,
            IUserDialogs userDialogs,
            IUserPrompts userPrompts,
            IDeliveryDb database,
            IPODHelpers podHelpers,
            IInstrumentation instrumentation,
            IAppSettings settings,
            IMeterHelpers meterHelpers,
            IGpsManager gpsManager)
        {
            OffloadNextCommand = new DelegateCommand(async () =>
            {
                await HandleOffloadNext();
            });

            // The parameter arrives as object. Anything other than an InventoryViewModel is
            // ignored without a message.
            OffloadInventoryCommand = new DelegateCommand<object>(async (obj) => {
                if (obj is InventoryViewModel invViewModel)
                {
                    await HandleOffloadInventory(invViewModel);
                }
            });

            this.gpsManager = gpsManager;
            this.meterHelpers = meterHelpers;
            this.settings = settings;
            this.instrumentation = instrumentation;
            this.podHelpers = podHelpers;
            this.database = database;

            this.userPrompts = userPrompts;

            this.userDialogs = userDialogs;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;

            // In the payload, Item1 is the item ref ID matched against the list and Item2 is the
            // quantity offloaded. The subtraction is needed because back navigation does not
            // reload the list. For example, QtyOH 5 minus an offload of 7 gives -2, which is
            // clamped to 0.
            _inventoryOperationCompletedToken = this.eventAggregator.GetEvent<InventoryOperationCompletedEvent>().Subscribe((args) => {
				InventoryViewModel inv = this.InventoryList.FirstOrDefault(i => i.ItemRefID == args.Item1);
				if (inv != null)
				{
                    // we want to update the inventory remaining, since it's fetched cached and we don't refresh it on return
                    inv.QtyOH -= args.Item2;
                    if(inv.QtyOH < 0)
                    {
                        inv.QtyOH = 0;
                    }
				}
            }); 
        }
		#endregion

		public override async Task InitializeAsync(INavigationParameters parameters)
		{
            await base.InitializeAsync(parameters);

            originalParams = parameters;

            _trip = database.GetTrip();
            if(_trip != null)
            {
                // When TrailerRefId has a value, the trailer takes precedence, so inventory is
                // read for the trailer rather than the vehicle.
                if (_trip.TrailerRefId != null)
                {
                    _vehicleID = _trip.TrailerCode;
                    _vehicleRefID = _trip.TrailerRefId.Value;
                }
                else
                {
                    _vehicleID = _trip.VehicleCode;
                    _vehicleRefID = _trip.VehicleRefId;
                }
            }
            else
            {
                // With no trip there is nothing to offload, so initialization logs the problem and
                // throws.
                instrumentation.Error("No trip found to complete");
                throw new Exception("No trip found to complete");
            }
		}

        private FullyObservableCollection<InventoryViewModel> PopulateInventory()
        {
            var items = podHelpers.GetInventoryItemsForVehicle(_vehicleRefID);
            var fullList = new FullyObservableCollection<InventoryViewModel>();

            foreach(InventoryItem item in items)
            {
                // Quantities are rounded to one decimal, midpoints away from zero, so tiny
                // residues count as empty. For example, 0.04 rounds to 0.0 and is left out, while
                // 0.05 rounds to 0.1 and is kept. The view model still receives the unrounded
                // item.
                var roundedQty = Math.Round(item.QtyOH, 1, MidpointRounding.AwayFromZero);
                if(roundedQty > 0)
                {
                    fullList.Add(new InventoryViewModel(item));
                }
            }

            return fullList;
        }

		public async override void OnNavigatedTo(INavigationParameters parameters)
		{
            base.OnNavigatedTo(parameters);

            // populate inventory, if it's a forward navigation
            if(parameters.GetNavigationMode() != NavigationMode.Back)
            {
                // The list is built on a worker thread while the loading dialog shows. The dialog
                // closes at the end of the using block, before any automatic advance.
                using (userDialogs.Loading(AppResources.PosttripOffloadPage_GettingInventoryLoadingText + "...", null, null, true))
                {
                    this.InventoryList = await Task.Run(() => PopulateInventory());
                }
                // The sum is truncated to int, so any total below 1 counts as zero. For example,
                // items of 0.3 and 0.5 sum to 0.8, which casts to 0, and the page moves on to the
                // next step without user input.
                if ((int)this.InventoryList.Sum(i => i.QtyOH) == 0 && !_isGoingBack)
                {
                    await HandleOffloadNext();
                }
            }
        }

        #region public properties
        public ICommand OffloadInventoryCommand { get; private set; }
        public ICommand OffloadNextCommand { get; private set; }
        public FullyObservableCollection<InventoryViewModel> InventoryList
		{
			get { return _inventoryList; }
			set { SetProperty(ref _inventoryList, value); }
		}

        #endregion

        #region business logic
        private Task HandleOffloadInventory(InventoryViewModel invViewModel)
        {
            return OnOffloadRequested(invViewModel);
        }

		// pass inventory item into the TripParcelListPage(s) to handle
		async private Task OnOffloadRequested(InventoryViewModel invViewModel)
		{
            // Sends InvMgmtMainMenuPage the item's ref ID, the trip code as "referenceNumber" and
            // the mode "postTrip". Quantities offloaded there come back through
            // InventoryOperationCompletedEvent.
            var navParams = new NavigationParameters();

            navParams.Add("itemRefId", invViewModel.ItemRefID);
            navParams.Add("referenceNumber", _trip.TripCode);
            navParams.Add("mode", "postTrip");
            var navResult = await this.navigationService.NavigateAsync(
                "InvMgmtMainMenuPage",
                navParams
            );

            // A failed navigation does not throw here. The user is shown the exception message,
            // and the full exception is logged verbosely.
            if (!navResult.Success)
            {
                await userPrompts.AlertAsync(string.Format(
                    AppResources.Global_GenericNavigationErrorFormat,
                    $"offload page ('{invViewModel.ItemDescription}')",
                    navResult.Exception.Message));
                instrumentation.Verbose(string.Format(
                    "Could not offload product '{0}': {1}",
                    invViewModel.ItemDescription,
                    navResult.Exception
                ));
            }
		}
        private async Task HandleOffloadNext()
        {
            var navParams = new NavigationParameters();

            // A null list becomes an empty one, so the next page always receives an "inventory"
            // list. That list holds one InventoryDTO per item shown, with the current quantity,
            // including any reductions made by the event.
            navParams.Add("inventory", (InventoryList ?? new FullyObservableCollection<InventoryViewModel>())
                .ToList()
                .ConvertAll<InventoryDTO>(input =>
                {
                    var ret = new InventoryDTO
                    {
                        itemId = input.ItemID,
                        uom = input.Uom,
                        itemRefId = input.ItemRefID,
                        inventoryLocationRefId = input.InventoryLocationRefID,
                        inventoryRefId = input.InventoryRefID,
                        qtyoh = input.QtyOH,
                        itemDescription = input.ItemDescription
                    };

                    return ret;
                })
            );
            navParams.Add("trip", _trip);

            // The odometer is forwarded only when the original parameters carried it as a double.
            // Otherwise the key is left out.
            if (originalParams.TryGetValue<double>("odometer", out var odometer))
            {
                navParams.Add("odometer", odometer);
            }

            string operation;
            INavigationResult navResult;
            // Metered vehicles navigate to PosttripTotalizersPage and all others to
            // PosttripSummaryPage. The operation string names the target for the error message.
            if (settings.IsVehicleMetered)
            {
                operation = "post trip totalizers page";
                navResult = await this.navigationService.NavigateAsync(
                    "PosttripTotalizersPage",
                    navParams
                );
            }
            else
            {
                operation = "post trip summary page";
                navResult = await this.navigationService.NavigateAsync(
                    "PosttripSummaryPage",
                    navParams
                );
            }

            // The failure is shown in an alert with the navigation error title and logged
            // verbosely, and the user stays on this page.
            if (!navResult.Success)
            {
                await userPrompts.AlertAsync(string.Format(
                    AppResources.Global_GenericNavigationErrorFormat,
                    operation,
                    navResult.Exception.Message
                ), AppResources.Global_NavigationErrorTitle);
                instrumentation.Verbose(string.Format(
                    "Could not proceed in the post-trip process: {0}",
                    navResult.Exception
                ));
            }
        }
        #endregion

        #region Overrides

        public override void Dispose()
        {
            // Unsubscribing stops the aggregator from delivering quantity updates to this instance
            // after disposal.
            eventAggregator.GetEvent<InventoryOperationCompletedEvent>().Unsubscribe(_inventoryOperationCompletedToken);
        }
		#endregion
    }
}
