/*
 * Drives trip navigation from the main page: starting a trip after pre-trip safety checks, ending
 * one after a series of checks on connection, trip completion, geofence, WiFi and odometer, and
 * opening the stop list. Each method sets IsBusy and shows a loading dialog while it navigates. A
 * failed NavigationResult is rethrown as its exception, so one catch block both alerts the user
 * and logs the error. Before leaving, each method clears IsBusy and sets the shared _canNavigate
 * flag back to true, including on early returns.
 */
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Extensions;
using obbeRa.Locator;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Models.ViewModels.DataPreservation;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService.Models;
using MoreLinq;
using Newtonsoft.Json;
using Prism.Navigation;
using Syncfusion.SfNumericTextBox.XForms;
using System;
using System.Threading.Tasks;
using XCT.Popups.Prism;
using Xamarin.Essentials;
using LogLevel = obbeRa.Models.DataModel.Audit.LogLevel;
using static obbeRa.Components.Extensions.StringExtensions;

namespace obbeRa.ViewModels
{
    public partial class MainPageViewModel : ViewModelBase
    {
        #region Public Methods

        /// <summary>
        /// Runs the pre-trip checks first; Item1 of their result decides whether to go on, and a
        /// non-null Item2 is forwarded to FindTripPage as "tripToUse".
        /// </summary>
        public async Task StartTrip()
        {
            IsBusy = true;

            var pretripResult = await RunPreTripSafetyChecks();
            if (!pretripResult.Item1)
            {
                // This early return is outside the try/finally below, so the busy and navigation
                // flags must be reset here by hand.
                _canNavigate = true;
                IsBusy = false;

                return;
            }

            using (var progress = userDialogs.Loading($"{AppResources.Global_Loading}..."))
            {
                try
                {
                    var navParams = new NavigationParameters();
                    if (pretripResult.Item2 != null)
                    {
                        navParams.Add("tripToUse", pretripResult.Item2);
                    }

                    // NavigateAsync reports failure through its result rather than by throwing, so
                    // the exception is rethrown to reach the catch block.
                    var nr = await navigationService.NavigateAsync("FindTripPage", navParams, useModalNavigation: false);
                    if (!nr.Success)
                    {
                        throw nr.Exception;
                    }
                }
                catch (Exception exception)
                {
                    // The loading overlay is hidden before the alert so the alert is not shown
                    // underneath it.
                    progress.Hide();
                    await userPrompts.AlertAsync(AppResources.MainPage_StartTripNavigationErrorMessage);
                    instruments.Error("Could not show start trip page", exception);
                }
                finally
                {
                    _canNavigate = true;
                    IsBusy = false;
                    progress.Hide();
                }
            }
        }

