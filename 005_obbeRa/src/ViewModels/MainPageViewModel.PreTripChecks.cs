/*
 * Runs the driver's pre-trip checks as a fixed sequence of prompts and tests, and returns whether
 * the driver may proceed along with the trip chosen for them. It first tests the server connection
 * and refreshes reference data. It then fetches today's trips, picks the one whose scheduled start
 * is nearest to now, and uses that trip's vehicle to check WiFi and adjust the shared MeterURL
 * setting. Printer and meter tests follow only when settings show either is in use, and the meter
 * decision reads MeterURL after the trip step may have changed it. A failed step that the driver
 * does not override returns (false, null).
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using obbeRa.Components;
using obbeRa.Models.DTO;
using obbeRa.Models.DataModel;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.Components.Extensions;
using Prism.Navigation;
using Unity;
using obbeRa.Models;
using MeterService.Models;

namespace obbeRa.ViewModels
{
    public partial class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Item1 is true only when every applicable check passed or the driver chose to continue
        /// past a meter or printer failure. Item2 is then the chosen trip, which can still be null
        /// if no trips came back or the trip fetch threw.
        /// </summary>
        public async Task<Tuple<bool, TripDTO>> RunPreTripSafetyChecks()
        {
            // Locals
            var alertMessage = AppResources.MainPage_PreTripTest_BasicTestMessage.UnescapeFormattingCharacters();

            // The introductory alert is awaited, so no test starts until the driver dismisses it.
            await userPrompts.AlertAsync(alertMessage, AppResources.MainPage_PreTripTest_TestMessageAlertTitle);

            // The using block disposes the dialog on every exit, including the early return after
            // a failed connection test.
            using (IProgressDialog loadingDialog = userDialogs.Loading(AppResources.MainPage_PreTripTest_ServerTestLoadingPrompt, null, null, true))
            {
                loadingDialog.Show();

                // Task.Run moves the connection test off the UI thread so the loading dialog stays
                // responsive. Item1 is the success flag and Item2 is formatted into the failure
                // message.
                var connectionTestResult = await Task.Run(() => { return podHelper.RunServerConnectionTest(settings.ServerURL); });
                if (!connectionTestResult.Item1)
                {
                    // Hidden first so the spinner is gone while the driver reads the failure
                    // alert.
                    loadingDialog.Hide();
                    await userPrompts.AlertAsync(
                        string.Format(AppResources.MainPage_PreTripTest_ServerTestFailureAlertMessage.UnescapeFormattingCharacters(), connectionTestResult.Item2),
                            AppResources.MainPage_PreTripTest_FailureAlertTitle
                        );

                    return new Tuple<bool, TripDTO>(false, null);
                }

                // Reuses the open dialog to announce the next phase rather than opening a second
                // one.
                loadingDialog.Title = AppResources.MainPage_PreTripTest_UpdatingRefDataLoadingMessage;

                // Awaited inside the using block, so the dialog stays up until the refresh
                // finishes.
                await syncManager.RefreshReferenceData(true);
            }

            // Stays null if the fetch returns no trips or throws; the method can still succeed in
            // that case.
            TripDTO tripForDriver = null;

            // Now grab the trip for the driver for today -- we will display this in the popup that follows
            try
            {
                // An exception here or in the vehicle checks below is logged by the catch further
                // down, and the checks continue with whatever tripForDriver holds at that point.
                var tripListDTOs = await solneRenApi.GetTripsAssignedToDriver(settings.UserRefId, DateTime.Now);

                // When this preference is true, a failed WiFi check no longer stops the pre-trip
                // process.
                var allowMixedVehicleForObc = database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_ACTUAL_VEHICLE_CHANGE_PREFERENCE_KEY, AppConstants.g_ALLOW_ACTUAL_VEHICLE_CHANGE_DEFAULT_VALUE);

                if (tripListDTOs.Any())
                {
                    var now = DateTimeOffset.Now;

                    // Duration() makes each gap absolute, so past and future starts rank alike.
                    // For example, at 08:00 with trips starting at 07:30 and 09:00, the gaps are
                    // 0:30 and 1:00, so the 07:30 trip is chosen.
                    var times = tripListDTOs.ConvertAll(t => new Tuple<TripDTO, TimeSpan>(t.trip, (t.trip.scheduledStartDate.Value - now).Duration()));
                    // OrderBy is stable, so among equal gaps the trip that came first from the API
                    // is picked.
                    var sortedTimes = times.OrderBy(x => x.Item2);
                    var result = sortedTimes.First();

                    // This returns the trip with the scheduled start time closest to now -- whether it's in the past, present or future
                    tripForDriver = result.Item1;
                }

                // Now do meter stuff (if meter is coupled), only if we have a trip
                if (tripForDriver != null)
                {
                    // The vehicle is resolved from the trip's vehicle code and trailer id. Its
                    // IsMetered, HasObc, Obc and ObcSsid values drive the WiFi check and the
                    // MeterURL handling below.
                    var meteredVehicle = meterHelper.CoalesceMeteredVehicleForTrip(tripForDriver.vehicleCode, tripForDriver.trailerId);
                    // Item1 reports whether the WiFi setup matches the vehicle. Item2 appears in
                    // the mismatch alert next to the vehicle's ObcSsid.
                    var configResult = meterHelper.ConfirmWiFiConfiguration(meteredVehicle);

                    // Only bounce the user if they failed the WiFi check and we don't have preferences set to allow drifting from scheduled vehicles
                    if ((!configResult.Item1) && !allowMixedVehicleForObc)
                    {
                        alertMessage = string.Format(AppResources.MainPage_PreTripTest_WiFiNetworkMismatchAlertTextFormat.UnescapeFormattingCharacters(), tripForDriver.vehicleCode, configResult.Item2, meteredVehicle.ObcSsid);
                        await userPrompts.AlertAsync(alertMessage, AppResources.MainPage_PreTripTest_TestMessageAlertTitle, AppResources.Global_Ok);

                        // MUST BAIL HERE -- don't bother doing anything else
                        return new Tuple<bool, TripDTO>(false, null);
                    }

                    // If the meter URL is empty but the trip vehicle is meter-capable, use the trip's URL setting
                    if (string.IsNullOrEmpty(settings.MeterURL) && ((meteredVehicle?.IsMetered ?? false) && (meteredVehicle?.HasObc ?? false)))
                    {
                        // This runs only when MeterURL is empty, so an existing setting is never
                        // overwritten here. A fixed default address is used when the vehicle's Obc
                        // value is empty.
                        settings.MeterURL = string.IsNullOrEmpty(meteredVehicle.Obc) ? "192.168.50.2" : meteredVehicle.Obc;
                    }

                    // If the resolved trip vehicle is neither metered nor has an OBC, blank out the URL setting
                    if (!(meteredVehicle?.IsMetered ?? false) && !(meteredVehicle?.HasObc ?? false))
                    {
                        // A null meteredVehicle also lands here, because both null-coalesced flags
                        // become false. The empty URL then turns off the meter test below.
                        settings.MeterURL = string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                // Report trip fetch error and continue from here w/ a log entry and no trip.
                instruments.ReportError(e, $"There was an error getting trips assigned to user {settings.UserName} for today", BuildErrorContext());
            }

            // Now do printer test if printer is connected
            var usePrinter = !string.IsNullOrEmpty(settings.PrinterAddress) && (settings.PrinterAddress != AppConstants.g_NO_PRINTER);
            // This is read after the trip step, so it sees any MeterURL value that was set or
            // cleared above. Manual mode disables the meter test even when a URL is present.
            var useMeter = (!string.IsNullOrEmpty(settings.MeterURL)) && !settings.GlobalManualMode;

            // With neither device in use, execution skips straight to the success return.
            if (usePrinter || useMeter)
            {
                var alertStr = "";
                // The three branches cover every case in which at least one device is used, so
                // alertStr is always assigned one of the resource strings.
                if (usePrinter && !useMeter)
                {
                    alertStr = AppResources.MainPage_PreTripTest_HasPrinterTestMessage.UnescapeFormattingCharacters();
                }
                else if (!usePrinter && useMeter)
                {
                    alertStr = AppResources.MainPage_PreTripTest_MetersNoPrinterTestMessage.UnescapeFormattingCharacters();
                }
                else
                {
                    alertStr = AppResources.MainPage_PreTripTest_FullTestMessage.UnescapeFormattingCharacters();
                }

                // If the chosen resource string is empty, every device test below is skipped.
                if (!string.IsNullOrEmpty(alertStr))
                {
                    await userPrompts.AlertAsync(alertStr, AppResources.MainPage_PreTripTest_TestMessageAlertTitle);

                    // The server connection is tested a second time before the device tests, with
                    // the same failure handling as at the start.
                    using (IProgressDialog loadingDialog = userDialogs.Loading(AppResources.MainPage_PreTripTest_ServerTestLoadingPrompt, null, null, true))
                    {
                        loadingDialog.Show();

                        var serverTest = await Task.Run(() => { return podHelper.RunServerConnectionTest(settings.ServerURL); });
                        if (!serverTest.Item1)
                        {
                            loadingDialog.Hide();
                            await userPrompts.AlertAsync(
                                string.Format(AppResources.MainPage_PreTripTest_ServerTestFailureAlertMessage.UnescapeFormattingCharacters(), serverTest.Item2),
                                    AppResources.MainPage_PreTripTest_FailureAlertTitle
                                );

                            return new Tuple<bool, TripDTO>(false, null);
                        }
                    }

                    // Now do meter comms test if this customer is using Meters
                    if (useMeter)
                    {
                        // First refresh this instance of meter helper to make sure it knows about all reference data
                        // that may have come in
                        meterHelper = App.IocContainer.Resolve<IMeterHelpers>();

                        // The test runs on the freshly resolved helper instance. The results
                        // object is formatted into the failure text through its string form.
                        MeterConnectionResults results = await Task.Run(() => { return meterHelper.RunMeterTest(); });
                        if (!results.IsConnected)
                        {
                            // ConfirmAsync returns true for Go On and false for Troubleshoot.
                            var goOnSelected = await userPrompts.ConfirmAsync(
                                    string.Format(AppResources.MainPage_PreTripTest_MeterTestFailureAlertText.UnescapeFormattingCharacters(), results),
                                    AppResources.MainPage_PreTripTest_FailureAlertTitle,
                                    AppResources.Global_GoOn,
                                    AppResources.Global_Troubleshoot
                                );

                            // The driver's choice is audited against the current TripRefId before
                            // it is acted on, so both answers leave a record.
                            database.CreateAuditRecord($"Driver answered '{(goOnSelected ? "Go On" : "Troubleshoot")}' when asked what do to after a failed pre-trip meter test",
                                                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Trace, settings.TripRefId, "Trip");

                            if (!goOnSelected)
                            {
                                // Troubleshoot opens SettingsPage and ends the checks as failed.
                                await navigationService.NavigateAsync("SettingsPage", null, false);

                                return new Tuple<bool, TripDTO>(false, null);
                            }
                        }
                    }

                    // Now do full-page printer test if the printer is connected
                    if (usePrinter)
                    {
                        using (IProgressDialog loadingDialog = userDialogs.Loading(AppResources.MainPage_PreTripTest_PrintTestPageLoadingPrompt, null, null, true))
                        {
                            loadingDialog.Show();

                            // I can't tell why it sometimes doesn't work once we arrive
                            // from Settings, but a short delay seems to do the trick.
                            await Task.Delay(200);

                            try
                            {
                                // The test page prints off the UI thread. A false result and a
                                // thrown exception take separate paths, and only the exception
                                // path shows a reason.
                                var printSucceeded = await Task.Run(() => { return printingHelpers.PrintTestPage(); });
                                if (!printSucceeded)
                                {
                                    loadingDialog.Hide();
                                    var goOnSelectedOnReturn = await userPrompts.ConfirmAsync(
                                            AppResources.MainPage_PreTripTest_TestPagePrintFailedAlertMessage.UnescapeFormattingCharacters(),
                                            AppResources.MainPage_PreTripTest_FailureAlertTitle,
                                            AppResources.Global_Yes,
                                            AppResources.Global_No
                                        );

                                    database.CreateAuditRecord($"Driver answered '{(goOnSelectedOnReturn ? "Yes" : "No")}' when asked to continue the pre-trip process after a failed printer check",
                                                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Trace, settings.TripRefId, "Trip");

                                    // Yes falls through to the success return; No fails the whole
                                    // check.
                                    if (!goOnSelectedOnReturn)
                                    {
                                        return new Tuple<bool, TripDTO>(false, null);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                loadingDialog.Hide();
                                // The exception message is formatted into the prompt, so the
                                // driver sees why printing failed before choosing.
                                var goOnSelected = await userPrompts.ConfirmAsync(
                                    string.Format(AppResources.MainPage_PreTripTest_TestPagePrintFailedWithReasonAlertMessage.UnescapeFormattingCharacters(), ex.Message),
                                    AppResources.MainPage_PreTripTest_FailureAlertTitle,
                                    AppResources.Global_Yes,
                                    AppResources.Global_No
                                );

                                // Audited the same way as a false print result, so both failure
                                // paths leave matching records.
                                database.CreateAuditRecord($"Driver answered '{(goOnSelected ? "Yes" : "No")}' when asked to continue the pre-trip process after a failed printer check",
                                                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Audit.LogLevel.Trace, settings.TripRefId, "Trip");

                                if (!goOnSelected)
                                {
                                    return new Tuple<bool, TripDTO>(false, null);
                                }
                            }
                        }
                    }
                }
            }

            // Reached when every applicable test passed or the driver chose to continue;
            // tripForDriver may still be null.
            return new Tuple<bool, TripDTO>(true, tripForDriver);
        }
    }
}
