/*
 * Lets managed code use a Java object that implements the conversations client listener interface
 * as an IConversationsClientListener, and holds the static entry points through which Java calls
 * listener callbacks on managed objects. Each callback works in two directions. A managed method
 * looks up and caches a JNI method ID against the wrapped object's runtime class, packs its
 * arguments into a JValue array and calls the Java method. A static n_ method takes raw JNI
 * pointers, maps them back to managed objects and calls the same interface method, and a cached
 * delegate per callback wraps that n_ method for the runtime. The constructor must finish before
 * any callback because it creates the class reference that every method-ID lookup uses.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Lang;
using Java.Util;

namespace Twilio.Conversations
{
    /// <summary>
    /// The Register attribute binds this class to the Java listener interface by its JNI name.
    /// DoNotGenerateAcw=true keeps the Android build from emitting a Java callable wrapper for it,
    /// because this class only wraps Java objects that already exist rather than being created from
    /// Java.
    /// </summary>
    [global::Android.Runtime.Register ("com/twilio/conversations/ConversationsClientListener", DoNotGenerateAcw=true)]
    internal class IConversationsClientListenerInvoker : global::Java.Lang.Object, global::Twilio.Conversations.IConversationsClientListener {

        /// <summary>
        /// Global JNI reference to the runtime class of the one wrapped Java object. It is created
        /// in the constructor and released in Dispose. Every GetMethodID call below resolves
        /// against it, so lookups find the method on the concrete implementing class. IntPtr.Zero
        /// means it has not been set yet or has already been released.
        /// </summary>
        IntPtr class_ref;

        /// <summary>
        /// Returns the shared static _members table, keyed to the listener interface's Java name,
        /// so every instance of this wrapper uses one member table.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Reports the per-instance runtime class in class_ref to the base object. It is
        /// IntPtr.Zero until the constructor body has run and again after Dispose.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        /// <summary>
        /// The managed peer type recorded in _members, which is this invoker type itself, because
        /// _members was built with typeof(IConversationsClientListenerInvoker).
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Hides the base GetObject so callers get the wrapper already typed as the listener
        /// interface. The transfer argument states whether ownership of the JNI handle passes to
        /// the returned wrapper or stays with the caller.
        /// </summary>
        public static new global::Twilio.Conversations.IConversationsClientListener GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
        {
            return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (handle, transfer);
        }

        /// <summary>
        /// Validate runs inside the base constructor call, so it checks the handle before any
        /// wrapper state exists. If the handle's object does not implement the Java listener
        /// interface, it throws an InvalidCastException that names the object's actual Java class.
        /// A valid handle is returned unchanged and passed on to the base constructor.
        /// </summary>
        static IntPtr Validate (IntPtr handle)
        {
            if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
                throw new global::System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                        global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.twilio.conversations.ConversationsClientListener"));
            return handle;
        }

        /// <summary>
        /// Deletes the class reference first, then zeroes it, so a second Dispose call skips the
        /// delete instead of releasing the same global reference twice. Only after that does the
        /// base Dispose release the handle of the wrapped object.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (this.class_ref != IntPtr.Zero)
                global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
            this.class_ref = IntPtr.Zero;
            base.Dispose (disposing);
        }

        /// <summary>
        /// The steps run in a fixed order. Validate checks the handle, the base constructor takes
        /// it under the given ownership, and only then does the body ask for the object's class.
        /// GetObjectClass returns a local reference that lives only as long as the current JNI
        /// frame. It is promoted to a global reference for later calls, and the local one is
        /// deleted at once to free its slot.
        /// </summary>
        public IConversationsClientListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
        {
            IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
            this.class_ref = JNIEnv.NewGlobalRef (local_ref);
            JNIEnv.DeleteLocalRef (local_ref);
        }

        /// <summary>
        /// Static cache for the delegate that wraps n_OnAddedToConversationNotification. It is
        /// shared by every instance and stays null until its getter below is first called.
        /// </summary>
        static Delegate cb_onAddedToConversationNotification_Ljava_lang_String_;
#pragma warning disable 0169
        /// <summary>
        /// Builds the delegate on the first request and returns the same object after that, so the
        /// runtime always gets one stable delegate for this callback. The cast picks a delegate
        /// type whose parameters match the n_ method: the JNI environment, the target object and
        /// one object reference, with no return value.
        /// </summary>
        static Delegate GetOnAddedToConversationNotification_Ljava_lang_String_Handler ()
        {
            if (cb_onAddedToConversationNotification_Ljava_lang_String_ == null)
                cb_onAddedToConversationNotification_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnAddedToConversationNotification_Ljava_lang_String_);
            return cb_onAddedToConversationNotification_Ljava_lang_String_;
        }

        /// <summary>
        /// Entry point for a call that comes from Java. native__this is resolved to its existing or
        /// a new managed wrapper with DoNotTransfer, so the wrapper does not take over the caller's
        /// reference. The incoming JNI string is copied into a managed string the same way. The
        /// interface method is then called on that wrapper, which reaches the managed
        /// implementation of the listener.
        /// </summary>
        static void n_OnAddedToConversationNotification_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversationSid)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string conversationSid = JNIEnv.GetString (native_conversationSid, JniHandleOwnership.DoNotTransfer);
            __this.OnAddedToConversationNotification (conversationSid);
        }
#pragma warning restore 0169

        /// <summary>
        /// Per-instance cache for the JNI method ID. IntPtr.Zero means it has not been looked up
        /// yet, so only the first call pays for GetMethodID and later calls reuse the value.
        /// </summary>
        IntPtr id_onAddedToConversationNotification_Ljava_lang_String_;
        /// <summary>
        /// Calls the Java method on the wrapped object. The JNI signature "(Ljava/lang/String;)V"
        /// takes one String and returns void. The managed string becomes a new Java string local
        /// reference and is passed in a one-slot array on the stack, which is why the method is
        /// unsafe. That local reference is deleted after the call so repeated callbacks don't pile
        /// up references in the current frame.
        /// </summary>
        public unsafe void OnAddedToConversationNotification (string conversationSid)
        {
            if (id_onAddedToConversationNotification_Ljava_lang_String_ == IntPtr.Zero)
                id_onAddedToConversationNotification_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onAddedToConversationNotification", "(Ljava/lang/String;)V");
            IntPtr native_conversationSid = JNIEnv.NewString (conversationSid);
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (native_conversationSid);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onAddedToConversationNotification_Ljava_lang_String_, __args);
            JNIEnv.DeleteLocalRef (native_conversationSid);
        }

        /// <summary>
        /// Static cache for the synchronization-status callback delegate. Its getter below creates
        /// it at most once, and every instance shares it.
        /// </summary>
        static Delegate cb_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_;
#pragma warning disable 0169
        static Delegate GetOnClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_Handler ()
        {
            if (cb_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_ == null)
                cb_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_);
            return cb_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_;
        }

        /// <summary>
        /// The status arrives as a Java object reference. It is wrapped as the managed
        /// SynchronizationStatus type with DoNotTransfer, so the wrapper never frees the caller's
        /// reference, and is then handed to the managed OnClientSynchronization.
        /// </summary>
        static void n_OnClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_ (IntPtr jnienv, IntPtr native__this, IntPtr native_status)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IConversationsClient.SynchronizationStatus status = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.SynchronizationStatus> (native_status, JniHandleOwnership.DoNotTransfer);
            __this.OnClientSynchronization (status);
        }
#pragma warning restore 0169

        IntPtr id_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_;
        /// <summary>
        /// Passes the status as its existing object handle, and a null status is sent as
        /// IntPtr.Zero, which Java sees as null. The signature names the type
        /// ConversationsClient$SynchronizationStatus because JNI marks nested classes with '$'.
        /// Nothing is deleted after the call, because the handle belongs to the status wrapper and
        /// not to this method.
        /// </summary>
        public unsafe void OnClientSynchronization (global::Twilio.Conversations.IConversationsClient.SynchronizationStatus status)
        {
            if (id_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_ == IntPtr.Zero)
                id_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_ = JNIEnv.GetMethodID (class_ref, "onClientSynchronization", "(Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (status == null ? IntPtr.Zero : ((global::Java.Lang.Object) status).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_, __args);
        }

        /// <summary>
        /// Static cache for the connection-state callback delegate. It stays null until it is first
        /// requested.
        /// </summary>
        static Delegate cb_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_;
#pragma warning disable 0169
        static Delegate GetOnConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_Handler ()
        {
            if (cb_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_ == null)
                cb_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_);
            return cb_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_;
        }

        /// <summary>
        /// Maps the incoming connection-state reference to its managed ConnectionState wrapper
        /// without taking ownership, then passes it to the managed listener.
        /// </summary>
        static void n_OnConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_ (IntPtr jnienv, IntPtr native__this, IntPtr native_state)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IConversationsClient.ConnectionState state = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (native_state, JniHandleOwnership.DoNotTransfer);
            __this.OnConnectionStateChange (state);
        }
#pragma warning restore 0169

        IntPtr id_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_;
        /// <summary>
        /// Follows the same steps as OnClientSynchronization. It looks up the method ID lazily
        /// against class_ref, sends a null state as IntPtr.Zero, and passes the existing handle
        /// through without creating or deleting any reference.
        /// </summary>
        public unsafe void OnConnectionStateChange (global::Twilio.Conversations.IConversationsClient.ConnectionState state)
        {
            if (id_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_ == IntPtr.Zero)
                id_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_ = JNIEnv.GetMethodID (class_ref, "onConnectionStateChange", "(Lcom/twilio/conversations/ConversationsClient$ConnectionState;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (state == null ? IntPtr.Zero : ((global::Java.Lang.Object) state).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_, __args);
        }

        /// <summary>
        /// Static cache for the conversation-added callback delegate, shared by all instances.
        /// </summary>
        static Delegate cb_onConversationAdded_Lcom_twilio_conversations_Conversation_;
#pragma warning disable 0169
        static Delegate GetOnConversationAdded_Lcom_twilio_conversations_Conversation_Handler ()
        {
            if (cb_onConversationAdded_Lcom_twilio_conversations_Conversation_ == null)
                cb_onConversationAdded_Lcom_twilio_conversations_Conversation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnConversationAdded_Lcom_twilio_conversations_Conversation_);
            return cb_onConversationAdded_Lcom_twilio_conversations_Conversation_;
        }

        /// <summary>
        /// Wraps the incoming conversation reference as IConversation, without owning it, before
        /// calling OnConversationAdded on the managed listener.
        /// </summary>
        static void n_OnConversationAdded_Lcom_twilio_conversations_Conversation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IConversation conversation = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (native_conversation, JniHandleOwnership.DoNotTransfer);
            __this.OnConversationAdded (conversation);
        }
#pragma warning restore 0169

        IntPtr id_onConversationAdded_Lcom_twilio_conversations_Conversation_;
        /// <summary>
        /// Forwards a conversation to the Java listener, whose signature takes one
        /// com/twilio/conversations/Conversation and returns void. A null conversation is sent as a
        /// Java null. Because the handle belongs to the conversation wrapper, no reference cleanup
        /// follows the call.
        /// </summary>
        public unsafe void OnConversationAdded (global::Twilio.Conversations.IConversation conversation)
        {
            if (id_onConversationAdded_Lcom_twilio_conversations_Conversation_ == IntPtr.Zero)
                id_onConversationAdded_Lcom_twilio_conversations_Conversation_ = JNIEnv.GetMethodID (class_ref, "onConversationAdded", "(Lcom/twilio/conversations/Conversation;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (conversation == null ? IntPtr.Zero : ((global::Java.Lang.Object) conversation).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onConversationAdded_Lcom_twilio_conversations_Conversation_, __args);
        }

        /// <summary>
        /// Static cache for the conversation-deleted callback delegate.
        /// </summary>
        static Delegate cb_onConversationDeleted_Lcom_twilio_conversations_Conversation_;
#pragma warning disable 0169
        static Delegate GetOnConversationDeleted_Lcom_twilio_conversations_Conversation_Handler ()
        {
            if (cb_onConversationDeleted_Lcom_twilio_conversations_Conversation_ == null)
                cb_onConversationDeleted_Lcom_twilio_conversations_Conversation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnConversationDeleted_Lcom_twilio_conversations_Conversation_);
            return cb_onConversationDeleted_Lcom_twilio_conversations_Conversation_;
        }

        /// <summary>
        /// Works the same way as the conversation-added entry point: it resolves the target and the
        /// conversation with DoNotTransfer, then calls OnConversationDeleted.
        /// </summary>
        static void n_OnConversationDeleted_Lcom_twilio_conversations_Conversation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IConversation conversation = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (native_conversation, JniHandleOwnership.DoNotTransfer);
            __this.OnConversationDeleted (conversation);
        }
#pragma warning restore 0169

        IntPtr id_onConversationDeleted_Lcom_twilio_conversations_Conversation_;
        /// <summary>
        /// Marshals the same way as OnConversationAdded, and only the Java method name differs.
        /// Because of that, each method caches its ID in its own field, so neither call can reach
        /// the other's method.
        /// </summary>
        public unsafe void OnConversationDeleted (global::Twilio.Conversations.IConversation conversation)
        {
            if (id_onConversationDeleted_Lcom_twilio_conversations_Conversation_ == IntPtr.Zero)
                id_onConversationDeleted_Lcom_twilio_conversations_Conversation_ = JNIEnv.GetMethodID (class_ref, "onConversationDeleted", "(Lcom/twilio/conversations/Conversation;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (conversation == null ? IntPtr.Zero : ((global::Java.Lang.Object) conversation).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onConversationDeleted_Lcom_twilio_conversations_Conversation_, __args);
        }

        /// <summary>
        /// Static cache for the conversation synchronization-change callback delegate.
        /// </summary>
        static Delegate cb_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_;
#pragma warning disable 0169
        static Delegate GetOnConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_Handler ()
        {
            if (cb_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_ == null)
                cb_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_);
            return cb_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_;
        }

        /// <summary>
        /// Resolves the target and the conversation without taking ownership, then calls
        /// OnConversationSynchronizationChange on the managed listener.
        /// </summary>
        static void n_OnConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IConversation conversation = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (native_conversation, JniHandleOwnership.DoNotTransfer);
            __this.OnConversationSynchronizationChange (conversation);
        }
#pragma warning restore 0169

        IntPtr id_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_;
        /// <summary>
        /// Sends the conversation handle, or IntPtr.Zero for null, to the Java method of the same
        /// name, using the method ID looked up on the first call and cached afterwards.
        /// </summary>
        public unsafe void OnConversationSynchronizationChange (global::Twilio.Conversations.IConversation conversation)
        {
            if (id_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_ == IntPtr.Zero)
                id_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_ = JNIEnv.GetMethodID (class_ref, "onConversationSynchronizationChange", "(Lcom/twilio/conversations/Conversation;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (conversation == null ? IntPtr.Zero : ((global::Java.Lang.Object) conversation).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_, __args);
        }

        /// <summary>
        /// Static cache for the conversation-updated callback delegate. This callback takes two
        /// object arguments, so its delegate type has one more reference parameter than the
        /// single-argument callbacks.
        /// </summary>
        static Delegate cb_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_;
#pragma warning disable 0169
        static Delegate GetOnConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_Handler ()
        {
            if (cb_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_ == null)
                cb_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_);
            return cb_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_;
        }

        /// <summary>
        /// Each argument is wrapped on its own with DoNotTransfer: the conversation as
        /// IConversation and the reason as the nested IConversation.UpdateReason type. Both are
        /// then passed to OnConversationUpdated in the same order they arrived.
        /// </summary>
        static void n_OnConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_reason)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IConversation conversation = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (native_conversation, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IConversation.UpdateReason reason = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation.UpdateReason> (native_reason, JniHandleOwnership.DoNotTransfer);
            __this.OnConversationUpdated (conversation, reason);
        }
#pragma warning restore 0169

        IntPtr id_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_;
        /// <summary>
        /// Fills a two-slot array whose order must match the signature: slot 0 holds the
        /// Conversation and slot 1 holds the Conversation$UpdateReason. Each slot turns null into
        /// IntPtr.Zero on its own, so a null reason does not affect how the conversation is passed.
        /// </summary>
        public unsafe void OnConversationUpdated (global::Twilio.Conversations.IConversation conversation, global::Twilio.Conversations.IConversation.UpdateReason reason)
        {
            if (id_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_ == IntPtr.Zero)
                id_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_ = JNIEnv.GetMethodID (class_ref, "onConversationUpdated", "(Lcom/twilio/conversations/Conversation;Lcom/twilio/conversations/Conversation$UpdateReason;)V");
            JValue* __args = stackalloc JValue [2];
            __args [0] = new JValue (conversation == null ? IntPtr.Zero : ((global::Java.Lang.Object) conversation).Handle);
            __args [1] = new JValue (reason == null ? IntPtr.Zero : ((global::Java.Lang.Object) reason).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_, __args);
        }

        /// <summary>
        /// Static cache for the error callback delegate.
        /// </summary>
        static Delegate cb_onError_Lcom_twilio_conversations_ErrorInfo_;
#pragma warning disable 0169
        static Delegate GetOnError_Lcom_twilio_conversations_ErrorInfo_Handler ()
        {
            if (cb_onError_Lcom_twilio_conversations_ErrorInfo_ == null)
                cb_onError_Lcom_twilio_conversations_ErrorInfo_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnError_Lcom_twilio_conversations_ErrorInfo_);
            return cb_onError_Lcom_twilio_conversations_ErrorInfo_;
        }

        /// <summary>
        /// Wraps the incoming error reference as the managed ErrorInfo type without taking
        /// ownership, then calls OnError on the managed listener.
        /// </summary>
        static void n_OnError_Lcom_twilio_conversations_ErrorInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_errorInfo)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.ErrorInfo errorInfo = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorInfo> (native_errorInfo, JniHandleOwnership.DoNotTransfer);
            __this.OnError (errorInfo);
        }
#pragma warning restore 0169

        IntPtr id_onError_Lcom_twilio_conversations_ErrorInfo_;
        /// <summary>
        /// Sends the ErrorInfo handle, or IntPtr.Zero when errorInfo is null, to the Java onError
        /// method, whose signature takes one com/twilio/conversations/ErrorInfo.
        /// </summary>
        public unsafe void OnError (global::Twilio.Conversations.ErrorInfo errorInfo)
        {
            if (id_onError_Lcom_twilio_conversations_ErrorInfo_ == IntPtr.Zero)
                id_onError_Lcom_twilio_conversations_ErrorInfo_ = JNIEnv.GetMethodID (class_ref, "onError", "(Lcom/twilio/conversations/ErrorInfo;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (errorInfo == null ? IntPtr.Zero : ((global::Java.Lang.Object) errorInfo).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onError_Lcom_twilio_conversations_ErrorInfo_, __args);
        }

        /// <summary>
        /// Static cache for the new-message-notification delegate. Its getter casts to a delegate
        /// type with two reference parameters followed by a long, to match the n_ method's three
        /// arguments.
        /// </summary>
        static Delegate cb_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J;
#pragma warning disable 0169
        static Delegate GetOnNewMessageNotification_Ljava_lang_String_Ljava_lang_String_JHandler ()
        {
            if (cb_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J == null)
                cb_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLJ_V) n_OnNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J);
            return cb_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J;
        }

        /// <summary>
        /// The message index arrives as a plain long value rather than a reference, so it is used
        /// as it is. Only the two SID strings need converting to managed strings, both with
        /// DoNotTransfer.
        /// </summary>
        static void n_OnNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J (IntPtr jnienv, IntPtr native__this, IntPtr native_conversationSid, IntPtr native_messageSid, long messageIndex)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string conversationSid = JNIEnv.GetString (native_conversationSid, JniHandleOwnership.DoNotTransfer);
            string messageSid = JNIEnv.GetString (native_messageSid, JniHandleOwnership.DoNotTransfer);
            __this.OnNewMessageNotification (conversationSid, messageSid, messageIndex);
        }
#pragma warning restore 0169

        IntPtr id_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J;
        /// <summary>
        /// Creates two Java string local references and fills three slots in signature order: the
        /// conversation SID, the message SID, and then the index as a 64-bit Java long, shown as
        /// "J" in the signature. For an index of 42, the third slot holds 42 by value. Both string
        /// references are deleted after the call, and the long needs no cleanup.
        /// </summary>
        public unsafe void OnNewMessageNotification (string conversationSid, string messageSid, long messageIndex)
        {
            if (id_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J == IntPtr.Zero)
                id_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J = JNIEnv.GetMethodID (class_ref, "onNewMessageNotification", "(Ljava/lang/String;Ljava/lang/String;J)V");
            IntPtr native_conversationSid = JNIEnv.NewString (conversationSid);
            IntPtr native_messageSid = JNIEnv.NewString (messageSid);
            JValue* __args = stackalloc JValue [3];
            __args [0] = new JValue (native_conversationSid);
            __args [1] = new JValue (native_messageSid);
            __args [2] = new JValue (messageIndex);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onNewMessageNotification_Ljava_lang_String_Ljava_lang_String_J, __args);
            JNIEnv.DeleteLocalRef (native_conversationSid);
            JNIEnv.DeleteLocalRef (native_messageSid);
        }

        /// <summary>
        /// Static cache for the notification-failed callback delegate.
        /// </summary>
        static Delegate cb_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_;
#pragma warning disable 0169
        static Delegate GetOnNotificationFailed_Lcom_twilio_conversations_ErrorInfo_Handler ()
        {
            if (cb_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_ == null)
                cb_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnNotificationFailed_Lcom_twilio_conversations_ErrorInfo_);
            return cb_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_;
        }

        /// <summary>
        /// Wraps the incoming ErrorInfo reference without owning it and calls OnNotificationFailed.
        /// It marshals in the same shape as the OnError entry point.
        /// </summary>
        static void n_OnNotificationFailed_Lcom_twilio_conversations_ErrorInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_errorInfo)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.ErrorInfo errorInfo = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorInfo> (native_errorInfo, JniHandleOwnership.DoNotTransfer);
            __this.OnNotificationFailed (errorInfo);
        }
#pragma warning restore 0169

        IntPtr id_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_;
        /// <summary>
        /// Uses the same marshaling as OnError but caches its own ID for the Java method
        /// onNotificationFailed.
        /// </summary>
        public unsafe void OnNotificationFailed (global::Twilio.Conversations.ErrorInfo errorInfo)
        {
            if (id_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_ == IntPtr.Zero)
                id_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_ = JNIEnv.GetMethodID (class_ref, "onNotificationFailed", "(Lcom/twilio/conversations/ErrorInfo;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (errorInfo == null ? IntPtr.Zero : ((global::Java.Lang.Object) errorInfo).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onNotificationFailed_Lcom_twilio_conversations_ErrorInfo_, __args);
        }

        /// <summary>
        /// Static cache for the notification-subscribed delegate. The cast picks a delegate type
        /// with only the environment and target parameters, because the callback has no arguments.
        /// </summary>
        static Delegate cb_onNotificationSubscribed;
#pragma warning disable 0169
        static Delegate GetOnNotificationSubscribedHandler ()
        {
            if (cb_onNotificationSubscribed == null)
                cb_onNotificationSubscribed = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnNotificationSubscribed);
            return cb_onNotificationSubscribed;
        }

        /// <summary>
        /// There are no arguments to convert. Only the target object is resolved, without taking
        /// ownership, before OnNotificationSubscribed is called.
        /// </summary>
        static void n_OnNotificationSubscribed (IntPtr jnienv, IntPtr native__this)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnNotificationSubscribed ();
        }
#pragma warning restore 0169

        IntPtr id_onNotificationSubscribed;
        /// <summary>
        /// Not marked unsafe, because no argument array is built. The signature "()V" takes nothing
        /// and returns void, so the CallVoidMethod overload without arguments is used.
        /// </summary>
        public void OnNotificationSubscribed ()
        {
            if (id_onNotificationSubscribed == IntPtr.Zero)
                id_onNotificationSubscribed = JNIEnv.GetMethodID (class_ref, "onNotificationSubscribed", "()V");
            JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNotificationSubscribed);
        }

        /// <summary>
        /// Static cache for the removed-from-conversation delegate.
        /// </summary>
        static Delegate cb_onRemovedFromConversationNotification_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetOnRemovedFromConversationNotification_Ljava_lang_String_Handler ()
        {
            if (cb_onRemovedFromConversationNotification_Ljava_lang_String_ == null)
                cb_onRemovedFromConversationNotification_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRemovedFromConversationNotification_Ljava_lang_String_);
            return cb_onRemovedFromConversationNotification_Ljava_lang_String_;
        }

        /// <summary>
        /// Converts the incoming conversation SID to a managed string without taking ownership of
        /// the Java string, then calls OnRemovedFromConversationNotification.
        /// </summary>
        static void n_OnRemovedFromConversationNotification_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversationSid)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string conversationSid = JNIEnv.GetString (native_conversationSid, JniHandleOwnership.DoNotTransfer);
            __this.OnRemovedFromConversationNotification (conversationSid);
        }
#pragma warning restore 0169

        IntPtr id_onRemovedFromConversationNotification_Ljava_lang_String_;
        /// <summary>
        /// Builds a Java string local reference from the SID, passes it in one slot and deletes it
        /// after the call. It follows the same steps as OnAddedToConversationNotification, but with
        /// its own cached method ID.
        /// </summary>
        public unsafe void OnRemovedFromConversationNotification (string conversationSid)
        {
            if (id_onRemovedFromConversationNotification_Ljava_lang_String_ == IntPtr.Zero)
                id_onRemovedFromConversationNotification_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRemovedFromConversationNotification", "(Ljava/lang/String;)V");
            IntPtr native_conversationSid = JNIEnv.NewString (conversationSid);
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (native_conversationSid);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onRemovedFromConversationNotification_Ljava_lang_String_, __args);
            JNIEnv.DeleteLocalRef (native_conversationSid);
        }

        /// <summary>
        /// Static cache for the token-about-to-expire delegate, which has no arguments.
        /// </summary>
        static Delegate cb_onTokenAboutToExpire;
#pragma warning disable 0169
        static Delegate GetOnTokenAboutToExpireHandler ()
        {
            if (cb_onTokenAboutToExpire == null)
                cb_onTokenAboutToExpire = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnTokenAboutToExpire);
            return cb_onTokenAboutToExpire;
        }

        /// <summary>
        /// Resolves only the target wrapper, then calls OnTokenAboutToExpire.
        /// </summary>
        static void n_OnTokenAboutToExpire (IntPtr jnienv, IntPtr native__this)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnTokenAboutToExpire ();
        }
#pragma warning restore 0169

        IntPtr id_onTokenAboutToExpire;
        /// <summary>
        /// Calls the Java method with signature "()V" through the CallVoidMethod overload without
        /// arguments, after the first-call ID lookup.
        /// </summary>
        public void OnTokenAboutToExpire ()
        {
            if (id_onTokenAboutToExpire == IntPtr.Zero)
                id_onTokenAboutToExpire = JNIEnv.GetMethodID (class_ref, "onTokenAboutToExpire", "()V");
            JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onTokenAboutToExpire);
        }

        /// <summary>
        /// Static cache for the token-expired delegate, which has no arguments.
        /// </summary>
        static Delegate cb_onTokenExpired;
#pragma warning disable 0169
        static Delegate GetOnTokenExpiredHandler ()
        {
            if (cb_onTokenExpired == null)
                cb_onTokenExpired = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnTokenExpired);
            return cb_onTokenExpired;
        }

        /// <summary>
        /// Resolves only the target wrapper, then calls OnTokenExpired on the managed listener.
        /// </summary>
        static void n_OnTokenExpired (IntPtr jnienv, IntPtr native__this)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnTokenExpired ();
        }
#pragma warning restore 0169

        IntPtr id_onTokenExpired;
        /// <summary>
        /// Calls the Java method with signature "()V" in the same way as OnTokenAboutToExpire, but
        /// with a separately cached ID.
        /// </summary>
        public void OnTokenExpired ()
        {
            if (id_onTokenExpired == IntPtr.Zero)
                id_onTokenExpired = JNIEnv.GetMethodID (class_ref, "onTokenExpired", "()V");
            JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onTokenExpired);
        }

        /// <summary>
        /// Static cache for the user-subscribed callback delegate.
        /// </summary>
        static Delegate cb_onUserSubscribed_Lcom_twilio_conversations_User_;
#pragma warning disable 0169
        static Delegate GetOnUserSubscribed_Lcom_twilio_conversations_User_Handler ()
        {
            if (cb_onUserSubscribed_Lcom_twilio_conversations_User_ == null)
                cb_onUserSubscribed_Lcom_twilio_conversations_User_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnUserSubscribed_Lcom_twilio_conversations_User_);
            return cb_onUserSubscribed_Lcom_twilio_conversations_User_;
        }

        /// <summary>
        /// Wraps the incoming user reference as IUser with DoNotTransfer and passes it to
        /// OnUserSubscribed.
        /// </summary>
        static void n_OnUserSubscribed_Lcom_twilio_conversations_User_ (IntPtr jnienv, IntPtr native__this, IntPtr native_user)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IUser user = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser> (native_user, JniHandleOwnership.DoNotTransfer);
            __this.OnUserSubscribed (user);
        }
#pragma warning restore 0169

        IntPtr id_onUserSubscribed_Lcom_twilio_conversations_User_;
        /// <summary>
        /// Sends the user's handle, or IntPtr.Zero for null, to the Java method, whose signature
        /// takes one com/twilio/conversations/User and returns void.
        /// </summary>
        public unsafe void OnUserSubscribed (global::Twilio.Conversations.IUser user)
        {
            if (id_onUserSubscribed_Lcom_twilio_conversations_User_ == IntPtr.Zero)
                id_onUserSubscribed_Lcom_twilio_conversations_User_ = JNIEnv.GetMethodID (class_ref, "onUserSubscribed", "(Lcom/twilio/conversations/User;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (user == null ? IntPtr.Zero : ((global::Java.Lang.Object) user).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onUserSubscribed_Lcom_twilio_conversations_User_, __args);
        }

        /// <summary>
        /// Static cache for the user-unsubscribed callback delegate.
        /// </summary>
        static Delegate cb_onUserUnsubscribed_Lcom_twilio_conversations_User_;
#pragma warning disable 0169
        static Delegate GetOnUserUnsubscribed_Lcom_twilio_conversations_User_Handler ()
        {
            if (cb_onUserUnsubscribed_Lcom_twilio_conversations_User_ == null)
                cb_onUserUnsubscribed_Lcom_twilio_conversations_User_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnUserUnsubscribed_Lcom_twilio_conversations_User_);
            return cb_onUserUnsubscribed_Lcom_twilio_conversations_User_;
        }

        /// <summary>
        /// Wraps the user reference the same way as the subscribed callback, then calls
        /// OnUserUnsubscribed.
        /// </summary>
        static void n_OnUserUnsubscribed_Lcom_twilio_conversations_User_ (IntPtr jnienv, IntPtr native__this, IntPtr native_user)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IUser user = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser> (native_user, JniHandleOwnership.DoNotTransfer);
            __this.OnUserUnsubscribed (user);
        }
#pragma warning restore 0169

        IntPtr id_onUserUnsubscribed_Lcom_twilio_conversations_User_;
        /// <summary>
        /// Marshals the same way as OnUserSubscribed and caches its own method ID for
        /// onUserUnsubscribed.
        /// </summary>
        public unsafe void OnUserUnsubscribed (global::Twilio.Conversations.IUser user)
        {
            if (id_onUserUnsubscribed_Lcom_twilio_conversations_User_ == IntPtr.Zero)
                id_onUserUnsubscribed_Lcom_twilio_conversations_User_ = JNIEnv.GetMethodID (class_ref, "onUserUnsubscribed", "(Lcom/twilio/conversations/User;)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (user == null ? IntPtr.Zero : ((global::Java.Lang.Object) user).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onUserUnsubscribed_Lcom_twilio_conversations_User_, __args);
        }

        /// <summary>
        /// Static cache for the user-updated delegate. It uses the two-reference delegate type,
        /// like the conversation-updated callback.
        /// </summary>
        static Delegate cb_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_;
#pragma warning disable 0169
        static Delegate GetOnUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_Handler ()
        {
            if (cb_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_ == null)
                cb_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_);
            return cb_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_;
        }

        /// <summary>
        /// Wraps the user as IUser and the reason as the nested IUser.UpdateReason, both without
        /// taking ownership, and passes them in that order to OnUserUpdated.
        /// </summary>
        static void n_OnUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_ (IntPtr jnienv, IntPtr native__this, IntPtr native_user, IntPtr native_reason)
        {
            global::Twilio.Conversations.IConversationsClientListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IUser user = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser> (native_user, JniHandleOwnership.DoNotTransfer);
            global::Twilio.Conversations.IUser.UpdateReason reason = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser.UpdateReason> (native_reason, JniHandleOwnership.DoNotTransfer);
            __this.OnUserUpdated (user, reason);
        }
#pragma warning restore 0169

        IntPtr id_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_;
        /// <summary>
        /// Slot 0 holds the User and slot 1 holds the User$UpdateReason, in the order the signature
        /// requires. Each slot sends null as IntPtr.Zero on its own, and neither handle is deleted
        /// after the call because the wrappers own them.
        /// </summary>
        public unsafe void OnUserUpdated (global::Twilio.Conversations.IUser user, global::Twilio.Conversations.IUser.UpdateReason reason)
        {
            if (id_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_ == IntPtr.Zero)
                id_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_ = JNIEnv.GetMethodID (class_ref, "onUserUpdated", "(Lcom/twilio/conversations/User;Lcom/twilio/conversations/User$UpdateReason;)V");
            JValue* __args = stackalloc JValue [2];
            __args [0] = new JValue (user == null ? IntPtr.Zero : ((global::Java.Lang.Object) user).Handle);
            __args [1] = new JValue (reason == null ? IntPtr.Zero : ((global::Java.Lang.Object) reason).Handle);
            JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_, __args);
        }

        /// <summary>
        /// Member table created once for this type. It is keyed by the Java listener interface name
        /// and bound to this invoker type, and it backs JniPeerMembers, ThresholdType and
        /// java_class_ref.
        /// </summary>
        static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClientListener", typeof (IConversationsClientListenerInvoker));
        /// <summary>
        /// Handle of the interface class reference held by _members, which Validate uses to test
        /// incoming handles. It refers to the interface itself, unlike class_ref, which is the
        /// concrete class of one wrapped object.
        /// </summary>
        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }
    }
}
