/*
 * Exposes a Java Conversation object to C# through the IConversation interface, and lets Java call
 * into managed implementations of that interface. Calls from C# go through IConversationInvoker.
 * Each member looks up a JNI method ID on the wrapped object's own class the first time it is
 * used, packs its arguments into a stack array of JValue, calls the Java method on Handle and
 * wraps any returned reference. Calls from Java go the other way. The Register attributes on the
 * interface name static Get…Handler methods, which cache a delegate around an n_ method. That
 * method turns raw JNI handles into managed objects, calls the managed member and returns any
 * result as a local JNI handle. Methods that return void and take a StatusListener or
 * CallbackListener as their last argument give no direct result, so any outcome has to reach the
 * caller through that listener.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;
using Java.Util;

namespace Twilio.Conversations
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']"
    [global::Android.Runtime.Register("com/twilio/conversations/Conversation", DoNotGenerateAcw = true)]
    public partial interface IConversation : global::Java.Lang.IObject {

        // Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='setAttributes' and count(parameter)=2 and parameter[1][@type='com.twilio.conversations.Attributes'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
        [Register("setAttributes", "(Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V", "GetSetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler")]
		void SetAttributes(global::Twilio.Conversations.JsonAttributes attributes, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='setFriendlyName' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
        [Register("setFriendlyName", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V", "GetSetFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler")]
		void SetFriendlyName(string friendlyName, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='setUniqueName' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
        [Register("setUniqueName", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V", "GetSetUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler")]
		void SetUniqueName(string uniqueName, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='advanceLastReadMessageIndex' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.twilio.conversations.CallbackListener&lt;java.lang.Long&gt;']]"
        [Register("advanceLastReadMessageIndex", "(JLcom/twilio/conversations/CallbackListener;)V", "GetAdvanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_Handler")]
		void AdvanceLastReadMessageIndex(long lastReadMessageIndex, global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='addListener' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.ConversationListener']]"
        [Register("addListener", "(Lcom/twilio/conversations/ConversationListener;)V", "GetAddListener_Lcom_twilio_conversations_ConversationListener_Handler")]
		void AddListener(global::Twilio.Conversations.IConversationListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='addParticipantByAddress' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.twilio.conversations.Attributes'] and parameter[4][@type='com.twilio.conversations.StatusListener']]"
        [Register("addParticipantByAddress", "(Ljava/lang/String;Ljava/lang/String;Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V", "GetAddParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler")]
		void AddParticipantByAddress(string address, string proxyAddress, global::Twilio.Conversations.JsonAttributes attributes, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='addParticipantByIdentity' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.twilio.conversations.Attributes'] and parameter[3][@type='com.twilio.conversations.StatusListener']]"
        [Register("addParticipantByIdentity", "(Ljava/lang/String;Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V", "GetAddParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler")]
		void AddParticipantByIdentity(string identity, global::Twilio.Conversations.JsonAttributes attributes, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='destroy' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.StatusListener']]"
        [Register("destroy", "(Lcom/twilio/conversations/StatusListener;)V", "GetDestroy_Lcom_twilio_conversations_StatusListener_Handler")]
		void Destroy(global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getLastMessages' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='com.twilio.conversations.CallbackListener&lt;java.util.List&lt;com.twilio.conversations.Message&gt;&gt;']]"
        [Register("getLastMessages", "(ILcom/twilio/conversations/CallbackListener;)V", "GetGetLastMessages_ILcom_twilio_conversations_CallbackListener_Handler")]
		void GetLastMessages(int count, global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getMessageByIndex' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.twilio.conversations.CallbackListener&lt;com.twilio.conversations.Message&gt;']]"
        [Register("getMessageByIndex", "(JLcom/twilio/conversations/CallbackListener;)V", "GetGetMessageByIndex_JLcom_twilio_conversations_CallbackListener_Handler")]
		void GetMessageByIndex(long index, global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getMessagesAfter' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='int'] and parameter[3][@type='com.twilio.conversations.CallbackListener&lt;java.util.List&lt;com.twilio.conversations.Message&gt;&gt;']]"
        [Register("getMessagesAfter", "(JILcom/twilio/conversations/CallbackListener;)V", "GetGetMessagesAfter_JILcom_twilio_conversations_CallbackListener_Handler")]
		void GetMessagesAfter(long index, int count, global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getMessagesBefore' and count(parameter)=3 and parameter[1][@type='long'] and parameter[2][@type='int'] and parameter[3][@type='com.twilio.conversations.CallbackListener&lt;java.util.List&lt;com.twilio.conversations.Message&gt;&gt;']]"
        [Register("getMessagesBefore", "(JILcom/twilio/conversations/CallbackListener;)V", "GetGetMessagesBefore_JILcom_twilio_conversations_CallbackListener_Handler")]
		void GetMessagesBefore(long index, int count, global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getMessagesCount' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.CallbackListener&lt;java.lang.Long&gt;']]"
        [Register("getMessagesCount", "(Lcom/twilio/conversations/CallbackListener;)V", "GetGetMessagesCount_Lcom_twilio_conversations_CallbackListener_Handler")]
		void GetMessagesCount(global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getParticipantByIdentity' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register("getParticipantByIdentity", "(Ljava/lang/String;)Lcom/twilio/conversations/Participant;", "GetGetParticipantByIdentity_Ljava_lang_String_Handler")]
		unsafe global::Twilio.Conversations.IParticipant GetParticipantByIdentity(string identity);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getParticipantBySid' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register("getParticipantBySid", "(Ljava/lang/String;)Lcom/twilio/conversations/Participant;", "GetGetParticipantBySid_Ljava_lang_String_Handler")]
		unsafe global::Twilio.Conversations.IParticipant GetParticipantBySid(string sid);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getParticipantsCount' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.CallbackListener&lt;java.lang.Long&gt;']]"
        [Register("getParticipantsCount", "(Lcom/twilio/conversations/CallbackListener;)V", "GetGetParticipantsCount_Lcom_twilio_conversations_CallbackListener_Handler")]
		void GetParticipantsCount(global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getUnreadMessagesCount' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.CallbackListener&lt;java.lang.Long&gt;']]"
        [Register("getUnreadMessagesCount", "(Lcom/twilio/conversations/CallbackListener;)V", "GetGetUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_Handler")]
		void GetUnreadMessagesCount(global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='join' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.StatusListener']]"
        [Register("join", "(Lcom/twilio/conversations/StatusListener;)V", "GetJoin_Lcom_twilio_conversations_StatusListener_Handler")]
		void Join(global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='leave' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.StatusListener']]"
        [Register("leave", "(Lcom/twilio/conversations/StatusListener;)V", "GetLeave_Lcom_twilio_conversations_StatusListener_Handler")]
		void Leave(global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='removeAllListeners' and count(parameter)=0]"
        [Register("removeAllListeners", "()V", "GetRemoveAllListenersHandler")]
		void RemoveAllListeners();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='removeListener' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.ConversationListener']]"
        [Register("removeListener", "(Lcom/twilio/conversations/ConversationListener;)V", "GetRemoveListener_Lcom_twilio_conversations_ConversationListener_Handler")]
		void RemoveListener(global::Twilio.Conversations.IConversationListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='removeMessage' and count(parameter)=2 and parameter[1][@type='com.twilio.conversations.Message'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
        [Register("removeMessage", "(Lcom/twilio/conversations/Message;Lcom/twilio/conversations/StatusListener;)V", "GetRemoveMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_Handler")]
		void RemoveMessage(global::Twilio.Conversations.IMessage message, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='removeParticipant' and count(parameter)=2 and parameter[1][@type='com.twilio.conversations.Participant'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
        [Register("removeParticipant", "(Lcom/twilio/conversations/Participant;Lcom/twilio/conversations/StatusListener;)V", "GetRemoveParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_Handler")]
		void RemoveParticipant(global::Twilio.Conversations.IParticipant participant, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='removeParticipantByIdentity' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
        [Register("removeParticipantByIdentity", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V", "GetRemoveParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler")]
		void RemoveParticipantByIdentity(string identity, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='setAllMessagesRead' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.CallbackListener&lt;java.lang.Long&gt;']]"
        [Register("setAllMessagesRead", "(Lcom/twilio/conversations/CallbackListener;)V", "GetSetAllMessagesRead_Lcom_twilio_conversations_CallbackListener_Handler")]
		void SetAllMessagesRead(global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='setAllMessagesUnread' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.CallbackListener&lt;java.lang.Long&gt;']]"
        [Register("setAllMessagesUnread", "(Lcom/twilio/conversations/CallbackListener;)V", "GetSetAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_Handler")]
		void SetAllMessagesUnread(global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='setLastReadMessageIndex' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='com.twilio.conversations.CallbackListener&lt;java.lang.Long&gt;']]"
        [Register("setLastReadMessageIndex", "(JLcom/twilio/conversations/CallbackListener;)V", "GetSetLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_Handler")]
		void SetLastReadMessageIndex(long lastReadMessageIndex, global::Twilio.Conversations.ICallbackListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='setNotificationLevel' and count(parameter)=2 and parameter[1][@type='com.twilio.conversations.Conversation.NotificationLevel'] and parameter[2][@type='com.twilio.conversations.StatusListener']]"
        [Register("setNotificationLevel", "(Lcom/twilio/conversations/Conversation$NotificationLevel;Lcom/twilio/conversations/StatusListener;)V", "GetSetNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_Handler")]
		void SetNotificationLevel(global::Twilio.Conversations.IConversation.NotificationLevel notificationLevel, global::Twilio.Conversations.IStatusListener listener);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getAttributes' and count(parameter)=0]"
        [Register("getAttributes", "()Lcom/twilio/conversations/Attributes;", "GetGetAttributesHandler")]
		global::Twilio.Conversations.JsonAttributes Attributes { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getCreatedBy' and count(parameter)=0]"
        [Register("getCreatedBy", "()Ljava/lang/String;", "GetGetCreatedByHandler")]
		string CreatedBy { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getDateCreated' and count(parameter)=0]"
        [Register("getDateCreated", "()Ljava/lang/String;", "GetGetDateCreatedHandler")]
		string DateCreated { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getDateCreatedAsDate' and count(parameter)=0]"
        [Register("getDateCreatedAsDate", "()Ljava/util/Date;", "GetGetDateCreatedAsDateHandler")]
		global::Java.Util.Date DateCreatedAsDate { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getDateUpdated' and count(parameter)=0]"
        [Register("getDateUpdated", "()Ljava/lang/String;", "GetGetDateUpdatedHandler")]
		string DateUpdated { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getDateUpdatedAsDate' and count(parameter)=0]"
        [Register("getDateUpdatedAsDate", "()Ljava/util/Date;", "GetGetDateUpdatedAsDateHandler")]
		global::Java.Util.Date DateUpdatedAsDate { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getFriendlyName' and count(parameter)=0]"
        [Register("getFriendlyName", "()Ljava/lang/String;", "GetGetFriendlyNameHandler")]
		string FriendlyName { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getLastMessageDate' and count(parameter)=0]"
        [Register("getLastMessageDate", "()Ljava/util/Date;", "GetGetLastMessageDateHandler")]
		global::Java.Util.Date LastMessageDate { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getLastMessageIndex' and count(parameter)=0]"
        [Register("getLastMessageIndex", "()Ljava/lang/Long;", "GetGetLastMessageIndexHandler")]
		global::Java.Lang.Long LastMessageIndex { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getLastReadMessageIndex' and count(parameter)=0]"
        [Register("getLastReadMessageIndex", "()Ljava/lang/Long;", "GetGetLastReadMessageIndexHandler")]
		global::Java.Lang.Long LastReadMessageIndex { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getLimits' and count(parameter)=0]"
        [Register("getLimits", "()Lcom/twilio/conversations/ConversationLimits;", "GetGetLimitsHandler")]
		global::Twilio.Conversations.ConversationLimits Limits { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getNotificationLevel' and count(parameter)=0]"
        [Register("getNotificationLevel", "()Lcom/twilio/conversations/Conversation$NotificationLevel;", "GetGetNotificationLevelHandler")]
        global::Twilio.Conversations.IConversation.NotificationLevel GetNotificationLevel();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getParticipantsList' and count(parameter)=0]"
        [Register("getParticipantsList", "()Ljava/util/List;", "GetGetParticipantsListHandler")]
		global::System.Collections.Generic.IList<global::Twilio.Conversations.IParticipant> ParticipantsList { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getSid' and count(parameter)=0]"
        [Register("getSid", "()Ljava/lang/String;", "GetGetSidHandler")]
		string Sid { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getState' and count(parameter)=0]"
        [Register("getState", "()Lcom/twilio/conversations/Conversation$ConversationState;", "GetGetStateHandler")]
		global::Twilio.Conversations.IConversation.ConversationState State { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getStateDateUpdatedAsDate' and count(parameter)=0]"
        [Register("getStateDateUpdatedAsDate", "()Ljava/util/Date;", "GetGetStateDateUpdatedAsDateHandler")]
		global::Java.Util.Date StateDateUpdatedAsDate { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getStatus' and count(parameter)=0]"
        [Register("getStatus", "()Lcom/twilio/conversations/Conversation$ConversationStatus;", "GetGetStatusHandler")]
		global::Twilio.Conversations.IConversation.ConversationStatus Status { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getSynchronizationStatus' and count(parameter)=0]"
        [Register("getSynchronizationStatus", "()Lcom/twilio/conversations/Conversation$SynchronizationStatus;", "GetGetSynchronizationStatusHandler")]
		global::Twilio.Conversations.IConversation.SynchronizationStatus GetSynchronizationStatus();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='getUniqueName' and count(parameter)=0]"
        [Register("getUniqueName", "()Ljava/lang/String;", "GetGetUniqueNameHandler")]
		string UniqueName { get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='prepareMessage' and count(parameter)=0]"
        [Register("prepareMessage", "()Lcom/twilio/conversations/Conversation$MessageBuilder;", "GetPrepareMessageHandler")]
        global::Twilio.Conversations.IConversation.IMessageBuilder PrepareMessage();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='Conversation']/method[@name='typing' and count(parameter)=0]"
        [Register("typing", "()V", "GetTypingHandler")]
		void Typing();

    }

    /// <summary>
    /// Maps IConversationInvoker to the same Java type as the interface, so the runtime can use it
    /// when a Java Conversation reference has to be shown to C# as IConversation. DoNotGenerateAcw
    /// stops a Java callable wrapper from being emitted for this class, because it only wraps Java
    /// objects that already exist.
    /// </summary>
    [global::Android.Runtime.Register("com/twilio/conversations/Conversation", DoNotGenerateAcw = true)]
    internal class IConversationInvoker : global::Java.Lang.Object, IConversation {

        /// <summary>
        /// One static peer-member table, keyed to the Java interface name and to this invoker type.
        /// java_class_ref, JniPeerMembers and ThresholdType all read from it, and every instance
        /// shares it.
        /// </summary>
        static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers("com/twilio/conversations/Conversation", typeof(IConversationInvoker));

        /// <summary>
        /// Reference to the Java interface class itself, used only by Validate. Because it is the
        /// interface and not a concrete class, any Java object whose class implements Conversation
        /// passes that check.
        /// </summary>
        static global::System.IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// Hidden from the debugger and from editor completion. The runtime reads it to find the
        /// JNI members of this wrapper type, and it returns the shared static table.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Reports class_ref, the concrete class captured in the constructor, instead of the
        /// interface class held by _members. After Dispose it returns IntPtr.Zero.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.IntPtr ThresholdClass {
            get { return class_ref; }
        }

        /// <summary>
        /// Pairs with ThresholdClass and returns the managed peer type recorded in _members, which
        /// is IConversationInvoker as passed when that table was built.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Global reference to the Java class of this particular wrapped object. The constructor
        /// fills it in and Dispose releases it. Every GetMethodID call in this class resolves
        /// method names against it, so it has to stay valid for as long as members may still be
        /// called.
        /// </summary>
        global::System.IntPtr class_ref;

        /// <summary>
        /// Turns a raw JNI handle into an IConversation wrapper. transfer decides who owns the
        /// handle's reference afterward: DoNotTransfer leaves it with the caller, while
        /// TransferLocalRef and TransferGlobalRef hand it to the wrapper.
        /// </summary>
        public static IConversation GetObject(global::System.IntPtr handle, JniHandleOwnership transfer)
        {
            return global::Java.Lang.Object.GetObject<IConversation>(handle, transfer);
        }

        /// <summary>
        /// Called inside the constructor's base() argument, so the type check runs before
        /// Java.Lang.Object adopts the handle. If the object is not an instance of the Java
        /// Conversation type, this throws InvalidCastException with the object's real class name,
        /// and no wrapper is built. Otherwise the same handle is passed through unchanged.
        /// </summary>
        static global::System.IntPtr Validate(global::System.IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new global::System.InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.twilio.conversations.Conversation'.");
            return handle;
        }

        /// <summary>
        /// Frees the global class reference first, then lets the base class release the object
        /// handle. The zero check and the reset together make a repeated Dispose skip
        /// DeleteGlobalRef, rather than delete the same global reference twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.class_ref != global::System.IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(this.class_ref);
            this.class_ref = global::System.IntPtr.Zero;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Order of work: Validate runs first through the base() argument, then the base class
        /// stores Handle under the given ownership. Only after that can Handle be used for
        /// GetObjectClass below, which is why the class lookup sits in the body and not in a field
        /// initializer.
        /// </summary>
        public IConversationInvoker(global::System.IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            // GetObjectClass gives the runtime class of this specific object, which may be any
            // class that implements the interface. Later GetMethodID lookups on it therefore find
            // that class's own methods. The call returns a local reference.
            global::System.IntPtr local_ref = JNIEnv.GetObjectClass(Handle);
            // A global reference stays valid after the current JNI frame returns and on other
            // threads, which a local reference does not. All later member calls rely on this,
            // because they pass class_ref to GetMethodID long after the constructor has returned.
            this.class_ref = JNIEnv.NewGlobalRef(local_ref);
            // Once the global reference exists, the local one is redundant. Deleting it keeps the
            // JNI local reference table from growing with each invoker created within the same
            // native frame.
            JNIEnv.DeleteLocalRef(local_ref);
        }

        /// <summary>
        /// Cached Java-to-managed delegate for getAttributes. It is static and so shared by all
        /// instances, and it stays null until the runtime first asks for it through
        /// GetGetAttributesHandler.
        /// </summary>
        static global::System.Delegate cb_getAttributes;
        /// <summary>
        /// Named as the connector in the interface's Register attribute for getAttributes. The
        /// runtime calls it when a managed class implementing IConversation is registered with
        /// Java, so that Java calls to getAttributes on such an object reach n_GetAttributes.
        /// </summary>
        static global::System.Delegate GetGetAttributesHandler()
        {
            // JNINativeWrapper.CreateDelegate wraps the marshal delegate so that a managed
            // exception thrown inside n_GetAttributes is handled at the JNI boundary instead of
            // unwinding through Java frames. The letters in _JniMarshal_PP_L follow the target's
            // shape: two pointer arguments (environment and this) and one object reference
            // returned.
            if (cb_getAttributes == null)
                cb_getAttributes = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAttributes));
            return cb_getAttributes;
        }

        /// <summary>
        /// Entry point for a Java call on a managed implementation. native__this is wrapped with
        /// DoNotTransfer because that reference belongs to the Java caller. The managed Attributes
        /// value is then returned as a new local reference, which the Java caller manages from then
        /// on.
        /// </summary>
        static global::System.IntPtr n_GetAttributes(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Attributes);
        }

        /// <summary>
        /// Method ID for getAttributes, looked up on first use; IntPtr.Zero means the lookup has
        /// not happened yet. It is an instance field and not static because the lookup uses this
        /// instance's class_ref, and two wrapped objects may have different concrete classes.
        /// </summary>
        global::System.IntPtr id_getAttributes;
        /// <summary>
        /// Managed-to-Java path. The Java method is declared to return an Attributes object, and
        /// the value is wrapped as JsonAttributes. TransferLocalRef gives the returned local
        /// reference to the wrapper, which is why nothing is deleted afterward.
        /// </summary>
        public global::Twilio.Conversations.JsonAttributes Attributes {
            get {
                // The descriptor string must match the Java declaration exactly, including the
                // Attributes return type, or the lookup fails. The cached ID is reused on every
                // later read.
                if (id_getAttributes == global::System.IntPtr.Zero)
                    id_getAttributes = JNIEnv.GetMethodID(class_ref, "getAttributes", "()Lcom/twilio/conversations/Attributes;");
                return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.JsonAttributes>(JNIEnv.CallObjectMethod(Handle, id_getAttributes), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getCreatedBy, filled by GetGetCreatedByHandler the first time the
        /// runtime asks for it and reused after that.
        /// </summary>
        static global::System.Delegate cb_getCreatedBy;
        static global::System.Delegate GetGetCreatedByHandler()
        {
            if (cb_getCreatedBy == null)
                cb_getCreatedBy = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetCreatedBy));
            return cb_getCreatedBy;
        }

        /// <summary>
        /// Java asks a managed implementation for its creator value. JNIEnv.NewString builds a
        /// fresh java.lang.String from the managed string, and that local reference becomes the
        /// return value the Java caller owns.
        /// </summary>
        static global::System.IntPtr n_GetCreatedBy(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.CreatedBy);
        }

        /// <summary>
        /// Method ID cache for getCreatedBy, resolved against this instance's class_ref on the
        /// first read.
        /// </summary>
        global::System.IntPtr id_getCreatedBy;
        /// <summary>
        /// Reads the value as a C# string. JNIEnv.GetString copies the Java string's characters
        /// into a managed string. Under TransferLocalRef it also deletes the returned local
        /// reference, so repeated reads do not pile up local references.
        /// </summary>
        public string CreatedBy {
            get {
                if (id_getCreatedBy == global::System.IntPtr.Zero)
                    id_getCreatedBy = JNIEnv.GetMethodID(class_ref, "getCreatedBy", "()Ljava/lang/String;");
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getCreatedBy), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getDateCreated; like the other cb_ fields it is reused once built.
        /// </summary>
        static global::System.Delegate cb_getDateCreated;
        static global::System.Delegate GetGetDateCreatedHandler()
        {
            if (cb_getDateCreated == null)
                cb_getDateCreated = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateCreated));
            return cb_getDateCreated;
        }

        /// <summary>
        /// The managed DateCreated string is copied into a new Java string. No parsing or date
        /// conversion happens on either side of this bridge; the text passes through as it is.
        /// </summary>
        static global::System.IntPtr n_GetDateCreated(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.DateCreated);
        }

        global::System.IntPtr id_getDateCreated;
        /// <summary>
        /// Creation date as text, exactly as the Java getDateCreated returns it. DateCreatedAsDate
        /// below calls a separate Java method, and neither property derives its value from the
        /// other on the managed side.
        /// </summary>
        public string DateCreated {
            get {
                if (id_getDateCreated == global::System.IntPtr.Zero)
                    id_getDateCreated = JNIEnv.GetMethodID(class_ref, "getDateCreated", "()Ljava/lang/String;");
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getDateCreated), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getDateCreatedAsDate. The marshal type is again _JniMarshal_PP_L,
        /// because java.util.Date travels as an object reference, just as a string does.
        /// </summary>
        static global::System.Delegate cb_getDateCreatedAsDate;
        static global::System.Delegate GetGetDateCreatedAsDateHandler()
        {
            if (cb_getDateCreatedAsDate == null)
                cb_getDateCreatedAsDate = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateCreatedAsDate));
            return cb_getDateCreatedAsDate;
        }

        /// <summary>
        /// Returns a new local reference to the same Java Date object that the managed
        /// implementation holds. The Date is already a Java object, so ToLocalJniHandle hands over
        /// a reference rather than converting anything.
        /// </summary>
        static global::System.IntPtr n_GetDateCreatedAsDate(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.DateCreatedAsDate);
        }

        global::System.IntPtr id_getDateCreatedAsDate;
        /// <summary>
        /// Returns the Java Date object wrapped as Java.Util.Date, not as a System.DateTime. Any
        /// conversion to a .NET date is left to the caller.
        /// </summary>
        public global::Java.Util.Date DateCreatedAsDate {
            get {
                if (id_getDateCreatedAsDate == global::System.IntPtr.Zero)
                    id_getDateCreatedAsDate = JNIEnv.GetMethodID(class_ref, "getDateCreatedAsDate", "()Ljava/util/Date;");
                // TransferLocalRef lets the Date wrapper take over the local reference that
                // CallObjectMethod returned.
                return global::Java.Lang.Object.GetObject<global::Java.Util.Date>(JNIEnv.CallObjectMethod(Handle, id_getDateCreatedAsDate), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getDateUpdated, the string counterpart of getDateUpdatedAsDate.
        /// </summary>
        static global::System.Delegate cb_getDateUpdated;
        static global::System.Delegate GetGetDateUpdatedHandler()
        {
            if (cb_getDateUpdated == null)
                cb_getDateUpdated = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateUpdated));
            return cb_getDateUpdated;
        }

        /// <summary>
        /// Same steps as n_GetDateCreated: wrap this without taking ownership, read the managed
        /// property, and return it as a fresh Java string.
        /// </summary>
        static global::System.IntPtr n_GetDateUpdated(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.DateUpdated);
        }

        global::System.IntPtr id_getDateUpdated;
        /// <summary>
        /// Update time as text from getDateUpdated. Each read makes a new JNI call and nothing is
        /// cached on the managed side, so the value always reflects what the Java object returns at
        /// that moment.
        /// </summary>
        public string DateUpdated {
            get {
                if (id_getDateUpdated == global::System.IntPtr.Zero)
                    id_getDateUpdated = JNIEnv.GetMethodID(class_ref, "getDateUpdated", "()Ljava/lang/String;");
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getDateUpdated), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getDateUpdatedAsDate.
        /// </summary>
        static global::System.Delegate cb_getDateUpdatedAsDate;
        static global::System.Delegate GetGetDateUpdatedAsDateHandler()
        {
            if (cb_getDateUpdatedAsDate == null)
                cb_getDateUpdatedAsDate = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDateUpdatedAsDate));
            return cb_getDateUpdatedAsDate;
        }

        /// <summary>
        /// Hands the managed implementation's update Date back to Java as a new local reference to
        /// that Date object.
        /// </summary>
        static global::System.IntPtr n_GetDateUpdatedAsDate(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.DateUpdatedAsDate);
        }

        global::System.IntPtr id_getDateUpdatedAsDate;
        /// <summary>
        /// Date form of the update time. Like every getter on the invoker, each read is a fresh JNI
        /// call to getDateUpdatedAsDate followed by wrapping.
        /// </summary>
        public global::Java.Util.Date DateUpdatedAsDate {
            get {
                if (id_getDateUpdatedAsDate == global::System.IntPtr.Zero)
                    id_getDateUpdatedAsDate = JNIEnv.GetMethodID(class_ref, "getDateUpdatedAsDate", "()Ljava/util/Date;");
                return global::Java.Lang.Object.GetObject<global::Java.Util.Date>(JNIEnv.CallObjectMethod(Handle, id_getDateUpdatedAsDate), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getFriendlyName.
        /// </summary>
        static global::System.Delegate cb_getFriendlyName;
        static global::System.Delegate GetGetFriendlyNameHandler()
        {
            if (cb_getFriendlyName == null)
                cb_getFriendlyName = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetFriendlyName));
            return cb_getFriendlyName;
        }

        /// <summary>
        /// Java-to-managed read of the display name. FriendlyName is read from the managed
        /// implementation and copied into a new Java string for the caller.
        /// </summary>
        static global::System.IntPtr n_GetFriendlyName(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.FriendlyName);
        }

        global::System.IntPtr id_getFriendlyName;
        /// <summary>
        /// Read-only here, because the property has only a getter. Changes go through
        /// SetFriendlyName, which passes the new name as a Java string together with a
        /// StatusListener.
        /// </summary>
        public string FriendlyName {
            get {
                if (id_getFriendlyName == global::System.IntPtr.Zero)
                    id_getFriendlyName = JNIEnv.GetMethodID(class_ref, "getFriendlyName", "()Ljava/lang/String;");
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getFriendlyName), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getLastMessageDate.
        /// </summary>
        static global::System.Delegate cb_getLastMessageDate;
        static global::System.Delegate GetGetLastMessageDateHandler()
        {
            if (cb_getLastMessageDate == null)
                cb_getLastMessageDate = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetLastMessageDate));
            return cb_getLastMessageDate;
        }

        /// <summary>
        /// Returns the managed implementation's last-message Date as a local reference to the same
        /// Java object.
        /// </summary>
        static global::System.IntPtr n_GetLastMessageDate(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.LastMessageDate);
        }

        global::System.IntPtr id_getLastMessageDate;
        /// <summary>
        /// Date of the latest message as a java.util.Date wrapper. It is a reference type, so when
        /// Java returns null the property yields null rather than a default date, and callers
        /// should allow for that.
        /// </summary>
        public global::Java.Util.Date LastMessageDate {
            get {
                if (id_getLastMessageDate == global::System.IntPtr.Zero)
                    id_getLastMessageDate = JNIEnv.GetMethodID(class_ref, "getLastMessageDate", "()Ljava/util/Date;");
                return global::Java.Lang.Object.GetObject<global::Java.Util.Date>(JNIEnv.CallObjectMethod(Handle, id_getLastMessageDate), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getLastMessageIndex.
        /// </summary>
        static global::System.Delegate cb_getLastMessageIndex;
        static global::System.Delegate GetGetLastMessageIndexHandler()
        {
            if (cb_getLastMessageIndex == null)
                cb_getLastMessageIndex = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetLastMessageIndex));
            return cb_getLastMessageIndex;
        }

        /// <summary>
        /// The managed value is a Java.Lang.Long peer, so it goes back to Java as a local reference
        /// to that boxed object, not as a primitive long.
        /// </summary>
        static global::System.IntPtr n_GetLastMessageIndex(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.LastMessageIndex);
        }

        global::System.IntPtr id_getLastMessageIndex;
        /// <summary>
        /// Typed as Java.Lang.Long, the boxed form, because the Java method's descriptor returns
        /// Ljava/lang/Long; rather than J. As a reference, the value can be null, so callers must
        /// check it before reading its number. This differs from the primitive long indexes taken
        /// by GetMessageByIndex and the other index-based calls.
        /// </summary>
        public global::Java.Lang.Long LastMessageIndex {
            get {
                if (id_getLastMessageIndex == global::System.IntPtr.Zero)
                    id_getLastMessageIndex = JNIEnv.GetMethodID(class_ref, "getLastMessageIndex", "()Ljava/lang/Long;");
                return global::Java.Lang.Object.GetObject<global::Java.Lang.Long>(JNIEnv.CallObjectMethod(Handle, id_getLastMessageIndex), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getLastReadMessageIndex.
        /// </summary>
        static global::System.Delegate cb_getLastReadMessageIndex;
        static global::System.Delegate GetGetLastReadMessageIndexHandler()
        {
            if (cb_getLastReadMessageIndex == null)
                cb_getLastReadMessageIndex = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetLastReadMessageIndex));
            return cb_getLastReadMessageIndex;
        }

        /// <summary>
        /// Returns the managed implementation's boxed read index as a local reference to its Long
        /// object.
        /// </summary>
        static global::System.IntPtr n_GetLastReadMessageIndex(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.LastReadMessageIndex);
        }

        global::System.IntPtr id_getLastReadMessageIndex;
        /// <summary>
        /// Also a boxed Java.Lang.Long that can be null. SetLastReadMessageIndex and
        /// AdvanceLastReadMessageIndex take a primitive long instead, so a value read here has to
        /// be checked for null and unboxed, for example with LongValue(), before it can be passed
        /// back.
        /// </summary>
        public global::Java.Lang.Long LastReadMessageIndex {
            get {
                if (id_getLastReadMessageIndex == global::System.IntPtr.Zero)
                    id_getLastReadMessageIndex = JNIEnv.GetMethodID(class_ref, "getLastReadMessageIndex", "()Ljava/lang/Long;");
                return global::Java.Lang.Object.GetObject<global::Java.Lang.Long>(JNIEnv.CallObjectMethod(Handle, id_getLastReadMessageIndex), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getLimits.
        /// </summary>
        static global::System.Delegate cb_getLimits;
        static global::System.Delegate GetGetLimitsHandler()
        {
            if (cb_getLimits == null)
                cb_getLimits = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetLimits));
            return cb_getLimits;
        }

        /// <summary>
        /// Returns the managed implementation's limits object to Java as a new local reference.
        /// </summary>
        static global::System.IntPtr n_GetLimits(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Limits);
        }

        global::System.IntPtr id_getLimits;
        /// <summary>
        /// Each read calls getLimits again and wraps the result. No limits are cached on the
        /// managed side, so holding the returned wrapper is the only way to keep one snapshot.
        /// </summary>
        public global::Twilio.Conversations.ConversationLimits Limits {
            get {
                if (id_getLimits == global::System.IntPtr.Zero)
                    id_getLimits = JNIEnv.GetMethodID(class_ref, "getLimits", "()Lcom/twilio/conversations/ConversationLimits;");
                return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ConversationLimits>(JNIEnv.CallObjectMethod(Handle, id_getLimits), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getParticipantsList.
        /// </summary>
        static global::System.Delegate cb_getParticipantsList;
        static global::System.Delegate GetGetParticipantsListHandler()
        {
            if (cb_getParticipantsList == null)
                cb_getParticipantsList = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetParticipantsList));
            return cb_getParticipantsList;
        }

        /// <summary>
        /// JavaList&lt;IParticipant&gt;.ToLocalJniHandle turns the IList returned by the managed
        /// implementation into a java.util.List local reference, which is what the Ljava/util/List;
        /// return type in the Java signature requires.
        /// </summary>
        static global::System.IntPtr n_GetParticipantsList(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return global::Android.Runtime.JavaList<global::Twilio.Conversations.IParticipant>.ToLocalJniHandle(__this.ParticipantsList);
        }

        global::System.IntPtr id_getParticipantsList;
        /// <summary>
        /// Returns a JavaList wrapper around the java.util.List that the Java method returned,
        /// typed as IList&lt;IParticipant&gt;. The descriptor names only java.util.List, because
        /// JNI descriptors carry no generic arguments, so the element type IParticipant is asserted
        /// on the managed side and is not checked by the method lookup.
        /// </summary>
        public global::System.Collections.Generic.IList<global::Twilio.Conversations.IParticipant> ParticipantsList {
            get {
                if (id_getParticipantsList == global::System.IntPtr.Zero)
                    id_getParticipantsList = JNIEnv.GetMethodID(class_ref, "getParticipantsList", "()Ljava/util/List;");
                // FromJniHandle takes ownership of the returned local reference under
                // TransferLocalRef, just as GetObject does for single objects.
                return global::Android.Runtime.JavaList<global::Twilio.Conversations.IParticipant>.FromJniHandle(JNIEnv.CallObjectMethod(Handle, id_getParticipantsList), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getSid.
        /// </summary>
        static global::System.Delegate cb_getSid;
        static global::System.Delegate GetGetSidHandler()
        {
            if (cb_getSid == null)
                cb_getSid = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetSid));
            return cb_getSid;
        }

        /// <summary>
        /// Returns the managed implementation's Sid as a new Java string.
        /// </summary>
        static global::System.IntPtr n_GetSid(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.Sid);
        }

        global::System.IntPtr id_getSid;
        /// <summary>
        /// Identifier read straight from getSid on every access, copied into a managed string, with
        /// the Java reference released by GetString.
        /// </summary>
        public string Sid {
            get {
                if (id_getSid == global::System.IntPtr.Zero)
                    id_getSid = JNIEnv.GetMethodID(class_ref, "getSid", "()Ljava/lang/String;");
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getSid), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getState.
        /// </summary>
        static global::System.Delegate cb_getState;
        static global::System.Delegate GetGetStateHandler()
        {
            if (cb_getState == null)
                cb_getState = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetState));
            return cb_getState;
        }

        /// <summary>
        /// ConversationState is a Java-object wrapper, so the managed State value goes back to Java
        /// as a local reference to that object rather than as a number.
        /// </summary>
        static global::System.IntPtr n_GetState(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.State);
        }

        global::System.IntPtr id_getState;
        /// <summary>
        /// ConversationState is a wrapper around a Java object, not a C# enum: GetObject, which is
        /// limited to Java-object wrapper types, builds it from the returned reference. The nested
        /// type follows the descriptor name Conversation$ConversationState, which is the JNI
        /// spelling of a nested class.
        /// </summary>
        public global::Twilio.Conversations.IConversation.ConversationState State {
            get {
                if (id_getState == global::System.IntPtr.Zero)
                    id_getState = JNIEnv.GetMethodID(class_ref, "getState", "()Lcom/twilio/conversations/Conversation$ConversationState;");
                return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation.ConversationState>(JNIEnv.CallObjectMethod(Handle, id_getState), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getStateDateUpdatedAsDate.
        /// </summary>
        static global::System.Delegate cb_getStateDateUpdatedAsDate;
        static global::System.Delegate GetGetStateDateUpdatedAsDateHandler()
        {
            if (cb_getStateDateUpdatedAsDate == null)
                cb_getStateDateUpdatedAsDate = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetStateDateUpdatedAsDate));
            return cb_getStateDateUpdatedAsDate;
        }

        /// <summary>
        /// Returns the managed implementation's state-change Date as a local reference to the same
        /// Java object.
        /// </summary>
        static global::System.IntPtr n_GetStateDateUpdatedAsDate(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.StateDateUpdatedAsDate);
        }

        global::System.IntPtr id_getStateDateUpdatedAsDate;
        /// <summary>
        /// Date of the last state change, as a Java.Util.Date wrapper. Unlike DateCreated and
        /// DateUpdated, this interface has no string counterpart for it.
        /// </summary>
        public global::Java.Util.Date StateDateUpdatedAsDate {
            get {
                if (id_getStateDateUpdatedAsDate == global::System.IntPtr.Zero)
                    id_getStateDateUpdatedAsDate = JNIEnv.GetMethodID(class_ref, "getStateDateUpdatedAsDate", "()Ljava/util/Date;");
                return global::Java.Lang.Object.GetObject<global::Java.Util.Date>(JNIEnv.CallObjectMethod(Handle, id_getStateDateUpdatedAsDate), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getStatus.
        /// </summary>
        static global::System.Delegate cb_getStatus;
        static global::System.Delegate GetGetStatusHandler()
        {
            if (cb_getStatus == null)
                cb_getStatus = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetStatus));
            return cb_getStatus;
        }

        /// <summary>
        /// The managed Status value is a Java-object wrapper and is returned to Java as a local
        /// reference to its object.
        /// </summary>
        static global::System.IntPtr n_GetStatus(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Status);
        }

        global::System.IntPtr id_getStatus;
        /// <summary>
        /// Another nested Java type, Conversation$ConversationStatus, fetched and wrapped in the
        /// same way as State but through getStatus. The two are separate Java calls, so reading
        /// both gives values taken at two different moments.
        /// </summary>
        public global::Twilio.Conversations.IConversation.ConversationStatus Status {
            get {
                if (id_getStatus == global::System.IntPtr.Zero)
                    id_getStatus = JNIEnv.GetMethodID(class_ref, "getStatus", "()Lcom/twilio/conversations/Conversation$ConversationStatus;");
                return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation.ConversationStatus>(JNIEnv.CallObjectMethod(Handle, id_getStatus), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for getUniqueName.
        /// </summary>
        static global::System.Delegate cb_getUniqueName;
        static global::System.Delegate GetGetUniqueNameHandler()
        {
            if (cb_getUniqueName == null)
                cb_getUniqueName = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetUniqueName));
            return cb_getUniqueName;
        }

        /// <summary>
        /// Returns the managed implementation's unique name as a new Java string.
        /// </summary>
        static global::System.IntPtr n_GetUniqueName(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.UniqueName);
        }

        global::System.IntPtr id_getUniqueName;
        /// <summary>
        /// Read-only view. Updates go through SetUniqueName, which passes a Java string and a
        /// StatusListener; this getter keeps no managed copy, so each read asks Java again.
        /// </summary>
        public string UniqueName {
            get {
                if (id_getUniqueName == global::System.IntPtr.Zero)
                    id_getUniqueName = JNIEnv.GetMethodID(class_ref, "getUniqueName", "()Ljava/lang/String;");
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getUniqueName), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Delegate cache for addListener. _JniMarshal_PPL_V describes environment, this, one
        /// object reference and a void return.
        /// </summary>
        static global::System.Delegate cb_addListener_Lcom_twilio_conversations_ConversationListener_;
        static global::System.Delegate GetAddListener_Lcom_twilio_conversations_ConversationListener_Handler()
        {
            if (cb_addListener_Lcom_twilio_conversations_ConversationListener_ == null)
                cb_addListener_Lcom_twilio_conversations_ConversationListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_AddListener_Lcom_twilio_conversations_ConversationListener_));
            return cb_addListener_Lcom_twilio_conversations_ConversationListener_;
        }

        /// <summary>
        /// Wraps both incoming references with DoNotTransfer, since both belong to the Java caller,
        /// and forwards the listener to the managed AddListener.
        /// </summary>
        static void n_AddListener_Lcom_twilio_conversations_ConversationListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.AddListener(listener);
        }

        /// <summary>
        /// Method ID for addListener. The descriptor takes a ConversationListener and ends in V,
        /// the JNI code for void.
        /// </summary>
        global::System.IntPtr id_addListener_Lcom_twilio_conversations_ConversationListener_;
        /// <summary>
        /// Passes the listener's handle to the Java addListener. Because of the cast to
        /// Java.Lang.Object, the listener has to be a Java.Lang.Object subclass; any other
        /// IConversationListener implementation makes the cast throw InvalidCastException. A null
        /// listener is passed as a Java null.
        /// </summary>
        public unsafe void AddListener(global::Twilio.Conversations.IConversationListener listener)
        {
            if (id_addListener_Lcom_twilio_conversations_ConversationListener_ == global::System.IntPtr.Zero)
                id_addListener_Lcom_twilio_conversations_ConversationListener_ = JNIEnv.GetMethodID(class_ref, "addListener", "(Lcom/twilio/conversations/ConversationListener;)V");
            // stackalloc puts the single argument slot on the stack, which is why the method is
            // marked unsafe. The memory lasts only until this method returns, and that is long
            // enough because CallVoidMethod returns only after the Java method has finished.
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            // Nothing is released afterward, because the listener's handle belongs to its wrapper
            // and not to this call.
            JNIEnv.CallVoidMethod(Handle, id_addListener_Lcom_twilio_conversations_ConversationListener_, __args);
        }

        /// <summary>
        /// Delegate cache for addParticipantByAddress. Its marshal type has four L slots, for the
        /// two strings, the attributes and the listener.
        /// </summary>
        static global::System.Delegate cb_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetAddParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == null)
                cb_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLLLL_V(n_AddParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_));
            return cb_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Java hands over two strings, an Attributes object and a listener. The strings are copied
        /// into managed strings with DoNotTransfer, so the Java caller keeps and later frees its
        /// own references. The other two arguments are wrapped as peers.
        /// </summary>
        static void n_AddParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_address, global::System.IntPtr native_proxyAddress, global::System.IntPtr native_attributes, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var address = JNIEnv.GetString(native_address, JniHandleOwnership.DoNotTransfer);
            var proxyAddress = JNIEnv.GetString(native_proxyAddress, JniHandleOwnership.DoNotTransfer);
            var attributes = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.JsonAttributes>(native_attributes, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.AddParticipantByAddress(address, proxyAddress, attributes, listener);
        }

        /// <summary>
        /// Method ID for addParticipantByAddress. The descriptor lists java.lang.String twice, then
        /// Attributes, then StatusListener, which is the slot order used below.
        /// </summary>
        global::System.IntPtr id_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Creates Java strings for address and proxyAddress, passes them with the attribute and
        /// listener handles, and deletes both strings after the call returns. The method returns
        /// void, so any result has to come back through listener.
        /// </summary>
        public unsafe void AddParticipantByAddress(string address, string proxyAddress, global::Twilio.Conversations.JsonAttributes attributes, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "addParticipantByAddress", "(Ljava/lang/String;Ljava/lang/String;Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V");
            // Each NewString gives a local reference owned by this method, and both are released
            // after the call.
            global::System.IntPtr native_address = JNIEnv.NewString(address);
            global::System.IntPtr native_proxyAddress = JNIEnv.NewString(proxyAddress);
            JValue* __args = stackalloc JValue[4];
            __args[0] = new JValue(native_address);
            __args[1] = new JValue(native_proxyAddress);
            // JsonAttributes is a class exposing Handle directly, so it needs no cast like the
            // interface-typed listener does. A null value becomes a Java null.
            __args[2] = new JValue((attributes == null) ? global::System.IntPtr.Zero : attributes.Handle);
            __args[3] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_addParticipantByAddress_Ljava_lang_String_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_, __args);
            // Deleting these local references only drops this method's handles. If the Java side
            // kept the strings, they stay alive through its own references.
            JNIEnv.DeleteLocalRef(native_address);
            JNIEnv.DeleteLocalRef(native_proxyAddress);
        }

        /// <summary>
        /// Delegate cache for addParticipantByIdentity. _JniMarshal_PPLLL_V has three object slots:
        /// identity, attributes and listener.
        /// </summary>
        static global::System.Delegate cb_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetAddParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == null)
                cb_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLLL_V(n_AddParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_));
            return cb_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Converts the identity string and wraps the attributes and listener, all without taking
        /// ownership, then forwards them to the managed AddParticipantByIdentity.
        /// </summary>
        static void n_AddParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_identity, global::System.IntPtr native_attributes, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var identity = JNIEnv.GetString(native_identity, JniHandleOwnership.DoNotTransfer);
            var attributes = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.JsonAttributes>(native_attributes, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.AddParticipantByIdentity(identity, attributes, listener);
        }

        global::System.IntPtr id_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Same steps as AddParticipantByAddress, but with one string instead of two: create the
        /// identity string, fill three slots in descriptor order, call, then delete the string.
        /// </summary>
        public unsafe void AddParticipantByIdentity(string identity, global::Twilio.Conversations.JsonAttributes attributes, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "addParticipantByIdentity", "(Ljava/lang/String;Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V");
            // This is the only local reference the method creates. The attributes and listener
            // handles are borrowed from their wrappers and are not deleted.
            global::System.IntPtr native_identity = JNIEnv.NewString(identity);
            JValue* __args = stackalloc JValue[3];
            __args[0] = new JValue(native_identity);
            __args[1] = new JValue((attributes == null) ? global::System.IntPtr.Zero : attributes.Handle);
            __args[2] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_addParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_, __args);
            JNIEnv.DeleteLocalRef(native_identity);
        }

        /// <summary>
        /// Delegate cache for advanceLastReadMessageIndex. _JniMarshal_PPJL_V has a J slot because
        /// the index arrives as a primitive long.
        /// </summary>
        static global::System.Delegate cb_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetAdvanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ == null)
                cb_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJL_V(n_AdvanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_));
            return cb_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// The index comes in as a plain long and needs no conversion; only the listener is
        /// wrapped.
        /// </summary>
        static void n_AdvanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, long lastReadMessageIndex, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.AdvanceLastReadMessageIndex(lastReadMessageIndex, listener);
        }

        /// <summary>
        /// Method ID for advanceLastReadMessageIndex. J in the descriptor is the JNI code for long,
        /// and the listener type follows it.
        /// </summary>
        global::System.IntPtr id_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Sends the index as a primitive long and the listener by handle. No local references are
        /// created, so nothing needs cleaning up after the call. The method returns nothing, so any
        /// outcome can only come back through listener.
        /// </summary>
        public unsafe void AdvanceLastReadMessageIndex(long lastReadMessageIndex, global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "advanceLastReadMessageIndex", "(JLcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[2];
            // JValue(long) stores the value as a JNI jlong, which matches the J in the descriptor
            // for slot 0.
            __args[0] = new JValue(lastReadMessageIndex);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_advanceLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for destroy.
        /// </summary>
        static global::System.Delegate cb_destroy_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetDestroy_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_destroy_Lcom_twilio_conversations_StatusListener_ == null)
                cb_destroy_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_Destroy_Lcom_twilio_conversations_StatusListener_));
            return cb_destroy_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Wraps the Java listener without taking ownership and forwards it to the managed Destroy.
        /// </summary>
        static void n_Destroy_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.Destroy(listener);
        }

        global::System.IntPtr id_destroy_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Passes only the listener. The wrapped Java object and this invoker stay as they are
        /// after the call, because nothing here disposes either of them or clears the cached method
        /// IDs.
        /// </summary>
        public unsafe void Destroy(global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_destroy_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_destroy_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "destroy", "(Lcom/twilio/conversations/StatusListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_destroy_Lcom_twilio_conversations_StatusListener_, __args);
        }

        static global::System.Delegate cb_getLastMessages_ILcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetGetLastMessages_ILcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getLastMessages_ILcom_twilio_conversations_CallbackListener_ == null)
                cb_getLastMessages_ILcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPIL_V(n_GetLastMessages_ILcom_twilio_conversations_CallbackListener_));
            return cb_getLastMessages_ILcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// count arrives as a primitive int and is forwarded unchanged, together with the wrapped
        /// listener.
        /// </summary>
        static void n_GetLastMessages_ILcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, int count, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.GetLastMessages(count, listener);
        }

        global::System.IntPtr id_getLastMessages_ILcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Sends an int count and a listener, and returns nothing. Because JNI descriptors carry no
        /// generic arguments, the same ICallbackListener type is used here as for calls whose Java
        /// listeners expect a Long or a single Message. Nothing on this side checks which kind of
        /// value a given listener will be handed.
        /// </summary>
        public unsafe void GetLastMessages(int count, global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_getLastMessages_ILcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_getLastMessages_ILcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "getLastMessages", "(ILcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(count);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_getLastMessages_ILcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for getMessageByIndex, which uses the same PPJL_V marshal shape as
        /// advanceLastReadMessageIndex.
        /// </summary>
        static global::System.Delegate cb_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetGetMessageByIndex_JLcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_ == null)
                cb_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJL_V(n_GetMessageByIndex_JLcom_twilio_conversations_CallbackListener_));
            return cb_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Forwards the primitive long index and the wrapped listener to the managed
        /// GetMessageByIndex.
        /// </summary>
        static void n_GetMessageByIndex_JLcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, long index, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.GetMessageByIndex(index, listener);
        }

        global::System.IntPtr id_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Fetches by a single long index. The descriptor's J and the JValue(long) in slot 0 must
        /// agree, because JNI reads each argument slot by the type the descriptor gives for that
        /// position.
        /// </summary>
        public unsafe void GetMessageByIndex(long index, global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "getMessageByIndex", "(JLcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(index);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_getMessageByIndex_JLcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for getMessagesAfter. _JniMarshal_PPJIL_V lists a long, an int and an
        /// object reference, in the same order as the Java parameters.
        /// </summary>
        static global::System.Delegate cb_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetGetMessagesAfter_JILcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_ == null)
                cb_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJIL_V(n_GetMessagesAfter_JILcom_twilio_conversations_CallbackListener_));
            return cb_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Receives index and count as primitives, in the order the descriptor gives them, and
        /// forwards both unchanged with the wrapped listener.
        /// </summary>
        static void n_GetMessagesAfter_JILcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, long index, int count, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.GetMessagesAfter(index, count, listener);
        }

        global::System.IntPtr id_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Packs three slots: index as a long, count as an int, then the listener handle.
        /// </summary>
        public unsafe void GetMessagesAfter(long index, int count, global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "getMessagesAfter", "(JILcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[3];
            // Slot order follows the descriptor (J then I): JNI reads slot 0 as the long and slot
            // 1 as the int. Swapping these two lines would therefore still compile but would pass
            // the count in place of the index.
            __args[0] = new JValue(index);
            __args[1] = new JValue(count);
            __args[2] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_getMessagesAfter_JILcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for getMessagesBefore, which has the same marshal shape as
        /// getMessagesAfter.
        /// </summary>
        static global::System.Delegate cb_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetGetMessagesBefore_JILcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_ == null)
                cb_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJIL_V(n_GetMessagesBefore_JILcom_twilio_conversations_CallbackListener_));
            return cb_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Forwards index, count and the wrapped listener to the managed GetMessagesBefore without
        /// converting the primitives.
        /// </summary>
        static void n_GetMessagesBefore_JILcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, long index, int count, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.GetMessagesBefore(index, count, listener);
        }

        global::System.IntPtr id_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Same argument layout and descriptor shape as GetMessagesAfter; only the Java method name
        /// differs, so the same slot-order rule applies to index and count.
        /// </summary>
        public unsafe void GetMessagesBefore(long index, int count, global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "getMessagesBefore", "(JILcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[3];
            __args[0] = new JValue(index);
            __args[1] = new JValue(count);
            __args[2] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_getMessagesBefore_JILcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for getMessagesCount.
        /// </summary>
        static global::System.Delegate cb_getMessagesCount_Lcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetGetMessagesCount_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getMessagesCount_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_getMessagesCount_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_GetMessagesCount_Lcom_twilio_conversations_CallbackListener_));
            return cb_getMessagesCount_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Wraps the listener and forwards it to the managed GetMessagesCount.
        /// </summary>
        static void n_GetMessagesCount_Lcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.GetMessagesCount(listener);
        }

        global::System.IntPtr id_getMessagesCount_Lcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Returns void, so the count can only reach the caller through the listener. The single
        /// JValue slot carries just the listener handle.
        /// </summary>
        public unsafe void GetMessagesCount(global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_getMessagesCount_Lcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_getMessagesCount_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "getMessagesCount", "(Lcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_getMessagesCount_Lcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for getNotificationLevel.
        /// </summary>
        static global::System.Delegate cb_getNotificationLevel;
        static global::System.Delegate GetGetNotificationLevelHandler()
        {
            if (cb_getNotificationLevel == null)
                cb_getNotificationLevel = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetNotificationLevel));
            return cb_getNotificationLevel;
        }

        /// <summary>
        /// Returns the managed implementation's level to Java as a local reference to its Java
        /// object.
        /// </summary>
        static global::System.IntPtr n_GetNotificationLevel(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetNotificationLevel());
        }

        global::System.IntPtr id_getNotificationLevel;
        /// <summary>
        /// A method rather than a property, unlike most getters here. It still calls the Java
        /// getter on every call and wraps the nested Conversation$NotificationLevel object it
        /// returns.
        /// </summary>
        public global::Twilio.Conversations.IConversation.NotificationLevel GetNotificationLevel()
        {
            if (id_getNotificationLevel == global::System.IntPtr.Zero)
                id_getNotificationLevel = JNIEnv.GetMethodID(class_ref, "getNotificationLevel", "()Lcom/twilio/conversations/Conversation$NotificationLevel;");
            return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation.NotificationLevel>(JNIEnv.CallObjectMethod(Handle, id_getNotificationLevel), JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Delegate cache for getParticipantByIdentity. _JniMarshal_PPL_L takes one object argument
        /// and returns one object.
        /// </summary>
        static global::System.Delegate cb_getParticipantByIdentity_Ljava_lang_String_;
        static global::System.Delegate GetGetParticipantByIdentity_Ljava_lang_String_Handler()
        {
            if (cb_getParticipantByIdentity_Ljava_lang_String_ == null)
                cb_getParticipantByIdentity_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_GetParticipantByIdentity_Ljava_lang_String_));
            return cb_getParticipantByIdentity_Ljava_lang_String_;
        }

        /// <summary>
        /// Converts the identity to a managed string, calls the managed lookup, and returns the
        /// participant it finds as a new local reference.
        /// </summary>
        static global::System.IntPtr n_GetParticipantByIdentity_Ljava_lang_String_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_identity)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var identity = JNIEnv.GetString(native_identity, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetParticipantByIdentity(identity));
        }

        global::System.IntPtr id_getParticipantByIdentity_Ljava_lang_String_;
        /// <summary>
        /// Synchronous lookup that returns a participant directly instead of through a listener.
        /// The identity string is created, passed, and deleted only after the result has been
        /// wrapped.
        /// </summary>
        public unsafe global::Twilio.Conversations.IParticipant GetParticipantByIdentity(string identity)
        {
            if (id_getParticipantByIdentity_Ljava_lang_String_ == global::System.IntPtr.Zero)
                id_getParticipantByIdentity_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "getParticipantByIdentity", "(Ljava/lang/String;)Lcom/twilio/conversations/Participant;");
            global::System.IntPtr native_identity = JNIEnv.NewString(identity);
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(native_identity);
            // The result is wrapped before the identity string is deleted, and the wrapper takes
            // over the returned local reference through TransferLocalRef. A Java null result
            // becomes a null IParticipant.
            var __ret = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant>(JNIEnv.CallObjectMethod(Handle, id_getParticipantByIdentity_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
            // Deleting the argument string does not affect the returned participant, which is held
            // by its own, separate reference.
            JNIEnv.DeleteLocalRef(native_identity);
            return __ret;
        }

        /// <summary>
        /// Delegate cache for getParticipantBySid.
        /// </summary>
        static global::System.Delegate cb_getParticipantBySid_Ljava_lang_String_;
        static global::System.Delegate GetGetParticipantBySid_Ljava_lang_String_Handler()
        {
            if (cb_getParticipantBySid_Ljava_lang_String_ == null)
                cb_getParticipantBySid_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_GetParticipantBySid_Ljava_lang_String_));
            return cb_getParticipantBySid_Ljava_lang_String_;
        }

        /// <summary>
        /// Copies the sid into a managed string, calls the managed lookup, and returns the
        /// participant as a local reference.
        /// </summary>
        static global::System.IntPtr n_GetParticipantBySid_Ljava_lang_String_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_sid)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var sid = JNIEnv.GetString(native_sid, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetParticipantBySid(sid));
        }

        global::System.IntPtr id_getParticipantBySid_Ljava_lang_String_;
        /// <summary>
        /// Same sequence as GetParticipantByIdentity, with a sid string as the key: create the
        /// string, call, wrap the result, delete the string, return.
        /// </summary>
        public unsafe global::Twilio.Conversations.IParticipant GetParticipantBySid(string sid)
        {
            if (id_getParticipantBySid_Ljava_lang_String_ == global::System.IntPtr.Zero)
                id_getParticipantBySid_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "getParticipantBySid", "(Ljava/lang/String;)Lcom/twilio/conversations/Participant;");
            global::System.IntPtr native_sid = JNIEnv.NewString(sid);
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue(native_sid);
            var __ret = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant>(JNIEnv.CallObjectMethod(Handle, id_getParticipantBySid_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.DeleteLocalRef(native_sid);
            return __ret;
        }

        /// <summary>
        /// Delegate cache for getParticipantsCount.
        /// </summary>
        static global::System.Delegate cb_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetGetParticipantsCount_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_GetParticipantsCount_Lcom_twilio_conversations_CallbackListener_));
            return cb_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Wraps the listener and forwards it to the managed GetParticipantsCount.
        /// </summary>
        static void n_GetParticipantsCount_Lcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.GetParticipantsCount(listener);
        }

        global::System.IntPtr id_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Unlike ParticipantsList, which returns a list at once, this returns void, so the count
        /// can only reach the caller through the listener.
        /// </summary>
        public unsafe void GetParticipantsCount(global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "getParticipantsCount", "(Lcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_getParticipantsCount_Lcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for getSynchronizationStatus.
        /// </summary>
        static global::System.Delegate cb_getSynchronizationStatus;
        static global::System.Delegate GetGetSynchronizationStatusHandler()
        {
            if (cb_getSynchronizationStatus == null)
                cb_getSynchronizationStatus = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetSynchronizationStatus));
            return cb_getSynchronizationStatus;
        }

        /// <summary>
        /// Returns the managed implementation's synchronization status as a local reference to its
        /// Java object.
        /// </summary>
        static global::System.IntPtr n_GetSynchronizationStatus(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetSynchronizationStatus());
        }

        global::System.IntPtr id_getSynchronizationStatus;
        /// <summary>
        /// A method, like GetNotificationLevel. Each call goes to Java and wraps the nested
        /// Conversation$SynchronizationStatus object that comes back.
        /// </summary>
        public global::Twilio.Conversations.IConversation.SynchronizationStatus GetSynchronizationStatus()
        {
            if (id_getSynchronizationStatus == global::System.IntPtr.Zero)
                id_getSynchronizationStatus = JNIEnv.GetMethodID(class_ref, "getSynchronizationStatus", "()Lcom/twilio/conversations/Conversation$SynchronizationStatus;");
            return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation.SynchronizationStatus>(JNIEnv.CallObjectMethod(Handle, id_getSynchronizationStatus), JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Delegate cache for getUnreadMessagesCount.
        /// </summary>
        static global::System.Delegate cb_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetGetUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_GetUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_));
            return cb_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Wraps the listener and forwards it to the managed GetUnreadMessagesCount.
        /// </summary>
        static void n_GetUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.GetUnreadMessagesCount(listener);
        }

        global::System.IntPtr id_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Only a listener is passed and nothing is returned, so any unread count can only come
        /// back through that listener.
        /// </summary>
        public unsafe void GetUnreadMessagesCount(global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "getUnreadMessagesCount", "(Lcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_getUnreadMessagesCount_Lcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for join.
        /// </summary>
        static global::System.Delegate cb_join_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetJoin_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_join_Lcom_twilio_conversations_StatusListener_ == null)
                cb_join_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_Join_Lcom_twilio_conversations_StatusListener_));
            return cb_join_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Wraps the listener and forwards it to the managed Join.
        /// </summary>
        static void n_Join_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.Join(listener);
        }

        global::System.IntPtr id_join_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Passes only the listener. The Java join call returns void, so any result has to come
        /// back through that listener.
        /// </summary>
        public unsafe void Join(global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_join_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_join_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "join", "(Lcom/twilio/conversations/StatusListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_join_Lcom_twilio_conversations_StatusListener_, __args);
        }

        /// <summary>
        /// Delegate cache for leave.
        /// </summary>
        static global::System.Delegate cb_leave_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetLeave_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_leave_Lcom_twilio_conversations_StatusListener_ == null)
                cb_leave_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_Leave_Lcom_twilio_conversations_StatusListener_));
            return cb_leave_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Wraps the listener and forwards it to the managed Leave.
        /// </summary>
        static void n_Leave_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.Leave(listener);
        }

        global::System.IntPtr id_leave_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Same shape as Join: one listener slot and a void call, with no local references to
        /// release.
        /// </summary>
        public unsafe void Leave(global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_leave_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_leave_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "leave", "(Lcom/twilio/conversations/StatusListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_leave_Lcom_twilio_conversations_StatusListener_, __args);
        }

        /// <summary>
        /// Delegate cache for prepareMessage.
        /// </summary>
        static global::System.Delegate cb_prepareMessage;
        static global::System.Delegate GetPrepareMessageHandler()
        {
            if (cb_prepareMessage == null)
                cb_prepareMessage = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_PrepareMessage));
            return cb_prepareMessage;
        }

        /// <summary>
        /// Returns the managed builder to Java as a local reference to its Java object.
        /// </summary>
        static global::System.IntPtr n_PrepareMessage(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.PrepareMessage());
        }

        global::System.IntPtr id_prepareMessage;
        /// <summary>
        /// Returns a wrapper for the Java Conversation$MessageBuilder object, typed as the nested
        /// IMessageBuilder interface. Each call is a separate prepareMessage call on the Java
        /// object, and the wrapper owns the returned local reference.
        /// </summary>
        public global::Twilio.Conversations.IConversation.IMessageBuilder PrepareMessage()
        {
            if (id_prepareMessage == global::System.IntPtr.Zero)
                id_prepareMessage = JNIEnv.GetMethodID(class_ref, "prepareMessage", "()Lcom/twilio/conversations/Conversation$MessageBuilder;");
            return global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation.IMessageBuilder>(JNIEnv.CallObjectMethod(Handle, id_prepareMessage), JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Delegate cache for removeAllListeners. _JniMarshal_PP_V means no arguments beyond
        /// environment and this, and no return value.
        /// </summary>
        static global::System.Delegate cb_removeAllListeners;
        static global::System.Delegate GetRemoveAllListenersHandler()
        {
            if (cb_removeAllListeners == null)
                cb_removeAllListeners = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_RemoveAllListeners));
            return cb_removeAllListeners;
        }

        /// <summary>
        /// There is nothing to convert apart from this, so it forwards straight to the managed
        /// RemoveAllListeners.
        /// </summary>
        static void n_RemoveAllListeners(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.RemoveAllListeners();
        }

        global::System.IntPtr id_removeAllListeners;
        /// <summary>
        /// Takes no arguments, so no JValue array is needed and the method is not marked unsafe;
        /// the CallVoidMethod overload without arguments is used.
        /// </summary>
        public void RemoveAllListeners()
        {
            if (id_removeAllListeners == global::System.IntPtr.Zero)
                id_removeAllListeners = JNIEnv.GetMethodID(class_ref, "removeAllListeners", "()V");
            JNIEnv.CallVoidMethod(Handle, id_removeAllListeners);
        }

        /// <summary>
        /// Delegate cache for removeListener.
        /// </summary>
        static global::System.Delegate cb_removeListener_Lcom_twilio_conversations_ConversationListener_;
        static global::System.Delegate GetRemoveListener_Lcom_twilio_conversations_ConversationListener_Handler()
        {
            if (cb_removeListener_Lcom_twilio_conversations_ConversationListener_ == null)
                cb_removeListener_Lcom_twilio_conversations_ConversationListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_RemoveListener_Lcom_twilio_conversations_ConversationListener_));
            return cb_removeListener_Lcom_twilio_conversations_ConversationListener_;
        }

        /// <summary>
        /// Wraps this and the listener without taking ownership, then forwards to the managed
        /// RemoveListener.
        /// </summary>
        static void n_RemoveListener_Lcom_twilio_conversations_ConversationListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversationListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.RemoveListener(listener);
        }

        global::System.IntPtr id_removeListener_Lcom_twilio_conversations_ConversationListener_;
        /// <summary>
        /// Mirror of AddListener, with the same cast to Java.Lang.Object and the same null
        /// handling, sending the listener's handle to the Java removeListener.
        /// </summary>
        public unsafe void RemoveListener(global::Twilio.Conversations.IConversationListener listener)
        {
            if (id_removeListener_Lcom_twilio_conversations_ConversationListener_ == global::System.IntPtr.Zero)
                id_removeListener_Lcom_twilio_conversations_ConversationListener_ = JNIEnv.GetMethodID(class_ref, "removeListener", "(Lcom/twilio/conversations/ConversationListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_removeListener_Lcom_twilio_conversations_ConversationListener_, __args);
        }

        /// <summary>
        /// Delegate cache for removeMessage. _JniMarshal_PPLL_V takes two object references.
        /// </summary>
        static global::System.Delegate cb_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetRemoveMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_ == null)
                cb_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_RemoveMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_));
            return cb_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Wraps the message and the listener as peers without taking ownership and forwards them.
        /// </summary>
        static void n_RemoveMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_message, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var message = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IMessage>(native_message, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.RemoveMessage(message, listener);
        }

        global::System.IntPtr id_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Both arguments are interface-typed, so each is cast to Java.Lang.Object to reach its
        /// handle. Either may be null, which Java receives as null.
        /// </summary>
        public unsafe void RemoveMessage(global::Twilio.Conversations.IMessage message, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "removeMessage", "(Lcom/twilio/conversations/Message;Lcom/twilio/conversations/StatusListener;)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue((message == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) message).Handle);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_removeMessage_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_StatusListener_, __args);
        }

        /// <summary>
        /// Delegate cache for removeParticipant.
        /// </summary>
        static global::System.Delegate cb_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetRemoveParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_ == null)
                cb_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_RemoveParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_));
            return cb_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Wraps the participant and the listener without taking ownership and forwards them to the
        /// managed RemoveParticipant.
        /// </summary>
        static void n_RemoveParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_participant, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var participant = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IParticipant>(native_participant, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.RemoveParticipant(participant, listener);
        }

        global::System.IntPtr id_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// A participant from GetParticipantByIdentity, GetParticipantBySid or ParticipantsList
        /// already wraps a Java object, so it passes the cast to Java.Lang.Object. Its handle is
        /// borrowed and not released here.
        /// </summary>
        public unsafe void RemoveParticipant(global::Twilio.Conversations.IParticipant participant, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "removeParticipant", "(Lcom/twilio/conversations/Participant;Lcom/twilio/conversations/StatusListener;)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue((participant == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) participant).Handle);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_removeParticipant_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_StatusListener_, __args);
        }

        /// <summary>
        /// Delegate cache for removeParticipantByIdentity.
        /// </summary>
        static global::System.Delegate cb_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetRemoveParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == null)
                cb_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_RemoveParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_));
            return cb_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Copies the identity into a managed string, wraps the listener, and forwards both.
        /// </summary>
        static void n_RemoveParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_identity, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var identity = JNIEnv.GetString(native_identity, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.RemoveParticipantByIdentity(identity, listener);
        }

        global::System.IntPtr id_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// String-keyed variant of RemoveParticipant: create the identity string, pass it with the
        /// listener, and delete it after the call.
        /// </summary>
        public unsafe void RemoveParticipantByIdentity(string identity, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "removeParticipantByIdentity", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V");
            global::System.IntPtr native_identity = JNIEnv.NewString(identity);
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(native_identity);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_removeParticipantByIdentity_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_, __args);
            JNIEnv.DeleteLocalRef(native_identity);
        }

        /// <summary>
        /// Delegate cache for setAllMessagesRead.
        /// </summary>
        static global::System.Delegate cb_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetSetAllMessagesRead_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetAllMessagesRead_Lcom_twilio_conversations_CallbackListener_));
            return cb_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Wraps the listener and forwards it to the managed SetAllMessagesRead.
        /// </summary>
        static void n_SetAllMessagesRead_Lcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetAllMessagesRead(listener);
        }

        global::System.IntPtr id_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Passes only the callback listener. The call returns void, so any resulting value has to
        /// arrive through it.
        /// </summary>
        public unsafe void SetAllMessagesRead(global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "setAllMessagesRead", "(Lcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_setAllMessagesRead_Lcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for setAllMessagesUnread.
        /// </summary>
        static global::System.Delegate cb_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetSetAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_ == null)
                cb_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_));
            return cb_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Wraps the listener and forwards it to the managed SetAllMessagesUnread.
        /// </summary>
        static void n_SetAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetAllMessagesUnread(listener);
        }

        global::System.IntPtr id_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Same one-slot layout as SetAllMessagesRead, with only the Java method name differing.
        /// </summary>
        public unsafe void SetAllMessagesUnread(global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "setAllMessagesUnread", "(Lcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[1];
            __args[0] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_setAllMessagesUnread_Lcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for setAttributes.
        /// </summary>
        static global::System.Delegate cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetSetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == null)
                cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_SetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_));
            return cb_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Wraps the incoming Attributes reference as JsonAttributes and the listener as a peer,
        /// then forwards both.
        /// </summary>
        static void n_SetAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_attributes, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var attributes = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.JsonAttributes>(native_attributes, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetAttributes(attributes, listener);
        }

        global::System.IntPtr id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Counterpart of the Attributes getter. It sends the JsonAttributes handle as the Java
        /// Attributes argument named in the descriptor, together with the listener. No copy is made
        /// here, so the Java method receives the same object the wrapper refers to.
        /// </summary>
        public unsafe void SetAttributes(global::Twilio.Conversations.JsonAttributes attributes, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "setAttributes", "(Lcom/twilio/conversations/Attributes;Lcom/twilio/conversations/StatusListener;)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue((attributes == null) ? global::System.IntPtr.Zero : attributes.Handle);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_setAttributes_Lcom_twilio_conversations_Attributes_Lcom_twilio_conversations_StatusListener_, __args);
        }

        /// <summary>
        /// Delegate cache for setFriendlyName.
        /// </summary>
        static global::System.Delegate cb_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetSetFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == null)
                cb_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_SetFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_));
            return cb_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Copies the incoming name into a managed string and forwards it with the wrapped
        /// listener.
        /// </summary>
        static void n_SetFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_friendlyName, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var friendlyName = JNIEnv.GetString(native_friendlyName, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetFriendlyName(friendlyName, listener);
        }

        global::System.IntPtr id_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Creates a Java string from friendlyName, calls setFriendlyName, then deletes the string.
        /// The FriendlyName property keeps no managed copy, so this call changes nothing on the
        /// managed side, and later reads ask Java again.
        /// </summary>
        public unsafe void SetFriendlyName(string friendlyName, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "setFriendlyName", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V");
            global::System.IntPtr native_friendlyName = JNIEnv.NewString(friendlyName);
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(native_friendlyName);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_setFriendlyName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_, __args);
            JNIEnv.DeleteLocalRef(native_friendlyName);
        }

        /// <summary>
        /// Delegate cache for setLastReadMessageIndex.
        /// </summary>
        static global::System.Delegate cb_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_;
        static global::System.Delegate GetSetLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_Handler()
        {
            if (cb_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ == null)
                cb_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJL_V(n_SetLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_));
            return cb_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_;
        }

        /// <summary>
        /// Forwards the primitive long index and the wrapped listener to the managed
        /// SetLastReadMessageIndex.
        /// </summary>
        static void n_SetLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, long lastReadMessageIndex, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetLastReadMessageIndex(lastReadMessageIndex, listener);
        }

        global::System.IntPtr id_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_;
        /// <summary>
        /// Takes a primitive long, so a Java.Lang.Long read from LastReadMessageIndex has to be
        /// unboxed first. The method returns void, and any outcome comes back through the callback
        /// listener.
        /// </summary>
        public unsafe void SetLastReadMessageIndex(long lastReadMessageIndex, global::Twilio.Conversations.ICallbackListener listener)
        {
            if (id_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ == global::System.IntPtr.Zero)
                id_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_ = JNIEnv.GetMethodID(class_ref, "setLastReadMessageIndex", "(JLcom/twilio/conversations/CallbackListener;)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(lastReadMessageIndex);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_setLastReadMessageIndex_JLcom_twilio_conversations_CallbackListener_, __args);
        }

        /// <summary>
        /// Delegate cache for setNotificationLevel.
        /// </summary>
        static global::System.Delegate cb_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetSetNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_ == null)
                cb_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_SetNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_));
            return cb_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// The level arrives as a reference and is wrapped like any other peer, not converted from
        /// an integer.
        /// </summary>
        static void n_SetNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_notificationLevel, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var notificationLevel = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IConversation.NotificationLevel>(native_notificationLevel, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetNotificationLevel(notificationLevel, listener);
        }

        global::System.IntPtr id_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// The level is a Java-object wrapper, so it is cast to Java.Lang.Object to get its handle.
        /// Passing null sends a Java null as the level.
        /// </summary>
        public unsafe void SetNotificationLevel(global::Twilio.Conversations.IConversation.NotificationLevel notificationLevel, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "setNotificationLevel", "(Lcom/twilio/conversations/Conversation$NotificationLevel;Lcom/twilio/conversations/StatusListener;)V");
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue((notificationLevel == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) notificationLevel).Handle);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_setNotificationLevel_Lcom_twilio_conversations_Conversation_NotificationLevel_Lcom_twilio_conversations_StatusListener_, __args);
        }

        /// <summary>
        /// Delegate cache for setUniqueName.
        /// </summary>
        static global::System.Delegate cb_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        static global::System.Delegate GetSetUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_Handler()
        {
            if (cb_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == null)
                cb_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPLL_V(n_SetUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_));
            return cb_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        }

        /// <summary>
        /// Copies the incoming unique name into a managed string and forwards it with the wrapped
        /// listener.
        /// </summary>
        static void n_SetUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_(global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_uniqueName, global::System.IntPtr native_listener)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var uniqueName = JNIEnv.GetString(native_uniqueName, JniHandleOwnership.DoNotTransfer);
            var listener = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener>(native_listener, JniHandleOwnership.DoNotTransfer);
            __this.SetUniqueName(uniqueName, listener);
        }

        global::System.IntPtr id_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_;
        /// <summary>
        /// Same steps as SetFriendlyName: create a Java string, pass it with the listener, and
        /// delete it once the call returns.
        /// </summary>
        public unsafe void SetUniqueName(string uniqueName, global::Twilio.Conversations.IStatusListener listener)
        {
            if (id_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ == global::System.IntPtr.Zero)
                id_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_ = JNIEnv.GetMethodID(class_ref, "setUniqueName", "(Ljava/lang/String;Lcom/twilio/conversations/StatusListener;)V");
            global::System.IntPtr native_uniqueName = JNIEnv.NewString(uniqueName);
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(native_uniqueName);
            __args[1] = new JValue((listener == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
            JNIEnv.CallVoidMethod(Handle, id_setUniqueName_Ljava_lang_String_Lcom_twilio_conversations_StatusListener_, __args);
            JNIEnv.DeleteLocalRef(native_uniqueName);
        }

        /// <summary>
        /// Delegate cache for typing.
        /// </summary>
        static global::System.Delegate cb_typing;
        static global::System.Delegate GetTypingHandler()
        {
            if (cb_typing == null)
                cb_typing = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_Typing));
            return cb_typing;
        }

        /// <summary>
        /// There is nothing to convert apart from this, so it calls the managed Typing directly.
        /// </summary>
        static void n_Typing(global::System.IntPtr jnienv, global::System.IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<IConversation>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Typing();
        }

        global::System.IntPtr id_typing;
        /// <summary>
        /// Takes no arguments and returns no result. Each call is one JNI call to typing on the
        /// wrapped object, and no state is kept on the managed side between calls.
        /// </summary>
        public void Typing()
        {
            if (id_typing == global::System.IntPtr.Zero)
                id_typing = JNIEnv.GetMethodID(class_ref, "typing", "()V");
            JNIEnv.CallVoidMethod(Handle, id_typing);
        }
    }
}
