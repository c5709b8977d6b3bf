/*
 * Exposes a Twilio Conversations user, held as a Java object, to C# over JNI. Each abstract member
 * is mapped by its Register attribute to a Java method of com/twilio/conversations/User and served
 * through the invoker type named there. The two setters report completion through a status
 * listener, and SetAttributesAsync and SetFriendlyNameAsync wrap them in an AsyncStatusListener so
 * callers can await a Task. The nested UpdateReason class mirrors the Java enum User$UpdateReason
 * through its own static _members table.
 */
using System;
using System.Threading.Tasks;

using Android.Runtime;
using Java.Interop;
using Java.Util;

namespace Twilio.Conversations
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']"
	[Register ("com/twilio/conversations/User", "", "Twilio.Conversations.IUserInvoker")]
	public interface IUser : IJavaObject, IDisposable
	{
		/// <summary>
		/// Read-only here; changes go through SetAttributes with a listener, or through
		/// SetAttributesAsync.
		/// </summary>
		JsonAttributes Attributes {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='getAttributes' and count(parameter)=0]"
			[Register ("getAttributes", "()Lcom/twilio/conversations/Attributes;", "GetGetAttributesHandler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// Display name from Java getFriendlyName; change it with SetFriendlyName or
		/// SetFriendlyNameAsync.
		/// </summary>
		string FriendlyName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='getFriendlyName' and count(parameter)=0]"
			[Register ("getFriendlyName", "()Ljava/lang/String;", "GetGetFriendlyNameHandler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")] get;
		}

		string Identity {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='getIdentity' and count(parameter)=0]"
			[Register ("getIdentity", "()Ljava/lang/String;", "GetGetIdentityHandler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// The three flags map to Java isX methods with descriptor "()Z", a JNI boolean, which
		/// surfaces as a C# bool.
		/// </summary>
		bool IsNotifiable {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='isNotifiable' and count(parameter)=0]"
			[Register ("isNotifiable", "()Z", "GetIsNotifiableHandler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")] get;
		}

		bool IsOnline {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='isOnline' and count(parameter)=0]"
			[Register ("isOnline", "()Z", "GetIsOnlineHandler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// Unsubscribe below takes no listener, so unlike the setters it has no awaitable form
		/// here.
		/// </summary>
		bool IsSubscribed {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='isSubscribed' and count(parameter)=0]"
			[Register ("isSubscribed", "()Z", "GetIsSubscribedHandler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='setAttributes' and count(parameter)=2 and parameter[1][@type='com.twilio.conversations.Attributes'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
		[Register ("setAttributes", "(Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V", "GetSetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")]
		void SetAttributes (Twilio.Conversations.JsonAttributes attributes, Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='setFriendlyName' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
		[Register ("setFriendlyName", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V", "GetSetFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")]
		void SetFriendlyName (string friendlyName, Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User']/method[@name='unsubscribe' and count(parameter)=0]"
		[Register ("unsubscribe", "()V", "GetUnsubscribeHandler:Twilio.Conversations.IUserInvoker, Twilio.Conversations.Droid")]
		void Unsubscribe ();

		/// <summary>
		/// Task form of SetAttributes: a new AsyncStatusListener goes to the Java call as its
		/// status listener, and the method awaits that listener's Task, so it resumes only once the
		/// Java side reports back. It is a default interface member, reached through an IUser
		/// reference.
		/// </summary>
		public async Task SetAttributesAsync (Twilio.Conversations.JsonAttributes attributes)
		{
			var s=new AsyncStatusListener ();
			// The Java call returns at once; the outcome reaches the listener later.
			SetAttributes (attributes,s);
			await s.Task;
		}
	
		/// <summary>
		/// Task form of SetFriendlyName, with the same shape: one listener per call, passed in,
		/// then its Task awaited. friendlyName goes to the Java setter unchecked.
		/// </summary>
		public async Task SetFriendlyNameAsync (string friendlyName)
		{
			var s=new AsyncStatusListener ();
			SetFriendlyName (friendlyName,s);
			await s.Task;
		}

		/// <summary>
		/// Managed mirror of the Java enum User$UpdateReason. DoNotGenerateAcw=true stops a Java
		/// wrapper class from being generated for a class that Java already defines.
		/// </summary>
		[global::Android.Runtime.Register ("com/twilio/conversations/User$UpdateReason", DoNotGenerateAcw=true)]
		public sealed class UpdateReason : global::Java.Lang.Enum {


			/// <summary>
			/// Each constant getter builds its field id from the Java name plus the enum's type
			/// descriptor, reads the static field over JNI, and gives ownership of the local
			/// reference to the returned wrapper.
			/// </summary>
			[global::Android.Runtime.Register ("ATTRIBUTES")]
			public static global::Twilio.Conversations.IUser.UpdateReason Attributes {
				get {
					const string __id = "ATTRIBUTES.Lcom/twilio/conversations/User$UpdateReason;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser.UpdateReason> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("FRIENDLY_NAME")]
			public static global::Twilio.Conversations.IUser.UpdateReason FriendlyName {
				get {
					const string __id = "FRIENDLY_NAME.Lcom/twilio/conversations/User$UpdateReason;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser.UpdateReason> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// The C# names drop the underscores of the Java field names; for example,
			/// REACHABILITY_ONLINE becomes ReachabilityOnline, while the id string keeps the Java
			/// spelling.
			/// </summary>
			[global::Android.Runtime.Register ("REACHABILITY_NOTIFIABLE")]
			public static global::Twilio.Conversations.IUser.UpdateReason ReachabilityNotifiable {
				get {
					const string __id = "REACHABILITY_NOTIFIABLE.Lcom/twilio/conversations/User$UpdateReason;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser.UpdateReason> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("REACHABILITY_ONLINE")]
			public static global::Twilio.Conversations.IUser.UpdateReason ReachabilityOnline {
				get {
					const string __id = "REACHABILITY_ONLINE.Lcom/twilio/conversations/User$UpdateReason;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser.UpdateReason> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Raw jclass handle from _members, for use inside this assembly.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// These three overrides all report from _members, keeping the Java class and managed
			/// type consistent with the table at the bottom.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java enum instance, with transfer saying who owns the reference;
			/// it is internal, so outside code cannot add values.
			/// </summary>
			internal UpdateReason (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			/// <summary>
			/// Calls Java getValue() on this instance and returns its int unchanged.
			/// </summary>
			public unsafe int Value {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User$UpdateReason']/method[@name='getValue' and count(parameter)=0]"
				[global::Android.Runtime.Register ("getValue", "()I", "")]
				get {
			
					const string __id = "getValue.()I";
					var __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					return __rm;
				
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User$UpdateReason']/method[@name='fromInt' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("fromInt", "(I)Lcom/twilio/conversations/User$UpdateReason;", "")]
			public static unsafe global::Twilio.Conversations.IUser.UpdateReason FromInt (int value)
			{
			
				// Sends value as the single JNI argument to the Java static fromInt and wraps the
				// constant that comes back.
				const string __id = "fromInt.(I)Lcom/twilio/conversations/User$UpdateReason;";
		
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser.UpdateReason> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User$UpdateReason']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/twilio/conversations/User$UpdateReason;", "")]
			public static unsafe global::Twilio.Conversations.IUser.UpdateReason ValueOf (string name)
			{
				// The name is copied into a JNI local string, which the finally block deletes even
				// if the Java call throws.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					const string __id = "valueOf.(Ljava/lang/String;)Lcom/twilio/conversations/User$UpdateReason;";
			
					var __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IUser.UpdateReason> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='User$UpdateReason']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lcom/twilio/conversations/User$UpdateReason;", "")]
			public static unsafe global::Twilio.Conversations.IUser.UpdateReason[] Values ()
			{
			
				// Java values() gives a new array of every constant, which GetArray converts into
				// managed wrappers.
				const string __id = "values.()[Lcom/twilio/conversations/User$UpdateReason;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::Twilio.Conversations.IUser.UpdateReason[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Twilio.Conversations.IUser.UpdateReason));
			
			}


			/// <summary>
			/// This table ties this class to the Java class User$UpdateReason; every lookup above
			/// goes through it.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/User$UpdateReason", typeof (global::Twilio.Conversations.IUser.UpdateReason));
		}
	}
}
