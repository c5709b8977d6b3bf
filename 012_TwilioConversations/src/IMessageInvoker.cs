/*
 * Wraps an existing Java Message object reached through JNI so managed code can use it as
 * IMessage, and also gives Java a way to call into any managed IMessage implementation.
 * Construction checks the handle against the Java Message class and keeps a global reference to
 * the object's own runtime class; every Java method ID is then looked up against that class on
 * first use and cached in a per-instance field. Each Java method has three matching pieces here.
 * The public member calls Java and wraps what comes back. A static n_ method is where calls from
 * Java land, and it forwards to the managed implementation. A static handler getter builds and
 * caches the marshaling delegate for that n_ method. Local references made for arguments are
 * deleted after each call, and Dispose releases the class reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Twilio.Conversations
{
    /// <summary>
    /// Binds this class to the Java type name. DoNotGenerateAcw set to true means no Java-side
    /// callable wrapper is produced for it, because it only wraps Java instances that already
    /// exist.
    /// </summary>
    [Register("com/twilio/conversations/Message", DoNotGenerateAcw = true)]
    internal class IMessageInvoker : Java.Lang.Object, IMessage
    {
        /// <summary>
        /// Peer-member data keyed by the Java class name and shared by every instance. It supplies
        /// JniPeerMembers, ThresholdType and the class handle that Validate checks against.
        /// </summary>
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/twilio/conversations/Message", typeof(IMessageInvoker));

        /// <summary>
        /// Global reference to the runtime class of this particular wrapped object, which may be a
        /// subclass of Message. Every GetMethodID call below resolves against it. It is set in the
        /// constructor and is IntPtr.Zero again after Dispose.
        /// </summary>
        private IntPtr class_ref;

        /// <summary>
        /// Each cb_ field is static and holds one marshaling delegate shared by all instances. Each
        /// id_ field is per instance and holds a JNI method ID that stays IntPtr.Zero until the
        /// matching member is first used. Every Java method has one such pair.
        /// </summary>
        private static Delegate cb_getAggregatedDeliveryReceipt;
        private IntPtr id_getAggregatedDeliveryReceipt;
        private static Delegate cb_getAttachedMedia;
        private IntPtr id_getAttachedMedia;
        private static Delegate cb_getAttributes;
        private IntPtr id_getAttributes;
        private static Delegate cb_getAuthor;
        private IntPtr id_getAuthor;
        private static Delegate cb_getBody;
        private IntPtr id_getBody;
        private static Delegate cb_getConversation;
        private IntPtr id_getConversation;
        private static Delegate cb_getConversationSid;
        private IntPtr id_getConversationSid;
        private static Delegate cb_getDateCreated;
        private IntPtr id_getDateCreated;
        private static Delegate cb_getDateCreatedAsDate;
        private IntPtr id_getDateCreatedAsDate;
        private static Delegate cb_getDateUpdated;
        private IntPtr id_getDateUpdated;
        private static Delegate cb_getDateUpdatedAsDate;
        private IntPtr id_getDateUpdatedAsDate;
        /// <summary>
        /// This pair serves the no-argument getEmailBody. The overload that takes a content type
        /// has its own pair further down, because the two Java methods have different signatures
        /// and therefore different method IDs.
        /// </summary>
        private static Delegate cb_getEmailBody;
        private IntPtr id_getEmailBody;
        private static Delegate cb_getEmailHistory;
        private IntPtr id_getEmailHistory;
        private static Delegate cb_getLastUpdatedBy;
        private IntPtr id_getLastUpdatedBy;
        /// <summary>
        /// The getter for this slot returns a primitive long, so its delegate and call use the
        /// long-returning forms rather than the object-handle forms used by the other getters.
        /// </summary>
        private static Delegate cb_getMessageIndex;
        private IntPtr id_getMessageIndex;
        private static Delegate cb_getParticipant;
        private IntPtr id_getParticipant;
        private static Delegate cb_getParticipantSid;
        private IntPtr id_getParticipantSid;
        private static Delegate cb_getSid;
        private IntPtr id_getSid;
        private static Delegate cb_getSubject;
        private IntPtr id_getSubject;
        /// <summary>
        /// The long suffixes spell out the Java parameter types. This keeps overloads with the same
        /// Java name, such as getEmailBody and getEmailHistory with and without a String, in
        /// separate cache slots.
        /// </summary>
        private static Delegate cb_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_;
        private IntPtr id_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Cache slot for getEmailBody(String), which is distinct from the no-argument getEmailBody
        /// slot above.
        /// </summary>
        private static Delegate cb_getEmailBody_Ljava_lang_String_;
        private IntPtr id_getEmailBody_Ljava_lang_String_;
        private static Delegate cb_getEmailHistory_Ljava_lang_String_;
        private IntPtr id_getEmailHistory_Ljava_lang_String_;
        private static Delegate cb_getMediaByCategories_Ljava_util_Set_;
        private IntPtr id_getMediaByCategories_Ljava_util_Set_;
        private static Delegate cb_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_;
        private IntPtr id_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_;
        private static Delegate cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
        private IntPtr id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
        private static Delegate cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
        private IntPtr id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
        private static Delegate cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        private IntPtr id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        private static Delegate cb_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        private IntPtr id_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;

        /// <summary>
        /// Handle of the Java Message class itself, taken from _members. Validate uses it for the
        /// instance check. It differs from class_ref, which is the concrete class of one wrapped
        /// object.
        /// </summary>
        private static IntPtr java_class_ref
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// Returns the shared _members so the base class resolves members through the Message class
        /// metadata.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        /// <summary>
        /// Reports the per-instance class_ref to the base class. After Dispose this returns
        /// IntPtr.Zero, because Dispose clears the field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        /// <summary>
        /// The managed peer type recorded in _members, which is IMessageInvoker because of how
        /// _members is constructed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Returns the managed IMessage for a raw JNI handle. The transfer value tells the runtime
        /// whether it takes over the passed reference or leaves it with the caller.
        /// </summary>
        public static IMessage GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return Java.Lang.Object.GetObject<IMessage>(handle, transfer);
        }

        /// <summary>
        /// Runs inside the base constructor call, before the object adopts the handle, so a handle
        /// of the wrong Java type is never wrapped.
        /// </summary>
        private static IntPtr Validate(IntPtr handle)
        {
            // When the object is not an instance of Message, this throws InvalidCastException, and
            // the message names the object's actual Java class. Otherwise the handle is returned
            // unchanged, which lets Validate be used inline in the constructor's base call.
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) +
                                               "' to type 'com.twilio.conversations.Message'.");
            return handle;
        }

        /// <summary>
        /// Releases the class reference before the base class releases the object's own handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The zero check together with the reset below makes a repeated Dispose harmless. The
            // first call deletes the global reference and stores zero, and a second call sees zero
            // and skips the delete.
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Because Validate runs as the argument to the base constructor, an invalid handle throws
        /// before any state of this object is set up.
        /// </summary>
        public IMessageInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            // GetObjectClass returns a local reference, which is only valid in the current native
            // frame. It is promoted to a global reference on the next line so it stays usable
            // across later calls, and the local reference is then deleted so it does not occupy a
            // local slot.
            var localRef = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(localRef);
            JNIEnv.DeleteLocalRef(localRef);
        }

        /// <summary>
        /// Builds the delegate for n_GetAggregatedDeliveryReceipt on first request and reuses it
        /// afterwards. The static field keeps the delegate reachable, so native code holding it
        /// never calls a collected delegate. The PP_L shape matches n_'s parameters of environment
        /// and this, and its object-handle return.
        /// </summary>
        private static Delegate GetGetAggregatedDeliveryReceiptHandler()
        {
            if (cb_getAggregatedDeliveryReceipt == null)
                cb_getAggregatedDeliveryReceipt = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAggregatedDeliveryReceipt));
            return cb_getAggregatedDeliveryReceipt;
        }

        /// <summary>
        /// Entry point for calls coming from Java. It finds the managed peer for native__this with
        /// DoNotTransfer because the Java caller still owns that reference. It then reads the
        /// managed property and returns the result as a new local reference, which JNI frees when
        /// the native call returns to Java.
        /// </summary>
        private static IntPtr n_GetAggregatedDeliveryReceipt(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.AggregatedDeliveryReceipt);
        }

        /// <summary>
        /// Calls the Java getter on the wrapped object and wraps the returned receipt object.
        /// </summary>
        public AggregatedDeliveryReceipt AggregatedDeliveryReceipt
        {
            get
            {
                // The method ID is looked up only while the cached value is IntPtr.Zero, so each
                // instance does one lookup per member. The signature declares no arguments and an
                // AggregatedDeliveryReceipt return.
                if (id_getAggregatedDeliveryReceipt == IntPtr.Zero)
                    id_getAggregatedDeliveryReceipt = JNIEnv.GetMethodID(class_ref, "getAggregatedDeliveryReceipt",
                        "()Lcom/twilio/conversations/AggregatedDeliveryReceipt;");
                // CallObjectMethod yields a local reference. TransferLocalRef hands it to
                // GetObject, which becomes responsible for releasing it, so the getter never
                // deletes it itself.
                return Java.Lang.Object.GetObject<AggregatedDeliveryReceipt>(
                    JNIEnv.CallObjectMethod(Handle, id_getAggregatedDeliveryReceipt), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetAttachedMediaHandler()
        {
            if (cb_getAttachedMedia == null)
                cb_getAttachedMedia = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAttachedMedia));
            return cb_getAttachedMedia;
        }

        /// <summary>
        /// The managed list is turned into a Java list handle before it is returned to the Java
        /// caller.
        /// </summary>
        private static IntPtr n_GetAttachedMedia(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // JavaList converts the managed IList of media into a local Java list reference for
            // the return value.
            return JavaList<IMedia>.ToLocalJniHandle(__this.AttachedMedia);
        }

        /// <summary>
        /// Calls getAttachedMedia, which returns a java.util.List, and exposes the result as an
        /// IList of IMedia.
        /// </summary>
        public IList<IMedia> AttachedMedia
        {
            get
            {
                if (id_getAttachedMedia == IntPtr.Zero)
                    id_getAttachedMedia = JNIEnv.GetMethodID(class_ref, "getAttachedMedia", "()Ljava/util/List;");
                // FromJniHandle wraps the Java list handle and takes ownership of the local
                // reference it was given.
                return JavaList<IMedia>.FromJniHandle(JNIEnv.CallObjectMethod(Handle, id_getAttachedMedia),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetAttributesHandler()
        {
            if (cb_getAttributes == null)
                cb_getAttributes = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAttributes));
            return cb_getAttributes;
        }

        /// <summary>
        /// Returns the attributes object from the managed implementation as a local reference for
        /// the Java caller.
        /// </summary>
        private static IntPtr n_GetAttributes(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Attributes);
        }

        /// <summary>
        /// The Java return type Attributes surfaces on the managed side as JsonAttributes.
        /// </summary>
        public JsonAttributes Attributes
        {
            get
            {
                if (id_getAttributes == IntPtr.Zero)
                    id_getAttributes = JNIEnv.GetMethodID(class_ref, "getAttributes", "()Lcom/twilio/conversations/Attributes;");
                // Wraps the returned Attributes reference and takes ownership of it in the same
                // way the other object getters do.
                return Java.Lang.Object.GetObject<JsonAttributes>(JNIEnv.CallObjectMethod(Handle, id_getAttributes),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetAuthorHandler()
        {
            if (cb_getAuthor == null)
                cb_getAuthor = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAuthor));
            return cb_getAuthor;
        }

        /// <summary>
        /// The managed string is copied into a new Java string, and that local reference is what
        /// Java receives.
        /// </summary>
        private static IntPtr n_GetAuthor(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.Author);
        }

        /// <summary>
        /// Reads the author string from the Java object.
        /// </summary>
        public string Author
        {
            get
            {
                if (id_getAuthor == IntPtr.Zero)
                    id_getAuthor = JNIEnv.GetMethodID(class_ref, "getAuthor", "()Ljava/lang/String;");
                // GetString reads the Java string into a managed string, and TransferLocalRef lets
                // it release the local reference afterwards.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getAuthor), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetBodyHandler()
        {
            if (cb_getBody == null)
                cb_getBody = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetBody));
            return cb_getBody;
        }

        /// <summary>
        /// Forwards a Java call for getBody to the managed implementation and returns the body as a
        /// Java string.
        /// </summary>
        private static IntPtr n_GetBody(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.Body);
        }

        /// <summary>
        /// Reads the message body text through getBody.
        /// </summary>
        public string Body
        {
            get
            {
                if (id_getBody == IntPtr.Zero)
                    id_getBody = JNIEnv.GetMethodID(class_ref, "getBody", "()Ljava/lang/String;");
                // Converts and releases the returned string reference in one step.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getBody), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetConversationHandler()
        {
            if (cb_getConversation == null)
                cb_getConversation = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetConversation));
            return cb_getConversation;
        }

        /// <summary>
        /// Returns the managed conversation object to Java as a local reference.
        /// </summary>
        private static IntPtr n_GetConversation(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Conversation);
        }

        /// <summary>
        /// Reads the owning conversation object through getConversation and wraps it as
        /// IConversation.
        /// </summary>
        public IConversation Conversation
        {
            get
            {
                if (id_getConversation == IntPtr.Zero)
                    id_getConversation = JNIEnv.GetMethodID(class_ref, "getConversation", "()Lcom/twilio/conversations/Conversation;");
                // The returned Conversation reference becomes owned by the IConversation wrapper.
                return Java.Lang.Object.GetObject<IConversation>(JNIEnv.CallObjectMethod(Handle, id_getConversation),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetConversationSidHandler()
        {
            if (cb_getConversationSid == null)
                cb_getConversationSid = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetConversationSid));
            return cb_getConversationSid;
        }

        /// <summary>
        /// Java callers of getConversationSid receive the managed string converted into a Java
        /// string.
        /// </summary>
        private static IntPtr n_GetConversationSid(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.ConversationSid);
        }

        /// <summary>
        /// String identifier of the conversation, read directly from Java. It is not derived from
        /// the Conversation property.
        /// </summary>
        public string ConversationSid
        {
            get
            {
                if (id_getConversationSid == IntPtr.Zero)
                    id_getConversationSid = JNIEnv.GetMethodID(class_ref, "getConversationSid", "()Ljava/lang/String;");
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getConversationSid), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetDateCreatedHandler()
        {
            if (cb_getDateCreated == null)
                cb_getDateCreated = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateCreated));
            return cb_getDateCreated;
        }

        /// <summary>
        /// Forwards the string form of the creation date from the managed implementation.
        /// </summary>
        private static IntPtr n_GetDateCreated(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.DateCreated);
        }

        /// <summary>
        /// String form of the creation date. No parsing happens here, and DateCreatedAsDate calls a
        /// separate Java method.
        /// </summary>
        public string DateCreated
        {
            get
            {
                if (id_getDateCreated == IntPtr.Zero)
                    id_getDateCreated = JNIEnv.GetMethodID(class_ref, "getDateCreated", "()Ljava/lang/String;");
                // The string returned by getDateCreated is converted as is.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getDateCreated), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetDateCreatedAsDateHandler()
        {
            if (cb_getDateCreatedAsDate == null)
                cb_getDateCreatedAsDate = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateCreatedAsDate));
            return cb_getDateCreatedAsDate;
        }

        /// <summary>
        /// Returns the managed Date value to Java as a local reference.
        /// </summary>
        private static IntPtr n_GetDateCreatedAsDate(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.DateCreatedAsDate);
        }

        /// <summary>
        /// Creation date as a java.util.Date wrapper, from getDateCreatedAsDate. It is separate
        /// from the string form above.
        /// </summary>
        public Java.Util.Date DateCreatedAsDate
        {
            get
            {
                if (id_getDateCreatedAsDate == IntPtr.Zero)
                    id_getDateCreatedAsDate = JNIEnv.GetMethodID(class_ref, "getDateCreatedAsDate", "()Ljava/util/Date;");
                // The Date reference is wrapped and owned by the returned Java.Util.Date object.
                return Java.Lang.Object.GetObject<Java.Util.Date>(JNIEnv.CallObjectMethod(Handle, id_getDateCreatedAsDate),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetDateUpdatedHandler()
        {
            if (cb_getDateUpdated == null)
                cb_getDateUpdated = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateUpdated));
            return cb_getDateUpdated;
        }

        /// <summary>
        /// Forwards the string form of the update date.
        /// </summary>
        private static IntPtr n_GetDateUpdated(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.DateUpdated);
        }

        /// <summary>
        /// String form of the last update date, read through getDateUpdated.
        /// </summary>
        public string DateUpdated
        {
            get
            {
                if (id_getDateUpdated == IntPtr.Zero)
                    id_getDateUpdated = JNIEnv.GetMethodID(class_ref, "getDateUpdated", "()Ljava/lang/String;");
                // Converts and releases the returned Java string.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getDateUpdated), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetDateUpdatedAsDateHandler()
        {
            if (cb_getDateUpdatedAsDate == null)
                cb_getDateUpdatedAsDate = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateUpdatedAsDate));
            return cb_getDateUpdatedAsDate;
        }

        /// <summary>
        /// Returns the managed update Date to Java as a local reference.
        /// </summary>
        private static IntPtr n_GetDateUpdatedAsDate(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.DateUpdatedAsDate);
        }

        /// <summary>
        /// Update date as a java.util.Date from getDateUpdatedAsDate, independent of the string
        /// form.
        /// </summary>
        public Java.Util.Date DateUpdatedAsDate
        {
            get
            {
                if (id_getDateUpdatedAsDate == IntPtr.Zero)
                    id_getDateUpdatedAsDate = JNIEnv.GetMethodID(class_ref, "getDateUpdatedAsDate", "()Ljava/util/Date;");
                // Wraps the returned Date reference and takes ownership of it.
                return Java.Lang.Object.GetObject<Java.Util.Date>(JNIEnv.CallObjectMethod(Handle, id_getDateUpdatedAsDate),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetEmailBodyHandler()
        {
            if (cb_getEmailBody == null)
                cb_getEmailBody = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetEmailBody));
            return cb_getEmailBody;
        }

        /// <summary>
        /// Java calls to the no-argument getEmailBody land here and return the managed media as a
        /// local reference.
        /// </summary>
        private static IntPtr n_GetEmailBody(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.EmailBody);
        }

        /// <summary>
        /// No-argument form of getEmailBody. The content-type overload is GetEmailBody(string)
        /// further down.
        /// </summary>
        public IMedia EmailBody
        {
            get
            {
                // The signature "()Lcom/twilio/conversations/Media;" selects the overload that
                // takes no parameters.
                if (id_getEmailBody == IntPtr.Zero)
                    id_getEmailBody = JNIEnv.GetMethodID(class_ref, "getEmailBody", "()Lcom/twilio/conversations/Media;");
                // Wraps the returned Media reference as IMedia.
                return Java.Lang.Object.GetObject<IMedia>(JNIEnv.CallObjectMethod(Handle, id_getEmailBody),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetEmailHistoryHandler()
        {
            if (cb_getEmailHistory == null)
                cb_getEmailHistory = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetEmailHistory));
            return cb_getEmailHistory;
        }

        /// <summary>
        /// Forwards the no-argument getEmailHistory call to the managed implementation.
        /// </summary>
        private static IntPtr n_GetEmailHistory(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.EmailHistory);
        }

        /// <summary>
        /// No-argument form of getEmailHistory. The content-type overload is
        /// GetEmailHistory(string).
        /// </summary>
        public IMedia EmailHistory
        {
            get
            {
                // Looks up the zero-parameter overload by its exact signature.
                if (id_getEmailHistory == IntPtr.Zero)
                    id_getEmailHistory = JNIEnv.GetMethodID(class_ref, "getEmailHistory", "()Lcom/twilio/conversations/Media;");
                // The returned Media reference is owned by the IMedia wrapper.
                return Java.Lang.Object.GetObject<IMedia>(JNIEnv.CallObjectMethod(Handle, id_getEmailHistory),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetLastUpdatedByHandler()
        {
            if (cb_getLastUpdatedBy == null)
                cb_getLastUpdatedBy = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetLastUpdatedBy));
            return cb_getLastUpdatedBy;
        }

        /// <summary>
        /// Forwards getLastUpdatedBy and returns a new Java string.
        /// </summary>
        private static IntPtr n_GetLastUpdatedBy(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.LastUpdatedBy);
        }

        /// <summary>
        /// Reads the last-updated-by string from the Java object.
        /// </summary>
        public string LastUpdatedBy
        {
            get
            {
                if (id_getLastUpdatedBy == IntPtr.Zero)
                    id_getLastUpdatedBy = JNIEnv.GetMethodID(class_ref, "getLastUpdatedBy", "()Ljava/lang/String;");
                // Converts and releases the returned string reference.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getLastUpdatedBy), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetMessageIndexHandler()
        {
            // PP_J matches n_GetMessageIndex, which takes the environment and this and returns a
            // long.
            if (cb_getMessageIndex == null)
                cb_getMessageIndex = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_J(n_GetMessageIndex));
            return cb_getMessageIndex;
        }

        /// <summary>
        /// The long is returned to Java as a primitive value, so no reference is created or
        /// released here.
        /// </summary>
        private static long n_GetMessageIndex(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.MessageIndex;
        }

        /// <summary>
        /// Reads the message index from the Java object as a 64-bit long.
        /// </summary>
        public long MessageIndex
        {
            get
            {
                // "()J" is a method that takes no arguments and returns a Java long.
                if (id_getMessageIndex == IntPtr.Zero)
                    id_getMessageIndex = JNIEnv.GetMethodID(class_ref, "getMessageIndex", "()J");
                // CallLongMethod returns the primitive directly. Unlike the object getters, there
                // is no local reference to transfer or delete.
                return JNIEnv.CallLongMethod(Handle, id_getMessageIndex);
            }
        }

        private static Delegate GetGetParticipantHandler()
        {
            if (cb_getParticipant == null)
                cb_getParticipant = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetParticipant));
            return cb_getParticipant;
        }

        /// <summary>
        /// Forwards getParticipant and returns the managed participant as a local reference.
        /// </summary>
        private static IntPtr n_GetParticipant(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Participant);
        }

        /// <summary>
        /// Reads the message's participant object through getParticipant and wraps it as
        /// IParticipant.
        /// </summary>
        public IParticipant Participant
        {
            get
            {
                if (id_getParticipant == IntPtr.Zero)
                    id_getParticipant = JNIEnv.GetMethodID(class_ref, "getParticipant", "()Lcom/twilio/conversations/Participant;");
                // Ownership of the returned Participant reference passes to the wrapper.
                return Java.Lang.Object.GetObject<IParticipant>(JNIEnv.CallObjectMethod(Handle, id_getParticipant),
                    JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetParticipantSidHandler()
        {
            if (cb_getParticipantSid == null)
                cb_getParticipantSid = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetParticipantSid));
            return cb_getParticipantSid;
        }

        /// <summary>
        /// Forwards getParticipantSid and returns a new Java string.
        /// </summary>
        private static IntPtr n_GetParticipantSid(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.ParticipantSid);
        }

        /// <summary>
        /// String identifier of the participant, read directly from Java rather than from the
        /// Participant property.
        /// </summary>
        public string ParticipantSid
        {
            get
            {
                if (id_getParticipantSid == IntPtr.Zero)
                    id_getParticipantSid = JNIEnv.GetMethodID(class_ref, "getParticipantSid", "()Ljava/lang/String;");
                // Converts and releases the returned string reference.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getParticipantSid), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetSidHandler()
        {
            if (cb_getSid == null)
                cb_getSid = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetSid));
            return cb_getSid;
        }

        /// <summary>
        /// Forwards getSid and returns the managed identifier as a Java string.
        /// </summary>
        private static IntPtr n_GetSid(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.Sid);
        }

        /// <summary>
        /// The message's own string identifier.
        /// </summary>
        public string Sid
        {
            get
            {
                if (id_getSid == IntPtr.Zero)
                    id_getSid = JNIEnv.GetMethodID(class_ref, "getSid", "()Ljava/lang/String;");
                // Converts and releases the returned string reference.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getSid), JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetSubjectHandler()
        {
            if (cb_getSubject == null)
                cb_getSubject = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetSubject));
            return cb_getSubject;
        }

        /// <summary>
        /// Forwards getSubject and returns a new Java string.
        /// </summary>
        private static IntPtr n_GetSubject(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.Subject);
        }

        /// <summary>
        /// Reads the subject string from the Java object.
        /// </summary>
        public string Subject
        {
            get
            {
                if (id_getSubject == IntPtr.Zero)
                    id_getSubject = JNIEnv.GetMethodID(class_ref, "getSubject", "()Ljava/lang/String;");
                // Converts and releases the returned string reference.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getSubject), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// PPL_V matches the n_ method below: environment, this, one object argument, and a void
        /// return.
        /// </summary>
        private static Delegate GetGetDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_ =
                    JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_GetDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_));
            return cb_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Called from Java with a listener handle. Both the message and the listener are looked up
        /// without taking ownership, because the Java caller keeps those references.
        /// </summary>
        private static void n_GetDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = Java.Lang.Object.GetObject<ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            // The managed implementation receives the listener wrapper, and this method itself
            // returns nothing.
            __this.GetDetailedDeliveryReceiptList(listener);
        }

        /// <summary>
        /// Requests the detailed delivery receipts. The Java method returns void, so any result can
        /// only reach the caller through the listener.
        /// </summary>
        public void GetDetailedDeliveryReceiptList(ICallbackListener listener)
        {
            if (id_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
                id_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_ =
                    JNIEnv.GetMethodID(class_ref, "getDetailedDeliveryReceiptList",
                        "(Lcom/twilio/conversations/CallbackListener;)V");
            // The listener is cast to Java.Lang.Object to read its JNI handle, so an
            // implementation that does not derive from Java.Lang.Object throws
            // InvalidCastException at the cast. A null listener passes IntPtr.Zero, which Java
            // receives as null. No local reference is created, so nothing needs deleting after the
            // call.
            JValue[] array = { new JValue(listener == null ? IntPtr.Zero : ((Java.Lang.Object)(object)listener).Handle) };
            // Invokes the void Java method with the single listener argument.
            JNIEnv.CallVoidMethod(Handle, id_getDetailedDeliveryReceiptList_Lcom_twilio_conversations_CallbackListener_, array);
        }

        private static Delegate GetGetEmailBody_Ljava_lang_String_Handler()
        {
            if (cb_getEmailBody_Ljava_lang_String_ == null)
                cb_getEmailBody_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_GetEmailBody_Ljava_lang_String_));
            return cb_getEmailBody_Ljava_lang_String_;
        }

        /// <summary>
        /// The content type arrives as a Java string. It is read with DoNotTransfer, so the
        /// caller's reference is left alone.
        /// </summary>
        private static IntPtr n_GetEmailBody_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_contentType)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var contentType = JNIEnv.GetString(native_contentType, JniHandleOwnership.DoNotTransfer);
            // The media chosen by the managed implementation goes back to Java as a local
            // reference.
            return JNIEnv.ToLocalJniHandle(__this.GetEmailBody(contentType));
        }

        /// <summary>
        /// Calls the content-type overload of getEmailBody and wraps the resulting Media as IMedia.
        /// </summary>
        public IMedia GetEmailBody(string contentType)
        {
            // The signature takes a String and returns Media, which tells this overload apart from
            // the no-argument getEmailBody.
            if (id_getEmailBody_Ljava_lang_String_ == IntPtr.Zero)
                id_getEmailBody_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "getEmailBody",
                    "(Ljava/lang/String;)Lcom/twilio/conversations/Media;");
            // Creates a local Java string for the argument. It must stay alive until
            // CallObjectMethod returns.
            var native_contentType = JNIEnv.NewString(contentType);
            JValue[] array = { new JValue(native_contentType) };
            // The result is wrapped before the argument reference is deleted. The returned
            // reference is separate from the argument and is owned by the wrapper.
            var obj = Java.Lang.Object.GetObject<IMedia>(
                JNIEnv.CallObjectMethod(Handle, id_getEmailBody_Ljava_lang_String_, array),
                JniHandleOwnership.TransferLocalRef);
            // Deletes only the argument string, and the wrapped result stays valid.
            JNIEnv.DeleteLocalRef(native_contentType);
            return obj;
        }

        private static Delegate GetGetEmailHistory_Ljava_lang_String_Handler()
        {
            if (cb_getEmailHistory_Ljava_lang_String_ == null)
                cb_getEmailHistory_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_GetEmailHistory_Ljava_lang_String_));
            return cb_getEmailHistory_Ljava_lang_String_;
        }

        /// <summary>
        /// Reads the content type without taking ownership and forwards it to the managed
        /// GetEmailHistory.
        /// </summary>
        private static IntPtr n_GetEmailHistory_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_contentType)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var contentType = JNIEnv.GetString(native_contentType, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetEmailHistory(contentType));
        }

        /// <summary>
        /// Calls the content-type overload of getEmailHistory.
        /// </summary>
        public IMedia GetEmailHistory(string contentType)
        {
            // Resolved by its (String)Media signature, so it does not collide with the no-argument
            // form.
            if (id_getEmailHistory_Ljava_lang_String_ == IntPtr.Zero)
                id_getEmailHistory_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "getEmailHistory",
                    "(Ljava/lang/String;)Lcom/twilio/conversations/Media;");
            // Local Java string for the argument, released after the call completes.
            var native_contentType = JNIEnv.NewString(contentType);
            JValue[] array = { new JValue(native_contentType) };
            // The result is wrapped first so it is independent of the argument reference deleted
            // next.
            var obj = Java.Lang.Object.GetObject<IMedia>(
                JNIEnv.CallObjectMethod(Handle, id_getEmailHistory_Ljava_lang_String_, array),
                JniHandleOwnership.TransferLocalRef);
            // Releases the temporary argument string.
            JNIEnv.DeleteLocalRef(native_contentType);
            return obj;
        }

        private static Delegate GetGetMediaByCategories_Ljava_util_Set_Handler()
        {
            if (cb_getMediaByCategories_Ljava_util_Set_ == null)
                cb_getMediaByCategories_Ljava_util_Set_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_GetMediaByCategories_Ljava_util_Set_));
            return cb_getMediaByCategories_Ljava_util_Set_;
        }

        /// <summary>
        /// Java passes a java.util.Set of categories. It is wrapped as a JavaSet without taking
        /// ownership, and the returned managed list is converted into a Java list handle.
        /// </summary>
        private static IntPtr n_GetMediaByCategories_Ljava_util_Set_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = JavaSet<MediaCategory>.FromJniHandle(native_p0, JniHandleOwnership.DoNotTransfer);
            return JavaList<IMedia>.ToLocalJniHandle(__this.GetMediaByCategories(p0));
        }

        /// <summary>
        /// Converts the managed category collection into a Java Set, calls getMediaByCategories,
        /// and returns the matching media as an IList.
        /// </summary>
        public IList<IMedia> GetMediaByCategories(ICollection<MediaCategory> p0)
        {
            // The signature takes a java.util.Set and returns a java.util.List.
            if (id_getMediaByCategories_Ljava_util_Set_ == IntPtr.Zero)
                id_getMediaByCategories_Ljava_util_Set_ = JNIEnv.GetMethodID(class_ref, "getMediaByCategories",
                    "(Ljava/util/Set;)Ljava/util/List;");
            // JavaSet builds a local Java Set reference from the managed collection for the
            // duration of the call.
            var native_p0 = JavaSet<MediaCategory>.ToLocalJniHandle(p0);
            JValue[] array = { new JValue(native_p0) };
            // The returned list reference is wrapped with TransferLocalRef, so the wrapper owns
            // it.
            var list = JavaList<IMedia>.FromJniHandle(
                JNIEnv.CallObjectMethod(Handle, id_getMediaByCategories_Ljava_util_Set_, array),
                JniHandleOwnership.TransferLocalRef);
            // Only the temporary Set is deleted here. The returned list belongs to its wrapper.
            JNIEnv.DeleteLocalRef(native_p0);
            return list;
        }

        private static Delegate GetGetTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_ =
                    JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_GetTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_));
            return cb_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Looks up the message and listener without ownership. The cancellation token from the
        /// managed implementation goes back to Java as a local reference.
        /// </summary>
        private static IntPtr n_GetTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = Java.Lang.Object.GetObject<ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetTemporaryContentUrlsForAttachedMedia(listener));
        }

        /// <summary>
        /// Starts a request for temporary URLs for the attached media and returns the cancellation
        /// token from Java. Results arrive through the listener.
        /// </summary>
        public ICancellationToken GetTemporaryContentUrlsForAttachedMedia(ICallbackListener listener)
        {
            if (id_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
                id_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_ =
                    JNIEnv.GetMethodID(class_ref, "getTemporaryContentUrlsForAttachedMedia",
                        "(Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;");
            // A null listener becomes a Java null. Otherwise the listener's existing handle is
            // borrowed, so nothing needs deleting afterwards.
            JValue[] array = { new JValue(listener == null ? IntPtr.Zero : ((Java.Lang.Object)(object)listener).Handle) };
            // The returned CancellationToken reference is wrapped and owned as ICancellationToken.
            return Java.Lang.Object.GetObject<ICancellationToken>(
                JNIEnv.CallObjectMethod(Handle, id_getTemporaryContentUrlsForAttachedMedia_Lcom_twilio_conversations_CallbackListener_, array),
                JniHandleOwnership.TransferLocalRef);
        }

        private static Delegate GetGetTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ =
                    JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_L(n_GetTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_));
            return cb_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Both incoming Java references, the media list and the listener, are wrapped without
        /// ownership before being forwarded.
        /// </summary>
        private static IntPtr n_GetTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = JavaList<IMedia>.FromJniHandle(native_p0, JniHandleOwnership.DoNotTransfer);
            var p1 = Java.Lang.Object.GetObject<ICallbackListener>(native_p1, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetTemporaryContentUrlsForMedia(p0, p1));
        }

        /// <summary>
        /// Converts the managed media list into a Java list, passes it along with the listener, and
        /// returns the cancellation token.
        /// </summary>
        public ICancellationToken GetTemporaryContentUrlsForMedia(IList<IMedia> p0, ICallbackListener p1)
        {
            if (id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ == IntPtr.Zero)
                id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ =
                    JNIEnv.GetMethodID(class_ref, "getTemporaryContentUrlsForMedia",
                        "(Ljava/util/List;Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;");
            // Temporary Java list built from the managed list, needed only until the call returns.
            var native_p0 = JavaList<IMedia>.ToLocalJniHandle(p0);
            // The array order must match the Java signature: the list first, then the listener.
            JValue[] array = { new JValue(native_p0), new JValue(p1 == null ? IntPtr.Zero : ((Java.Lang.Object)(object)p1).Handle) };
            // The token is wrapped before the temporary list is deleted.
            var obj = Java.Lang.Object.GetObject<ICancellationToken>(
                JNIEnv.CallObjectMethod(Handle, id_getTemporaryContentUrlsForMedia_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_, array),
                JniHandleOwnership.TransferLocalRef);
            // Deletes the temporary list. The listener handle is not deleted because it belongs to
            // the listener object.
            JNIEnv.DeleteLocalRef(native_p0);
            return obj;
        }

        private static Delegate GetGetTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ =
                    JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_L(n_GetTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_));
            return cb_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Wraps the incoming Java list of SID strings and the listener without taking ownership,
        /// then forwards both.
        /// </summary>
        private static IntPtr n_GetTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_mediaSids, IntPtr native_listener)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var mediaSids = JavaList<string>.FromJniHandle(native_mediaSids, JniHandleOwnership.DoNotTransfer);
            var listener = Java.Lang.Object.GetObject<ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetTemporaryContentUrlsForMediaSids(mediaSids, listener));
        }

        /// <summary>
        /// Same flow as GetTemporaryContentUrlsForMedia, but it passes media SID strings instead of
        /// media objects.
        /// </summary>
        public ICancellationToken GetTemporaryContentUrlsForMediaSids(IList<string> mediaSids, ICallbackListener listener)
        {
            if (id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ ==
                IntPtr.Zero)
                id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_ =
                    JNIEnv.GetMethodID(class_ref, "getTemporaryContentUrlsForMediaSids",
                        "(Ljava/util/List;Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;");
            // Local Java list built from the managed string list, released after the call.
            var utf = JavaList<string>.ToLocalJniHandle(mediaSids);
            // Argument order follows the Java signature: the SID list, then the listener.
            JValue[] array = { new JValue(utf), new JValue(listener == null ? IntPtr.Zero : ((Java.Lang.Object)(object)listener).Handle) };
            // The token is wrapped first, so deleting the list afterwards does not affect it.
            var obj = Java.Lang.Object.GetObject<ICancellationToken>(
                JNIEnv.CallObjectMethod(Handle, id_getTemporaryContentUrlsForMediaSids_Ljava_util_List_Lcom_twilio_conversations_CallbackListener_, array),
                JniHandleOwnership.TransferLocalRef);
            // Releases the temporary SID list reference.
            JNIEnv.DeleteLocalRef(utf);
            return obj;
        }

        private static Delegate GetSetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == null)
                cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ =
                    JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_SetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_));
            return cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Wraps the attributes and listener handles without ownership and forwards them to the
        /// managed SetAttributes.
        /// </summary>
        private static void n_SetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_attributes, IntPtr native_listener)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var attributes = Java.Lang.Object.GetObject<JsonAttributes>(native_attributes, JniHandleOwnership.DoNotTransfer);
            var listener = Java.Lang.Object.GetObject<IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetAttributes(attributes, listener);
        }

        /// <summary>
        /// Sends new attributes to the Java object. The Java method returns void, and the listener
        /// is the only channel for the outcome.
        /// </summary>
        public void SetAttributes(JsonAttributes attributes, IStatusListener listener)
        {
            if (id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == IntPtr.Zero)
                id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ =
                    JNIEnv.GetMethodID(class_ref, "setAttributes",
                        "(Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V");
            // attributes is already a JsonAttributes, so its Handle is read without a cast, while
            // the listener needs the Java.Lang.Object cast. A null in either position is passed as
            // a Java null.
            JValue[] array =
            {
                new JValue(attributes == null ? IntPtr.Zero : attributes.Handle),
                new JValue(listener == null ? IntPtr.Zero : ((Java.Lang.Object)(object)listener).Handle)
            };
            // No local references were created for this call, so there is no cleanup after it.
            JNIEnv.CallVoidMethod(Handle, id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_, array);
        }

        private static Delegate GetUpdateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == null)
                cb_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ =
                    JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_UpdateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_));
            return cb_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Converts the incoming body string and listener without taking ownership and forwards
        /// them to the managed UpdateBody.
        /// </summary>
        private static void n_UpdateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_body, IntPtr native_listener)
        {
            var __this = Java.Lang.Object.GetObject<IMessage>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var body = JNIEnv.GetString(native_body, JniHandleOwnership.DoNotTransfer);
            var listener = Java.Lang.Object.GetObject<IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.UpdateBody(body, listener);
        }

        /// <summary>
        /// Sends new body text to the Java object. The outcome is reported only through the
        /// listener.
        /// </summary>
        public void UpdateBody(string body, IStatusListener listener)
        {
            if (id_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == IntPtr.Zero)
                id_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ =
                    JNIEnv.GetMethodID(class_ref, "updateBody",
                        "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V");
            // Local Java string for the new body, which must stay valid until the call returns.
            var native_body = JNIEnv.NewString(body);
            // Argument order follows the Java signature: the body string, then the status
            // listener.
            JValue[] array = { new JValue(native_body), new JValue(listener == null ? IntPtr.Zero : ((Java.Lang.Object)(object)listener).Handle) };
            JNIEnv.CallVoidMethod(Handle, id_updateBody_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_, array);
            // Releases the temporary body string after the void call.
            JNIEnv.DeleteLocalRef(native_body);
        }
    }
}
