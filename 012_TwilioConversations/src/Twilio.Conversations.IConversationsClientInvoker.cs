/*
 * Lets managed code drive a Java `com/twilio/conversations/ConversationsClient` object through the
 * `IConversationsClient` interface by forwarding every call over JNI. A managed call looks up its
 * JNI method ID on `class_ref` the first time and caches it in a per-instance field. It then packs
 * the arguments into a stack-allocated `JValue` array, invokes the Java method and wraps the
 * returned reference. In the other direction, the static `n_` methods let Java call into a managed
 * implementation. Each one is reached through a delegate that its `Get...Handler` method creates
 * once. The constructor must validate the handle and set up `class_ref` before any call, and
 * `Dispose` releases that reference.
 */
using Android.Runtime;
using Java.Interop;

using System;


namespace Twilio.Conversations {

	/// <summary>
	/// Maps this type to the Java class name given here. `DoNotGenerateAcw=true` tells the Android
	/// runtime not to create a Java callable wrapper for it, because it only wraps existing Java
	/// instances.
	/// </summary>
	[global::Android.Runtime.Register ("com/twilio/conversations/ConversationsClient", DoNotGenerateAcw=true)]
	internal class IConversationsClientInvoker : global::Java.Lang.Object, global::Twilio.Conversations.IConversationsClient {
		/// <summary>
		/// Global JNI reference to the runtime class of the wrapped instance, taken in the
		/// constructor and released in `Dispose`. All `id_` method IDs are looked up against it, so
		/// they stay usable only while it is held.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns a managed wrapper for the Java cancellation token. The list handle built for the
		/// call is created before the call and deleted after the result has been wrapped, so it
		/// lives for exactly one call.
		/// </summary>
		public unsafe global::Twilio.Conversations.ICancellationToken GetTemporaryContentUrlsForMedia (global::System.Collections.Generic.IList<global::Twilio.Conversations.IMedia> p0, global::Twilio.Conversations.ICallbackListener p1)
		{
			// `GetMethodID` runs only while the cached ID is still zero. The first call pays for
			// the lookup and later calls reuse the stored ID; the signature string must match the
			// Java declaration exactly or the lookup fails.
			if (id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
				id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "getTemporaryContentUrlsForMedia", "(Ljava/util/List;Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;");
			// Turns the managed list into a local JNI reference that Java can accept. This method
			// owns that reference and must delete it after the call.
			IntPtr native_p0 = global::Android.Runtime.JavaList<global::Twilio.Conversations.IMedia>.ToLocalJniHandle (p0);
			// One `JValue` slot per Java parameter, in signature order. For example, slot 0 holds
			// the `java/util/List` and slot 1 holds the `CallbackListener`, matching
			// `(Ljava/util/List;Lcom/twilio/conversations/CallbackListener;)`.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_p0);
			// A null managed listener becomes `IntPtr.Zero`, which Java receives as null.
			// Otherwise the handle of the existing peer object is passed without creating a new
			// reference.
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			// `TransferLocalRef` hands ownership of the returned local reference to the wrapper
			// that `GetObject` produces. This method therefore does not delete it.
			global::Twilio.Conversations.ICancellationToken __ret = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICancellationToken> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_, __args), JniHandleOwnership.TransferLocalRef);
			// Deleted only after the result has been obtained, because the Java method must still
			// see the list while it runs.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}
		/// <summary>
		/// Cached delegate for the Java-to-managed direction. It stays null until the handler
		/// method below first runs.
		/// </summary>
		static Delegate cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
#pragma warning disable 0169
		/// <summary>
		/// Creates the marshalling delegate for `n_GetTemporaryContentUrlsForMedia...` once, then
		/// returns the cached instance. The cast `_JniMarshal_PPLL_L` fixes the native shape:
		/// environment, this, two references in, one reference out.
		/// </summary>
		static Delegate GetGetTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_Handler ()
		{
			if (cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ == null)
				cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_GetTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_);
			return cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
		}

		/// <summary>
		/// Entry point for Java calling this method on a managed implementation. It wraps the
		/// incoming handles, calls the interface member and hands the result back as a reference.
		/// </summary>
		static IntPtr n_GetTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			// `DoNotTransfer` is used because the incoming references belong to the calling JNI
			// frame. Taking ownership would delete references that Java still expects to manage.
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IList<global::Twilio.Conversations.IMedia> p0 = global::Android.Runtime.JavaList<global::Twilio.Conversations.IMedia>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.ICallbackListener p1 = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener> (native_p1, JniHandleOwnership.DoNotTransfer);
			// Converts the returned managed token into a new local reference, which becomes the
			// JNI return value that Java receives.
			return JNIEnv.ToLocalJniHandle (__this.GetTemporaryContentUrlsForMedia (p0, p1));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached JNI method ID for `getTemporaryContentUrlsForMedia`. Zero means it has not been
		/// looked up yet on this instance.
		/// </summary>
		IntPtr id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
		IntPtr id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;

		/// <summary>
		/// Same flow as `GetTemporaryContentUrlsForMedia`, but the first argument is a list of
		/// strings rather than media objects. It returns the Java cancellation token wrapped for
		/// managed use.
		/// </summary>
		public unsafe global::Twilio.Conversations.ICancellationToken GetTemporaryContentUrlsForMediaSids (global::System.Collections.Generic.IList<string> mediaSids, global::Twilio.Conversations.ICallbackListener listener)
		{
			if (id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
				id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "getTemporaryContentUrlsForMediaSids", "(Ljava/util/List;Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;");
			// Local list reference created for this call only. It is released after the call
			// returns.
			IntPtr native_mediaSids = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (mediaSids);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_mediaSids);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			global::Twilio.Conversations.ICancellationToken __ret = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICancellationToken> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_, __args), JniHandleOwnership.TransferLocalRef);
			// Released after the token has been wrapped, so Java could still read the list during
			// the call.
			JNIEnv.DeleteLocalRef (native_mediaSids);
			return __ret;
		}
		static Delegate cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
