/*
 * Exposes the Java enum ConversationsClient$SynchronizationStatus as a sealed Java.Lang.Enum
 * subclass with properties Started, ConversationsCompleted, Completed and Failed. Each property
 * reads its Java static field on every access and wraps the handle, so the constants live only on
 * the Java side. Value, FromInt, ValueOf and Values forward to the Java enum's instance and static
 * methods through the shared _members lookup.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        [global::Android.Runtime.Register ("com/twilio/conversations/ConversationsClient$SynchronizationStatus", DoNotGenerateAcw = true)]
        public sealed class SynchronizationStatus : global::Java.Lang.Enum {

            /// <summary>
            /// Lookup for the Java SynchronizationStatus class; all field and method ids below are
            /// resolved through it.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient$SynchronizationStatus", typeof (SynchronizationStatus));

            [global::Android.Runtime.Register ("COMPLETED")]
            public static global::Twilio.Conversations.IConversationsClient.SynchronizationStatus Completed {
                get {
                    // Id is the Java field name and its JNI type; it must match the Java enum
                    // exactly.
                    const string __id = "COMPLETED.Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;";
                    // The local reference from the field read is owned and released by GetObject
                    // through TransferLocalRef.
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.SynchronizationStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("CONVERSATIONS_COMPLETED")]
            public static global::Twilio.Conversations.IConversationsClient.SynchronizationStatus ConversationsCompleted {
                get {
                    // The Java name CONVERSATIONS_COMPLETED is the one ValueOf accepts for this
                    // constant.
                    const string __id = "CONVERSATIONS_COMPLETED.Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.SynchronizationStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("FAILED")]
            public static global::Twilio.Conversations.IConversationsClient.SynchronizationStatus Failed {
                get {
                    const string __id = "FAILED.Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.SynchronizationStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [global::Android.Runtime.Register ("STARTED")]
            public static global::Twilio.Conversations.IConversationsClient.SynchronizationStatus Started {
                get {
                    const string __id = "STARTED.Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.SynchronizationStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Java class handle from _members, internal to this assembly.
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
                // Gives the Java.Lang.Object base this binding's Java class, matching
                // ThresholdType below.
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Used by GetObject to wrap Java constants; internal on a sealed class, so no outside
            /// code can add statuses.
            /// </summary>
            internal SynchronizationStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            /// <summary>
            /// Calls Java getValue on each read; the int comes from the Java enum.
            /// </summary>
            public unsafe int Value {
                [global::Android.Runtime.Register ("getValue", "()I", "")] get {
                    return _members.InstanceMethods.InvokeAbstractInt32Method ("getValue.()I", this, null);
                }
            }


            /// <summary>
            /// Asks Java's static fromInt for the constant matching value and wraps it; a null
            /// handle from Java becomes null.
            /// </summary>
            [global::Android.Runtime.Register ("fromInt", "(I)Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.SynchronizationStatus FromInt (int value)
            {
                const string __id = "fromInt.(I)Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;";
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (value);
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.SynchronizationStatus> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }


            /// <summary>
            /// Expects the Java constant name, for example "STARTED" or "CONVERSATIONS_COMPLETED";
            /// Java's valueOf is case-sensitive and throws for unknown names such as "Started".
            /// </summary>
            [global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.SynchronizationStatus ValueOf (string name)
            {
                const string __id = "valueOf.(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;";

                // Freed in finally so the Java string reference is released whether or not valueOf
                // succeeds.
                var native_name = JNIEnv.NewString (name);
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_name);
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.SynchronizationStatus> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    JNIEnv.DeleteLocalRef (native_name);
                }
            }


            /// <summary>
            /// Converts the fresh array from Java's values() into a managed array in Java
            /// declaration order and frees the Java array reference.
            /// </summary>
            [global::Android.Runtime.Register ("values", "()[Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;", "")]
            public static unsafe global::Twilio.Conversations.IConversationsClient.SynchronizationStatus[] Values ()
            {
                const string __id = "values.()[Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;";

                try {
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
                    return (Twilio.Conversations.IConversationsClient.SynchronizationStatus[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (Twilio.Conversations.IConversationsClient.SynchronizationStatus));
                } finally {
                }
            }
        } // SynchronizationStatus
    } // IConversationsClient
}
