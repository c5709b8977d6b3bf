/*
 * Wraps a Java ConversationsClient$Properties object received as a bare handle, such as the result
 * of IBuilder.CreateProperties or IConversationsClient.Properties, so that its four readers can be
 * called from .NET. The constructor checks the handle's type and keeps a global reference to its
 * concrete class; each getter looks up its method ID on first call, caches it per instance and
 * calls the matching Java method. The static n_ handlers serve Java calls into a managed
 * IProperties implementation, reading the managed member and returning it in JNI form.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        [Register ("com/twilio/conversations/ConversationsClient$Properties", DoNotGenerateAcw = true)]
        internal class IPropertiesInvoker : global::Java.Lang.Object, IProperties
        {
            /// <summary>
            /// Lookup for the Java Properties interface; used for Validate and peer metadata, while
            /// calls resolve against class_ref.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient$Properties", typeof (IPropertiesInvoker));

            static IntPtr java_class_ref {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Global reference to the wrapped object's concrete class; every getter's method ID is
            /// looked up on it.
            /// </summary>
            IntPtr class_ref;

            public static IProperties GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<IProperties> (handle, transfer);
            }

            /// <summary>
            /// Refuses handles that are not Java Properties objects with an InvalidCastException
            /// naming their real class, before any peer is created.
            /// </summary>
            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException ("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance (handle) + "' to type 'com.twilio.conversations.ConversationsClient.Properties'.");
                return handle;
            }

            /// <summary>
            /// Deletes the class global reference only while it is set, then zeroes it so repeated
            /// Dispose calls do nothing more here.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (class_ref);
                class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// The class local reference is promoted to a global one for class_ref and then
            /// deleted.
            /// </summary>
            public IPropertiesInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                class_ref = JNIEnv.NewGlobalRef (local_ref);
                JNIEnv.DeleteLocalRef (local_ref);
            }

            static Delegate cb_getCommandTimeout;
#pragma warning disable 0169
            static Delegate GetGetCommandTimeoutHandler ()
            {
                if (cb_getCommandTimeout == null)
                    cb_getCommandTimeout = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetCommandTimeout);
                return cb_getCommandTimeout;
            }

            /// <summary>
            /// Java-to-managed path for getCommandTimeout; the int needs no conversion on the way
            /// back.
            /// </summary>
            static int n_GetCommandTimeout (IntPtr jnienv, IntPtr native__this)
            {
                IProperties __this = global::Java.Lang.Object.GetObject<IProperties> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.CommandTimeout;
            }
#pragma warning restore 0169

            IntPtr id_getCommandTimeout;
            public int CommandTimeout {
                get {
                    if (id_getCommandTimeout == IntPtr.Zero)
                        id_getCommandTimeout = JNIEnv.GetMethodID (class_ref, "getCommandTimeout", "()I");
                    // Each read is a JNI call on the Java object, so the value is never cached on
                    // the .NET side.
                    return JNIEnv.CallIntMethod (Handle, id_getCommandTimeout);
                }
            }

            static Delegate cb_getDeferCA;
#pragma warning disable 0169
            static Delegate GetGetDeferCAHandler ()
            {
                if (cb_getDeferCA == null)
                    cb_getDeferCA = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetDeferCA);
                return cb_getDeferCA;
            }

            /// <summary>
            /// Returns the managed DeferCA to Java as a JNI boolean.
            /// </summary>
            static bool n_GetDeferCA (IntPtr jnienv, IntPtr native__this)
            {
                IProperties __this = global::Java.Lang.Object.GetObject<IProperties> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.DeferCA;
            }
#pragma warning restore 0169

            IntPtr id_getDeferCA;
            public bool DeferCA {
                get {
                    if (id_getDeferCA == IntPtr.Zero)
                        id_getDeferCA = JNIEnv.GetMethodID (class_ref, "getDeferCA", "()Z");
                    return JNIEnv.CallBooleanMethod (Handle, id_getDeferCA);
                }
            }

            static Delegate cb_getRegion;
#pragma warning disable 0169
            static Delegate GetGetRegionHandler ()
            {
                if (cb_getRegion == null)
                    cb_getRegion = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRegion);
                return cb_getRegion;
            }

            /// <summary>
            /// The managed Region is copied into a new Java string local reference that Java
            /// receives as the return value.
            /// </summary>
            static IntPtr n_GetRegion (IntPtr jnienv, IntPtr native__this)
            {
                IProperties __this = global::Java.Lang.Object.GetObject<IProperties> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.NewString (__this.Region);
            }
#pragma warning restore 0169

            IntPtr id_getRegion;
            public string Region {
                get {
                    if (id_getRegion == IntPtr.Zero)
                        id_getRegion = JNIEnv.GetMethodID (class_ref, "getRegion", "()Ljava/lang/String;");
                    // The returned string reference is freed by GetString after the text is
                    // copied, because of TransferLocalRef.
                    return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getRegion), JniHandleOwnership.TransferLocalRef);
                }
            }

            static Delegate cb_useProxy;
#pragma warning disable 0169
            static Delegate GetUseProxyHandler ()
            {
                if (cb_useProxy == null)
                    cb_useProxy = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_UseProxy);
                return cb_useProxy;
            }

            /// <summary>
            /// Calls the managed UseProxy when Java invokes useProxy on a managed implementation.
            /// </summary>
            static bool n_UseProxy (IntPtr jnienv, IntPtr native__this)
            {
                IProperties __this = global::Java.Lang.Object.GetObject<IProperties> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.UseProxy ();
            }
#pragma warning restore 0169

            IntPtr id_useProxy;
            public bool UseProxy ()
            {
                if (id_useProxy == IntPtr.Zero)
                    id_useProxy = JNIEnv.GetMethodID (class_ref, "useProxy", "()Z");
                // Same lookup-then-call pattern as the getters, calling the Java method useProxy.
                return JNIEnv.CallBooleanMethod (Handle, id_useProxy);
            }
        } // IPropertiesInvoker
    } // IConversationsClient
}