        /// <summary>
        /// Runs its gates in a fixed order (connection, started orders, completion, stored trip,
        /// geofence, WiFi, odometer) and stops at the first one that fails; the outer finally
        /// resets the flags on every one of these returns.
        /// </summary>
        public async Task EndTrip()
        {
            try
            {
                IsBusy = true;

                if (!(await solneRenApi.IsConnected()))
                {
                    await userPrompts.AlertAsync(AppResources.MainPage_EndTrip_NoInternetConnection, AppResources.Global_NotConnected, null);

                    return;
                }

                // When no order on the trip has been started, the trip is unstarted and the user
                // is logged out only if that succeeds; either way the end-trip pages are not
                // shown.
                if (!podHelper.HaveAnyOrdersOnTripBeenStarted())
                {
                    if (await TryUnstartTrip())
                    {
                        await Logout();
                    }

                    return;
                }

                if (!podHelper.CanFinishTrip())
                {
                    await userPrompts.AlertAsync(AppResources.MainPage_EndTrip_TripIncompleteAlertText, AppResources.MainPage_EndTrip_TripIncompleteAlertTitle, null);

                    return;
                }

                if (database.HasTrip())
                {
                    using (var progress = userDialogs.Loading($"{AppResources.Global_Loading}..."))
                    {
                        try
                        {
                            var trip = database.GetTrip();
                            // The geofence test receives the loading dialog; a false result ends
                            // the flow with no navigation.
                            if (!await TestGeoFence(trip, progress))
                            {
                                return;
                            }

                            // The vehicle whose WiFi is checked is resolved from both the trip's
                            // vehicle and trailer ids. Item2 of the confirmation is shown in the
                            // mismatch alert next to the truck's ObcSsid.
                            OrgAsset truck = meterHelper.CoalesceMeteredVehicleForTrip(trip.VehicleRefId, trip.TrailerRefId);
                            var wifiConfirmation = meterHelper.ConfirmWiFiConfiguration(truck);
                            if (!wifiConfirmation.Item1)
                            {
                                progress.Hide();
                                await userPrompts.AlertAsync(
                                    string.Format(AppResources.PostTripTotalizerPage_WiFiMismatchAlertTextFormat.UnescapeFormattingCharacters(), wifiConfirmation.Item2, truck.ObcSsid),
                                    AppResources.Global_Warning,
                                    AppResources.Global_Ok
                                );

                                return;
                            }

                            var navParams = new NavigationParameters();
                            // The preference defaults to true, so the odometer prompt is skipped
                            // only when it is stored as false. In that case navParams stays empty.
                            if (database.GetPreferenceValue<bool>(AppConstants.g_VALIDATE_PREPOSTTRIP_ODOMETER_PREFERENCE_KEY, true))
                            {
                                // The loading dialog is hidden so the numeric prompt is visible,
                                // and it is not shown again for the rest of the flow.
                                progress.Hide();
                                var odometerResult = await userPrompts.PromptAsync(
                                    AppResources.MainPage_EndTrip_EnterOdometerPromptText,
                                    AppResources.MainPage_EndTrip_EnterOdometerPromptTitle,
                                    AppResources.Global_Ok,
                                    AppResources.Global_Cancel,
                                    AppResources.MainPage_EndTrip_EnterOdometerPromptTitle,
                                    inputType: (int)KeyboardType.Numeric
                                );

                                if (!odometerResult.Ok)
                                {
                                    return;
                                }

                                double postTripOdometer;
                                // Text that is not a number, or an empty entry, is rejected with
                                // an alert.
                                if (!double.TryParse(odometerResult.Text, out postTripOdometer))
                                {
                                    await userPrompts.AlertAsync(AppResources.MainPage_EndTrip_InvalidOdometerAlertText, AppResources.MainPage_EndTrip_InvalidOdometerAlertTitle);

                                    return;
                                }

                                // A reading below the pre-trip value is refused; for example,
                                // pretrip 10500 with an entry of 10400 shows the validation
                                // message quoting 10500.
                                if (postTripOdometer < trip.PretripOdometer)
                                {
                                    await userPrompts.AlertAsync(string.Format(AppResources.MainPage_EndTrip_OdometerValidationFailureAlertMessage, trip.PretripOdometer), AppResources.MainPage_EndTrip_InvalidOdometerAlertTitle);

                                    return;
                                }

                                // Distance driven is the difference between the two readings. Only
                                // a difference above 2000 asks for confirmation: pretrip 10000
                                // with 12500 gives 2500 and triggers the prompt, while 12000 gives
                                // exactly 2000 and passes silently.
                                double dist = postTripOdometer - trip.PretripOdometer;
                                if (2000 < dist)
                                {
                                    bool performTotalizerQuery = await userPrompts.ConfirmAsync(string.Format(AppResources.MainPage_EndTrip_OdometerMismatchAlertText, postTripOdometer,
                                        trip.PretripOdometer), AppResources.MainPage_EndTrip_OdometerMismatchAlertTitle, AppResources.Global_Yes, AppResources.Global_No);
                                    if (!performTotalizerQuery)
                                    {
                                        return;
                                    }

                                    // A confirmed large jump is kept, but a WARN audit record
                                    // linked to the trip is written with both readings rounded to
                                    // whole numbers.
                                    database.CreateAuditRecord(
                                        $"The Odometer entered for truck {trip.VehicleCode} on trip {trip.TripCode} is much larger than the pre-trip: pretrip={trip.PretripOdometer:F0}; post-trip={postTripOdometer:F0}",
                                        "ODOMETER_VALIDATION", LogLevel.WARN, trip.TripRefId, "Trip");
                                }

                                // The validated reading is handed to whichever post-trip page
                                // comes next.
                                navParams.Add("odometer", postTripOdometer);
                            }

                            // Trips loaded by weight go to weight reconciliation, and all others
                            // go to the offload page; both receive the same parameters.
                            if (!podHelper.ShouldLoadByWeight(trip.ActiveTripAssetRefId))
                            {
                                var nr = await navigationService.NavigateAsync("PosttripOffloadPage", navParams, useModalNavigation: false);
                                if (!nr.Success)
                                {
                                    throw nr.Exception;
                                }
                            }

                            else
                            {
                                var nr = await navigationService.NavigateAsync("PosttripWeightReconciliationPage", navParams, useModalNavigation: false);
                                if (!nr.Success)
                                {
                                    throw nr.Exception;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Catches failures from reading the trip, the geofence and WiFi
                            // checks, the prompts and navigation, and reports them all with the
                            // same end-trip navigation error.
                            progress.Hide();
                            await userPrompts.AlertAsync(AppResources.MainPage_EndTripPageNavigationErrorMessage);
                            instruments.Error("Could not show end trip page", exception);
                        }
                        finally
                        {
                            progress.Hide();
                        }
                    }
                }

                else
                {
                    // Reached when the stored database has no trip at all.
                    await userPrompts.AlertAsync(AppResources.MainPage_EndTrip_NoTripsAlertText);
                }
            }
            finally
            {
                // Runs after every return above, including the connection and incomplete-trip
                // alerts, so the main page becomes usable again.
                _canNavigate = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Opens the stop list and passes showInstructions through a query string, which the bool
        /// formats as "True" or "False".
        /// </summary>
        public async Task ViewTrip(bool showInstructions)
        {
            IsBusy = true;

            using (var progress = userDialogs.Loading($"{AppResources.Global_Loading}..."))
            {
                try
                {
                    var nr = await navigationService.NavigateAsync("StopListPage", new NavigationParameters($"showInstructions={showInstructions}"), useModalNavigation: false);
                    if (!nr.Success)
                    {
                        throw nr.Exception;
                    }

                    // On success the dialog is hidden here, because the finally below only resets
                    // the flags.
                    progress.Hide();
                }
                catch (Exception exception)
                {
                    // The dialog is hidden before the alert so the error message is not covered by
                    // it.
                    progress.Hide();
                    await userPrompts.AlertAsync(AppResources.MainPage_StopListPageNavigationErrorMessage);
                    instruments.Error("Could not show view trip page", exception);
                }
                finally
                {
                    _canNavigate = true;
                    IsBusy = false;
                }
            }
        }

        #endregion
    }
}
