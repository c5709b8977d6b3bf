/*
 * Adds the builder for client properties. NewBuilder instantiates the implementation class that
 * IProperties' static constructor found, through its no-argument constructor, and wraps it as
 * IBuilder; its setters pass values to the Java builder's setCommandTimeout,
 * setDeferCertificateTrustToPlatform, setRegion and setUseProxy, and CreateProperties yields the
 * IProperties value that IConversationsClient.Create accepts. IBuilderInvoker carries each call to
 * the Java object, resolving method IDs lazily against the object's concrete class. The static n_
 * methods and their cached delegates serve the opposite direction, when Java calls these methods
 * on a managed implementation.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        public partial interface IProperties
        {
            /// <summary>
            /// Reading _clientPropertiesBuilderClass runs IProperties' static constructor first, so
            /// the class handle is set before CreateInstance uses it. The new local reference is
            /// owned by the returned wrapper through TransferLocalRef. Example:
            /// NewBuilder().SetCommandTimeout(IProperties.MinCommandTimeout).CreateProperties().
            /// </summary>
            public static IBuilder NewBuilder ()
            {
                return Java.Lang.Object.GetObject<IConversationsClient.IProperties.IBuilder> (JNIEnv.CreateInstance (_clientPropertiesBuilderClass, "()V"), JniHandleOwnership.TransferLocalRef);
            }

            [Register ("com/twilio/conversations/ConversationsClient$Properties$Builder", "", "Twilio.Conversations.IConversationsClient/IProperties/IBuilderInvoker")]
            public interface IBuilder : IJavaObject, IDisposable, IJavaPeerable {
                /// <summary>
                /// Produces the IProperties value from the Java builder; call it after the setters,
                /// since the setters act on the builder, not on properties already created.
                /// </summary>
                [Register ("createProperties", "()Lcom/twilio/conversations/ConversationsClient$Properties;", "GetCreatePropertiesHandler:Twilio.Conversations.IConversationsClient/IProperties/IBuilderInvoker, Twilio.Conversations.Droid")]
                IConversationsClient.IProperties CreateProperties ();

                /// <summary>
                /// No range check is made in .NET; the int reaches Java as given, and
                /// IProperties.MinCommandTimeout (10000) and DefaultCommandTimeout (90000) are
                /// available to compare against.
                /// </summary>
                [Register ("setCommandTimeout", "(I)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;", "GetSetCommandTimeout_IHandler:Twilio.Conversations.IConversationsClient/IProperties/IBuilderInvoker, Twilio.Conversations.Droid")]
                IBuilder SetCommandTimeout (int commandTimeout);

                [Register ("setDeferCertificateTrustToPlatform", "(Z)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;", "GetSetDeferCertificateTrustToPlatform_ZHandler:Twilio.Conversations.IConversationsClient/IProperties/IBuilderInvoker, Twilio.Conversations.Droid")]
                IBuilder SetDeferCertificateTrustToPlatform (bool defer);

                [Register ("setRegion", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;", "GetSetRegion_Ljava_lang_String_Handler:Twilio.Conversations.IConversationsClient/IProperties/IBuilderInvoker, Twilio.Conversations.Droid")]
                IBuilder SetRegion (string region);

                [Register ("setUseProxy", "(Z)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;", "GetSetUseProxy_ZHandler:Twilio.Conversations.IConversationsClient/IProperties/IBuilderInvoker, Twilio.Conversations.Droid")]
                IBuilder SetUseProxy (bool useProxy);
            } // IBuilder

            [Register ("com/twilio/conversations/ConversationsClient$Properties$Builder", DoNotGenerateAcw = true)]
            internal class IBuilderInvoker : Java.Lang.Object, IBuilder {
                /// <summary>
                /// Lookup for the Java Builder interface; it supplies java_class_ref for Validate
                /// and the peer metadata, while method IDs come from class_ref.
                /// </summary>
                static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient$Properties$Builder", typeof (IBuilderInvoker));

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
                    // Uses the wrapped object's own class, so this reflects the concrete builder,
                    // not the interface.
                    get { return class_ref; }
                }

                [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
                [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
                protected override Type ThresholdType {
                    get { return _members.ManagedPeerType; }
                }

                /// <summary>
                /// Global reference to the concrete builder class, created in the constructor,
                /// released in Dispose, and used for every method ID lookup below.
                /// </summary>
                IntPtr class_ref;

                /// <summary>
                /// Maps a JNI handle to an IBuilder peer; the interface's Register attribute names
                /// IBuilderInvoker as the type to create when no managed peer exists.
                /// </summary>
                public static IBuilder GetObject (IntPtr handle, JniHandleOwnership transfer)
                {
                    return Java.Lang.Object.GetObject<IBuilder> (handle, transfer);
                }

                /// <summary>
                /// Rejects a handle that is not a Java Builder with an InvalidCastException naming
                /// its actual class, before the base constructor takes ownership.
                /// </summary>
                static IntPtr Validate (IntPtr handle)
                {
                    if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                        throw new InvalidCastException ("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance (handle) + "' to type 'com.twilio.conversations.ConversationsClient.Properties.Builder'.");
                    return handle;
                }

                /// <summary>
                /// Frees the class global reference at most once, since the field is zeroed, then
                /// lets the base release the object handle.
                /// </summary>
                protected override void Dispose (bool disposing)
                {
                    if (class_ref != IntPtr.Zero)
                        JNIEnv.DeleteGlobalRef (class_ref);
                    class_ref = IntPtr.Zero;
                    base.Dispose (disposing);
                }

                /// <summary>
                /// The class local reference is turned into a global one because class_ref is kept
                /// past this call, then the local reference is deleted.
                /// </summary>
                public IBuilderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
                {
                    IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                    class_ref = JNIEnv.NewGlobalRef (local_ref);
                    JNIEnv.DeleteLocalRef (local_ref);
                }

                static Delegate cb_createProperties;
#pragma warning disable 0169
                static Delegate GetCreatePropertiesHandler ()
                {
                    if (cb_createProperties == null)
                        cb_createProperties = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateProperties);
                    return cb_createProperties;
                }

                /// <summary>
                /// Called when Java invokes createProperties on a managed IBuilder; the managed
                /// result goes back to Java as a new local reference.
                /// </summary>
                static IntPtr n_CreateProperties (IntPtr jnienv, IntPtr native__this)
                {
                    IBuilder __this = Java.Lang.Object.GetObject<IBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                    return JNIEnv.ToLocalJniHandle (__this.CreateProperties ());
                }
#pragma warning restore 0169

                IntPtr id_createProperties;

                /// <summary>
                /// The method ID is looked up on the first call only; the returned local reference
                /// is owned by the new IProperties wrapper.
                /// </summary>
                public IProperties CreateProperties ()
                {
                    if (id_createProperties == IntPtr.Zero)
                        id_createProperties = JNIEnv.GetMethodID (class_ref, "createProperties", "()Lcom/twilio/conversations/ConversationsClient$Properties;");
                    return Java.Lang.Object.GetObject<IConversationsClient.IProperties> (JNIEnv.CallObjectMethod  (Handle, id_createProperties), JniHandleOwnership.TransferLocalRef);
                }

                static Delegate cb_setCommandTimeout_I;
#pragma warning disable 0169
                static Delegate GetSetCommandTimeout_IHandler ()
                {
                    if (cb_setCommandTimeout_I == null)
                        cb_setCommandTimeout_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_SetCommandTimeout_I);
                    return cb_setCommandTimeout_I;
                }

                /// <summary>
                /// commandTimeout arrives as a plain int, so no conversion is needed before the
                /// managed setter runs.
                /// </summary>
                static IntPtr n_SetCommandTimeout_I (IntPtr jnienv, IntPtr native__this, int commandTimeout)
                {
                    IBuilder __this = Java.Lang.Object.GetObject<IBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                    return JNIEnv.ToLocalJniHandle (__this.SetCommandTimeout (commandTimeout));
                }
#pragma warning restore 0169

                IntPtr id_setCommandTimeout_I;

                /// <summary>
                /// Each setter returns whatever builder Java returns, wrapped through GetObject,
                /// and chaining continues on that result.
                /// </summary>
                public unsafe IBuilder SetCommandTimeout (int commandTimeout)
                {
                    if (id_setCommandTimeout_I == IntPtr.Zero)
                        id_setCommandTimeout_I = JNIEnv.GetMethodID (class_ref, "setCommandTimeout", "(I)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;");
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (commandTimeout);
                    return Java.Lang.Object.GetObject<IConversationsClient.IProperties.IBuilder> (JNIEnv.CallObjectMethod  (Handle, id_setCommandTimeout_I, __args), JniHandleOwnership.TransferLocalRef);
                }

                static Delegate cb_setDeferCertificateTrustToPlatform_Z;
#pragma warning disable 0169
                static Delegate GetSetDeferCertificateTrustToPlatform_ZHandler ()
                {
                    if (cb_setDeferCertificateTrustToPlatform_Z == null)
                        cb_setDeferCertificateTrustToPlatform_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_SetDeferCertificateTrustToPlatform_Z);
                    return cb_setDeferCertificateTrustToPlatform_Z;
                }

                /// <summary>
                /// Java's boolean arrives already marshalled to a C# bool for the managed setter.
                /// </summary>
                static IntPtr n_SetDeferCertificateTrustToPlatform_Z (IntPtr jnienv, IntPtr native__this, bool defer)
                {
                    IBuilder __this = Java.Lang.Object.GetObject<IBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                    return JNIEnv.ToLocalJniHandle (__this.SetDeferCertificateTrustToPlatform (defer));
                }
#pragma warning restore 0169

                IntPtr id_setDeferCertificateTrustToPlatform_Z;

                /// <summary>
                /// defer travels as a JNI boolean; no Java objects are created for it, so nothing
                /// needs freeing afterwards.
                /// </summary>
                public unsafe IBuilder SetDeferCertificateTrustToPlatform (bool defer)
                {
                    if (id_setDeferCertificateTrustToPlatform_Z == IntPtr.Zero)
                        id_setDeferCertificateTrustToPlatform_Z = JNIEnv.GetMethodID (class_ref, "setDeferCertificateTrustToPlatform", "(Z)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;");
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (defer);
                    return Java.Lang.Object.GetObject<IConversationsClient.IProperties.IBuilder> (JNIEnv.CallObjectMethod  (Handle, id_setDeferCertificateTrustToPlatform_Z, __args), JniHandleOwnership.TransferLocalRef);
                }

                static Delegate cb_setRegion_Ljava_lang_String_;
#pragma warning disable 0169
                static Delegate GetSetRegion_Ljava_lang_String_Handler ()
                {
                    if (cb_setRegion_Ljava_lang_String_ == null)
                        cb_setRegion_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetRegion_Ljava_lang_String_);
                    return cb_setRegion_Ljava_lang_String_;
                }

                /// <summary>
                /// The incoming region string stays owned by Java (DoNotTransfer); only a managed
                /// copy is passed on.
                /// </summary>
                static IntPtr n_SetRegion_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_region)
                {
                    IBuilder __this = Java.Lang.Object.GetObject<IBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                    string region = JNIEnv.GetString (native_region, JniHandleOwnership.DoNotTransfer);
                    return JNIEnv.ToLocalJniHandle (__this.SetRegion (region));
                }
#pragma warning restore 0169

                IntPtr id_setRegion_Ljava_lang_String_;

                /// <summary>
                /// region is copied to a Java string for the call and deleted after the returned
                /// builder has been wrapped.
                /// </summary>
                public unsafe IBuilder SetRegion (string region)
                {
                    if (id_setRegion_Ljava_lang_String_ == IntPtr.Zero)
                        id_setRegion_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setRegion", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;");
                    IntPtr native_region = JNIEnv.NewString (region);
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (native_region);
                    var __rm = Java.Lang.Object.GetObject<IConversationsClient.IProperties.IBuilder> (JNIEnv.CallObjectMethod  (Handle, id_setRegion_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                    JNIEnv.DeleteLocalRef (native_region);
                    return __rm;
                }

                static Delegate cb_setUseProxy_Z;
#pragma warning disable 0169
                static Delegate GetSetUseProxy_ZHandler ()
                {
                    if (cb_setUseProxy_Z == null)
                        cb_setUseProxy_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_SetUseProxy_Z);
                    return cb_setUseProxy_Z;
                }

                /// <summary>
                /// Java-to-managed path for setUseProxy; the managed builder returned by
                /// SetUseProxy is handed back as a new local reference.
                /// </summary>
                static IntPtr n_SetUseProxy_Z (IntPtr jnienv, IntPtr native__this, bool useProxy)
                {
                    IBuilder __this = Java.Lang.Object.GetObject<IBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                    return JNIEnv.ToLocalJniHandle (__this.SetUseProxy (useProxy));
                }
#pragma warning restore 0169

                IntPtr id_setUseProxy_Z;

                /// <summary>
                /// The method ID is cached after the first call, so later calls on this invoker
                /// skip the lookup.
                /// </summary>
                public unsafe IBuilder SetUseProxy (bool useProxy)
                {
                    if (id_setUseProxy_Z == IntPtr.Zero)
                        id_setUseProxy_Z = JNIEnv.GetMethodID (class_ref, "setUseProxy", "(Z)Lcom/twilio/conversations/ConversationsClient$Properties$Builder;");
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (useProxy);
                    return Java.Lang.Object.GetObject<IConversationsClient.IProperties.IBuilder> (JNIEnv.CallObjectMethod  (Handle, id_setUseProxy_Z, __args), JniHandleOwnership.TransferLocalRef);
                }
            } // IProperties.IBuilderInvoker
        } // IProperties
    } // IConversationsClient
}
