/*
 * Wraps a Java participant object so managed code can call it through IParticipant, and supplies
 * static callbacks by which Java can call a managed implementation. The constructor checks the
 * handle against the participant class, then pins the object's runtime class in a global
 * reference. Every getter and method looks up its JNI method ID against that class on first call
 * and caches it. Each then invokes the Java method on Handle and converts the result: strings are
 * copied into .NET strings, and objects are wrapped as managed peers that take over the returned
 * local reference. Dispose releases the class reference before the base releases the object
 * handle.
 */
using System;
using Android.Runtime;

namespace Twilio.Conversations {
	[global::Android.Runtime.Register ("com/twilio/conversations/Participant", DoNotGenerateAcw=true)]
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']"
	internal partial class IParticipantInvoker : global::Java.Lang.Object, global::Twilio.Conversations.IParticipant {

		/// <summary>
		/// Class reference for the participant type itself, taken from the peer members; Validate
		/// checks instances against it, unlike class_ref, which holds each object's concrete class.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Per-type peer metadata shared by every instance; both java_class_ref and JniPeerMembers
		/// read it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/twilio/conversations/Participant", typeof (IParticipantInvoker));

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Returns the concrete Java class captured by the constructor, not the participant
			// interface class, so the base sees the actual runtime class of the wrapped object.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's runtime class; all method IDs below are
		/// resolved against it, and it stays valid until Dispose deletes it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Hides the base GetObject so callers receive an IParticipant-typed wrapper; transfer
		/// decides whether the wrapper takes ownership of the given reference.
		/// </summary>
		public static new global::Twilio.Conversations.IParticipant GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the constructor's base-call argument, before the base constructor adopts the
		/// handle, so an object of another Java class is rejected with an InvalidCastException that
		/// names both classes.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.twilio.conversations.Participant"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Deletes the class reference only if it is still set, and zeroing it afterwards makes
			// a repeated Dispose skip the delete; it is released before base.Dispose tears down
			// the object handle.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate runs first as part of the base-constructor argument; only once base has adopted
		/// the handle can Handle be used to fetch the object's class.
		/// </summary>
		public IParticipantInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, valid only for the current native call, so
			// it is promoted to a global reference kept in class_ref and the local one is freed at
			// once so local reference slots are not used up.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Delegate shared by all instances and created only once, by the handler method below.
		/// </summary>
		static Delegate cb_getAttributes;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate over n_GetAttributes on the first request and returns that same
		/// delegate afterwards; every member below repeats this lazy pattern.
		/// </summary>
		static Delegate GetGetAttributesHandler ()
		{
			if (cb_getAttributes == null)
				cb_getAttributes = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAttributes);
			return cb_getAttributes;
		}