#pragma warning disable 0169
		static Delegate GetGetTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_Handler ()
		{
			if (cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ == null)
				cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_GetTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_);
			return cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
		}

		/// <summary>
		/// Java-to-managed counterpart. The incoming string list is wrapped without taking
		/// ownership, and the returned token is given back to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_mediaSids, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IList<string> mediaSids = global::Android.Runtime.JavaList<string>.FromJniHandle (native_mediaSids, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.ICallbackListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetTemporaryContentUrlsForMediaSids (mediaSids, listener));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached JNI method ID used by `HandleNotification`; zero until that method first runs on
		/// this instance.
		/// </summary>
		IntPtr id_handleNotification_Lcom_twilio_conversations_NotificationPayload_;

		/// <summary>
		/// Forwards both objects to the Java `registerFCMToken` method. No new JNI references are
		/// created here, so nothing needs deleting afterwards. Any outcome is reported through the
		/// listener, not through a return value.
		/// </summary>
		public unsafe void RegisterFCMToken (global::Twilio.Conversations.IConversationsClient.FCMToken token, global::Twilio.Conversations.IStatusListener listener)
		{
			if (id_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ == IntPtr.Zero)
				id_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID (class_ref, "registerFCMToken", "(Lcom/twilio/conversations/ConversationsClient$FCMToken;Lcom/twilio/conversations/StatusListener;)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (token == null ? IntPtr.Zero : ((global::Java.Lang.Object) token).Handle);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			// `CallVoidMethod` is used because the Java signature ends in `V`; there is no result
			// to wrap.
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_, __args);
		}
		static Delegate cb_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_;
#pragma warning disable 0169
		static Delegate GetRegisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_Handler ()
		{
			if (cb_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ == null)
				cb_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_RegisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_);
			return cb_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_;
		}

		/// <summary>
		/// Java-to-managed path for `registerFCMToken`. The token and listener are wrapped from
		/// handles the caller still owns, then passed to the managed implementation.
		/// </summary>
		static void n_RegisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_token, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// `FCMToken` is resolved with `GetObject` like the listeners, so the same Java object
			// yields its existing managed peer instead of a new one.
			global::Twilio.Conversations.IConversationsClient.FCMToken token = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.FCMToken> (native_token, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IStatusListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.RegisterFCMToken (token, listener);
		}
