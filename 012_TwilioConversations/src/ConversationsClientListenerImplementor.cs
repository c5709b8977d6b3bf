/*
 * Bridges a Java client-listener interface to managed events. The Java side calls the listener
 * methods of IConversationsClientListenerImplementor. Each method reads the matching public
 * delegate field and, when a handler is attached, invokes it with the stored sender and a newly
 * built argument object. The EventArgs subclasses copy their constructor arguments into private
 * fields and expose them only through get-only properties, so they cannot change after
 * construction. Callbacks without a payload pass a plain EventArgs instance, and __IsEmpty lets a
 * caller tell whether any handler is still attached to an implementor.
 */
using System;
using Android.Runtime;

namespace Twilio.Conversations
{
    /// <summary>
    /// Stores the conversation SID string exactly as received, with no validation, so null or empty
    /// values reach handlers unchanged.
    /// </summary>
    public class AddedToConversationNotificationEventArgs : EventArgs
    {
        private string conversationSid;

        

        public AddedToConversationNotificationEventArgs (string conversationSid)
        {
            this.conversationSid = conversationSid;
        }

        public string ConversationSid {
            get { return conversationSid; }
        }
    }

    public class ClientSynchronizationEventArgs : EventArgs
    {
        private IConversationsClient.SynchronizationStatus status;

        

        public ClientSynchronizationEventArgs (IConversationsClient.SynchronizationStatus status)
        {
            this.status = status;
        }

        public IConversationsClient.SynchronizationStatus Status {
            get { return status; }
        }
    }

    public class ConnectionStateChangeEventArgs : EventArgs
    {
        private IConversationsClient.ConnectionState state;

        

        public ConnectionStateChangeEventArgs (IConversationsClient.ConnectionState state)
        {
            this.state = state;
        }

        public IConversationsClient.ConnectionState State {
            get { return state; }
        }
    }

    public class ConversationAddedEventArgs : EventArgs
    {
        private IConversation conversation;

        

        public ConversationAddedEventArgs (IConversation conversation)
        {
            this.conversation = conversation;
        }

        public IConversation Conversation {
            get { return conversation; }
        }
    }

    public class ConversationDeletedEventArgs : EventArgs
    {
        private IConversation conversation;

        

        public ConversationDeletedEventArgs (IConversation conversation)
        {
            this.conversation = conversation;
        }

        public IConversation Conversation {
            get { return conversation; }
        }
    }

    public class ConversationSynchronizationChangeEventArgs : EventArgs
    {
        private IConversation conversation;

        

        public ConversationSynchronizationChangeEventArgs (IConversation conversation)
        {
            this.conversation = conversation;
        }

        public IConversation Conversation {
            get { return conversation; }
        }
    }

    public class ConversationUpdatedEventArgs : EventArgs
    {
        private IConversation conversation;
        /// <summary>
        /// Pairing the conversation with its update reason lets one event type cover every kind of
        /// conversation update, with handlers branching on Reason.
        /// </summary>
        private IConversation.UpdateReason reason;

        

        public ConversationUpdatedEventArgs (IConversation conversation, IConversation.UpdateReason reason)
        {
            this.conversation = conversation;
            this.reason = reason;
        }

        public IConversation Conversation {
            get { return conversation; }
        }

        public IConversation.UpdateReason Reason {
            get { return reason; }
        }
    }

    public class ErrorEventArgs : EventArgs
    {
        private ErrorInfo errorInfo;

        

        public ErrorEventArgs (ErrorInfo errorInfo)
        {
            this.errorInfo = errorInfo;
        }

        public ErrorInfo ErrorInfo {
            get { return errorInfo; }
        }
    }

    /// <summary>
    /// Carries three values from the new-message callback, and the index is a long to match the
    /// 64-bit value that OnNewMessageNotification receives.
    /// </summary>
    public class NewMessageNotificationEventArgs : EventArgs
    {
        private string conversationSid;
        private string messageSid;
        private long messageIndex;

        

        public NewMessageNotificationEventArgs (string conversationSid, string messageSid, long messageIndex)
        {
            this.conversationSid = conversationSid;
            this.messageSid = messageSid;
            this.messageIndex = messageIndex;
        }

        public string ConversationSid {
            get { return conversationSid; }
        }

        public string MessageSid {
            get { return messageSid; }
        }

        public long MessageIndex {
            get { return messageIndex; }
        }
    }

    /// <summary>
    /// Has the same shape as ErrorEventArgs, but in this file only OnNotificationFailed builds it,
    /// which keeps notification failures apart from the errors sent to OnErrorHandler.
    /// </summary>
    public class NotificationFailedEventArgs : EventArgs
    {
        private ErrorInfo errorInfo;

        

        public NotificationFailedEventArgs (ErrorInfo errorInfo)
        {
            this.errorInfo = errorInfo;
        }

