/*
 * Wraps a Java error object so managed code can create and read it. Constructors build the Java
 * instance through JNI, and every property or method forwards to a Java method on that instance or
 * on its class, then turns the result back into a managed value or wrapper. Each call goes through
 * the shared static _members table, which finds Java members by "name.signature" keys. The
 * four-argument constructor, Copy and Component1 through Component4 share one shape: ErrorReason,
 * int, int, String. The named integer constants can be read two ways: as static getters on
 * ErrorInfo, or as instance getters on the nested CompanionStatic object that Companion returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Twilio.Conversations
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']"
	[global::Android.Runtime.Register("com/twilio/conversations/ErrorInfo", DoNotGenerateAcw = true)]
	public sealed partial class ErrorInfo : global::Java.Lang.Object
	{
		/// <summary>
		/// Reads the Java static field Companion on every access and wraps the reference it
		/// returns. This getter keeps no copy, so each read is a new JNI round trip.
		/// </summary>
		[global::Android.Runtime.Register ("Companion")]
		public unsafe static global::Twilio.Conversations.ErrorInfo.CompanionStatic Companion {
			get {
				// The key is the field name, a dot, then the field's JNI type descriptor (here the
				// nested class ErrorInfo$Companion). JniPeerMembers matches both halves, so a
				// wrong name or descriptor still compiles but fails at run time.
				const string __id = "Companion.Lcom/twilio/conversations/ErrorInfo$Companion;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				// TransferLocalRef gives the local reference from GetObjectValue to the wrapper,
				// so this code must not delete it as well.
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorInfo.CompanionStatic> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// These suppressions only silence trimming and AOT analyzer warnings about the
		/// reflection-based JNI type lookup. They change no behaviour, and the same pair repeats on
		/// the other JNI-backed members.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		internal static new IntPtr class_ref {
			get {
				// Returns the JNI class reference that _members resolved for
				// com/twilio/conversations/ErrorInfo. The new modifier hides the base type's
				// class_ref, so code in this assembly gets this class's handle.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the shared _members table to the Java.Lang.Object base, so operations the base
		/// class performs resolve members against this Java class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType (below) report this binding's Java class and managed
		/// type to the base class. Both are read from _members, so they always describe the same
		/// class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed counterpart of ThresholdClass, taken from the same table.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java reference that already exists, for example the one Copy gets back, and
		/// creates no Java object. transfer tells the base class whether the new wrapper takes
		/// ownership of that reference.
		/// </summary>
		internal ErrorInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// One table for this Java class, built from its JNI name and the managed type. Every
		/// constructor, getter and method below looks up its Java member here by key, so the class
		/// name must match the Java class exactly or every call fails at run time.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =new XAPeerMembers ("com/twilio/conversations/ErrorInfo", typeof (ErrorInfo));

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/constructor[@name='ErrorInfo' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe ErrorInfo () : base
			(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base constructor leaves the handle at zero. If a handle is already set by this
			// point, the peer is already bound to a Java instance, so the constructor returns
			// instead of creating a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference o;
				// Starts creating the Java object through its no-argument constructor, whose JNI
				// signature ()V means no parameters and a void return. Passing this object's
				// runtime type lets the call decide what to instantiate, and because the class is
				// sealed that type is always ErrorInfo.
				o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				// Binds the new reference to this wrapper before FinishCreateInstance runs,
				// because that step works on this object's handle. TransferLocalRef makes the
				// wrapper the owner of the reference.
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				// Completes construction. The signature string must be identical to the one given
				// to StartCreateInstance.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/constructor[@name='ErrorInfo' and count(parameter)=4 and parameter[1][@type='com.twilio.conversations.ErrorReason'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register (".ctor", "(Lcom/twilio/conversations/ErrorReason;IILjava/lang/String;)V", "")]
		public unsafe ErrorInfo (global::Twilio.Conversations.ErrorReason? reason, int status, int code, string? message) : base
			(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the parameterless constructor. A peer that is already bound
			// also skips the string conversion and argument packing below.
			if (Handle != IntPtr.Zero)
				return;

			// Turns the managed message into a Java string local reference. This happens before
			// the try so that the finally block can always release it after the constructor call.
			global::System.IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				// The stack buffer holds the arguments in signature order: ErrorReason, int, int,
				// String. For example, new ErrorInfo(r, 7, 9, "x") puts 7 in slot 1 and 9 in slot
				// 2. Status and code are both int, so swapping them compiles without warning and
				// stores each value in the other Java parameter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				// A null reason is sent as a null Java reference (IntPtr.Zero) and is never
				// dereferenced. Any other reason is cast to Java.Lang.Object to reach its JNI
				// handle.
				__args [0] = new JniArgumentValue (reason == null ? IntPtr.Zero : ((global::Java.Lang.Object) reason).Handle);
				__args [1] = new JniArgumentValue (status);
				__args [2] = new JniArgumentValue (code);
				__args [3] = new JniArgumentValue (native_message);
				// The descriptor lists the four parameter types in order (an object type, I, I,
				// then String) with V for the constructor's void return. It picks this overload
				// among the Java constructors, and the same string must appear again in
				// FinishCreateInstance.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/twilio/conversations/ErrorReason;IILjava/lang/String;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/twilio/conversations/ErrorReason;IILjava/lang/String;)V", this, __args);
			} finally {
				// Frees the message's local reference whether construction succeeded or threw. JNI
				// local references pile up within a native frame until it returns, so skipping
				// this would leave one behind per call.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
				// Keeps the reason wrapper reachable until the Java call has used its handle.
				// Without it, the garbage collector could finalize the wrapper while the raw
				// pointer in __args is still in use.
				global::System.GC.KeepAlive (reason);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/constructor[@name='ErrorInfo' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register (".ctor", "(IILjava/lang/String;)V", "")]
		public unsafe ErrorInfo (int errorStatus, int errorCode, string errorMessage) : base
			(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Three-argument form with no reason. The early return works as in the other
			// constructors.
			if (Handle != IntPtr.Zero)
				return;

			// errorMessage is not declared nullable here, unlike message in the four-argument
			// form. It becomes a Java local reference that the finally block releases.
			global::System.IntPtr native_errorMessage = global::Android.Runtime.JNIEnv.NewString (errorMessage);
			try {
				// Three slots in the order set by (IILjava/lang/String;)V: errorStatus, then
				// errorCode, then the message reference. The two ints share a type, so only their
				// position tells them apart.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (errorStatus);
				__args [1] = new JniArgumentValue (errorCode);
				__args [2] = new JniArgumentValue (native_errorMessage);
				// The same create, bind and finish steps as the other constructors, with this
				// overload's signature used in both calls.
				var __r = _members.InstanceMethods.StartCreateInstance ("(IILjava/lang/String;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(IILjava/lang/String;)V", this, __args);
			} finally {
				// Only the string reference needs releasing. No managed wrapper's handle is passed
				// here, so no GC.KeepAlive is needed.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorMessage);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/constructor[@name='ErrorInfo' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register (".ctor", "(ILjava/lang/String;)V", "")]
		public unsafe ErrorInfo (int errorCode, string errorMessage) : base
			(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Two-argument form that carries only a code and a message. No status or reason is
			// passed from here.
			if (Handle != IntPtr.Zero)
				return;

			// The message becomes a Java local reference before the try, so the finally can free
			// it.
			global::System.IntPtr native_errorMessage = global::Android.Runtime.JNIEnv.NewString (errorMessage);
			try {
				// Two slots in the order set by (ILjava/lang/String;)V: errorCode first, then the
				// message reference.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (errorCode);
				__args [1] = new JniArgumentValue (native_errorMessage);
				// The same create, bind and finish order as the other constructors. Only the
				// signature and the argument count differ.
				var __r = _members.InstanceMethods.StartCreateInstance ("(ILjava/lang/String;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(ILjava/lang/String;)V", this, __args);
			} finally {
				// Releases the message reference whether or not the Java constructor threw.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorMessage);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='CANNOT_GET_MESSAGE_BY_INDEX']"
		public static unsafe int CANNOT_GET_MESSAGE_BY_INDEX {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getCANNOT_GET_MESSAGE_BY_INDEX", "()I", "")]
			get {
				const string __id = "getCANNOT_GET_MESSAGE_BY_INDEX.()I";
				try {
					// StaticMethods calls the method on the class itself, so no ErrorInfo instance
					// is needed. The int comes back directly, with no reference to release.
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='CLIENT_ERROR']"
		public static unsafe int CLIENT_ERROR {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getCLIENT_ERROR", "()I", "")]
			get {
				// Same static-getter pattern. Only the key decides which Java method runs, so the
				// getter name in the key must stay in step with the Register attribute.
				const string __id = "getCLIENT_ERROR.()I";
				try {
					// A static int call with no arguments, so the null argument pointer is correct
					// here.
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='CONVERSATION_NOT_FOUND']"
		public static unsafe int CONVERSATION_NOT_FOUND {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getCONVERSATION_NOT_FOUND", "()I", "")]
			get {
				// Same static-getter pattern for CONVERSATION_NOT_FOUND, read from Java on every
				// access.
				const string __id = "getCONVERSATION_NOT_FOUND.()I";
				try {
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='CONVERSATION_NOT_SYNCHRONIZED']"
		public static unsafe int CONVERSATION_NOT_SYNCHRONIZED {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getCONVERSATION_NOT_SYNCHRONIZED", "()I", "")]
			get {
				// Same static-getter pattern for CONVERSATION_NOT_SYNCHRONIZED.
				const string __id = "getCONVERSATION_NOT_SYNCHRONIZED.()I";
				try {
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='code']"
		public unsafe int Code {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getCode", "()I", "")]
			get {
				// Instance getter that calls getCode on this object's Java instance. The
				// nonvirtual call targets ErrorInfo's own getCode rather than looking up an
				// override at run time.
				const string __id = "getCode.()I";
				try {
					// Needs a live Java instance behind this wrapper, because the call is made on
					// this handle. The int result needs no cleanup.
					var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='MEDIA_UPLOAD_ERROR']"
		public static unsafe int MEDIA_UPLOAD_ERROR {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getMEDIA_UPLOAD_ERROR", "()I", "")]
			get {
				// Static getter for MEDIA_UPLOAD_ERROR, read from the class on every access.
				const string __id = "getMEDIA_UPLOAD_ERROR.()I";
				try {
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='MISMATCHING_TOKEN_UPDATE']"
		public static unsafe int MISMATCHING_TOKEN_UPDATE {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getMISMATCHING_TOKEN_UPDATE", "()I", "")]
			get {
				// Static getter for MISMATCHING_TOKEN_UPDATE, same pattern.
				const string __id = "getMISMATCHING_TOKEN_UPDATE.()I";
				try {
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='message']"
		public unsafe string? Message {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getMessage", "()Ljava/lang/String;", "")]
			get {
				// Calls getMessage and turns the returned java.lang.String into a managed string.
				// The nullable return type allows for a null Java result.
				const string __id = "getMessage.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
					// GetString with TransferLocalRef reads the characters and releases the local
					// reference, so no separate DeleteLocalRef is needed.
					return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='reason']"
		public unsafe global::Twilio.Conversations.ErrorReason? Reason {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getReason", "()Lcom/twilio/conversations/ErrorReason;", "")]
			get {
				// Calls getReason and wraps the enum constant it returns. The result may be null,
				// since the constructors and Copy accept a null reason.
				const string __id = "getReason.()Lcom/twilio/conversations/ErrorReason;";
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
					// GetObject takes ownership of the returned local reference. Each read of
					// Reason makes its own JNI call.
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='status']"
		public unsafe int Status {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getStatus", "()I", "")]
			get {
				// Calls getStatus on the Java instance on every access; like Code, the int is not
				// stored on the managed side.
				const string __id = "getStatus.()I";
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='TOO_MANY_ATTACHMENTS']"
		public static unsafe int TOO_MANY_ATTACHMENTS {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getTOO_MANY_ATTACHMENTS", "()I", "")]
			get {
				// Static getter for TOO_MANY_ATTACHMENTS, same pattern as the other constants.
				const string __id = "getTOO_MANY_ATTACHMENTS.()I";
				try {
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='UNSUPPORTED_EMAIL_BODY_CONTENT_TYPE']"
		public static unsafe int UNSUPPORTED_EMAIL_BODY_CONTENT_TYPE {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getUNSUPPORTED_EMAIL_BODY_CONTENT_TYPE", "()I", "")]
			get {
				// Static getter for UNSUPPORTED_EMAIL_BODY_CONTENT_TYPE, read fresh each time.
				const string __id = "getUNSUPPORTED_EMAIL_BODY_CONTENT_TYPE.()I";
				try {
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/field[@name='UNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE']"
		public static unsafe int UNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getUNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE", "()I", "")]
			get {
				// Static getter for UNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE, read fresh each time.
				const string __id = "getUNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE.()I";
				try {
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/method[@name='component1' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register ("component1", "()Lcom/twilio/conversations/ErrorReason;", "")]
		public unsafe global::Twilio.Conversations.ErrorReason? Component1 ()
		{
			// Returns the first component by calling component1. The return types of Component1
			// through Component4 follow the ErrorReason, int, int, String order of Copy's
			// parameters.
			const string __id = "component1.()Lcom/twilio/conversations/ErrorReason;";
			try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				// Wraps the returned reference as an ErrorReason and takes ownership of it; a null
				// Java result gives null.
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/method[@name='component2' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register ("component2", "()I", "")]
		public unsafe int Component2 ()
		{
			// Second component, an int. Component2 and Component3 share a type, so only the method
			// number tells them apart.
			const string __id = "component2.()I";
			try {
				// A nonvirtual int call on this instance with no arguments.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/method[@name='component3' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register ("component3", "()I", "")]
		public unsafe int Component3 ()
		{
			// Third component, also an int, read the same way as Component2.
			const string __id = "component3.()I";
			try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/method[@name='component4' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register ("component4", "()Ljava/lang/String;", "")]
		public unsafe string? Component4 ()
		{
			// Fourth component, a string; the next lines read it and release its reference through
			// GetString.
			const string __id = "component4.()Ljava/lang/String;";
			try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets GetString release the returned reference after converting
				// it.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/method[@name='copy' and count(parameter)=4 and parameter[1][@type='com.twilio.conversations.ErrorReason'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register ("copy", "(Lcom/twilio/conversations/ErrorReason;IILjava/lang/String;)Lcom/twilio/conversations/ErrorInfo;", "")]
		public unsafe global::Twilio.Conversations.ErrorInfo Copy (global::Twilio.Conversations.ErrorReason? reason, int status, int code, string? message)
		{
			// Calls the Java copy method with all four values and wraps the ErrorInfo it returns.
			// Every argument is passed explicitly, since this method has no optional parameters.
			const string __id = "copy.(Lcom/twilio/conversations/ErrorReason;IILjava/lang/String;)Lcom/twilio/conversations/ErrorInfo;";
			// The message becomes a Java local reference before the try, so the finally can free
			// it even if copy throws.
			global::System.IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				// Same four-slot layout and order as the four-argument constructor.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				// A null reason maps to a null Java reference, as in the four-argument
				// constructor.
				__args [0] = new JniArgumentValue (reason == null ? IntPtr.Zero : ((global::Java.Lang.Object) reason).Handle);
				__args [1] = new JniArgumentValue (status);
				__args [2] = new JniArgumentValue (code);
				__args [3] = new JniArgumentValue (native_message);
				// Invoked nonvirtually on this instance, using the signature in the key, which
				// includes the ErrorInfo return type.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
				// GetObject takes ownership of the returned local reference and gives back an
				// ErrorInfo wrapper for it.
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorInfo> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Releases the message reference on every exit path.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
				// Keeps reason reachable until copy has used its handle.
				global::System.GC.KeepAlive (reason);
			}
		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo.Companion']"
		[global::Android.Runtime.Register ("com/twilio/conversations/ErrorInfo$Companion", DoNotGenerateAcw=true)]
		public sealed partial class CompanionStatic : global::Java.Lang.Object {
			/// <summary>
			/// CompanionStatic wraps the Java ErrorInfo$Companion object and offers the same named
			/// constants as instance getters. Get it through ErrorInfo.Companion, because its only
			/// constructor is internal and only wraps an existing reference. Its class_ref resolves
			/// the nested Java class, not ErrorInfo.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points base-class operations at the companion's own member table.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				get { return _members; }
			}

			/// <summary>
			/// Comes from the companion's _members, separate from the outer class's threshold
			/// values.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Managed type recorded in the companion's table.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing companion reference, such as the one the Companion getter reads,
			/// and creates no Java object.
			/// </summary>
			internal CompanionStatic (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			/// <summary>
			/// A separate table keyed by the nested class name ErrorInfo$Companion. The $ is how
			/// JNI names a nested class, so a dotted name would not resolve.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members =new XAPeerMembers ("com/twilio/conversations/ErrorInfo$Companion", typeof (CompanionStatic));

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='CANNOT_GET_MESSAGE_BY_INDEX']"
			public unsafe int CANNOT_GET_MESSAGE_BY_INDEX {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getCANNOT_GET_MESSAGE_BY_INDEX", "()I", "")]
				get {
					// Uses the same getter name as the outer static property, but calls it on this
					// companion instance, so it needs a CompanionStatic obtained from Companion.
					const string __id = "getCANNOT_GET_MESSAGE_BY_INDEX.()I";
					try {
						// A nonvirtual int call on the companion object, with nothing to release.
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='CLIENT_ERROR']"
			public unsafe int CLIENT_ERROR {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getCLIENT_ERROR", "()I", "")]
				get {
					const string __id = "getCLIENT_ERROR.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='CONVERSATION_NOT_FOUND']"
			public unsafe int CONVERSATION_NOT_FOUND {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getCONVERSATION_NOT_FOUND", "()I", "")]
				get {
					// Companion instance getter for CONVERSATION_NOT_FOUND, same pattern.
					const string __id = "getCONVERSATION_NOT_FOUND.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='CONVERSATION_NOT_SYNCHRONIZED']"
			public unsafe int CONVERSATION_NOT_SYNCHRONIZED {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getCONVERSATION_NOT_SYNCHRONIZED", "()I", "")]
				get {
					// Companion instance getter for CONVERSATION_NOT_SYNCHRONIZED, same pattern.
					const string __id = "getCONVERSATION_NOT_SYNCHRONIZED.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='MEDIA_UPLOAD_ERROR']"
			public unsafe int MEDIA_UPLOAD_ERROR {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getMEDIA_UPLOAD_ERROR", "()I", "")]
				get {
					// Companion instance getter for MEDIA_UPLOAD_ERROR, same pattern.
					const string __id = "getMEDIA_UPLOAD_ERROR.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='MISMATCHING_TOKEN_UPDATE']"
			public unsafe int MISMATCHING_TOKEN_UPDATE {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getMISMATCHING_TOKEN_UPDATE", "()I", "")]
				get {
					// Companion instance getter for MISMATCHING_TOKEN_UPDATE, same pattern.
					const string __id = "getMISMATCHING_TOKEN_UPDATE.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='TOO_MANY_ATTACHMENTS']"
			public unsafe int TOO_MANY_ATTACHMENTS {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getTOO_MANY_ATTACHMENTS", "()I", "")]
				get {
					// Companion instance getter for TOO_MANY_ATTACHMENTS, same pattern.
					const string __id = "getTOO_MANY_ATTACHMENTS.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='UNSUPPORTED_EMAIL_BODY_CONTENT_TYPE']"
			public unsafe int UNSUPPORTED_EMAIL_BODY_CONTENT_TYPE {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getUNSUPPORTED_EMAIL_BODY_CONTENT_TYPE", "()I", "")]
				get {
					// Companion instance getter for UNSUPPORTED_EMAIL_BODY_CONTENT_TYPE, same
					// pattern.
					const string __id = "getUNSUPPORTED_EMAIL_BODY_CONTENT_TYPE.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorInfo']/class[@name='Companion']/field[@name='UNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE']"
			public unsafe int UNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE {
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
				[global::Android.Runtime.Register ("getUNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE", "()I", "")]
				get {
					// Companion instance getter for UNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE, the
					// last constant, same pattern.
					const string __id = "getUNSUPPORTED_EMAIL_HISTORY_CONTENT_TYPE.()I";
					try {
						var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

		} /* class CompanionStatic */

	}
}
