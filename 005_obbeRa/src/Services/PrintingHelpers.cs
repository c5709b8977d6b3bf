/*
 * Renders printable documents and HTML pages from Handlebars templates, and sends the printable
 * ones to a Bluetooth printer. Each public print method first checks the printer address captured
 * at construction: an empty address shows a no-printer alert and returns false, and an address
 * equal to NO_PRINTER returns true without printing. Otherwise the method takes a template from
 * database preferences or embedded resources and rewrites its "{{#safe" markers. It then compiles
 * the template with the configured compiler, fills it from a context object, and translates the
 * output into the string handed to the printer. Bluetooth connection failures are logged as info;
 * other failures are logged as errors, and some are also shown to the user in an alert.
 */
using Acr.UserDialogs;
using EvveMex.CPLTemplates;
using obbeRa.Components;
using obbeRa.Helpers;
using obbeRa.Models.DataModel;
using obbeRa.Models.Exceptions;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using Humanizer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;

namespace obbeRa.Services
{
    public class PrintingHelpers : IPrintingHelpers
    {
        /// <summary>
        /// Sentinel printer address. When the stored address equals this localized text, each
        /// public print method returns true at once without printing anything.
        /// </summary>
        static readonly string NO_PRINTER = AppResources.SettingsPage_NoPrinterTestPageTitle;
        IBluetoothPrinter _printer;
        /// <summary>
        /// Copied from settings once, in the constructor. A later change to the settings' address
        /// is not seen by the empty and sentinel checks in this instance.
        /// </summary>
        string _printerAddress;
        string _neutralCultureName;
        readonly IImageUtils imageUtils;
        readonly IPODHelpers podHelpers;
        readonly ICPLTranslator translator;
        readonly IHandlebarsHelper handlebars;
        readonly IReceiptContextBuilder contextBuilder;
        readonly ResourceHelper resourceHelper;
        IDeliveryDb _database;
        IAppSettings _settings;
        IUserDialogs _userDialogs;
        /// <summary>
        /// Logging sink. The print methods log BluetoothConnectionException messages through Info
        /// and other exceptions through Error or ReportError, tagged with the trip or order
        /// reference id.
        /// </summary>
        readonly IInstrumentation instruments;
        public PrintingHelpers(IDeliveryDb database, IAppSettings settings, IBluetoothPrinter printer, IUserDialogs userDialogs, IInstrumentation instruments, IImageUtils imageUtils, IPODHelpers podHelpers,
            ICPLTranslator translator, IHandlebarsHelper handlebars, IReceiptContextBuilder contextBuilder, ResourceHelper resourceHelper)
        {
            this.imageUtils = imageUtils;
            this.podHelpers = podHelpers;
            this.translator = translator;
            this.handlebars = handlebars;
            this.contextBuilder = contextBuilder;
            this.resourceHelper = resourceHelper;
            this.instruments = instruments;
            _userDialogs = userDialogs;
            _settings = settings;
            _database = database;
            // The address is snapshotted here. PrintBluetoothInventoryReport and PrintTestPage
            // send to _settings.PrinterAddress as read at print time, while their guard checks
            // still use this copy.
            _printerAddress = _settings.PrinterAddress;
            _printer = printer;
        }

        #region Printing functions

