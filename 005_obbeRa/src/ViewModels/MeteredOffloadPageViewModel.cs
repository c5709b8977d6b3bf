/*
 * Runs a metered offload page: it reads navigation parameters to set the item, registers,
 * terminals and source location, lets the user pick a destination terminal and location, starts
 * and stops the meter, and books the metered total as an inventory transaction. Control goes from
 * ControlCommand (connect, then StartStopCore), through meter-state callbacks that toggle the UI
 * flags, into ProcessOffload, which builds and executes a transaction through an IInventoryManager
 * resolved by work type. EndOffload books any pending total, ends the delivery, prints tickets,
 * disconnects and navigates back with "offload_complete". When meter communication fails,
 * OnMeterConnectionError switches to offline mode, asks the user for the meter reading and ends
 * the offload with that value.
 */
using System;
using obbeRa.ViewModels;
using System.Collections.Generic;
using System.Linq;
using MeterService.Models;
using Prism.Events;
using Prism.Navigation;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using MeterService;
using Unity;
using obbeRa.Interfaces;
using Acr.UserDialogs;
using obbeRa.Resources;
using obbeRa.Models.Exceptions;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Metered offload page view model.
    /// </summary>
    public partial class MeteredOffloadPageViewModel : BaseMeterInventoryManagementViewModel
    {
        private readonly IPrintingHelpers printingHelpers;
        private readonly INavigationService navigationService;
        /// <summary>
        /// Inventory locations loaded once in InitializeAsync. UpdateInventoryLocations filters
        /// this list, so the list must be loaded before a terminal is chosen.
        /// </summary>
        private List<InventoryLocation> _allInventoryLocations;
        private Terminal _destinationTerminal;
        private ObservableCollection<Terminal> _terminals;
        /// <summary>
        /// _meterOnline starts true and is set false only by OnMeterConnectionError. It decides
        /// whether EndOffload talks to the meter and whether ProcessOffload resets the register
        /// after booking.
        /// </summary>
        private bool _destinationEnabled, _completeEnabled, _cancelEnabled, _terminalsEnabled, _meterOnline;
        private string _completeText, _calibrationNumber, _referenceNumber;
        private float _quantityOnHand;
        private double? _startTotalizer, _stopTotalizer;

        public DelegateCommand ControlCommand { get; private set; }
        public DelegateCommand CompleteCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand SelectTerminalCommand { get; private set; }

        public MeteredOffloadPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IUserDialogs userDialogs, IPrintingHelpers printingHelpers, IDeliveryDb database, IMeterHelpers meterHelper, IMeterService meterService, IUserPrompts userPrompts, IInstrumentation instrumentation, IAppSettings settings) : base(eventAggregator, userDialogs, database, meterHelper, meterService, userPrompts, instrumentation, settings)
        {
            _meterOnline = true;
            this.printingHelpers = printingHelpers;
            this.navigationService = navigationService;

            // Start/stop toggle. The offload work type needs a destination location first, and
            // every work type needs a register. The command is disabled while IsBusy is set.
            ControlCommand = new DelegateCommand(async () =>
            {
                if (InventoryWorkType == Models.DataModel.Inventory.INV_OP_OFFLOAD.OperationName && DestinationInvLocation == null)
                {
                    await userPrompts.AlertAsync(AppResources.InvMgmtOpsPage_SelectDestination, null);
                    return;
                }

                if (Register == null)
                {
                    await userPrompts.AlertAsync(AppResources.Global_SelectRegisterAlertText, null);
                    return;
                }

                using (userDialogs.Loading($"{AppResources.Global_Working}..."))
                {
                    // The calibration stays null unless nonstandard calibration is on and
                    // CalibrationNumber parses as a byte. For example, "1" gives 1, while "300" or
                    // "" fails to parse and null is passed instead.
                    byte? calibration = null;
                    if (_useNonstandardCalibration && byte.TryParse(CalibrationNumber, out byte res))
                        calibration = res;
                    await meterHelper.Connect();
                    await StartStopCore(null, calibration).ConfigureAwait(false);
                }
            }, () => !IsBusy
            ).ObservesProperty(() => IsBusy);

            CompleteCommand = new DelegateCommand(async () =>
            {
                await EndOffload();
            });

            // Cancel sends back the same "offload_complete" flag as a completed offload, so the
            // previous page handles both the same way. It can run only while CancelEnabled is
            // true, and that flag is cleared once the meter flows.
            CancelCommand = new DelegateCommand(async () =>
           {
               await navigationService.GoBackAsync(
                   new NavigationParameters
                   {
                        { "offload_complete", true }
                   },
                   useModalNavigation: false,
                   animated: true);
           }, () => CancelEnabled

            ).ObservesProperty(() => CancelEnabled);

            // Reruns the same terminal filter that the DestinationTerminal setter already triggers
            // on change. This refreshes the list even when the same terminal is picked again.
            SelectTerminalCommand = new DelegateCommand(() =>
            {
                UpdateInventoryLocations(DestinationTerminal);

            });
        }

        /// <summary>
        /// Each required parameter that is missing throws NavigationParameterException, and the
        /// checks run in order, so only the first missing key is reported. calibrationNumber
        /// defaults to "1" and pageTitle defaults to "Metered Offload".
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Kept across repeated initializations, so the database is read only the first time.
            if (_allInventoryLocations == null)
                _allInventoryLocations = database.GetAllInventoryLocations();
            List<RegisterInfo> tmpRegisters;
            RegistersEnabled = TerminalsEnabled = DestinationEnabled = true;

            if (parameters.ContainsKey("itemDesc"))
                ItemDesc = parameters.GetValue<string>("itemDesc");
            else
                throw new NavigationParameterException("itemDesc", "itemDesc parameter missing");

            if (parameters.ContainsKey("productCode"))
                ProductCode = parameters.GetValue<string>("productCode");
            else
                throw new NavigationParameterException("productCode", "productCode parameter missing");

            if (parameters.ContainsKey("itemRefId"))
                ItemRefId = parameters.GetValue<Guid>("itemRefId");
            else
                throw new NavigationParameterException("itemRefId", "itemRefId parameter missing");

            if (parameters.ContainsKey("inventoryWorkType"))
                InventoryWorkType = parameters.GetValue<string>("inventoryWorkType");
            else
                throw new NavigationParameterException("inventoryWorkType", "inventoryWorkType parameter missing");

            if (parameters.ContainsKey("referenceNumber"))
                ReferenceNumber = parameters.GetValue<string>("referenceNumber");
            else
                throw new NavigationParameterException("referenceNumber", "referenceNumber parameter missing");

            if (parameters.ContainsKey("calibrationNumber"))
                CalibrationNumber = parameters.GetValue<string>("calibrationNumber");
            else
                CalibrationNumber = "1";

            if (parameters.ContainsKey("qtyOnHand"))
                QuantityOnHand = parameters.GetValue<float>("qtyOnHand");
            else
                throw new NavigationParameterException("qtyOnHand", "qtyOnHand parameter missing");

            if (parameters.TryGetValue("registers", out tmpRegisters))
                Registers = new ObservableCollection<RegisterInfo>(tmpRegisters);
            else
                throw new NavigationParameterException("registers", "registers parameter missing");

            // A single register is selected automatically. With several, the user must choose one,
            // and ControlCommand refuses to run until they do.
            if (tmpRegisters.Count == 1)
                Register = Registers[0];

            if (parameters.ContainsKey("pageTitle"))
                PageTitle = parameters.GetValue<string>("pageTitle");
            else
                PageTitle = "Metered Offload";

            Terminals = new ObservableCollection<Terminal>(database.GetTerminals().OrderBy(t => t.Name));
            Trip = database.GetTrip();

            // The source location is the first one whose AssociatedObjectRefId equals the trip's
            // active asset. It can stay null if none matches, and then ProcessOffload books
            // nothing.
            if (Trip != null)
            {
                AssociatedObjectRefId = Trip.ActiveTripAssetRefId;
                SourceInvLocation = _allInventoryLocations.FirstOrDefault(i => i.AssociatedObjectRefId == AssociatedObjectRefId);
            }
            else
                throw new NullReferenceException("No trips found.");
        }

        /// <summary>
        /// Gets or sets the destination terminal.
        /// </summary>
        /// <value>The destination terminal.</value>
        public Terminal DestinationTerminal
        {
            get => _destinationTerminal;
            // Prism's SetProperty runs the callback only when the value actually changes. Setting
            // the terminal to null therefore empties DestinationLocations.
            set => SetProperty(ref _destinationTerminal, value, () => UpdateInventoryLocations(_destinationTerminal), nameof(DestinationTerminal));
        }

        /// <summary>
        /// Enabled or disable the destination terminal value.
        /// </summary>
        public bool DestinationEnabled
        {
            get => _destinationEnabled;
            set => SetProperty(ref _destinationEnabled, value, nameof(DestinationEnabled));
        }

        /// <summary>
        /// Enable or disable the Complete button.
        /// </summary>
        /// <value><c>true</c> if complete enabled; otherwise, <c>false</c>.</value>
        public bool CompleteEnabled
        {
            get => _completeEnabled;
            set => SetProperty(ref _completeEnabled, value, nameof(CompleteEnabled));
        }

        /// <summary>
        /// Gets or sets the state of the Cancel button.
        /// </summary>
        /// <value><c>true</c> if cancel enabled; otherwise, <c>false</c>.</value>
        public bool CancelEnabled
        {
            get => _cancelEnabled;
            set => SetProperty(ref _cancelEnabled, value, nameof(CancelEnabled));
        }

        /// <summary>
        /// Sets or gets the complete button text
        /// </summary>
        /// <value>The complete text.</value>
        public string CompleteText
        {
            get => _completeText;
            set => SetProperty(ref _completeText, value, nameof(CompleteText));
        }

        /// <summary>
        /// Enables or disables the terminal picker
        /// </summary>
        /// <value><c>true</c> if terminals enabled; otherwise, <c>false</c>.</value>
        public bool TerminalsEnabled
        {
            get => _terminalsEnabled;
            set => SetProperty(ref _terminalsEnabled, value, nameof(TerminalsEnabled));
        }

        /// <summary>
        /// Gets or sets the terminals.
        /// </summary>
        /// <value>The terminals.</value>
        public ObservableCollection<Terminal> Terminals
        {
            get => _terminals;
            set => SetProperty(ref _terminals, value, nameof(Terminals));
        }

        /// <summary>
        /// Gets or sets the calibration number.
        /// </summary>
        /// <value>The calibration number.</value>
        public string CalibrationNumber
        {
            get => _calibrationNumber;
            set => SetProperty(ref _calibrationNumber, value, nameof(CalibrationNumber));
        }

        /// <summary>
        /// Gets or sets the reference number.
        /// </summary>
        /// <value>The reference number.</value>
        public string ReferenceNumber
        {
            get => _referenceNumber;
            set => SetProperty(ref _referenceNumber, value, nameof(ReferenceNumber));
        }

        /// <summary>
        /// Gets or sets the quantity on hand.
        /// </summary>
        /// <value>The quantity on hand.</value>
        public float QuantityOnHand
        {
            get => _quantityOnHand;
            set => SetProperty(ref _quantityOnHand, value, nameof(QuantityOnHand));
        }

        /// <summary>
        /// Tells if the meter is online.
        /// </summary>
        /// <value><c>true</c> if meter online; otherwise, <c>false</c>.</value>
        public bool MeterOnline => _meterOnline;

        /// <summary>
        /// Books the pending total right away to the current DestinationInvLocation, but only when
        /// the meter is paused.
        /// </summary>
        protected void OnDestinationChanged()
        {
            if (MeterState == MeterStates.Paused)
                ProcessOffload();
        }

        /// <summary>
        /// Updates the inventory locations.
        /// </summary>
        /// <param name="terminal">Terminal.</param>
        public void UpdateInventoryLocations(Terminal terminal)
        {
            // Keeps the locations whose AssociatedObjectRefId equals the terminal's TerminalRefId,
            // sorted by name. A null terminal gives an empty list instead of keeping the old
            // entries.
            if (terminal != null)
            {
                var tmpDestinationLocationsList = _allInventoryLocations.Where(i => i.AssociatedObjectRefId == terminal.TerminalRefId).OrderBy(i => i.Name).ToList();
                DestinationLocations = new ObservableCollection<InventoryLocation>(tmpDestinationLocationsList);
            }
            else
                DestinationLocations = new ObservableCollection<InventoryLocation>();
        }

        /// <summary>
        /// Logic on when the Meter State changes.
        /// </summary>
        protected override void OnMeterStateChanged()
        {
            // While product flows, Cancel, Complete, register and destination are locked, so the
            // running total cannot be sent elsewhere mid-flow. Other states enable Complete,
            // registers and destination again, but Cancel is not enabled here.
            if (MeterState == MeterStates.Flowing)
            {
                CancelEnabled = false;
                CompleteEnabled = false;
                CompleteText = AppResources.Global_Complete;
                RegistersEnabled = false;
                DestinationEnabled = false;
            }
            else
            {
                CompleteEnabled = true;
                RegistersEnabled = true;
                DestinationEnabled = true;
            }

            base.OnMeterStateChanged();
        }

        protected override void OnProductFlowed()
        {
            // Once product has flowed, the terminal is frozen, so the destination list stays tied
            // to the terminal the quantity was flowed for.
            TerminalsEnabled = false;
            base.OnProductFlowed();
        }

        protected override void OnDestinationInvLocationChanged(InventoryLocation oldLocation, InventoryLocation newLocation)
        {
            base.OnDestinationInvLocationChanged(oldLocation, newLocation);
            // When the destination changes while the meter is paused and a transaction is pending,
            // the quantity flowed so far is booked to the old location. oldLocation is passed in
            // because DestinationInvLocation already holds the new value. For example, 120 units
            // flowed to A, then a switch to B: the 120 are booked to A and the total resets to
            // zero.
            if (MeterState == MeterStates.Paused && TxnRequired)
                ProcessOffload(oldLocation);
        }

        /// <summary>
        /// Handles recording the offload information to the database
        /// </summary>
        /// <param name="destination">Destination.</param>
        public void ProcessOffload(InventoryLocation destination = null)
        {
            // A zero total books nothing and leaves TxnRequired as it is.
            if (DeliveryTotal == Decimal.Zero)
                return;
            // For the offload work type, this falls back to the current DestinationInvLocation
            // when no destination is passed in. If that is also null, the method returns and the
            // total stays pending.
            if (InventoryWorkType == Models.DataModel.Inventory.INV_OP_OFFLOAD.OperationName && destination == null)
            {
                if (DestinationInvLocation == null)
                    return;
                else
                    destination = DestinationInvLocation;
            }

            // Without a source location there is nothing to book against, so the total stays
            // pending.
            if (SourceInvLocation == null)
                return;

            using (userDialogs.Loading($"{AppResources.Global_Working}..."))
            {
                // The manager is resolved from Unity by name, using InventoryWorkType, so each
                // registered work type supplies its own transaction-building and execution logic.
                IInventoryManager manager = App.IocContainer.Resolve<IInventoryManager>(InventoryWorkType);
                // Only the offload work type needs a destination; other work types reach here with
                // a null destination, passed through as a null location id. SourceInvLocation
                // comes from InitializeAsync and is checked above, since it can be null if no
                // location matches the trip asset.
                Models.DataModel.InventoryTxn txn = manager.BuildTransaction(ItemRefId, SourceInvLocation.InventoryLocationRefId, destination?.InventoryLocationRefId, (double)DeliveryTotal, _referenceNumber, null, null, null, Register?.RegisterNumber, _startTotalizer, _stopTotalizer);
                manager.ExecuteTransaction(txn);
                // TxnRequired is cleared and DeliveryTotal is zeroed afterwards, so the same
                // quantity cannot be booked twice. When online, the meter register is also reset
                // so the next reading starts from zero.
                TxnRequired = false;
                if (_meterOnline)
                    MeterService.ResetForNextDelivery(Register.RegisterNumber);
                DeliveryTotal = Decimal.Zero;
            }
        }

        /// <summary>
        /// Not started: just go back. Offline: book any pending total and go back. Online: stop an
        /// active flow, book, end the delivery, print if both locations are set, issue the shift
        /// print, disconnect, then navigate. A MeterException sends control into the offline
        /// recovery path, which calls this method again.
        /// </summary>
        public async Task EndOffload()
        {
            if (MeterState == MeterStates.NotStarted)
            {
                await navigationService.GoBackAsync(
                    new NavigationParameters
                    {
                        { "offload_complete", true }
                    },
                    useModalNavigation: false,
                    animated: true);
                return;
            }

            if (_meterOnline)
            {
                if (MeterState == MeterStates.Flowing)
                    await StartStopCore();
                using (userDialogs.Loading($"{AppResources.Global_Working}..."))
                {
                    // The total is captured before ProcessOffload zeroes DeliveryTotal, so the
                    // ticket shows the quantity just booked. For example, with 500 the total
                    // becomes 0 after booking, but _tot still prints 500.
                    Decimal _tot = DeliveryTotal;
                    if (TxnRequired)
                        ProcessOffload();

                    try
                    {
                        await meterHelper.EndDelivery(Register.RegisterNumber);
                        if (SourceInvLocation != null && DestinationInvLocation != null)
                        {
                            bool printed = false;
                            // The app printer runs on a worker thread through Task.Run. A false
                            // result only raises an alert, and the meter's own transfer ticket is
                            // still requested afterwards.
                            using (userDialogs.Loading($"{AppResources.OffloadPage_PrintTransferTicketLoadingMessage}..."))
                                printed = await Task.Run(() => printingHelpers.PrintTransferTicket(ProductCode, SourceInvLocation, DestinationInvLocation, _tot));
                            if (!printed)
                                await userPrompts.AlertAsync(AppResources.OffloadPage_TransferTicketPrinterError, AppResources.PrintingHelpers_PrinterErrorAlertTitle, AppResources.Global_Ok);
                            if (meterHelper != null)
                                await meterHelper.PrintTransferTicket(Register, ProductCode, SourceInvLocation, DestinationInvLocation, _tot);
                        }

                        if (meterHelper != null)
                            await meterHelper.IssueShiftPrint(Register);
                        // Disconnect takes a success callback and a failure callback, and both
                        // navigate back with "offload_complete". Success waits 50 ms first;
                        // failure first shows the error text to the user.
                        await MeterService.Disconnect(async () =>
                        {
                            await Task.Delay(50);
                            await navigationService.GoBackAsync(
                                        new NavigationParameters
                                        {
                                    { "offload_complete", true }
                                        },
                                        useModalNavigation: false,
                                        animated: true);
                        }, async (arg) =>
                        {
                            await userPrompts.AlertAsync($"Error disconnecting from the truck. The error was:\n\n{arg}", "Disconnect Error", AppResources.Global_Ok);
                            await navigationService.GoBackAsync(
                                            new NavigationParameters
                                            {
                                    { "offload_complete", true }
                                            },
                                            useModalNavigation: false,
                                            animated: true);

                        });
                    }
                    catch (MeterService.Models.Exceptions.MeterException)
                    {
                        // Hands over to the offline recovery path. That path is async void, so
                        // this call returns before the user enters a reading.
                        OnMeterConnectionError();
                        return;
                    }
                }
            }
            else
            {
                if (TxnRequired)
                    ProcessOffload();

                await navigationService.GoBackAsync(
                    new NavigationParameters
                    {
                        { "offload_complete", true }
                    },
                    useModalNavigation: false,
                    animated: true);
            }
        }

        /// <summary>
        /// Uses the reading the user entered as the delivery total. Because _meterOnline is already
        /// false at this point, EndOffload takes the offline branch and books the value if
        /// TxnRequired is set.
        /// </summary>
        public async Task HandleMeterConnectionError(double meterValue)
        {
            DeliveryTotal = (decimal)meterValue;
            await EndOffload();
            return;

        }

        /// <summary>
        /// This is async void, so callers cannot await it. The offline flag is set first, so the
        /// later EndOffload skips every meter call.
        /// </summary>
        protected override async void OnMeterConnectionError()
        {
            base.OnMeterConnectionError();
            _meterOnline = false;
            double tempDeliveryTotal;
            IPromptResult res = null;

            // Prompts again until non-empty text comes back. A thrown prompt error resets the
            // result to null, which also repeats the loop.
            while (res == null || String.IsNullOrEmpty(res.Text))
            {
                try
                {
                    res = await userPrompts.PromptAsync("There was a problem communicating with the truck computer.  Please enter the number on the display for the meter you were using.", "Error", AppResources.Global_Ok, null, "Meter Reading", (int)InputType.DecimalNumber);
                }
                catch
                {
                    res = null;
                }
            }

            // Text that does not parse leaves 0, and ProcessOffload then returns without booking.
            // For example, "12.5" gives 12.5, while "abc" gives 0.
            Double.TryParse(res.Text, out tempDeliveryTotal);
            await HandleMeterConnectionError(tempDeliveryTotal);
            return;
        }

        /// <summary>
        /// Clean up resources.
        /// </summary>
        public override void Dispose()
        {
            // No extra cleanup is done here; disposal is left entirely to the base class.
            base.Dispose();
        }
    }
}