#pragma warning restore 0169

		IntPtr id_registerFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_;
		/// <summary>
		/// Cached ID for the parameterless `removeAllListeners`, signature `()V`.
		/// </summary>
		IntPtr id_removeAllListeners;

		/// <summary>
		/// Calls Java `removeAllListeners` with no argument array, since the signature takes none.
		/// </summary>
		public void RemoveAllListeners ()
		{
			if (id_removeAllListeners == IntPtr.Zero)
				id_removeAllListeners = JNIEnv.GetMethodID (class_ref, "removeAllListeners", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_removeAllListeners);
		}
		static Delegate cb_removeAllListeners;
#pragma warning disable 0169
		static Delegate GetRemoveAllListenersHandler ()
		{
			if (cb_removeAllListeners == null)
				cb_removeAllListeners = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RemoveAllListeners);
			return cb_removeAllListeners;
		}

		/// <summary>
		/// Invoked from Java. It looks up the managed peer for `native__this` and calls its
		/// `RemoveAllListeners`.
		/// </summary>
		static void n_RemoveAllListeners (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RemoveAllListeners ();
		}
#pragma warning restore 0169

		IntPtr id_removeListener_Lcom_twilio_conversations_ConversationsClientListener_;

		/// <summary>
		/// Passes the listener's existing handle to Java `removeListener`. A null listener is sent
		/// as a Java null, and whatever Java does with it decides the outcome.
		/// </summary>
		public unsafe void RemoveListener (global::Twilio.Conversations.IConversationsClientListener listener)
		{
			if (id_removeListener_Lcom_twilio_conversations_ConversationsClientListener_ == IntPtr.Zero)
				id_removeListener_Lcom_twilio_conversations_ConversationsClientListener_ = JNIEnv.GetMethodID (class_ref, "removeListener", "(Lcom/twilio/conversations/ConversationsClientListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_removeListener_Lcom_twilio_conversations_ConversationsClientListener_, __args);
		}
		static Delegate cb_removeListener_Lcom_twilio_conversations_ConversationsClientListener_;
#pragma warning disable 0169
		static Delegate GetRemoveListener_Lcom_twilio_conversations_ConversationsClientListener_Handler ()
		{
			if (cb_removeListener_Lcom_twilio_conversations_ConversationsClientListener_ == null)
				cb_removeListener_Lcom_twilio_conversations_ConversationsClientListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveListener_Lcom_twilio_conversations_ConversationsClientListener_);
			return cb_removeListener_Lcom_twilio_conversations_ConversationsClientListener_;
		}

		/// <summary>
		/// Java-to-managed path. The listener is wrapped without taking ownership and handed to the
		/// managed `RemoveListener`.
		/// </summary>
		static void n_RemoveListener_Lcom_twilio_conversations_ConversationsClientListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IConversationsClientListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.RemoveListener (listener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for Java `shutdown`, signature `()V`.
		/// </summary>
		IntPtr id_shutdown;

		/// <summary>
		/// Forwards to Java `shutdown`. Method IDs cached on this instance are not cleared here.
		/// </summary>
		public void Shutdown ()
		{
			if (id_shutdown == IntPtr.Zero)
				id_shutdown = JNIEnv.GetMethodID (class_ref, "shutdown", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_shutdown);
		}
		static Delegate cb_shutdown;
#pragma warning disable 0169
		static Delegate GetShutdownHandler ()
		{
			if (cb_shutdown == null)
				cb_shutdown = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Shutdown);
			return cb_shutdown;
		}

		/// <summary>
		/// Invoked from Java. It forwards the call to the managed implementation's `Shutdown`.
		/// </summary>
		static void n_Shutdown (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Shutdown ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Mirror of `RegisterFCMToken` that calls Java `unregisterFCMToken` with the same argument
		/// layout and no references to release.
		/// </summary>
		public unsafe void UnregisterFCMToken (global::Twilio.Conversations.IConversationsClient.FCMToken token, global::Twilio.Conversations.IStatusListener listener)
		{
			if (id_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ == IntPtr.Zero)
				id_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID (class_ref, "unregisterFCMToken", "(Lcom/twilio/conversations/ConversationsClient$FCMToken;Lcom/twilio/conversations/StatusListener;)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (token == null ? IntPtr.Zero : ((global::Java.Lang.Object) token).Handle);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_, __args);
		}
		static Delegate cb_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_;
#pragma warning disable 0169
		static Delegate GetUnregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_Handler ()
		{
			if (cb_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ == null)
				cb_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_UnregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_);
			return cb_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_;
		}

		/// <summary>
		/// Java-to-managed path for `unregisterFCMToken`. It wraps the token and listener from
		/// caller-owned handles and calls the managed method.
		/// </summary>
		static void n_UnregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_token, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IConversationsClient.FCMToken token = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.FCMToken> (native_token, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IStatusListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.UnregisterFCMToken (token, listener);
		}
#pragma warning restore 0169

		IntPtr id_unregisterFCMToken_Lcom_twilio_conversations_ConversationsClient_FCMToken_Lcom_twilio_conversations_StatusListener_;
		IntPtr id_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;

		/// <summary>
		/// Sends a new token string and a status listener to Java `updateToken`. The Java string
		/// created for the call is freed once the call returns.
		/// </summary>
		public unsafe void UpdateToken (string token, global::Twilio.Conversations.IStatusListener listener)
		{
			if (id_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == IntPtr.Zero)
				id_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID (class_ref, "updateToken", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V");
			// `NewString` creates a local reference that this method owns. Without the matching
			// `DeleteLocalRef`, repeated calls would keep adding to the JNI local reference table.
			IntPtr native_token = JNIEnv.NewString (token);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_token);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_, __args);
			// Released only after `CallVoidMethod`, because Java reads the string during the call.
			JNIEnv.DeleteLocalRef (native_token);
		}
		static Delegate cb_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
