/*
 * Wraps a Java object that implements the ConversationListener interface so managed code can use
 * it as an IConversationListener, and holds the static entry points through which Java reaches a
 * managed listener. The constructor checks the handle's Java type, then keeps the object's runtime
 * class in a global reference that Dispose releases. Each callback has two halves: a static n_
 * method that turns raw JNI handles into managed wrappers and calls the managed interface method,
 * and an instance method that resolves the Java method ID on first use and invokes it through JNI.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace Twilio.Conversations {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='ConversationListener']"
	[global::Android.Runtime.Register ("com/twilio/conversations/ConversationListener", DoNotGenerateAcw=true)]
	internal class IConversationListenerInvoker : global::Java.Lang.Object, global::Twilio.Conversations.IConversationListener {

		/// <summary>
		/// Global JNI reference to the wrapped object's runtime class, set in the constructor and
		/// cleared in Dispose; every method ID lookup below resolves against it, so lookups run on
		/// the object's actual class rather than only on the interface.
		/// </summary>
		IntPtr class_ref;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returns the static peer table declared at the bottom of the class, so every invoker
			// instance reports the same JNI type binding.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Gives the base class the per-instance runtime class reference rather than the
			// interface class; it is zero once Dispose has run.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			// The managed type registered in _members, which is IConversationListenerInvoker
			// itself.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Returns an existing or new managed wrapper for the handle; transfer decides whether that
		/// wrapper takes over the JNI reference. The new modifier hides the base static method, so
		/// callers get the interface type directly.
		/// </summary>
		public static new global::Twilio.Conversations.IConversationListener GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) {
			return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (handle, transfer);
		}

		static IntPtr java_class_ref {
			// Handle of the ConversationListener interface class, read through _members; unlike
			// class_ref it is static and is never deleted here.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Runs before the base constructor because it is called inside the base(...) argument
			// list, so a handle whose object does not implement the interface throws
			// InvalidCastException before any wrapper state exists; the message names the object's
			// actual Java class.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.twilio.conversations.ConversationListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Deletes the global class reference only when one is held. Zeroing it afterwards
			// makes a second Dispose skip the delete instead of freeing the same reference twice.
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			// Base disposal runs last, so the object handle is released after the class reference.
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate(handle) has already passed by the time this body runs, and Handle has been set
		/// by the base constructor, so the runtime class can be read from it.
		/// </summary>
		public IConversationListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, which is valid only within the current JNI
			// frame.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			// Promoted to a global reference so the class handle stays usable across later calls
			// until Dispose deletes it.
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			// The local reference is not needed once the global one exists, and deleting it keeps
			// the JNI local reference table from growing.
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate for the Java-to-managed onMessageAdded entry point; it stays null until
		/// the getter below first runs.
		/// </summary>
		static Delegate cb_onMessageAdded_Lcom_twilio_conversations_Message_;
#pragma warning disable 0169
		static Delegate GetOnMessageAdded_Lcom_twilio_conversations_Message_Handler ()
		{
			// Builds the delegate only once, and later calls return the cached instance. The
			// _JniMarshal_PPL_V cast matches the n_ method's shape: JNI env, this and one object
			// argument, returning void.
			if (cb_onMessageAdded_Lcom_twilio_conversations_Message_ == null)
				cb_onMessageAdded_Lcom_twilio_conversations_Message_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnMessageAdded_Lcom_twilio_conversations_Message_);
			return cb_onMessageAdded_Lcom_twilio_conversations_Message_;
		}

		/// <summary>
		/// Entry point for Java calling onMessageAdded. native__this and native_message are raw JNI
		/// handles that belong to the caller.
		/// </summary>
		static void n_OnMessageAdded_Lcom_twilio_conversations_Message_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			// DoNotTransfer leaves ownership of the incoming references with the JNI caller, so
			// the managed wrappers do not delete them; __this resolves to the managed object
			// paired with the Java listener.
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IMessage message = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IMessage> (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnMessageAdded (message);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance cache of the Java method ID, where zero means it has not been resolved yet.
		/// </summary>
		IntPtr id_onMessageAdded_Lcom_twilio_conversations_Message_;
		public unsafe void OnMessageAdded (global::Twilio.Conversations.IMessage message)
		{
			// The ID is looked up on the first call and reused afterwards; the signature string
			// must match the Java method exactly for the lookup to find it.
			if (id_onMessageAdded_Lcom_twilio_conversations_Message_ == IntPtr.Zero)
				id_onMessageAdded_Lcom_twilio_conversations_Message_ = JNIEnv.GetMethodID (class_ref, "onMessageAdded", "(Lcom/twilio/conversations/Message;)V");
			// One stack-allocated JValue slot per Java parameter, so the argument array lasts only
			// for this call.
			JValue* __args = stackalloc JValue [1];
			// A null message goes to Java as a null reference (IntPtr.Zero); any other message
			// passes its underlying Java handle.
			__args [0] = new JValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
			// Invokes the Java method on the wrapped object; the method returns void, so nothing
			// comes back to the caller.
			JNIEnv.CallVoidMethod  (Handle, id_onMessageAdded_Lcom_twilio_conversations_Message_, __args);
		}

		static Delegate cb_onMessageDeleted_Lcom_twilio_conversations_Message_;
#pragma warning disable 0169
		/// <summary>
		/// Getter for the deleted-message delegate, cached on first use in the same way as the
		/// added-message one.
		/// </summary>
		static Delegate GetOnMessageDeleted_Lcom_twilio_conversations_Message_Handler ()
		{
			if (cb_onMessageDeleted_Lcom_twilio_conversations_Message_ == null)
				cb_onMessageDeleted_Lcom_twilio_conversations_Message_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnMessageDeleted_Lcom_twilio_conversations_Message_);
			return cb_onMessageDeleted_Lcom_twilio_conversations_Message_;
		}

		/// <summary>
		/// Same flow as the added case: wrap the handles without taking ownership, then dispatch to
		/// the managed OnMessageDeleted.
		/// </summary>
		static void n_OnMessageDeleted_Lcom_twilio_conversations_Message_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IMessage message = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IMessage> (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnMessageDeleted (message);
		}
#pragma warning restore 0169

		IntPtr id_onMessageDeleted_Lcom_twilio_conversations_Message_;
		/// <summary>
		/// Mirrors OnMessageAdded; only the Java method name being resolved differs.
		/// </summary>
		public unsafe void OnMessageDeleted (global::Twilio.Conversations.IMessage message)
		{
			if (id_onMessageDeleted_Lcom_twilio_conversations_Message_ == IntPtr.Zero)
				id_onMessageDeleted_Lcom_twilio_conversations_Message_ = JNIEnv.GetMethodID (class_ref, "onMessageDeleted", "(Lcom/twilio/conversations/Message;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onMessageDeleted_Lcom_twilio_conversations_Message_, __args);
		}

		/// <summary>
		/// This callback and the other two-argument ones below use the _JniMarshal_PPLL_V delegate
		/// shape, with one extra pointer, instead of _JniMarshal_PPL_V.
		/// </summary>
		static Delegate cb_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_;
#pragma warning disable 0169
		static Delegate GetOnMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_Handler ()
		{
			if (cb_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_ == null)
				cb_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_);
			return cb_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_;
		}

		/// <summary>
		/// Wraps three handles (listener, message and reason) before the managed method runs.
		/// </summary>
		static void n_OnMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message, IntPtr native_reason)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IMessage message = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IMessage> (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The reason arrives as a Java object, so it is wrapped with GetObject like the
			// message rather than converted from a number.
			global::Twilio.Conversations.IMessage.UpdateReason reason = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IMessage.UpdateReason> (native_reason, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnMessageUpdated (message, reason);
		}
#pragma warning restore 0169

		IntPtr id_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_;
		public unsafe void OnMessageUpdated (global::Twilio.Conversations.IMessage message, global::Twilio.Conversations.IMessage.UpdateReason reason)
		{
			// The nested Java type appears as Message$UpdateReason in the JNI signature, while the
			// managed side names it IMessage.UpdateReason.
			if (id_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_ == IntPtr.Zero)
				id_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_ = JNIEnv.GetMethodID (class_ref, "onMessageUpdated", "(Lcom/twilio/conversations/Message;Lcom/twilio/conversations/Message$UpdateReason;)V");
			// Slot 0 holds the message and slot 1 the reason, matching the Java parameter order;
			// swapping them would pass objects of the wrong class.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (message == null ? IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
			// Each argument is null-checked on its own, so either can be sent as a Java null
			// independently of the other.
			__args [1] = new JValue (reason == null ? IntPtr.Zero : ((global::Java.Lang.Object) reason).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_, __args);
		}

		/// <summary>
		/// The participant callbacks repeat the message pattern with IParticipant and the
		/// Participant JNI class in their signatures.
		/// </summary>
		static Delegate cb_onParticipantAdded_Lcom_twilio_conversations_Participant_;
#pragma warning disable 0169
		static Delegate GetOnParticipantAdded_Lcom_twilio_conversations_Participant_Handler ()
		{
			if (cb_onParticipantAdded_Lcom_twilio_conversations_Participant_ == null)
				cb_onParticipantAdded_Lcom_twilio_conversations_Participant_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnParticipantAdded_Lcom_twilio_conversations_Participant_);
			return cb_onParticipantAdded_Lcom_twilio_conversations_Participant_;
		}

		static void n_OnParticipantAdded_Lcom_twilio_conversations_Participant_ (IntPtr jnienv, IntPtr native__this, IntPtr native_participant)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IParticipant participant = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (native_participant, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnParticipantAdded (participant);
		}
#pragma warning restore 0169

		IntPtr id_onParticipantAdded_Lcom_twilio_conversations_Participant_;
		/// <summary>
		/// Calls Java onParticipantAdded with the participant's handle, or with null when no
		/// participant is given.
		/// </summary>
		public unsafe void OnParticipantAdded (global::Twilio.Conversations.IParticipant participant)
		{
			if (id_onParticipantAdded_Lcom_twilio_conversations_Participant_ == IntPtr.Zero)
				id_onParticipantAdded_Lcom_twilio_conversations_Participant_ = JNIEnv.GetMethodID (class_ref, "onParticipantAdded", "(Lcom/twilio/conversations/Participant;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (participant == null ? IntPtr.Zero : ((global::Java.Lang.Object) participant).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onParticipantAdded_Lcom_twilio_conversations_Participant_, __args);
		}

		static Delegate cb_onParticipantDeleted_Lcom_twilio_conversations_Participant_;
#pragma warning disable 0169
		static Delegate GetOnParticipantDeleted_Lcom_twilio_conversations_Participant_Handler ()
		{
			if (cb_onParticipantDeleted_Lcom_twilio_conversations_Participant_ == null)
				cb_onParticipantDeleted_Lcom_twilio_conversations_Participant_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnParticipantDeleted_Lcom_twilio_conversations_Participant_);
			return cb_onParticipantDeleted_Lcom_twilio_conversations_Participant_;
		}

		/// <summary>
		/// Wraps the incoming participant without taking ownership and hands it to the managed
		/// OnParticipantDeleted.
		/// </summary>
		static void n_OnParticipantDeleted_Lcom_twilio_conversations_Participant_ (IntPtr jnienv, IntPtr native__this, IntPtr native_participant)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IParticipant participant = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (native_participant, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnParticipantDeleted (participant);
		}
#pragma warning restore 0169

		IntPtr id_onParticipantDeleted_Lcom_twilio_conversations_Participant_;
		/// <summary>
		/// Resolves onParticipantDeleted lazily, as the other methods do, and then passes the
		/// single participant argument.
		/// </summary>
		public unsafe void OnParticipantDeleted (global::Twilio.Conversations.IParticipant participant)
		{
			if (id_onParticipantDeleted_Lcom_twilio_conversations_Participant_ == IntPtr.Zero)
				id_onParticipantDeleted_Lcom_twilio_conversations_Participant_ = JNIEnv.GetMethodID (class_ref, "onParticipantDeleted", "(Lcom/twilio/conversations/Participant;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (participant == null ? IntPtr.Zero : ((global::Java.Lang.Object) participant).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onParticipantDeleted_Lcom_twilio_conversations_Participant_, __args);
		}

		static Delegate cb_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_;
#pragma warning disable 0169
		static Delegate GetOnParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_Handler ()
		{
			if (cb_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_ == null)
				cb_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_);
			return cb_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_;
		}

		/// <summary>
		/// Two-argument participant entry: the listener, participant and reason handles are each
		/// wrapped before dispatch.
		/// </summary>
		static void n_OnParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_ (IntPtr jnienv, IntPtr native__this, IntPtr native_participant, IntPtr native_reason)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IParticipant participant = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (native_participant, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Uses IParticipant.UpdateReason, a separate type from the message reason, which
			// matches Participant$UpdateReason in the signature further down.
			global::Twilio.Conversations.IParticipant.UpdateReason reason = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.UpdateReason> (native_reason, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnParticipantUpdated (participant, reason);
		}
#pragma warning restore 0169

		IntPtr id_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_;
		/// <summary>
		/// Packs participant then reason into two slots in the order the Java signature declares.
		/// </summary>
		public unsafe void OnParticipantUpdated (global::Twilio.Conversations.IParticipant participant, global::Twilio.Conversations.IParticipant.UpdateReason reason)
		{
			if (id_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_ == IntPtr.Zero)
				id_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_ = JNIEnv.GetMethodID (class_ref, "onParticipantUpdated", "(Lcom/twilio/conversations/Participant;Lcom/twilio/conversations/Participant$UpdateReason;)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (participant == null ? IntPtr.Zero : ((global::Java.Lang.Object) participant).Handle);
			__args [1] = new JValue (reason == null ? IntPtr.Zero : ((global::Java.Lang.Object) reason).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_, __args);
		}

		/// <summary>
		/// The synchronization callback passes the whole conversation object and no separate status
		/// value.
		/// </summary>
		static Delegate cb_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_;
#pragma warning disable 0169
		static Delegate GetOnSynchronizationChanged_Lcom_twilio_conversations_Conversation_Handler ()
		{
			if (cb_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_ == null)
				cb_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnSynchronizationChanged_Lcom_twilio_conversations_Conversation_);
			return cb_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_;
		}

		/// <summary>
		/// Wraps the conversation handle and forwards it to OnSynchronizationChanged on the managed
		/// listener.
		/// </summary>
		static void n_OnSynchronizationChanged_Lcom_twilio_conversations_Conversation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IConversation conversation = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (native_conversation, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnSynchronizationChanged (conversation);
		}
#pragma warning restore 0169

		IntPtr id_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_;
		/// <summary>
		/// Passes the conversation's Java handle, or null, to onSynchronizationChanged.
		/// </summary>
		public unsafe void OnSynchronizationChanged (global::Twilio.Conversations.IConversation conversation)
		{
			if (id_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_ == IntPtr.Zero)
				id_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_ = JNIEnv.GetMethodID (class_ref, "onSynchronizationChanged", "(Lcom/twilio/conversations/Conversation;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (conversation == null ? IntPtr.Zero : ((global::Java.Lang.Object) conversation).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onSynchronizationChanged_Lcom_twilio_conversations_Conversation_, __args);
		}

		/// <summary>
		/// The typing callbacks take the conversation first and the participant second, and both
		/// directions keep that order.
		/// </summary>
		static Delegate cb_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_;
#pragma warning disable 0169
		static Delegate GetOnTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_Handler ()
		{
			if (cb_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ == null)
				cb_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_);
			return cb_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_;
		}

		/// <summary>
		/// Wraps the conversation and the participant separately, so either may arrive as a null
		/// wrapper if Java passed null.
		/// </summary>
		static void n_OnTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_participant)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IConversation conversation = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (native_conversation, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IParticipant participant = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (native_participant, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.OnTypingEnded (conversation, participant);
		}
#pragma warning restore 0169

		IntPtr id_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_;
		/// <summary>
		/// Slot 0 is the conversation and slot 1 the participant, as required by the signature
		/// string.
		/// </summary>
		public unsafe void OnTypingEnded (global::Twilio.Conversations.IConversation conversation, global::Twilio.Conversations.IParticipant participant)
		{
			if (id_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ == IntPtr.Zero)
				id_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ = JNIEnv.GetMethodID (class_ref, "onTypingEnded", "(Lcom/twilio/conversations/Conversation;Lcom/twilio/conversations/Participant;)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (conversation == null ? IntPtr.Zero : ((global::Java.Lang.Object) conversation).Handle);
			__args [1] = new JValue (participant == null ? IntPtr.Zero : ((global::Java.Lang.Object) participant).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_, __args);
		}

		/// <summary>
		/// Same shape as the typing-ended pair; only the Java method name and the managed method
		/// called differ.
		/// </summary>
		static Delegate cb_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_;
#pragma warning disable 0169
		static Delegate GetOnTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_Handler ()
		{
			if (cb_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ == null)
				cb_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_);
			return cb_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_;
		}

		static void n_OnTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversation, IntPtr native_participant)
		{
			global::Twilio.Conversations.IConversationListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IConversation conversation = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (native_conversation, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IParticipant participant = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (native_participant, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Dispatches to OnTypingStarted on the managed listener with the two wrappers.
			__this.OnTypingStarted (conversation, participant);
		}
#pragma warning restore 0169

		IntPtr id_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_;
		/// <summary>
		/// Resolves onTypingStarted on first use and sends conversation then participant, each as a
		/// handle or null.
		/// </summary>
		public unsafe void OnTypingStarted (global::Twilio.Conversations.IConversation conversation, global::Twilio.Conversations.IParticipant participant)
		{
			if (id_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ == IntPtr.Zero)
				id_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_ = JNIEnv.GetMethodID (class_ref, "onTypingStarted", "(Lcom/twilio/conversations/Conversation;Lcom/twilio/conversations/Participant;)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (conversation == null ? IntPtr.Zero : ((global::Java.Lang.Object) conversation).Handle);
			__args [1] = new JValue (participant == null ? IntPtr.Zero : ((global::Java.Lang.Object) participant).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_, __args);
		}

		/// <summary>
		/// Binds the JNI name of the listener interface to this invoker type; JniPeerMembers,
		/// ThresholdType and java_class_ref all read this one static instance. As a static readonly
		/// field it is initialized before any member of the class reads it, even though it is
		/// declared last.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationListener", typeof (IConversationListenerInvoker));
	}
}
