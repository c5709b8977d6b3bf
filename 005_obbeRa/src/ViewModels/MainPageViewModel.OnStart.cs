/*
 * Runs the main page's start-up sequence, its overflow menu, and the flows that start or cancel a
 * trip. OnStart stops early when a trip is stored but the server is unreachable. Otherwise it
 * makes sure a device name is set, prompting until one is entered, then validates the device
 * license. A valid license leads to an audit record, startup recovery and a sync, while an invalid
 * one is reported, clears the login settings and returns to the login page. StartTrip and EndTrip
 * each call the server API and update the local database or trip state behind a loading dialog,
 * which is hidden before any alert is shown.
 */
using System;
using System.Threading.Tasks;
using Prism.Services;
using Acr.UserDialogs;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using Humanizer;
using obbeRa.Resources;
using Plugin.Connectivity;
using MeterService.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using obbeRa.Views;
using MoreLinq;
using MimeTypes;
using obbeRa.Components.Helpers;
using obbeRa.Extensions;
using obbeRa.Services;
using obbeRa.Services.Interfaces.LogServices;

namespace obbeRa.ViewModels
{
    public partial class MainPageViewModel : ViewModelBase
    {
        #region --- Navigation Event Handlers ---

        /// <summary>
        /// The button list is built on each click, so it reflects current state: chat appears only
        /// while chatHelper is connected, Log Out only while no trip is active, and About is always
        /// last. The selection is routed by comparing the returned text with these resource
        /// strings.
        /// </summary>
        public async override Task MenuClicked(object param)
        {
            List<string> btns = new List<string>() 
            { 
                AppResources.Global_Settings,
                AppResources.Global_SyncNow
            };

            if (chatHelper.IsConnected)
            {
                btns.Add(AppResources.Global_ChatWithDispatch);
            }

            if (!HasTrip)
            {
                btns.Add(AppResources.Global_LogOut);
            }

            btns.Add(AppResources.Global_About);

            // Cancelling returns text that matches none of the branches, so nothing runs and
            // result stays null.
            var choice = await userDialogs.ActionSheetAsync(AppResources.Global_Menu, AppResources.Global_Cancel, null, null, btns.ToArray());

            INavigationResult result = null;

            if (choice == AppResources.Global_About)
            {
                result = await navigationService.NavigateAsync("AboutPage", useModalNavigation: false);
            }

            else if (choice == AppResources.Global_SyncNow)
            {
                await ManualSync();
            }

            else if (choice == AppResources.Global_Settings)
            {
                result = await navigationService.NavigateAsync("SettingsPage", useModalNavigation: false);
            }

            else if (choice == AppResources.Global_ChatWithDispatch)
            {
                result = await navigationService.NavigateAsync("DispatcherChatPage", new NavigationParameters {  });  
            }

            else if (choice == AppResources.Global_LogOut)
            {
                await Logout();
            }

            // Only the navigation branches set result; sync and logout leave it null, so the
            // null-conditional skips the check. A failed navigation is both shown to the user and
            // logged verbosely.
            if (result?.Success == false)
            {
                await userPrompts.AlertAsync(
                    string.Format(AppResources.Global_NavigationErrorMessage, result.Exception.Message),
                    AppResources.Global_NavigationErrorTitle
                );

                instruments.Verbose(string.Format("Error Navigating: {0}", result.Exception.Message), "MOBILE");
            }
        }

        #endregion

        #region --- Public Methods ---