#pragma warning disable 0169
		static Delegate GetUpdateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler ()
		{
			if (cb_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == null)
				cb_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_UpdateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_);
			return cb_updateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
		}

		static void n_UpdateToken_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_token, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the Java string into a managed string without taking ownership of the
			// caller's reference.
			string token = JNIEnv.GetString (native_token, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IStatusListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.UpdateToken (token, listener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Shared JNI metadata for the Java class and this managed type. It backs `JniPeerMembers`,
		/// `ThresholdType` and the class handle used by `Validate`.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient", typeof (IConversationsClientInvoker));

		/// <summary>
		/// Class reference held by `_members`, used only for the instance-of check in `Validate`.
		/// It differs from `class_ref`, which is the class of the specific instance.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Hides the base `GetObject` so callers get an `IConversationsClient` directly. Resolution
		/// goes through `Java.Lang.Object.GetObject` with the caller's ownership choice.
		/// </summary>
		public static new global::Twilio.Conversations.IConversationsClient GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor sees the handle. It throws `InvalidCastException`
		/// naming both classes when the object is not a `ConversationsClient`; for example, a
		/// handle to a plain `java.lang.String` fails here. Otherwise it returns the handle
		/// unchanged.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.twilio.conversations.ConversationsClient"));
			return handle;
		}

		/// <summary>
		/// Releases the global class reference before the base class releases the instance. Zeroing
		/// the field makes a second `Dispose` skip `DeleteGlobalRef` instead of deleting the same
		/// reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

	/// <summary>
	/// The handle is checked by `Validate` before `base` takes it, so an object of the wrong class
	/// never becomes a peer.
	/// </summary>
	public IConversationsClientInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// `GetObjectClass` returns the instance's actual class as a local reference. It is
			// promoted to a global reference so it survives beyond this call, then the local one
			// is released.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_isReachabilityEnabled;
		IntPtr id_isReachabilityEnabled;
#pragma warning disable 0169
		static Delegate GetIsReachabilityEnabledHandler ()
		{
			if (cb_isReachabilityEnabled == null)
				cb_isReachabilityEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsReachabilityEnabled);
			return cb_isReachabilityEnabled;
		}

		/// <summary>
		/// Java-to-managed path for `isReachabilityEnabled`. It returns the managed property value
		/// directly as the JNI boolean.
		/// </summary>
		static bool n_IsReachabilityEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsReachabilityEnabled;
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java `isReachabilityEnabled` (signature `()Z`) on every read. Nothing is cached
		/// except the method ID, so the value always reflects the Java side at that moment.
		/// </summary>
		public bool IsReachabilityEnabled {
			get {
				if (id_isReachabilityEnabled == IntPtr.Zero)
					id_isReachabilityEnabled = JNIEnv.GetMethodID (class_ref, "isReachabilityEnabled", "()Z");
				return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isReachabilityEnabled);
			}
		}

		static Delegate cb_getMyConversations;
		IntPtr id_getMyConversations;
