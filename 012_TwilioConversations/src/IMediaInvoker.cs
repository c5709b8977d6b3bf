/*
 * Wraps a Java media object so managed code can use it through IMedia, and routes Java calls on
 * managed IMedia peers back into managed code. Managed property reads and GetTemporaryContentUrl
 * look up a Java method ID on first use, cache it per instance and call it through JNI on Handle,
 * then convert the result. In the other direction, each static n_ method resolves the raw this
 * handle to its managed IMedia peer, reads the member and converts the value to a JNI result. The
 * matching Get…Handler builds that delegate once. The constructor validates the handle and pins
 * the object's class with a global reference, which Dispose releases.
 */
using System;
using Android.Runtime;

namespace Twilio.Conversations
{
    [global::Android.Runtime.Register ("com/twilio/conversations/Media", DoNotGenerateAcw=true)]
	internal class IMediaInvoker : global::Java.Lang.Object, global::Twilio.Conversations.IMedia
	{
		/// <summary>
		/// Holds the concrete runtime class of the wrapped object and is used for every GetMethodID
		/// lookup. It is kept as a global reference so it stays valid for the wrapper's lifetime.
		/// </summary>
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

		public static IMedia GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IMedia> (handle, transfer);
		}

		/// <summary>
		/// Runs as the base-constructor argument, so an incompatible handle throws
		/// InvalidCastException before the wrapper takes ownership of it. The message names the
		/// handle's actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.twilio.conversations.Media"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference only when it is set and then zeroes it, so a second
		/// Dispose does not delete it twice. The base class releases Handle afterwards.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IMediaInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference. It is promoted to a global one and the
			// local is deleted at once, so it does not stay in the JNI local reference table.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The delegate is built on the first request, cached in a static field and reused
		/// afterwards. Its delegate type matches the (env, this) to object-reference signature of
		/// n_GetCategory.
		/// </summary>
		static Delegate cb_getCategory;
		static Delegate GetGetCategoryHandler ()
		{
			if (cb_getCategory == null)
				cb_getCategory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCategory);
			return cb_getCategory;
		}

		static IntPtr n_GetCategory (IntPtr jnienv, IntPtr native__this)
		{
			// Uses DoNotTransfer because the this reference belongs to the Java caller.
			// ToLocalJniHandle produces a new local reference, which the caller receives as the
			// result.
			IMedia __this = global::Java.Lang.Object.GetObject<IMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Category);
		}

		IntPtr id_getCategory;
		public global::Twilio.Conversations.MediaCategory Category {
			get {
				// Method IDs are cached per instance in id_ fields and looked up against class_ref
				// on first access. TransferLocalRef gives the returned local reference to the
				// wrapper so it is released with it.
				if (id_getCategory == IntPtr.Zero)
					id_getCategory = JNIEnv.GetMethodID (class_ref, "getCategory", "()Lcom/twilio/conversations/MediaCategory;");
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.MediaCategory> (JNIEnv.CallObjectMethod  (Handle, id_getCategory), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getContentType;
		static Delegate GetGetContentTypeHandler ()
		{
			if (cb_getContentType == null)
				cb_getContentType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetContentType);
			return cb_getContentType;
		}

		static IntPtr n_GetContentType (IntPtr jnienv, IntPtr native__this)
		{
			IMedia __this = global::Java.Lang.Object.GetObject<IMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ContentType);
		}

		IntPtr id_getContentType;
		public string ContentType {
			get {
				if (id_getContentType == IntPtr.Zero)
					id_getContentType = JNIEnv.GetMethodID (class_ref, "getContentType", "()Ljava/lang/String;");
				// GetString copies the Java string and, with TransferLocalRef, frees the local
				// reference after copying.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getContentType), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getFilename;
		static Delegate GetGetFilenameHandler ()
		{
			if (cb_getFilename == null)
				cb_getFilename = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFilename);
			return cb_getFilename;
		}

		static IntPtr n_GetFilename (IntPtr jnienv, IntPtr native__this)
		{
			IMedia __this = global::Java.Lang.Object.GetObject<IMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Filename);
		}

		IntPtr id_getFilename;
		public string Filename {
			get {
				if (id_getFilename == IntPtr.Zero)
					id_getFilename = JNIEnv.GetMethodID (class_ref, "getFilename", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getFilename), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSid;
		static Delegate GetGetSidHandler ()
		{
			if (cb_getSid == null)
				cb_getSid = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSid);
			return cb_getSid;
		}

		static IntPtr n_GetSid (IntPtr jnienv, IntPtr native__this)
		{
			IMedia __this = global::Java.Lang.Object.GetObject<IMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Sid);
		}

		IntPtr id_getSid;
		public string Sid {
			get {
				if (id_getSid == IntPtr.Zero)
					id_getSid = JNIEnv.GetMethodID (class_ref, "getSid", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getSid), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getSize;
		static Delegate GetGetSizeHandler ()
		{
			if (cb_getSize == null)
				cb_getSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetSize);
			return cb_getSize;
		}

		static long n_GetSize (IntPtr jnienv, IntPtr native__this)
		{
			IMedia __this = global::Java.Lang.Object.GetObject<IMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Size;
		}

		IntPtr id_getSize;
		public long Size {
			get {
				if (id_getSize == IntPtr.Zero)
					id_getSize = JNIEnv.GetMethodID (class_ref, "getSize", "()J");
				// The ()J descriptor declares a Java long, which comes back as a primitive from
				// CallLongMethod with no reference to convert or release.
				return JNIEnv.CallLongMethod  (Handle, id_getSize);
			}
		}

		static Delegate cb_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_;
		static Delegate GetGetTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_Handler ()
		{
			if (cb_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_ == null)
				cb_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_);
			return cb_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_;
		}

		static IntPtr n_GetTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			IMedia __this = global::Java.Lang.Object.GetObject<IMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the listener handle without taking ownership, and returns the cancellation
			// token to Java as a new local reference.
			ICallbackListener listener = global::Java.Lang.Object.GetObject<ICallbackListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetTemporaryContentUrl (listener));
		}

		IntPtr id_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_;
		public unsafe global::Twilio.Conversations.ICancellationToken GetTemporaryContentUrl (global::Twilio.Conversations.ICallbackListener listener)
		{
			if (id_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
				id_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "getTemporaryContentUrl", "(Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;");
			JValue* __args = stackalloc JValue [1];
			// A null listener is passed as a zero handle, which JNI treats as Java null. A
			// non-null listener must derive from Java.Lang.Object, or the cast throws
			// InvalidCastException.
			__args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICancellationToken> (JNIEnv.CallObjectMethod  (Handle, id_getTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Holds the member lookup keyed by the Java class name and this invoker type. The new
		/// modifier hides the base member so that JniPeerMembers and java_class_ref use this class.
		/// </summary>
		private static new readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/Media", typeof (IMediaInvoker));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	}
}
