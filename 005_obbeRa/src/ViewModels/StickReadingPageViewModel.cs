/*
 * Backs a page for entering a tank's before and after stick readings, each typed as a number plus
 * a fraction picked from a list. InitializeAsync takes the reading and tank details from
 * navigation parameters and spreads them over bindable properties through the Reading setter. The
 * two text-changed commands switch each fraction picker off once its number holds a decimal
 * separator. Save and Close run IsValidForm, then GetStickReading copies the edited values back
 * into the same StickReading object, which is stored through IDeliveryDb before navigating back.
 * The State flags decide which readings are parsed and compared.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Acr.UserDialogs;
using obbeRa;
using obbeRa.Components.Extensions;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Holds one StickReading, taken from navigation and written back on save; every other field is
    /// an editable copy of part of it.
    /// </summary>
    public class StickReadingPageViewModel : ViewModelBase
    {
        StickReading _reading;
        StickReadingStates _state;

        /// <summary>
        /// How Close behaves: PreferYes saves without asking, and any other value shows a confirm
        /// prompt. It is Alert when the caller passes no preference.
        /// </summary>
        private TriStateSettingsPreferences _preference;

        /// <summary>
        /// Reverses the ordering rule in IsValidForm: for a pickup the after reading may not exceed
        /// the before reading, otherwise it may not fall below it.
        /// </summary>
        private bool isPickup;

        readonly IUserDialogs userDialogs;
        readonly INavigationService navigationService;
        readonly IDeliveryDb database;
        private readonly IInstrumentation instrumentation;

        bool _beforeFractionEnabled;
        public bool BeforeFractionEnabled
        {
            get { return _beforeFractionEnabled; }
            set { SetProperty(ref _beforeFractionEnabled, value); }
        }
        bool _afterFractionEnabled;
        public bool AfterFractionEnabled
        {
            get { return _afterFractionEnabled; }
            set { SetProperty(ref _afterFractionEnabled, value); }
        }
        public ICommand SaveCommand { get; protected set; }
        public ICommand BeforeTextChangedCommand { get; private set; }
        public ICommand AfterTextChangedCommand { get; private set; }

        List<string> _tankShapes = new List<string>();
        List<string> _fractionList = new List<string>();
        /// <summary>
        /// The fraction list is copied into a new list, so changing FractionsList never alters the
        /// shared constant. TankShapeList takes the descriptions of the "TankType" lookups, and
        /// InitializeAsync relies on it having at least one entry.
        /// </summary>
        public StickReadingPageViewModel(
            INavigationService navigationService, 
            IUserDialogs userDialogs, 
            IDeliveryDb database,
            IUserPrompts userPrompts,
            IInstrumentation instrumentation)
        {
            this.instrumentation = instrumentation;
            this.userPrompts = userPrompts;
            this.database = database;
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            // Save runs only after validation passes; a failed check leaves the page open with the
            // alert that IsValidForm raised.
            SaveCommand = new DelegateCommand(async () =>
            {
                if (IsValidForm())
                    await Save();
            });
            BeforeTextChangedCommand = new DelegateCommand<string>(HandleBeforeTextChanged);
            AfterTextChangedCommand = new DelegateCommand<string>(HandleAfterTextChanged);
            TankShapeList = database.GetLookups("TankType").Select(l => l.Description).ToList();
            FractionsList = new List<string>(AppConstants.g_STICK_READING_FRACTIONS);
        }

        /// <summary>
        /// Treats blank input as "0", which leaves the picker on. In en-US, "12.5" switches
        /// AfterFraction off and resets it to the first list entry, so a typed decimal is never
        /// combined with a stale fraction. The reset expects FractionsList to be non-empty.
        /// </summary>
        private void HandleAfterTextChanged(string input)
        {
            string inputModified = "0";
            if(!string.IsNullOrWhiteSpace(input))
                inputModified = input;
            AfterFractionEnabled = !inputModified.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (inputModified.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                AfterFraction = _fractionList[0];
        }

        /// <summary>
        /// Same rule as HandleAfterTextChanged, but for the before number and its fraction picker.
        /// </summary>
        private void HandleBeforeTextChanged(string input)
        {
            string inputModified = "0";
            if (!string.IsNullOrWhiteSpace(input))
                inputModified = input;
            BeforeFractionEnabled = !inputModified.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (inputModified.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                BeforeFraction = _fractionList[0];

        }

        /// <summary>
        /// The first tank shape is a default that a "tankShape" parameter overrides, and First
        /// throws if the lookup list is empty. A missing "stickReading" parameter throws
        /// NavigationParameterException. Reading is assigned before State, so the switch in the
        /// Reading setter sees whatever _state held before this call.
        /// </summary>
        public override async System.Threading.Tasks.Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            TankShape = TankShapeList.First();
            if(!parameters.TryGetValue<StickReading>("stickReading",out var reading))
                throw new NavigationParameterException("stickReading",
                    string.Format(AppResources.Global_GenericParameterMissingFormat, "stickReading"));
            Reading = reading;

            if (parameters.TryGetValue<string>("tankId", out var tankId))
                TankId = tankId;
            // The tank id can be edited only when the caller did not pass one; a missing parameter
            // leaves the local null.
            IsTankIdEnabled = string.IsNullOrWhiteSpace(tankId);
            if (parameters.TryGetValue<string>("tankDescription", out var tankDesc))
                TankDescription = tankDesc;
            // Tests the property, not the parameter, so a description that came from the reading
            // also locks the field.
            IsTankDescriptionEnabled = string.IsNullOrWhiteSpace(TankDescription);
            if (parameters.TryGetValue<bool>("isBelowGround", out var belowGround))
                IsBelowGround = belowGround;
            if (parameters.TryGetValue<string>("tankShape", out var tankShape))
                TankShape = tankShape;

            if (!parameters.TryGetValue<TriStateSettingsPreferences>("preference", out _preference))
                _preference = TriStateSettingsPreferences.Alert;

            if (!parameters.TryGetValue<bool>("isPickup", out isPickup))
                isPickup = false;

            if (!parameters.TryGetValue("state", out StickReadingStates state))
                State = StickReadingStates.All;
            else
                State = state;
            // Called even though the State setter already calls it, because SetProperty skips its
            // callback when the new state equals the current one.
            InitState();
        }

        /// <summary>
        /// The three flags are computed from _state and have no setters, so they must be raised by
        /// name whenever the state changes.
        /// </summary>
        void InitState()
        {
            RaisePropertyChanged("BeforeOrAll");
            RaisePropertyChanged("AfterOrAll");
            RaisePropertyChanged("All");
        }

        /// <summary>
        /// Parses both readings again from their text and fraction, so a malformed number throws
        /// FormatException here, which Save catches. Water is derived from WaterReading rather than
        /// from the Water property: a WaterReading of 0.25 gives true, and 0 gives false. It
        /// mutates and returns the same object Reading holds.
        /// </summary>
        public StickReading GetStickReading()
        {
            _reading.TankID = _tankId;
            _reading.TankShape = _tankShape;
            _reading.TankDescription = _tankDesc;
            _reading.IsBelowGround = _isBelowGround;
            _reading.BeforeReading = GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction));
            _reading.AfterReading = GetReadingValueFromString(BuildReadingString(AfterReadingString, AfterFraction));
            _reading.MaxReading = _max;
            _reading.WaterReading = _waterReading;
            _reading.Water = _reading.WaterReading > decimal.Zero;
            _reading.Comment = _comments;
            _reading.BeforeReadingDateTime = _beforeReadingDate;
            _reading.AfterReadingDateTime = _afterReadingDate;

            return _reading;
        }

        public StickReading Reading
        {
            get { return _reading; }
            private set
            {
                // With the Before state the entry fields start at "0" and "0/8" and the water
                // reading at zero, ignoring the stored values. Any other state shows the stored
                // readings with two decimals, for example 12.5 becomes "12.50" and carries a
                // decimal separator, and the fractions keep their current values.
                SetProperty(ref _reading, value, () =>
                {
                    _reading = value;

                    TankId = _reading.TankID;
                    TankShape = _reading.TankShape;
                    IsBelowGround = _reading.IsBelowGround;
                    Max = _reading.MaxReading;
                    switch (_state)
                    {
                        case StickReadingStates.Before:
                            {
                                BeforeReadingString = "0";
                                AfterReadingString = "0";
                                BeforeFraction = "0/8";
                                AfterFraction = "0/8";
                                WaterReading = decimal.Zero;
                                break;
                            }
                        default:
                            {
                                BeforeReadingString = _reading.BeforeReading.ToString("F2");
                                AfterReadingString = _reading.AfterReading.ToString("F2");
                                WaterReading = _reading.WaterReading;
                                break;
                            }
                    }
                    TankDescription = _reading.TankDescription;
                    Comments = _reading.Comment;
                    BeforeReadingDate = _reading.BeforeReadingDateTime;
                    AfterReadingDate = _reading.AfterReadingDateTime;

                    Water = _reading.Water;

                }, "Reading");
            }
        }

        public bool IsEmpty
        {
            get
            {
                try
                {
                    // True only for a reading whose ID is 0 and whose before and after values both
                    // parse to 0, for example "0" with "0/8". The after check runs only when the
                    // before one is already zero.
                    var beforeZeroed = _reading.ID == 0 && GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction)).Equals(0d);
                    var afterZeroed = beforeZeroed && GetReadingValueFromString(BuildReadingString(AfterReadingString, AfterFraction)).Equals(0d);
                    return beforeZeroed && afterZeroed;
                }
                catch (FormatException)
                {
                    // Unparseable text also counts as empty.
                    return true;
                }
            }
        }
        
        public bool IsValid
        {
            get { return IsValidForm(); }
        }

        public bool BeforeOrAll
        {
            // Tests single bits, so a combined state makes more than one of these three flags
            // true.
            get { return (_state & StickReadingStates.Before) == StickReadingStates.Before; }
        }

        public bool AfterOrAll
        {
            get { return (_state & StickReadingStates.After) == StickReadingStates.After; }
        }

        public bool All
        {
            get { return (_state & StickReadingStates.All) == StickReadingStates.All; }
        }
        public StickReadingStates State { get { return _state; } set { SetProperty(ref _state, value, InitState); } }

        public List<string> TankShapeList
        {
            get { return _tankShapes; }
            private set { SetProperty(ref _tankShapes, value); }
        }

        public List<string> FractionsList
        {
            get { return _fractionList; }
            set { SetProperty(ref _fractionList, value); }
        }

        bool _isTankIdEnabled;
        public bool IsTankIdEnabled
        {
            get { return _isTankIdEnabled; }
            set { SetProperty(ref _isTankIdEnabled, value); }
        }

        string _tankId;

        public string TankId
        {
            get { return _tankId; }
            set { SetProperty(ref _tankId, value); }
        }

        decimal _waterReading;
        public decimal WaterReading { get { return _waterReading; } set { SetProperty(ref _waterReading, value); } }

        DateTime? _beforeReadingDate;
        public DateTime? BeforeReadingDate
        {
            get { return _beforeReadingDate; }
            set
            {
                SetProperty(ref _beforeReadingDate, value);

            }
            
        }

        double _beforeReading;

        public double BeforeReading
        {
            get { return _beforeReading; }
            set
            {
                SetProperty(ref _beforeReading, value);

            }
        }

        string _beforeReadingString;

        public string BeforeReadingString
        {
            get { return _beforeReadingString; }
            set
            {
                SetProperty(ref _beforeReadingString, value);

            }
        }

        string _beforeFraction;
        public string BeforeFraction
        {
            get { return _beforeFraction; }
            set
            {
                SetProperty(ref _beforeFraction, value);

            }
        }

        DateTime? _afterReadingDate;
        public DateTime? AfterReadingDate
        {
            get { return _afterReadingDate; }
            set
            {
                SetProperty(ref _afterReadingDate, value);
            }
        }


        double _afterReading;

        public double AfterReading
        {
            get { return _afterReading; }
            set
            {
                SetProperty(ref _afterReading, value);

            }
        }

        string _afterReadingString;

        public string AfterReadingString
        {
            get { return _afterReadingString; }
            set
            {
                SetProperty(ref _afterReadingString, value);

            }
        }

        string _afterFraction;
        public string AfterFraction
        {
            get { return _afterFraction; }
            set
            {
                SetProperty(ref _afterFraction, value);

            }
        }

        double _max;

        public double Max
        {
            get { return _max; }
            set { SetProperty(ref _max, value); }
        }
        
        bool _water;

        public bool Water
        {
            get { return _water; }
            set { SetProperty(ref _water, value); }
        }

        bool _isBelowGround;

        public bool IsBelowGround
        {
            get { return _isBelowGround; }
            set { SetProperty(ref _isBelowGround, value); }
        }

        string _tankShape;

        public string TankShape
        {
            get { return _tankShape; }
            set { SetProperty(ref _tankShape, value); }
        }

        bool _isTankDescriptionEnabled;
        public bool IsTankDescriptionEnabled
        {
            get { return _isTankDescriptionEnabled; }
            set { SetProperty(ref _isTankDescriptionEnabled, value); }
        }

        string _tankDesc;
        public string TankDescription
        {
            get { return _tankDesc; }
            set { SetProperty(ref _tankDesc, value); }
        }

        string _comments;
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }
        /// <summary>
        /// When IsEmpty is true all checks are skipped, no alert is shown and the result is true.
        /// Otherwise every failing check adds its message to one builder, and a single alert lists
        /// them all. A null fraction falls back to "0/8".
        /// </summary>
        public bool IsValidForm()
        {
            var sb = new StringBuilder();
            bool valid = true;
            bool invalidFlag = false;
            try
            {
                invalidFlag = IsEmpty;
            }
            catch (FormatException)
            {
                sb.Append("Either the before or after reading is not a number.");
                invalidFlag = true;
            }
            if (!invalidFlag)
            {

                if (String.IsNullOrWhiteSpace(TankId))
                {
                    sb.AppendLine(AppResources.StickReadingPage_Validation_TankIdRequired);
                    valid = false;
                }

                // The before value is parsed in the All, Before and After states; the after value
                // only in All and After.
                if (_state == StickReadingStates.All || _state == StickReadingStates.Before || _state == StickReadingStates.After)
                {
                    try
                    {
                        // Writes the backing field directly, so no change notification is raised
                        // for BeforeReading; the comparison below reads the value parsed here.
                        _beforeReading = GetReadingValueFromString(BuildReadingString(BeforeReadingString, BeforeFraction ?? "0/8"));
                    }
                    catch
                    {
                        sb.AppendLine(AppResources.StickReadingPage_Validation_BeforeNotNumber);
                        valid = false;
                    }
                }

                if (_state == StickReadingStates.All || _state == StickReadingStates.After)
                {
                    try
                    {
                        _afterReading = GetReadingValueFromString(BuildReadingString(AfterReadingString, AfterFraction ?? "0/8"));
                    }
                    catch
                    {
                        sb.AppendLine(AppResources.StickReadingPage_Validation_AfterNotNumber);
                        valid = false;
                    }
                }

                // In AfterOnly state the before value is the stored reading the page shows.
                if (_state == StickReadingStates.All || _state == StickReadingStates.After)
                {
                    // Example for a delivery: a before reading of 40 and an after reading of 35
                    // fails with AfterNotLess. For a pickup the same numbers pass, and 35 then 40
                    // fails with BeforeNotLess.
                    if (isPickup)
                    {
                        if (BeforeReading < AfterReading)
                        {
                            sb.AppendLine(AppResources.StickReadingPage_Validation_BeforeNotLess);
                            valid = false;
                        }
                    }
                    else if (AfterReading < BeforeReading)
                    {
                        sb.AppendLine(AppResources.StickReadingPage_Validation_AfterNotLess);
                        valid = false;
                    }
                }

                if (!valid)
                {
                    userDialogs.Alert(
                        string.Format(AppResources.StickReadingPage_Validation_ErrorAlertTextFormat, sb),
                        AppResources.Global_ValidationError);
                }
            }
            return valid;
        }

        public override string ToString()
        {
            // Formats only the tank id into the resource string.
            return string.Format(AppResources.StickReadingPage_ToStringFormat, _tankId); 
        }

        /// <summary>
        /// A number that already has the culture's decimal separator is used alone, and the
        /// fraction is dropped. Otherwise the fraction is appended after a space, so "12" and "3/8"
        /// give "12 3/8". A null number throws here.
        /// </summary>
        string BuildReadingString(string number, string fraction)
        {
            if (number.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                return number;

            return $"{number} {fraction}";
        }

        /// <summary>
        /// Decimal text is parsed with double.Parse under the current culture; the mixed "whole
        /// fraction" form goes to the ParseDoubleFromString extension. Either path can throw
        /// FormatException.
        /// </summary>
        double GetReadingValueFromString(string readingString)
        {
            if (readingString.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                return double.Parse(readingString.Trim());
            else
                return readingString.ParseDoubleFromString();
        }

        /// <summary>
        /// The reading is stored before navigation is tried, so a failed GoBackAsync leaves it
        /// saved and only alerts and logs. A FormatException from GetStickReading happens before
        /// the database call, so nothing is stored in that case.
        /// </summary>
        async System.Threading.Tasks.Task Save()
        {
            try
            {
                var reading = GetStickReading();

                database.SaveStickReading(reading.DetailRefId, reading);
                
                // Passes the state back with the references, so the previous page learns which
                // part of the reading was just saved.
                var p = new NavigationParameters { { "detailRefId", reading.DetailRefId },
                    { "isSaved", true }, { "stickReadingRefId", reading.StickReadingRefId }, {"state", State} };

                var result = await navigationService.GoBackAsync(p, false, true);
                if (!result.Success)
                {
                    await userPrompts.AlertAsync(
                        string.Format(AppResources.Global_GenericCloseErrorFormat,
                            "stick reading", result.Exception.Message),
                        AppResources.Global_NavigationErrorTitle);
                    instrumentation.Verbose($"Could not close stick reading page: {result.Exception}");
                }
            }
            catch (FormatException)
            {
                await userPrompts.AlertAsync(AppResources.StickReadingPage_InvalidStickReadingAlertText,
                    AppResources.StickReadingPage_InvalidStickReadingAlertTitle);
            }
        }

        /// <summary>
        /// Saves a valid form without asking under PreferYes. Otherwise the user confirms first.
        /// Declining goes back with "isSaved" set to false and no reading reference.
        /// </summary>
        public override async System.Threading.Tasks.Task Close()
        {
            // Validation runs only on the save path; declining skips it and always navigates back.
            if (_preference == TriStateSettingsPreferences.PreferYes || (await userPrompts.ConfirmAsync(AppResources.Global_SaveChangesConfirmText, AppResources.Global_SaveChangesConfirmTitle, AppResources.Global_Yes, AppResources.Global_No)))
            {
                if (IsValidForm())
                    await Save();
            }
            else
            {
                var p = new NavigationParameters { { "detailRefId", _reading.DetailRefId }, { "isSaved", false } };

                await navigationService.GoBackAsync(p, false, true);
            }
        }

        /// <summary>
        /// Releases nothing, and the injected services are left as they are.
        /// </summary>
        public override void Dispose()
        {

        }
    }
}