#pragma warning disable 0169
		static Delegate GetGetMyConversationsHandler ()
		{
			if (cb_getMyConversations == null)
				cb_getMyConversations = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMyConversations);
			return cb_getMyConversations;
		}

		/// <summary>
		/// Returns the managed implementation's conversation list to Java as a new local list
		/// reference.
		/// </summary>
		static IntPtr n_GetMyConversations (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Twilio.Conversations.IConversation>.ToLocalJniHandle (__this.MyConversations);
		}
#pragma warning restore 0169

		/// <summary>
		/// Each read calls Java `getMyConversations` and wraps the returned list, taking ownership
		/// of its local reference. Two reads give two separate wrappers.
		/// </summary>
		public global::System.Collections.Generic.IList<global::Twilio.Conversations.IConversation> MyConversations {
			get {
				if (id_getMyConversations == IntPtr.Zero)
					id_getMyConversations = JNIEnv.GetMethodID (class_ref, "getMyConversations", "()Ljava/util/List;");
				return global::Android.Runtime.JavaList<global::Twilio.Conversations.IConversation>.FromJniHandle (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getMyConversations), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getMyIdentity;
		IntPtr id_getMyIdentity;
#pragma warning disable 0169
		static Delegate GetGetMyIdentityHandler ()
		{
			if (cb_getMyIdentity == null)
				cb_getMyIdentity = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMyIdentity);
			return cb_getMyIdentity;
		}

		/// <summary>
		/// `NewString` produces the local reference that JNI hands back to Java as the return
		/// value.
		/// </summary>
		static IntPtr n_GetMyIdentity (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.MyIdentity);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java `getMyIdentity` on each read. It converts the result with `TransferLocalRef`,
		/// so the returned reference is released once the managed string is made.
		/// </summary>
		public string MyIdentity {
			get {
				if (id_getMyIdentity == IntPtr.Zero)
					id_getMyIdentity = JNIEnv.GetMethodID (class_ref, "getMyIdentity", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getMyIdentity), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getMyUser;
		IntPtr id_getMyUser;
#pragma warning disable 0169
		static Delegate GetGetMyUserHandler ()
		{
			if (cb_getMyUser == null)
				cb_getMyUser = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMyUser);
			return cb_getMyUser;
		}

		/// <summary>
		/// Hands the managed `MyUser` object back to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetMyUser (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.MyUser);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java `getMyUser` on every read and wraps the result as `IUser`, taking ownership
		/// of the returned local reference.
		/// </summary>
		public global::Twilio.Conversations.IUser MyUser {
			get {
				if (id_getMyUser == IntPtr.Zero)
					id_getMyUser = JNIEnv.GetMethodID (class_ref, "getMyUser", "()Lcom/twilio/conversations/User;");
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getMyUser), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getProperties;
		IntPtr id_getProperties;
#pragma warning disable 0169
		static Delegate GetGetPropertiesHandler ()
		{
			if (cb_getProperties == null)
				cb_getProperties = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetProperties);
			return cb_getProperties;
		}

		/// <summary>
		/// Java-to-managed path that returns the managed `Properties` object as a local reference.
		/// </summary>
		static IntPtr n_GetProperties (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Properties);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java `getProperties` (returning `ConversationsClient$Properties`) on each read and
		/// wraps it as the nested `IProperties` interface.
		/// </summary>
		public global::Twilio.Conversations.IConversationsClient.IProperties Properties {
			get {
				if (id_getProperties == IntPtr.Zero)
					id_getProperties = JNIEnv.GetMethodID (class_ref, "getProperties", "()Lcom/twilio/conversations/ConversationsClient$Properties;");
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.IProperties> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getProperties), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSubscribedUsers;
		IntPtr id_getSubscribedUsers;
#pragma warning disable 0169
		static Delegate GetGetSubscribedUsersHandler ()
		{
			if (cb_getSubscribedUsers == null)
				cb_getSubscribedUsers = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSubscribedUsers);
			return cb_getSubscribedUsers;
		}

		/// <summary>
		/// Returns the managed subscribed-user list to Java as a new local list reference.
		/// </summary>
		static IntPtr n_GetSubscribedUsers (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Twilio.Conversations.IUser>.ToLocalJniHandle (__this.SubscribedUsers);
		}
#pragma warning restore 0169

		/// <summary>
		/// Each read fetches the Java list again through `getSubscribedUsers` and wraps it, taking
		/// ownership of the returned reference.
		/// </summary>
		public global::System.Collections.Generic.IList<global::Twilio.Conversations.IUser> SubscribedUsers {
			get {
				if (id_getSubscribedUsers == IntPtr.Zero)
					id_getSubscribedUsers = JNIEnv.GetMethodID (class_ref, "getSubscribedUsers", "()Ljava/util/List;");
				return global::Android.Runtime.JavaList<global::Twilio.Conversations.IUser>.FromJniHandle (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getSubscribedUsers), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_addListener_Lcom_twilio_conversations_ConversationsClientListener_;
#pragma warning disable 0169
		static Delegate GetAddListener_Lcom_twilio_conversations_ConversationsClientListener_Handler ()
		{
			if (cb_addListener_Lcom_twilio_conversations_ConversationsClientListener_ == null)
				cb_addListener_Lcom_twilio_conversations_ConversationsClientListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddListener_Lcom_twilio_conversations_ConversationsClientListener_);
			return cb_addListener_Lcom_twilio_conversations_ConversationsClientListener_;
		}

		/// <summary>
		/// Java-to-managed path. The listener is wrapped without taking ownership, then registered
		/// on the managed implementation.
		/// </summary>
		static void n_AddListener_Lcom_twilio_conversations_ConversationsClientListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.IConversationsClientListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClientListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.AddListener (listener);
		}
#pragma warning restore 0169

		IntPtr id_addListener_Lcom_twilio_conversations_ConversationsClientListener_;

		/// <summary>
		/// Passes the listener's existing handle to Java `addListener`. No reference is created
		/// here, so none is released afterwards.
		/// </summary>
		public unsafe void AddListener (global::Twilio.Conversations.IConversationsClientListener listener)
		{
			if (id_addListener_Lcom_twilio_conversations_ConversationsClientListener_ == IntPtr.Zero)
				id_addListener_Lcom_twilio_conversations_ConversationsClientListener_ = JNIEnv.GetMethodID (class_ref, "addListener", "(Lcom/twilio/conversations/ConversationsClientListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addListener_Lcom_twilio_conversations_ConversationsClientListener_, __args);
		}

		static Delegate cb_conversationBuilder;
#pragma warning disable 0169
		static Delegate GetConversationBuilderHandler ()
		{
			if (cb_conversationBuilder == null)
				cb_conversationBuilder = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_ConversationBuilder);
			return cb_conversationBuilder;
		}

		/// <summary>
		/// Java-to-managed path that returns the builder made by the managed implementation as a
		/// local reference.
		/// </summary>
		static IntPtr n_ConversationBuilder (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ConversationBuilder ());
		}
#pragma warning restore 0169

		IntPtr id_conversationBuilder;
		/// <summary>
		/// Calls Java `conversationBuilder` and wraps the returned
		/// `ConversationsClient$ConversationBuilder` as `IConversationBuilder`. The wrapper owns
		/// the returned local reference.
		/// </summary>
		public global::Twilio.Conversations.IConversationsClient.IConversationBuilder ConversationBuilder ()
		{
			if (id_conversationBuilder == IntPtr.Zero)
				id_conversationBuilder = JNIEnv.GetMethodID (class_ref, "conversationBuilder", "()Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;");
			return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.IConversationBuilder> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_conversationBuilder), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
#pragma warning disable 0169
		static Delegate GetCreateConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_Handler ()
		{
			if (cb_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ == null)
				cb_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_CreateConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_);
			return cb_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
		}

		static void n_CreateConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_friendlyName, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string friendlyName = JNIEnv.GetString (native_friendlyName, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.ICallbackListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.CreateConversation (friendlyName, listener);
		}
