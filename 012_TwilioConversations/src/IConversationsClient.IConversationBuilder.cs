/*
 * Binds the Java ConversationsClient$ConversationBuilder interface so .NET code can give a new
 * conversation a friendly name, unique name and attributes and then build it. IConversationBuilder
 * declares the Java methods, each tied by its Register attribute to a Java name, signature and
 * connector in IConversationBuilderInvoker, and adds BuildAsync, which turns the callback-based
 * Build into an awaitable task. IConversationBuilderInvoker wraps a Java builder that arrives as a
 * bare handle: it checks the handle's type, keeps a global reference to the object's class, looks
 * up each method ID on first use and makes the JNI call, while its static n_ methods carry calls
 * made from Java back into managed implementations.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Threading.Tasks;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        [Register ("com/twilio/conversations/ConversationsClient$ConversationBuilder", "", "Twilio.Conversations.IConversationsClient/IConversationBuilderInvoker")]
        public interface IConversationBuilder : IJavaObject, IDisposable, IJavaPeerable {
            /// <summary>
            /// Starts creation on the Java side; the new conversation is reported only through
            /// listener, not returned.
            /// </summary>
            [Register ("build", "(Lcom/twilio/conversations/CallbackListener;)V", "GetBuild_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IConversationsClient/IConversationBuilderInvoker, Twilio.Conversations.Droid")]
            void Build (ICallbackListener listener);

            /// <summary>
            /// Each With method returns a builder from Java so calls can be chained, e.g.
            /// WithFriendlyName("a").WithUniqueName("b").Build(listener).
            /// </summary>
            [Register ("withAttributes", "(Lcom/twilio/conversations/Attributes;)Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;", "GetWithAttributes_Lcom_twilio_conversations_Attributes_Handler:Twilio.Conversations.IConversationsClient/IConversationBuilderInvoker, Twilio.Conversations.Droid")]
            IConversationBuilder WithAttributes (JsonAttributes attributes);

            [Register ("withFriendlyName", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;", "GetWithFriendlyName_Ljava_lang_String_Handler:Twilio.Conversations.IConversationsClient/IConversationBuilderInvoker, Twilio.Conversations.Droid")]
            IConversationBuilder WithFriendlyName (string friendlyName);

            [Register ("withUniqueName", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;", "GetWithUniqueName_Ljava_lang_String_Handler:Twilio.Conversations.IConversationsClient/IConversationBuilderInvoker, Twilio.Conversations.Droid")]
            IConversationBuilder WithUniqueName (string uniqueName);

            /// <summary>
            /// Default interface method: it hands Build a new AsyncCallbackListener and awaits that
            /// listener's GetResultAsync, so every implementation, Java-backed or managed, gets the
            /// async form without writing it. The task's outcome comes from that listener.
            /// </summary>
            public async Task<IConversation> BuildAsync () {
                var listener = new AsyncCallbackListener<IConversation> ();
                Build (listener);
                return await listener.GetResultAsync ();
            }
        } // IConversationBuilder

        [Register ("com/twilio/conversations/ConversationsClient$ConversationBuilder", DoNotGenerateAcw = true)]
        internal class IConversationBuilderInvoker : Java.Lang.Object, IConversationBuilder {
            /// <summary>
            /// Lookup for the Java interface itself. Here it supplies java_class_ref for Validate
            /// and the peer metadata, while method IDs are resolved against class_ref instead.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/ConversationsClient$ConversationBuilder", typeof (IConversationBuilderInvoker));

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
                // Returns the concrete class of the wrapped object, not the interface class, so it
                // is zero once Dispose has run.
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Global reference to the wrapped object's concrete Java class, set in the constructor
            /// and released in Dispose; every GetMethodID lookup below uses it.
            /// </summary>
            IntPtr class_ref;

            /// <summary>
            /// Maps a JNI handle to an IConversationBuilder peer; the Register attribute on the
            /// interface names this invoker as the type to create when no managed peer exists yet.
            /// </summary>
            public static IConversationBuilder GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<IConversationBuilder> (handle, transfer);
            }

            /// <summary>
            /// Runs before the base constructor takes the handle, so a handle of the wrong Java
            /// type is rejected with an InvalidCastException naming its real class and no peer is
            /// created for it.
            /// </summary>
            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException ("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance (handle) + "' to type 'com.twilio.conversations.ConversationsClient.ConversationBuilder'.");
                return handle;
            }

            /// <summary>
            /// Deletes the global class reference once; zeroing it makes a second Dispose skip the
            /// delete. base.Dispose then releases the object handle itself.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (class_ref);
                class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// GetObjectClass yields a local reference, which is promoted to a global one because
            /// class_ref must outlive this call; the local copy is then dropped.
            /// </summary>
            public IConversationBuilderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                class_ref = JNIEnv.NewGlobalRef (local_ref);
                JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Delegate for Java-side calls to build, created once by the connector below and then
            /// reused.
            /// </summary>
            static Delegate cb_build_Lcom_twilio_conversations_CallbackListener_;
#pragma warning disable 0169
            static Delegate GetBuild_Lcom_twilio_conversations_CallbackListener_Handler ()
            {
                if (cb_build_Lcom_twilio_conversations_CallbackListener_ == null)
                    cb_build_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Build_Lcom_twilio_conversations_CallbackListener_);
                return cb_build_Lcom_twilio_conversations_CallbackListener_;
            }

            /// <summary>
            /// Called when Java invokes build on a managed implementation. Both handles stay owned
            /// by the caller (DoNotTransfer) and are mapped to managed peers before the managed
            /// Build runs.
            /// </summary>
            static void n_Build_Lcom_twilio_conversations_CallbackListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
            {
                IConversationBuilder __this = global::Java.Lang.Object.GetObject<IConversationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                ICallbackListener listener = global::Java.Lang.Object.GetObject<ICallbackListener> (native_listener, JniHandleOwnership.DoNotTransfer);
                __this.Build (listener);
            }
#pragma warning restore 0169

            /// <summary>
            /// Method ID cached per invoker instance; zero means it has not been looked up yet.
            /// </summary>
            IntPtr id_build_Lcom_twilio_conversations_CallbackListener_;

            /// <summary>
            /// A null listener is sent as a Java null. Otherwise listener must derive from
            /// Java.Lang.Object, or the cast throws InvalidCastException before any Java call.
            /// </summary>
            public unsafe void Build (ICallbackListener listener)
            {
                if (id_build_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
                    id_build_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID (class_ref, "build", "(Lcom/twilio/conversations/CallbackListener;)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
                JNIEnv.CallVoidMethod (Handle, id_build_Lcom_twilio_conversations_CallbackListener_, __args);
            }

            static Delegate cb_withAttributes_Lcom_twilio_conversations_Attributes_;
#pragma warning disable 0169
            static Delegate GetWithAttributes_Lcom_twilio_conversations_Attributes_Handler ()
            {
                if (cb_withAttributes_Lcom_twilio_conversations_Attributes_ == null)
                    cb_withAttributes_Lcom_twilio_conversations_Attributes_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_WithAttributes_Lcom_twilio_conversations_Attributes_);
                return cb_withAttributes_Lcom_twilio_conversations_Attributes_;
            }

            /// <summary>
            /// Java-to-managed path for withAttributes: the managed result is turned into a new
            /// local reference that Java receives as the return value.
            /// </summary>
            static IntPtr n_WithAttributes_Lcom_twilio_conversations_Attributes_ (IntPtr jnienv, IntPtr native__this, IntPtr native_attributes)
            {
                IConversationBuilder __this = global::Java.Lang.Object.GetObject<IConversationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                JsonAttributes attributes = global::Java.Lang.Object.GetObject<JsonAttributes> (native_attributes, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.WithAttributes (attributes));
            }
#pragma warning restore 0169

            IntPtr id_withAttributes_Lcom_twilio_conversations_Attributes_;

            /// <summary>
            /// Attributes are passed by their existing handle, with no copy made. The Java call
            /// returns a local reference that the returned wrapper takes over through
            /// TransferLocalRef.
            /// </summary>
            public unsafe IConversationBuilder WithAttributes (JsonAttributes attributes)
            {
                if (id_withAttributes_Lcom_twilio_conversations_Attributes_ == IntPtr.Zero)
                    id_withAttributes_Lcom_twilio_conversations_Attributes_ = JNIEnv.GetMethodID (class_ref, "withAttributes", "(Lcom/twilio/conversations/Attributes;)Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (attributes == null ? IntPtr.Zero : attributes.Handle);
                return global::Java.Lang.Object.GetObject<IConversationsClient.IConversationBuilder> (JNIEnv.CallObjectMethod  (Handle, id_withAttributes_Lcom_twilio_conversations_Attributes_, __args), JniHandleOwnership.TransferLocalRef);
            }

            static Delegate cb_withFriendlyName_Ljava_lang_String_;
#pragma warning disable 0169
            static Delegate GetWithFriendlyName_Ljava_lang_String_Handler ()
            {
                if (cb_withFriendlyName_Ljava_lang_String_ == null)
                    cb_withFriendlyName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_WithFriendlyName_Ljava_lang_String_);
                return cb_withFriendlyName_Ljava_lang_String_;
            }

            /// <summary>
            /// Java strings arriving here stay owned by Java; GetString only copies the text into a
            /// managed string.
            /// </summary>
            static IntPtr n_WithFriendlyName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_friendlyName)
            {
                IConversationBuilder __this = global::Java.Lang.Object.GetObject<IConversationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string friendlyName = JNIEnv.GetString (native_friendlyName, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.WithFriendlyName (friendlyName));
            }
#pragma warning restore 0169

            IntPtr id_withFriendlyName_Ljava_lang_String_;

            /// <summary>
            /// friendlyName is copied into a Java string, passed, and deleted only after the
            /// returned builder has been wrapped.
            /// </summary>
            public unsafe IConversationBuilder WithFriendlyName (string friendlyName)
            {
                if (id_withFriendlyName_Ljava_lang_String_ == IntPtr.Zero)
                    id_withFriendlyName_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "withFriendlyName", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;");
                IntPtr native_friendlyName = JNIEnv.NewString (friendlyName);
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_friendlyName);
                var __rm = global::Java.Lang.Object.GetObject<IConversationsClient.IConversationBuilder> (JNIEnv.CallObjectMethod  (Handle, id_withFriendlyName_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.DeleteLocalRef (native_friendlyName);
                return __rm;
            }

            static Delegate cb_withUniqueName_Ljava_lang_String_;
#pragma warning disable 0169
            static Delegate GetWithUniqueName_Ljava_lang_String_Handler ()
            {
                if (cb_withUniqueName_Ljava_lang_String_ == null)
                    cb_withUniqueName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_WithUniqueName_Ljava_lang_String_);
                return cb_withUniqueName_Ljava_lang_String_;
            }

            /// <summary>
            /// Same shape as the friendly-name handler: copy the Java string, call the managed
            /// WithUniqueName, return its result as a local reference.
            /// </summary>
            static IntPtr n_WithUniqueName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_uniqueName)
            {
                IConversationBuilder __this = global::Java.Lang.Object.GetObject<IConversationBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string uniqueName = JNIEnv.GetString (native_uniqueName, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.WithUniqueName (uniqueName));
            }
#pragma warning restore 0169

            IntPtr id_withUniqueName_Ljava_lang_String_;

            /// <summary>
            /// Like WithFriendlyName, the Java copy of uniqueName lives only for the call and is
            /// deleted after the result is wrapped.
            /// </summary>
            public unsafe IConversationBuilder WithUniqueName (string uniqueName)
            {
                if (id_withUniqueName_Ljava_lang_String_ == IntPtr.Zero)
                    id_withUniqueName_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "withUniqueName", "(Ljava/lang/String;)Lcom/twilio/conversations/ConversationsClient$ConversationBuilder;");
                IntPtr native_uniqueName = JNIEnv.NewString (uniqueName);
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_uniqueName);
                var __rm = global::Java.Lang.Object.GetObject<IConversationsClient.IConversationBuilder> (JNIEnv.CallObjectMethod  (Handle, id_withUniqueName_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.DeleteLocalRef (native_uniqueName);
                return __rm;
            }
        }
    } // IConversationsClient
}
