/*
 * Turns conversation listener callbacks into .NET events. The constructor creates a peer instance
 * of the Java class named in the Register attribute. Each callback method reads its matching
 * handler field and, if one is set, calls it with the stored sender and a new event-args object
 * that wraps the callback's arguments. __IsEmpty reports whether any handlers are still attached.
 */
using System;
using Android.Runtime;

namespace Twilio.Conversations
{
    /// <summary>
    /// Binds this managed type to the named Java class, so the runtime links the two objects.
    /// </summary>
    [global::Android.Runtime.Register ("mono/com/twilio/conversations/ConversationListenerImplementor")]
    internal sealed class IConversationListenerImplementor : global::Java.Lang.Object, global::Twilio.Conversations.IConversationListener
    {
		/// <summary>
		/// Passed as the first argument to every handler. It is set once in the constructor and
		/// never changed afterwards.
		/// </summary>
		object sender;

		/// <summary>
		/// These public delegate fields may be null, and more than one handler can be combined into
		/// each. Every callback checks its field before calling it.
		/// </summary>
		public EventHandler<MessageAddedEventArgs> OnMessageAddedHandler;
		public EventHandler<MessageDeletedEventArgs> OnMessageDeletedHandler;
		public EventHandler<MessageUpdatedEventArgs> OnMessageUpdatedHandler;
		public EventHandler<ParticipantAddedEventArgs> OnParticipantAddedHandler;
		public EventHandler<ParticipantDeletedEventArgs> OnParticipantDeletedHandler;
		public EventHandler<ParticipantUpdatedEventArgs> OnParticipantUpdatedHandler;
		public EventHandler<SynchronizationChangedEventArgs> OnSynchronizationChangedHandler;
		public EventHandler<TypingEndedEventArgs> OnTypingEndedHandler;
		public EventHandler<TypingStartedEventArgs> OnTypingStartedHandler;

		/// <summary>
		/// StartCreateInstance creates the Java object using the no-argument signature "()V".
		/// TransferLocalRef hands that JNI local reference to this wrapper, and
		/// FinishCreateInstance then runs the Java constructor on the new Handle.
		/// </summary>
		public IConversationListenerImplementor (object sender) : base(
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/twilio/conversations/ConversationListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef) {
			global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
					this.sender = sender;
		}

		public void OnMessageAdded (global::Twilio.Conversations.IMessage message)
		{
			// The field is copied to a local first, so a handler removed between the null check
			// and the call cannot cause a null invocation.
			var __h = OnMessageAddedHandler;
			if (__h != null)
				__h (sender, new MessageAddedEventArgs (message));
		}

		public void OnMessageDeleted (global::Twilio.Conversations.IMessage message)
		{
			var __h = OnMessageDeletedHandler;
			if (__h != null)
				__h (sender, new MessageDeletedEventArgs (message));
		}

		/// <summary>
		/// The update reason is passed through unchanged next to the message.
		/// </summary>
		public void OnMessageUpdated (global::Twilio.Conversations.IMessage message, global::Twilio.Conversations.IMessage.UpdateReason reason)
		{
			var __h = OnMessageUpdatedHandler;
			if (__h != null)
				__h (sender, new MessageUpdatedEventArgs (message, reason));
		}

		public void OnParticipantAdded (global::Twilio.Conversations.IParticipant participant)
		{
			var __h = OnParticipantAddedHandler;
			if (__h != null)
				__h (sender, new ParticipantAddedEventArgs (participant));
		}

		public void OnParticipantDeleted (global::Twilio.Conversations.IParticipant participant)
		{
			var __h = OnParticipantDeletedHandler;
			if (__h != null)
				__h (sender, new ParticipantDeletedEventArgs (participant));
		}

		public void OnParticipantUpdated (global::Twilio.Conversations.IParticipant participant, global::Twilio.Conversations.IParticipant.UpdateReason reason)
		{
			var __h = OnParticipantUpdatedHandler;
			if (__h != null)
				__h (sender, new ParticipantUpdatedEventArgs (participant, reason));
		}

		public void OnSynchronizationChanged (global::Twilio.Conversations.IConversation conversation)
		{
			var __h = OnSynchronizationChangedHandler;
			if (__h != null)
				__h (sender, new SynchronizationChangedEventArgs (conversation));
		}

		/// <summary>
		/// The conversation and the participant both go into the event args.
		/// </summary>
		public void OnTypingEnded (global::Twilio.Conversations.IConversation conversation, global::Twilio.Conversations.IParticipant participant)
		{
			var __h = OnTypingEndedHandler;
			if (__h != null)
				__h (sender, new TypingEndedEventArgs (conversation, participant));
		}

		public void OnTypingStarted (global::Twilio.Conversations.IConversation conversation, global::Twilio.Conversations.IParticipant participant)
		{
			var __h = OnTypingStartedHandler;
			if (__h != null)
				__h (sender, new TypingStartedEventArgs (conversation, participant));
		}

		/// <summary>
		/// Returns true only when all nine handler fields are null. For example, if only
		/// OnTypingStartedHandler is set, it returns false. A null value throws
		/// NullReferenceException.
		/// </summary>
		internal static bool __IsEmpty (IConversationListenerImplementor value)
		{
			return
				value.OnMessageAddedHandler == null &&
				value.OnMessageDeletedHandler == null &&
				value.OnMessageUpdatedHandler == null &&
				value.OnParticipantAddedHandler == null &&
				value.OnParticipantDeletedHandler == null &&
				value.OnParticipantUpdatedHandler == null &&
				value.OnSynchronizationChangedHandler == null &&
				value.OnTypingEndedHandler == null &&
				value.OnTypingStartedHandler == null ? true : false;
		}
	}
}
