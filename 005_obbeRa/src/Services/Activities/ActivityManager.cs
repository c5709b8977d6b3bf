/*
 * Starts, finishes and rejects an activity, and decides whether a stop may be started. Each change
 * is written through the delivery database and then announced on the Prism event aggregator, so an
 * event is only raised after the save has not thrown. Starting an activity also queues a
 * serialized start message, but only when the settings hold an auth token. CanStartStop runs three
 * checks in order (geofence, other started stops, then route sequence), prompts the user along the
 * way, and stops at the first check that fails. The public lifecycle methods catch exceptions and
 * return a success flag with a message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using obbeRa.Models.Interfaces;
using obbeRa.Models.DataModel;
using Xamarin.Forms;
using Prism.Events;
using obbeRa.Models.Events;
using obbeRa.Models.DTO;
using obbeRa.Models;
using Plugin.Geolocator.Abstractions;
using Newtonsoft.Json;
using obbeRa.Services.Interfaces.Activities;
using Acr.UserDialogs;
using obbeRa.Resources;
using obbeRa.Locator.Extensions;
using obbeRa.Components.Extensions;

namespace obbeRa.Services.Activities
{
    public partial class ActivityManager : IActivityManager
    {
        private readonly Services.Interfaces.IDeliveryDb database;
        private readonly Services.Interfaces.ISolneRenAPI api;
        private readonly Services.Interfaces.IInstrumentation instruments;
        private readonly Services.Interfaces.IAppSettings settings;
        private readonly Services.Interfaces.IGpsManager gpsManager;
        private readonly Prism.Events.IEventAggregator events;
        private readonly Services.Interfaces.IPODHelpers podHelpers;
        private readonly Services.Interfaces.IInstrumentation instrumentation;
        private readonly IUserDialogs userDialogs;
        private readonly Services.Interfaces.IUserPrompts userPrompts;

        public ActivityManager(Services.Interfaces.IDeliveryDb database,
            Services.Interfaces.ISolneRenAPI api,
            Services.Interfaces.IInstrumentation instruments,
            Services.Interfaces.IAppSettings settings,
            Services.Interfaces.IGpsManager gpsManager,
            IEventAggregator events,
            Services.Interfaces.IPODHelpers podHelpers,
            Services.Interfaces.IUserPrompts userPrompts,
            Services.Interfaces.IInstrumentation instrumentation,
            IUserDialogs userDialogs)
        {
            this.events = events;
            this.podHelpers = podHelpers;
            this.userPrompts = userPrompts;
            this.instrumentation = instrumentation;
            this.userDialogs = userDialogs;

            this.gpsManager = gpsManager;
            this.settings = settings;
            this.instruments = instruments;
            this.api = api;
            this.database = database;
        }

        /// <summary>
        /// Records where the activity was finished, saves it and publishes WorkItemSavedEvent. It
        /// returns (true, "") on success, or (false, exception message) if saving or publishing
        /// throws.
        /// </summary>
        public async Task<Tuple<bool, string>> FinishActivity(Activity activity)
        {
            try
            {
                try
                {
                    Position pos = await gpsManager.GetLocationAsync(5000);
                    // Both coordinates are reset to zero first, so an empty fix leaves 0,0 instead
                    // of any values the activity already held.
                    activity.ActualLatitude = activity.ActualLongitude = 0;

                    if (!pos.IsEmpty())
                    {
                        activity.ActualLatitude = pos.Latitude;
                        activity.ActualLongitude = pos.Longitude;
                    }
                }
                catch (Exception e)
                {
                    // A GPS failure is only logged, and finishing carries on with zero
                    // coordinates. Only a failure from the save or the publish makes the method
                    // report false.
                    instruments.Error("Couldn't get GPS location when finishing activity '" + activity.ActivityID + "'", e);
                    activity.ActualLatitude = 0;
                    activity.ActualLongitude = 0;
                }

                database.SaveActivity(activity);
                events.GetEvent<WorkItemSavedEvent>().Publish(activity);

                return new Tuple<bool, string>(true, "");
            }
            catch (Exception ex)
            {
                instruments.Error("Could not finish activity '" + activity.ActivityID, ex);
                return new Tuple<bool, string>(false, ex.Message);
            }            
        }

        /// <summary>
        /// Rejection is allowed only while RtaUTC is null, that is, before a start time has been
        /// stamped. The message stays empty when the result is true.
        /// </summary>
        public bool CanRejectActivity(Activity activity, out string message)
        {
            message = "";

            if(activity.RtaUTC != null)
            {
                message = "You cannot reject an activity that you've already started.";
                return false;
            }

            return true;
        }

        public Tuple<bool, string> RejectActivity(Activity activity, string reason)
        {
            try
            {
                activity.IsRejected = true;
                // The placeholder start time, one day after the database minimum date, makes
                // RtaUTC non-null. A later CanRejectActivity call for the same activity therefore
                // returns false.
                activity.RtaUTC = bulkDelivery.Data.DeliveryDb.minDate.ToUniversalTime().AddDays(1); // needs to be greater than min date
                string msg;
                // The database reports a refusal through msg rather than by throwing. Any
                // non-empty msg is returned as the failure text, and the Tender lifecycle event is
                // then not published.
                database.RejectActivity(activity, reason, DateTime.UtcNow, out msg);

                if(!string.IsNullOrEmpty(msg))
                {
                    return new Tuple<bool, string>(false, msg);
                }

                events.GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.Tender);
                return new Tuple<bool, string>(true, "");                
            }
            catch (Exception ex)
            {
                instruments.Error("Could not reject activity", ex);
                return new Tuple<bool, string>(false, ex.Message);
            }            
        }

        /// <summary>
        /// Stamps the start time and tries for a GPS fix, then queues a StartActivity message.
        /// Finally it saves the activity and publishes WorkItemSavedEvent, followed by
        /// WorkItemStartedEvent carrying RefId and the start time.
        /// </summary>
        public async Task<Tuple<bool, string>> StartActivity(Activity activity)
        {
            try
            {
                // The position is created up front so the DTO can still be built when the location
                // call throws. In that case the coordinates sent are those of a
                // default-constructed Position.
                Position pos = new Plugin.Geolocator.Abstractions.Position();

                // The start time is assigned before any await, so the same timestamp goes into the
                // queued DTO and into the started event.
                activity.RtaUTC = DateTime.UtcNow;

                try
                {
                    pos = await gpsManager.GetLocationAsync(5000);
                }
                catch (Exception ex)
                {
                    // A failed location lookup is logged only at info level and does not stop the
                    // start.
                    instruments.Info($"Could not get GPS location for activity '{activity.ActivityRefId}': {ex.Message}");
                }

                solneRenMsg msg = solneRenMsg.Create3PLMessage(settings, Msgs.StartActivity);

                // Without an auth token no message is queued, yet the activity is still saved and
                // both events are still published.
                if(!msg.authToken.IsEmpty)
                {
                    msg.messageData.Add("activity", new StartWorkItemDTO()
                    {
                        refID = activity.ActivityRefId,
                        startTime = (DateTime)activity.RtaUTC,
                        latitude = pos.Latitude,
                        longitude = pos.Longitude
                    });

                    // The message is wrapped in RootObject and stored as JSON in a MessageQ row of
                    // type "StartActivity". This method stores it and does not send it.
                    var dto = JsonConvert.SerializeObject(new obbeRa.Models.RootObject<solneRenMsg>(msg));

                    MessageQ mq = new MessageQ();
                    mq.MsgData = dto;
                    mq.MsgType = "StartActivity";

                    database.SaveMessageQ(mq);
                }

                database.SaveActivity(activity);
                events.GetEvent<WorkItemSavedEvent>().Publish(activity);
                // Casting RtaUTC to DateTime cannot fail here because it was assigned at the top
                // of the method.
                events.GetEvent<WorkItemStartedEvent>().Publish(new WorkItemStartedEventArgs(activity.RefId, (DateTime)activity.RtaUTC));
                return new Tuple<bool, string>(true, "");
            }
            catch (Exception ex)
            {
                instruments.Error("Could not start activity '" + activity.ActivityID + "'", ex);
                return new Tuple<bool, string>(false, ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when all three checks pass. The stop's ETA is compared with
        /// earliestEta, and passing DateTime.MinValue turns the sequence check off.
        /// </summary>
        public async Task<bool> CanStartStop(Activity activity, DateTime earliestEta)
        {
            // The geofence is tested first, so a violation cancels the start without asking about
            // other stops or route order.
            bool ok = await TestGeoFenceForStop(activity);
            if (!ok)
            {
                instrumentation.Info("geofence violation; stop selection cancelled");
                return false;
            }

            // When the preference forbids several started orders and another stop is started but
            // not finished, the user is alerted and the stop is refused.
            if (!database.GetPreferenceValue<bool>(AppConstants.g_CAN_START_MULTIPLE_ORDERS_PREFERENCE_KEY,
                    AppConstants.g_CAN_START_MULTIPLE_ORDERS_DEFAULT_VALUE)
                    &&
                    podHelpers.AreAnyOtherStopsStartedButNotFinished(activity))
            {
                await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_OtherStopStartedAlertText, AppResources.StopManager_CanStartStop_OtherStopStartedAlertTitle);
                return false;
            }

            // The trip is only used for its TripCode, in the out-of-route reason log below.
            Trip trip = database.GetTrip();
            // This is read before knowing whether the stop is out of route, and it is used only by
            // the switch below.
            var outOfRoute = podHelpers.OutOfRouteAuthIsRequired(settings.UserRefId);

            // A stop without an ETA is treated as DateTime.MinValue. That value is never later
            // than earliestEta, so such a stop never counts as out of route.
            if (IsStopOutOfRoute(activity.GetEta() ?? DateTime.MinValue, earliestEta))
            {
                // gotAuth starts as true, so a setting that matches none of the cases lets the
                // stop through.
                var gotAuth = true;
                switch (outOfRoute)
                {
                    // NoPin lets the driver go out of route without any prompt.
                    case TriStateSettingsPreferences.NoPin:
                        gotAuth = true;
                        break;
                    case TriStateSettingsPreferences.Off:
                        // show modal dialog informing the driver they are working on a stop out of route
                        gotAuth = false;
                        // Off always refuses, after telling the driver.
                        await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_OutOfRouteAlertText, AppResources.StopManager_CanStartStop_OutOfRouteAlertTitle);
                        break;
                    case TriStateSettingsPreferences.Pin:
                        gotAuth = false;
                        var pinPrompt = await userPrompts.PromptAsync(AppResources.StopManager_CanStartStop_OutOfRoutePromptText, AppResources.Global_EnterPIN, AppResources.StopManager_CanStartStop_GoOutOfRouteButtonText, AppResources.Global_Cancel, AppResources.Global_PinNumber, (int)Acr.UserDialogs.InputType.Number);
                        // Cancelling the PIN prompt leaves gotAuth false, so the stop is refused.
                        if (pinPrompt.Ok)
                        {
                            var pin = pinPrompt.Text.Trim();
                            // The loading indicator covers the wait while IsResetPINValid runs.
                            // The finally block disposes it on every path, including when
                            // validation throws.
                            var progress = userDialogs.Loading($"{AppResources.Global_CheckingPinPrompt}...", null, null, true);
                            try
                            {
                                // A blank PIN, including one made only of spaces before Trim, is
                                // rejected without calling IsResetPINValid.
                                if (!String.IsNullOrEmpty(pin) && await podHelpers.IsResetPINValid(pin, "outofroute"))
                                {
                                    gotAuth = true;
                                }
                                else
                                {
                                    // The indicator is hidden before the invalid-PIN alert so that
                                    // it does not sit over the alert.
                                    progress.Hide();
                                    await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_InvalidPIN, AppResources.Global_InvalidPIN);
                                }
                            }
                            finally
                            {
                                progress.Dispose();
                            }
                        }
                        break;
                    default:
                        break;
                }

                if (!gotAuth)
                {
                    // exit
                    return false;
                }
                
                // if out of route needs auth, need reason textbox
                if (podHelpers.ShouldCaptureOutOfRouteReason())
                {
                    // prompt for reason until a reason is captured
                    Services.Interfaces.IPromptResult promptResult;
                    // The prompt repeats until OK is pressed with non-blank text. Cancel or empty
                    // input simply shows it again, so this path only continues once a reason
                    // exists.
                    do { 
                        promptResult = await userPrompts.PromptAsync(AppResources.StopManager_CanStartStop_OutOfRouteReasonPromptText, AppResources.Global_EnterReason, AppResources.Global_Ok, AppResources.Global_Cancel, AppResources.Global_Reason);
                        if (promptResult.Ok && !String.IsNullOrWhiteSpace(promptResult.Text))
                        {
                            // log it
                            var eventDescription = $"Activity {activity.ActivityID} on trip {trip.TripCode} was started out of sequence because '{promptResult.Text.Trim()}'";
                            // Exactly one OUT_OF_ROUTE event is created, from the accepted reason,
                            // because the loop ends on the same condition that guards this call.
                            podHelpers.CreateEventMessage("OUT_OF_ROUTE", eventDescription, DateTime.Now, DateTime.Now, activity.TripRefId, activity.ActivityRefId);
                        }
                    } while (!promptResult.Ok || String.IsNullOrWhiteSpace(promptResult.Text));
                }

            }

            return true;
        }

        /// <summary>
        /// Example: with an earliest ETA of 09:00, a stop due at 10:30 gives true, while a stop due
        /// at 08:45 or exactly 09:00 gives false.
        /// </summary>
        bool IsStopOutOfRoute(DateTime stopStartTime, DateTime firstOpenStopDate)
        {
            // MinValue leaves nothing to compare against, so no stop is treated as out of route.
            if (firstOpenStopDate == DateTime.MinValue)
                return false;

            return stopStartTime > firstOpenStopDate;
        }

        /// <summary>
        /// Returns false only when the last known position is outside the activity's geofence and
        /// either the setting is Pin or it is NoPin and the driver declines. A null order, no
        /// geofence, disabled GPS, no known position or a position inside the fence all return
        /// true.
        /// </summary>
        async Task<bool> TestGeoFenceForStop(Activity order)
        {
            bool status = true; // assume it's cool

            if (order != null)
            {
                // See if geofencing is turned on, and what it's state is
                TriStateSettingsPreferences geofenceState = podHelpers.ShouldTestGeoFence();

                // With Off, the geofence is not even built.
                if (geofenceState == TriStateSettingsPreferences.Off)
                {
                    return true;
                }

                // Does this order have instructions from HQ about a geofence?
                GeoFence geoFence = podHelpers.BuildGeofence(order.Latitude, order.Longitude, null);

                // When no geofence is built for the activity's coordinates, the check passes.
                if (geoFence != null)
                {
                    // Can you get what you need from the gps?
                    if (gpsManager.IsGeolocationEnabled == true)
                    {
                        // The last known position is used here instead of requesting a new fix.
                        var driverPosition = gpsManager.GetLastKnownLocation();

                        if (driverPosition != null && !driverPosition.IsEmpty())
                        {
                            // Verify that the driver's position is inside the geofence 
                            var deltaDist = 0.0;

                            // The call fills deltaDist, which then appears in the GPS event and
                            // the audit texts formatted as whole feet.
                            if (!driverPosition.IsPositionWithinGeofence(geoFence, ref deltaDist))
                            {
                                // Put up an alert/prompt: explain the discrepancy, ask for confirmation      
                                gpsManager.CreateGpsEvent(driverPosition, "GEOFENCE", 
                                    "ACTIVITY-START", "ActivityEntity", order.RefId, 
                                    $"Distance={deltaDist:N0}ft"
                                    );

                                String errMsg = "There was a geofence violation on activity '" +
                                    order.Description +
                                    ". (Driver position=" +
                                    driverPosition.Latitude.ToString("F5") +
                                    "," +
                                    driverPosition.Longitude.ToString("F5") +
                                    "; Distance=" + deltaDist.ToString("N0")+"ft)";

                               // A warning audit record is written for every violation, whatever
                               // the setting, before the driver is asked anything.
                               database.CreateAuditRecord(errMsg, "MOBILE", Audit.LogLevel.Warning, order.RefId, "Order");

                                // Pin blocks the start with an alert, and no PIN is requested on
                                // this path.
                                if (geofenceState == TriStateSettingsPreferences.Pin)
                                {
                                    await userPrompts.AlertAsync(AppResources.StopManager_CanStartStop_GeofenceErrorAlertText, AppResources.StopManager_CanStartStop_GeofenceErrorAlertTitle);
                                    status = false;
                                }
                                else if (geofenceState == TriStateSettingsPreferences.NoPin)
                                {
                                    // NoPin lets the driver decide. The answer is audited against
                                    // ActivityRefId, whereas the violation audit above uses RefId.
                                    var answer = await userPrompts.ConfirmAsync(AppResources.StopManager_CanStartStop_GeofenceWarningConfirmText, 
                                        AppResources.StopManager_CanStartStop_GeofenceErrorAlertTitle, AppResources.Global_Yes, AppResources.Global_No);

                                    // HQAudit answer.
                                    database.CreateAuditRecord(
                                        $"Driver answered '{(answer ? "Yes" : "No")}' when asked to confirm starting activity '{order.ActivityID}' outside the activity location's geofence.",
                                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                        Audit.LogLevel.Info,
                                        order.ActivityRefId,
                                        "Activity");

                                    // Only a violation the driver accepted is also sent as a
                                    // GEOFENCE event message.
                                    if (answer == true)
                                    {
                                        // Log the distance away
                                        podHelpers.CreateEventMessage("GEOFENCE", 
                                            $"There was a geofence violation on activity '{order.Description}. The driver has been warned about the discrepancy and proceeded with the activity. (Driver position={driverPosition.Latitude.ToString("F5")},{driverPosition.Longitude.ToString("F5")}; Distance={deltaDist.ToString("N0")}ft)", 
                                            DateTime.Now, 
                                            DateTime.Now, 
                                            order.RefId);
                                    }
                                    // A "No" here returns false to CanStartStop, which then
                                    // cancels the stop.
                                    status = answer;
                                }
                            }
                        }
                    }
                    else
                    {
                        // GPS geolocator turned off?
                        database.SaveLog("Location Services are not enabled", Log.LogLevel.Error);

                    }
                }
            }

            return status;
        }

    }
}
