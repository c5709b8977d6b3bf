/*
 * Finishes Android chat setup once the Twilio Conversations client arrives, and turns later SDK
 * callbacks into app state. ChatClientCallbackListener hands the client to TwilioChatHelper, tags
 * and names the current user, then finds or creates the user's own conversation.
 * BuildAndJoinCallbackListener and the join path both fill the shared
 * TwilioChatHelper.ChannelMessages cache, keyed by conversation Sid, and publish joins through the
 * event aggregator. MessagesCallbackListener rebuilds a conversation's cached ChatMessage list
 * from a fetched page, and UnreadMessagesCountCallbackListener raises the settings' waiting flag.
 * FcmMessageBroadcastReceiver passes broadcast push messages on to .NET subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using obbeRa.Droid.Chat.StatusListeners;
using obbeRa.Droid.Services;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using Java.Util;
using Org.Json;
using Prism.Events;
using Twilio.Conversations;
using obbeRa.Models.Events;
using obbeRa.Components.Extensions;
using Unity;
using obbeRa;
using Android.Util;


namespace ChatDemo.Droid
{
    /// <summary>
    /// Callback for client creation, holding what it needs to finish setup: the chat helper, user
    /// settings and the event aggregator used to announce joined conversations.
    /// </summary>
    public class ChatClientCallbackListener : CallbackListener<IConversationsClient>
    {
        private TwilioChatHelper twilioChatHelper;
        private readonly IAppSettings settings;
        private readonly IEventAggregator eventAggregator;

        public ChatClientCallbackListener(TwilioChatHelper twilioChatHelper, IAppSettings settings, IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            this.settings = settings;
            this.twilioChatHelper = twilioChatHelper;
        }

        /// <summary>
        /// Only logs the error; no chat client is stored, so the helper's client stays unset.
        /// </summary>
        public override void OnError(ErrorInfo errorInfo)
        {
            Log.Error("GO_ROAM", "ChatClientCallbackListener: " + errorInfo.Message);
        }

        public override void OnSuccess(IConversationsClient result)
        {
            // Stored before anything else, because later steps, such as the retry in
            // BuildAndJoinCallbackListener.OnError, read the client back from the helper.
            twilioChatHelper.SetChatClient(result);
            var myuser = result.MyUser;
            JSONObject myUserAttributes = myuser.Attributes.JSONObject;
            // An empty or missing "isDriver" means the user was never tagged; the replacement
            // attribute object holds only that one key.
            if (String.IsNullOrEmpty(myUserAttributes.OptString("isDriver")))
            {
                JSONObject jsonObject = new JSONObject();
                jsonObject.Put("isDriver", true);
                result.MyUser.SetAttributes(new JsonAttributes(jsonObject), new AsyncStatusListener());
            }
            // The display name is rebuilt from settings on every start, so name changes in
            // settings reach the server.
            result.MyUser.SetFriendlyName($"{settings.UserFirstName} {settings.UserLastName}", new UserStatusListener());

            Log.Info("GO_ROAM", $"ChatClient: {result} - Got ChatClient instance: {result}");
            Log.Info("GO_ROAM", $"ChatClient: {result} - ChatClient initialized with identity {result.MyIdentity}");

            twilioChatHelper.SubscribeToClientEvents(result);

            // Keeps only conversations whose attributes have a "version" key, in any letter case;
            // unversioned ones are ignored both here and in the create check below.
            IEnumerable<IConversation> subscribed = result.MyConversations.Where(c=>
            {
                var keys = c.Attributes.JSONObject.Names();
                bool exists = false;
                if (keys != null)
                {
                    for (int ik = 0; ik < keys.Length(); ik++)
                    {
                        var key = keys.GetString(ik);
                        if (key.Equals("version", StringComparison.OrdinalIgnoreCase))
                        {
                            exists = true;
                            break;
                        }
                    }
                }
                return exists;
            });
            try
            {
                if (subscribed.Any())
                {
                    Calendar calendar = Calendar.Instance;
                    // Fallback date for conversations with no last message, so they sort after any
                    // conversation with a later message date.
                    calendar.Set(2000, 1, 1);
                    Date minDate = calendar.Time;
                    // ToList fixes the order and stops later loops from running the attribute
                    // filter again; if sorting throws, the lazy filtered sequence is kept
                    // unsorted.
                    subscribed = subscribed.OrderByDescending(c => c.LastMessageDate ?? minDate).ToList();
                }
            }
            catch (InvalidOperationException exc)
            {
                Log.Warn("GO_ROAM", "Could not reorder subscribed channel list: " + exc.Message);
            }
            catch (ArgumentException exc)
            {
                Log.Warn("GO_ROAM", "Could not reorder subscribed channel list: " + exc.Message);
            }
            // Find my own channel with UserName and join it
            foreach (var c in subscribed)
            {
                // The user's conversation is matched by unique name "username@companycode" in
                // lower case, e.g. UserName "D1" and CompanyCode "C9" give "d1@c9".
                if (c.UniqueName.Equals($"{settings.UserName.ToLowerInvariant()}@{settings.CompanyCode.ToLowerInvariant()}", StringComparison.OrdinalIgnoreCase))
                {
                    Log.Info("GO_ROAM", $"ChatClient: {result} - Got user channel: {c.Sid}");
                    // Event subscription comes before the join so events raised by joining are not
                    // missed by the helper.
                    twilioChatHelper.SubscribeToChannelEvents(c);

                    // Either way ChatChannelJoinedEvent is published with the Sid: directly if
                    // already joined, or by JoinChannelStatusListener after the join call.
                    if (c.Status != IConversation.ConversationStatus.Joined)
                    {
                        c.Join(new JoinChannelStatusListener(this.eventAggregator, c.UniqueName, c.Sid));
                    }
                    else
                    {
                        this.eventAggregator.GetEvent<ChatChannelJoinedEvent>().Publish(c.Sid);
                    }
                    // The cache entry is added only if missing, so an entry filled earlier with
                    // messages is kept.
                    if (!twilioChatHelper.ChannelMessages.ContainsKey(c.Sid))
                    {
                        twilioChatHelper.ChannelMessages.Add(c.Sid, new Tuple<IConversation, List<ChatMessage>>(c, new List<ChatMessage>()));
                    }

                }
            }

            // If user channel not found, create new
            if (!subscribed.Any(c => c.UniqueName.Equals($"{settings.UserName.ToLowerInvariant()}@{settings.CompanyCode.ToLowerInvariant()}", StringComparison.OrdinalIgnoreCase)))
            {
                // Creation depends on no versioned conversation matching the user's unique name.
                string name = $"{settings.UserName.ToLowerInvariant()}@{settings.CompanyCode.ToLowerInvariant()}";
                //Create channel if not existing and join
                JSONObject channelAttributes = new JSONObject();
                channelAttributes.Put("driverFirstName", settings.UserFirstName);
                channelAttributes.Put("driverLastName", settings.UserLastName);
                channelAttributes.Put("driverUserName", settings.UserName);
                // The "version" key makes this new conversation pass the filter above on the next
                // start, so it is found rather than created again.
                channelAttributes.Put("version", "2");

                // Creation is asynchronous; subscription, join and cache registration happen in
                // BuildAndJoinCallbackListener once the server answers.
                result.ConversationBuilder()
                    .WithUniqueName(name)
                    .WithFriendlyName("Dispatcher/" + settings.UserName + " Chat")
                    .WithAttributes(new JsonAttributes(channelAttributes))
                    .Build(new BuildAndJoinCallbackListener(twilioChatHelper, this.eventAggregator, name));
            }

            // Push registration is skipped while the helper has no device token; the token is sent
            // as its string form.
            if (twilioChatHelper.GetDeviceToken() != null)
            {
                Log.Info("GO_ROAM", $"ChatClient: {result} - ChatClientCallbackListener: FCM token: " + twilioChatHelper.GetDeviceToken());
                result.RegisterFCMToken(new IConversationsClient.FCMToken(twilioChatHelper.GetDeviceToken().ToString()), new StatusListeners.RegisterFCMTokenStatusListener());
            }
        }
    }
    /// <summary>
    /// Handles the result of creating, or looking up, the user's conversation, and carries the
    /// unique name so a failed create can fall back to a lookup.
    /// </summary>
    class BuildAndJoinCallbackListener : CallbackListener<IConversation>
    {
        private readonly TwilioChatHelper chatHelper;
        private readonly IEventAggregator eventAggregator;
        private readonly string channelName;

        public BuildAndJoinCallbackListener(TwilioChatHelper chatHelper, IEventAggregator eventAggregator, string channelName)
        {
            this.chatHelper = chatHelper;
            this.eventAggregator = eventAggregator;
            this.channelName = channelName;
        }

        /// <summary>
        /// Does nothing for a null result, a missing Sid or a Sid already cached, so a conversation
        /// is set up at most once here.
        /// </summary>
        public override void OnSuccess(IConversation result)
        {
            Log.Info("GO_ROAM", $"Build new dispatcher channel with name '{result.UniqueName}' and SID '{result.Sid}'");
            if (result != null && result.Sid != null && !chatHelper.ChannelMessages.ContainsKey(result.Sid))
            {
                chatHelper.SubscribeToChannelEvents(result);

                if (result.Status != IConversation.ConversationStatus.Joined)
                {
                    result.Join(new JoinChannelStatusListener(this.eventAggregator, result.UniqueName, result.Sid));
                }
                else
                {
                    this.eventAggregator.GetEvent<ChatChannelJoinedEvent>().Publish(result.Sid);
                }

                // Added to the cache without waiting for the join to finish, so other code can
                // find the conversation by Sid right away.
                chatHelper.ChannelMessages.Add(result.Sid, new Tuple<IConversation, List<ChatMessage>>(result, new List<ChatMessage>()));
            }
        }

        /// <summary>
        /// Logs the error and runs the base handling before deciding on a retry.
        /// </summary>
        public override void OnError(ErrorInfo errorInfo)
        {
            Log.Error("GO_ROAM", $"Error building new channel from user to dispatch: Code={errorInfo?.Code}, Message={errorInfo?.Message}");
            base.OnError(errorInfo);

            try
            {
                // For error codes 50307 and 50353 only, the conversation is fetched by its unique
                // name, and a new listener of this type handles the result, so a found
                // conversation goes through the same subscribe, join and cache path as a new one.
                if ((errorInfo?.Code??0) == 50307 || (errorInfo?.Code??0) == 50353)
                {
                    IConversationsClient chatClient = chatHelper?.GetChatClient();
                    chatClient?.GetConversation(channelName, new BuildAndJoinCallbackListener(this.chatHelper, this.eventAggregator, this.channelName));
                }
            }
            catch (Java.Lang.Exception exc)
            {
                Log.Error("GO_ROAM", $"Error handling build and join failure: Code={errorInfo?.Code}, Message={errorInfo?.Message}, Exception={exc.Message}");
            }
            
        }
    }
    /// <summary>
    /// Turns one fetched page of messages for a single conversation into ChatMessage objects in the
    /// helper's cache.
    /// </summary>
    public class MessagesCallbackListener : CallbackListener<Android.Runtime.JavaList<IMessage>>
    {
        IConversation channel;
        private readonly IEventAggregator eventAggregator;
        private readonly TwilioChatHelper chatHelper;
        private readonly IAppSettings settings;

        public MessagesCallbackListener(IConversation channel, TwilioChatHelper chatHelper, IEventAggregator eventAggregator, IAppSettings settings)
        {

            this.settings = settings;
            this.chatHelper = chatHelper;
            this.eventAggregator = eventAggregator;
            this.channel = channel;
        }

        public override void OnError(ErrorInfo errorInfo)
        {
            Log.Error("GO_ROAM", "Channel: " + channel.Sid + " - " + errorInfo.Message);
        }

        /// <summary>
        /// Untyped entry point that wraps the raw Java result as a typed list and forwards it to
        /// the typed OnSuccess.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            OnSuccess(Convert(result));
        }

        private static Android.Runtime.JavaList<IMessage> Convert(Java.Lang.Object javaObject)
        {
            var listType = typeof(Android.Runtime.JavaList<IMessage>);
            // Builds a JavaList over the same Java object handle; DoNotRegister leaves that
            // handle's ownership unchanged.
            return (Android.Runtime.JavaList<IMessage>)Activator.CreateInstance(listType, new object[] { javaObject.Handle, Android.Runtime.JniHandleOwnership.DoNotRegister });
        }

        /// <summary>
        /// Does nothing when the conversation or its Sid is null or empty.
        /// </summary>
        public override void OnSuccess(Android.Runtime.JavaList<IMessage> result)
        {
            if (!String.IsNullOrEmpty(channel?.Sid))
            {
                Log.Info("GO_ROAM", $"Channel: {channel.Sid} - Messages: {result}");
                // Creates the cache entry if none exists, so messages can arrive before the
                // conversation was registered.
                if (!chatHelper.ChannelMessages.TryGetValue(channel.Sid, out Tuple<IConversation, List<ChatMessage>> tuple))
                {
                    tuple = new Tuple<IConversation, List<ChatMessage>>(channel, new List<ChatMessage>());
                    chatHelper.ChannelMessages.Add(channel.Sid, tuple);
                }

                // The list is cleared and rebuilt, so each call replaces the cached messages with
                // this page instead of appending to them.
                tuple.Item2.Clear();
                    foreach (IMessage message in result)
                    {
                        JSONObject jsonObject = message.Attributes.JSONObject;
                        string tripCode = jsonObject.OptString("tripCode");
                        string priority = jsonObject.OptString("priority");
                        string sentBy = jsonObject.OptString("sentBy");
                        sentBy ??= message.Author;
                        // A priority string that does not name a ChatMessagePriority value, such
                        // as an empty one, gives Normal.
                        if (!Enum.TryParse(priority, out ChatMessagePriority chatMessagePriority))
                        {
                            chatMessagePriority = ChatMessagePriority.Normal;
                        }

                        // OptDouble gives NaN for a missing or non-numeric value, which is stored
                        // as 0.0, so a message without a location sits at 0,0.
                        double lat = jsonObject.OptDouble("lat");
                        lat = double.IsNaN(lat) ? 0.0 : lat;
                        double lon = jsonObject.OptDouble("lon");
                        lon = double.IsNaN(lon) ? 0.0 : lon;
                        var messageLocation = new Plugin.Geolocator.Abstractions.Position(lat, lon);
                        // Date.Time is milliseconds since the Unix epoch, so adding it to a UTC
                        // epoch gives the UTC send time; 86,400,000 gives one day after the epoch.
                        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        var chatMessage = new ChatMessage(this.settings)
                        {
                            ChannelId = message.ConversationSid,
                            Author = message.Author.ChatUserName(),
                            AuthorName = sentBy,
                            DateSent = epoch.AddMilliseconds(message.DateCreatedAsDate.Time),
                            MessageId = message.Sid,
                            MessagePriority = chatMessagePriority,
                            IsIncoming = !message.Author.Equals(settings.ChatUserName, StringComparison.OrdinalIgnoreCase),
                            TripCode = tripCode,
                            MessageLocation = messageLocation
                        };

                        // Bodies starting "attach:" in any case become attachment messages with
                        // fixed text, and the rest is the URL, e.g. "attach:pic.jpg" gives
                        // "pic.jpg".
                        if (message.Body.StartsWith("attach:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            chatMessage.MessageBody = "I am here";
                            chatMessage.AttachmentUrl = message.Body.Replace("attach:", String.Empty);
                        }
                        else
                        {
                            chatMessage.MessageBody = message.Body;
                        }

                        tuple.Item2.Add(chatMessage);
                        Log.Info("GO_ROAM", $"Channel: {channel.Sid} - Got message: {message.Sid} created on {message.DateCreatedAsDate}");
                    }
            }
        }

    }
    /// <summary>
    /// Result handler for sending a message: success is ignored and errors go to the base handling.
    /// </summary>
    public class MessageSentCallbackListener : CallbackListener<IMessage>
    {
        public override void OnSuccess(IMessage result)
        {
        }

        public override void OnError(ErrorInfo errorInfo)
        {
            base.OnError(errorInfo);
        }
    }
    /// <summary>
    /// Result handler for marking messages read; the returned count is not used.
    /// </summary>
    public class MessageReadCallbackListener : CallbackListener<Java.Lang.Long>
    {
        public MessageReadCallbackListener()
        {
        }

        public override void OnSuccess(Java.Lang.Long result)
        {
            // Message has been marked as read.
        }

        public override void OnError(ErrorInfo errorInfo)
        {
            base.OnError(errorInfo);
        }
    }
    /// <summary>
    /// Uses a conversation's unread count to set the settings' messages-waiting flag.
    /// </summary>
    public class UnreadMessagesCountCallbackListener : CallbackListener<Java.Lang.Long>
    {
        private readonly IAppSettings settings;
        private readonly IEventAggregator eventAggregator;
        IConversation channel;

        public UnreadMessagesCountCallbackListener(IAppSettings settings, IEventAggregator eventAggregator, IConversation channel)
        {
            this.settings = settings;
            this.eventAggregator = eventAggregator;
            this.channel = channel;
        }
        public override void OnError(ErrorInfo errorInfo)
        {
            Log.Error("GO_ROAM", $"Channel: {channel.Sid} - {errorInfo}");
        }

        public override void OnSuccess(Java.Lang.Long result)
        {
            // A null count is treated as zero.
            if (result == null)
            {
                result = new Java.Lang.Long(0);
            }
            // Only a positive count changes state, and only to true; nothing here sets the flag
            // back to false.
            if (result.CompareTo(new Java.Lang.Long(0)) > 0)
            {
                settings.MessagesWaiting = true;
            }
            Log.Info("GO_ROAM", $"Channel: {channel.Sid} - Unread Messages count: {result}");
        }
    }
    /// <summary>
    /// Forwards FCM push messages that arrive as broadcasts to .NET handlers through an event.
    /// </summary>
    public class FcmMessageBroadcastReceiver : Android.Content.BroadcastReceiver
    {
        public class FcmMessageEventArgs : EventArgs
        {
            public FcmMessageEventArgs(Firebase.Messaging.RemoteMessage remoteMessage) => RemoteMessage = remoteMessage;

            public Firebase.Messaging.RemoteMessage RemoteMessage
            {
                get;
            }
        }
        public delegate void FcmMessageEventHandler(object sender, FcmMessageEventArgs e);
        /// <summary>
        /// Public delegate field that subscribers attach to; with no handler attached, a received
        /// message is dropped.
        /// </summary>
        public FcmMessageEventHandler FcmMessage;

        protected virtual void OnFcmMessage(FcmMessageEventArgs e) => FcmMessage?.Invoke(this, e);
        public override void OnReceive(Context context, Intent intent)
        {
            // Reads the "message" extra as a RemoteMessage; the cast fails if the extra holds
            // another Parcelable type.
            var remoteMessage = (Firebase.Messaging.RemoteMessage)intent.GetParcelableExtra("message");
            OnFcmMessage(new FcmMessageEventArgs(remoteMessage));
        }
    }
}
