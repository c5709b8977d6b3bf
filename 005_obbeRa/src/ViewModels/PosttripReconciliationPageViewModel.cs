/*
 * Decides at the end of a trip whether product moved by the meters matches product recorded in
 * transactions, and shows a reconciliation screen when it does not, or when a preference asks for
 * it. InitializeAsync reads the trip and meter totalizers from the navigation parameters, builds
 * the per-meter and per-transaction-type statistics, and then sets the two visibility flags that
 * drive the rest of the page. When the quantities disagree, the user must pick a reason (free text
 * for "Other") before NextCommand is enabled, and that reason is written as an audit record and an
 * event message. When the screen is not needed, OnNavigatedTo moves straight on to the post-trip
 * summary page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MeterService;
using MeterService.Models.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.Exceptions;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;

namespace obbeRa.ViewModels
{
    public class PosttripReconciliationPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The parameters received in InitializeAsync are kept so that both commands can pass them
        /// on; BackCommand and HandleNextCommand read this field, so neither may run before
        /// InitializeAsync.
        /// </summary>
        private INavigationParameters originalParams;
        /// <summary>
        /// Code and ref ID of the trailer when the trip has one, otherwise of the vehicle;
        /// _vehicleRefID selects the transactions summed in PopulateMeterTxnTotals.
        /// </summary>
        private string _vehicleID;
        private Guid _vehicleRefID;
        /// <summary>
        /// Rounded meter and transaction totals set by IsReconciliationRequired and read later when
        /// the discrepancy message is built; they stay 0 when there are no totalizers, but in that
        /// case no audit is recorded.
        /// </summary>
        private float _metersTotal;
        private float _txnTotal;
        private List<TotalizerViewModel> _totalizers;

        #region Services

        private readonly INavigationService navigationService;
        private readonly IEventAggregator eventAggregator;

        private readonly IDeliveryDb database;
        private readonly ISolneRenAPI solneRenAPI;
        private readonly IUserDialogs userDialogs;
        private readonly IMeterHelpers meterHelpers;
        private readonly IInstrumentation instrumentation;
        private readonly IGpsManager gpsManager;
        private readonly IPrintingHelpers printingHelpers;
        private readonly IAppSettings appSettings;
        private readonly IMeterService meterService;
        private readonly ISyncManager syncManager;
        private readonly IDeliveryDataPreserver dataPreserver;
        private readonly IPODHelpers pODHelpers;

        #endregion Services

        public PosttripReconciliationPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IDeliveryDb deliveryDb,
            ISolneRenAPI solneRenAPI,
            IUserDialogs userDialogs,
            IUserPrompts userPrompts,
            IMeterHelpers meterHelpers,
            IInstrumentation instrumentation,
            IGpsManager gpsManager,
            IPrintingHelpers printingHelpers,
            IAppSettings appSettings,
            ISyncManager syncManager,
            IDeliveryDataPreserver dataPreserver,
            IPODHelpers pODHelpers)
        {
            this.pODHelpers = pODHelpers;
            this.dataPreserver = dataPreserver;
            this.syncManager = syncManager;
            this.appSettings = appSettings;
            this.printingHelpers = printingHelpers;
            this.gpsManager = gpsManager;
            this.instrumentation = instrumentation;
            this.meterHelpers = meterHelpers;
            // The meter service is taken from the meter helpers rather than injected on its own.
            this.meterService = meterHelpers.MeterService;
            this.userPrompts = userPrompts;

            this.userDialogs = userDialogs;
            this.solneRenAPI = solneRenAPI;
            this.database = deliveryDb;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;

            // The can-execute check is re-run whenever any of the four observed properties
            // changes, so the Next button enables as soon as a valid reason is entered.
            NextCommand = new DelegateCommand(async () => await HandleNextCommand(), () => CanContinue())
                    .ObservesProperty(() => ShouldShowInvalidReconciliationReason)
                    .ObservesProperty(() => InvalidReconciliationReason)
                    .ObservesProperty(() => RequireOtherReconciliationReason)
                    .ObservesProperty(() => OtherInvalidReconciliationReason);

            BackCommand = new DelegateCommand(async () =>
            {
                // The "back" flag is added to the same parameter object received in
                // InitializeAsync and is then passed to the previous page.
                originalParams.Add("back", true);
                await this.navigationService.GoBackAsync(this.originalParams);
            });
        }

        /// <summary>
        /// Returns true when no reason is required. Otherwise a non-empty reason must be selected,
        /// and when "Other" is chosen the free-text reason must also contain non-whitespace text.
        /// For example, a reason of "Other" with text "  " gives false, because the second check
        /// overrides the first.
        /// </summary>
        private bool CanContinue()
        {
            bool allConditionsOk = false;

            if (!string.IsNullOrEmpty(InvalidReconciliationReason))
            {
                allConditionsOk = true;
            }
            if (RequireOtherReconciliationReason)
            {
                allConditionsOk = !string.IsNullOrWhiteSpace(OtherInvalidReconciliationReason);
            }
            return !ShouldShowInvalidReconciliationReason || allConditionsOk;
        }

        /// <summary>
        /// Order matters here: the reasons list and the trip must be set before the statistics are
        /// built, because PopulateMeterTxnTotals uses _vehicleRefID and PopulateMeterStats reads
        /// the trip's pre-trip totalizers. IsReconciliationRequired runs last because it depends on
        /// both.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            this.originalParams = parameters;

            // The preference holds the reasons as one pipe-separated string; "Other" is appended
            // when it is missing, so the free-text option is always offered.
            var reasons = new List<string>(database.GetPreferenceValue<string>(AppConstants.g_RECONCILIATION_REASON_LIST_PREFERENCE_KEY,
                AppConstants.g_DEFAULT_RECONCILIATION_REASONS).Split('|'));
            if (!reasons.Contains("Other"))
            {
                reasons.Add("Other");
            }
            ReconciliationReasonsList = reasons;

            if (parameters.ContainsKey("trip"))
            {
                Trip = parameters.GetValue<Trip>("trip");
                if (_trip != null)
                {
                    // A trailer takes precedence over the tractor vehicle: reconciliation is done
                    // against the trailer's transactions whenever TrailerRefId is set.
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
                    instrumentation.Error("No trip found to complete", null, "MOBILE", null, null);
                    throw new Exception("No trip found to complete");
                }
            }
            else
            {
                throw new NavigationParameterException("trip", string.Format(AppResources.Global_GenericParameterMissingFormat, "trip"));
            }

            // A missing totalizer list is treated as empty, which makes IsReconciliationRequired
            // report that no reconciliation is needed.
            if (parameters.ContainsKey("totalizers"))
            {
                _totalizers = parameters.GetValue<List<TotalizerViewModel>>("totalizers");
            }
            else
            {
                _totalizers = new List<TotalizerViewModel>();
            }

            PopulateMeterStats();
            PopulateMeterTxnTotals();

            IsReconciliationRequired();
        }

        /// <summary>
        /// Runs after InitializeAsync has set ShouldShowReconciliationScreen. On a back navigation
        /// the page stays put, so the user does not bounce forward again. A mismatch always sets
        /// the screen flag, so the auto-continue path never needs a reason and never records an
        /// audit.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // If the user is not navigating back and the reconciliation screen
            // isn't needed, simulate the continue button being invoked
            if (parameters.GetNavigationMode() != NavigationMode.Back
                && !ShouldShowReconciliationScreen)
            {
                await HandleNextCommand();
            }
        }

        #region Bindable Properties

        public ICommand NextCommand { get; private set; }
        public ICommand BackCommand { get; private set; }

        private Trip _trip;
        /// <summary>
        /// Gets or sets the trip
        /// </summary>
        public Trip Trip
        {
            get => _trip;
            set => SetProperty(ref _trip, value);
        }

        private List<string> _reconciliationReasons;
        public List<string> ReconciliationReasonsList
        {
            get { return _reconciliationReasons; }
            set { SetProperty(ref _reconciliationReasons, value); }
        }

        private string _invalidReconciliationReason;
        public string InvalidReconciliationReason
        {
            get { return _invalidReconciliationReason; }
            set
            {
                // The callback keeps RequireOtherReconciliationReason in step with the selected
                // reason: it is true only while the selection is exactly "Other".
                SetProperty(ref _invalidReconciliationReason, value, ()
                    => RequireOtherReconciliationReason = _invalidReconciliationReason == "Other"
                );
            }
        }

        private string _otherInvalidReconciliationReason;
        public string OtherInvalidReconciliationReason
        {
            get { return _otherInvalidReconciliationReason; }
            set { SetProperty(ref _otherInvalidReconciliationReason, value); }
        }

        private bool _requireOtherReconciliationReason;
        public bool RequireOtherReconciliationReason
        {
            get { return _requireOtherReconciliationReason; }
            set { SetProperty(ref _requireOtherReconciliationReason, value); }
        }

        private bool _shouldShowReconciliationScreen;
        public bool ShouldShowReconciliationScreen
        {
            get { return _shouldShowReconciliationScreen; }
            set { SetProperty(ref _shouldShowReconciliationScreen, value); }
        }

        private bool _shouldShowInvalidReconciliationReason;
        public bool ShouldShowInvalidReconciliationReason
        {
            get { return _shouldShowInvalidReconciliationReason; }
            set { SetProperty(ref _shouldShowInvalidReconciliationReason, value); }
        }

        //The collection of stats data for each meter
        private ObservableCollection<MeterStatsViewModel> _meterStats;

        /// <summary>
        /// Gets or sets the collection of stats data for each meter
        /// </summary>
        public ObservableCollection<MeterStatsViewModel> MeterStats
        {
            get { return _meterStats; }
            set
            {
                SetProperty(ref _meterStats, value);
            }
        }

        //The stats data for the sum of all meters
        private MeterStatsTotalsViewModel _meterStatsTotals;

        /// <summary>
        /// Gets or sets the stats data for the sum of all meters
        /// </summary>
        public MeterStatsTotalsViewModel MeterStatsTotals
        {
            get { return _meterStatsTotals; }
            set
            {
                SetProperty(ref _meterStatsTotals, value);
            }
        }

        //The collection of stats data for each transaction type
        private ObservableCollection<TxnStatsViewModel> _txnStats;

        /// <summary>
        /// Gets or sets the collection of stats data for each transaction type
        /// </summary>
        public ObservableCollection<TxnStatsViewModel> TxnStats
        {
            get { return _txnStats; }
            set
            {
                SetProperty(ref _txnStats, value);
            }
        }

        //The total quantity across all transaction types
        private float _txnStatsTotal;

        /// <summary>
        /// Gets or sets the total quantity across all transaction types
        /// </summary>
        public float TxnStatsTotal
        {
            get { return _txnStatsTotal; }
            set
            {
                SetProperty(ref _txnStatsTotal, value);
            }
        }
        #endregion Bindable Properties

        /// <summary>
        /// Records the discrepancy only when a reason was required. The parameters are then copied
        /// key by key into a new parameter set, so the summary page receives everything this page
        /// was given.
        /// </summary>
        private async Task HandleNextCommand()
        {
            if (ShouldShowInvalidReconciliationReason)
            {
                RecordReconciliationAuditAndEvent();
            }

            var navParams = new NavigationParameters();

            foreach (string key in originalParams.Keys)
            {
                navParams.Add(key, originalParams[key]);
            }

            var res = await navigationService.NavigateAsync("PosttripSummaryPage", navParams, useModalNavigation:false);
            // A failed navigation is reported to the user and logged against the trip using the
            // exception message from the navigation result.
            if (!res.Success)
            {
                await userDialogs.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "post trip summary page", res.Exception.Message), AppResources.Global_NavigationErrorTitle);
                instrumentation.Error(
                    "Error opening post trip summary page: " + res.Exception.Message, res.Exception, "MOBILE", _trip.TripRefId, "Trip");
            }
        }


        /// <summary>
        /// When there are meter totalizers, compares the rounded meter total with the rounded
        /// transaction total through pODHelpers. A mismatch always shows the screen and asks for a
        /// reason. A match shows the screen only if the preference enables it. With no totalizers,
        /// both flags end up false.
        /// </summary>
        private bool IsReconciliationRequired()
        {
            bool showReconciliationScreen = false;
            bool meterQtyMatchesInvQty = true;

            if (_totalizers.Count > 0)
            {
                // The transaction statistics were already built in InitializeAsync, so this
                // returns the cached TxnStatsTotal rather than querying again.
                _txnTotal = GetTotalProductDeliveredAccordingToTxns();
                _metersTotal = GetTotalProductDeliveredAccordingToMeters();
                meterQtyMatchesInvQty = pODHelpers.DoesMeterQtyMatchInvQty(_metersTotal, _txnTotal);
                if (meterQtyMatchesInvQty)
                {
                    // Quantities match: show the reconciliation screen only if the preference asks for it
                    showReconciliationScreen = database.GetPreferenceValue<bool>(AppConstants.g_SHOW_INV_RECONCILIATION_RPT_IN_POST_TRIP_PREFERENCE_KEY, AppConstants.g_SHOW_INV_RECONCILIATION_RPT_IN_POST_TRIP_DEFAULT_VALUE);
                }
                else
                {
                    showReconciliationScreen = true;
                }
            }

            if (showReconciliationScreen)
            {
                // Rebuilds both sets of statistics just before the screen becomes visible.
                PopulateMeterStats();
                PopulateMeterTxnTotals();
            }

            ShouldShowReconciliationScreen = showReconciliationScreen;
            ShouldShowInvalidReconciliationReason = !meterQtyMatchesInvQty;
            return showReconciliationScreen;
        }

        /// <summary>
        /// Builds one row per totalizer. Each row pairs the trip's pre-trip reading for that meter
        /// ID with the current totalizer value, and a missing value becomes 0 on either side. The
        /// totals row sums the pre-trip, post-trip and delta values across all rows.
        /// </summary>
        private void PopulateMeterStats()
        {
            ObservableCollection<MeterStatsViewModel> meterStats = new ObservableCollection<MeterStatsViewModel>();

            int meterCount = _totalizers.Count;

            for (int i = 0; i < meterCount; i++)
            {
                MeterStatsViewModel model = new MeterStatsViewModel
                {
                    Name = _totalizers[i].MeterName,
                    PreTripValue = Convert.ToDecimal(_trip.GetPreTripTotalizerValue(_totalizers[i].MeterId) ?? 0),
                    PostTripValue = _totalizers[i].Totalizer ?? 0,
                };
                meterStats.Add(model);
            }

            MeterStats = meterStats;
            MeterStatsTotals = new MeterStatsTotalsViewModel(
                MeterStats.Sum(s => s.PreTripValue),
                MeterStats.Sum(s => s.PostTripValue),
                MeterStats.Sum(s => s.Delta));
        }

        /// <summary>
        /// Returns the current totalizer reading for the meter at this list position, or 0 when the
        /// list is null, the index is past the end, or the reading is null.
        /// </summary>
        public float GetMeterValue(int meterIndex)
        {
            if (_totalizers != null && _totalizers.Count > meterIndex)
            {
                return Convert.ToSingle(_totalizers[meterIndex].Totalizer ?? 0);
            }

            return 0;
        }

        /// <summary>
        /// Gives the quantity a meter moved during the trip as current reading minus pre-trip
        /// reading. For example, a pre-trip reading of 1000.5 and a current reading of 1250.5 give
        /// 250.0.
        /// </summary>
        protected float GetMeterDelta(int meterIndex, int meterId)
        {
            return GetMeterValue(meterIndex) - Convert.ToSingle(_trip.GetPreTripTotalizerValue(meterId) ?? 0);
        }

        /// <summary>
        /// Populate the model that stores the total qty moved (according to invTxns) for each unique MeterTxnType for this trip.
        /// Txn types (e.g. Pump-in, Recovery) that have no activity will have a 0 qty
        /// </summary>
        private void PopulateMeterTxnTotals()
        {
            // The five transaction types are listed explicitly, so types with no activity still
            // show a row with their quantity from pODHelpers.
            var txnStats = new ObservableCollection<TxnStatsViewModel>
                {
                    new TxnStatsViewModel { MeterTxnType = MeterTxnType.PumpOutToDest },
                    new TxnStatsViewModel { MeterTxnType = MeterTxnType.PumpInFromSupplier },
                    new TxnStatsViewModel { MeterTxnType = MeterTxnType.Recovery },
                    new TxnStatsViewModel { MeterTxnType = MeterTxnType.DeliveryToTrailer },
                    new TxnStatsViewModel { MeterTxnType = MeterTxnType.BalanceToTrailer }
                };

            foreach (var stat in txnStats)
            {
                stat.Qty = pODHelpers.CalcTotalProductDeliveredAccordingToTxns(_vehicleRefID, stat.MeterTxnType);
            }
            TxnStats = txnStats;
            // TxnStatsTotal is what GetTotalProductDeliveredAccordingToTxns later rounds and
            // compares with the meters.
            TxnStatsTotal = txnStats.Sum(s => s.Qty);
        }

        /// <summary>
        /// Calculates the total amount of fuel dispensed or delivered from transactions.
        /// </summary>
        private float GetTotalProductDeliveredAccordingToTxns()
        {
            // Builds the statistics lazily if they have not been populated yet.
            if (TxnStats == null)
            {
                PopulateMeterTxnTotals();
            }
            // Rounds to two decimals so that tiny float differences are not compared; for example,
            // 249.996 becomes 250.0.
            return (float)Math.Round(TxnStatsTotal, 2);
        }

        /// <summary>
        /// Calculates the total amount of fuel dispensed or delivered from the meters.
        /// </summary>
        private float GetTotalProductDeliveredAccordingToMeters()
        {
            // Sums every meter's delta and rounds once at the end. For example, deltas of 120.004
            // and 130.0 give 250.0.
            float total = 0f;

            int meterCount = _totalizers.Count;

            for (int i = 0; i < meterCount; i++)
            {
                total += GetMeterDelta(i, _totalizers[i].MeterId);
            }
            return (float)Math.Round(total, 2);
        }

        /// <summary>
        /// Returns false without writing anything when "Other" is chosen with blank text.
        /// CanContinue normally blocks that case before this runs.
        /// </summary>
        private bool RecordReconciliationAuditAndEvent()
        {
            if (InvalidReconciliationReason == "Other" && string.IsNullOrWhiteSpace(OtherInvalidReconciliationReason))
            {
                return false;
            }

            // A free-text reason is logged as "Other: " followed by the trimmed text.
            var loggedReason = InvalidReconciliationReason == "Other" ? $"Other: {OtherInvalidReconciliationReason.Trim()}" : InvalidReconciliationReason;
            var category = "INVENTORY_RECONCILIATION";
            // The discrepancy is meters minus transactions, so a positive value means the meters
            // moved more than was recorded. For example, 250.0 minus 245.5 gives 4.5, formatted to
            // one decimal in the message.
            var discrepancy = _metersTotal - _txnTotal;
            var message = $"There was a discrepancy of '{discrepancy:N1}' between the gross total differences ('{_metersTotal:N1}') and the total " +
                          $"amount of product moved ('{_txnTotal:N1}') for trip '{Trip.TripCode}'.  Reason: {loggedReason}";

            // The same message goes to a local audit record at warning level linked to the trip,
            // and to an event message that uses the current UTC time for both of its timestamps.
            database.CreateAuditRecord(
                message,
                category,
                LogLevel.Warn,
                _trip.TripRefId,
                "Trip");

            pODHelpers.CreateEventMessage(category, message, DateTime.UtcNow, DateTime.UtcNow, Trip.TripRefId, null);

            return true;
        }

        #region IDisposeable Support
        /// <summary>
        /// Overrides Dispose with an empty body.
        /// </summary>
        public override void Dispose() { }
        #endregion
    }
}
