/*
 * Mirrors the Java enum ConversationsClient$LogLevel as a sealed Java.Lang.Enum subclass. The
 * seven level properties each fetch their Java static field through _members and wrap the handle,
 * so no managed copies of the constants are stored. Value reads the int that Java associates with
 * a level, and IConversationsClient.SetLogLevel sends that int, not the object, to Java
 * setLogLevel. FromInt, ValueOf and Values call the Java enum's static methods to look levels up
 * or list them.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        [global::Android.Runtime.Register ("com/twilio/conversations/ConversationsClient$LogLevel", DoNotGenerateAcw = true)]
        public sealed class LogLevel : global::Java.Lang.Enum {

            /// <summary>
            /// Lookup for the Java LogLevel class; every property and static method below passes
            /// its "name.signature" id through it.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient$LogLevel", typeof (LogLevel));

            [global::Android.Runtime.Register ("ASSERT")]
            public static global::Twilio.Conversations.IConversationsClient.LogLevel Assert {
                get {
                    // Field name plus JNI type signature; a mismatch with the Java enum makes the
                    // lookup fail on first read.
                    const string __id = "ASSERT.Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                    // The returned local reference is taken over by GetObject through
                    // TransferLocalRef and released after wrapping.
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("DEBUG")]
            public static global::Twilio.Conversations.IConversationsClient.LogLevel Debug {
                get {
                    // Each read goes back to Java for the DEBUG field rather than using a stored
                    // object.
                    const string __id = "DEBUG.Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("ERROR")]
            public static global::Twilio.Conversations.IConversationsClient.LogLevel Error {
                get {
                    const string __id = "ERROR.Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("INFO")]
            public static global::Twilio.Conversations.IConversationsClient.LogLevel Info {
                get {
                    const string __id = "INFO.Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// SILENT is a constant like the others; ValueOf("SILENT") returns it.
            /// </summary>
            [global::Android.Runtime.Register ("SILENT")]
            public static global::Twilio.Conversations.IConversationsClient.LogLevel Silent {
                get {
                    const string __id = "SILENT.Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("VERBOSE")]
            public static global::Twilio.Conversations.IConversationsClient.LogLevel Verbose {
                get {
                    const string __id = "VERBOSE.Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("WARN")]
            public static global::Twilio.Conversations.IConversationsClient.LogLevel Warn {
                get {
                    const string __id = "WARN.Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Handle of the Java LogLevel class as resolved by _members; internal, so visible only
            /// inside this assembly.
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
                // Reports this Java class to the Java.Lang.Object base, paired with ThresholdType
                // below.
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// GetObject builds LogLevel peers through this constructor; internal on a sealed
            /// class, so no other assembly can make new levels.
            /// </summary>
            internal LogLevel (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            /// <summary>
            /// IConversationsClient.SetLogLevel reads this to pass the level to Java as an int;
            /// each read is a JNI call to getValue.
            /// </summary>
            public unsafe int Value {
                [global::Android.Runtime.Register ("getValue", "()I", "")]
                get {
                    return _members.InstanceMethods.InvokeAbstractInt32Method ("getValue.()I", this, null);
                }
            }

            /// <summary>
            /// Hands value to Java's static fromInt and wraps the returned constant; a null handle
            /// from Java becomes null here, and an unmatched int is handled as Java decides.
            /// </summary>
            [global::Android.Runtime.Register ("fromInt", "(I)Lcom/twilio/conversations/ConversationsClient$LogLevel;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.LogLevel FromInt (int value)
            {
                const string __id = "fromInt.(I)Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (value);
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }

            /// <summary>
            /// Takes the Java constant name, such as "WARN" or "VERBOSE", not the C# property name;
            /// Java's case-sensitive valueOf throws for names it does not know, so "Warn" fails.
            /// </summary>
            [global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$LogLevel;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.LogLevel ValueOf (string name)
            {
                const string __id = "valueOf.(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$LogLevel;";

                // The Java copy of name is freed in the finally block even if valueOf throws.
                var native_name = JNIEnv.NewString (name);
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_name);
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.LogLevel> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    JNIEnv.DeleteLocalRef (native_name);
                }
            }

           
            /// <summary>
            /// Returns the levels in Java's declaration order; values() builds a fresh Java array
            /// each call, and GetArray converts it and frees the Java reference.
            /// </summary>
            [global::Android.Runtime.Register ("values", "()[Lcom/twilio/conversations/ConversationsClient$LogLevel;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.LogLevel[] Values ()
            {
                const string __id = "values.()[Lcom/twilio/conversations/ConversationsClient$LogLevel;";
                try {
                    var __rm = _members.StaticMethods.InvokeObjectMethod  (__id, null);
                    return (Twilio.Conversations.IConversationsClient.LogLevel[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (Twilio.Conversations.IConversationsClient.LogLevel));
                } finally {
                }
            }
        } // LogLevel
    } // IConversationsClient
}
