/*
 * Binds the Java ConversationsClient interface and adds static and async entry points around it.
 * The static constructor resolves ConversationsClientImpl and the method IDs for getSdkVersion,
 * create and setLogLevel once, and SdkVersion, Create and SetLogLevel call them directly through
 * JNI. Each interface member carries a Register attribute naming its Java method, signature and
 * connector. The async methods wrap the callback-style calls: each makes a listener, passes it to
 * the Java-bound method and awaits the listener's result or task, so CreateAsync yields a client
 * whose instance methods then do the work.
 */
using Android.Content;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Twilio.Conversations
{
    [Register ("com/twilio/conversations/ConversationsClient", "", "Twilio.Conversations.IConversationsClientInvoker")]
    public partial interface IConversationsClient : IJavaObject, IDisposable, IJavaPeerable
    {
        /// <summary>
        /// Class and static method handles set once by the static constructor; SdkVersion, Create
        /// and SetLogLevel depend on them.
        /// </summary>
        private static readonly IntPtr _class;
        private static readonly IntPtr _getSdkVersionMethod;
        private static readonly IntPtr _createClientMethod;
        private static readonly IntPtr _setLogLevelMethod;

        /// <summary>
        /// Runs before the first use of any static member; if a class name or signature does not
        /// match the Java library, a lookup fails and the interface cannot initialise.
        /// </summary>
        static IConversationsClient ()
        {
            _class = JNIEnv.FindClass ("com/twilio/conversations/ConversationsClientImpl");
            _getSdkVersionMethod = JNIEnv.GetStaticMethodID (_class, "getSdkVersion", "()Ljava/lang/String;");
            _createClientMethod = JNIEnv.GetStaticMethodID (_class, "create", "(Landroid/content/Context;Ljava/lang/String;Lcom/twilio/conversations/ConversationsClient$Properties;Lcom/twilio/conversations/CallbackListener;)V");
            _setLogLevelMethod = JNIEnv.GetStaticMethodID (_class, "setLogLevel", "(I)V");
        }

        bool IsReachabilityEnabled {
            [Register ("isReachabilityEnabled", "()Z", "GetIsReachabilityEnabledHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")] get;
        }

        IList<IConversation> MyConversations {
            [Register ("getMyConversations", "()Ljava/util/List;", "GetGetMyConversationsHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")] get;
        }

        string MyIdentity {
            [Register ("getMyIdentity", "()Ljava/lang/String;", "GetGetMyIdentityHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")] get;
        }

        IUser MyUser {
            [Register ("getMyUser", "()Lcom/twilio/conversations/User;", "GetGetMyUserHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")] get;
        }

        IConversationsClient.IProperties Properties {
            [Register ("getProperties", "()Lcom/twilio/conversations/ConversationsClient$Properties;", "GetGetPropertiesHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")] get;
        }

        IList<IUser> SubscribedUsers {
            [Register ("getSubscribedUsers", "()Ljava/util/List;", "GetGetSubscribedUsersHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")] get;
        }

        [Register ("addListener", "(Lcom/twilio/conversations/ConversationsClientListener;)V", "GetAddListener_Lcom_twilio_conversations_ConversationsClientListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void AddListener (IConversationsClientListener listener);

        [Register ("conversationBuilder", "()Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;", "GetConversationBuilderHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        IConversationsClient.IConversationBuilder ConversationBuilder ();

        [Register ("createConversation", "(Ljava/lang/String;Lcom/twilio/conversations/CallbackListener;)V", "GetCreateConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void CreateConversation (string friendlyName, ICallbackListener listener);

        [Register ("getAndSubscribeUser", "(Ljava/lang/String;Lcom/twilio/conversations/CallbackListener;)V", "GetGetAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void GetAndSubscribeUser (string identity, ICallbackListener listener);

        [Register ("getConnectionState", "()Lcom/twilio/conversations/ConversationsClient$ConnectionState;", "GetGetConnectionStateHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        IConversationsClient.ConnectionState GetConnectionState ();

        [Register ("getConversation", "(Ljava/lang/String;Lcom/twilio/conversations/CallbackListener;)V", "GetGetConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void GetConversation (string conversationSidOrUniqueName, ICallbackListener listener);

        [Register ("getParticipantsByIdentity", "(Ljava/lang/String;)Ljava/util/List;", "GetGetParticipantsByIdentity_Ljava_lang_String_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        IList<IParticipant> GetParticipantsByIdentity (string identity);

        /// <summary>
        /// Returns a cancellation handle at once while the URLs arrive later through listener; the
        /// Async wrapper below passes that handle to CancelWith together with a .NET
        /// CancellationToken.
        /// </summary>
        [Register ("getTemporaryContentUrlsForMedia", "(Ljava/util/List;Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;", "GetGetTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        ICancellationToken GetTemporaryContentUrlsForMedia (IList<IMedia> media, ICallbackListener listener);

        [Register ("getTemporaryContentUrlsForMediaSids", "(Ljava/util/List;Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;", "GetGetTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        ICancellationToken GetTemporaryContentUrlsForMediaSids (IList<string> mediaSids, ICallbackListener listener);

        [Register ("handleNotification", "(Lcom/twilio/conversations/NotificationPayload;)V", "GetHandleNotification_Lcom_twilio_conversations_NotificationPayload_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void HandleNotification (NotificationPayload notification);

        [Register ("registerFCMToken", "(Lcom/twilio/conversations/ConversationsClient$FCMToken;Lcom/twilio/conversations/StatusListener;)V", "GetRegisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void RegisterFCMToken (IConversationsClient.FCMToken token, IStatusListener listener);

        [Register ("removeAllListeners", "()V", "GetRemoveAllListenersHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void RemoveAllListeners ();

        [Register ("removeListener", "(Lcom/twilio/conversations/ConversationsClientListener;)V", "GetRemoveListener_Lcom_twilio_conversations_ConversationsClientListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void RemoveListener (IConversationsClientListener listener);

        [Register ("shutdown", "()V", "GetShutdownHandler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void Shutdown ();

        [Register ("unregisterFCMToken", "(Lcom/twilio/conversations/ConversationsClient$FCMToken;Lcom/twilio/conversations/StatusListener;)V", "GetUnregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void UnregisterFCMToken (IConversationsClient.FCMToken token, IStatusListener listener);

        [Register ("updateToken", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V", "GetUpdateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler:Twilio.Conversations.IConversationsClientInvoker, Twilio.Conversations.Droid")]
        void UpdateToken (string token, IStatusListener listener);

        /**
         * Gets the SDK version
         */
        public static string SdkVersion {
            // Calls Java getSdkVersion on each read; TransferLocalRef frees the returned string
            // reference after conversion.
            get {
                IntPtr p = JNIEnv.CallStaticObjectMethod (_class, _getSdkVersionMethod);
                return JNIEnv.GetString (p, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// The client is not returned: it reaches listener once Java finishes creating it. Null
        /// context, properties or listener are passed as Java null, and token is copied into a Java
        /// string.
        /// </summary>
        public static unsafe void Create (Context context, string token, IProperties properties, ICallbackListener listener) {
            IntPtr native_token = JNIEnv.NewString (token);
            try {
                JValue* __args = stackalloc JValue[4];
                // context is cast to Java.Lang.Object and the others to IJavaObject, so each
                // non-null argument must be Java-backed or the cast throws before the call.
                __args [0] = new JValue (context == null ? IntPtr.Zero : ((Java.Lang.Object) context).Handle);
                __args [1] = new JValue (native_token);
                __args [2] = new JValue (properties == null ? IntPtr.Zero : ((IJavaObject) properties).Handle);
                __args [3] = new JValue (listener == null ? IntPtr.Zero : ((IJavaObject) listener).Handle);
                JNIEnv.CallStaticVoidMethod  (_class, _createClientMethod, __args);
            } finally {
                // The token's local reference is freed even if create throws. GC.KeepAlive keeps
                // the managed wrappers reachable until the call returns, so they cannot be
                // collected while Java is still using their handles.
                JNIEnv.DeleteLocalRef (native_token);
                GC.KeepAlive (context);
                GC.KeepAlive (properties);
                GC.KeepAlive (listener);
            }
        }

        /// <summary>
        /// Sends level.Value, the int from Java getValue, to static setLogLevel(int); a null level
        /// throws NullReferenceException before any Java call.
        /// </summary>
        public static unsafe void SetLogLevel (LogLevel level) {
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (level.Value);
                JNIEnv.CallStaticVoidMethod (_class, _setLogLevelMethod, __args);
            } finally {
                GC.KeepAlive (level);
            }
        }

        /// <summary>
        /// The client comes from the listener passed to Create, once its GetResultAsync completes,
        /// not from Create's return.
        /// </summary>
        public static async Task<IConversationsClient> CreateAsync (Context context, string token, IProperties properties) {
            var listener = new AsyncCallbackListener<IConversationsClient> ();
            Create (context, token, properties, listener);
            return await listener.GetResultAsync ();
        }

        /// <summary>
        /// Same listener-and-await pattern as BuildAsync, applied to CreateConversation.
        /// </summary>
        public async Task<IConversation> CreateConversationAsync (string friendlyName) {
            var listener = new AsyncCallbackListener<IConversation> ();
            CreateConversation (friendlyName, listener);
            return await listener.GetResultAsync ();
        }

        /// <summary>
        /// The user is taken from the listener's result once Java reports it.
        /// </summary>
        public async Task<IUser> GetAndSubscribeUserAsync (string identity) {
            var listener = new AsyncCallbackListener<IUser> ();
            GetAndSubscribeUser(identity, listener);
            return await listener.GetResultAsync ();
        }

        /// <summary>
        /// Accepts either form the Java method takes, a conversation SID or a unique name, and
        /// awaits the listener's result.
        /// </summary>
        public async Task<IConversation> GetConversationAsync (string conversationSidOrUniqueName) {
            var listener = new AsyncCallbackListener<IConversation> ();
            GetConversation(conversationSidOrUniqueName, listener);
            return await listener.GetResultAsync ();
        }

        /**
         * Gets temporary urls for media.
         */
        public async Task<Dictionary<string, string>> GetTemporaryContentUrlsForMediaAsync (IList<IMedia> media, CancellationToken cancellationToken = default (CancellationToken)) {
            // The Java result is a map, so the listener is typed IMap and its result is handed to
            // Utils.ConvertJavaStringMap after the await.
            var listener = new AsyncCallbackListener<IMap> ();
            // The using block keeps what CancelWith returns until the map has been awaited and
            // converted, and disposes it also when the await throws.
            using (var registration = (this.GetTemporaryContentUrlsForMedia (media, listener)).CancelWith(cancellationToken)) {
                return Utils.ConvertJavaStringMap (await listener.GetResultAsync ());
            }
        }

        /**
         * Gets temporary urls for media sids.
         */
        public async Task<Dictionary<string, string>> GetTemporaryContentUrlsForMediaSidsAsync (IList<string> mediaSids, CancellationToken cancellationToken = default (CancellationToken)) {
            // Same flow as the media overload, but identifies media by SID strings instead of
            // media objects.
            var listener = new AsyncCallbackListener<IMap> ();
            using (var registration = (this.GetTemporaryContentUrlsForMediaSids (mediaSids, listener)).CancelWith(cancellationToken)) {
                return Utils.ConvertJavaStringMap (await listener.GetResultAsync ());
            }
        }

        /**
         * Registers for FCM push notifications.
         */
        public async Task RegisterFCMTokenAsync (IConversationsClient.FCMToken token) {
            // AsyncStatusListener yields no value; this method completes when listener.Task
            // completes and faults with it if it faults.
            var listener = new AsyncStatusListener ();
            RegisterFCMToken (token, listener);
            await listener.Task;
        }
        
        /**
         * Un-registers for FCM push notifications.
         */
        public async Task UnegisterFCMTokenAsync (IConversationsClient.FCMToken token) {
            // Mirrors RegisterFCMTokenAsync, calling UnregisterFCMToken with the same kind of
            // listener.
            var listener = new AsyncStatusListener ();
            UnregisterFCMToken (token, listener);
            await listener.Task;
        }
        
        /// <summary>
        /// Passes the new token to Java with a status listener and finishes when that listener's
        /// task finishes.
        /// </summary>
        public async Task UpdateTokenAsync (string token) {
            var listener = new AsyncStatusListener ();
            UpdateToken (token, listener);
            await listener.Task;
        }
    }
}
