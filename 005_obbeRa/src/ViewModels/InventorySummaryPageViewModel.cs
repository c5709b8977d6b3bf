/*
 * Backs the inventory summary screen: it loads the trip's inventory report together with
 * per-compartment and per-BOL groupings, lets the user print the report, and opens the compartment
 * adjustment page. InitializeAsync finds the active trip's asset, which the background load in
 * OnNavigatedTo passes to the per-compartment query, so initialization is expected to finish
 * before that load runs. Printing reads the current InventoryReport, so toggling ShowFutureLoads,
 * which rebuilds that report, also changes what gets printed. Whether the meter ticket printer may
 * be offered is decided once in the constructor from the active trip's asset.
 */
using obbeRa.Models.DataModel;
using obbeRa.Models.Printing;
using obbeRa.Services.Interfaces;
using obbeRa.Resources;
using MeterService.Models;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Acr.UserDialogs;
using obbeRa.Models.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace obbeRa.ViewModels
{
    public class InventorySummaryPageViewModel : ViewModelBase
    {
        #region Members

        private InventoryReportContext _invReport;
        private ObservableRangeCollection<PriorCargoCompartmentViewModel> _inventoryByCompartment;
        private ObservableRangeCollection<CompartmentGroupViewModel> _inventoryByBol;
        private bool _showFutureLoads;
        private OrgAsset _asset;
        private readonly INavigationService navigationService;
        private readonly IPrintingHelpers printingHelpers;
        private readonly IPODHelpers podHelpers;
        private readonly IAppSettings settings;
        private readonly IInstrumentation instrumentation;
        private readonly IMeterHelpers meterHelpers;
        private readonly IUserDialogs userDialogs;
        private readonly IDeliveryDb database;
        private readonly IInventoryManagementHelpers inventoryManagement;
        /// <summary>
        /// Fixed at construction; a trip or asset change made while this view model lives is not
        /// reflected.
        /// </summary>
        private readonly bool _useMeterTicketPrinter;

        #endregion

        #region Constructors

        public InventorySummaryPageViewModel(INavigationService navigationService, IPrintingHelpers printingHelpers,
            IPODHelpers podHelpers, IUserPrompts userPrompts, IAppSettings appSettings, IInstrumentation instrumentation, IMeterHelpers meterHelpers,
            IUserDialogs userDialogs, IDeliveryDb database, IInventoryManagementHelpers inventoryManagement)
        {
            this.database = database;
            this.inventoryManagement = inventoryManagement;
            this.userDialogs = userDialogs;
            this.meterHelpers = meterHelpers;
            this.instrumentation = instrumentation;
            settings = appSettings;
            this.userPrompts = userPrompts;
            this.printingHelpers = printingHelpers;
            this.podHelpers = podHelpers;
            this.navigationService = navigationService;

            ByProductMenuCommand = new DelegateCommand(async () =>
            {
                await HandlePrintCommand();
            });

            ByCompartmentMenuCommand = new DelegateCommand(async () =>
            {
                // Opens the adjustment page modally and animated, with no navigation parameters.
                var navRes = await this.navigationService.NavigateAsync("NavigationPage/AdjustInventoryPage", null, true, true);

                if (!navRes.Success)
                {
                    // On failure the user sees the exception message and the same exception is
                    // logged as an error; no retry is made.
                    await this.userPrompts.AlertAsync(string.Format(AppResources.Global_GenericNavigationErrorFormat, "adjust compartment inventory page", navRes.Exception.Message), AppResources.Global_NavigationErrorTitle);
                    this.instrumentation.Error("Open inventory adjustment page", navRes.Exception);
                }
            });

            // With no active trip the helper receives a null asset reference.
            _useMeterTicketPrinter = podHelpers.ShouldUseMeterTicketPrinter(database.GetTrip()?.ActiveTripAssetRefId);

        }

        #endregion

        #region Properties

        public DelegateCommand ByProductMenuCommand { get; private set; }
        
        public ICommand ByCompartmentMenuCommand { get; private set; }

        public InventoryReportContext InventoryReport
        {
            get => _invReport;
            set => SetProperty(ref _invReport, value);
        }

        public ObservableRangeCollection<PriorCargoCompartmentViewModel> InventoryByCompartment
        {
            get => _inventoryByCompartment;
            set => SetProperty(ref _inventoryByCompartment, value);
        }

        public ObservableRangeCollection<CompartmentGroupViewModel> InventoryByBOL
        {
            get => _inventoryByBol;
            set => SetProperty(ref _inventoryByBol, value);
        }

        public bool ShowFutureLoads
        {
            get => _showFutureLoads;
            set => SetProperty(ref _showFutureLoads, value, () =>
            {
                // A fresh report is built on every change rather than editing the current one, and
                // both each item and the report carry the flag.
                var rpt = podHelpers.GetInventoryReportContext(includeEmpty: false);
                rpt.Items.ForEach(x => x.ShowFutureLoads = _showFutureLoads);
                rpt.ShowFutureLoads = _showFutureLoads;
                InventoryReport = rpt;

                // Raises a second notification so bindings refresh even if SetProperty treated the
                // new report as unchanged.
                RaisePropertyChanged(nameof(InventoryReport));
            });
        }

        #endregion

        /// <summary>
        /// Invoked when command is fired by user that is suppossed to print to some external device (usb printer, bluetooth printer, wifi printer, etc)
        /// </summary>
        private async Task HandlePrintCommand()
        {

            // Stays empty unless a meter connection succeeds and returns registers; an empty list
            // later sends printing straight to the mobile printer.
            List<RegisterInfo> _registers = new List<RegisterInfo>();
            
            if (_useMeterTicketPrinter)
            {
                try
                {
                    if ((await meterHelpers.Connect()).IsConnected)
                    {
                        _registers = meterHelpers.GetRegisters();
                    }
                }
                catch (Exception ex)
                {
                    // A failed connection or register read is only logged; printing then continues
                    // as if no meter were present.
                    instrumentation.Info("Could not get list of registers to print inventory report: " + ex.Message, AppConstants.g_AUDITTYPE_METER_ACTIONS);
                }
            }


            // The choice sheet appears only for metered vehicles with at least one register.
            // Example: _useMeterTicketPrinter false keeps _registers empty, so the else branch
            // prints over Bluetooth even on a metered vehicle.
            if (settings.IsVehicleMetered && _registers.Count > 0)
            {

                //No printer is not a documented work around for anyone with a meter, it really doesn't make sense for a metered vehicle
                var printerOptions = new List<string>();

                // A printer name of exactly "No Printer" counts as no mobile printer; if neither
                // option is added, the sheet offers only Cancel.
                if (!string.IsNullOrEmpty(settings.PrinterName)
                    && settings.PrinterName != "No Printer")
                {
                    
                    printerOptions.Add(AppResources.Global_MobilePrinter);
                }

                if (meterHelpers.IsMeterConnectionSupported())
                {
                    printerOptions.Add(AppResources.Global_MeterTicketPrinter);
                }

                // Cancel, or any answer that matches neither option label, falls through both
                // branches below and prints nothing.
                string source = await this.userDialogs.ActionSheetAsync(AppResources.SettingsPage_Printer_SelectPickerTitle, AppResources.Global_Cancel, null, null, printerOptions.ToArray());

                // The synchronous Bluetooth print runs on the thread pool so the calling thread is
                // not held; a false result shows an alert.
                if(source == AppResources.Global_MobilePrinter)
                {
                    // Device has bluetooth printer capabilities
                    if (!(await Task.Run(() => { return printingHelpers.PrintBluetoothInventoryReport(_invReport); })))
                    {
                        await userPrompts.AlertAsync(AppResources.InventorySummaryPage_MobilePrintErrorAlertText, AppResources.SettingsPage_TestPageErrorAlertTitle, AppResources.Global_Ok);
                    }
                }
                else if (source == AppResources.Global_MeterTicketPrinter)
                {
                    try
                    {

                        // Prints to the first register only, even when several are returned; a
                        // false result alerts the user, while an exception is logged at verbose
                        // level with no alert.
                        if (!(await meterHelpers.PrintInventoryReport(_registers[0], _invReport)))
                        {
                            await userPrompts.AlertAsync(AppResources.InventorySummaryPage_MeterTicketPrintErrorAlertText, AppResources.SettingsPage_TestPageErrorAlertTitle, AppResources.Global_Ok);
                        }

                    }
                    catch (Exception ex)
                    {
                        instrumentation.Verbose("InventorySummaryPageViewModel: error printing to ticket printer: " + ex.Message);
                    }
                }
            }
            else
            {
                // Same Bluetooth print and alert as the mobile-printer choice, used without asking
                // when no meter register is available.
                if (!(await Task.Run(() => { return printingHelpers.PrintBluetoothInventoryReport(_invReport); })))
                {
                    await userPrompts.AlertAsync(AppResources.InventorySummaryPage_MobilePrintErrorAlertText, AppResources.SettingsPage_TestPageErrorAlertTitle, AppResources.Global_Ok);
                }
            }
        }


        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            
            // Throws when no trip is active, stopping initialization before _asset is set.
            var trip = database.GetTrip() ?? throw new Exception("There is no active trip");

            // SingleOrDefault also throws if several assets share the trip's asset reference; no
            // match throws the custom message.
            _asset = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId) ?? throw new Exception("There is no active trip asset");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Not awaited, so navigation returns at once and the three properties are assigned
            // from a background thread, raising change notifications there; each visit rebuilds
            // all three.
            Task.Run(() =>
            {
                // Empty entries are left out, as in the report built by ShowFutureLoads; this path
                // does not set the ShowFutureLoads flag on the new report or its items.
                InventoryReport = podHelpers.GetInventoryReportContext(
                    includeEmpty: false);

                InventoryByCompartment = new ObservableRangeCollection<PriorCargoCompartmentViewModel>(
                    inventoryManagement.GetProductsByCompartment(_asset));

                InventoryByBOL = new ObservableRangeCollection<CompartmentGroupViewModel>(
                    inventoryManagement.GetInventoryByBOL());
            });
        }

        /// <summary>
        /// Performs no cleanup.
        /// </summary>
        public override void Dispose()
        {
            
        }
    }
}
