/*
 * Holds the editable state of one asset's fueling record and keeps it in step with an
 * AssetFillingRecord. Assigning AssetFill copies the record into bindable properties, and
 * GetFillingRecord writes those values back into the same record object and returns it.
 * BeginAmount, EndAmount and Quantity recompute one another in their setters so that end minus
 * begin equals quantity. The override command asks for a new quantity, saves the record, adjusts
 * BOL and compartment inventory by the difference, publishes WetHosingOverrideEvent and writes an
 * audit entry. The edit command lets the user pick one asset reading and change its value in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Helpers;
using Humanizer;
using Acr.UserDialogs;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Events;
using Prism.Events;

namespace obbeRa.ViewModels
{
    public partial class WetHosingViewModel : BindableBase
    {
        #region -- Member Variables --
        private string _assetBarcode;
        private string _assetDescription;
        private string _assetId;
        private string _unitNumber;
        
        //
        // Filling variables
        //
        private string _compartment;
        private string _bolNumber;
        private double _beginTotalizer;
        private double _beginAmount;
        private double _endTotalizer;
        private double _endAmount;
        private double _quantity;
        private decimal _previousFillQuantity;
        private decimal _capacity;
        private float _pctFull;
        private string _comments;
        private DateTime _pumpOnTime;
        private DateTime _pumpOffTime;
        private Guid _itemRefId;
        private bool _isManual;
        private bool _isDropSale;
        private bool _isFull;
        private bool _isTransport;
        private bool _wasScanned;
        private AssetFillingRecord _assetFill;
        private bool _isTank;
        private bool _allowOverride;
        private bool _isNew;
        private Guid _assetRefId;
        private bool _canEdit;
        private int _meterNumber;

        // -- Injections --
        private readonly IAppSettings settings;
        private readonly IDeliveryDb database;
        private readonly IPODHelpers podHelpers;
        private readonly IUserDialogs userDialogs;
        private readonly IUserPrompts userPrompts;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// The readings are changed in place by EditAssetReadingCommandHandler; the list itself is
        /// not replaced there.
        /// </summary>
        private List<AssetReading> _assetReadings;
        #endregion

        public WetHosingViewModel(IAppSettings settings, IDeliveryDb database, IUserPrompts userPrompts, IPODHelpers podHelpers, IUserDialogs userDialogs, AssetFillingRecord assetFill, IEventAggregator eventAggregator)
        {
            this.userDialogs = userDialogs;
            this.podHelpers = podHelpers;
            this.settings = settings;
            this.database = database;
            this.userPrompts = userPrompts;
            this.eventAggregator = eventAggregator;

            // Default only: the AssetFill assignment below overwrites it with the record's IsFull.
            _isFull = true;

            // Read once per instance, so a preference change later does not alter CanOverride for
            // an existing view model.
            _allowOverride = this.database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_OVERRIDE_FLEET_FUELING_PREFERENCE_KEY, AppConstants.g_ALLOW_OVERRIDE_FLEET_FUELING_DEFAULT_VALUE);

            // Prism re-queries CanOverride whenever IsManual, CanEdit or IsNew raises
            // PropertyChanged; changes to other inputs of CanOverride do not re-query it by
            // themselves.
            OverrideDeliveredQuantityCommand = new DelegateCommand(async () => await OverrideDeliveredQuantityCommandHandler(), () => CanOverride)
                .ObservesProperty<bool>(() => IsManual)
                .ObservesProperty(() => CanEdit)
                .ObservesProperty<bool>(() => IsNew);

            EditAssetReadingCommand = new DelegateCommand(async () => await EditAssetReadingCommandHandler(), () => CanEdit)
                .ObservesProperty<bool>(() => CanEdit);

            // Starts empty so the edit command always has a list to project over.
            AssetReadings = new List<AssetReading>();

            // Goes through the property, not the field, so the SetProperty callback copies the
            // record into the properties. A non-null record must have AssetRefId set, because the
            // callback reads .Value.
            AssetFill = assetFill;
            CanEdit = true;
        }

        #region -- Command Handlers --
        /// <summary>
        /// Only a successful parse that is 80,000 or less is saved. Cancel, non-numeric text and
        /// larger values all leave the record and inventory unchanged.
        /// </summary>
        private async Task OverrideDeliveredQuantityCommandHandler()
        {
            IPromptResult result = await userPrompts.PromptAsync(AppResources.WethosingViewModel_OverridePromptText, AppResources.WethosingViewModel_OverridePromptTitle,
                                        AppResources.Global_Update, AppResources.Global_Cancel, AppResources.Global_Quantity, inputType: (int)Acr.UserDialogs.InputType.DecimalNumber);
            if (result.Ok)
            {
                // Captured before Quantity changes, so the delta and the audit text can show both
                // values.
                double oldVal = Quantity;
                if (double.TryParse(result.Text, out double newVal))
                {
                    // There is a compartment that can hold 80,000 so by enforcing it not being larger than 80,000 that will avoid error entries
                    if (newVal > 80000d)
                    {
                        await userPrompts.AlertAsync(AppResources.ManualMeteredDeliveryPage_EnterMeterValueTooLargeAlertText, AppResources.Global_Invalid);
                    }
                    else
                    {
                        Quantity = newVal;
                        // Old minus new. For example, 50.0 overridden to 42.5 gives 7.5, and 50.0
                        // raised to 60.0 gives -10.0. The inventory helpers receive this rounded
                        // to one decimal.
                        double delta = -(newVal - oldVal);
                        // Quantity was assigned just above, so the returned record already carries
                        // the new amount, rounded to three places.
                        AssetFillingRecord record = GetFillingRecord();

                        // Get the order detail record, need to check if our order is not a pickup (this has to be done to populate parameter isPickup on SaveAssetFillRecord method) 
                        var orderDetailRecord = this.database.GetOrderDetail(_assetFill.OrderDetailRefId);
                        this.database.SaveAssetFillRecord(record, orderDetailRecord.IsPickup);

                        // Get order number for audit log since that will make it more clear
                        var orderNumber = database.GetOrderNumberForOrderDetail(_assetFill.OrderDetailRefId);

                        //-- update BOL or compartment inventory --/
                        if (!String.IsNullOrWhiteSpace(BolNumber))
                            podHelpers.UpdateBolInventory(ItemRefId, BolNumber, Math.Round(delta, 1));

                        // Runs independently of the BOL update, so a record with both a BOL number
                        // and a compartment adjusts both inventories.
                        if (!String.IsNullOrWhiteSpace(Compartment))
                            podHelpers.UpdateCompartmentInventory(ItemRefId, Compartment, Math.Round(delta, 1), this.AssetFill.OrderDetailRefId, "OrderDetail");

                        // raise event to update list view
                        if (delta != 0)
                            eventAggregator.GetEvent<WetHosingOverrideEvent>().Publish();

                        //-- add an audit entry --/
                        database.CreateAuditRecord($"'{settings.UserName}' overrode filling record for asset '{AssetId}' in order '{orderNumber}': old value={oldVal:F3}, new value={newVal:F3}", AppConstants.g_AUDITTYPE_FLEET_FUELING_OVERRIDE, LogLevel.Trace, _assetFill.OrderDetailRefId, "OrderDetail");
                    }
                }
                else
                {
                    // Non-numeric input only shows an alert; nothing is saved.
                    await userPrompts.AlertAsync(AppResources.WethosingViewModel_NotANumberAlertText, AppResources.Global_Invalid);
                }
            }
        }

        private async Task EditAssetReadingCommandHandler()
        {
            // Supplies display names for the reading types on this asset.
            var _masterAssetReadings = podHelpers.GetMasterAssetReadingList();

            // A deferred LINQ query: each enumeration (the action-sheet labels and the later
            // FirstOrDefault) runs the master-list lookup again.
            var readingsToEdit = AssetReadings.Select(ar =>
            {
                var readingType = ar.ReadingType;
                var readingName = _masterAssetReadings.FirstOrDefault(r => r.ReadingTypeValue.Equals(readingType, StringComparison.OrdinalIgnoreCase))?.ReadingTypeName ?? readingType; // readingTypeName or readingType. find RT in _masterAssetReadings, if not found readingName is readingType
                return new Tuple<string, string>(readingType, readingName);
            });

            // Returns the text of the chosen button, which is a display name or the cancel text.
            var readingToEditSelection = await userDialogs.ActionSheetAsync(AppResources.WethosingViewModel_EditReadingActionSheetTitle,
                                                                            AppResources.Global_Cancel, null, null,
                                                                            readingsToEdit.Select(r => r.Item2).ToArray());

            if (readingToEditSelection == AppResources.Global_Cancel)
                return;

            // Matches back by display name, so if two readings share a name the first one is used.
            var readingsToEditSelection = readingsToEdit.FirstOrDefault(i => i.Item2 == readingToEditSelection);

            if (readingToEditSelection != null)
            {
                // Compares reading types with ordinal, case-sensitive ==, unlike the
                // case-insensitive name lookup above.
                var readingToEdit = AssetReadings.FirstOrDefault(ar => ar.ReadingType == readingsToEditSelection.Item1);

                if (readingToEdit != null)
                {
                    PromptResult promptResult = null;
                    bool rdgIsValid = false;
                    // Prefills the current value with one decimal, so 12.34 shows as "12.3". The
                    // placeholder shows the raw reading type.
                    var promptConfig = new PromptConfig()
                                        .SetMessage(String.Format(AppResources.WethosingViewModel_EditAssetReadingPromptTextFormat, readingsToEditSelection.Item2, _assetBarcode))
                                        .SetTitle(readingsToEditSelection.Item2)
                                        .SetOkText(AppResources.Global_Ok.ToUpper())
                                        .SetCancelText(AppResources.Global_Cancel)
                                        .SetPlaceholder(readingsToEditSelection.Item1)
                                        .SetText(readingToEdit.ReadingValue.ToString("F1"))
                                        .SetInputMode(Acr.UserDialogs.InputType.DecimalNumber);

                    // Repeats until the user presses OK with text that parses as a double, so
                    // cancelling reopens the prompt.
                    do
                    {
                        promptResult = await userDialogs.PromptAsync(promptConfig);
                        if (promptResult.Ok && Double.TryParse(promptResult.Text, out Double val))
                        {
                            rdgIsValid = true;
                        }
                    }
                    while (!promptResult.Ok || !rdgIsValid);

                    // Parses the same text that TryParse accepted, under the current culture, and
                    // changes the AssetReading object itself rather than replacing the list.
                    readingToEdit.ReadingValue = Convert.ToDouble(promptResult.Text);
                }
            }
        }
        #endregion

        #region -- Public Methods --
        /// <summary>
        /// Writes into the same instance held by AssetFill and returns it, so anyone holding that
        /// record sees the changes. Quantity is rounded to three decimals, so 12.34567 becomes
        /// 12.346. Capacity, PreviousFillQuantity, BeginAmount and EndAmount are not written.
        /// </summary>
        public AssetFillingRecord GetFillingRecord()
        {
            _assetFill.AssetRefId = _assetRefId;
            _assetFill.Compartment = _compartment;
            _assetFill.BolNumber = _bolNumber;
            _assetFill.AssetBarcode = _assetBarcode;
            _assetFill.CustomerAssetId = _assetId;
            _assetFill.UnitNumber = _unitNumber;
            _assetFill.AssetDescription = _assetDescription;
            _assetFill.StartTime = _pumpOnTime;
            _assetFill.EndTime = _pumpOffTime;
            _assetFill.Quantity = Math.Round(_quantity, 3);
            _assetFill.IsManual = _isManual;
            _assetFill.ItemRefId = ItemRefId;
            _assetFill.IsFull = IsFull;
            _assetFill.IsDropSale = IsDropSale;
            _assetFill.PctFull = PctFull;
            _assetFill.IsTank = IsTank;
            _assetFill.BeginTotalizer = _beginTotalizer;
            _assetFill.EndTotalizer = _endTotalizer;
            _assetFill.MeterNumber = _meterNumber;
            _assetFill.WasScanned = _wasScanned;
            _assetFill.Comments = _comments;
            return _assetFill;
        }

        #endregion

        #region -- Public Properties --
        public ICommand OverrideDeliveredQuantityCommand { get; private set; }
        public ICommand EditAssetReadingCommand { get; private set; }

        public AssetFillingRecord AssetFill
        {
            get => _assetFill;
            set
            {
                // The callback runs only when a different record reference is assigned; assigning
                // the same object again does not copy it again.
                SetProperty(ref _assetFill, value, () =>
                {
                    this.AssetId = _assetFill.CustomerAssetId;
                    this.UnitNumber = _assetFill.UnitNumber;
                    this.Barcode = _assetFill.AssetBarcode;
                    this.Description = _assetFill.AssetDescription;
                    this.Compartment = _assetFill.Compartment;
                    this.BolNumber = _assetFill.BolNumber;
                    // The Quantity setter sets EndAmount to the current BeginAmount plus this
                    // quantity; BeginAmount itself is not loaded from the record.
                    this.Quantity = _assetFill.Quantity;
                    this.PumpOffTime = _assetFill.EndTime;
                    this.PumpOnTime = _assetFill.StartTime;
                    this.IsManual = _assetFill.IsManual;
                    // AssetRefId is nullable on the record; .Value throws
                    // InvalidOperationException when it has no value.
                    this.AssetRefId = _assetFill.AssetRefId.Value;
                    this.ItemRefId = _assetFill.ItemRefId;
                    this.IsDropSale = _assetFill.IsDropSale;
                    this.IsFull = _assetFill.IsFull;
                    this.Capacity = _assetFill.Capacity;
                    this.PctFull = _assetFill.PctFull;
                    this.IsTank = _assetFill.IsTank;
                    this.BeginTotalizer = _assetFill.BeginTotalizer;
                    this.EndTotalizer = _assetFill.EndTotalizer;
                    this.MeterNumber = _assetFill.MeterNumber;
                    this.WasScanned = _assetFill.WasScanned;
                    this.Comments = _assetFill.Comments;
                });
            }
        }

        /// <summary>
        /// All four conditions must hold, so a transport asset or a non-manual fill can never be
        /// overridden.
        /// </summary>
        public bool CanOverride
        {
            get => _allowOverride && CanEdit && IsManual && !IsTransport;
        }

        public bool CanEdit
        {
            get => _canEdit;
            set => SetProperty(ref _canEdit, value);
        }

        public Guid AssetRefId
        {
            get => _assetRefId;
            set => SetProperty(ref _assetRefId, value);
        }

        /// <summary>
        /// Liquid ID from customer's system
        /// </summary>
        public string AssetId
        {
            get => _assetId;
            set => SetProperty(ref _assetId, value);
        }

        /// <summary>
        /// The Unit # or Unit ID
        /// </summary>
        public string UnitNumber
        {
            get => _unitNumber;
            set => SetProperty(ref _unitNumber, value);
        }

        public Color StatusColor
        {
            // Manual fills get the not-delivered status color; all others get the default.
            get => IsManual ? Color.FromHex(AppConstants.STATUS_COLOR_NOT_DELIVERED) : Color.FromHex(AppConstants.STATUS_COLOR_DEFAULT);
        }

        /// <summary>
        /// Liquid barcode
        /// </summary>
        public string Barcode
        {
            get => _assetBarcode;
            set => SetProperty(ref _assetBarcode, value);
        }

        public string Description
        {
            get => _assetDescription;
            set => SetProperty(ref _assetDescription, value);
        }

        /// <summary>
        /// If asset is a transport, indicates which compartment this item is being fueled into
        /// </summary>
        public string Compartment
        {
            get => _compartment;
            set => SetProperty(ref _compartment, value);
        }

        /// <summary>
        /// If asset is a transport, indicates the BOL # that the corresponding CompartmentFilling is associated with
        /// </summary>
        public string BolNumber
        {
            get => _bolNumber;
            set => SetProperty(ref _bolNumber, value);
        }

        public double BeginTotalizer
        {
            get => _beginTotalizer;
            set => SetProperty(ref _beginTotalizer, value);
        }

        /// <summary>
        /// Keeps EndAmount at or above BeginAmount and recomputes Quantity as their difference.
        /// </summary>
        public double BeginAmount
        {
            get => _beginAmount; 
            set
            {
                if (value.Equals(_beginAmount))
                    return;

                _beginAmount = value;

                // For example, with begin 0 and end 30, setting begin to 40 raises end to 40 and
                // leaves quantity 0.
                if (_endAmount < _beginAmount)
                {
                    _endAmount = _beginAmount;
                    RaisePropertyChanged(nameof(EndAmount));
                }

                RaisePropertyChanged(nameof(BeginAmount));

                // Writes the field directly, because the Quantity setter's callback would
                // recompute EndAmount from Quantity again.
                _quantity = _endAmount - _beginAmount;
                RaisePropertyChanged(nameof(Quantity));
            }
        }

        public double EndTotalizer
        {
            get => _endTotalizer;
            set => SetProperty(ref _endTotalizer, value);
        }

        /// <summary>
        /// Clamps to BeginAmount after the equality check, so the stored value can differ from what
        /// was assigned.
        /// </summary>
        public double EndAmount
        {
            get => _endAmount; 
            set
            {
                if (value.Equals(_endAmount))
                    return;

                _endAmount = value;

                // For example, with begin 100, assigning 90 stores 100 and yields quantity 0.
                if (_endAmount < _beginAmount)
                {
                    _endAmount = _beginAmount;
                }

                RaisePropertyChanged(nameof(EndAmount));

                // Bypasses the Quantity setter for the same reason as in BeginAmount.
                _quantity = _endAmount - _beginAmount;
                RaisePropertyChanged(nameof(Quantity));
            }
        }

        public int MeterNumber
        {
            get => _meterNumber;
            set => SetProperty(ref _meterNumber, value);
        }

        public decimal Capacity
        {
            get => _capacity;
            set => SetProperty(ref _capacity, value);
        }

        public DateTime PumpOnTime
        {
            get => _pumpOnTime;
            // The duration values derive from both pump times, so either time changing must notify
            // both.
            set => SetProperty(ref _pumpOnTime, value, () =>
            {
                RaisePropertyChanged(nameof(PumpDuration));
                RaisePropertyChanged(nameof(PumpDurationString));
            });
        }

        public DateTime PumpOffTime
        {
            get => _pumpOffTime;
            set => SetProperty(ref _pumpOffTime, value, () =>
            {
                RaisePropertyChanged(nameof(PumpDuration));
                RaisePropertyChanged(nameof(PumpDurationString));
            });
        }

        public TimeSpan PumpDuration
        {
            // Negative when the pump-off time is earlier than the pump-on time.
            get => _pumpOffTime - _pumpOnTime;
        }

        public LocalizedString PumpDurationString
        {
            // Built from a delegate, so the text is formatted when read. Humanize with precision 1
            // keeps only the largest unit, so 1 h 25 min shows as a single hours value. The start
            // time is converted to local time for display.
            get => new LocalizedString(() => String.Format(AppResources.WethosingViewModel_PumpDurationStringFormat, _pumpOnTime.ToLocalTime(), PumpDuration.Humanize(1, culture: AppResources.Culture, maxUnit: Humanizer.Localisation.TimeUnit.Week, minUnit: Humanizer.Localisation.TimeUnit.Millisecond)));
        }

        public bool IsManual
        {
            get => _isManual;
            set => SetProperty(ref _isManual, value);
        }

        public bool IsTank
        {
            get => _isTank;
            set => SetProperty(ref _isTank, value);
        }

        public bool IsDropSale
        {
            get => _isDropSale;
            set => SetProperty(ref _isDropSale, value);
        }

        public bool IsFull
        {
            get => _isFull;
            set => SetProperty(ref _isFull, value);
        }

        public float PctFull
        {
            get => _pctFull;
            set => SetProperty(ref _pctFull, value);
        }

        public double Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value, () =>
            {
                // Keeps the invariant end equals begin plus quantity. For example, begin 100 and
                // quantity 25 give end 125.
                _endAmount = _beginAmount + _quantity;
                RaisePropertyChanged(nameof(EndAmount));
            });
        }

        public decimal PreviousFillQuantity
        {
            get => _previousFillQuantity;
            set => SetProperty(ref _previousFillQuantity, value);
        }

        /// <summary>
        /// Starts as an empty list from the constructor; only the reading values are edited by the
        /// edit command.
        /// </summary>
        public List<AssetReading> AssetReadings
        {
            get => _assetReadings;
            set => SetProperty(ref _assetReadings, value);
        }

        public bool IsNew
        {
            get => _isNew;
            set => SetProperty(ref _isNew, value);
        }

        public bool WasScanned
        {
            get => _wasScanned;
            set => SetProperty(ref _wasScanned, value);
        }

        public Guid ItemRefId
        {
            get => _itemRefId;
            set => SetProperty(ref _itemRefId, value);
        }

        public string Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        /// <summary>
        /// Not copied from the record. It is set only through this property and blocks overriding
        /// when true.
        /// </summary>
        public bool IsTransport
        {
            get => _isTransport;
            set => SetProperty(ref _isTransport, value);
        }
        #endregion
    }
}
