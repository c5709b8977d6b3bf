using System;

using Android.Runtime;

namespace Twilio.Conversations
{
    /// <summary>
    /// <para>An interface used for receiving events occurring in the conversations client.</para>
    /// <para>See documentation for methods originating from twilio-conversations-android SDK <a href="https://twilio.github.io/twilio-conversations-android/com/twilio/conversations/ConversationsClientListener.html">[android-docs] here.</a></para>
    /// </summary>
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='ConversationsClientListener']"
    [Register ("com/twilio/conversations/ConversationsClientListener", "", "Twilio.Conversations.IConversationsClientListenerInvoker")]
    public partial interface IConversationsClientListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
        /// <summary>
        /// <para>Notifies when client was added to the new conversation.</para>
        /// <para>Receiving the added to conversation notification will not add the twilio end user to the conversation. To
        /// add the twilio end user to the conversation use ConversationsClient.joinConversation(String).</para>
        /// <para>If the twilio end user is the conversations creator, the received notification will not be a result of an authentication through token. </para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onAddedToConversationNotification", "(Ljava/lang/String;)V", "GetOnAddedToConversationNotification_Ljava_lang_String_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnAddedToConversationNotification (string conversationSid);

        /// <summary>
        /// <para>Notifies on client synchronization state change.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onClientSynchronization", "(Lcom/twilio/conversations/ConversationsClient$SynchronizationStatus;)V", "GetOnClientSynchronization_Lcom_twilio_conversations_ConversationsClient_SynchronizationStatus_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnClientSynchronization (IConversationsClient.SynchronizationStatus status);

        /// <summary>
        /// <para>Notifies on connection state updates.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onConnectionStateChange", "(Lcom/twilio/conversations/ConversationsClient$ConnectionState;)V", "GetOnConnectionStateChange_Lcom_twilio_conversations_ConversationsClient_ConnectionState_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnConnectionStateChange (IConversationsClient.ConnectionState state);

        /// <summary>
        /// <para>Notifies on added Conversation.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onConversationAdded", "(Lcom/twilio/conversations/Conversation;)V", "GetOnConversationAdded_Lcom_twilio_conversations_Conversation_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnConversationAdded (IConversation conversation);

        /// <summary>
        /// <para>Notifies on deleted Conversation.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onConversationDeleted", "(Lcom/twilio/conversations/Conversation;)V", "GetOnConversationDeleted_Lcom_twilio_conversations_Conversation_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnConversationDeleted (IConversation conversation);

        /// <summary>
        /// <para>Notifies on Conversation synchronization status change.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onConversationSynchronizationChange", "(Lcom/twilio/conversations/Conversation;)V", "GetOnConversationSynchronizationChange_Lcom_twilio_conversations_Conversation_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnConversationSynchronizationChange (IConversation conversation);

        /// <summary>
        /// <para>Notifies on Conversation update.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onConversationUpdated", "(Lcom/twilio/conversations/Conversation;Lcom/twilio/conversations/Conversation$UpdateReason;)V", "GetOnConversationUpdated_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Conversation_UpdateReason_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnConversationUpdated (IConversation conversation, IConversation.UpdateReason reason);

        /// <summary>
        /// <para>Notifies about the errors happened in ConversationClient. </para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onError", "(Lcom/twilio/conversations/ErrorInfo;)V", "GetOnError_Lcom_twilio_conversations_ErrorInfo_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnError (ErrorInfo errorInfo);

        /// <summary>
        /// <para>Notifies when new message notification arrives.</para>
        /// <para>Receiving the new message notification does not increment the message consumption horizon. To
        /// increment the message consumption horizon use Conversation.incrementLastMessageIndex().</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onNewMessageNotification", "(Ljava/lang/String;Ljava/lang/String;J)V", "GetOnNewMessageNotification_Ljava_lang_String_Ljava_lang_String_JHandler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnNewMessageNotification (string conversationSid, string messageSid, long messageIndex);

        /// <summary>
        /// <para>Notifies when notification subscription fails.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onNotificationFailed", "(Lcom/twilio/conversations/ErrorInfo;)V", "GetOnNotificationFailed_Lcom_twilio_conversations_ErrorInfo_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnNotificationFailed (ErrorInfo errorInfo);

        /// <summary>
        /// <para>Notifies when notification subscription has been finished successfully.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onNotificationSubscribed", "()V", "GetOnNotificationSubscribedHandler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnNotificationSubscribed ();

        /// <summary>
        /// <para>Notifies when client was removed from the conversation.</para>
        /// <para>
        /// In case if twilio end use was removed from the conversation by himself, the received notification can be a result of an authentication through token. 
        /// </para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onRemovedFromConversationNotification", "(Ljava/lang/String;)V", "GetOnRemovedFromConversationNotification_Ljava_lang_String_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnRemovedFromConversationNotification (string conversationSid);

        /// <summary>
        /// <para>Notifies that the token is about to expire.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onTokenAboutToExpire", "()V", "GetOnTokenAboutToExpireHandler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnTokenAboutToExpire ();

        /// <summary>
        /// <para>Notifies that the token expired.</para>
        /// <para>
        /// The onTokenAboutToExpire will not be called if a client has already expired token.
        /// </para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onTokenExpired", "()V", "GetOnTokenExpiredHandler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnTokenExpired ();

        /// <summary>
        /// <para>Notifies on added User.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onUserSubscribed", "(Lcom/twilio/conversations/User;)V", "GetOnUserSubscribed_Lcom_twilio_conversations_User_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnUserSubscribed (IUser user);

        /// <summary>
        /// <para>Notifies on deleted User.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onUserUnsubscribed", "(Lcom/twilio/conversations/User;)V", "GetOnUserUnsubscribed_Lcom_twilio_conversations_User_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnUserUnsubscribed (IUser user);

        /// <summary>
        /// <para>Notifies on User update.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onUserUpdated", "(Lcom/twilio/conversations/User;Lcom/twilio/conversations/User$UpdateReason;)V", "GetOnUserUpdated_Lcom_twilio_conversations_User_Lcom_twilio_conversations_User_UpdateReason_Handler:Twilio.Conversations.IConversationsClientListenerInvoker, Twilio.Conversations.Droid")]
        void OnUserUpdated (IUser user, IUser.UpdateReason reason);
    }
}
