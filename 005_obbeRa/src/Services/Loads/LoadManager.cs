/*
 * Runs a delivery load through its life cycle on the device. Starting a load shows the "before"
 * mobile form, stamps the arrival time, saves the load, records GPS, server-message and audit
 * data, and publishes a started event. Completing it shows the "after" form, stamps the departure
 * time, fills in a missing arrival time, builds inventory transfer transactions, writes the
 * departure audit, and saves the load together with those transactions. The database is the shared
 * store throughout, and the Rta set by StartLoad is read by both audit records. CanStartStop gates
 * a start on open-stop and out-of-route rules, and the remaining methods handle as-ordered
 * quantities, rejection and compartment choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Log;
using obbeRa.Models.DTO;
using obbeRa.Models.Events;
using obbeRa.Models.Interfaces;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Loads;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Prism.Events;
using AuditLogLevel = obbeRa.Models.DataModel.Audit.LogLevel;

namespace obbeRa.Services.Loads
{
    public partial class LoadManager : ILoadManager, IStopValidator
    {
        /// <summary>
        /// Every save, log, audit record, preference and trip lookup in this class goes through
        /// this store.
        /// </summary>
        private readonly IDeliveryDb database;
        private readonly ISolneRenAPI api;
        private readonly IEventAggregator eventAggregator;
        private readonly ILoadValidator loadValidator;
        private readonly IAppSettings settings;
        private readonly IGpsManager gpsManager;
        private readonly IPODHelpers podHelpers;
        private readonly IUserDialogs userDialogs;
        private readonly IUserPrompts userPrompts;
        private readonly IInstrumentation instrumentation;
        private readonly IMobileFormsHelpers mobileForms;

        public LoadManager(IAppSettings settings, IDeliveryDb db, ISolneRenAPI api,
            IEventAggregator eventAggregator, ILoadValidator loadValidator, IGpsManager gpsManager,
            IPODHelpers podHelpers, IUserPrompts userPrompts, IUserDialogs userDialogs, IInstrumentation instrumentation,
            IMobileFormsHelpers mobileForms)
        {
            this.instrumentation = instrumentation;
            this.mobileForms = mobileForms;
            this.userDialogs = userDialogs;
            this.userPrompts = userPrompts;
            this.podHelpers = podHelpers;
            this.gpsManager = gpsManager;
            this.settings = settings;
            database = db;
            this.api = api;
            this.eventAggregator = eventAggregator;
            this.loadValidator = loadValidator;
        }

        /// <summary>
        /// Returns false if the pre-load form is not completed or the save fails; the started event
        /// is published only after a successful save.
        /// </summary>
        public async Task<bool> StartLoad(Load load, IProgressDialog progressDialog = null)
        {
            var success = true;
            // Hides the caller's progress dialog so the mobile form can appear above it, and shows
            // it again afterwards whether or not the form was completed.
            progressDialog?.Hide();

            var (res, _) = await mobileForms.ShowMobileForm(MobileFormHook.Load,
                MobileFormCompletionSequence.Before, load, true);

            progressDialog?.Show();
            if (!res)
            {
                return false;
            }

            // The arrival time must be set before RecordLoadStarted runs, because that method
            // reads load.Rta.Value for both the server message and the audit line.
            load.Rta = DateTime.Now;
            try
            {
                database.SaveLoad(load, out _, null);
                await RecordLoadStarted(load);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                success = false;
                database.SaveLog(LogLevel.ERROR, @"Error attempting to update load with ref id {0}.  Error: {1}",
                    load.LoadRefId, ex);
            }

            if (success)
            {
                var startEvent = new WorkItemStartedEventArgs(load.LoadRefId, load.Rta.Value);
                eventAggregator.GetEvent<WorkItemStartedEvent>().Publish(startEvent);
            }

            return success;
        }


        /// <summary>
        /// Runs on a thread-pool thread so that GPS lookup, message queueing and auditing do not
        /// block the caller. GPS failures are logged and replaced by a default Position, so the
        /// audit record is still written.
        /// </summary>
        private async Task RecordLoadStarted(Load load)
        {
            await Task.Run(() =>
            {
                var pos = new Position();
                if (gpsManager.IsGeolocationEnabled)
                {
                    try
                    {
                        pos = gpsManager.GetLastKnownLocation();
                        gpsManager.CreateGpsEvent(pos, "LOAD-START", null, "FuelLoadEntity", load.LoadRefId, null);
                    }
                    catch (Exception e)
                    {
                        pos = new Position();
                        database.SaveLog(string.Format(@"Unable to get location:D {0}", e), LogLevel.ERROR);
                    }
                }
                else
                {
                    database.SaveLog("Location services are not available", LogLevel.ERROR);
                }

                // A start message is queued for the server only for loads that did not originate
                // on the device, and only when an auth token is present.
                if (!load.CreatedOnDevice)
                {
                    var msg = solneRenMsg.CreatePODMessage(settings, Msgs.StartLoad);
                    if (!msg.authToken.IsEmpty)
                    {
                        var dt = load.Rta.Value.ToUniversalTime();
                        msg.messageData.Add("load", load);
                        var json = JsonConvert.SerializeObject(new JsonTransform<solneRenMsg>(msg));
                        var msgToSend = new MessageQ {MsgData = json, MsgType = Msgs.StartLoad};
                        database.SaveMessageQ(msgToSend);
                    }
                }

                // Pipe-delimited arrival record: tag, ticket, Rta twice in ISO-8601 with offset,
                // latitude and longitude to five decimals, then ExternalID.
                database.CreateAuditRecord(
                    $@"LOAD-ARRIVE|{load.TicketId}|{load.Rta:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{load.Rta:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{pos.Latitude:f5}|{pos
                        .Longitude:f5}|{load.ExternalID}",
                    "DELIVERY_TRACKING", AuditLogLevel.INFO, load.LoadRefId, "Load");
            });
        }

        /// <summary>
        /// Pre-fills quantities for non-bulk lines that have no net quantity yet, loading only what
        /// is still missing on board. Example: QtyToLoad 10 with 4 on board gives 6; with 12 on
        /// board the result of -2 is clamped to 0. Lines that already have a net quantity are left
        /// untouched.
        /// </summary>
        public List<LoadDetail> LoadAsOrdered(List<LoadDetail> details, InventoryLocation location,
            Dictionary<Guid, float> currentOnBoard, string compartment)
        {
            foreach (var d in details.Where(d => !database.IsBulkItem(d.Uom)))
            {
                if (!d.NetQtyLoaded.HasValue)
                {
                    // An item absent from the on-board dictionary is treated as having nothing on
                    // board.
                    if (!currentOnBoard.TryGetValue(d.ItemRefId, out var value))
                    {
                        value = 0;
                    }

                    var qty = d.QtyToLoad - value;
                    if (qty < 0)
                    {
                        qty = 0;
                    }

                    // Gross and net are set to the same value, and each changed line is saved
                    // straight away.
                    d.GrossQtyLoaded = d.NetQtyLoaded = qty;
                    d.InventoryLocationRefId = location?.InventoryLocationRefId;
                    d.MobileCompartment = compartment;
                    database.SaveLoadDetail(d);
                }
            }


            return details;
        }

        /// <summary>
        /// Nulls the inventory location on every line passed in and saves each one, returning the
        /// same list.
        /// </summary>
        public List<LoadDetail> ClearInventoryLocation(List<LoadDetail> details)
        {
            foreach (var d in details)
            {
                d.InventoryLocationRefId = null;
                database.SaveLoadDetail(d);
            }

            return details;
        }

        /// <summary>
        /// Returns a success flag together with a user-facing message, which is empty on success.
        /// </summary>
        public Tuple<bool, string> RejectLoad(Load load, string rejectReason)
        {
            var res = false;
            var msg = string.Empty;
            load.IsRejected = true;
            // Arrival is set to a fixed value one day after DateTime.MinValue rather than left
            // null.
            load.Rta = DateTime.MinValue.AddDays(1);
            res = database.RejectLoad(load, rejectReason, out var err);
            if (res)
            {
                // On success, writes a trip-level audit record naming the ticket, trip code and
                // reason, and then publishes the saved event.
                database.CreateAuditRecord(
                    @"Load '" + load.TicketId + "' on trip '" + database.GetTrip().TripCode + "' was rejected because '" +
                    rejectReason + "'", AppConstants.g_AUDITTYPE_MOBILE, AuditLogLevel.INFO, settings.TripRefId, "Trip");
                eventAggregator.GetEvent<WorkItemSavedEvent>().Publish(load);
            }
            else
            {
                msg = AppResources.LoadManager_RejectLoad_Error;
                // A failure to write the log is caught and only written to the console, so the
                // error message is still returned.
                try
                {
                    database.SaveLog(LogLevel.ERROR, err);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            return new Tuple<bool, string>(res, msg);
        }

        /// <summary>
        /// The two dictionaries are passed straight through to RecordLoadInventoryTransactions. Any
        /// exception from the steps is reported to instrumentation with company, user, trip and
        /// ticket properties, and turned into a generic failure message.
        /// </summary>
        public async Task<Tuple<bool, string>> CompleteLoad(Load load, Dictionary<Guid, float> origOnBoardQty,
            Dictionary<Guid, float> currentOnBoardQty)
        {
            try
            {
                var (res, _) = await mobileForms.ShowMobileForm(MobileFormHook.Load,
                    MobileFormCompletionSequence.After, load, true);
                if (!res)
                {
                    return new Tuple<bool, string>(false, AppResources.LoadManager_CompleteLoad_FormNotCompleted_Error);
                }

                // Departure is stamped only after the post-load form has been completed.
                load.Rtd = DateTime.Now;
                // Fills in an arrival time for a load that was never started. Example: Eta 08:00
                // and Rtd 09:30 give Rta 08:00. If Eta is 10:00 or missing, Rta becomes 09:29, one
                // minute before departure.
                if (!load.Rta.HasValue)
                {
                    if (load.Eta.HasValue && load.Rtd.HasValue && load.Eta.Value < load.Rtd.Value)
                    {
                        load.Rta = load.Eta;
                    }
                    else
                    {
                        load.Rta = load.Rtd.Value.AddMinutes(-1);
                    }
                }

                //inventory details
                var inventoryTxns = RecordLoadInventoryTransactions(load.LoadDetails, origOnBoardQty,
                    currentOnBoardQty, load.Rtd.GetValueOrDefault(DateTime.Now));

                // The audit reads Rta and Rtd, so it must follow the timestamp steps above.
                await RecordLoadComplete(load);

                //save load and details after audit record (((there can be changes to load/details)))
                database.SaveLoad(load, out var loadMessageQId, inventoryTxns);

                return new Tuple<bool, string>(true, string.Empty);
            }
            catch (Exception e)
            {
                var props = new Dictionary<string, string>()
                {
                    {"companyCode", settings.CompanyCode},
                    {"userName", settings.UserName},
                    {"tripCode", settings.TripCode},
                    {"loadTicket", load.TicketId}
                };
                instrumentation.ReportError(e,
                    @"Error completing load '" + load.TicketId + "' on trip '" + settings.TripCode + "'", props,
                    load.LoadRefId, "Load");
                return new Tuple<bool, string>(false, AppResources.LoadManager_CompleteLoad_Error);
            }
        }

        /// <summary>
        /// Same structure as RecordLoadStarted, but writes a LOAD-FINISH GPS event and a
        /// LOAD-DEPART audit record. pos is declared outside the lambda and captured by it.
        /// </summary>
        public async Task RecordLoadComplete(Load load)
        {
            var pos = new Position();
            await Task.Run(() =>
            {
                if (gpsManager.IsGeolocationEnabled)
                {
                    try
                    {
                        pos = gpsManager.GetLastKnownLocation();
                        gpsManager.CreateGpsEvent(pos, "LOAD-FINISH", null, "FuelLoadEntity", load.LoadRefId, null);
                    }
                    catch (Exception e)
                    {
                        pos = new Position();
                        database.SaveLog($@"Unable to get location: {e}", LogLevel.ERROR);
                    }
                }
                else
                {
                    database.SaveLog("Location services are not enabled", LogLevel.ERROR);
                }

                // Create Audit
                database.CreateAuditRecord(
                    $@"LOAD-DEPART|{load.TicketId}|{load.Rta:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{load.Rtd:yyyy'-'MM'-'dd'T'HH':'mm':'sszzz}|{pos.Latitude:f5}|{pos
                        .Longitude:f5}|{load.ExternalID}",
                    "DELIVERY_TRACKING", AuditLogLevel.INFO, load.LoadRefId, "Load");
            });
        }

        /// <summary>
        /// Produces one transfer transaction for each detail with a positive resolved net quantity,
        /// moving stock from the detail's inventory location to the inventory location of the
        /// trip's active asset. If that asset has no inventory location, nothing is built and an
        /// empty list is returned.
        /// </summary>
        protected List<InventoryTxn> RecordLoadInventoryTransactions(List<LoadDetail> details,
            Dictionary<Guid, float> origOnBoardQty, Dictionary<Guid, float> currentOnBoardQty, DateTime loadDate)
        {
            var trip = database.GetTrip();
            Guid? tripAssetInventoryLocationRefId = database.GetInventoryLocationRefIdForAssociatedObject(trip.ActiveTripAssetRefId);
            database.GetPreferenceValue<string>(AppConstants.g_RETAIN_BOL_PREFERENCE_KEY, AppConstants.g_RETAIN_BOL_DEFAULT_VALUE);
            podHelpers.IsBOLRequired(trip.ActiveTripAssetRefId, null);

            var inventoryTxns = new List<InventoryTxn>();
            if (tripAssetInventoryLocationRefId != null)
            {
                foreach (var d in details)
                {
                    var itemRef = d.ItemRefId;
                    if ((d.ResolvedNetQuantity ?? 0) > 0)
                    {
                        var netQty = d.ResolvedNetQuantity ?? 0;
                        var pcsToQtymultiplier = d.PcsToQtyMultiplier;
                        // A zero multiplier is treated as 1 so the piece count equals the
                        // quantity. Example: net 12 with multiplier 2 gives 24 pieces, and with
                        // multiplier 0 it gives 12.
                        if (pcsToQtymultiplier.Equals(0))
                        {
                            pcsToQtymultiplier = 1;
                        }

                        var pcs = pcsToQtymultiplier * netQty;

                        inventoryTxns.Add(podHelpers.BuildInvTxn("transfer", itemRef,
                            d.InventoryLocationRefId, tripAssetInventoryLocationRefId.Value, netQty, d.BolNumber?.Trim(), pcs,
                            d.DetailRefId, trip.TripCode, d.BolNumber?.Trim(), null, null,
                            null, null, d.ResolvedMobileCompartment));

                        // Compartment and BOL inventories are updated with the quantity rounded to
                        // two decimals, e.g. 12.346 becomes 12.35, while the transaction itself
                        // keeps the unrounded quantity.
                        if (!string.IsNullOrWhiteSpace(d.ResolvedMobileCompartment))
                        {
                            podHelpers.UpdateCompartmentInventory(d.ItemRefId, d.ResolvedMobileCompartment, Math.Round(netQty, 2), d.DetailRefId, "LoadDetail");
                        }

                        // BOL TFR
                        if (!string.IsNullOrWhiteSpace(d.BolNumber))
                        {
                            podHelpers.UpdateBolInventory(d.ItemRefId, d.BolNumber.Trim(), Math.Round(netQty, 2),
                                loadDate);
                        }
                    }
                }
            }

            return inventoryTxns;
        }

        /// <summary>
        /// Returns whatever string the load validator produces for this load.
        /// </summary>
        public string ValidateForCompletion(Guid loadRefId)
        {
            return loadValidator.ValidateForCompletion(loadRefId);
        }
        public string ValidateForRejection(Guid loadRefId)
        {
            return loadValidator.ValidateForRejection(loadRefId);
        }

        /// <summary>
        /// Returns true when the load may be started. First it blocks the start if another stop is
        /// in progress and the preference does not allow several started orders. Then, for a load
        /// whose ETA is later than the earliest open ETA, it applies the out-of-route rule for the
        /// user.
        /// </summary>
        public async Task<bool> CanStartStop(Load load, DateTime earliestEta)
        {
            if (!database.GetPreferenceValue<bool>(AppConstants.g_CAN_START_MULTIPLE_ORDERS_PREFERENCE_KEY, AppConstants.g_CAN_START_MULTIPLE_ORDERS_DEFAULT_VALUE) && podHelpers.AreAnyOtherStopsStartedButNotFinished(load))
            {
                await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_OtherStopStartedAlertText, AppResources.StopManager_CanStartStop_OtherStopStartedAlertTitle);
                return false;
            }            

            var trip = database.GetTrip();
            var oorMode = podHelpers.OutOfRouteAuthIsRequired(settings.UserRefId);
            if (IsStopOutOfRoute(load.Eta.GetValueOrDefault(DateTime.MinValue), earliestEta))
            {
                var isOutOfRouteAuthorized = true;
                string enteredOutOfRoutePin;
                // TRUE allows the start without asking, and FALSE shows an alert and refuses.
                // UNSPECIFIED asks for a PIN, and the start is allowed only if the PIN is
                // non-empty and accepted by IsResetPINValid for "outofroute".
                switch (oorMode)
                {
                    case TriStateSettingsPreferences.TRUE:
                        isOutOfRouteAuthorized = true;
                        break;
                    case TriStateSettingsPreferences.FALSE:
                        isOutOfRouteAuthorized = false;
                        await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_OutOfRouteAlertText,
                            AppResources.StopManager_CanStartStop_OutOfRouteAlertTitle);
                        break;
                    case TriStateSettingsPreferences.UNSPECIFIED:
                        isOutOfRouteAuthorized = false;
                        var outOfRoutePinResult = await userPrompts.PromptAsync(
                            AppResources.StopManager_CanStartStop_OutOfRoutePromptText,
                            AppResources.Global_EnterPIN,
                            AppResources.StopManager_CanStartStop_GoOutOfRouteButtonText, AppResources.Global_Cancel,
                            AppResources.Global_PinNumber,
                            (int)InputType.Number);
                        if (outOfRoutePinResult.Ok)
                        {
                            enteredOutOfRoutePin = outOfRoutePinResult.Text.Trim();
                            // The loading dialog is disposed when the using block ends. On an
                            // invalid PIN it is hidden first so the alert is not covered.
                            using (var progressDialog = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}..."))
                            {
                                if (!string.IsNullOrEmpty(enteredOutOfRoutePin) && await podHelpers.IsResetPINValid(enteredOutOfRoutePin, "outofroute"))
                                {                                    
                                    isOutOfRouteAuthorized = true;
                                }
                                else
                                {
                                    progressDialog.Hide();
                                    await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_InvalidPIN, AppResources.Global_InvalidPIN);
                                }
                            }
                        }

                        break;
                }

                if (!isOutOfRouteAuthorized)
                {
                    return false;
                }

                // When a reason is required, the prompt repeats until OK is pressed with non-blank
                // text, so Cancel does not abort. The trimmed reason is recorded as an
                // OUT_OF_ROUTE event message for the trip and load.
                if (podHelpers.ShouldCaptureOutOfRouteReason())
                {
                    while (true)
                    {
                        var reasonResult = await userPrompts.PromptAsync(
                            AppResources.StopManager_CanStartStop_OutOfRouteReasonPromptText,
                            AppResources.Global_EnterReason,
                            AppResources.Global_Ok, AppResources.Global_Cancel, AppResources.Global_Reason);

                        if (reasonResult.Ok && !string.IsNullOrWhiteSpace(reasonResult.Text))
                        {
                            var eventMessage = @"Load " + load.TicketId + " on trip " + trip.TripCode +
                                               " was started out of sequence because '" + reasonResult.Text.Trim() +
                                               "'";
                            podHelpers.CreateEventMessage("OUT_OF_ROUTE", eventMessage, DateTime.Now, DateTime.Now,
                                load.TripRefId, load.LoadRefId);
                        }

                        if (reasonResult.Ok && !string.IsNullOrWhiteSpace(reasonResult.Text)) break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// An earliest date of DateTime.MinValue means there is no open stop to compare against, so
        /// nothing counts as out of route. Otherwise a stop is out of route only when its start
        /// time is strictly later. A load with no ETA is passed in as MinValue and is therefore
        /// never later.
        /// </summary>
        private bool IsStopOutOfRoute(DateTime stopStartTime, DateTime firstOpenStopDate)
        {
            if (firstOpenStopDate == DateTime.MinValue)
            {
                return false;
            }

            return (stopStartTime > firstOpenStopDate);
        }

        /// <summary>
        /// Lists the vehicle's non-bulk compartment IDs in sorted order. A single compartment is
        /// returned without asking, and several are offered in an action sheet. With no
        /// compartments, a free-text prompt is shown instead, and null is returned on cancel or
        /// empty input.
        /// </summary>
        public async Task<string> GetCompartmentNumberForLoadAsOrdered(Guid tripVehicleRefId)
        {
            var names = database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == tripVehicleRefId)
                .Compartments.Where(c => !c.IsBulk).Select(c => c.CompartmentId).OrderBy(c => c)
                .ToArray();

            string compartment = null;
            if (names.Any())
            {
                if (names.Length == 1)
                {
                    return names.First();
                }

                var res = await userDialogs.ActionSheetAsync(
                    AppResources.MainPage_T2T_AssignCompartmentActionSheetText,
                    AppResources.Global_Cancel, null, null,
                    names);
                // Cancelling the action sheet returns null right away and does not fall through to
                // the text prompt.
                if (res == AppResources.Global_Cancel)
                {
                    return compartment;
                }

                compartment = res;
            }

            if (string.IsNullOrEmpty(compartment))
            {
                var res = await userDialogs.PromptAsync(AppResources.PretripInventoryPage_EnterCompartmentPromptText,
                    AppResources.MainPage_T2T_EnterCompartmentPromptTitle, AppResources.Global_Save,
                    AppResources.Global_Cancel, AppResources.Global_Compartment);
                if (!res.Ok)
                {
                    return null;
                }

                if (string.IsNullOrEmpty(res.Text))
                {
                    return null;
                }

                // Entered text is trimmed before it is returned.
                compartment = res.Text.Trim();
            }

            return compartment;
        }
    }
}