        /// <summary>
        /// Prints a transfer ticket for a quantity of product moved between two inventory
        /// locations. Returns false when no printer is set or any step fails, including a Bluetooth
        /// connection failure. Returns true for the sentinel address or after the print call
        /// completes. No error alert is shown on failure.
        /// </summary>
        public virtual async Task<bool> PrintTransferTicket(string product, InventoryLocation fromLocation, InventoryLocation toLocation, decimal quantity)
        {
            if (string.IsNullOrEmpty(_printerAddress))
            {
                // Uses the static UserDialogs instance rather than the injected one, and does not
                // wait for the alert to be closed before returning false.
                UserDialogs.Instance.Alert(AppResources.PrintingHelpers_NoPrinterSelected, AppResources.SettingsPage_NoPrinterTestPageTitle, AppResources.Global_Ok);
                return false;
            }

            if (_printerAddress == NO_PRINTER)
            {
                return true;
            }

            bool success = false;
            try
            {
                string transferTicketTemplate = null;
                try
                {
                    // A missing resource is rethrown. Like any exception in this outer try, it
                    // ends in the generic catch below, so it is logged and the method returns
                    // false.
                    transferTicketTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.TransferTicket.xml");
                }
                catch (System.Resources.MissingManifestResourceException)
                {
                    //Didn't find the template
                    throw;
                }

                // TransferDate is the device's current local time. Both locations are dereferenced
                // for their Name, so a null location ends in the generic catch and gives false.
                var context = new TransferTicketContext
                {
                    ProductCode = product,
                    SourceLocation = fromLocation.Name,
                    DestinationLocation = toLocation.Name,
                    TransferDate = DateTime.Now.ToLocalTime(),
                    Quantity = quantity
                };

                var compiler = handlebars.ConfigCompiler();

                //Because handlebars cannot have a parameter passed to switch/with/if-like expressions, we need to
                //insert it this way.
                transferTicketTemplate = transferTicketTemplate.Replace("{{#safe", "{{safe");
                // After the rewrite above, a fragment such as {{#safe Name}} reaches the compiler
                // as {{safe Name}}, which is a plain helper call rather than a block opener.
                var template = compiler.Compile(transferTicketTemplate);
                // Applying the compiled template to the context yields template markup, which the
                // translator converts into the command string sent to the printer.
                var translatedTemplate = template(context);
                var cpl = translator.Translate(translatedTemplate);


                await _printer.Print(_printerAddress, cpl);
                success = true;
            }
            catch (BluetoothConnectionException ex)
            {
                // A connection failure is only logged as info, and success stays false.
                this.instruments.Info(ex.Message, null, _settings.TripRefId, "Trip");
            }
            catch (Exception ex)
            {
                this.instruments.Error("Error printing transfer ticket", ex, "MOBILE", _settings.TripRefId, "Trip");
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Renders the order summary as HTML from the embedded report template, with no printer
        /// involved. A missing or empty template throws before the compiler is configured. Compile
        /// and render errors are logged against the order's reference id and rethrown to the
        /// caller.
        /// </summary>
        public virtual string GenerateOrderSummaryHtml(Order order)
        {
            string summaryText = "";
            string orderSummaryPageTemplate = "";

            try
            {
                orderSummaryPageTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.OrderSummaryReport.html");
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                //Didn't find the template
                throw;
            }

            if (string.IsNullOrEmpty(orderSummaryPageTemplate))
            {
                throw new InvalidDataException("Could not load order summary report template or template was empty");
            }

            var compiler = handlebars.ConfigCompiler();

            //Because handlebars cannot have a parameter passed to switch/with/if-like expressions, we need to
            //insert it this way.
            try
            {
                orderSummaryPageTemplate = orderSummaryPageTemplate.Replace("{{#safe", "{{safe");
                var template = compiler.Compile(orderSummaryPageTemplate);
                // The context is built for version "0", the same value a receipt template without
                // a version attribute gets.
                var context = contextBuilder.BuildContext(order, "0");
                summaryText = template(context);
            }
            catch (Exception ex)
            {
                this.instruments.Error("Order Summary error", ex, "MOBILE", order.OrderRefId, "Order");
                throw;
            }
            return summaryText;
        }

        /// <summary>
        /// Prints an order receipt the given number of copies. The template is looked up in order:
        /// the culture-specific preference, then the generic receipt preference, then the embedded
        /// base receipt, and it must be well-formed XML. Rendering, translation and printing run
        /// under a loading dialog; each failing stage hides it, shows its own alert and returns
        /// false.
        /// </summary>
        public virtual async Task<bool> PrintBluetoothReceipt(Order order, byte[] signatureImage, int copies = 1)
        {
            if (string.IsNullOrEmpty(_printerAddress))
            {
                await _userDialogs.AlertAsync(AppResources.PrintingHelpers_NoPrinterSelected, AppResources.SettingsPage_NoPrinterTestPageTitle, AppResources.Global_Ok);
                return false;
            }

            if (_printerAddress == NO_PRINTER)
            {
                return true;
            }

            string orderContent = "";

            // Example: PreferredCulture " fr-CA " becomes "fr-CA" and is looked up under "<receipt
            // key>~fr-CA". Null becomes empty. A value equal to the default culture, in any
            // casing, is also cleared, so both cases go straight to the generic preference.
            var receiptCulture = (order.PreferredCulture ?? "").Trim();
            if (receiptCulture.Equals(AppConstants.g_DEFAULT_CULTURE, System.StringComparison.OrdinalIgnoreCase))
            {
                receiptCulture = "";
            }

            string receiptTemplate = null;
            if (!string.IsNullOrEmpty(receiptCulture))
            {
                var cultureSpecificPrefKey = $"{AppConstants.g_XPLAT_ORDER_RECEIPT_TEMPLATE_PREFERENCE_KEY}~{receiptCulture}";
                receiptTemplate = _database.GetPreferenceValue(cultureSpecificPrefKey, "");
            }

            // Only a null or empty culture-specific value falls back here. A whitespace-only one
            // skips the generic preference and reaches the embedded base template below.
            if (string.IsNullOrEmpty(receiptTemplate))
            {
                receiptTemplate = _database.GetPreferenceValue(AppConstants.g_XPLAT_ORDER_RECEIPT_TEMPLATE_PREFERENCE_KEY, "");
            }

            //If there is no custom template loaded, attempt to load the base one from embedded resources
            if (string.IsNullOrWhiteSpace(receiptTemplate))
            {
                try
                {
                    // A missing embedded resource is rethrown before the loading dialog exists. It
                    // reaches the caller as an exception instead of becoming a false result.
                    receiptTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.BaseReceipt.xml");
                }
                catch (System.Resources.MissingManifestResourceException)
                {
                    //Didn't find the template
                    throw;
                }
            }

            //If after all that, our template is still empty, throw an exception
            if (string.IsNullOrWhiteSpace(receiptTemplate))
            {
                throw new InvalidDataException("Could not load receipt template or template was empty");
            }

            var compiler = handlebars.ConfigCompiler();

            // The loading dialog is disposed when this block exits, including on the early
            // returns, so each path ends with it closed.
            using (var dialog = _userDialogs.Loading(AppResources.PrintingHelpers_PrintingReceiptLoadingText + "...", null, null, true))
            {
                try
                {
                    // Parsing serves only to read the root version attribute. A malformed template
                    // throws here and is handled by the catch below like a render error: an alert,
                    // then false.
                    var xdoc = System.Xml.Linq.XDocument.Parse(receiptTemplate);
                    // A root without a version attribute yields "0". The version string goes to
                    // the context builder along with the order.
                    var templateVersion = xdoc.Root.Attribute("version")?.Value ?? "0";

                    //Because handlebars cannot have a parameter passed to switch/with/if-like expressions, we need to
                    //insert it this way.
                    receiptTemplate = receiptTemplate.Replace("{{#safe", "{{safe");
                    var template = compiler.Compile(receiptTemplate);
                    var context = contextBuilder.BuildContext(order, templateVersion);
                    orderContent = template(context);
                }
                catch (Exception ex)
                {
                    // The loading dialog is hidden before the alert is awaited, so the two are not
                    // on screen at the same time.
                    dialog.Hide();
                    await _userDialogs.AlertAsync(AppResources.PrintingHelpers_PrinterErrorAlertText, AppResources.PrintingHelpers_PrinterErrorAlertTitle, AppResources.Global_Ok);
                    this.instruments.ReportError(ex, "Report printing error", null, order.OrderRefId, "Order");
                    return false;
                }

                string cpl = "";
                try
                {
                    using (new StopwatchTest("PrintBluetoothReceipt: Build receipt template"))
                    {
                        cpl = translator.Translate(orderContent);
                    }
                }
                catch (Exception ex)
                {
                    dialog.Hide();
                    await _userDialogs.AlertAsync(AppResources.PrintingHelpers_PrintReceipt_PrintingErrorAlertText, AppResources.PrintingHelpers_PrinterErrorAlertTitle, AppResources.Global_Ok);
                    this.instruments.Error("Error processing receipt template", ex, "MOBILE", order.OrderRefId, "Order");
                    return false;
                }

                // With copies at zero or below, the loop body never runs and the method still
                // returns true. Each copy sends the same translated string.
                for (int i = 0; i < copies; i++)
                {
                    try
                    {
                        using (new StopwatchTest($"PrintBluetoothReceipt: sending print job (receipt length: {cpl.Length}) to printer"))
                        {
                            await _printer.Print(_printerAddress, cpl);
                        }
                    }
                    catch (BluetoothConnectionException ex)
                    {
                        // A connection failure on one copy is logged, and the loop moves on to the
                        // next copy. The method can therefore return true even when no copy
                        // reached the printer.
                        this.instruments.Info(ex.Message, null, order.OrderRefId, "Order");
                    }
                    catch (Exception ex)
                    {
                        // Any other print failure stops the remaining copies and returns false
                        // after the alert.
                        dialog.Hide();
                        await _userDialogs.AlertAsync(AppResources.PrintingHelpers_PrintReceipt_PrinterErrorAlertTest, AppResources.PrintingHelpers_PrinterErrorAlertTitle, AppResources.Global_Ok);
                        this.instruments.Error("Error printing receipt", ex, "MOBILE", order.OrderRefId, "Order");
                        return false;
                    }
                }
            }

            return true;
        }

        async Task PrintFooter()
        {
            var compiler = handlebars.ConfigCompiler();

            string footerContent = "";
            string orderTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.BluetoothFooter.xml");

            //Because handlebars cannot have a parameter passed to switch/with/if-like expressions, we need to
            //insert it this way.
            orderTemplate = orderTemplate.Replace("{{#safe", "{{safe");
            var template = compiler.Compile(orderTemplate);
            footerContent = template(null);
            var cpl = translator.Translate(footerContent);

            await _printer.Print(_printerAddress, cpl);
        }

        /// <summary>
        /// Prints the post-trip summary from data, which must be a PostTripSummaryData. Any other
        /// type, null included, throws InvalidCastException before the printer checks run. The
        /// caller owns the progress dialog; it is hidden here only when a non-Bluetooth error
        /// occurs. A Bluetooth connection failure is logged and still returns true.
        /// </summary>
        public virtual async Task<bool> PrintBluetoothPostTripSummary(object data, IProgressDialog dialog)
        {
            if(!(data is PostTripSummaryData postTripData))
            {
                throw new InvalidCastException("Parameter is not the correct type");
            }

            if (string.IsNullOrEmpty(_printerAddress))
            {
                await _userDialogs.AlertAsync(AppResources.PrintingHelpers_NoPrinterSelected, AppResources.SettingsPage_NoPrinterTestPageTitle, AppResources.Global_Ok);
                return false;
            }

            if (_printerAddress == NO_PRINTER)
            {
                return true;
            }

            try
            {
                string postTripSummaryTemplate = null;
                try
                {
                    postTripSummaryTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.PostTripSummaryTemplate.xml");
                }
                catch (System.Resources.MissingManifestResourceException)
                {
                    //Didn't find the template
                    throw;
                }
                // Reached only when the resource exists but is empty. The exception goes to the
                // generic catch, which logs it, hides the caller's dialog and shows an alert.
                if (string.IsNullOrEmpty(postTripSummaryTemplate))
                {
                    throw new InvalidDataException("Could not load post trip summary report template");
                }

                var compiler = handlebars.ConfigCompiler();

                //Because handlebars cannot have a parameter passed to switch/with/if-like expressions, we need to
                //insert it this way.
                postTripSummaryTemplate = postTripSummaryTemplate.Replace("{{#safe", "{{safe");
                var template = compiler.Compile(postTripSummaryTemplate);
                // The post-trip data object itself serves as the template context; no context
                // builder is involved.
                var translatedTemplate = template(postTripData);
                var cpl = translator.Translate(translatedTemplate);

                await _printer.Print(_printerAddress, cpl);
            }
            catch (BluetoothConnectionException btEx)
            {
                this.instruments.Info(btEx.Message, null, _settings.TripRefId, "Trip");
            }
            catch (Exception ex)
            {
                this.instruments.Error("Error printing post trip summary.", ex, "MOBILE", _settings.TripRefId, "Trip");
                dialog.Hide();
                await _userDialogs.AlertAsync(AppResources.PrintingHelpers_PrintPostTripSummary_PrintingErrorAlertText, AppResources.PrintingHelpers_PrinterErrorAlertTitle, AppResources.Global_Ok);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prints the given inventory report context. A non-blank template stored in preferences
        /// overrides the embedded report. The work runs under its own loading dialog. Returns true
        /// only after the print call completes; failures of any kind are logged, with no alert.
        /// </summary>
        public virtual async Task<bool> PrintBluetoothInventoryReport(InventoryReportContext inventoryReport)
        {
            if (string.IsNullOrEmpty(_printerAddress))
            {
                await _userDialogs.AlertAsync(AppResources.PrintingHelpers_NoPrinterSelected, AppResources.SettingsPage_NoPrinterTestPageTitle, AppResources.Global_Ok);

                return false;
            }

            if (_printerAddress == NO_PRINTER)
            {
                return true;
            }

            bool success = false;
            try
            {
                using (var dialog = _userDialogs.Loading(AppResources.PrintingHelpers_PrintingInventoryLoadingMessage + "...", null, null, true))
                {
                    var inventoryReportTemplate = "";

                    //If there's a locally-stored template in preferences, we'll it as an overide to the hardcoded one
                    inventoryReportTemplate = _database.GetPreferenceValue(AppConstants.g_XPLAT_INVENTORY_TEMPLATE_PREFERENCE_KEY, "");

                    if (string.IsNullOrWhiteSpace(inventoryReportTemplate))
                    {
                        //Otherwise we'll load the hard-coded version
                        try
                        {
                            inventoryReportTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.InventoryReport.xml");
                        }
                        catch (System.Resources.MissingManifestResourceException)
                        {
                            // A missing embedded resource is mapped to null, so the check below
                            // raises one InvalidDataException for both a missing and an empty
                            // template.
                            inventoryReportTemplate = null;
                        }
                    }

                    if (string.IsNullOrEmpty(inventoryReportTemplate))
                    {
                        // Thrown inside the outer try, so it is logged by the generic catch and
                        // the method returns false.
                        throw new InvalidDataException("The template for the inventory report could not be found");
                    }

                    var compiler = handlebars.ConfigCompiler();

                    //Because handlebars cannot have a parameter passed to switch/with/if-like expressions, we need to
                    //insert it this way.
                    inventoryReportTemplate = inventoryReportTemplate.Replace("{{#safe", "{{safe");
                    var template = compiler.Compile(inventoryReportTemplate);
                    var context = inventoryReport;
                    var messageToPrint = template(context);

                    //Translate from CPL to ESC/POS
                    var cpl = translator.Translate(messageToPrint);
                    // Sends to the address in settings as read now, not to the snapshotted
                    // _printerAddress checked above.
                    await _printer.Print(_settings.PrinterAddress, cpl);
                    success = true;
                }
            }
            catch (BluetoothConnectionException ex)
            {
                this.instruments.Info(ex.Message, null, _settings.TripRefId, "Trip");
            }
            catch (Exception ex)
            {
                this.instruments.Error("Error printing inventory report", ex, "MOBILE", _settings.TripRefId, "Trip");
            }

            // success is wrapped and awaited at once, so the caller gets the same value as
            // returning it directly.
            return await Task.FromResult(success);
        }

        /// <summary>
        /// Collects the current trip's loads and orders into report rows, plus the organization
        /// name and an inventory context. GenerateTripSummaryHtml and PrintBluetoothTripSummary
        /// both use it, so a change to a row format affects the HTML page and the printed summary
        /// alike.
        /// </summary>
        TripSummaryData BuildTripSummaryData()
        {
            List<LoadReportData> loadsForReport = new List<LoadReportData>();
            List<OrderReportData> ordersForReport = new List<OrderReportData>();

            // The trip and the organization are both dereferenced below, so if either comes back
            // null a NullReferenceException reaches the caller.
            Trip trip = _database.GetTrip();
            Organization org = _database.GetOrg();

            //Get all of the loads for the trip
            var allLoadsForTrip = _database.GetLoads()
                                    .Where(l => l.TripRefId == trip.TripRefId)
                                    .OrderBy(l => l.Eta)
                                    .ToList();

            // Loads and orders are sorted by ETA, and items with no ETA come first because the
            // default comparer orders null ahead of values. Orders need their details, because
            // each order row lists its products and quantities.
            var allOrdersForTrip = _database.GetOrdersWithDetails()
                                    .Where(o => o.TripRefId == trip.TripRefId)
                                    .OrderBy(o => o.Eta)
                                    .ToList();

            //Get the all of the active terminals
            var activeTerminals = _database.GetTerminals().ToList();

            foreach (var load in allLoadsForTrip)
            {
                // The terminal is matched by ref id among all returned terminals. With no match,
                // terminal stays null and the row uses the localized no-terminal name and address.
                var terminal = activeTerminals.FirstOrDefault(t => t.TerminalRefId == load.TerminalRefId);

                string rta = AppResources.StopStatus_NotStartedAbbreviation;
                // An Rta at or before the parsed cutoff date counts as not started, the same as a
                // missing Rta, and prints the not-started abbreviation. Otherwise the Rta is shown
                // in local time with the trip summary format.
                if (load.Rta.HasValue && load.Rta.Value > DateTime.Parse("1900-01-01"))
                {
                    rta = load.Rta.Value.ToLocalTime().ToString(AppResources.PrintingHelpers_TripSummary_DateFormatString);
                }

                // Truncate keeps the leftmost characters and adds no ellipsis. For example, the
                // 16-character ticket "TK-0001234567890" becomes "TK-000123456", and terminal
                // names are cut to 20 characters. A null Eta leaves ETA null.
                loadsForReport.Add(new LoadReportData
                {
                    LoadTicket = load.TicketId.Truncate(12, "", TruncateFrom.Right),
                    Terminal = (terminal?.Name ?? AppResources.PrintingHelpers_TripSummary_NoTerminalName).Truncate(20, "", TruncateFrom.Right),
                    Address = terminal?.AddressForGeocoding ?? AppResources.PrintingHelpers_TripSummary_NoTerminalSpecified,
                    ETA = load.Eta?.ToLocalTime().ToString(AppResources.PrintingHelpers_TripSummary_DateFormatString),
                    RTA = rta
                });
            }

            foreach (var order in allOrdersForTrip)
            {
                string rta = AppResources.StopStatus_NotStartedAbbreviation;
                if (order.Rta.HasValue && order.Rta.Value > DateTime.Parse("1900-01-01"))
                {
                    rta = order.Rta.Value.ToLocalTime().ToString(AppResources.PrintingHelpers_TripSummary_DateFormatString);
                }

                // The customer name is cut to 20 characters and each product description to 25;
                // the address is kept whole. Quantity comes from ResolvedOrderedQuanity.
                ordersForReport.Add(new OrderReportData
                {
                    OrderNumber = order.OrderNumberDisplay.Truncate(12, "", TruncateFrom.Right),
                    Address = order.AddressForGeocoding,
                    Customer = order.CustName.Truncate(20, "", TruncateFrom.Right),
                    ETA = order.Eta?.ToLocalTime().ToString(AppResources.PrintingHelpers_TripSummary_DateFormatString),
                    RTA = rta,
                    Details = order.OrderDetails.ConvertAll(d => new OrderReportDataDetail
                    {
                        Product = d.ItemDesc.Truncate(25, "", TruncateFrom.Right),
                        Qty = d.ResolvedOrderedQuanity
                    })
                });
            }

            // ReportDate is taken when the data is built. The inventory section comes from the POD
            // helpers, called with false.
            var data = new TripSummaryData
            {
                ReportDate = DateTime.Now.ToLocalTime(),
                ShipperName = org.Name,
                Trip = trip,
                Loads = loadsForReport,
                Orders = ordersForReport,
                Inventory = podHelpers.GetInventoryReportContext(false),
            };

            return data;
        }

        /// <summary>
        /// Builds the trip summary data first, then renders the embedded HTML template with it.
        /// Nothing is caught here, so database, missing-resource and render failures all propagate.
        /// Because the data is built before the template is loaded, a database failure surfaces
        /// first.
        /// </summary>
        public string GenerateTripSummaryHtml()
        {
            var data = BuildTripSummaryData();
            string tripSummaryPageTemplate = null;

            try
            {
                tripSummaryPageTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.TripSummary.TripSummary.html");
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                //Didn't find the template
                throw;
            }

            //If after all that, our template is still empty, throw an exception
            if (string.IsNullOrEmpty(tripSummaryPageTemplate))
            {
                throw new InvalidDataException("Could not load trip summary page template");
            }

            tripSummaryPageTemplate = tripSummaryPageTemplate.Replace("{{#safe", "{{safe");
            var compiler = handlebars.ConfigCompiler();
            var template = compiler.Compile(tripSummaryPageTemplate);
            return template(data);
        }

        /// <summary>
        /// Prints the trip summary from the same data as GenerateTripSummaryHtml, using the
        /// embedded XML template. Returns true after printing or for the sentinel address. A
        /// connection failure is logged and returns false without an alert; any other failure is
        /// logged and also alerted.
        /// </summary>
        public virtual async Task<bool> PrintBluetoothTripSummary()
        {
            if (string.IsNullOrEmpty(_printerAddress))
            {
                await _userDialogs.AlertAsync(AppResources.PrintingHelpers_NoPrinterSelected, AppResources.SettingsPage_NoPrinterTestPageTitle, AppResources.Global_Ok);
                return false;
            }

            if (_printerAddress == NO_PRINTER)
            {
                return true;
            }

            bool success = false;

            try
            {
                var data = BuildTripSummaryData();
                string tripSummaryTemplate = null;
                try
                {
                    tripSummaryTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.TripSummary.TripSummary.xml");
                }
                catch (System.Resources.MissingManifestResourceException)
                {
                    //Didn't find the template
                    throw;
                }

                if (string.IsNullOrEmpty(tripSummaryTemplate))
                {
                    throw new InvalidDataException("Could not load trip summary report template");
                }

                tripSummaryTemplate = tripSummaryTemplate.Replace("{{#safe", "{{safe");
                var compiler = handlebars.ConfigCompiler();
                var template = compiler.Compile(tripSummaryTemplate);
                var translatedTemplate = template(data);
                var cpl = translator.Translate(translatedTemplate);

                await _printer.Print(_printerAddress, cpl);
                success = true;

            }
            catch (BluetoothConnectionException btEx)
            {
                this.instruments.Info(btEx.Message, null, _settings.TripRefId, "Trip");
            }
            catch (Exception ex)
            {
                this.instruments.Error("Error printing trip summary", ex, "MOBILE", _settings.TripRefId, "Trip");
                await _userDialogs.AlertAsync(AppResources.PrintingHelpers_TripSummary_PrintingErrorAlertText, AppResources.PrintingHelpers_PrinterErrorAlertTitle, AppResources.Global_Ok);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Prints the embedded printer test page. Failures of any kind are logged and give false
        /// without an alert. As with the inventory report, the job goes to the settings' current
        /// printer address.
        /// </summary>
        public async Task<bool> PrintTestPage()
        {
            if (string.IsNullOrEmpty(_printerAddress))
            {
                await _userDialogs.AlertAsync(AppResources.PrintingHelpers_NoPrinterSelected, AppResources.SettingsPage_NoPrinterTestPageTitle, AppResources.Global_Ok);
                return false;
            }

            if (_printerAddress == NO_PRINTER)
            {
                return true;
            }

            bool success = false;

            try
            {
                var orderContent = "";
                string testPageTemplate = null;
                try
                {
                    testPageTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.PrinterTestPage.xml");
                }
                catch (System.Resources.MissingManifestResourceException)
                {
                    //Didn't find the template
                    throw;
                }

                if (string.IsNullOrEmpty(testPageTemplate))
                {
                    throw new InvalidDataException("Could not load printer test page template");
                }

                testPageTemplate = testPageTemplate.Replace("{{#safe", "{{safe");
                var compiler = handlebars.ConfigCompiler();
                var template = compiler.Compile(testPageTemplate);
                // The context comes from the application's Unity container registration, not from
                // this class's injected dependencies.
                var context = App.IocContainer.Resolve<TestPageContext>();
                orderContent = template(context);
                var cpl = translator.Translate(orderContent);
                await _printer.Print(_settings.PrinterAddress, cpl);
                success = true;
            }
            catch (BluetoothConnectionException btEx)
            {
                this.instruments.Info(btEx.Message, null, _settings.TripRefId, "Trip");
            }
            catch (Exception ex)
            {
                this.instruments.Error("Error printing test page", ex, "MOBILE", _settings.TripRefId, "Trip");
            }

            return success;
        }
        #endregion
    }
}
