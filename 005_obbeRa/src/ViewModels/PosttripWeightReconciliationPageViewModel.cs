/*
 * Drives the post-trip check of scale weight against metered product movement for a trip's asset.
 * Initialization loads the trip from the local database and picks the trailer when the trip has
 * one, otherwise the truck. It lists that asset's inventory and sums its meter transactions. It
 * then fetches heavy, light and delivered weights from the remote API, asking for a manual weight
 * while the fetch fails, and compares delivered weight with the meter total. A mismatch shows a
 * reason field, and the Next command stays disabled until a non-blank reason is typed. Next logs
 * the reason as an audit record and event when needed, then moves to the summary page with
 * inventory, trip and any odometer reading.
 */
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Models.Printing;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.SfNumericTextBox.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Humanizer;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
    public class PosttripWeightReconciliationPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Code of the asset whose inventory and meter transactions are read: the trailer when the
        /// trip has one, else the vehicle.
        /// </summary>
        private string _vehicleID;
        /// <summary>
        /// Reference id of that same asset. Inventory lookup and every meter total query are keyed
        /// on it.
        /// </summary>
        private Guid _vehicleRefID;
        /// <summary>
        /// Sum of all meter transaction quantities, taken before the weight fetch. It is compared
        /// with the delivered weight and quoted in the audit text.
        /// </summary>
        private float _txnTotal;
        /// <summary>
        /// Kept from initialization so HandleNextCommand can pass an incoming odometer reading on
        /// to the next page.
        /// </summary>
        private INavigationParameters originalParams;
        private readonly INavigationService navigationService;
        private readonly IDeliveryDb database;
        private readonly IAppSettings appSettings;
        private readonly Acr.UserDialogs.IUserDialogs userDialogs;
        private readonly IPODHelpers podHelpers;
        private readonly ISolneRenAPI solneRenAPI;
        private readonly IInstrumentation instrumentation;

        private Trip _trip;
        private ObservableCollection<TxnStatsViewModel> _txnStats;
        private float _txnStatsTotal;
        private float _weightTotal;
        private decimal _heavyWeight;
        private decimal _lightWeight;
        private decimal _weightDelta;
        private string _invalidReconciliationReason;
        private bool _shouldShowInvalidReconciliationReason;
        private ObservableCollection<InventoryViewModel> _inventoryList;

        public PosttripWeightReconciliationPageViewModel(INavigationService navigationService, IDeliveryDb database, IAppSettings appSettings, Acr.UserDialogs.IUserDialogs userDialogs, IUserPrompts userPrompts, IPODHelpers podHelpers, ISolneRenAPI solneRenAPI, IInstrumentation instrumentation)
        {
            this.instrumentation = instrumentation;
            this.solneRenAPI = solneRenAPI;
            this.podHelpers = podHelpers;
            this.userPrompts = userPrompts;
            this.userDialogs = userDialogs;
            this.appSettings = appSettings;
            this.database = database;
            this.navigationService = navigationService;

            // Can-execute is true when no reason is required, or when the required reason holds
            // non-whitespace text. ObservesProperty re-evaluates it whenever either property
            // changes, so the button re-enables as the user types.
            NextCommand = new DelegateCommand(async () => await HandleNextCommand(),
                () => ShouldShowInvalidReconciliationReason == false || string.IsNullOrWhiteSpace(InvalidReconciliationReason) == false)
                .ObservesProperty(() => ShouldShowInvalidReconciliationReason)
                .ObservesProperty(() => InvalidReconciliationReason);
        }

        
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            this.originalParams = parameters;
            // A null trip falls through to the final branch below, which logs and throws.
            this.Trip = this.database.GetTrip();

            // A trailer takes priority over the truck when the trip has a trailer ref id.
            if (_trip != null && _trip.TrailerRefId.HasValue)
            {
                this._vehicleID = _trip.TrailerCode;
                this._vehicleRefID = _trip.TrailerRefId.Value;
            }
            else if(_trip != null)
            {
                this._vehicleID = _trip.VehicleCode;
                this._vehicleRefID = _trip.VehicleRefId;
            }
            else
            {
                this.instrumentation.Error("No trip found to complete");
                throw new Exception("No trip found to complete");
            }

            // Must run after the asset is chosen, since PopulateInventory reads _vehicleRefID.
            this.InventoryList = this.PopulateInventory();

            // The returned flag is not used. The method throws when no weight totals can be
            // obtained, which fails initialization.
            await this.IsReconciliationRequired();
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        public ICommand NextCommand { get; private set; }
        
        public Trip Trip
        {
            get => _trip;
            set => SetProperty(ref _trip, value);
        }

        public ObservableCollection<TxnStatsViewModel> TxnStats
        {
            get => _txnStats;
            set => SetProperty(ref _txnStats, value);
        }

        public float TxnStatsTotal
        {
            get => _txnStatsTotal;
            set => SetProperty(ref _txnStatsTotal, value);
        }

        public float WeightTotal
        {
            get => _weightTotal;
            set => SetProperty(ref _weightTotal, value);
        }

        public decimal HeavyWeight
        {
            get => _heavyWeight;
            set => SetProperty(ref _heavyWeight, value);
        }

        public decimal LightWeight
        {
            get => _lightWeight;
            set => SetProperty(ref _lightWeight, value);
        }

        public decimal WeightDelta
        {
            get => _weightDelta;
            set => SetProperty(ref _weightDelta, value);
        }

        public string InvalidReconciliationReason
        {
            get => _invalidReconciliationReason;
            set => SetProperty(ref _invalidReconciliationReason, value);
        }

        public bool ShouldShowInvalidReconciliationReason
        {
            get => _shouldShowInvalidReconciliationReason;
            set => SetProperty(ref _shouldShowInvalidReconciliationReason, value);
        }

        public ObservableCollection<InventoryViewModel> InventoryList
        {
            get => _inventoryList;
            set => SetProperty(ref _inventoryList, value);
        }


        private async Task HandleNextCommand()
        {
            // The audit record and event are written only when the weights did not match.
            if (this.ShouldShowInvalidReconciliationReason == true)
            {
                this.RecordReconciliationAuditAndEvent();
            }

            // Only positive-quantity items are passed on, because InventoryList was filtered when
            // it was built.
            var parameters = new NavigationParameters()
            {
                { "inventory", this.InventoryList.ToList().ConvertAll(input => new InventoryDTO() { itemId = input.ItemID, uom = input.Uom, itemRefId = input.ItemRefID, inventoryLocationRefId = input.InventoryLocationRefID, inventoryRefId = input.InventoryRefID, qtyoh = input.QtyOH, itemDescription = input.ItemDescription }) },
                { "trip", this._trip },
            };

            // The odometer is forwarded only if the incoming parameters held it as a double.
            if(this.originalParams.TryGetValue<double>("odometer", out double odometer))
            {
                parameters.Add("odometer", odometer);
            }

            await this.navigationService.NavigateAsync("PosttripSummaryPage", parameters, useModalNavigation: false);
        }


        private ObservableCollection<InventoryViewModel> PopulateInventory()
        {
            List<InventoryItem> inventory = this.podHelpers.GetInventoryItemsForVehicle(_vehicleRefID);
            ObservableCollection<InventoryViewModel> ioList = new ObservableCollection<InventoryViewModel>();
            foreach (InventoryItem io in inventory)
            {
                // Items at zero or below are left out, so the summary never shows empty stock.
                if (io.QtyOH > 0)
                {
                    ioList.Add(new InventoryViewModel(io));
                }
            }

            return ioList;
        }


        private async Task<bool> IsReconciliationRequired()
        {
            // On this first call TxnStats is still null, so this also builds TxnStats and
            // TxnStatsTotal.
            this._txnTotal = this.GetTotalProductDeliveredAccordingToTxns();
            var cts = new CancellationTokenSource();
            // Cancelling the loading dialog only signals cts. The token is checked only after a
            // manual-weight refetch.
            var dialog = this.userDialogs.Loading(AppResources.FindTripPage_FetchingInventoryLoadingMessage, cts.Cancel, AppResources.Global_Cancel, true);

            Tuple<bool, PosttripWeightTotalsDTO> poTotal;
            using (dialog)
            {
                try
                {
                    // Item1 of the result is a success flag and Item2 carries the weight totals.
                    poTotal = await this.solneRenAPI.GetPosttripDeliveredTotalForAssetByWeight(this._trip.TripRefId);
                }
                catch (Exception ex)
                {
                    this.instrumentation.ReportError(ex, $"Error getting light weight for trip {this._trip.TripCode} and truck {this._trip.VehicleCode}", parentRefId: this._trip.TripRefId);
                    // An exception is treated like an unsuccessful reply, which sends control into
                    // the manual-entry loop below.
                    poTotal = new Tuple<bool, PosttripWeightTotalsDTO>(false, null);
                }

                // Repeats until the API reports success. Each pass hides the spinner and asks for
                // a weight. Text that is not a decimal, such as "abc", just asks again. Cancel
                // leaves the loop.
                while (poTotal.Item1 == false)
                {
                    dialog.Hide();
                    var promptResult = await this.userPrompts.PromptAsync(AppResources.PostTripWeightPage_EnterWeightPromptText, AppResources.PostTripWeightPage_EnterWeightPromptTitle, okText: AppResources.Global_Ok, cancelText: AppResources.Global_Cancel, placeholder: AppResources.Global_Weight, inputType: (int)KeyboardType.Numeric);
                    if(promptResult.Ok)
                    {
                        try
                        {
                            if (decimal.TryParse(promptResult.Text, out decimal manualOdometerEntry))
                            {
                                dialog.Show();
                                poTotal = await this.solneRenAPI.GetPosttripDeliveredTotalForAssetByWeight(this._trip.TripRefId, manualOdometerEntry);
                                // If the user cancelled during the refetch, the method returns
                                // early. Weights and the reason flag are left at their prior
                                // values.
                                if (cts.Token.IsCancellationRequested)
                                {
                                    this.IsBusy = false;
                                    return true;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        // Leaving here keeps the last failed result. If its Item2 is null, the
                        // exception at the end is thrown.
                        break;
                    }
                }
            }
            
            dialog = null;

            // Weights are applied whenever totals are present, even if Item1 is false after the
            // loop was cancelled.
            if (poTotal != null && poTotal.Item2 != null)
            {
                this.WeightTotal = poTotal.Item2.TotalDelivered;
                this.HeavyWeight = poTotal.Item2.HeavyWeight;
                this.LightWeight = poTotal.Item2.LightWeight;
                this.WeightDelta = poTotal.Item2.WeightDifference;

                // Mismatch is judged by DoesWeightQtyMatchInvQty, comparing delivered weight with
                // the meter total computed before the fetch.
                bool invalidReconciliationRequired = this.podHelpers.DoesWeightQtyMatchInvQty(this._weightTotal, this._txnTotal) == false;

                // Rebuilds the per-type meter totals so the displayed stats are refreshed after
                // the weights are loaded.
                this.PopulateMeterTxnTotals();

                // Set last; raising it re-evaluates NextCommand, which disables Next on a mismatch
                // until a reason is entered.
                this.ShouldShowInvalidReconciliationReason = invalidReconciliationRequired;
                return true;
            }

            //there was a problem getting the total delivered by weight
            throw new Exception("Could not get post trip weight and total delivered by weight");
        }

        private void RecordReconciliationAuditAndEvent()
        {
            string message = "INVENTORY_RECONCILIATION";
            // Both totals are formatted with one decimal place, so 1234.56 prints as 1,234.6 under
            // a culture that groups thousands with commas.
            string logDescription = $"There was a discrepancy between the scale differences ('{this._weightTotal:N1}') and the total amount of product moved ('{this._txnTotal:N1}') for trip '{this.Trip.TripCode}'.  Reason: {this.InvalidReconciliationReason}";

            // The same message key and description go into the local audit record and into the
            // event message below.
            this.database.CreateAuditRecord(logDescription, message, LogLevel.Info, this._trip.TripRefId);

            // The event is given the current UTC time as both of its timestamps.
            this.podHelpers.CreateEventMessage(message, logDescription, System.DateTime.UtcNow, System.DateTime.UtcNow, this.Trip.TripRefId);
        }


        private void PopulateMeterTxnTotals()
        {
            // One entry per meter transaction type. All six are shown even when their quantity is
            // zero.
            ObservableCollection<TxnStatsViewModel> txns = new ObservableCollection<TxnStatsViewModel>
            {
                new TxnStatsViewModel { MeterTxnType = MeterTxnType.Delivered },
                new TxnStatsViewModel { MeterTxnType = MeterTxnType.Transfer },
                new TxnStatsViewModel { MeterTxnType = MeterTxnType.Receive },
                new TxnStatsViewModel { MeterTxnType = MeterTxnType.Exchange },
                new TxnStatsViewModel { MeterTxnType = MeterTxnType.Test},
                new TxnStatsViewModel { MeterTxnType = MeterTxnType.Adjustment},
            };

            foreach (TxnStatsViewModel tsvm in txns)
            {
                // Each quantity comes from a separate helper query for the asset and that
                // transaction type.
                tsvm.Qty = this.podHelpers.CalcTotalProductDeliveredAccordingToTxns(this._vehicleRefID, tsvm.MeterTxnType);
            }
            
            this.TxnStats = txns;
            // The total adds all six types together, so transfers, receipts, tests and adjustments
            // count alongside deliveries.
            this.TxnStatsTotal = txns.Sum(s => s.Qty);
        }

        private float GetTotalProductDeliveredAccordingToTxns()
        {
            // Builds the stats on demand when nothing has populated them yet.
            if(this.TxnStats == null)
            {
                this.PopulateMeterTxnTotals();
            }

            // After population this equals TxnStatsTotal, summed again from the list.
            return this.TxnStats.Sum(s => s.Qty);
        }

        public override void Dispose()
        {

        }
    }
}
