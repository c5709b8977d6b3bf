/*
 * Represents one trip stop (an order, load, activity or other item) as a bindable item for lists
 * and maps. It turns the stop's menu and reject actions into dialogs, database writes and Prism
 * events. The constructor wires the commands and reads two settings once. The action menu builds
 * its buttons from the Can* flags, the stop type, the location, form availability and the manual
 * on-the-way preference, then sends the chosen label to an in-class handler or publishes an event
 * for other code. Rejection validates through the manager for the stop's type, asks for a reason
 * from a pipe-delimited preference, and for orders may require a PIN and a photo before calling
 * the manager. IsBusy is shared state: the menu handler holds it for its whole run, and the menu
 * and reject commands observe it to disable themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using obbeRa.Resources;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Prism.Services;
using Prism.Events;
using Acr.UserDialogs;
using obbeRa.Models.DataModel;
using obbeRa.Services.Interfaces.Loads;
using obbeRa.Services.Interfaces.Orders;
using obbeRa.Services.Interfaces.Activities;
using obbeRa.Services.Interfaces;
using obbeRa.Models.ViewModels;
using obbeRa.Components.Extensions;
using Prism.Commands;
using obbeRa.Models.Events;
using Xamarin.Essentials;
using System.Net.Http;
using System.Diagnostics;
using MeterService.Models;
using obbeRa.Events;
using obbeRa.Extensions;
using obbeRa.Locator.Extensions;

namespace obbeRa.ViewModels
{
	/// <summary>
	/// Implements ILocationViewModel, so the same instance can be put on a map; the members in the
	/// ILocationViewModel region supply its position and pin appearance.
	/// </summary>
	public class StopViewModel : BindableBase, ILocationViewModel
    {
        /// <summary>
        /// Type decides which reject branch runs, which menu entries appear and the ItemTypeName
        /// text. Other has no reject branch, and RejectCommand is disabled for it.
        /// </summary>
        public enum StopType { Order, Load, Activity, Other }
        private StopType _type = StopType.Order;

        /// <summary>
        /// Status picks the map pin type. NotStarted, together with the manual on-the-way
        /// preference, enables the On The Way entry for orders.
        /// </summary>
        public enum StopStatus { Started, NotStarted, Delivered }
        private Color _statusColor;
        private Position _location;

        /// <summary>
        /// Computed once in the constructor from the trip's active asset, so a later asset change
        /// is not seen by this instance; it gates whether printing first asks the meter service for
        /// registers.
        /// </summary>
        private readonly bool _useMeterTicketPrinter;
        /// <summary>
        /// Read once at construction, with a constant default if the preference is absent.
        /// </summary>
        private readonly bool _allowManualOtw;
        
        private readonly IPODHelpers podHelper;
        private readonly IDeliveryDb database;
        private readonly IAppSettings settings;
        private readonly IMeterHelpers meterHelpers;
        private readonly IPrintingHelpers printHelper;
        private readonly IUserDialogs userDialogs;
        private readonly IInstrumentation instrumentation;
        private readonly IEventAggregator eventAggregator;
        private readonly ILoadManager loadManager;
        private readonly IOrderManager orderManager;
        private readonly IActivityManager activityManager;
        private readonly IPhotoCaptureHelpers photoHelpers;
        private readonly IMobileFormsHelpers mobileForms;

        private string _stopSubType = "";

        /// <summary>
        /// Backing fields for bindable properties; each setter goes through SetProperty, so bound
        /// views and the commands' ObservesProperty hooks get change notifications.
        /// </summary>
        bool _canGoManual;
        bool _canAppend;
        bool _canReject;
        bool _canPrint;
        string _arrivalTimeInfo;
        string _departTimeInfo;
        StopStatus _status;
        DateTime? _sortDate;
        string _title;
        bool _isBusy;

        /// <summary>
        /// Raised by LogEventCommand with the RefId of the stop passed as the command parameter,
        /// with this instance as sender.
        /// </summary>
        public event EventHandler<DataEventArgs<System.Guid>> LogEvent;
        /// <summary>
        /// Raised from the action menu with the stop's RefId, Type and ID; this class takes no
        /// photo for this menu entry and leaves the capture to the subscriber.
        /// </summary>
        public event EventHandler<DataEventArgs<Tuple<Guid, StopType, string>>> AttachPhoto;

        public StopViewModel(IDeliveryDb database, IPODHelpers podHelper, IAppSettings settings,
                IMeterHelpers meterHelpers, IPrintingHelpers printHelper, IUserDialogs userDialogs, IInstrumentation instrumentation,
                IEventAggregator eventAggregator, ILoadManager loadManager, IOrderManager orderManager,
                IActivityManager activityManager, IPhotoCaptureHelpers photoHelpers, IMobileFormsHelpers mobileForms
            )
        {
            this.orderManager = orderManager;
            this.activityManager = activityManager;
            this.photoHelpers = photoHelpers;
            this.mobileForms = mobileForms;
            this.loadManager = loadManager;
            this.eventAggregator = eventAggregator;
            this.instrumentation = instrumentation;
            this.userDialogs = userDialogs;
            this.printHelper = printHelper;
            this.meterHelpers = meterHelpers;
            this.podHelper = podHelper;
            this.database = database;
            this.settings = settings;

            // CanExecute is re-evaluated whenever IsBusy changes, so the menu button is disabled
            // while a menu action is still running.
            ActionListMenuCommand = new DelegateCommand<StopViewModel>(async stop => await HandleActionListMenuCommand(stop), obj => !IsBusy)
                .ObservesProperty(() => IsBusy);

            // The command parameter is ignored; the reject flow always acts on this instance's
            // RefId and Type. Setting CanReject to false after a successful rejection disables the
            // command through ObservesProperty.
            RejectCommand = new DelegateCommand<StopViewModel>(async stop => await HandleRejectCommand(), 
                stop => CanReject && (Type != StopType.Other) && !IsBusy)
                .ObservesProperty(() => CanReject)
                .ObservesProperty(() => Type)
                .ObservesProperty(() => IsBusy);

            // No CanExecute is given, so logging stays available even while IsBusy is true.
            LogEventCommand = new DelegateCommand<StopViewModel>(stop =>
            {
                this.LogEvent?.Invoke(this, new DataEventArgs<Guid>(stop.RefId));
            });

            // Command has a private setter and is assigned only here, so it stays null for the
            // life of the instance.
            Command = null;

            IsBusy = false;

            // GetTrip may return null; the null-conditional then passes a null asset id to
            // ShouldUseMeterTicketPrinter.
            _useMeterTicketPrinter = this.podHelper.ShouldUseMeterTicketPrinter(this.database.GetTrip()?.ActiveTripAssetRefId);
            _allowManualOtw = this.database.GetPreferenceValue<bool>(AppConstants.g_ALLOW_MANUAL_DRIVER_OTW_PREFERENCE_KEY, AppConstants.g_ALLOW_MANUAL_OTW_NOTIFICATION_DEFAULT_VALUE);
        }

        // MenuOption for showing popup with aciton list: Deliver, append, etc.
        public ICommand ActionListMenuCommand { get; private set; }
        /// <summary>
        /// Shows an action sheet built from the stop's flags and type, then runs the handler for
        /// the chosen label. It holds IsBusy for the whole run, including the awaited append and
        /// print work.
        /// </summary>
        private async Task HandleActionListMenuCommand(StopViewModel stop)
        {
            // CanExecute already blocks while busy; this check also covers direct calls and any
            // tap that lands before CanExecute is re-queried, so two action sheets never open at
            // once.
            if (IsBusy) return;

            this.IsBusy = true;
            try
            {

            // Entries are matched later by their localized label text, so if two resources had the
            // same text, the first matching branch below would win.
            List<string> buttons = new List<string>();
            if (CanGoManual) buttons.Add(AppResources.StopViewModel_Menu_DeliverManually);
            if (CanAppend) buttons.Add(AppResources.StopViewModel_Menu_AppendToOrder);
            if (CanPrint) buttons.Add(AppResources.StopViewModel_Menu_PrintTicket);
            // The gas station search needs a position, so the entry is hidden for stops with an
            // empty Location, and always for activities.
            if (stop.Type != StopType.Activity && !stop.Location.IsEmpty())
                buttons.Add(AppResources.StopViewModel_Menu_FindAGasStation);
            if (stop.Type != StopType.Activity)
            {
                bool hasOptionalForms = false;
                // The query scans the whole MessageQ table for PostForm messages without filtering
                // by this stop. The completed-forms entry therefore appears on every non-activity
                // stop once any form is queued.
                bool hasCompletedForms = database.GetTable<MessageQ>().Any(m => m.MsgType == Msgs.PostForm);
                // Only Order and Load have a form hook; an Other stop leaves hasOptionalForms
                // false.
                switch (stop.Type)
                {
                    case StopType.Order:
                        hasOptionalForms = mobileForms.GetOptionalFormsForObjectType(MobileFormHook.Order).Any();
                        break;
                    case StopType.Load:
                        hasOptionalForms = mobileForms.GetOptionalFormsForObjectType(MobileFormHook.Load).Any();
                        break;
                }
                if (hasOptionalForms)
                    buttons.Add(AppResources.StopViewModel_Menu_FormsGallery);
                if (hasCompletedForms)
                    buttons.Add(AppResources.StopViewModel_Menu_ViewCompletedForms);
            }

            // Offered only for orders that have not started, and only when the preference read in
            // the constructor allows manual on-the-way notices.
            if (stop.Type == StopType.Order && _allowManualOtw && stop.Status == StopStatus.NotStarted)
            {
                buttons.Add(AppResources.StopViewModel_Menu_OnTheWay);
            }

            // Attach Picture is the one entry that is always present, so the sheet is never empty.
            buttons.Add(AppResources.StopViewModel_Menu_AttachPicture);

            // ActionSheetAsync returns the tapped label. The cancel text, or any label that
            // matches no branch, falls through every branch and only reaches the delay.
            var response = await userDialogs.ActionSheetAsync(AppResources.StopViewModel_Menu_Title, AppResources.Global_Cancel, null, null, buttons.ToArray());

            if (response == AppResources.StopViewModel_Menu_DeliverManually)
            {
                // Manual delivery is not handled here; the stop is published on ManualOrderEvent
                // for a subscriber to act on.
                var ev = eventAggregator.GetEvent<ManualOrderEvent>();
                ev.Publish(stop);
            }
            else if (response == AppResources.StopViewModel_Menu_AppendToOrder)
            {
                // Awaited, so IsBusy stays set until the append flow and its dialogs finish.
                await HandleAppendCommand();
            }
            else if (response == AppResources.StopViewModel_Menu_PrintTicket)
            {
                await PrintCommandHandler(stop);
            }
            else if (response == AppResources.StopViewModel_Menu_AttachPicture)
            {
                this.AttachPhoto?.Invoke(this, new DataEventArgs<Tuple<Guid, StopType, string>>(new Tuple<Guid, StopType, string>(stop.RefId, stop.Type, stop.ID)));
            }
            else if (response == AppResources.StopViewModel_Menu_FindAGasStation)
            {
                var ev = eventAggregator.GetEvent<PoiSearchRequestedEvent>();
                ev.Publish(stop);
            }
            else if (response == AppResources.StopViewModel_Menu_FormsGallery)
            {
                var ev = eventAggregator.GetEvent<FormsGalleryRequestedEvent>();
                ev.Publish(stop);
            }
            else if (response == AppResources.StopViewModel_Menu_ViewCompletedForms)
            {
                var ev = eventAggregator.GetEvent<CompletedFormsRequestedEvent>();
                ev.Publish(stop);
            }
            else if (response == AppResources.StopViewModel_Menu_OnTheWay)
            {
                var ev = eventAggregator.GetEvent<DriverOneTheWayRequestedEvent>();
                ev.Publish(stop);
            }

            // Wait half a second before releasing the IsBusy flag. This keeps the command from firing repeatedly.
            await Task.Delay(500);
            }
            finally
            {
                // Reached even if a handler above throws, so both commands are enabled again.
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Creates a new order for the same customer and details as this stop's order and saves it
        /// to the trip. When building it fails, the user may fall back to a local copy of the
        /// existing order.
        /// </summary>
        async Task HandleAppendCommand()
        {
            // Loaded by this instance's RefId, not by any command parameter.
            Order order = database.GetOrder(RefId, false);
            Order newOrder = null;
            bool cancelled = false;

            // The cancel callback only sets flags; the background build keeps running.
            using (var ld = userDialogs.Loading(AppResources.StopViewModel_AppendingOrderLoadingText + "...",
                () => { cancelled = true; newOrder = null; }, AppResources.Global_Cancel, true))
            {
                try
                {
                    var t = Task.Run(() =>
                    {
                        // Runs on a worker thread so the loading dialog stays responsive while the
                        // new order is built.
                        return podHelper.BuildNewOrder(order.CustomerRefId, order.OrderDetails, false, false, false);
                    });

                    newOrder = await t;
                    // Cancelling does not stop BuildNewOrder; the flag is checked after the await
                    // and discards its result.
                    if (cancelled)
                        newOrder = null;
                }
                catch
                {
                    // Any exception from the build lands here. The loading dialog is hidden first
                    // so the confirm dialog is visible above it.
                    ld.Hide();
                    
                    if (await userDialogs.ConfirmAsync(AppResources.StopListPage_AddStop_NewOrderNumberErrorAlertText, AppResources.Global_NotConnected, AppResources.Global_Yes, AppResources.Global_No))
                    {
                        // On Yes, the copy constructor builds the new order from the existing one
                        // instead of from BuildNewOrder.
                        newOrder = new Order(order);
                    }
                    else
                    {
                        newOrder = null;
                    }
                }
            }

            // newOrder is null when the user cancelled or declined the copy, and then nothing is
            // saved or published.
            if (newOrder != null)
            {
                // The trip id is carried over from the source order, and a null OrderType is
                // stored as an empty string.
                newOrder.TripRefId = order.TripRefId;
                newOrder.OrderType = order.OrderType ?? "";

                database.SaveOrder(newOrder);
                // After saving, the last-stop-complete flag is cleared and TripUpdatedEvent is
                // published tagged FromMobile, so subscribers learn the trip changed on the
                // device.
                database.SetLastStopComplete(false);
                eventAggregator.GetEvent<TripUpdatedEvent>().Publish(TripUpdateSource.FromMobile);
            }
        }

        /// <summary>
        /// Asks for confirmation, then runs the rejection branch for Type. Each branch returns
        /// early when the user cancels a later prompt. A successful reject clears CanReject and
        /// publishes a RefreshTrip step; a failed one shows the manager's message.
        /// </summary>
        async Task HandleRejectCommand()
        {
            // The confirm text is formatted with ItemTypeName, so the prompt names order, load or
            // activity.
            if (!await userDialogs.ConfirmAsync(String.Format(AppResources.StopViewModel_RejectStopConfirmText, this.ItemTypeName), AppResources.Global_Reject + "?", AppResources.Global_Yes, AppResources.Global_No))
            {
                return;
            }

            // ValidateForRejection returns an empty string when rejection is allowed; any other
            // text is the reason shown to the user.
            string rejectionFailedMessage = "";

            Tuple<bool, string> rejectResult = null;

            // Other has no case here, so for that type the confirmation leads to no action.
            switch (Type)
            {
                case StopType.Load:
                    rejectionFailedMessage = loadManager.ValidateForRejection(RefId);

                    if (rejectionFailedMessage == string.Empty)
                    {
                        Load load = database.GetLoad(RefId);
                        // Reasons come from a pipe-delimited preference; RemoveEmptyEntries drops
                        // blanks, so "Late||Damaged|" gives ["Late","Damaged"]. GetRejectionReason
                        // then appends Other if it is missing.
                        List<string> rejectionReasons = new List<string>(database.GetPreferenceValue<string>(AppConstants.g_LOAD_REJECTION_REASONS_PREFERENCE_KEY, AppConstants.g_DEFAULT_LOAD_REJECTION_REASONS).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                        string reason = await GetRejectionReason(rejectionReasons);
                        // A null or empty reason means the user cancelled the reason picker or
                        // gave no valid Other text.
                        if (String.IsNullOrEmpty(reason))
                            return;
                        // RejectLoad returns success in Item1 and a failure message in Item2.
                        rejectResult = loadManager.RejectLoad(load, reason);
                        if (rejectResult.Item1)
                        {
                            // Clearing CanReject disables RejectCommand through ObservesProperty,
                            // so the same stop cannot be rejected twice.
                            CanReject = false;
                            eventAggregator.GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip);
                        }
                        else
                        {
                            await userDialogs.AlertAsync(rejectResult.Item2, AppResources.StopViewModel_CouldNotRejectAlertText, AppResources.Global_Ok);
                        }
                    }
                    else
                    {
                        await userDialogs.AlertAsync(rejectionFailedMessage, AppResources.StopViewModel_CannotRejectAlertText, AppResources.Global_Ok);
                    }

                    break;

                case StopType.Order:
                    // For orders, permission (possibly a PIN) is checked before validation; when
                    // it is refused the branch ends silently after CanRefuse's own alert.
                    if (await CanRefuse())
                    {
                        rejectionFailedMessage = orderManager.ValidateForRejection(RefId);
                        if (rejectionFailedMessage == string.Empty)
                        {
                            List<string> rejectionReasons = new List<string>(database.GetPreferenceValue<string>(AppConstants.g_ORDER_REJECTION_REASONS_PREFERENCE_KEY, AppConstants.g_DEFAULT_REJECTION_REASONS).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                            string reason = await GetRejectionReason(rejectionReasons);
                            if (String.IsNullOrEmpty(reason))
                                return;
                            Guid? photoFileRefId = null;
                            // With no preference set, the list is empty and no photo is requested.
                            // The match is a case-insensitive prefix because the reason may carry
                            // a "|write-up" suffix: "Damaged|box crushed" matches a configured
                            // "damaged".
                            var photoRequiredReasons = new List<string>(database.GetPreferenceValue<string>(AppConstants.g_REQUIRE_PHOTO_FOR_ORDER_REJECTION_REASON_LIST_PREFERENCE_KEY, null)?.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[] { });
                            // The list is never null here; the null-conditional and the comparison
                            // with true simply treat an empty list as no match.
                            if (photoRequiredReasons?.Any(r => reason.StartsWith(r, StringComparison.OrdinalIgnoreCase)) == true)
                            {
                                // The camera label is used only to fill in the error messages
                                // below.
                                var captureMethod = AppResources.PhotoPage_PhotoFromCameraButtonText;
                                if (!await userDialogs.ConfirmAsync(AppResources.StopViewModel_TakeRejectionPictureAlertText.UnescapeFormattingCharacters(), AppResources.Global_Reject + "?", AppResources.Global_Yes, AppResources.Global_No))
                                {
                                    return;
                                }
                                FileResult orderPhoto = null;

                                // MediaPicker is called on the main thread; the awaited lambda
                                // sets orderPhoto, which is read after it completes.
                                await Device.InvokeOnMainThreadAsync(async () =>
                                {
                                    try {
                                        // CapturePhotoAsync returns null when the user backs out
                                        // of the camera, which the null check below treats the
                                        // same as a failure.
                                        orderPhoto = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions
                                        {
                                            Title = $"Customer {Description}"
                                        });
                                    } catch (FeatureNotSupportedException fnsEx) {
                                        // Each catch sets orderPhoto to null after alerting and
                                        // logging, so every capture problem ends the rejection at
                                        // the null check.
                                        orderPhoto = null;
                                        var msg = string.Format(AppResources.StopViewModel_RejectPhotoNotSupportedTextFormat.UnescapeFormattingCharacters(), captureMethod);
                                        await userDialogs.AlertAsync(msg, AppResources.Global_Error, AppResources.Global_Ok);
                                        instrumentation.Error($"Capture customer images: {captureMethod} is not supported on this device (order number={ID}): {fnsEx.Message}");
                                    } catch (PermissionException pEx) {
                                        orderPhoto = null;
                                        var msg = string.Format(AppResources.StopViewModel_RejectPhotoNotAllowedTextFormat.UnescapeFormattingCharacters(), captureMethod);
                                        await userDialogs.AlertAsync(msg, AppResources.Global_Error, AppResources.Global_Ok);
                                        instrumentation.Error($"Capture customer images: permission was not granted to capture customer images (order number={ID}): {pEx.Message}");
                                    } catch (Exception ex) {
                                        var msg = string.Format(AppResources.StopViewModel_RejectPhotoCaptureErrorTextFormat.UnescapeFormattingCharacters(), captureMethod);
                                        await userDialogs.AlertAsync(msg, AppResources.Global_Error, AppResources.Global_Ok);
                                        instrumentation.Error($"Capture customer images: an error occurred (order number={ID}): {ex.Message}");
                                        orderPhoto = null;
                                    }
                                });

                                // if the user cancelled or there was a problem taking the picture, we should bail out here
                                if (orderPhoto == null)
                                    return;

                                try
                                {
                                    // SavePhotoAsync returns success in Item1 and the stored
                                    // file's id in Item2. When Item1 is false, photoFileRefId
                                    // stays null and the rejection continues without a photo.
                                    var ph = await photoHelpers.SavePhotoAsync(orderPhoto, $"Order-{ID}", "Order", $"Order-{ID}", RefId, "Order");
                                    if (ph.Item1)
                                        photoFileRefId = ph.Item2;
                                }
                                catch (Exception x)
                                {
                                    instrumentation.Error($"Capture customer images: an error occurred saving images to the database (order={ID}): {x.Message}");
                                    await userDialogs.AlertAsync(string.Format(AppResources.StopViewModel_RejectPhotoSaveErrorTextFormat.UnescapeFormattingCharacters(), x.Message), AppResources.Global_Error, AppResources.Global_Ok);
                                    // An exception while saving aborts the rejection after the
                                    // alert, unlike a false result, which does not.
                                    return;
                                }
                            }
                            // The order is read only after the photo step, just before RejectOrder
                            // receives the reason and the optional photo id.
                            Order order = database.GetOrder(RefId, false);
                            rejectResult = orderManager.RejectOrder(order, reason, photoFileRefId);
                            if (rejectResult.Item1)
                            {
                                CanReject = false;
                                eventAggregator.GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip);
                            }
                            else
                            {
                                await userDialogs.AlertAsync(rejectResult.Item2, AppResources.StopViewModel_CouldNotRejectAlertText, AppResources.Global_Ok);
                            }
                        }
                        else
                        {
                            await userDialogs.AlertAsync(rejectionFailedMessage, AppResources.StopViewModel_CannotRejectAlertText, AppResources.Global_Ok);
                        }
                    }
                    break;

                case StopType.Activity:
                    // Activities skip both the refusal permission check and the manager validation
                    // step; only a reason is required.
                    List<string> activityRejectionReasons = new List<string>(database.GetPreferenceValue<string>(AppConstants.g_ACTIVITY_REJECTION_REASONS_PREFERENCE_KEY, AppConstants.g_DEFAULT_ACTIVITY_REJECTION_REASONS).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                    string activityReason = await GetRejectionReason(activityRejectionReasons);
                    if (String.IsNullOrEmpty(activityReason))
                        return;

                    Models.DataModel.Activity activity = database.GetActivity(RefId);
                    rejectResult = activityManager.RejectActivity(activity, activityReason);

                    if (rejectResult.Item1)
                    {
                        CanReject = false;
                        eventAggregator.GetEvent<TripLifecycleEvent>().Publish(TripLifecycleStep.RefreshTrip);
                    }
                    else
                    {
                        await userDialogs.AlertAsync(rejectResult.Item2, AppResources.StopViewModel_CouldNotRejectAlertText, AppResources.Global_Ok);
                    }

                    break;
            }
        }

        /// <summary>
        /// Maps the tri-state refusal preference to a yes or no answer. Yes allows refusal at once.
        /// Restricted requires a PIN checked by podHelper. No shows an alert and refuses. A value
        /// matching no case leaves the result false.
        /// </summary>
        async Task<bool> CanRefuse()
        {
            TriStateSettingsPreferences driverCanRefuseOrders = database.GetPreferenceValue<TriStateSettingsPreferences>(AppConstants.g_DRIVER_CAN_REFUSE_ORDER_PREFERENCE_KEY, AppConstants.g_DRIVER_CAN_REFUSE_ORDER_DEFAULT_VALUE);
            bool canRefuse = false;

            switch (driverCanRefuseOrders)
            {
                case TriStateSettingsPreferences.Yes:
                    canRefuse = true;
                    break;

                case TriStateSettingsPreferences.Restricted:
                    // Prompts for a numeric PIN; if the user cancels, Ok is false and the method
                    // returns false with no alert.
                    PromptResult result = await userDialogs.PromptAsync(AppResources.StopViewModel_RefusalPINRequiredAlertText, AppResources.Global_PINRequired, AppResources.Global_Go, AppResources.Global_Cancel, AppResources.Global_PinNumber, InputType.Number);
                    if (result.Ok)
                    {
                        string userName = settings.UserName;
                        string userPassword = settings.Password;
                        // The PIN is trimmed, and an empty entry is treated as invalid without
                        // calling IsResetPINValid.
                        string enteredPIN = result.Text.Trim();

                        using (var waitIndicator = userDialogs.Loading(AppResources.Global_CheckingPinPrompt + "..."))
                        {
                            // The check is sent with the "reject" context and the stored user name
                            // and password, under a loading indicator.
                            bool pinValid = string.IsNullOrEmpty(enteredPIN)
                                ? false
                                : await podHelper.IsResetPINValid(enteredPIN, "reject", userName, userPassword);
                            
                            if (pinValid)
                            {
                                canRefuse = true;
                            }
                            else
                            {
                                // The wait indicator is hidden before the alert so the alert is
                                // not covered.
                                waitIndicator.Hide();

                                await userDialogs.AlertAsync(AppResources.Global_InvalidPinMessage, AppResources.Global_InvalidPIN);
                            }
                        }
                    }
                    break;

                case TriStateSettingsPreferences.No:
                    await userDialogs.AlertAsync(AppResources.StopViewModel_CantRejectOrdersAlertText, AppResources.Global_Unauthorized);
                    canRefuse = false;
                    break;
            }
            return canRefuse;
        }

        /// <summary>
        /// Returns the chosen reason, the reason followed by "|" and the driver's write-up, or null
        /// when cancelled. For example, "Other" plus "gate locked" gives "Other|gate locked".
        /// </summary>
        protected async Task<string> GetRejectionReason(List<string> reasons)
        {
            // The match uses the current culture and ignores case, so "other" already in the list
            // stops a second entry. Other is appended to the caller's list.
            if (reasons.Contains(AppResources.Global_Other, StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, true)) == false)
            {
                reasons.Add(AppResources.Global_Other);
            }

            string response = await userDialogs.ActionSheetAsync(AppResources.StopViewModel_RejectionReasonPromptText, AppResources.Global_Cancel, null, null, reasons.ToArray());
            // A cancel tap returns null, which callers treat as abandoning the rejection.
            if (response == AppResources.Global_Cancel)
                return null;

            var requireContextFromDriver = database.GetPreferenceValue<bool>(AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_REJECTION_PREFERENCE_KEY, AppConstants.g_REQUIRE_ADDITIONAL_CONTEXT_FOR_REJECTION_DEFAULT_VALUE);
            // A listed reason goes back unchanged unless the preference requires additional
            // context.
            if (response != AppResources.Global_Other && !requireContextFromDriver)
                return response;

            var minimumOtherLength = database.GetPreferenceValue<int>(AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_PREFERENCE_KEY, AppConstants.g_MINIMUM_OTHER_REASON_LENGTH_DEFAULT_VALUE);

            // The write-up prompt is shown for Other, and for any reason when context is required.
            PromptResult writeUp = await userDialogs.PromptAsync(AppResources.StopViewModel_RejectStopOtherReasonPromptText, AppResources.Global_Other, AppResources.Global_Save, AppResources.Global_Cancel);

            // For Other, a write-up is mandatory: with a minimum of 10, " late " trims to "late"
            // (4 characters) and returns null. For other reasons a cancelled or blank prompt still
            // returns the bare reason.
            if (response.Equals(AppResources.Global_Other))
            {
                if (!writeUp.Ok || String.IsNullOrWhiteSpace(writeUp.Text)
                    || writeUp.Text.Trim().Length < minimumOtherLength)
                {
                    return null;
                }
            }

            string writeUpText = string.Empty;
            if (!string.IsNullOrWhiteSpace(writeUp.Text))
                writeUpText = "|" + writeUp.Text.Trim();
            response = response + writeUpText;
            return response;
        }

        /// <summary>
        /// Reprints the delivery receipt for the stop's order. It offers the meter ticket printer
        /// only when the vehicle is metered and the meter service returned registers; otherwise it
        /// prints to the mobile printer.
        /// </summary>
        async Task PrintCommandHandler(StopViewModel stop)
        {
            // Loaded by the stop's RefId; order.b64Signature is passed with it to the mobile
            // printer.
            Order order = database.GetOrder(stop.RefId, false);
            List<RegisterInfo> registers = new List<RegisterInfo>();

            // In global manual mode, or when the meter ticket printer is not in use, registers
            // stays empty and the meter choice is never offered.
            if (!settings.GlobalManualMode && _useMeterTicketPrinter)
            {
                try
                {
                    // First, try and connect to the meter service to get the registers
                    var status = await meterHelpers.Connect();
                    // Registers are read only after a successful connect; a failed connect leaves
                    // the list empty.
                    if (status.IsConnected)
                        registers = meterHelpers.GetRegisters();
                }
                catch (Exception exc)
                {
                    // A meter failure is only logged; the empty register list then routes printing
                    // to the mobile printer.
                    instrumentation.Info($"Could not get list of registers to reprint delivery receipt: {exc.Message}", AppConstants.g_AUDITTYPE_METER_ACTIONS, stop.RefId, "Order");
                }
            }

            // Both conditions are needed: a metered vehicle with no registers falls through to the
            // mobile printer.
            if (settings.IsVehicleMetered && registers.Count > 0)
            {
                // If the vehicle is metered, offer the option to reprint to the meter or to use the mobile printer.
                var response = await userDialogs.ActionSheetAsync(AppResources.SettingsPage_Printer_SelectPickerTitle, AppResources.Global_Cancel, null, null, AppResources.Global_MobilePrinter, AppResources.Global_MeterTicketPrinter);

                if (response == AppResources.Global_MobilePrinter)
                {
                    // The last argument passed to PrintBluetoothReceipt is 1.
                    await printHelper.PrintBluetoothReceipt(order, order.b64Signature, 1);
                }
                else if (response == AppResources.Global_MeterTicketPrinter)
                {
                    try
                    {
                        // Only the first register is used for the meter ticket.
                        await meterHelpers.PrintMeterTicketReceipt(registers[0], order);
                    }
                    catch (Exception exc)
                    {
                        // Ticket printer errors are logged at verbose level and not shown to the
                        // user.
                        this.instrumentation.Verbose($"StopViewModel.PrintCommandHandler: error printing to ticket printer: {exc.Message}");
                    }
                }
            }
            else
            {
                // Without the choice, the mobile printer is used directly, with no picker shown.
                await printHelper.PrintBluetoothReceipt(order, order.b64Signature, 1);
            }
        }

        // RejectItem command
        public ICommand RejectCommand { get; private set; }

        public ICommand LogEventCommand { get; private set; }

        /// <summary>
        /// ID is returned by Title and used in photo names, the photo title and log messages.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// RefId is the key used for every database lookup and manager call on this stop.
        /// </summary>
        public Guid RefId { get; set; }

        /// <summary>
        /// The Can* flags are set from outside and decide which menu entries appear; CanReject also
        /// feeds RejectCommand's CanExecute.
        /// </summary>
        public bool CanGoManual { get { return _canGoManual; } set { SetProperty(ref _canGoManual, value); } }
        public bool CanAppend { get { return _canAppend; } set { SetProperty(ref _canAppend, value); } }
        public bool CanReject { get { return _canReject; } set { SetProperty(ref _canReject, value); } }
        public bool CanPrint { get { return _canPrint; } set { SetProperty(ref _canPrint, value); } }

        /// <summary>
        /// A plain auto-property; changes raise no notification.
        /// </summary>
        public bool HasBulkItems { get; set; }

        /// <summary>
        /// ItemTypeName is computed from Type, so the setter raises its change as well.
        /// </summary>
        public StopType Type { get { return _type; } set { SetProperty(ref _type, value); RaisePropertyChanged(nameof(ItemTypeName)); } }

        /// <summary>
        /// Localized type name used in the reject confirmation text; Other and any unlisted value
        /// give the lowercased Other resource.
        /// </summary>
        public string ItemTypeName
        {
            get
            {
                switch (Type)
                {
                    case StopType.Order:
                        return AppResources.StopType_OrderType;

                    case StopType.Load:
                        return AppResources.StopType_LoadType;

                    case StopType.Activity:
                        return AppResources.StopType_ActivityType;

                    case StopType.Other:
                    default:
                        return AppResources.Global_Other.ToLower();
                }
            }
        }

        // Additional info like time to container return
        public string ExtraInfo { get; set; }

        // Text description like "Customer Name" or "Activity Type"
        public string Description { get; set; }

        // Text descriptor of number for order nubmer, load number, activity code, etc.
        public string ItemNumber { get; set; }

        /// <summary>
        /// The address properties are plain auto-properties with no change notification, so values
        /// set after binding are not pushed to the view.
        /// </summary>
        public string Address { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string CityStateZip { get; set; }

        /// <summary>
        /// Joins City and State with ", " only when both are present: "Austin" and "TX" give
        /// "Austin, TX"; only "Austin" gives "Austin"; both null give "".
        /// </summary>
        public string CityState
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (!String.IsNullOrEmpty(City) && !String.IsNullOrEmpty(State))
                {
                    sb.AppendFormat("{0}, {1}", City, State);
                }
                else
                {
                    sb.AppendFormat("{0}{1}", City, State);
                }
                return sb.ToString();
            }
        }

        public string ArrivalTimeInfo { get { return _arrivalTimeInfo; } set { SetProperty(ref _arrivalTimeInfo, value); } }

        public string DepartTimeInfo { get { return _departTimeInfo; } set { SetProperty(ref _departTimeInfo, value); } }

        /// <summary>
        /// StatusColor is also exposed as PinColor for the map.
        /// </summary>
        public Color StatusColor { get { return _statusColor; } set { SetProperty(ref _statusColor, value); } }

        /// <summary>
        /// Status feeds PinType and the menu's On The Way condition.
        /// </summary>
        public StopStatus Status { get { return _status; } set { SetProperty(ref _status, value); } }

        public DateTime? SortDate { get { return _sortDate; } set { SetProperty(ref _sortDate, value); } }

        // Used in listview rendering to show the numbers
        public string Title { get { return ID; } set { _title = value; } }
        
        public string StopSubType { get { return _stopSubType;  } set { SetProperty(ref _stopSubType, value); } }
        #region implemented abstract members of ILocationViewModel

        /// <summary>
        /// An empty Location hides the gas station menu entry.
        /// </summary>
        public Position Location { get { return _location; } set { SetProperty(ref _location, value); } }

        /// <summary>
        /// Observed by ActionListMenuCommand and RejectCommand; HandleActionListMenuCommand sets it
        /// for the length of a menu action.
        /// </summary>
        public bool IsBusy { get { return _isBusy; } set { SetProperty(ref _isBusy, value); } }

        /// <summary>
        /// Maps each status to a map pin style: Delivered gives SavedPin, Started gives Place,
        /// NotStarted gives SearchResult, and any other value gives Generic.
        /// </summary>
        public PinType PinType
        {
            get
            {
                switch (Status)
                {
                    case StopStatus.Delivered:
                        return PinType.SavedPin;

                    case StopStatus.Started:
                        return PinType.Place;

                    case StopStatus.NotStarted:
                        return PinType.SearchResult;

                    default:
                        return PinType.Generic;
                }
            }
        }

        /// <summary>
        /// Mirrors StatusColor.
        /// </summary>
        public Color PinColor { get { return StatusColor; } }

        #endregion

        /// <summary>
        /// Only ever assigned null, in the constructor.
        /// </summary>
        public ICommand Command { get; private set; }
    }
}