#pragma warning restore 0169

		IntPtr id_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
		/// <summary>
		/// Forwards the name and callback listener to Java `createConversation`. The method itself
		/// returns nothing; any result is delivered through the listener.
		/// </summary>
		public unsafe void CreateConversation (string friendlyName, global::Twilio.Conversations.ICallbackListener listener)
		{
			if (id_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
				id_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "createConversation", "(Ljava/lang/String;Lcom/twilio/conversations/CallbackListener;)V");
			// Local reference owned by this method. It is freed after the call.
			IntPtr native_friendlyName = JNIEnv.NewString (friendlyName);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_friendlyName);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_createConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_, __args);
			JNIEnv.DeleteLocalRef (native_friendlyName);
		}

		static Delegate cb_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
#pragma warning disable 0169
		static Delegate GetGetAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_Handler ()
		{
			if (cb_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ == null)
				cb_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_GetAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_);
			return cb_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
		}

		static void n_GetAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_identity, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string identity = JNIEnv.GetString (native_identity, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.ICallbackListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.GetAndSubscribeUser (identity, listener);
		}
#pragma warning restore 0169

		IntPtr id_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
		/// <summary>
		/// Sends the identity string and listener to Java `getAndSubscribeUser`. It creates and
		/// then frees one local string reference, and any result arrives through the listener.
		/// </summary>
		public unsafe void GetAndSubscribeUser (string identity, global::Twilio.Conversations.ICallbackListener listener)
		{
			if (id_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
				id_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "getAndSubscribeUser", "(Ljava/lang/String;Lcom/twilio/conversations/CallbackListener;)V");
			IntPtr native_identity = JNIEnv.NewString (identity);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_identity);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_getAndSubscribeUser_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_, __args);
			JNIEnv.DeleteLocalRef (native_identity);
		}

		static Delegate cb_getConnectionState;
