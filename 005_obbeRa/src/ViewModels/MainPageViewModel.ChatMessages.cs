/*
 * Reacts to user-facing events on the main page: a driver acknowledging poor Wi-Fi, incoming chat
 * messages, and a request for the inventory page. Chat messages from other authors trigger a modal
 * alert when high priority, and otherwise a repeating toast-and-vibrate reminder that runs until
 * the driver taps OK. The reminder loop and its OK action share the MessagesWaiting flag and the
 * messageWaitingCancellationTokenSource field. Navigation failures are logged and shown to the
 * user, and the busy and navigation flags are always restored afterwards.
 */
using Acr.UserDialogs;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using Prism.Navigation;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace obbeRa.ViewModels
{
    public partial class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Logs the acknowledgement with the current SSID, reconnects to the configured hotspot,
        /// and clears _isBusy only after a 250 ms pause.
        /// </summary>
        private async void ReconnectAfterPoorWifiAcknowledged(WiFiStatus wifiStatus, Trip trip)
        {
            instruments.Info(string.Format("Driver acknowledged a poor Wifi signal:{0}, vehicle:{1}, SSID:{2}", wifiStatus, trip?.ActiveTripAssetId, settings.CurrentSSID), "MOBILE_WIFI", trip?.ActiveTripAssetRefId, "Asset");
            wiFiManager.ReconnectToHotspot(settings.SSID, settings.WPAKey);
            await Task.Delay(250);
            _isBusy = false;
        }

        private async void OnChatMessageReceived(ChatMessage obj)
        {
            // Own messages need no alert
            if (obj.Author.Equals(settings.UserName, StringComparison.OrdinalIgnoreCase))
                return;

            if (obj.MessagePriority == ChatMessagePriority.High)
            {
                // The channel is marked read only after the awaited alert is dismissed.
                await userPrompts.AlertAsync(obj.MessageBody, string.Format(AppResources.MainPage_UrgentChatMessageAlertText, obj.Author), AppResources.Global_Ok);
                chatHelper.MarkMessagesRead(obj.ChannelId);
                return;
            }

            MessagesWaiting = true;
            // A fresh source replaces the field on each message, so the OK action cancels
            // whichever source the field holds when tapped.
            messageWaitingCancellationTokenSource = new CancellationTokenSource();
            var cancelToken = messageWaitingCancellationTokenSource.Token;
            var taskReady = new ManualResetEvent(false);

            var reminderTask = Task.Factory.StartNew(async () =>
            {
                // Signals the caller, which blocks on WaitOne until the reminder delegate has
                // started.
                taskReady.Set();

                // Keep reminding the driver until the message is read
                while (!cancelToken.IsCancellationRequested && MessagesWaiting)
                {
                    // Each pass shows a 4-second toast and a 250 ms vibration, then waits 10
                    // seconds, so an unread message is re-announced at about 0, 10 and 20 seconds.
                    var okAction = new ToastAction { Text = AppResources.Global_Ok };
                    okAction.Action = () =>
                    {
                        MessagesWaiting = false;
                        chatHelper.MarkMessagesRead(obj.ChannelId);
                        messageWaitingCancellationTokenSource.Cancel();
                    };

                    userDialogs.Toast(new ToastConfig(string.Format(AppResources.MainPage_NewChatMessageAlertText, obj.Author))
                        .SetDuration(TimeSpan.FromSeconds(4))
                        .SetPosition(ToastPosition.Top)
                        .SetAction(okAction));

                    Vibration.Vibrate(TimeSpan.FromMilliseconds(250));

                    // Cancelling during this wait throws OperationCanceledException inside the
                    // delegate instead of rechecking the loop condition.
                    await Task.Delay(TimeSpan.FromSeconds(10), cancelToken);
                }
            }, cancelToken);

            taskReady.WaitOne();
            await reminderTask;
        }

        private async Task ShowInventoryPage()
        {
            IsBusy = true;

            using (var loading = userDialogs.Loading(AppResources.Global_Loading + "...", null, null, true))
            {
                try
                {
                    try
                    {
                        var result = await navigationService.NavigateAsync("InvMgmtMainMenuPage", new NavigationParameters(), false, true);
                        // A failed result is rethrown so the catch below handles it like a thrown
                        // exception.
                        if (!result.Success)
                            throw result.Exception;
                    }
                    catch (Exception navigationError)
                    {
                        // The loading dialog is hidden before the alert so the alert is not left
                        // beneath it.
                        loading.Hide();
                        await userPrompts.AlertAsync(AppResources.MainPage_InventoryPageNavigationErrorMessage, null);
                        instruments.Error("Could not show inventory page", navigationError, "MOBILE", null, null);
                    }
                }
                finally
                {
                    // Runs whether navigation succeeded or failed, re-enabling navigation and
                    // clearing the busy state.
                    loading.Hide();
                    _canNavigate = true;
                    IsBusy = false;
                }
            }
        }
    }
}
