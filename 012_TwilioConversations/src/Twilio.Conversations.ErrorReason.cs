/*
 * Wraps a Java enum of error reasons. Each static property reads one enum constant from its Java
 * static field on every access and wraps it. Description calls an instance getter, while ValueOf
 * and Values call the enum's static valueOf and values methods. As in ErrorInfo, every member is
 * found through the shared _members table by a "name.signature" key. Each returned local reference
 * is handed to its wrapper with TransferLocalRef, so no code here deletes it.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Twilio.Conversations
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorReason']"
	[global::Android.Runtime.Register ("com/twilio/conversations/ErrorReason", DoNotGenerateAcw = true)]
	public sealed partial class ErrorReason : global::Java.Lang.Enum {
		/// <summary>
		/// Reads the Cancelled static field. The descriptor after the dot names the field's type,
		/// ErrorReason, and the lookup fails at run time if it does not match.
		/// </summary>
		[global::Android.Runtime.Register ("Cancelled")]
		public unsafe static global::Twilio.Conversations.ErrorReason Cancelled {
			get {
				const string __id = "Cancelled.Lcom/twilio/conversations/ErrorReason;";
				// GetObjectValue returns a local reference, which GetObject on the next line then
				// owns.
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same static-field read for MediaFetchError, done on every access.
		/// </summary>
		[global::Android.Runtime.Register ("MediaFetchError")]
		public unsafe static global::Twilio.Conversations.ErrorReason MediaFetchError {
			get {
				const string __id = "MediaFetchError.Lcom/twilio/conversations/ErrorReason;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same static-field read for MediaUploadError.
		/// </summary>
		[global::Android.Runtime.Register ("MediaUploadError")]
		public unsafe static global::Twilio.Conversations.ErrorReason MediaUploadError {
			get {
				const string __id = "MediaUploadError.Lcom/twilio/conversations/ErrorReason;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same static-field read for TooManyAttachments.
		/// </summary>
		[global::Android.Runtime.Register ("TooManyAttachments")]
		public unsafe static global::Twilio.Conversations.ErrorReason TooManyAttachments {
			get {
				const string __id = "TooManyAttachments.Lcom/twilio/conversations/ErrorReason;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same static-field read for Unknown.
		/// </summary>
		[global::Android.Runtime.Register ("Unknown")]
		public unsafe static global::Twilio.Conversations.ErrorReason Unknown {
			get {
				const string __id = "Unknown.Lcom/twilio/conversations/ErrorReason;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same static-field read for UnsupportedEmailBodyContentType.
		/// </summary>
		[global::Android.Runtime.Register ("UnsupportedEmailBodyContentType")]
		public unsafe static global::Twilio.Conversations.ErrorReason UnsupportedEmailBodyContentType {
			get {
				const string __id = "UnsupportedEmailBodyContentType.Lcom/twilio/conversations/ErrorReason;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same static-field read for UnsupportedEmailHistoryContentType.
		/// </summary>
		[global::Android.Runtime.Register ("UnsupportedEmailHistoryContentType")]
		public unsafe static global::Twilio.Conversations.ErrorReason UnsupportedEmailHistoryContentType {
			get {
				const string __id = "UnsupportedEmailHistoryContentType.Lcom/twilio/conversations/ErrorReason;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNI class handle for the enum, taken from _members; it hides the base type's class_ref.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Lets the Java.Lang.Enum base resolve members against this enum's own table.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			get { return _members; }
		}

		/// <summary>
		/// Java class reported to the base class, from the same table as ThresholdType.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing enum constant reference. The constants themselves come from the Java
		/// side, so there is no public constructor.
		/// </summary>
		internal ErrorReason (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Table keyed by com/twilio/conversations/ErrorReason; every getter and method in this
		/// type uses it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =new XAPeerMembers ("com/twilio/conversations/ErrorReason", typeof (ErrorReason));

		// Metadata.xml XPath field reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorReason']/field[@name='description']"
		public unsafe string? Description {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
			[global::Android.Runtime.Register ("getDescription", "()Ljava/lang/String;", "")]
			get {
				// Calls getDescription on this constant. The key's ()Ljava/lang/String; means no
				// arguments and a string result.
				const string __id = "getDescription.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
					// Converts the Java string and releases its reference; a null Java string
					// gives null.
					return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorReason']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/twilio/conversations/ErrorReason;", "")]
		public unsafe static global::Twilio.Conversations.ErrorReason ValueOf (string? value)
		{
			// Calls the enum's static valueOf with a constant name and wraps the matching
			// constant. Java enum valueOf throws for a name that matches no constant, rather than
			// returning null.
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/twilio/conversations/ErrorReason;";
			// The name becomes a Java string local reference, freed in the finally block even if
			// valueOf throws.
			var native_value = global::Android.Runtime.JNIEnv.NewString (value);

			try {
				// A single argument slot, holding the name reference.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// GetObject takes ownership of the returned constant's reference.
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorReason> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Releases the name string on every exit path.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/class[@name='ErrorReason']/method[@name='values' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050:RequiresDynamicCode", Justification = "The exception will be thrown only in cases when the constracting code is used despite the given precaution.")]
		[global::Android.Runtime.Register ("values", "()[Lcom/twilio/conversations/ErrorReason;", "")]
		public unsafe static global::Twilio.Conversations.ErrorReason[] Values ()
		{
			// Calls the static values method, which returns a Java array of the constants.
			const string __id = "values.()[Lcom/twilio/conversations/ErrorReason;";
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetArray copies the Java array into a new managed ErrorReason array and releases
				// the array reference, since TransferLocalRef is passed.
				return (global::Twilio.Conversations.ErrorReason[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Twilio.Conversations.ErrorReason));
			} finally {
			}
		}
	}
}