        public ErrorInfo ErrorInfo {
            get { return errorInfo; }
        }
    }

    public class RemovedFromConversationNotificationEventArgs : EventArgs
    {
        private string conversationSid;

        

        public RemovedFromConversationNotificationEventArgs (string conversationSid)
        {
            this.conversationSid = conversationSid;
        }

        public string ConversationSid {
            get { return conversationSid; }
        }
    }

    public class UserSubscribedEventArgs : EventArgs
    {
        private IUser user;

        

        public UserSubscribedEventArgs (IUser user)
        {
            this.user = user;
        }

        public IUser User {
            get { return user; }
        }
    }

    public class UserUnsubscribedEventArgs : EventArgs
    {
        private IUser user;

        

        public UserUnsubscribedEventArgs (IUser user)
        {
            this.user = user;
        }

        public IUser User {
            get { return user; }
        }
    }

    public class UserUpdatedEventArgs : EventArgs
    {
        private IUser user;
        /// <summary>
        /// Follows the same pattern as ConversationUpdatedEventArgs: the user and the update reason
        /// travel together in one argument object.
        /// </summary>
        private IUser.UpdateReason reason;

        

        public UserUpdatedEventArgs (IUser user, IUser.UpdateReason reason)
        {
            this.user = user;
            this.reason = reason;
        }

        public IUser User {
            get { return user; }
        }

        public IUser.UpdateReason Reason {
            get { return reason; }
        }
    }

    /// <summary>
    /// The registered Java class name must match the one passed to StartCreateInstance in the
    /// constructor. The runtime uses it to tie the Java peer class to this managed type so that
    /// Java callbacks reach the methods below.
    /// </summary>
    [global::Android.Runtime.Register ("mono/com/twilio/conversations/ConversationsClientListenerImplementor")]
	internal sealed class IConversationsClientListenerImplementor : global::Java.Lang.Object, global::Twilio.Conversations.IConversationsClientListener
	{
		/// <summary>
		/// Passed as the sender argument of every handler call, so subscribers see whatever object
		/// was given to the constructor rather than this listener.
		/// </summary>
		object sender;

		/// <summary>
		/// These are public delegate fields rather than events, so owners combine and remove
		/// handlers directly with += and -=. A null field means nothing is subscribed, and the
		/// matching callback then does nothing.
		/// </summary>
		public EventHandler<AddedToConversationNotificationEventArgs> OnAddedToConversationNotificationHandler;
		public EventHandler<ClientSynchronizationEventArgs> OnClientSynchronizationHandler;
		public EventHandler<ConnectionStateChangeEventArgs> OnConnectionStateChangeHandler;
		public EventHandler<ConversationAddedEventArgs> OnConversationAddedHandler;
		public EventHandler<ConversationDeletedEventArgs> OnConversationDeletedHandler;
		public EventHandler<ConversationSynchronizationChangeEventArgs> OnConversationSynchronizationChangeHandler;
		public EventHandler<ConversationUpdatedEventArgs> OnConversationUpdatedHandler;
		public EventHandler<ErrorEventArgs> OnErrorHandler;
		public EventHandler<NewMessageNotificationEventArgs> OnNewMessageNotificationHandler;
		public EventHandler<NotificationFailedEventArgs> OnNotificationFailedHandler;
		/// <summary>
		/// The three callbacks without a payload use the non-generic EventHandler and receive a
		/// new, empty EventArgs on each call.
		/// </summary>
		public EventHandler OnNotificationSubscribedHandler;
		public EventHandler<RemovedFromConversationNotificationEventArgs> OnRemovedFromConversationNotificationHandler;
		public EventHandler OnTokenAboutToExpireHandler;
		public EventHandler OnTokenExpiredHandler;
		public EventHandler<UserSubscribedEventArgs> OnUserSubscribedHandler;
		public EventHandler<UserUnsubscribedEventArgs> OnUserUnsubscribedHandler;
		public EventHandler<UserUpdatedEventArgs> OnUserUpdatedHandler;

		/// <summary>
		/// Creates the Java peer in two steps. StartCreateInstance allocates an instance of the
		/// registered class, and TransferLocalRef hands that local reference to the base so the
		/// base owns Handle. Only after that can FinishCreateInstance run the no-argument
		/// constructor against Handle. The sender is stored last because the Java constructor does
		/// not need it.
		/// </summary>
		public IConversationsClientListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/twilio/conversations/ConversationsClientListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
			this.sender = sender;
		}

		public void OnAddedToConversationNotification (string conversationSid)
		{
			// Copies the field into a local before testing it, so a handler removed on another
			// thread between the null check and the call cannot cause a NullReferenceException.
			// Delegates are immutable, so the snapshot stays valid. Every callback below follows
			// this pattern.
			var __h = OnAddedToConversationNotificationHandler;
			if (__h != null)
				__h (sender, new AddedToConversationNotificationEventArgs (conversationSid));
		}

