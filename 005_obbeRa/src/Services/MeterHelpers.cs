/*
 * Wraps a meter service for the delivery workflow: connecting to and disconnecting from a truck's
 * registers, reading totalizers and shift totals, ending deliveries, and printing on the meter
 * ticket printer. Most calls to the meter service run under a loading or progress dialog. On
 * failure they ask the driver whether to retry and write the answer as an audit record against the
 * current trip. Tickets and reports are built by loading an embedded text template, compiling it
 * with the Handlebars helper and sending the text through UserPrint. OpenMeterSession and
 * CloseMeterSession store TOTALIZER and METER_BLOCK asset readings, and BuildMeterTicketReceipt
 * later reads the METER_BLOCK readings back to lay out the receipt body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Helpers;
using obbeRa.Models.DataModel;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using MeterService;
using MeterService.Models;
using MeterService.Models.Exceptions;

using Unity;

using StringExtensions = obbeRa.Components.Extensions.StringExtensions;

namespace obbeRa.Services
{
    public partial class MeterHelpers : IMeterHelpers
    {
        /// <summary>
        /// Decided once in the constructor from the trip that exists at that moment. The print
        /// methods check it and, when it is false, return their success value without printing. If
        /// the trip's active asset changes later, this flag is not recomputed here.
        /// </summary>
        private bool _useMeterTicketPrinter;
        private readonly IMeterService _meterService;
        private readonly IUserDialogs _userDialogs;
        private readonly IPODHelpers _podHelpers;
        private readonly IDeliveryDb _database;
        private readonly IAppSettings _settings;
        private readonly IUserPrompts _userPrompts;
        private readonly IInstrumentation _instrumentation;
        private readonly IWiFiManager _wifiManager;
        private readonly IHandlebarsHelper _handlebars;
        private readonly IReceiptContextBuilder _contextBuilder;
        private readonly ResourceHelper resourceHelper;

        public MeterHelpers(
            IMeterService meterService, IUserDialogs userDialogs, IPODHelpers podHelpers, IDeliveryDb database, IAppSettings settings,
            IUserPrompts userPrompts, IInstrumentation instrumentation, IWiFiManager wifiManager, IHandlebarsHelper handlebars,
            IReceiptContextBuilder contextBuilder, ResourceHelper resourceHelper)
        {
            _instrumentation = instrumentation;
            _wifiManager = wifiManager;
            _handlebars = handlebars;
            _contextBuilder = contextBuilder;
            this.resourceHelper = resourceHelper;
            _meterService = meterService;
            _userDialogs = userDialogs;
            _podHelpers = podHelpers;
            _database = database;
            _settings = settings;
            _userPrompts = userPrompts;
            // GetTrip may return no trip. The null-conditional then passes a null asset ref id to
            // ShouldUseMeterTicketPrinter instead of throwing.
            _useMeterTicketPrinter = podHelpers.ShouldUseMeterTicketPrinter(database.GetTrip()?.ActiveTripAssetRefId);
        }

        /// <summary>
        /// Exposes the injected service. GetShiftTotal calls through this property rather than the
        /// field.
        /// </summary>
        public MeterService.IMeterService MeterService => _meterService;

        /// <summary>
        /// Determines if the current device will be able to talk to a meter
        /// </summary>
        /// <returns></returns>
        public bool IsMeterConnectionSupported()
        {
            // A NullMeterService instance means the device has no meter support. Any other
            // implementation is taken as supported.
            return !(_meterService is NullMeterService);
        }

        /// <summary>
        /// Initiates connection with the meters
        /// </summary>
        /// <returns>A <see cref="MeterConnectionResults"/> object containing the results of the connection attempt</returns>
        public async Task<MeterConnectionResults> Connect(Func<Task> connectCallback, Func<string, Task> failureCallback, int? regCount = null, bool forceRefresh = false)
        {
            // If already connected, this returns an all-true result without showing a dialog or
            // calling either callback.
            if (this._meterService.IsConnected)
            {
                return new MeterConnectionResults(AppResources.Culture)
                {
                    ObcAvailable = true,
                    ControllerServiceRunning = true,
                    MetersOnline = true
                };
            }
            // In global manual mode with a meter URL configured, no connection is attempted and an
            // all-false result is returned. With manual mode on but no URL set, the connection
            // attempt still goes ahead.
            if (!string.IsNullOrEmpty(_settings.MeterURL) && _settings.GlobalManualMode)
            {
                return new MeterConnectionResults(AppResources.Culture)
                {
                    ObcAvailable = false,
                    ControllerServiceRunning = false,
                    MetersOnline = false
                };
            }
            // When the caller passes no success callback, this default one waits briefly and logs
            // a verbose message naming the truck.
            connectCallback = connectCallback ?? (async () =>
            {
                await Task.Delay(50);
                _instrumentation.Verbose($"connected to meters on truck '{_settings.TruckName}'",
                    AppConstants.g_AUDITTYPE_METER_ACTIONS);
            });

            // Loop state. tryAgain is changed inside the failure callbacks below, so a callback
            // decides whether another attempt is made after a failure.
            var success = false;
            var tryAgain = true;
            var retrying = false;
            MeterConnectionResults ret = null;
            do
            {
                retrying = false;
                // A new progress dialog is created for each attempt and disposed when that attempt
                // ends. The failure handlers hide it before prompting so the prompt is not
                // covered.
                using (var progressDialog = _userDialogs.Progress("Connecting...", null, "", true))
                {
                    Func<string, Task> onFailure;
                    // With a caller-supplied failure handler, the driver is never prompted. The
                    // handler runs, the dialog is hidden and tryAgain is set to false, so the loop
                    // stops after this attempt.
                    if (failureCallback != null)
                    {
                        onFailure = async (obj) =>
                        {
                            await failureCallback.Invoke(obj);
                            progressDialog.Hide();
                            tryAgain = false;
                        };
                    }
                    else
                    {
                        // With no caller handler, the failure is logged with the truck, the
                        // configured and current hotspot, and the controller URL. The driver is
                        // then asked whether to retry, and the answer is audited and becomes
                        // tryAgain.
                        onFailure = async (obj) =>
                        {
                            _instrumentation.Error($"could not connect to meters on truck '{_settings.TruckName}', configured hotspot '{_settings.SSID}', current hotspot: '{_settings.CurrentSSID}', controller '{_settings.MeterURL}', error: '{obj}'", null, AppConstants.g_AUDITTYPE_METER_ACTIONS);
                            progressDialog.Hide();

                            tryAgain = await _userPrompts
                                                .ConfirmAsync(string.Format(
                                                        AppResources.MeterHelpers_CouldNotConnectConfirmTextFormat.UnescapeFormattingCharacters(),
                                                        obj),
                                                    AppResources.Global_Confirm,
                                                    AppResources.Global_Yes,
                                                    AppResources.Global_No);

                            _database.CreateAuditRecord(
                                $"Driver answered '{(tryAgain ? "Yes" : "No")}' when asked to retry connecting to the registers on truck '{_settings.TruckName}'",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                Models.DataModel.Audit.LogLevel.Info,
                                _settings.TripRefId, nameof(Trip));
                        };
                    }

                    // The progress callback copies the service's percent and status text into the
                    // dialog, so the driver sees each connection stage.
                    ret = await _meterService.Connect(connectCallback, onFailure, (arg) =>
                    {
                        progressDialog.PercentComplete = arg.Progress;
                        progressDialog.Title = arg.Status;
                    }, regCount, forceRefresh);
                }
                success = ret.IsConnected;
                // An incompatible controller service ends the loop even if the driver chose to
                // retry, because another attempt cannot succeed.
                if (!ret.ControllerServiceCompatible)
                {
                    tryAgain = false;
                }
            } while (!success && !retrying && tryAgain);

            // Returns the result of the last attempt, which may be unconnected if the driver
            // declined a retry or the controller was incompatible.
            return ret;
        }

        /// <summary>
        /// Connects to the meters, prints a test page on each register when the meter ticket printer is used, then disconnects
        /// </summary>
        /// <returns>A <see cref="MeterConnectionResults"/> object containing the results of the test</returns>
        public async Task<MeterConnectionResults> RunMeterTest()
        {
            MeterConnectionResults ret = null;
            try
            {
                var trip = _database.GetTrip();
                // Read again from the current trip, so this may differ from the flag fixed at
                // construction that PrintTestPage checks.
                var usePrinter = _podHelpers.ShouldUseMeterTicketPrinter(trip?.ActiveTripAssetRefId);

                int? regCount = null;
                // Register count comes from the trip's active asset, or, with no trip, from the
                // asset named by the TruckName setting. It stays null if neither source has a
                // match and is then passed to Connect as null.
                if (trip != null)
                {
                    regCount = _database.GetTable<OrgAsset>()
                        .SingleOrDefault(a => a.AssetRefId == trip.ActiveTripAssetRefId)?.RegisterCount;
                }
                else if (!string.IsNullOrEmpty(_settings.TruckName))
                {
                    regCount = _database.GetOrgAssetByAssetId(_settings.TruckName)?.RegisterCount;
                }

                // This handler only logs. Because a handler is supplied, Connect does not prompt
                // the driver and gives up after one failed attempt.
                Func<string, Task> failureCallback = (obj) =>
                {
                    _instrumentation.Error($"could not connect to meters on truck '{_settings.TruckName}', configured hotspot '{_settings.SSID}', current hotspot: '{_settings.CurrentSSID}', controller '{_settings.MeterURL}', error: '{obj}'", null, AppConstants.g_AUDITTYPE_METER_ACTIONS);
                    return Task.FromResult(string.Empty);
                };

                // No success callback is passed, so Connect's default verbose log is used.
                // forceRefresh is false.
                ret = await Connect(null, failureCallback, regCount, false);
                if (ret.IsConnected)
                {
                    // GetRegisters shows its own loading dialog. With no registers found, neither
                    // branch below runs and PrintTestResult is left untouched.
                    var registers = GetRegisters();
                    if (registers.Count > 0)
                    {
                        if (usePrinter)
                        {
                            // Registers are printed one at a time in list order. The first failure
                            // records its status and stops the loop. A 2-second pause separates
                            // successful prints.
                            foreach (var register in registers)
                            {
                                var testResult = await PrintTestPage(register);
                                if (!testResult.Item1)
                                {
                                    ret.PrintTestResult = false;
                                    ret.PrintTestStatus = testResult.Item2;
                                    break;
                                }

                                await Task.Delay(2000);
                            }
                        }
                        else
                        {
                            // Without a meter ticket printer there is nothing to print, so the
                            // print test counts as passed.
                            ret.PrintTestResult = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the test replaces the result with an all-failure result
                // whose OBC status carries the exception message.
                ret = new MeterConnectionResults(AppResources.Culture)
                {
                    ObcAvailable = false,
                    ObcStatus = ex.Message,
                    ControllerServiceRunning = false,
                    ControllerServiceStatus = "Failure",
                    MetersOnline = false,
                    MeterStatus = "Failure",
                    ObcEndpointAddress = "N/A"
                };
            }
            finally
            {
                // Disconnect always runs, including after an exception. It returns true at once
                // when no connection is open.
                try
                {
                    await Disconnect();
                }
                catch (Exception disconnectEx)
                {
                    // A disconnect exception overwrites MeterStatus with its message. Other fields
                    // keep the values from the connection attempt.
                    ret.MeterStatus = disconnectEx.Message;
                }
            }

            // The currently connected hotspot is attached to every result, whether the test passed
            // or failed.
            ret.CurrentHotSpot = _wifiManager.ConnectedToWhichHotspot();
            return ret;
        }

        /// <summary>
        /// Disconnect from the meters by closing the TCP connection to the meter service.
        /// Prompts user whether to retry disconnecting if there's a problem.
        /// </summary>
        /// <returns>Returns true if the TCP connection was closed.</returns>
        public async Task<bool> Disconnect()
        {
            // Already disconnected counts as success, and no dialog or prompt is shown.
            if (!_meterService.IsConnected)
            {
                return true;
            }

            var success = false;
            var tryAgain = true;
            bool? retrying;
            do
            {
                retrying = false;
                // One progress dialog per attempt. Both failure paths below hide it before asking
                // the driver.
                using (var progressDialog = _userDialogs.Progress($"{AppResources.MeterHelpers_Disconnecting}...", null, "", true))
                {
                    try
                    {
                        // The success callback logs after a short delay. The failure callback
                        // hides the dialog, asks whether to retry, and audits the answer. Its
                        // answer becomes tryAgain for the loop condition.
                        success = await _meterService.Disconnect(async () =>
                        {
                            await Task.Delay(50);
                            _instrumentation.Verbose(
                                $"disconnected from meters on truck '{_settings.TruckName}'",
                                AppConstants.g_AUDITTYPE_METER_ACTIONS);
                        }, async (obj) =>
                        {
                            progressDialog.Hide();

                            tryAgain = await _userPrompts
                                .ConfirmAsync(AppResources.MeterHelpers_DisconnectErrorConfirmText,
                                    AppResources.Global_Error,
                                    AppResources.Global_Yes,
                                    AppResources.Global_No);

                            _database.CreateAuditRecord(
                                $"Driver responded '{(tryAgain ? "Yes" : "No")}' when asked to retry disconnecting from the registers on truck {_settings.TruckName}'",
                                AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                                Models.DataModel.Audit.LogLevel.Info,
                                _settings.TripRefId, nameof(Trip));
                        });
                    }
                    catch (MeterException ex)
                    {
                        // A MeterException thrown by the service is handled like a reported
                        // failure, but the prompt includes the exception message. Exceptions of
                        // any other type leave this method uncaught.
                        progressDialog.Hide();

                        tryAgain = await _userPrompts
                            .ConfirmAsync(string.Format(
                                    AppResources.MeterHelpers_DisconnectErrorConfirmTextFormat.UnescapeFormattingCharacters(), ex.Message),
                                AppResources.Global_Error,
                                AppResources.Global_Yes,
                                AppResources.Global_No);

                        _database.CreateAuditRecord(
                            $"Driver responded '{(tryAgain ? "Yes" : "No")}' when asked to retry disconnecting from the registers on truck {_settings.TruckName}'",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                            Models.DataModel.Audit.LogLevel.Info,
                            _settings.TripRefId, nameof(Trip));
                    }
                }
            } while (!success && !retrying.Value && tryAgain);

            // True only when the service reported a successful disconnect on the last attempt.
            return success == true && retrying == false;
        }

        /// <summary>
        /// Gets a list of <see cref="RegisterInfo"/> objects representing the current mode and totalizer for each device
        /// </summary>
        /// <returns>A wrapper object containing a <see cref="List{RegisterInfo}"/> of registers and their modes and a list of their totalizers</returns>
        public async Task<RegistersAndTotalizers> GetTotalizers(bool useAllProducts = false)
        {
            // The result object is reused across retries. Registers are replaced and the totalizer
            // list is cleared on each attempt, so a retry never appends duplicates.
            RegistersAndTotalizers ret = new RegistersAndTotalizers();

            var tryAgain = true;
            var retrying = false;
            do
            {
                retrying = false;

                using (_userDialogs.Loading(AppResources.MeterHelpers_GettingTotalizersLoadingMessage + "...", null, null, true))
                {
                    // The register list is fetched again on every attempt. Sorting by
                    // RegisterNumber makes the totalizers come out in register order, e.g.
                    // registers 3, 1, 2 are read as 1, 2, 3.
                    ret.Registers = _meterService.GetRegisterList(false);
                    ret.Registers.Sort((a, b) => a.RegisterNumber.CompareTo(b.RegisterNumber));

                    ret.Totalizers.Clear();
                    foreach (var register in ret.Registers)
                    {
                        // Item2 is the error flag. It is OR-ed into retrying, so a single failing
                        // register marks the whole attempt as failed.
                        var result = await _meterService.GetTotalizerValue(register.RegisterNumber, useAllProducts);
                        retrying = retrying | result.Item2;
                        // A register whose value comes back null is listed with a totalizer of 0,
                        // so callers cannot tell it apart from a true zero without ErrorsOccurred.
                        ret.Totalizers.Add(new MeterService.Models.ViewModels.TotalizerViewModel
                        {
                            MeterId = register.RegisterNumber,
                            MeterName = register.Name,
                            Totalizer = result.Item1 ?? 0m
                        });
                    }
                }

                var confirm = retrying;
                // The driver is prompted only when some register reported an error. Answering No
                // ends the loop while keeping the values read so far.
                if (confirm)
                {
                    var result = await _userPrompts
                        .ConfirmAsync(
                            AppResources.MeterHelpers_TotalizerErrorConfirmText,
                            AppResources.Global_Warning,
                            AppResources.Global_Yes,
                            AppResources.Global_No);

                    tryAgain = result;

                    _database.CreateAuditRecord(
                        $"Driver responded '{(tryAgain ? "Yes" : "No")}' when asked to retry fetching the totalizers on truck {_settings.TruckName}",
                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                        Models.DataModel.Audit.LogLevel.Info,
                        _settings.TripRefId, nameof(Trip));
                }
            } while (retrying && tryAgain);

            // True when the final attempt still had errors, which can only happen after the driver
            // declined a retry.
            ret.ErrorsOccurred = retrying;

            return ret;
        }

        /// <summary>
        /// Get the current totalizer value of a meter
        /// </summary>
        /// <param name="registerNumber">The number of the register to get the totalizer from</param>
        /// <returns>A <see cref="Task"/> representing the current totalizer for the register or null on error</returns>
        /// <exception cref="MeterConnectionException">Could not connect to the truck computer</exception>
        /// <exception cref="MeterException">The device on the other end of the connection could not be reached/rejected the command</exception>
        public async Task<double?> GetShiftTotal(byte registerNumber)
        {
            // CanConnectToTruckComputer pings the controller and may ask the driver to retry. If
            // it still fails, a MeterConnectionException is thrown before the meter is queried.
            if(!(await CanConnectToTruckComputer()))
            {
                throw new MeterConnectionException("Could not connect to truck computer", true);
            }

            try
            {
                var totalizer = await MeterService?.GetShiftTotal(registerNumber, byte.MaxValue);
                // A missing result or a set error flag in Item2 gives null rather than an
                // exception.
                if(totalizer?.Item2 ?? true)
                {
                    return null;
                }

                // The decimal totalizer is converted to double for the caller.
                return (double?)totalizer.Item1 ?? null;
            }
            catch(Exception ex)
            {
                // Any exception while reading is wrapped in a MeterException that names the
                // register and keeps the original as the inner exception.
                throw new MeterException($"Could not get totalizer for register {registerNumber}", ex);
            }
        }

        /// <summary>
        /// Fetches the register list under a loading dialog, with the same false argument used by
        /// the other register-list calls in this class.
        /// </summary>
        public List<RegisterInfo> GetRegisters()
        {
            var ret = new List<RegisterInfo>();
            using (_userDialogs.Loading($"{AppResources.MeterHelpers_FindingMetersLoadingText}...", null, null, true))
            {
                ret = _meterService.GetRegisterList(false);
            };

            return ret;
        }

        /// <summary>
        /// End a delivery on a register.  Upon success, the <see cref="DeviceSaleInfo"/> object calculated
        /// will be returned.  Prompts user whether to retry ending delivery if there's a problem.
        /// </summary>
        /// <param name="registerNumber">The number of the register to end the current delivery on</param>
        /// <returns>Returns an instance of <see cref="DeviceSaleInfo"/> on success or null on failure.  Prompts user whether to retry ending delivery if there's a problem</returns>
        public async Task<DeviceSaleInfo> EndDelivery(byte registerNumber)
        {
            DeviceSaleInfo ret = null;

            var tryAgain = true;
            var success = false;
            // The meter service calls this back with the sale info. It writes a verbose audit
            // record with that info and stores it in ret, which is what a successful EndDelivery
            // returns.
            Func<DeviceSaleInfo, Task> afterUpdateLogic = async (obj) =>
            {
                _database.CreateAuditRecord(
                    $"ended delivery on truck '{_settings.TruckName}': {obj}",
                    AppConstants.g_AUDITTYPE_METER_ACTIONS,
                    Models.DataModel.Audit.LogLevel.Verbose,
                    _settings.TripRefId, nameof(Trip));
                await Task.Run(() =>
                {
                    ret = obj;
                }).ConfigureAwait(false);
            };
            // Each attempt runs under its own loading dialog. The loop repeats only while the
            // service has not reported success and the driver keeps choosing Yes.
            do
            {
                using (_userDialogs.Loading($"{AppResources.Global_Working}...", null, null, true))
                {
                    try
                    {
                        success = await _meterService.EndDelivery(registerNumber, afterUpdateLogic);
                        if (success)
                        {
                            // Returns whatever the callback stored. If the service reports success
                            // without invoking the callback, this is null.
                            return ret;
                        }

                        // A false reply from the service prompts the driver with the register
                        // number and audits the answer.
                        tryAgain = await _userPrompts.ConfirmAsync
                            (
                                string.Format(AppResources.MeterHelpers_EndDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), registerNumber),
                                AppResources.Global_Warning,
                                AppResources.Global_Yes,
                                AppResources.Global_No
                            );

                        _database.CreateAuditRecord(
                            $"Driver responded '{(tryAgain ? "Yes" : "No")}' when asked to retry ending the current delivery on register {registerNumber} on {_settings.TruckName}",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                            Models.DataModel.Audit.LogLevel.Info,
                            _settings.TripRefId, nameof(Trip));
                    }
                    catch (MeterException)
                    {
                        // A MeterException prompts the same way. Declining rethrows the original
                        // exception to the caller, while accepting loops for another attempt.
                        var result = await _userPrompts.ConfirmAsync
                            (
                                string.Format(AppResources.MeterHelpers_EndDeliveryConfirmTextFormat.UnescapeFormattingCharacters(), registerNumber),
                                AppResources.Global_Warning,
                                AppResources.Global_Yes,
                                AppResources.Global_No
                            );

                        tryAgain = result;

                        _database.CreateAuditRecord(
                            $"Driver responded '{(tryAgain ? "Yes" : "No")}' when asked to retry the current delivery on register {registerNumber} on truck {_settings.TruckName}",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                            Models.DataModel.Audit.LogLevel.Info,
                            _settings.TripRefId, nameof(Trip));

                        if (!tryAgain)
                        {
                            throw;
                        }
                    }
                }
            } while (success == false && tryAgain == true);

            // Reached only after the driver declines a retry following a false reply.
            return null;
        }

        public async Task<bool> IssueShiftPrint(RegisterInfo register)
        {
            // if no printer then there's nothing to do
            if (_useMeterTicketPrinter)
            {
                var isSuccess = false;
                using (_userDialogs.Loading($"{AppResources.MeterHelpers_PrintingShiftTicketLoadingText}...", null, null, true))
                {
                    // The print task is started first and awaited inside the try, so an exception
                    // from the service is turned into a false result.
                    var printTask = _meterService.ShiftPrint(register.RegisterNumber);

                    try
                    {
                        await printTask;
                        isSuccess = printTask.Result;
                    }
                    catch (Exception)
                    {
                        isSuccess = false;
                    }
                }
                return isSuccess;
            }
            return true;
        }

        /// <summary>
        /// Prints the shift ticket on every register the service lists, pausing 2 seconds between
        /// registers and stopping at the first failure. On failure the driver may retry, which
        /// fetches the register list again and starts over from the first register.
        /// </summary>
        public async Task<bool> IssueShiftPrint()
        {
            var retrying = false;
            var success = false;

            // Without a meter ticket printer, nothing is printed and the call succeeds at once.
            if (!_useMeterTicketPrinter)
            {
                return true;
            }

            do
            {
                retrying = false;

                var meterRegisters = new List<RegisterInfo>();
                using (_userDialogs.Loading($"{AppResources.MeterHelpers_FindingMetersLoadingText}...", null, null, true))
                {
                    meterRegisters = _meterService.GetRegisterList(false);
                }

                // With an empty register list, success stays false, so the driver is still asked
                // whether to retry.
                foreach (var register in meterRegisters)
                {
                    success = await IssueShiftPrint(register);

                    if (success == false)
                    {
                        break;
                    }

                    await Task.Delay(2000);
                }

                if (success == false)
                {
                    retrying = await _userPrompts.ConfirmAsync(
                        AppResources.MeterHelpers_PrintShiftTicketErrorConfirmText,
                        AppResources.Global_Error,
                        AppResources.Global_Yes,
                        AppResources.Global_No);
                }
            } while (success == false && retrying == true);

            // Returns true whether the prints succeeded or the driver declined to retry.
            return true;
        }

        /// <summary>
        /// Print arbitrary text using the meter ticket printer
        /// </summary>
        /// <param name="register">The register to use for the print</param>
        /// <param name="dataToPrint">The data to print</param>
        /// <returns></returns>
        public async Task<string> UserPrint(RegisterInfo register, string dataToPrint)
        {
            // Sends text to the register's ticket printer and, on a false reply or an exception,
            // asks the driver whether to try again.
            if (_useMeterTicketPrinter)
            {
                var success = false;
                var retrying = true;
                string errorMessage = "";

                do
                {
                    using (_userDialogs.Loading($"{AppResources.Global_Printing}...", null, null, true))
                    {
                        try
                        {
                            success = await _meterService.UserPrint(register.RegisterNumber, dataToPrint);
                            // A false reply from the service is mapped to the meter ticket print
                            // error text. An empty string means the print went through.
                            errorMessage = success ? "" : AppResources.InventorySummaryPage_MeterTicketPrintErrorAlertText;
                        }
                        catch (Exception ex)
                        {
                            errorMessage = ex.Message;
                            success = false;
                        }
                    }

                    if (!success)
                    {
                        // Declining leaves success false and ends the loop, so the last error
                        // message is returned.
                        retrying = await _userPrompts.ConfirmAsync(
                                AppResources.MeterHelpers_UserPrintErrorConfirmText,
                                AppResources.Global_Error,
                                AppResources.Global_Yes,
                                AppResources.Global_No);
                    }
                } while (!success && retrying);

                // An empty string means the print worked. Otherwise it holds the last exception
                // message, or the meter ticket error for a false reply.
                return errorMessage;
            }
            //we're returning empty string here, because this method does NOT want to display an alert otherwise there
            //will be 2 displayed
            return "";
        }

        /// <summary>
        /// Print a stock transfer on the meter ticket printer (if applicable)
        /// </summary>
        /// <param name="register">The register to use for the print</param>
        /// <param name="itemId">The item id of the material being transferred</param>
        /// <param name="from">The source of the material</param>
        /// <param name="to">The destination of the material</param>
        /// <param name="qty">The quantity being transferred</param>
        /// <param name="transDate">The (optional) date of the transfer</param>
        /// <returns></returns>
        public async Task PrintTransferTicket(RegisterInfo register, string itemId, InventoryLocation from, InventoryLocation to, decimal qty, DateTime? transDate = null)
        {
            // The driver is alerted that the transfer ticket is ready before printing. The
            // register is formatted into the alert text with string.Format.
            if (_useMeterTicketPrinter)
            {
                await _userDialogs.AlertAsync(string.Format(
                AppResources.MeterHelpers_TransferTicketReadyAlertTextFormat, register), null, null);

                // With no date given, the current local time is used.
                if(transDate == null)
                {
                    transDate = DateTime.Now.ToLocalTime();
                }

                // The ticket layout comes from an embedded template resource loaded by name.
                var transferTicketTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.MeterTransferTicket.txt");

                TransferTicketContext viewModel = new TransferTicketContext
                {
                    ProductCode = itemId,
                    SourceLocation = from.Name,
                    DestinationLocation = to.Name,
                    Quantity = qty,
                    TransferDate = transDate.Value.ToLocalTime()
                };

                var handlebarsContext = _handlebars.ConfigCompiler();
                // Every template in this class has block-style safe helper openings rewritten as
                // simple helper calls before compiling, so the configured compiler handles them as
                // plain helper calls.
                transferTicketTemplate = transferTicketTemplate.Replace("{{#safe", "{{safe");
                var debugResult = handlebarsContext.Compile(transferTicketTemplate);
                var ticket = debugResult(viewModel);

                // The error text returned by UserPrint is not passed on, so a failed print does
                // not reach this method's caller.
                await UserPrint(register, ticket);
            }
        }

        public async Task PrintMeterTicketReceipt(RegisterInfo register, Order order)
        {
            if (_useMeterTicketPrinter)
            {
                await _userDialogs.AlertAsync(string.Format(
                    AppResources.MeterHelpers_ReceiptReadyAlertTextFormat, register), null, null);

                // The whole receipt is built before the print is sent. BuildMeterTicketReceipt
                // reads the order and its stored meter readings.
                var ticket = BuildMeterTicketReceipt(order);

                await UserPrint(register, ticket);
            }
        }

        /// <summary>
        /// Prints a standard test page for the meter ticket printer
        /// </summary>
        public async Task<Tuple<bool, string>> PrintTestPage(RegisterInfo register)
        {
            if (_useMeterTicketPrinter)
            {
                try
                {
                    var testPageTemplate = "";

                    //build test page to print
                    testPageTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.MeterPrinterTestPage.txt");

                    // A missing or empty template is turned into an exception. The catch below
                    // then returns it as a failed result with the message.
                    if (string.IsNullOrEmpty(testPageTemplate))
                    {
                        throw new InvalidDataException("The template for the printer test page could not be found");
                    }

                    var handlebarsContext = _handlebars.ConfigCompiler();

                    // The test page context is resolved from the application container rather than
                    // built here.
                    TestPageContext viewModel = App.IocContainer.Resolve<TestPageContext>();

                    testPageTemplate = testPageTemplate.Replace("{{#safe", "{{safe");
                    var debugResult = handlebarsContext.Compile(testPageTemplate);
                    var ticket = debugResult(viewModel);

                    var result = await UserPrint(register, ticket);

                    // Success is an empty or whitespace result from UserPrint, which means the
                    // print worked. The text is returned as the status either way.
                    return new Tuple<bool, string>(string.IsNullOrWhiteSpace(result), result);
                }
                catch (Exception ex)
                {
                    return new Tuple<bool, string>(false, ex.Message);
                }
            }
            // Without a meter ticket printer, the test page counts as passed with an empty status.
            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Prints an inventory report for the meter ticket printer
        /// </summary>
        /// <param name="register"></param>
        /// <param name="inventoryReport"></param>
        /// <returns></returns>
        public async Task<bool> PrintInventoryReport(RegisterInfo register, InventoryReportContext inventoryReport)
        {
            // Returns false only when building or sending the report throws. The error text
            // returned by UserPrint is not checked, so a declined retry still returns true.
            if (_useMeterTicketPrinter)
            {
                try
                {
                    var inventoryReportTemplate = "";

                    inventoryReportTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.Reports.MeterInventoryReport.txt");

                    if (string.IsNullOrEmpty(inventoryReportTemplate))
                    {
                        throw new InvalidDataException("The template for the inventory report could not be found");
                    }

                    InventoryReportContext viewModel = inventoryReport;

                    var handlebarsContext = _handlebars.ConfigCompiler();

                    inventoryReportTemplate = inventoryReportTemplate.Replace("{{#safe", "{{safe");
                    var debugResult = handlebarsContext.Compile(inventoryReportTemplate);
                    var report = debugResult(viewModel);

                    await UserPrint(register, report);

                    return true;
                }
                catch (Exception ex)
                {
                    // The exception is reported against the current trip before false is returned.
                    _instrumentation.ReportError(ex, "Error printing inventory report on meter ticket printer", null, _settings.TripRefId, nameof(Trip));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Prompts the user for a totalizer value
        /// </summary>
        /// <param name="meterName">The name of the meter to prompt for</param>
        /// <returns>The value reported by the user to the prompt</returns>
        public async Task<double> PromptForMeterValue(string meterName, double startValue = 0.0d, double maxValue = double.MaxValue)
        {
            var retry = true;
            var ret = 0.0;

            // Any loading overlay is hidden first so the alert and prompt stay visible. The alert
            // shows the meter service's last error, or the unspecified text when there is none.
            _userDialogs.HideLoading();
            await _userPrompts.AlertAsync(string.Format(
                AppResources.MeterHelpers_PromptForValueAlertTextFormat.UnescapeFormattingCharacters(), _meterService.LastError ?? AppResources.Global_Unspecified),
                AppResources.Global_Error);

            do
            {
                // The prompt cannot be cancelled and accepts decimal input. If the driver presses
                // OK with text that does not parse, retry stays true and the prompt is shown
                // again.
                var promptConfig = new PromptConfig()
                    .SetCancellable(false)
                    .SetOkText(AppResources.Global_Continue)
                    .SetInputMode(InputType.DecimalNumber)
                    .SetPlaceholder(AppResources.MainPage_StartupRecovery_GetMeterReadingPromptPlaceholder)
                    .SetTitle(AppResources.MeterHelpers_ErrorValuePromptTitle)
                    .SetMessage(string.Format(AppResources.MeterHelpers_ErrorValuePromptTextFormat, meterName));

                var result = await _userDialogs.PromptAsync(promptConfig);
                if (result.Ok  && double.TryParse(result.Text, out ret))
                {
                    // The lower bound is startValue rounded to one decimal, away from zero. For
                    // example, with startValue 1234.56 the bound is 1234.6, so 1234.55 is rejected
                    // and 1234.6 is accepted. The alert shows startValue unrounded.
                    if (ret < Math.Round(startValue, 1, MidpointRounding.AwayFromZero))
                    {
                        await _userPrompts.AlertAsync(string.Format(
                            AppResources.MeterHelpers_ErrorValueTooLowAlertTextFormat.UnescapeFormattingCharacters(), startValue),
                            AppResources.Global_Invalid,
                            AppResources.Global_Ok);

                        retry = true;
                    }
                    else if (ret > maxValue && maxValue > 0.0d)
                    {
                        await _userPrompts.AlertAsync(string.Format(
                            AppResources.MeterHelpers_ErrorValueTooHighAlertTextFormat.UnescapeFormattingCharacters(), ret),
                            AppResources.Global_Invalid,
                            AppResources.Global_Ok);

                        retry = true;
                    }
                    else
                    {
                        // The driver confirms the parsed value. Answering No sets retry and
                        // prompts again, and the answer is audited with the value to one decimal.
                        retry = await _userPrompts.ConfirmAsync(string.Format(
                                AppResources.MainPage_StartupRecovery_MeterReadingConfirmationPromptText, ret),
                            AppResources.Global_Confirm,
                            AppResources.Global_Yes,
                            AppResources.Global_No) == false;

                        _database.CreateAuditRecord($"Driver responded '{(!retry ? "Yes" : "No")}' when asked if the recovery value of '{ret:N1}' was correct",
                            AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Info, _settings.TripRefId, nameof(Trip));
                    }
                }

            } while (retry == true);

            // After a confirmed value, the driver sees the next-steps alert and a warning audit
            // record stores the recovery value before it is returned.
            await _userDialogs.AlertAsync(
                AppResources.MainPage_StartupRecovery_RecoveryNextStepsAlertMessage.UnescapeFormattingCharacters(),
                AppResources.MainPage_StartupRecovery_RecoveryNextStepsAlertTitle,
                AppResources.Global_Continue);

            _database.CreateAuditRecord($"the system recovered from a meter error while fueling. The recovery meter value was {ret:F1}",
                AppConstants.g_AUDITTYPE_METER_ACTIONS, Models.DataModel.Audit.LogLevel.Warning, _settings.TripRefId, nameof(Trip));

            return ret;
        }

        /// <summary>
        /// Pings the truck controller under a loading dialog and returns true at once if it
        /// answers. An exception from this first ping is not caught here.
        /// </summary>
        public async Task<bool> CanConnectToTruckComputer()
        {
            bool result = false;

            using (_userDialogs.Loading($"{AppResources.Global_Working}...", null, null, true))
            {
                result = await _meterService.Ping();
            }

            if (result)
            {
                return true;
            }

            var retry = true;
            var ret = false;

            // On a failed ping, the driver is asked to retry (Ok) or give up (Cancel). The answer
            // is audited without trip identifiers.
            do
            {
                var shouldRetry = await _userPrompts.ConfirmAsync(
                        AppResources.MeterHelpers_PoorConnectionAlertText,
                        AppResources.Global_Disconnected,
                        AppResources.Global_Ok,
                        AppResources.Global_Cancel);

                _database.CreateAuditRecord(
                    $"Driver responded '{(shouldRetry ? "Ok" : "Cancel")}' when asked to retry testing the reachability of the fuel truck controller", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                    Models.DataModel.Audit.LogLevel.Info);

                if (shouldRetry)
                {
                    try
                    {
                        using (_userDialogs.Loading($"{AppResources.Global_Working}...", null, null, true))
                        {
                            result = await _meterService.Ping();
                        }

                        // A retry ping that answers ends the loop with true. One that fails leaves
                        // retry set, so the driver is asked again. An exception ends the loop with
                        // false.
                        if (result)
                        {
                            ret = true;
                            retry = false;
                        }
                    }
                    catch
                    {
                        ret = false;
                        retry = false;
                    }
                }
                else
                {
                    ret = false;
                    retry = false;
                }
            } while (retry);

            return ret;
        }

        public void ResetRegisterForNewSession(byte registerNumber, bool resetPreset = false)
        {
            // Passes the reset-preset flag straight to the service's closeout for the register.
            _meterService.CloseoutRegister(registerNumber, resetPreset);
        }

        /// <summary>
        /// Create a new digital meter receipt using a handlebars specified template
        /// </summary>
        /// <param name="order">The <see cref="Order"/> to print the receipt for</param>
        /// <returns></returns>
        public string BuildMeterTicketReceipt(Order order)
        {
            // Lays out the receipt as header, one body section per top-level order detail, the
            // undelivered assets section when enabled, then the footer, each followed by a
            // newline.
            ReceiptContext receiptContext = _contextBuilder.BuildContext(order, "0");
            
            var allBodyStrings = new StringBuilder();

            var headerText = BuildMeterTicketHeaderString(receiptContext);

            allBodyStrings.Append(headerText);
            allBodyStrings.Append("\n");

            // Only details not split from another detail (an empty SplitFromDetailRefId) get their
            // own section. For example, if detail A has split details B and C, one section is
            // printed for A containing the fillings of A, B and C.
            foreach (var od in order.OrderDetails.Where(d => d.SplitFromDetailRefId == Guid.Empty))
            {
                var assets = od.AssetFillingRecords.ToList();
                // The split detail ids are read from the database table rather than from the
                // order, and their fillings are then fetched by those ids.
                var splitDetailRefIds = _database
                        .GetTable<OrderDetail>()
                        .Where(d => d.SplitFromDetailRefId == od.DetailRefId)
                        .Select(d => d.DetailRefId)
                        .ToList();
                var splitAssets = _database.GetTable<AssetFillingRecord>(f => splitDetailRefIds.Contains(f.OrderDetailRefId));
                // AddRange adds to a copy of the parent detail's AssetFillingRecords, so the split
                // fillings are not left on that object after the receipt is built.
                assets.AddRange(splitAssets);
                // Full receipt mode: every meter block for the detail is printed along with its
                // text, and fillings with no sale number get a trailing section.
                var bodyText = BuildMeterTicketProductBodyString(order.CustomerRefId, od, assets, true, null);
                allBodyStrings.Append(bodyText);
                allBodyStrings.Append("\n");
            }

            // The undelivered assets section is added only when the receipt context asks for it.
            if (receiptContext.PrintUndeliveredAssets)
            {
                var undeliveredText = BuildMeterTicketUndeliveredString(receiptContext.UndeliveredAssets);
                allBodyStrings.Append(undeliveredText);
                allBodyStrings.Append("\n");
            }

            var footerText = BuildMeterTicketFooterString(receiptContext);

            allBodyStrings.Append(footerText);

            allBodyStrings.Append("\n");

            return allBodyStrings.ToString();
        }

        private string BuildMeterTicketHeaderString(ReceiptContext context)
        {
            var topTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.MeterReceiptHeader.txt");

            // Text fields pass through SafeSubstring with fixed limits: 35 for the org name and
            // depot address lines, 31 for the depot city, 33 for customer name and address lines,
            // 22 for the customer city, 23 for the driver name and 28 for the order number. Some
            // fields use null-conditional access and some do not.
            var viewModel = new MeterReceiptHeaderContext
            {
                OrgName = context.Org.Name.SafeSubstring(35),
                DepotAddress1 = context.Depot?.Address1?.SafeSubstring(35),
                DepotAddress2 = context.Depot?.Address2?.SafeSubstring(35),
                DepotCity = context.Depot?.City?.SafeSubstring(31),
                DepotState = context.Depot?.State?.Trim(),
                OrgPhone = context.Org.Phone,

                CustomerName = context.Order.CustName.SafeSubstring(33),
                CustomerAddress1 = context.Order.BillAddr1.SafeSubstring(33),
                CustomerAddress2 = context.Order.BillAddr2?.SafeSubstring(33),
                CustomerCity = context.Order.BillCity?.SafeSubstring(22),
                CustomerState = context.Order.BillState,
                CustomerZip = context.Order.BillZip,

                CustomerAccountNumber = context.Order.CustAccountNo,

                RTA = context.Order.Rta.Value.ToLocalTime(),

                DriverName = context.Trip.AssignedToUserName.SafeSubstring(23),
                TruckNumber = context.Trip.VehicleCode,

                OrderNumber = context.Order.OrderNo.SafeSubstring(28)
            };

            // Each call builds its own configured compiler and compiles the header template again.
            var handlebarsContext = _handlebars.ConfigCompiler();
            topTemplate = topTemplate.Replace("{{#safe", "{{safe");
            var topResult = handlebarsContext.Compile(topTemplate);
            return topResult(viewModel);
        }

        /// <summary>
        /// Builds the product section for one order detail. Fillings are grouped under the
        /// METER_BLOCK readings stored for that detail, matched by sale number. An empty asset list
        /// gives an empty string.
        /// </summary>
        private string BuildMeterTicketProductBodyString(Guid customerRefId, OrderDetail detail, IEnumerable<AssetFillingRecord> assets, bool printMeterBlock, int? saleNumber)
        {
            var ret = "";
            if (assets.Any())
            {
                var midTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.MeterProductBody.txt");
                midTemplate = midTemplate.Replace("{{#safe", "{{safe");
                var handlebarsContext = _handlebars.ConfigCompiler();
                var midGenerator = handlebarsContext.Compile(midTemplate);

                // Meter blocks are the METER_BLOCK readings stored for this detail by
                // SaveMeterSaleInfo, with duplicates removed by MeterBlockEqualityComparer.
                var meterBlocks = _database
                    .GetTable<AssetReading>()
                    .Where(ar => ar.AssociatedObjectRefId == detail.DetailRefId &&
                        ar.ReadingType == "METER_BLOCK")
                    .Distinct(new MeterBlockEqualityComparer());

                // With a sale number given, only the block whose reading value equals it is kept.
                // A null sale number keeps all blocks and also enables the no-sale-number section
                // further down.
                if (saleNumber != null)
                {
                    meterBlocks = meterBlocks.Where(r => Convert.ToInt32(r.ReadingValue) == saleNumber).ToList();
                }

                //the customer might need units grouped by something other than actual tanks
                var groupByUnit = _podHelpers.ShouldGroupAssetsByUnitNumber(customerRefId);

                var bodyText = new StringBuilder();
                // Blocks are printed in ascending sale number order, since ReadingValue holds the
                // sale number.
                meterBlocks.OrderBy(r => r.ReadingValue)
                    .ToList().ForEach(s =>
                {
                    if (printMeterBlock)
                    {
                        // The stored ticket text is split on CRLF and then on LF, so mixed line
                        // endings all come out as single LF-terminated lines.
                        foreach (var line in s.Comment.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            foreach (var subline in line.Split('\n'))
                            {
                                bodyText.Append(subline + "\n");
                            }
                        }
                    }

                    bodyText.Append("\n");
                    // A block with sale number 0 or lower prints its ticket text but no filling
                    // table. That is the case when CloseMeterSession could not parse a sale
                    // number.
                    if (s.ReadingValue > 0)
                    {
                        // Fillings belong to a block when their MeterSaleNumber equals the block's
                        // sale number. Fillings whose sale number matches no block are not printed
                        // in this loop.
                        var fillings = assets
                                .Where(a => Convert.ToInt32(s.ReadingValue) == a.MeterSaleNumber)
                                .OrderBy(a => a.StartTime)
                                .ToList();

                        var grouped = new List<AssetFillingRecord>();

                        // The customer's setting decides whether fillings are combined by unit
                        // number or by tank. The grouped records are then put back into start time
                        // order.
                        if (groupByUnit)
                        {
                            grouped.AddRange(_contextBuilder.GroupFillsByUnitNumber(fillings));
                        }
                        else
                        {
                            grouped.AddRange(_contextBuilder.GroupFillsByTank(fillings));
                        }

                        fillings = grouped.OrderBy(f => f.StartTime).ToList();

                        // Asset ids have ampersands removed and are limited to 14 characters, and
                        // barcodes to 11. Total is the sum of the grouped quantities, e.g. fills
                        // of 120.5 and 79.5 give 200.
                        var viewModel = new MeterProductBodyContext
                        {
                            ProductCode = detail.HarmonizedProductCode,
                            Units = fillings.ConvertAll(input => new AssetFillingRecordContext
                            {
                                AssetID = input.CustomerAssetId.Replace("&", "").SafeSubstring(14),
                                Barcode = input.AssetBarcode.Replace("&", "").SafeSubstring(11),
                                Quantity = input.Quantity,
                                Mode = input.Mode,
                                AssetReadings = input.AssetReadings,
                            }),
                            Total = fillings.Sum(u => u.Quantity)
                        };

                        ret = midGenerator(viewModel);
                        bodyText.Append(ret);
                        // AppendLine with a newline argument adds two line breaks after each
                        // product table.
                        bodyText.AppendLine("\n");
                    }
                });

                if(saleNumber == null)
                {
                    // Fillings that never received a sale number are printed under their own
                    // heading, using the same grouping and view model as the blocks above.
                    var nosaleNumbers = assets.Where(a => !a.MeterSaleNumber.HasValue).OrderBy(a => a.StartTime).ToList();
                    if (nosaleNumbers.Any())
                    {
                        var grouped = new List<AssetFillingRecord>();

                        if (groupByUnit)
                        {
                            grouped.AddRange(_contextBuilder.GroupFillsByUnitNumber(nosaleNumbers));
                        }
                        else
                        {
                            grouped.AddRange(_contextBuilder.GroupFillsByTank(nosaleNumbers));
                        }

                        nosaleNumbers = grouped.OrderBy(f => f.StartTime).ToList();

                        var viewModel = new MeterProductBodyContext
                        {
                            ProductCode = detail.HarmonizedProductCode,
                            Units = nosaleNumbers.ConvertAll(input => new AssetFillingRecordContext
                            {
                                AssetID = input.CustomerAssetId.Replace("&", "").SafeSubstring(14),
                                Barcode = input.AssetBarcode.Replace("&", "").SafeSubstring(11),
                                Quantity = input.Quantity,
                                Mode = input.Mode,
                                AssetReadings = input.AssetReadings,
                            }),
                            Total = nosaleNumbers.Sum(u => u.Quantity)
                        };

                        ret = midGenerator(viewModel);
                        bodyText.Append("Assets with no sale number:\n");
                        bodyText.Append(ret);
                        bodyText.AppendLine("\n");
                    }
                }

                // The whole accumulated text replaces the last single rendered table held in ret.
                ret = bodyText.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Each undelivered asset is listed by id, barcode, class limited to 7 characters, and
        /// type.
        /// </summary>
        private string BuildMeterTicketUndeliveredString(List<Asset> undeliveredAssets)
        {
            var bottomTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.MeterUndeliveredAssets.txt");

            var undelivered = undeliveredAssets.ConvertAll(a => new UndeliveredAssetsContext
            {
                AssetID = a.AssetID,
                Barcode = a.AssetBarcode,
                AssetClass = a.AssetClass.SafeSubstring(7),
                AssetType = a.AssetType
            });

            var viewModel = new MeterUndeliveredAssetsListContext
            {
                Units = undelivered
            };

            var handlebarsContext = _handlebars.ConfigCompiler();

            bottomTemplate = bottomTemplate.Replace("{{#safe", "{{safe");
            var bottomResult = handlebarsContext.Compile(bottomTemplate);

            return bottomResult(viewModel);
        }

        private string BuildMeterTicketFooterString(ReceiptContext context)
        {
            var bottomTemplate = resourceHelper.LoadTemplateFromEmbeddedResource("obbeRa.ReceiptTemplates.MeterReceiptFooter.txt");

            // CustomerTotal sums the resolved delivered quantity of bulk details only, with a
            // missing quantity counted as 0. For example, bulk details of 100 and 250.5 plus a
            // non-bulk detail of 20 give 350.5.
            var viewModel = new MeterReceiptFooterContext
            {
                SignedBy = context.Order.SignedBy,
                PositionString = context.Order.PositionString,
                CustomerTotal = context.Order.OrderDetails
                    .Where(d => d.IsBulk)
                    .Sum(d => d.ResolvedDeliveredQuantity.GetValueOrDefault(0)),
            };

            var handlebarsContext = _handlebars.ConfigCompiler();
            bottomTemplate = bottomTemplate.Replace("{{#safe", "{{safe");
            var bottomResult = handlebarsContext.Compile(bottomTemplate);

            return bottomResult(viewModel);
        }

        /// <summary>
        /// Get the last sale info from the register.  Prompts user whether to retry getting the last sale info if there's a problem.
        /// </summary>
        /// <param name="registerNumber">The number of the register to get the last sale info for</param>
        /// <returns>Returns an instance of <see cref="DeviceSaleInfo"/> or null.  Prompts user whether to retry getting the last sale info if there's a problem</returns>
        public async Task<DeviceSaleInfo> GetLastMeterSaleInfo(byte registerNumber)
        {
            DeviceSaleInfo ret = null;

            var complete = false;
            var tryAgain = true;
            // Repeats until the service returns without throwing or the driver declines. A result
            // that is null without an exception counts as complete and is returned as is.
            do
            {
                try
                {
                    ret = await _meterService.GetLastSaleInfo(registerNumber);
                    complete = true;
                }
                catch
                {
                    complete = false;
                }

                if (!complete)
                {
                    // Any exception is treated as a failure, the driver is asked whether to retry,
                    // and the answer is audited with the register number.
                    var result = await _userPrompts.ConfirmAsync
                        (
                            AppResources.MeterHelpers_LastSaleInfoErrorConfirmText,
                            AppResources.Global_Error,
                            AppResources.Global_Yes,
                            AppResources.Global_No
                        );

                    tryAgain = result;

                    _database.CreateAuditRecord(
                        $"Driver responded '{(tryAgain ? "Yes" : "No")}' when asked to retry getting the last sale info off register '{registerNumber}'",
                        AppConstants.g_AUDITTYPE_DRIVER_RESPONSE,
                        Models.DataModel.Audit.LogLevel.Info,
                        _settings.TripRefId, nameof(Trip));
                }
            } while (!complete && tryAgain);

            return ret;
        }

        public async Task CloseMeterSession(RegisterInfo register, DeviceSaleInfo saleInfo, Guid detailRefId, List<AssetFillingRecord> newFilling)
        {
            // Stores the sale record, then the closing totalizer reading, then stamps the sale
            // number on the new fillings, in that order.
            int ticketNumber = 0;
            if (saleInfo != null)
            {
                // An unparsable or missing sale number is logged and stored as 0. A 0 sale number
                // is saved in the block but is never stamped on fillings.
                if (!int.TryParse(saleInfo?.SaleNumber ?? "", out ticketNumber))
                {
                    _instrumentation.Info($"Could not get sale number from register {register.Name}",
                        AppConstants.g_AUDITTYPE_METER_ACTIONS,
                        detailRefId, nameof(OrderDetail));
                    ticketNumber = 0;
                }

                var info = new MeterSaleInfo()
                {
                    OrderDetailRefId = detailRefId,
                    SaleAmount = saleInfo.SaleQuantity,
                    SaleNumber = ticketNumber,
                    RegisterName = register.Name,
                    MeterNumber = register.RegisterNumber,
                    TicketString = string.Join(Environment.NewLine, saleInfo.TicketString ?? new List<string>())
                };

                SaveMeterSaleInfo(info);
            }

            // The After totalizer reading is saved even when no sale info was supplied.
            await SaveTotalizerReading(register, detailRefId, StickReadingStates.After);

            if (ticketNumber != 0)
            {
                UpdateSaleNumber(ticketNumber, newFilling);
            }
        }

        public void UpdateSaleNumber(int saleNumber, List<AssetFillingRecord> fillingRecords)
        {
            // Each record is updated in memory first and then written in one bulk update, so the
            // caller's list also carries the new sale number.
            fillingRecords.ForEach(f => f.MeterSaleNumber = saleNumber);
            _database.BulkUpdate(fillingRecords, true);
        }

        public async Task OpenMeterSession(RegisterInfo register, Guid detailRefId, decimal? initialTotalizerValue = null)
        {
            // Records the Before totalizer reading for the detail. A supplied value is used as is;
            // otherwise the meter's shift total is read.
            await SaveTotalizerReading(register, detailRefId, StickReadingStates.Before, initialTotalizerValue);
        }

        private async Task SaveTotalizerReading(RegisterInfo register, Guid detailRefId, StickReadingStates state, decimal? initialTotalizerValue = null)
        {
            // With no value supplied, the shift total is read from the meter. A null reply is
            // recorded as 0.
            if (initialTotalizerValue == null)
            {
                var shiftTotal = await _meterService.GetShiftTotal(register.RegisterNumber, byte.MaxValue);
                initialTotalizerValue = shiftTotal?.Item1 ?? 0.0m;
            }

            // The decimal value is converted to double and saved through the public overload with
            // the given state.
            SaveTotalizerReading(new TotalizerReading()
            {
                OrderDetailRefId = detailRefId,
                TotalizerValue = Convert.ToDouble(initialTotalizerValue),
                RegisterName = register.Name,
                MeterNumber = register.RegisterNumber
            }, state);
        }

        /// <summary>
        /// Saves a new meter sale record to the system.
        /// </summary>
        /// <param name="saleInfo">The sale info object to save</param>
        public void SaveMeterSaleInfo(MeterSaleInfo saleInfo)
        {
            // Nothing is saved when there is no current trip.
            Trip existingTrip = _database.GetTrip();

            if (existingTrip != null)
            {
                var blockComment = saleInfo.TicketString ?? "";
                // A meter line is appended after a CRLF, with the meter number right-aligned in 29
                // characters, e.g. meter 2 gives METER: followed by 28 spaces and 2. The receipt
                // body later splits this text back into lines.
                blockComment += $"\r\n{$"METER:{saleInfo.MeterNumber,29}"}";

                // CoalesceMeteredVehicleForTrip returns null when neither truck nor trailer is
                // metered, and the reading then goes on the trip's active asset.
                AssetReading meterBlockReading = new AssetReading
                {
                    AssetRefId = CoalesceMeteredVehicleForTrip(existingTrip.VehicleRefId, existingTrip.TrailerRefId)?.AssetRefId ?? existingTrip.ActiveTripAssetRefId,
                    ReadingTime = DateTimeOffset.Now,
                    ReadingType = "METER_BLOCK",
                    ReadingValue = saleInfo.SaleNumber,
                    AssociatedObjectRefId = saleInfo.OrderDetailRefId,
                    Comment = blockComment,
                };

                _database.SaveAssetReading(meterBlockReading);
            }
        }

        /// <summary>
        /// Saves a new meter totalizer record to the system.
        /// </summary>
        /// <param name="totalizerReading">The totalizer reading to save</param>
        /// <param name="state">The state of the totalizer</param>
        public void SaveTotalizerReading(TotalizerReading totalizerReading, StickReadingStates state = StickReadingStates.After)
        {
            // Nothing is saved when there is no current trip. The reading goes on the same metered
            // vehicle chosen for meter blocks.
            Trip existingTrip = _database.GetTrip();

            if (existingTrip != null)
            {
                // The comment is JSON holding the state name (Before or After), the register name
                // and number, and the totalizer value.
                var logValue = new
                {
                    STATE = state.ToString(),
                    METER = totalizerReading.RegisterName,
                    METERNO = totalizerReading.MeterNumber,
                    TOTALIZER = totalizerReading.TotalizerValue
                };

                AssetReading meterBlockReading = new AssetReading
                {
                    AssetRefId = CoalesceMeteredVehicleForTrip(existingTrip.VehicleRefId, existingTrip.TrailerRefId)?.AssetRefId ?? existingTrip.ActiveTripAssetRefId,
                    ReadingTime = DateTimeOffset.Now,
                    ReadingType = "TOTALIZER",
                    ReadingValue = totalizerReading.TotalizerValue,
                    AssociatedObjectRefId = totalizerReading.OrderDetailRefId,
                    Comment = Newtonsoft.Json.JsonConvert.SerializeObject(logValue)
                };

                _database.SaveAssetReading(meterBlockReading);
            }
        }

        public Tuple<bool, string> ConfirmWiFiConfiguration(OrgAsset vehicleToUse)
        {
            // Checks the hotspot only for a metered vehicle that has an OBC with an SSID
            // configured, and only when global manual mode is off. Every other case reports true
            // with an empty name.
            if (vehicleToUse != null)
            {
                //if the truck has a controller that should be in play, then check, if it's not, then recommend manual mode
                if (vehicleToUse.IsMetered == true)
                {
                    if (vehicleToUse.HasObc == true && !_settings.GlobalManualMode && !String.IsNullOrEmpty(vehicleToUse.ObcSsid))
                    {
                        var ssid = _wifiManager.ConnectedToWhichHotspot();
                        // A hotspot name containing unknown ssid is accepted as true with an empty
                        // name rather than compared.
                        if (ssid.Contains("unknown ssid", StringComparison.OrdinalIgnoreCase))
                        {
                            return new Tuple<bool, string>(true, string.Empty);
                        }
                        else if (!ssid.Equals(vehicleToUse.ObcSsid, StringComparison.OrdinalIgnoreCase))
                        {
                            return new Tuple<bool, string>(false, ssid);
                        }
                        return new Tuple<bool, string>(true, ssid);
                    }
                }
            }
            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Gets the <see cref="OrgAsset" /> for a trip that should be used for delivery.  Priority is given to a trailer since it's
        /// assumed that if you're pulling a trailer, you should be delivering off of it.
        /// </summary>
        /// <param name="truckRefId">The <see cref="Guid" /> of the truck on the trip</param>
        /// <param name="trailerRefId">The <see cref="Guid" /> of the trailer on the trip</param>
        /// <returns>the <see cref="OrgAsset" /> for the truck or the trailer to use for the current delivery or null</returns>
        public OrgAsset CoalesceMeteredVehicleForTrip(Guid truckRefId, Guid? trailerRefId)
        {
            // Single requires exactly one asset row for the truck and throws otherwise. The
            // trailer lookup tolerates a missing row and gives null.
            var truck = _database
                .GetTable<OrgAsset>(a => a.AssetRefId == truckRefId)
                .Single();

            OrgAsset trailer = null;
            if (trailerRefId != null)
            {
                trailer = _database.GetTable<OrgAsset>(a => a.AssetRefId == trailerRefId).SingleOrDefault();
            }

            return CoalesceMeteredVehicleForTrip(truck, trailer);
        }

        public OrgAsset CoalesceMeteredVehicleForTrip(string truckNumber, string trailerNumber)
        {
            // Looks assets up by asset id. An empty trailer number means there is no trailer.
            var truck = _database.GetOrgAssetByAssetId(truckNumber);

            OrgAsset trailer = null;
            if (!String.IsNullOrEmpty(trailerNumber))
                trailer = _database.GetOrgAssetByAssetId(trailerNumber);

            return CoalesceMeteredVehicleForTrip(truck, trailer);
        }

        public OrgAsset CoalesceMeteredVehicleForTrip(OrgAsset truck, OrgAsset trailer)
        {
            // The trailer wins if it is metered or carries the metered vehicle tag. Otherwise the
            // truck is returned if it is metered or tagged. Otherwise null. For example, a metered
            // truck pulling a tagged trailer gives the trailer.
            bool trailerHasControllerCode = false;
            bool truckHasControllerCode = false;

            if (trailer != null)
            {
                trailerHasControllerCode = _database.IsTagDefinedFor(trailer.AssetRefId, AppConstants.g_METERED_VEHICLE_TAG);
            }

            if (truck != null)
            {
                truckHasControllerCode = _database.IsTagDefinedFor(truck.AssetRefId, AppConstants.g_METERED_VEHICLE_TAG);
            }

            if (!(trailer?.IsMetered == true || trailerHasControllerCode))
            {
                if (!(truck?.IsMetered == true || truckHasControllerCode))
                {
                    return null;
                }
                else
                {
                    return truck;
                }
            }
            else
            {
                return trailer;
            }
        }

        public virtual bool GetIsVehicleMetered(Trip trip = null)
        {
            if (trip == null)
            {
                // Falls back to the current trip. With no trip at all, an ArgumentNullException is
                // thrown.
                trip = _database.GetTrip();
            }

            if (trip == null)
            {
                throw new ArgumentNullException(nameof(trip), AppResources.PODHelpers_GetIsVehicleMetered_NoTripFound);
            }

            var meteredVehicle = CoalesceMeteredVehicleForTrip(trip.VehicleRefId, trip.TrailerRefId);

            // True if the chosen vehicle's IsMetered flag is set, or if the trip's active asset
            // carries the metered vehicle tag. A vehicle chosen only because of its tag therefore
            // depends on the active asset's tag.
            return (meteredVehicle?.IsMetered ?? false) ||
                (_database.IsTagDefinedFor(trip.ActiveTripAssetRefId, AppConstants.g_METERED_VEHICLE_TAG));
        }

        public virtual bool GetHasDigitalMeters(bool? isMetered = null)
        {
            // With no flag supplied, the current trip is checked, which throws when there is no
            // trip.
            if (isMetered == null)
            {
                isMetered = GetIsVehicleMetered();
            }

            if (!isMetered.Value)
            {
                return false;
            }

            // Digital meters need both a metered vehicle and a configured meter URL. Either one
            // missing gives false.
            if (String.IsNullOrEmpty(_settings.MeterURL))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines if the logged in driver should be required to record mechanical meter readings
        /// </summary>
        public bool GetHasMechanicalMeters(Guid deliveryAssetRefId)
        {
            var hybridMetered = false;

            // The asset's HasMixedMeters value wins. The hybrid metered tag decides only when no
            // asset row matches the given id.
            var deliveryAsset = _database.GetTable<OrgAsset>().SingleOrDefault(a => a.AssetRefId == deliveryAssetRefId);

            try
            {
                hybridMetered = _database.IsTagDefinedFor(deliveryAssetRefId, AppConstants.g_HYBRID_METERED_VEHICLE_TAG);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return deliveryAsset?.HasMixedMeters ?? hybridMetered;
        }

        /// <summary>
        /// Get the description of the last product (if any) that went through the meter
        /// </summary>
        /// <param name="registerNumber">The meter number to get the last product through</param>
        /// <returns>The human readable description of the item</returns>
        public Task<string> GetLastProductThroughRegister(int registerNumber)
        {
            // Runs the database work on the thread pool. With no trip, or on any error, the
            // unspecified text is returned.
            return Task.Run(() =>
            {
                var trip = _database.GetTrip();

                if (trip == null)
                {
                    return AppResources.Global_Unspecified;
                }

                try
                {
                    /* get the last record from inventory_transaction, and the last record out of asset fill, compare dates, 
                     * get the latter's item from item table, then get the description from that record 
                     */
                    var lastInventoryRecord = _database.GetTable<InventoryTxn>()
                        .Where(t => t.MeterNumber == registerNumber)
                        .OrderByDescending(t => t.TransDateTime)
                        .FirstOrDefault();

                    var lastAssetFill = _database.GetTable<AssetFillingRecord>()
                        .Where(f => f.MeterNumber == registerNumber)
                        .OrderByDescending(f => f.EndTime)
                        .FirstOrDefault();

                    string itemName = null;
                    // Register number 250 is looked up as register 1 for the pre-trip product
                    // only. The queries above use the number as passed.
                    var thisRegister = registerNumber == 250 ? 1 : registerNumber;
                    itemName = trip.GetPreTripProductValue(thisRegister);

                    Item item = null;
                    if (lastInventoryRecord != null && lastAssetFill != null)
                    {
                        // The inventory item is used only when its time is strictly later. On
                        // equal times the filling's item is used.
                        if (lastInventoryRecord.TransDateTime > lastAssetFill.EndTime)
                        {
                            item = _database.GetTable<Item>().SingleOrDefault(d => d.ItemRefId == lastInventoryRecord.ItemRefID);
                        }
                        else
                        {
                            item = _database.GetTable<Item>().SingleOrDefault(d => d.ItemRefId == lastAssetFill.ItemRefId);
                        }
                    }
                    else if (lastInventoryRecord != null && lastAssetFill == null)
                    {
                        item = _database.GetTable<Item>().SingleOrDefault(d => d.ItemRefId == lastInventoryRecord.ItemRefID);
                    }
                    else if (lastInventoryRecord == null && lastAssetFill != null)
                    {
                        item = _database.GetTable<Item>().SingleOrDefault(d => d.ItemRefId == lastAssetFill.ItemRefId);
                    }

                    //without an item description, use the pre-trip product, or just return empty
                    return item?.Description ?? itemName ?? string.Empty;
                }
                catch (Exception ex)
                {
                    // The error is logged against the trip before falling back to the unspecified
                    // text.
                    _instrumentation.Error($"Error getting the last product through meter {registerNumber}: {ex.Message}",
                        null, "MOBILE", trip.TripRefId, nameof(Trip));

                    return AppResources.Global_Unspecified;
                }
            });
        }
    }
}