        /// <summary>
        /// Returns false without asking for an order when the license check fails;
        /// CheckDeviceLicense has already shown its own alert in that case.
        /// </summary>
        public async Task<bool> StartTrip(Trip trip)
        {
            //make sure the device exists + is licensed before starting
            if (!await CheckDeviceLicense())
            {
                return false;
            }

            using (var dlg = userDialogs.Loading($"{AppResources.MainPage_StartTrip_GetNextOrderLoadingText}..."))
            {
                //attempt to start a new trip
                try
                {
                    // The API call and the database save are both inside the try block, so a
                    // failure in either is caught below and reported as a failed start.
                    var order = await solneRenApi.GetNextUndeliveredOrder(trip.TripRefId);

                    //create pieces from order
                    var orderItems = order.Items.ToList();

                    // Order items that share an OrderItemRefId become one Piece, so items with ref
                    // ids A, A and B yield two pieces. The pieces are then sorted by PieceId using
                    // SemiNumericComparer.
                    var groupByItemId = orderItems.GroupBy(item => item.OrderItemRefId);

                    var pieces = groupByItemId.Select(groupedOrderItems => new Piece(groupedOrderItems)).OrderBy(piece => piece.PieceId, new SemiNumericComparer()).ToList<Piece>();

                    //add order, pieces + trip to database
                    database.SaveOrder(order, pieces);

                    return true;
                }

                catch (Exception ex)
                {
                    // Crash reporting happens only when instruments.ReportOnCrash is set; the user
                    // alert is shown either way.
                    if (instruments.ReportOnCrash)
                    {
                        instruments.ReportCriticalError(new CriticalErrorException("Error starting new trip.", ex), "MOBILE");
                    }

                    // Hiding the loading dialog first keeps it from covering the alert; the using
                    // block still disposes it afterwards.
                    dlg.Hide();

                    await userPrompts.AlertAsync(ex.Message, AppResources.MainPage_StartTrip_GetNextOrderError_AlertTitle);

                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true only after the server confirms the unstart. It returns false without any
        /// prompt if any order on the trip has started, and also when the user declines or the API
        /// call fails.
        /// </summary>
        public async Task<bool> EndTrip()
        {
            //a trip can only be unstarted while none of its orders have been started
            if (!podHelper.HaveAnyOrdersOnTripBeenStarted())
            {
                //get user to confirm unstart trip
                if (!await userPrompts.ConfirmAsync(AppResources.MainPage_EndTrip_UnstartTripConfirmText, AppResources.MainPage_EndTrip_UnstartTripConfirmTitle, AppResources.Global_Yes, AppResources.Global_No))
                {
                    return false;
                }

                //start showing loading screen
                using (var dlg = userDialogs.Loading($"{AppResources.MainPage_EndTrip_CancelTripLoadingText}...", null, null, true))
                {
                    //call api to end trip
                    try
                    {
                        //get trip refId
                        var tripRefId = database.GetTrip().TripRefId;

                        var success = await solneRenApi.UnstartTrip(tripRefId);

                        // A false reply is turned into an exception so that it takes the same
                        // catch path and alert as a thrown error.
                        if (success)
                        {
                            dlg.Hide();
                            await userPrompts.AlertAsync(AppResources.MainPage_EndTrip_TripCanceledAlertMessage, AppResources.MainPage_EndTrip_TripCanceledAlertTitle);

                            ShowTripLabel();

                            // Clearing HasTrip also brings Log Out back into the menu.
                            HasTrip = false;

                            return true;
                        }

                        else
                        {
                            throw new Exception(AppResources.MainPage_EndTrip_CancelTripErrorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        dlg.Hide();

                        await userPrompts.AlertAsync(ex.Message, AppResources.Global_Error);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shows a success or error toast depending on the result of StartManualSync. Exceptions
        /// are not caught here and reach the caller.
        /// </summary>
        public async Task ManualSync()
        {
            if (await syncManager.StartManualSync())
            {
                ToastMessage(AppResources.MainPage_Sync_Success);
            }

            else
            {
                ErrorToastMessage(AppResources.MainPage_Sync_Error);
            }
        }

        #endregion

        #region --- Overriden Methods ---

        /// <summary>
        /// A stored trip combined with an unreachable server ends start-up at once. With no stored
        /// trip, start-up continues even when the server is unreachable.
        /// </summary>
        public async override Task OnStart()
        {
            //this method sets off a three steps process (set device name if required -> 
            //check device license -> ir machine ready for automated wasy)

            //check user's network for mobileForms service
            var SyncConnected = await solneRenApi.IsConnected();

            // Returning here skips device naming, the license check and the startup sync.
            if (database.HasTrip() && !SyncConnected)
            {
                return;
            }

            if (DeviceNameNeeded)
            {
                //check if device exists - set name if it doesn't
                var deviceName = await CheckDeviceExists();

                //don't start anything until devicename is set
                while (string.IsNullOrEmpty(deviceName))
                {
                    // The loading indicator is hidden so the non-cancellable prompt is visible.
                    // Because the input is trimmed, an entry of only spaces counts as empty and
                    // the prompt repeats.
                    userDialogs.HideLoading();

                    var nameResult = await userDialogs.PromptAsync(new PromptConfig
                    {
                        Title = AppResources.MainPage_RegisterDevice_DeviceNamePromptText,
                        IsCancellable = false,
                        InputType = InputType.Default
                    });

                    deviceName = nameResult.Text.Trim();
                }

                //set device name
                SetDeviceName(deviceName);
            }

            try
            {
                userDialogs.ShowLoading($"{AppResources.MainPage_RegisterDevice_CheckingDeviceLIcenseLoadingMessage}...");

                // Item1 tells whether the license is valid; Item2 carries the server's message
                // when it is not.
                var deviceValidate = await ValidateAndRegisterDevice();

                if (deviceValidate.Item1)
                {
                    //create audit item for successful login
                    database.CreateAuditRecord(
                        $"User '{settings.UserName}' logged in at {DateTime.Now:yyyy-MM-dd H:mm:ss tt}",
                        AppConstants.g_AUDITTYPE_LOGON_SUCCESS, Audit.LogLevel.Info, settings.UserRefId, "User"
                    );

                    // Recovery finishes before the startup sync begins.
                    await PerformStartupRecovery();

                    userDialogs.ShowLoading($"{AppResources.Global_StartingUp}...");

                    //KICK THINGS OFF
                    await syncManager.StartManualSync(false);
                }

                else
                {
                    //telemetry
                    var properties = new Dictionary<string, string>
                    {
                      { "companyCode", settings.CompanyCode },
                      { "serverUrl", settings.ServerURL },
                      { "deviceId", settings.DeviceInfoId },
                      { "deviceName", settings.DeviceName },
                      { "message", deviceValidate.Item2 }
                    };

                    // The telemetry event records the company, server, device and the server's
                    // rejection message.
                    instruments.ReportEvent("InvalidMobileLicense", properties);

                    ResetLoginSettings();

                    userDialogs.HideLoading();

                    await Task.Delay(100);

                    // Prism treats the leading slash as an absolute URI, so navigation replaces
                    // the whole stack with the login page.
                    await navigationService.NavigateAsync("/NavigationPage/LoginPage", useModalNavigation: false);
                }
            }

            catch (Exception ex)
            {
                // After a failure the loading indicator is hidden and an alert is shown, but no
                // navigation follows, so the user stays on the main page.
                userDialogs.HideLoading();

                await Task.Delay(100);

                // Formatting the exception object itself puts its full ToString text into the
                // alert, not just the message.
                await userPrompts.AlertAsync(string.Format(AppResources.MainPage_RegisterDevice_ErrorMessageAlertText, ex));
            }
        }

        #endregion

        #region --- Private Methods ---

        /// <summary>
        /// Registers this device ID with the stored name, model and platform. It returns the stored
        /// name only when the result has a non-null Value, and null otherwise, which makes OnStart
        /// prompt for a name.
        /// </summary>
        private async Task<string> CheckDeviceExists()
        {
            var deviceId = platformInfo.GetDeviceID();
            var result = await solneRenApi.RegisterDevice(deviceId, settings.DeviceName, settings.DeviceModel, settings.DevicePlatform);

            return result.Value != null ? settings.DeviceName : null;
        }

        /// <summary>
        /// Sends the device ID, the lowercased package name and the current app version. licObj.Key
        /// is the validity flag and licObj.Value the server message. The result is (true, null)
        /// when valid and (false, message) when not, and no alert is shown here.
        /// </summary>
        private async Task<Tuple<bool, string>> ValidateAndRegisterDevice()
        {
            var deviceId = platformInfo.GetDeviceID();

            var licObj = await solneRenApi.ValidateDeviceLicense(deviceId, AppInfo.PackageName.ToLower(), VersionTracking.CurrentVersion);

            //if license is invalid, return fail
            if (!licObj.Key)
            {
                return new Tuple<bool, string>(false, licObj.Value);
            }

            return new Tuple<bool, string>(true, null);
        }

        /// <summary>
        /// Makes the same validation call as ValidateAndRegisterDevice, but shows the server
        /// message in an alert itself and returns only the flag; StartTrip relies on it.
        /// </summary>
        private async Task<bool> CheckDeviceLicense()
        {
            var deviceId = platformInfo.GetDeviceID();

            var licObj = await solneRenApi.ValidateDeviceLicense(deviceId, AppInfo.PackageName.ToLower(), VersionTracking.CurrentVersion);

            //if license is invalid, return fail
            if (!licObj.Key)
            {
                await userPrompts.AlertAsync(licObj.Value, AppResources.MainPage_RegisterDevice_WarningAlertTitle);
                return false;
            }

            return true;
        }

        #endregion
    }
}
