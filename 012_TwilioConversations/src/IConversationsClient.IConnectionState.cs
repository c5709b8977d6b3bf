/*
 * Exposes the Java enum ConversationsClient$ConnectionState to .NET as a sealed Java.Lang.Enum
 * subclass. Each named state is a static property that reads the matching Java static field on
 * every access and maps the returned handle to a managed peer, so no managed copies of the
 * constants are stored. Value, FromInt, ValueOf and Values forward to the Java enum's own methods
 * through the shared _members lookup, converting Java strings, handles and arrays in both
 * directions.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        [global::Android.Runtime.Register ("com/twilio/conversations/ConversationsClient$ConnectionState", DoNotGenerateAcw = true)]
        public sealed class ConnectionState : global::Java.Lang.Enum {

            /// <summary>
            /// Lookup table for the Java enum class; every field read and method call below
            /// resolves its JNI ID through it from the "name.signature" string it passes.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient$ConnectionState", typeof (ConnectionState));

            [global::Android.Runtime.Register ("CONNECTED")]
            public static global::Twilio.Conversations.IConversationsClient.ConnectionState Connected {
                get {
                    // The id is the Java field name followed by its JNI type signature; both must
                    // match the Java enum exactly or the lookup fails when the property is first
                    // read.
                    const string __id = "CONNECTED.Lcom/twilio/conversations/ConversationsClient$ConnectionState;";
                    // GetObjectValue returns a local reference, which GetObject takes over through
                    // TransferLocalRef and releases once the peer is found or made.
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("CONNECTING")]
            public static global::Twilio.Conversations.IConversationsClient.ConnectionState Connecting {
                get {
                    const string __id = "CONNECTING.Lcom/twilio/conversations/ConversationsClient$ConnectionState;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("DENIED")]
            public static global::Twilio.Conversations.IConversationsClient.ConnectionState Denied {
                get {
                    // Same pattern as Connected, reading the DENIED field; the Register name, not
                    // the C# name, is what Java knows.
                    const string __id = "DENIED.Lcom/twilio/conversations/ConversationsClient$ConnectionState;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("DISCONNECTED")]
            public static global::Twilio.Conversations.IConversationsClient.ConnectionState Disconnected {
                get {
                    const string __id = "DISCONNECTED.Lcom/twilio/conversations/ConversationsClient$ConnectionState;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("ERROR")]
            public static global::Twilio.Conversations.IConversationsClient.ConnectionState Error {
                get {
                    const string __id = "ERROR.Lcom/twilio/conversations/ConversationsClient$ConnectionState;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("FATAL_ERROR")]
            public static global::Twilio.Conversations.IConversationsClient.ConnectionState FatalError {
                get {
                    // The Java field is FATAL_ERROR, so ValueOf needs that spelling, not
                    // "FatalError".
                    const string __id = "FATAL_ERROR.Lcom/twilio/conversations/ConversationsClient$ConnectionState;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Handle of the Java enum class as resolved by _members; internal, so only this
            /// assembly can use it.
            /// </summary>
            internal static IntPtr class_ref {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// GetObject builds peers through this constructor when it wraps a Java handle. Being
            /// internal on a sealed class, it leaves no way for other assemblies to create further
            /// states.
            /// </summary>
            internal ConnectionState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            /// <summary>
            /// Each read is a JNI call to Java getValue on this constant, so the int comes from the
            /// Java enum; cache it if it is read often.
            /// </summary>
            public unsafe int Value {
                [global::Android.Runtime.Register ("getValue", "()I", "")] get  {
                    return _members.InstanceMethods.InvokeAbstractInt32Method ("getValue.()I", this, null);
                }
            }

            /// <summary>
            /// Passes value to Java's static fromInt and wraps whatever constant it returns. What
            /// Java does for an int with no matching state decides the outcome; a null handle from
            /// Java becomes null here.
            /// </summary>
            [global::Android.Runtime.Register ("fromInt", "(I)Lcom/twilio/conversations/ConversationsClient$ConnectionState;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.ConnectionState FromInt (int value)
            {
                const string __id = "fromInt.(I)Lcom/twilio/conversations/ConversationsClient$ConnectionState;";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (value);
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }


            /// <summary>
            /// Looks a constant up by its Java name, for example "CONNECTED" for Connected or
            /// "FATAL_ERROR" for FatalError. Java's Enum.valueOf is case-sensitive and throws for a
            /// name with no constant, so passing "Connected" fails.
            /// </summary>
            [global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$ConnectionState;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.ConnectionState ValueOf (string name)
            {
                const string __id = "valueOf.(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$ConnectionState;";

                // name becomes a Java string local reference, deleted in the finally block even
                // when valueOf throws.
                var native_name = JNIEnv.NewString (name);
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_name);
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.ConnectionState> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    JNIEnv.DeleteLocalRef (native_name);
                }
            }


            /// <summary>
            /// Java's values() builds a new array on each call, in the Java declaration order;
            /// GetArray turns it into a managed ConnectionState[] and frees the Java array
            /// reference.
            /// </summary>
            [global::Android.Runtime.Register ("values", "()[Lcom/twilio/conversations/ConversationsClient$ConnectionState;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.ConnectionState[] Values ()
            {
                const string __id = "values.()[Lcom/twilio/conversations/ConversationsClient$ConnectionState;";

                try {
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
                    return (Twilio.Conversations.IConversationsClient.ConnectionState[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (Twilio.Conversations.IConversationsClient.ConnectionState));
                } finally {
                }
            }
        } // ConnectionState
    } // IConversationsClient
}
