/*
 * Wraps a Twilio Conversations client for the Android app. It fetches an access token, creates the
 * client, passes push notifications to it, sends and reads channel messages, and tears everything
 * down on logout. The client is created asynchronously through a callback listener that receives
 * this helper, and it is held only once SetChatClient is called. Until then IsConnected is false
 * and notification intents are only logged. ChannelMessages maps a channel id to its conversation
 * and a message list; within this class it is only read and cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Util;
using ChatDemo.Droid;
using ChatDemo.Droid.StatusListeners;
using obbeRa.Models.ViewModels;
using Org.Json;
using obbeRa.Services.Interfaces;
using obbeRa.Services.Interfaces.Settings;
using obbeRa.Droid.Chat.ChatListeners;
using AndroidX.LocalBroadcastManager.Content;
using Twilio.Conversations;
using Prism.Events;
using obbeRa.Events;
using Plugin.Geolocator.Abstractions;

namespace obbeRa.Droid.Services
{
    public class TwilioChatHelper : ITwilioChatHelper
    {
        /// <summary>
        /// Holds the last FCM token passed to SetDeviceToken, and is kept even when no client
        /// exists yet to register it.
        /// </summary>
        private string deviceToken;
        private IConversationsClient chatClient;

        private readonly FcmMessageBroadcastReceiver fcmMessageBroadcastReceiver;
        private readonly IInstrumentation instrumentation;
        private readonly IAppSettings settings;
        private readonly IEventAggregator eventAggregator;
        private readonly ITokenProvider tokenProvider;
        private readonly IGpsManager gpsManager;

        public TwilioChatHelper(
            ITokenProvider tokenProvider,
            IInstrumentation instrumentation,
            IAppSettings settings,
            IEventAggregator eventAggregator,
            IGpsManager gpsManager)
        {
            this.gpsManager = gpsManager;
            this.tokenProvider = tokenProvider;
            this.eventAggregator = eventAggregator;
            this.settings = settings;
            this.instrumentation = instrumentation;
            ChannelMessages = new Dictionary<string, Tuple<IConversation, List<ChatMessage>>>();
            fcmMessageBroadcastReceiver = new FcmMessageBroadcastReceiver();
            // The receiver is registered for the FCM intent action straight away, but its event
            // reaches this helper only after CreateClient subscribes to it.
            LocalBroadcastManager.GetInstance(Android.App.Application.Context).RegisterReceiver(fcmMessageBroadcastReceiver, new Android.Content.IntentFilter("com.twilio.rtd.xamarin.ChatDemo.FCM_MESSAGE"));
        }

        /// <summary>
        /// Passes push payloads to the client for processing; with no client, the message is
        /// dropped after a log entry.
        /// </summary>
        private void FcmMessageBroadcastReceiver_FcmMessage(object sender, FcmMessageBroadcastReceiver.FcmMessageEventArgs e)
        {
            instrumentation.Verbose("Got message from intent com.twilio.rtd.xamarin.ChatDemo.FCM_MESSAGE", "MOBILE");
            if (chatClient != null)
            {
                var payload = new NotificationPayload(e.RemoteMessage.Data);
                chatClient.HandleNotification(payload);
            }
            else
            {
                instrumentation.Verbose("There is no Twilio Chat client to process message from intent", "MOBILE");
            }
        }

        /// <summary>
        /// This is true as soon as a client object is held; it says nothing about whether the
        /// connection is live.
        /// </summary>
        public bool IsConnected => chatClient != null;

        public Dictionary<string, Tuple<IConversation, List<ChatMessage>>> ChannelMessages { get; private set; }

        public void SetChatClient(IConversationsClient chatClient)
        {
            this.chatClient = chatClient;
        }

        internal IConversationsClient GetChatClient()
        {
            return chatClient;
        }

        public async Task CreateClient()
        {
            // A failed token fetch is logged and leaves chatToken null, so the method returns
            // without creating a client.
            string chatToken = null;
            try
            {
                chatToken = await tokenProvider.GetToken(settings.ChatUserName);
            }
            catch (Exception ex)
            {
                instrumentation.Verbose($"Could not connect to chat service: {ex}", "MOBILE");
            }

            if (!string.IsNullOrEmpty(chatToken))
            {
                // The old reference is cleared first, so IsConnected stays false until the new
                // client comes back through the callback path.
                chatClient = null;
                IConversationsClient.SetLogLevel(IConversationsClient.LogLevel.Info);
                var builder = IConversationsClient.IProperties.NewBuilder();
                var props = builder.CreateProperties();

                IConversationsClient.Create(Android.App.Application.Context, chatToken, props, new ChatClientCallbackListener(this, settings, eventAggregator));

                // Notifications are forwarded only after a token has been obtained; Logout removes
                // this subscription.
                fcmMessageBroadcastReceiver.FcmMessage += FcmMessageBroadcastReceiver_FcmMessage;
            }
        }

        public void SubscribeToClientEvents(IConversationsClient client)
        {
            client.AddListener(new ChatClientListener(instrumentation, eventAggregator, settings, this));
        }

        private void UnsubscribeFromClientEvents(IConversationsClient client)
        {
            client.RemoveAllListeners();
        }

        /// <summary>
        /// A NullReferenceException, for example from a null channel, is logged and swallowed;
        /// other exceptions propagate.
        /// </summary>
        public void SubscribeToChannelEvents(IConversation channel)
        {
            try
            {
                instrumentation.Verbose("Channel: " + channel.Sid + " - SynchronizationChanged: " + channel.GetSynchronizationStatus().Name(), "MOBILE");
                channel.AddListener(new ChannelListener(instrumentation, eventAggregator, settings, this));
            }
            catch (NullReferenceException ex)
            {
                instrumentation.Error("Error subscribing to chat channel events: " + ex.Message, ex, "MOBILE");
            }
        }

        private void UnsubscribeFromChannelEvents(IConversation channel)
        {
            channel.RemoveAllListeners();
        }

        public ITokenProvider GetTokenProvider()
        {
            return tokenProvider;
        }

        public void SetDeviceToken(object token)
        {
            // The token must be a string, or the cast throws. It is registered with Twilio only
            // when both a client and a token are present; otherwise it is only stored.
            deviceToken = (string)token;
            if (chatClient != null && deviceToken != null)
            {
                chatClient.RegisterFCMToken(new IConversationsClient.FCMToken(deviceToken), 
                    new RegisterFCMTokenStatusListener());
            }
        }

        public object GetDeviceToken()
        {
            return deviceToken;
        }

        public void SendMessage(string channelId, string message, string truckNumber, string tripCode)
        {
            // An unknown channel id is ignored and no message is sent.
            if (ChannelMessages.TryGetValue(channelId, out var channelInfo))
            {
                var channel = channelInfo.Item1;
                Position location = gpsManager.GetLastKnownLocation();
                // In the attributes, systemId is the UTC tick count at send time, and lat and lon
                // are the GPS manager's last known position converted with ToString.
                var values = new Dictionary<string, string>() {
                    { "tripCode", tripCode },
                    { "priority", ChatMessagePriority.Normal.ToString() },
                    { "systemId", DateTime.UtcNow.Ticks.ToString() },
                    { "sentBy", settings.UserFirstName + " " + settings.UserLastName },
                    { "lat", location.Latitude.ToString() },
                    { "lon", location.Longitude.ToString() },
                };

                var messageBuilder = channel.PrepareMessage();
                messageBuilder.SetBody(message);
                messageBuilder.SetAttributes(new JsonAttributes(new JSONObject(values)));
                // The message is sent without a completion callback, so send failures are not
                // reported back to this method.
                messageBuilder.BuildAndSend(null);
            }
        }

        public void Logout()
        {
            // Channel listeners are removed and the map is cleared before the client is shut down
            // and dropped. Any failure along the way, including a null client when none was
            // created, is logged, and the remaining steps are skipped, which leaves the FCM
            // handler attached.
            try
            {
                var channels = ChannelMessages.Keys.ToList();
                channels.ForEach(obj => 
                {
                    var channel = ChannelMessages[obj].Item1;
                    UnsubscribeFromChannelEvents(channel);
                    channel.RemoveAllListeners();
                });
                ChannelMessages.Clear();

                UnsubscribeFromClientEvents(chatClient);
                chatClient.RemoveAllListeners();
                chatClient.Shutdown();
                chatClient = null;
                fcmMessageBroadcastReceiver.FcmMessage -= FcmMessageBroadcastReceiver_FcmMessage;
            }
            catch (Exception ex)
            {
                instrumentation.Error(ex.Message, ex, "MOBILE");
            }
        }

        public void MarkMessagesRead(string channelId)
        {
            if (ChannelMessages.TryGetValue(channelId, out var channelInfo))
            {
                channelInfo.Item1.SetAllMessagesRead(new MessageReadCallbackListener());
            }
        }

        /// <summary>
        /// Reading a known channel also marks all of its messages as read, and returns the stored
        /// list itself rather than a copy; an unknown id gets a new empty list.
        /// </summary>
        public List<ChatMessage> GetChannelMessages(string channelId)
        {
            if (ChannelMessages.TryGetValue(channelId, out var channelInfo))
            {
                MarkMessagesRead(channelId);
                return channelInfo.Item2;
            }

            return new List<ChatMessage>();
        }
    }
}