#pragma warning disable 0169
		static Delegate GetGetConnectionStateHandler ()
		{
			if (cb_getConnectionState == null)
				cb_getConnectionState = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetConnectionState);
			return cb_getConnectionState;
		}

		/// <summary>
		/// Java-to-managed path that returns the managed connection state as a local reference.
		/// </summary>
		static IntPtr n_GetConnectionState (IntPtr jnienv, IntPtr native__this)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetConnectionState ());
		}
#pragma warning restore 0169

		IntPtr id_getConnectionState;
		/// <summary>
		/// `ConnectionState` comes back from Java as an object reference, not a primitive. It is
		/// resolved with `GetObject`, which takes ownership of the local reference.
		/// </summary>
		public global::Twilio.Conversations.IConversationsClient.ConnectionState GetConnectionState ()
		{
			if (id_getConnectionState == IntPtr.Zero)
				id_getConnectionState = JNIEnv.GetMethodID (class_ref, "getConnectionState", "()Lcom/twilio/conversations/ConversationsClient$ConnectionState;");
			return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getConnectionState), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
#pragma warning disable 0169
		static Delegate GetGetConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_Handler ()
		{
			if (cb_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ == null)
				cb_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_GetConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_);
			return cb_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
		}

		static void n_GetConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_conversationSidOrUniqueName, IntPtr native_listener)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string conversationSidOrUniqueName = JNIEnv.GetString (native_conversationSidOrUniqueName, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.ICallbackListener listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.GetConversation (conversationSidOrUniqueName, listener);
		}
