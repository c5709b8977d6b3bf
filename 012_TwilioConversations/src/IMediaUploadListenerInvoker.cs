/*
 * Wraps a Java upload-listener object as IMediaUploadListener and forwards calls in both
 * directions. Managed calls to OnCompleted, OnFailed, OnProgress and OnStarted cache a Java method
 * ID on first use, place arguments in JValue slots and invoke the Java method on Handle. Java
 * calls arrive at the static n_ methods, which resolve the managed peer for the this handle,
 * convert the arguments and call the managed listener. Each Get…Handler builds its delegate once.
 * Construction, validation and Dispose manage the class reference the same way IMediaInvoker does.
 */
using System;
using Android.Runtime;

namespace Twilio.Conversations
{
    [global::Android.Runtime.Register ("com/twilio/conversations/MediaUploadListener", DoNotGenerateAcw=true)]
	internal class IMediaUploadListenerInvoker : global::Java.Lang.Object, global::Twilio.Conversations.IMediaUploadListener
	{
		IntPtr class_ref;

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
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

		public static IMediaUploadListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IMediaUploadListener> (handle, transfer);
		}

		/// <summary>
		/// Throws InvalidCastException naming the handle's Java class when the handle is not a
		/// MediaUploadListener. It runs before the base constructor takes the handle.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.twilio.conversations.MediaUploadListener"));
			return handle;
		}

		/// <summary>
		/// Zeroes class_ref after deleting it, so repeated Dispose calls delete the global
		/// reference only once.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IMediaUploadListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_onCompleted_Ljava_lang_String_;
		static Delegate GetOnCompleted_Ljava_lang_String_Handler ()
		{
			if (cb_onCompleted_Ljava_lang_String_ == null)
				cb_onCompleted_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnCompleted_Ljava_lang_String_);
			return cb_onCompleted_Ljava_lang_String_;
		}

		static void n_OnCompleted_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_mediaSid)
		{
			IMediaUploadListener __this = global::Java.Lang.Object.GetObject<IMediaUploadListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java owns the string argument, so GetString copies it with DoNotTransfer and leaves
			// that reference for Java to release.
			string mediaSid = JNIEnv.GetString (native_mediaSid, JniHandleOwnership.DoNotTransfer);
			__this.OnCompleted (mediaSid);
		}

		IntPtr id_onCompleted_Ljava_lang_String_;
		public unsafe void OnCompleted (string mediaSid)
		{
			if (id_onCompleted_Ljava_lang_String_ == IntPtr.Zero)
				id_onCompleted_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onCompleted", "(Ljava/lang/String;)V");
			// NewString creates a local reference that must live through CallVoidMethod, so it is
			// deleted only after the call. Deleting it earlier would pass Java a dead reference,
			// and skipping the delete would let local references pile up over repeated calls.
			IntPtr native_mediaSid = JNIEnv.NewString (mediaSid);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_mediaSid);
			JNIEnv.CallVoidMethod (  Handle, id_onCompleted_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_mediaSid);
		}

		static Delegate cb_onFailed_Lcom_twilio_conversations_ErrorInfo_;
		static Delegate GetOnFailed_Lcom_twilio_conversations_ErrorInfo_Handler ()
		{
			if (cb_onFailed_Lcom_twilio_conversations_ErrorInfo_ == null)
				cb_onFailed_Lcom_twilio_conversations_ErrorInfo_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFailed_Lcom_twilio_conversations_ErrorInfo_);
			return cb_onFailed_Lcom_twilio_conversations_ErrorInfo_;
		}

		static void n_OnFailed_Lcom_twilio_conversations_ErrorInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_errorInfo)
		{
			IMediaUploadListener __this = global::Java.Lang.Object.GetObject<IMediaUploadListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ErrorInfo is wrapped without taking ownership, because the reference belongs to the
			// Java call frame.
			global::Twilio.Conversations.ErrorInfo errorInfo = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorInfo> (native_errorInfo, JniHandleOwnership.DoNotTransfer);
			__this.OnFailed (errorInfo);
		}

		IntPtr id_onFailed_Lcom_twilio_conversations_ErrorInfo_;
		public unsafe void OnFailed (global::Twilio.Conversations.ErrorInfo errorInfo)
		{
			if (id_onFailed_Lcom_twilio_conversations_ErrorInfo_ == IntPtr.Zero)
				id_onFailed_Lcom_twilio_conversations_ErrorInfo_ = JNIEnv.GetMethodID (class_ref, "onFailed", "(Lcom/twilio/conversations/ErrorInfo;)V");
			JValue* __args = stackalloc JValue [1];
			// Passes the existing handle of errorInfo, or zero for null. No new reference is
			// created, so unlike OnCompleted there is nothing to delete afterwards.
			__args [0] = new JValue (errorInfo == null ? IntPtr.Zero : ((global::Java.Lang.Object) errorInfo).Handle);
			JNIEnv.CallVoidMethod (  Handle, id_onFailed_Lcom_twilio_conversations_ErrorInfo_, __args);
		}

		static Delegate cb_onProgress_J;
		static Delegate GetOnProgress_JHandler ()
		{
			if (cb_onProgress_J == null)
				cb_onProgress_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_OnProgress_J);
			return cb_onProgress_J;
		}

		static void n_OnProgress_J (IntPtr jnienv, IntPtr native__this, long bytesSent)
		{
			IMediaUploadListener __this = global::Java.Lang.Object.GetObject<IMediaUploadListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnProgress (bytesSent);
		}

		IntPtr id_onProgress_J;
		public unsafe void OnProgress (long bytesSent)
		{
			if (id_onProgress_J == IntPtr.Zero)
				id_onProgress_J = JNIEnv.GetMethodID (class_ref, "onProgress", "(J)V");
			JValue* __args = stackalloc JValue [1];
			// bytesSent goes into the JValue as a Java long, matching the (J)V descriptor, and
			// primitives need no reference cleanup.
			__args [0] = new JValue (bytesSent);
			JNIEnv.CallVoidMethod (  Handle, id_onProgress_J, __args);
		}

		static Delegate cb_onStarted;
		static Delegate GetOnStartedHandler ()
		{
			if (cb_onStarted == null)
				cb_onStarted = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnStarted);
			return cb_onStarted;
		}

		static void n_OnStarted (IntPtr jnienv, IntPtr native__this)
		{
			IMediaUploadListener __this = global::Java.Lang.Object.GetObject<IMediaUploadListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnStarted ();
		}

		IntPtr id_onStarted;
		public void OnStarted ()
		{
			if (id_onStarted == IntPtr.Zero)
				id_onStarted = JNIEnv.GetMethodID (class_ref, "onStarted", "()V");
			// onStarted takes no arguments, so the call passes no JValue array.
			JNIEnv.CallVoidMethod (  Handle, id_onStarted);
		}

		/// <summary>
		/// Keyed by the listener's Java class name. Both java_class_ref and JniPeerMembers read
		/// from it.
		/// </summary>
		private static new readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/MediaUploadListener", typeof (IMediaUploadListenerInvoker));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	}

	/// <summary>
	/// Holds a media SID string that is set once in the constructor and read-only afterwards, and
	/// null passes through unchecked.
	/// </summary>
	public class CompletedEventArgs : EventArgs
	{
		private string mediaSid;

		public CompletedEventArgs(string mediaSid) {
			this.mediaSid = mediaSid;
		}

		public string MediaSid
		{
			get { return mediaSid; }
		}
	}
}
