/*
 * Wraps the Java ConversationsClient$FCMToken class so .NET code can build a token object from a
 * string and read the string back. The constructor creates the Java object through the shared
 * _members lookup and attaches its handle, and Token reads the value by calling Java getToken.
 * When Java itself calls getToken on a managed subclass, the connector GetGetTokenHandler named in
 * Token's Register attribute supplies a delegate to n_GetToken, which finds the managed peer and
 * returns its Token as a new Java string.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        [global::Android.Runtime.Register ("com/twilio/conversations/ConversationsClient$FCMToken", DoNotGenerateAcw = true)]
        public class FCMToken : global::Java.Lang.Object {

            /// <summary>
            /// Holds the JNI class and member lookups for this Java class. The constructor and
            /// Token both go through it, so the class name string must match the Java side exactly
            /// or the first lookup fails at run time.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient$FCMToken", typeof (FCMToken));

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

            protected FCMToken (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            /// <summary>
            /// Delegate for Java-to-managed calls of getToken, created on the first request and
            /// then reused for later registrations.
            /// </summary>
            static Delegate cb_getToken;
#pragma warning disable 0169
            static Delegate GetGetTokenHandler ()
            {
                if (cb_getToken == null)
                    cb_getToken = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetToken);
                return cb_getToken;
            }

            /// <summary>
            /// Entry point when Java calls getToken on a managed object. DoNotTransfer leaves the
            /// incoming reference with the caller, and the result goes back to Java as a fresh Java
            /// string local reference.
            /// </summary>
            static IntPtr n_GetToken (IntPtr jnienv, IntPtr native__this)
            {
                global::Twilio.Conversations.IConversationsClient.FCMToken __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationsClient.FCMToken> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.NewString (__this.Token);
            }
#pragma warning restore 0169

            [Register (".ctor", "(Ljava/lang/String;)V", "")]
            public unsafe FCMToken (string token)
                : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // A Java peer is already attached when Java code created this object, so no second
                // Java instance is made.
                if (Handle != IntPtr.Zero)
                    return;

                IntPtr native_token = JNIEnv.NewString (token);
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_token);
                    // Passing the runtime type rather than FCMToken lets a managed subclass get an
                    // instance of its own Java peer class. SetHandle runs between the two calls
                    // and takes over the local reference, so the object already has its handle
                    // when FinishCreateInstance runs.
                    var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", ((object) this).GetType (), __args);
                    SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                    _members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
                } finally {
                    // The temporary Java copy of token is freed here whether or not construction
                    // succeeded.
                    JNIEnv.DeleteLocalRef (native_token);
                }
            }

            public virtual unsafe string Token {
                [Register ("getToken", "()Ljava/lang/String;", "GetGetTokenHandler")] get {
                    const string __id = "getToken.()Ljava/lang/String;";
                    var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                    // TransferLocalRef makes GetString free the returned local reference after
                    // copying the text into a managed string.
                    return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }
        } // FCMToken
    } // IConversationsClient
}