#pragma warning restore 0169

		IntPtr id_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_;
		/// <summary>
		/// Sends the lookup string and listener to Java `getConversation`. The single string
		/// reference it creates is freed after the call.
		/// </summary>
		public unsafe void GetConversation (string conversationSidOrUniqueName, global::Twilio.Conversations.ICallbackListener listener)
		{
			if (id_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
				id_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "getConversation", "(Ljava/lang/String;Lcom/twilio/conversations/CallbackListener;)V");
			IntPtr native_conversationSidOrUniqueName = JNIEnv.NewString (conversationSidOrUniqueName);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_conversationSidOrUniqueName);
			__args [1] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_getConversation_Ljava_lang_String_Lcom_twilio_conversations_CallbackListener_, __args);
			JNIEnv.DeleteLocalRef (native_conversationSidOrUniqueName);
		}

		static Delegate cb_getParticipantsByIdentity_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetParticipantsByIdentity_Ljava_lang_String_Handler ()
		{
			if (cb_getParticipantsByIdentity_Ljava_lang_String_ == null)
				cb_getParticipantsByIdentity_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetParticipantsByIdentity_Ljava_lang_String_);
			return cb_getParticipantsByIdentity_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java identity string, asks the managed implementation for participants and
		/// returns them as a local list reference.
		/// </summary>
		static IntPtr n_GetParticipantsByIdentity_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_identity)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string identity = JNIEnv.GetString (native_identity, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<global::Twilio.Conversations.IParticipant>.ToLocalJniHandle (__this.GetParticipantsByIdentity (identity));
		}
#pragma warning restore 0169

		IntPtr id_getParticipantsByIdentity_Ljava_lang_String_;
		/// <summary>
		/// The only member here that both creates a string argument and returns a list.
		/// </summary>
		public unsafe global::System.Collections.Generic.IList<global::Twilio.Conversations.IParticipant> GetParticipantsByIdentity (string identity)
		{
			if (id_getParticipantsByIdentity_Ljava_lang_String_ == IntPtr.Zero)
				id_getParticipantsByIdentity_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getParticipantsByIdentity", "(Ljava/lang/String;)Ljava/util/List;");
			IntPtr native_identity = JNIEnv.NewString (identity);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_identity);
			// The list result is wrapped with `TransferLocalRef` before the argument string is
			// deleted. The two references are independent, so deleting the string does not affect
			// the returned list.
			global::System.Collections.Generic.IList<global::Twilio.Conversations.IParticipant> __ret = global::Android.Runtime.JavaList<global::Twilio.Conversations.IParticipant>.FromJniHandle (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getParticipantsByIdentity_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_identity);
			return __ret;
		}

		static Delegate cb_handleNotification_Lcom_twilio_conversations_NotificationPayload_;
#pragma warning disable 0169
		static Delegate GetHandleNotification_Lcom_twilio_conversations_NotificationPayload_Handler ()
		{
			if (cb_handleNotification_Lcom_twilio_conversations_NotificationPayload_ == null)
				cb_handleNotification_Lcom_twilio_conversations_NotificationPayload_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_HandleNotification_Lcom_twilio_conversations_NotificationPayload_);
			return cb_handleNotification_Lcom_twilio_conversations_NotificationPayload_;
		}

		/// <summary>
		/// Java-to-managed path. `NotificationPayload` is a class rather than an interface here,
		/// and it is wrapped from the caller's handle without taking ownership.
		/// </summary>
		static void n_HandleNotification_Lcom_twilio_conversations_NotificationPayload_ (IntPtr jnienv, IntPtr native__this, IntPtr native_notification)
		{
			global::Twilio.Conversations.IConversationsClient __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Twilio.Conversations.NotificationPayload notification = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.NotificationPayload> (native_notification, JniHandleOwnership.DoNotTransfer);
			__this.HandleNotification (notification);
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes the payload's existing handle to Java `handleNotification`, sending a Java null
		/// when `notification` is null. It creates no references, so it releases none.
		/// </summary>
		public unsafe void HandleNotification (global::Twilio.Conversations.NotificationPayload notification)
		{
			if (id_handleNotification_Lcom_twilio_conversations_NotificationPayload_ == IntPtr.Zero)
				id_handleNotification_Lcom_twilio_conversations_NotificationPayload_ = JNIEnv.GetMethodID (class_ref, "handleNotification", "(Lcom/twilio/conversations/NotificationPayload;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (notification == null ? IntPtr.Zero : ((global::Java.Lang.Object) notification).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_handleNotification_Lcom_twilio_conversations_NotificationPayload_, __args);
		}
	}

}
