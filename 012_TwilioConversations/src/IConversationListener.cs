using System;
using Android.Runtime;

namespace Twilio.Conversations
{
	/// <summary>
	/// <para>Provides conversations updates to its listener.</para>
	/// <para>See documentation for methods originating from twilio-conversations-android SDK <a href="https://twilio.github.io/twilio-conversations-android/com/twilio/conversations/ConversationListener.html">[android-docs] here.</a></para>
	/// </summary>
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='ConversationListener']"
	[Register ("com/twilio/conversations/ConversationListener", "", "Twilio.Conversations.IConversationListenerInvoker")]
	public partial interface IConversationListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// <para>Notifies on conversation typing ended.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onTypingEnded", "(Lcom/twilio/conversations/Conversation;Lcom/twilio/conversations/Participant;)V", "GetOnTypingEnded_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnTypingEnded (IConversation conversation, IParticipant participant);

		/// <summary>
		/// <para>Notifies on conversation typing started.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onTypingStarted", "(Lcom/twilio/conversations/Conversation;Lcom/twilio/conversations/Participant;)V", "GetOnTypingStarted_Lcom_twilio_conversations_Conversation_Lcom_twilio_conversations_Participant_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnTypingStarted (IConversation conversation, IParticipant participant);

		/// <summary>
		/// <para>Notifies on added participant.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onParticipantAdded", "(Lcom/twilio/conversations/Participant;)V", "GetOnParticipantAdded_Lcom_twilio_conversations_Participant_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnParticipantAdded (IParticipant participant);

		/// <summary>
		/// <para>Notifies on deleted Participant.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onParticipantDeleted", "(Lcom/twilio/conversations/Participant;)V", "GetOnParticipantDeleted_Lcom_twilio_conversations_Participant_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnParticipantDeleted (IParticipant participant);

		/// <summary>
		/// <para>Notifies on Participant update.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onParticipantUpdated", "(Lcom/twilio/conversations/Participant;Lcom/twilio/conversations/Participant$UpdateReason;)V", "GetOnParticipantUpdated_Lcom_twilio_conversations_Participant_Lcom_twilio_conversations_Participant_UpdateReason_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnParticipantUpdated (IParticipant participant, IParticipant.UpdateReason reason);

		/// <summary>
		/// <para>Notifies on added Message.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onMessageAdded", "(Lcom/twilio/conversations/Message;)V", "GetOnMessageAdded_Lcom_twilio_conversations_Message_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnMessageAdded (IMessage message);

		/// <summary>
		/// <para>Notifies on deleted Message.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onMessageDeleted", "(Lcom/twilio/conversations/Message;)V", "GetOnMessageDeleted_Lcom_twilio_conversations_Message_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnMessageDeleted (IMessage message);

		/// <summary>
		/// <para>Notifies on updated Message.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onMessageUpdated", "(Lcom/twilio/conversations/Message;Lcom/twilio/conversations/Message$UpdateReason;)V", "GetOnMessageUpdated_Lcom_twilio_conversations_Message_Lcom_twilio_conversations_Message_UpdateReason_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnMessageUpdated (IMessage message, IMessage.UpdateReason reason);

		/// <summary>
		/// <para>Notifies on conversation synchronization status change.</para>
		/// </summary>
		[global::Android.Runtime.Register ("onSynchronizationChanged", "(Lcom/twilio/conversations/Conversation;)V", "GetOnSynchronizationChanged_Lcom_twilio_conversations_Conversation_Handler:Twilio.Conversations.IConversationListenerInvoker, Twilio.Conversations.Droid")]
		void OnSynchronizationChanged (IConversation conversation);
	}
}
