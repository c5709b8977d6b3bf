/*
 * Exposes a Twilio Conversations participant, held as a Java object, to C# over JNI. Each abstract
 * member is mapped by its Register attribute to a Java method of
 * com/twilio/conversations/Participant and served through the invoker type named in that
 * attribute. GetAndSubscribeUser, SetAttributes and Remove report back through a listener object
 * rather than a return value. The async default methods wrap each of them in a fresh listener and
 * await its task, so callers get a Task instead. The nested Type and UpdateReason classes mirror
 * the Java enums Participant$Type and Participant$UpdateReason, and each reaches its Java class
 * only through its own static _members table.
 */
using System;
using System.Threading.Tasks;

using Android.Runtime;
using Java.Interop;
using Java.Util;

namespace Twilio.Conversations
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']"
	[Register ("com/twilio/conversations/Participant", "", "Twilio.Conversations.IParticipantInvoker")]
	public interface IParticipant : IJavaObject, IDisposable
	{
		/// <summary>
		/// Read through Java getAttributes, whose JNI signature returns
		/// com/twilio/conversations/Attributes, which the C# side sees as JsonAttributes. There is
		/// no setter, so changes go through SetAttributes or SetAttributesAsync.
		/// </summary>
		JsonAttributes Attributes {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getAttributes' and count(parameter)=0]"
			[Register ("getAttributes", "()Lcom/twilio/conversations/Attributes;", "GetGetAttributesHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// The conversation this participant belongs to, as returned by Java getConversation and
		/// wrapped as IConversation.
		/// </summary>
		IConversation Conversation {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getConversation' and count(parameter)=0]"
			[Register ("getConversation", "()Lcom/twilio/conversations/Conversation;", "GetGetConversationHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// Creation time as the Java String that getDateCreated returns; DateCreatedAsDate reads a
		/// separate Java getter that returns java.util.Date instead of text.
		/// </summary>
		string DateCreated {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getDateCreated' and count(parameter)=0]"
			[Register ("getDateCreated", "()Ljava/lang/String;", "GetGetDateCreatedHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		Date DateCreatedAsDate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getDateCreatedAsDate' and count(parameter)=0]"
			[Register ("getDateCreatedAsDate", "()Ljava/util/Date;", "GetGetDateCreatedAsDateHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// Update time as text from getDateUpdated; DateUpdatedAsDate is the java.util.Date
		/// counterpart, read through its own Java getter.
		/// </summary>
		string DateUpdated {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getDateUpdated' and count(parameter)=0]"
			[Register ("getDateUpdated", "()Ljava/lang/String;", "GetGetDateUpdatedHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		Date DateUpdatedAsDate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getDateUpdatedAsDate' and count(parameter)=0]"
			[Register ("getDateUpdatedAsDate", "()Ljava/util/Date;", "GetGetDateUpdatedAsDateHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		string Identity {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getIdentity' and count(parameter)=0]"
			[Register ("getIdentity", "()Ljava/lang/String;", "GetGetIdentityHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// Declared as Java.Lang.Long, a reference type rather than long, so the property can be
		/// null when Java returns no index; check it before unboxing with LongValue().
		/// </summary>
		Java.Lang.Long LastReadMessageIndex {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getLastReadMessageIndex' and count(parameter)=0]"
			[Register ("getLastReadMessageIndex", "()Ljava/lang/Long;", "GetGetLastReadMessageIndexHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		/// <summary>
		/// Last-read time as text from Java getLastReadTimestamp; this interface declares no Date
		/// form for it.
		/// </summary>
		string LastReadTimestamp {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getLastReadTimestamp' and count(parameter)=0]"
			[Register ("getLastReadTimestamp", "()Ljava/lang/String;", "GetGetLastReadTimestampHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		string Sid {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getSid' and count(parameter)=0]"
			[Register ("getSid", "()Ljava/lang/String;", "GetGetSidHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getAndSubscribeUser' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.CallbackListener']]"
		[Register ("getAndSubscribeUser", "(Lcom/twilio/conversations/CallbackListener;)V", "GetGetAndSubscribeUser_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")]
		void GetAndSubscribeUser (Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='getType' and count(parameter)=0]"
		[Register ("getType", "()Lcom/twilio/conversations/Participant$Type;", "GetGetTypeHandler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")]
		Twilio.Conversations.IParticipant.Type GetType ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='remove' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.StatusListener']]"
		[Register ("remove", "(Lcom/twilio/conversations/StatusListener;)V", "GetRemove_Lcom_twilio_conversations_StatusListener_Handler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")]
		void Remove (Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant']/method[@name='setAttributes' and count(parameter)=2 and parameter[1][@type='com.twilio.conversations.Attributes'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
		[Register ("setAttributes", "(Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V", "GetSetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler:Twilio.Conversations.IParticipantInvoker, Twilio.Conversations.Droid")]
		void SetAttributes (Twilio.Conversations.JsonAttributes attributes, Twilio.Conversations.IStatusListener listener);

		/// <summary>
		/// Adapts the callback-based GetAndSubscribeUser to a Task. A new
		/// AsyncCallbackListener&lt;IUser&gt; is handed to the Java call, and the method then
		/// awaits that listener's GetResultAsync, so the returned task follows whatever that
		/// listener receives. As a default interface member, it is reachable only through an
		/// IParticipant reference.
		/// </summary>
		public async Task<Twilio.Conversations.IUser> GetAndSubscribeUserAsync ()
		{
			var listener = new AsyncCallbackListener<Twilio.Conversations.IUser> ();
		
			// Starts the Java request; the result arrives later on the listener, not as a return
			// value.
			GetAndSubscribeUser (listener);
			return await listener.GetResultAsync ();
		}

		/// <summary>
		/// Task form of SetAttributes: an AsyncStatusListener is passed in as the Java status
		/// listener, and its Task is awaited, so completion follows whatever the Java side reports
		/// to that listener.
		/// </summary>
		public async Task SetAttributesAsync (Twilio.Conversations.JsonAttributes attributes)
		{
			var s=new AsyncStatusListener ();
			SetAttributes (attributes,s);
			await s.Task;
		}
	
		/// <summary>
		/// Task form of Remove, built the same way around a new AsyncStatusListener; because each
		/// call gets its own listener, concurrent calls never share a task.
		/// </summary>
		public async Task RemoveAsync ()
		{
			var s=new AsyncStatusListener ();
			Remove (s);
			await s.Task;
		}

		/// <summary>
		/// Managed mirror of the Java enum Participant$Type. DoNotGenerateAcw=true stops an Android
		/// callable wrapper from being generated, because the Java class already exists. Instances
		/// come only from the internal constructor when existing Java objects are wrapped.
		/// </summary>
		[global::Android.Runtime.Register ("com/twilio/conversations/Participant$Type", DoNotGenerateAcw=true)]
		public sealed class Type : global::Java.Lang.Enum {


			/// <summary>
			/// Each constant property reads the matching static field of the Java enum and caches
			/// nothing, so every access performs a JNI field read.
			/// </summary>
			[global::Android.Runtime.Register ("CHAT")]
			public static global::Twilio.Conversations.IParticipant.Type Chat {
				get {
					// The field id is the Java field name, a dot, then the field's JNI type
					// descriptor; both parts must match the Java class or the lookup fails.
					const string __id = "CHAT.Lcom/twilio/conversations/Participant$Type;";
			
					// GetObjectValue returns a JNI local reference to the Java object stored in
					// the static field.
					var __o = _members.StaticFields.GetObjectValue (__id);
					// TransferLocalRef hands that local reference to the wrapper, which takes over
					// releasing it, so it must not be deleted again here.
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("OTHER")]
			public static global::Twilio.Conversations.IParticipant.Type Other {
				get {
					const string __id = "OTHER.Lcom/twilio/conversations/Participant$Type;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("SMS")]
			public static global::Twilio.Conversations.IParticipant.Type Sms {
				get {
					const string __id = "SMS.Lcom/twilio/conversations/Participant$Type;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("UNSET")]
			public static global::Twilio.Conversations.IParticipant.Type Unset {
				get {
					const string __id = "UNSET.Lcom/twilio/conversations/Participant$Type;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Whatsapp, like Chat, Other, Sms and Unset above, differs only in the Java field name
			/// inside the id.
			/// </summary>
			[global::Android.Runtime.Register ("WHATSAPP")]
			public static global::Twilio.Conversations.IParticipant.Type Whatsapp {
				get {
					const string __id = "WHATSAPP.Lcom/twilio/conversations/Participant$Type;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Handle of the Java class reference held by _members, for code inside this assembly
			/// that needs the raw jclass.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// JniPeerMembers, ThresholdClass and ThresholdType all report from _members, so the
			/// Java class and managed type this wrapper claims stay tied to the one table declared
			/// at the bottom.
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
			/// javaReference is an existing Java enum instance, and transfer says whether this
			/// wrapper takes ownership of that reference. Being internal, it lets no code outside
			/// the assembly create new values.
			/// </summary>
			internal Type (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			/// <summary>
			/// Calls Java getValue() on this instance; the descriptor "()I" means no arguments and
			/// an int result, which is returned unchanged.
			/// </summary>
			public unsafe int Value {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$Type']/method[@name='getValue' and count(parameter)=0]"
				[global::Android.Runtime.Register ("getValue", "()I", "")]
				get {
			
					const string __id = "getValue.()I";
					// Passing this makes the Java object held by this wrapper the call target;
					// null means there are no arguments to pass.
					var __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					return __rm;
				
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$Type']/method[@name='fromInt' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("fromInt", "(I)Lcom/twilio/conversations/Participant$Type;", "")]
			public static unsafe global::Twilio.Conversations.IParticipant.Type FromInt (int value)
			{
			
				// FromInt asks the Java static fromInt for the constant that matches value; the
				// mapping lives entirely on the Java side.
				const string __id = "fromInt.(I)Lcom/twilio/conversations/Participant$Type;";
		
				// A one-slot argument array on the stack carries the int across JNI and needs no
				// cleanup, because it ends with this frame.
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The returned object's local reference is handed over to the wrapper, just as for
				// the constant properties.
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$Type']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/twilio/conversations/Participant$Type;", "")]
			public static unsafe global::Twilio.Conversations.IParticipant.Type ValueOf (string name)
			{
				// valueOf takes a Java string, so name is first copied into a new JNI local
				// reference.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					const string __id = "valueOf.(Ljava/lang/String;)Lcom/twilio/conversations/Participant$Type;";
			
					var __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					// A Java enum's valueOf matches the exact Java constant name, such as "SMS"
					// rather than the C# name Sms, and raises Java's IllegalArgumentException for
					// an unknown name.
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.Type> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deleting the string's local reference in finally frees it whether the Java
					// call returns or throws; JNI local references are a limited resource, so
					// leaking one per call would add up in long loops.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$Type']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lcom/twilio/conversations/Participant$Type;", "")]
			public static unsafe global::Twilio.Conversations.IParticipant.Type[] Values ()
			{
			
				// values() on a Java enum returns a new array that holds every constant in
				// declaration order.
				const string __id = "values.()[Lcom/twilio/conversations/Participant$Type;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// JNIEnv.GetArray converts the Java array into a managed array of Type wrappers
				// and takes ownership of the array's local reference.
				return (global::Twilio.Conversations.IParticipant.Type[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Twilio.Conversations.IParticipant.Type));
			
			}


			/// <summary>
			/// The single static table of JNI lookups for this class. Every field, method and
			/// class-handle lookup above finds its target through the Java class path given here,
			/// so that path must match the Java enum exactly.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/Participant$Type", typeof (global::Twilio.Conversations.IParticipant.Type));
		}
		/// <summary>
		/// Managed mirror of the Java enum Participant$UpdateReason, built exactly like Type but
		/// with its own _members table. Its three constants are named after participant properties:
		/// attributes, last read message index and last read timestamp.
		/// </summary>
		[global::Android.Runtime.Register ("com/twilio/conversations/Participant$UpdateReason", DoNotGenerateAcw=true)]
		public sealed class UpdateReason : global::Java.Lang.Enum {


			/// <summary>
			/// This Attributes is an enum constant, unrelated to the interface's Attributes
			/// property despite the shared name; like the Type constants, it is read afresh from
			/// the Java static field on each access.
			/// </summary>
			[global::Android.Runtime.Register ("ATTRIBUTES")]
			public static global::Twilio.Conversations.IParticipant.UpdateReason Attributes {
				get {
					const string __id = "ATTRIBUTES.Lcom/twilio/conversations/Participant$UpdateReason;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.UpdateReason> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("LAST_READ_MESSAGE_INDEX")]
			public static global::Twilio.Conversations.IParticipant.UpdateReason LastReadMessageIndex {
				get {
					const string __id = "LAST_READ_MESSAGE_INDEX.Lcom/twilio/conversations/Participant$UpdateReason;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.UpdateReason> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("LAST_READ_TIMESTAMP")]
			public static global::Twilio.Conversations.IParticipant.UpdateReason LastReadTimestamp {
				get {
					const string __id = "LAST_READ_TIMESTAMP.Lcom/twilio/conversations/Participant$UpdateReason;";
			
					var __o = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.UpdateReason> (__o.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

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

			internal UpdateReason (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			/// <summary>
			/// Calls getValue on this UpdateReason instance and returns the plain int that the Java
			/// method gives.
			/// </summary>
			public unsafe int Value {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$UpdateReason']/method[@name='getValue' and count(parameter)=0]"
				[global::Android.Runtime.Register ("getValue", "()I", "")]
				get {
			
					const string __id = "getValue.()I";
					var __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					return __rm;
				
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$UpdateReason']/method[@name='fromInt' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("fromInt", "(I)Lcom/twilio/conversations/Participant$UpdateReason;", "")]
			public static unsafe global::Twilio.Conversations.IParticipant.UpdateReason FromInt (int value)
			{
			
				// Passes value as the only JNI argument to the Java static fromInt and wraps
				// whatever constant comes back.
				const string __id = "fromInt.(I)Lcom/twilio/conversations/Participant$UpdateReason;";
		
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.UpdateReason> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$UpdateReason']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/twilio/conversations/Participant$UpdateReason;", "")]
			public static unsafe global::Twilio.Conversations.IParticipant.UpdateReason ValueOf (string name)
			{
				// Same string handling as Type.ValueOf: a JNI copy of name is made here and
				// released in finally.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					const string __id = "valueOf.(Ljava/lang/String;)Lcom/twilio/conversations/Participant$UpdateReason;";
			
					var __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant.UpdateReason> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Participant$UpdateReason']/method[@name='values' and count(parameter)=0]"
			[global::Android.Runtime.Register ("values", "()[Lcom/twilio/conversations/Participant$UpdateReason;", "")]
			public static unsafe global::Twilio.Conversations.IParticipant.UpdateReason[] Values ()
			{
			
				// Returns every UpdateReason constant as a new managed array built from the Java
				// values() result.
				const string __id = "values.()[Lcom/twilio/conversations/Participant$UpdateReason;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::Twilio.Conversations.IParticipant.UpdateReason[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Twilio.Conversations.IParticipant.UpdateReason));
			
			}


			/// <summary>
			/// This is a separate table from Type's because each nested class is bound to its own
			/// Java class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/Participant$UpdateReason", typeof (global::Twilio.Conversations.IParticipant.UpdateReason));
		}
	}
}