		public void OnClientSynchronization (IConversationsClient.SynchronizationStatus status)
		{
			var __h = OnClientSynchronizationHandler;
			if (__h != null)
				__h (sender, new ClientSynchronizationEventArgs (status));
		}

		public void OnConnectionStateChange (IConversationsClient.ConnectionState state)
		{
			var __h = OnConnectionStateChangeHandler;
			if (__h != null)
				__h (sender, new ConnectionStateChangeEventArgs (state));
		}

		public void OnConversationAdded (IConversation conversation)
		{
			var __h = OnConversationAddedHandler;
			if (__h != null)
				__h (sender, new ConversationAddedEventArgs (conversation));
		}

		public void OnConversationDeleted (IConversation conversation)
		{
			var __h = OnConversationDeletedHandler;
			if (__h != null)
				__h (sender, new ConversationDeletedEventArgs (conversation));
		}

		public void OnConversationSynchronizationChange (IConversation conversation)
		{
			var __h = OnConversationSynchronizationChangeHandler;
			if (__h != null)
				__h (sender, new ConversationSynchronizationChangeEventArgs (conversation));
		}

		public void OnConversationUpdated (IConversation conversation, IConversation.UpdateReason reason)
		{
			var __h = OnConversationUpdatedHandler;
			if (__h != null)
				__h (sender, new ConversationUpdatedEventArgs (conversation, reason));
		}

		public void OnError (ErrorInfo errorInfo)
		{
			var __h = OnErrorHandler;
			if (__h != null)
				__h (sender, new ErrorEventArgs (errorInfo));
		}

		/// <summary>
		/// The argument order must match the NewMessageNotificationEventArgs constructor:
		/// conversation SID, message SID, then index. Swapping the two strings would still compile
		/// but would mislabel them.
		/// </summary>
		public void OnNewMessageNotification (string conversationSid, string messageSid, long messageIndex)
		{
			var __h = OnNewMessageNotificationHandler;
			if (__h != null)
				__h (sender, new NewMessageNotificationEventArgs (conversationSid, messageSid, messageIndex));
		}

		public void OnNotificationFailed (ErrorInfo errorInfo)
		{
			var __h = OnNotificationFailedHandler;
			if (__h != null)
				__h (sender, new NotificationFailedEventArgs (errorInfo));
		}

		public void OnNotificationSubscribed ()
		{
			var __h = OnNotificationSubscribedHandler;
			if (__h != null)
				__h (sender, new EventArgs ());
		}

		public void OnRemovedFromConversationNotification (string conversationSid)
		{
			var __h = OnRemovedFromConversationNotificationHandler;
			if (__h != null)
				__h (sender, new RemovedFromConversationNotificationEventArgs (conversationSid));
		}

		public void OnTokenAboutToExpire ()
		{
			var __h = OnTokenAboutToExpireHandler;
			if (__h != null)
				__h (sender, new EventArgs ());
		}

		public void OnTokenExpired ()
		{
			var __h = OnTokenExpiredHandler;
			if (__h != null)
				__h (sender, new EventArgs ());
		}

		public void OnUserSubscribed (IUser user)
		{
			var __h = OnUserSubscribedHandler;
			if (__h != null)
				__h (sender, new UserSubscribedEventArgs (user));
		}

		public void OnUserUnsubscribed (IUser user)
		{
			var __h = OnUserUnsubscribedHandler;
			if (__h != null)
				__h (sender, new UserUnsubscribedEventArgs (user));
		}

		public void OnUserUpdated (IUser user, IUser.UpdateReason reason)
		{
			var __h = OnUserUpdatedHandler;
			if (__h != null)
				__h (sender, new UserUpdatedEventArgs (user, reason));
		}

		/// <summary>
		/// Returns true only when all seventeen handler fields are null, and returns false as soon
		/// as any one handler is attached. It dereferences value without checking it, so callers
		/// must pass a non-null implementor.
		/// </summary>
		internal static bool __IsEmpty (IConversationsClientListenerImplementor value)
		{
			return value.OnAddedToConversationNotificationHandler == null && value.OnClientSynchronizationHandler == null && value.OnConnectionStateChangeHandler == null && value.OnConversationAddedHandler == null && value.OnConversationDeletedHandler == null && value.OnConversationSynchronizationChangeHandler == null && value.OnConversationUpdatedHandler == null && value.OnErrorHandler == null && value.OnNewMessageNotificationHandler == null && value.OnNotificationFailedHandler == null && value.OnNotificationSubscribedHandler == null && value.OnRemovedFromConversationNotificationHandler == null && value.OnTokenAboutToExpireHandler == null && value.OnTokenExpiredHandler == null && value.OnUserSubscribedHandler == null && value.OnUserUnsubscribedHandler == null && value.OnUserUpdatedHandler == null;
		}
	}
}