		/// <summary>
		/// Entry point for Java calling getAttributes on a managed implementation: the Java this is
		/// mapped to its managed peer without taking ownership of the caller's reference, and the
		/// result goes back as a new local JNI reference.
		/// </summary>
		static IntPtr n_GetAttributes (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Attributes);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for getAttributes, resolved lazily against class_ref and cached per instance;
		/// zero means it has not been looked up yet.
		/// </summary>
		IntPtr id_getAttributes;
		/// <summary>
		/// Nothing but the method ID is cached, so each read of this or any other property below
		/// makes a fresh call into Java.
		/// </summary>
		public global::Twilio.Conversations.JsonAttributes? Attributes {
			get {
				if (id_getAttributes == IntPtr.Zero)
					id_getAttributes = JNIEnv.GetMethodID (class_ref, "getAttributes", "()Lcom/twilio/conversations/Attributes;");
				// CallObjectMethod yields a local reference; TransferLocalRef hands it to the
				// returned wrapper, which then owns freeing it.
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.JsonAttributes> (JNIEnv.CallObjectMethod (Handle, id_getAttributes), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getConversation;
#pragma warning disable 0169
		static Delegate GetGetConversationHandler ()
		{
			if (cb_getConversation == null)
				cb_getConversation = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetConversation);
			return cb_getConversation;
		}

		static IntPtr n_GetConversation (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Conversation);
		}
#pragma warning restore 0169

		IntPtr id_getConversation;
		/// <summary>
		/// Same lookup-then-call sequence as Attributes; the result is typed by the IConversation
		/// interface rather than a concrete class.
		/// </summary>
		public global::Twilio.Conversations.IConversation? Conversation {
			get {
				if (id_getConversation == IntPtr.Zero)
					id_getConversation = JNIEnv.GetMethodID (class_ref, "getConversation", "()Lcom/twilio/conversations/Conversation;");
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation> (JNIEnv.CallObjectMethod (Handle, id_getConversation), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getDateCreated;
#pragma warning disable 0169
		static Delegate GetGetDateCreatedHandler ()
		{
			if (cb_getDateCreated == null)
				cb_getDateCreated = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDateCreated);
			return cb_getDateCreated;
		}

		static IntPtr n_GetDateCreated (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Copies the managed string into a new Java string and returns that string's local
			// reference to the Java caller.
			return JNIEnv.NewString (__this.DateCreated);
		}
#pragma warning restore 0169

		IntPtr id_getDateCreated;
		/// <summary>
		/// Returned as text; DateCreatedAsDate below calls a separate Java method that returns a
		/// java.util.Date.
		/// </summary>
		public string DateCreated {
			get {
				if (id_getDateCreated == IntPtr.Zero)
					id_getDateCreated = JNIEnv.GetMethodID (class_ref, "getDateCreated", "()Ljava/lang/String;");
				// GetString copies the Java string into a .NET string and, under TransferLocalRef,
				// frees the local reference; the trailing ! only silences the nullable warning and
				// performs no check at run time.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getDateCreated), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate cb_getDateCreatedAsDate;
#pragma warning disable 0169
		static Delegate GetGetDateCreatedAsDateHandler ()
		{
			if (cb_getDateCreatedAsDate == null)
				cb_getDateCreatedAsDate = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDateCreatedAsDate);
			return cb_getDateCreatedAsDate;
		}

		static IntPtr n_GetDateCreatedAsDate (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.DateCreatedAsDate);
		}
#pragma warning restore 0169

		IntPtr id_getDateCreatedAsDate;
		public global::Java.Util.Date? DateCreatedAsDate {
			get {
				if (id_getDateCreatedAsDate == IntPtr.Zero)
					id_getDateCreatedAsDate = JNIEnv.GetMethodID (class_ref, "getDateCreatedAsDate", "()Ljava/util/Date;");
				// Wrapped as a managed Java.Util.Date peer rather than converted to a .NET
				// DateTime.
				return global::Java.Lang.Object.GetObject<global::Java.Util.Date> (JNIEnv.CallObjectMethod (Handle, id_getDateCreatedAsDate), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getDateUpdated;
#pragma warning disable 0169
		static Delegate GetGetDateUpdatedHandler ()
		{
			if (cb_getDateUpdated == null)
				cb_getDateUpdated = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDateUpdated);
			return cb_getDateUpdated;
		}

		static IntPtr n_GetDateUpdated (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.DateUpdated);
		}
#pragma warning restore 0169

		IntPtr id_getDateUpdated;
		public string DateUpdated {
			get {
				if (id_getDateUpdated == IntPtr.Zero)
					id_getDateUpdated = JNIEnv.GetMethodID (class_ref, "getDateUpdated", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getDateUpdated), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate cb_getDateUpdatedAsDate;
#pragma warning disable 0169
		static Delegate GetGetDateUpdatedAsDateHandler ()
		{
			if (cb_getDateUpdatedAsDate == null)
				cb_getDateUpdatedAsDate = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDateUpdatedAsDate);
			return cb_getDateUpdatedAsDate;
		}

		static IntPtr n_GetDateUpdatedAsDate (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.DateUpdatedAsDate);
		}
#pragma warning restore 0169

		IntPtr id_getDateUpdatedAsDate;
		public global::Java.Util.Date? DateUpdatedAsDate {
			get {
				if (id_getDateUpdatedAsDate == IntPtr.Zero)
					id_getDateUpdatedAsDate = JNIEnv.GetMethodID (class_ref, "getDateUpdatedAsDate", "()Ljava/util/Date;");
				return global::Java.Lang.Object.GetObject<global::Java.Util.Date> (JNIEnv.CallObjectMethod (Handle, id_getDateUpdatedAsDate), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getIdentity;
#pragma warning disable 0169
		static Delegate GetGetIdentityHandler ()
		{
			if (cb_getIdentity == null)
				cb_getIdentity = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetIdentity);
			return cb_getIdentity;
		}

		static IntPtr n_GetIdentity (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Same shape as the other string callbacks: read the managed property, then copy it
			// into a new Java string.
			return JNIEnv.NewString (__this.Identity);
		}
#pragma warning restore 0169

		IntPtr id_getIdentity;
		public string Identity {
			get {
				if (id_getIdentity == IntPtr.Zero)
					id_getIdentity = JNIEnv.GetMethodID (class_ref, "getIdentity", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getIdentity), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate cb_getLastReadMessageIndex;
#pragma warning disable 0169
		static Delegate GetGetLastReadMessageIndexHandler ()
		{
			if (cb_getLastReadMessageIndex == null)
				cb_getLastReadMessageIndex = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetLastReadMessageIndex);
			return cb_getLastReadMessageIndex;
		}

		static IntPtr n_GetLastReadMessageIndex (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The index travels as a boxed java.lang.Long object rather than a primitive long,
			// matching the ()Ljava/lang/Long; signature.
			return JNIEnv.ToLocalJniHandle (__this.LastReadMessageIndex);
		}
#pragma warning restore 0169

		IntPtr id_getLastReadMessageIndex;
		/// <summary>
		/// Declared as a nullable boxed Long rather than a long, so callers should handle null
		/// before reading the value.
		/// </summary>
		public global::Java.Lang.Long? LastReadMessageIndex {
			get {
				if (id_getLastReadMessageIndex == IntPtr.Zero)
					id_getLastReadMessageIndex = JNIEnv.GetMethodID (class_ref, "getLastReadMessageIndex", "()Ljava/lang/Long;");
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (JNIEnv.CallObjectMethod (Handle, id_getLastReadMessageIndex), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getLastReadTimestamp;
#pragma warning disable 0169
		static Delegate GetGetLastReadTimestampHandler ()
		{
			if (cb_getLastReadTimestamp == null)
				cb_getLastReadTimestamp = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetLastReadTimestamp);
			return cb_getLastReadTimestamp;
		}

		static IntPtr n_GetLastReadTimestamp (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.LastReadTimestamp);
		}
#pragma warning restore 0169

		IntPtr id_getLastReadTimestamp;
		public string LastReadTimestamp {
			get {
				if (id_getLastReadTimestamp == IntPtr.Zero)
					id_getLastReadTimestamp = JNIEnv.GetMethodID (class_ref, "getLastReadTimestamp", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getLastReadTimestamp), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate cb_getSid;
#pragma warning disable 0169
		static Delegate GetGetSidHandler ()
		{
			if (cb_getSid == null)
				cb_getSid = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSid);
			return cb_getSid;
		}

		static IntPtr n_GetSid (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Sid string is read from the managed implementation and copied into a new Java
			// string for the caller.
			return JNIEnv.NewString (__this.Sid);
		}
#pragma warning restore 0169

		IntPtr id_getSid;
		public string Sid {
			get {
				if (id_getSid == IntPtr.Zero)
					id_getSid = JNIEnv.GetMethodID (class_ref, "getSid", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getSid), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate cb_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_;
#pragma warning disable 0169
		static Delegate GetGetAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_Handler ()
		{
			if (cb_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_ == null)
				cb_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_GetAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_);
			return cb_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_;
		}

		/// <summary>
		/// Handles a Java call that carries a listener: both this and the listener are mapped to
		/// managed peers without taking ownership, then the managed GetAndSubscribeUser runs and
		/// nothing is returned to Java.
		/// </summary>
		static void n_GetAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Twilio.Conversations.ICallbackListener? listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.GetAndSubscribeUser (listener);
		}
#pragma warning restore 0169

		IntPtr id_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_;
		/// <summary>
		/// The Java method's signature is void, so any result reaches the caller through the
		/// listener rather than a return value.
		/// </summary>
		public unsafe void GetAndSubscribeUser (global::Twilio.Conversations.ICallbackListener? listener)
		{
			if (id_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
				id_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "getAndSubscribeUser", "(Lcom/twilio/conversations/CallbackListener;)V");
			// One JNI argument slot on the stack, matching the single-parameter signature; JValue
			// wraps the listener's Java handle.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (listener);
			JNIEnv.CallVoidMethod  (Handle, id_getAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_, __args);
		}

		static Delegate cb_getType;
#pragma warning disable 0169
		static Delegate GetGetTypeHandler ()
		{
			if (cb_getType == null)
				cb_getType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetType);
			return cb_getType;
		}

		static IntPtr n_GetType (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// __this is typed IParticipant, so this call binds to the participant's GetType, which
			// returns the Java Type wrapper, not to System.Object.GetType.
			return JNIEnv.ToLocalJniHandle (__this.GetType ());
		}
#pragma warning restore 0169

		IntPtr id_getType;
		/// <summary>
		/// A parameterless GetType hides System.Object.GetType for references typed as this class;
		/// code holding the wrapper as object still gets the .NET Type.
		/// </summary>
		public global::Twilio.Conversations.IParticipant.Type GetType ()
		{
			if (id_getType == IntPtr.Zero)
				id_getType = JNIEnv.GetMethodID (class_ref, "getType", "()Lcom/twilio/conversations/Participant$Type;");
			// The result is wrapped as IParticipant.Type, and ! asserts it is non-null without
			// checking.
			return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (JNIEnv.CallObjectMethod (Handle, id_getType), JniHandleOwnership.TransferLocalRef)!;
		}

		static Delegate cb_remove_Lcom_twilio_conversations_StatusListener_;
#pragma warning disable 0169
		static Delegate GetRemove_Lcom_twilio_conversations_StatusListener_Handler ()
		{
			if (cb_remove_Lcom_twilio_conversations_StatusListener_ == null)
				cb_remove_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Remove_Lcom_twilio_conversations_StatusListener_);
			return cb_remove_Lcom_twilio_conversations_StatusListener_;
		}

		static void n_Remove_Lcom_twilio_conversations_StatusListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Twilio.Conversations.IStatusListener? listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.Remove (listener);
		}
#pragma warning restore 0169

		IntPtr id_remove_Lcom_twilio_conversations_StatusListener_;
		/// <summary>
		/// The outcome of the removal comes back through the StatusListener, not through a return
		/// value.
		/// </summary>
		public unsafe void Remove (global::Twilio.Conversations.IStatusListener? listener)
		{
			if (id_remove_Lcom_twilio_conversations_StatusListener_ == IntPtr.Zero)
				id_remove_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID (class_ref, "remove", "(Lcom/twilio/conversations/StatusListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (listener);
			JNIEnv.CallVoidMethod  (Handle, id_remove_Lcom_twilio_conversations_StatusListener_, __args);
		}

		static Delegate cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
#pragma warning disable 0169
		static Delegate GetSetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler ()
		{
			if (cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == null)
				cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_);
			return cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
		}

		/// <summary>
		/// Maps both arguments to managed peers without taking ownership; the ! on attributes only
		/// satisfies the nullable annotation of SetAttributes and does not check anything.
		/// </summary>
		static void n_SetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_attributes, IntPtr native_listener)
		{
			global::Twilio.Conversations.IParticipant __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Twilio.Conversations.JsonAttributes? attributes = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.JsonAttributes> (native_attributes, JniHandleOwnership.DoNotTransfer)!;
			global::Twilio.Conversations.IStatusListener? listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.SetAttributes (attributes!, listener);
		}
#pragma warning restore 0169

		IntPtr id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
		public unsafe void SetAttributes (global::Twilio.Conversations.JsonAttributes? attributes, global::Twilio.Conversations.IStatusListener? listener)
		{
			if (id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == IntPtr.Zero)
				id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID (class_ref, "setAttributes", "(Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V");
			// Two argument slots, filled in the order of the JNI signature, Attributes then
			// StatusListener; swapping them would pass each object where the Java method expects
			// the other type.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (attributes);
			__args [1] = new JValue (listener);
			JNIEnv.CallVoidMethod  (Handle, id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_, __args);
		}

	}
}
