/*
 * Immutable payload classes for conversation listener callbacks. Each class takes its values in
 * the constructor, keeps them in readonly fields and exposes them through get-only properties.
 * Message and participant events carry the affected object. Update events add a reason value,
 * synchronization carries the conversation, and typing events carry both the conversation and the
 * participant. No constructor checks its arguments, so a null passed in comes back unchanged from
 * the property.
 */
using System;

namespace Twilio.Conversations
{
    /// <summary>
    /// The message reference is stored as passed, so the property returns the same object the
    /// caller supplied.
    /// </summary>
    public class MessageAddedEventArgs : EventArgs
    {
        readonly IMessage message;

        public MessageAddedEventArgs(IMessage message)
        {
            this.message = message;
        }

        public IMessage Message => message;
    }

    public class MessageDeletedEventArgs : EventArgs
    {
        readonly IMessage message;

        public MessageDeletedEventArgs(IMessage message)
        {
            this.message = message;
        }

        public IMessage Message => message;
    }

    /// <summary>
    /// Pairs the message with an IMessage.UpdateReason, so a handler receives both values from a
    /// single argument.
    /// </summary>
    public class MessageUpdatedEventArgs : EventArgs
    {
        readonly IMessage message;
        readonly IMessage.UpdateReason reason;

        public MessageUpdatedEventArgs(IMessage message, IMessage.UpdateReason reason)
        {
            this.message = message;
            this.reason = reason;
        }

        public IMessage Message => message;

        public IMessage.UpdateReason Reason => reason;
    }

    public class ParticipantAddedEventArgs : EventArgs
    {
        readonly IParticipant participant;

        public ParticipantAddedEventArgs(IParticipant participant)
        {
            this.participant = participant;
        }

        public IParticipant Participant => participant;
    }

    public class ParticipantDeletedEventArgs : EventArgs
    {
        readonly IParticipant participant;

        public ParticipantDeletedEventArgs(IParticipant participant)
        {
            this.participant = participant;
        }

        public IParticipant Participant => participant;
    }

    /// <summary>
    /// The participant form of MessageUpdatedEventArgs, using IParticipant.UpdateReason rather than
    /// the message reason type.
    /// </summary>
    public class ParticipantUpdatedEventArgs : EventArgs
    {
        readonly IParticipant participant;
        readonly IParticipant.UpdateReason reason;

        public ParticipantUpdatedEventArgs(IParticipant participant, IParticipant.UpdateReason reason)
        {
            this.participant = participant;
            this.reason = reason;
        }

        public IParticipant Participant => participant;

        public IParticipant.UpdateReason Reason => reason;
    }

    /// <summary>
    /// Holds only the conversation, so any further state a handler needs must be read from that
    /// object.
    /// </summary>
    public class SynchronizationChangedEventArgs : EventArgs
    {
        readonly IConversation conversation;

        public SynchronizationChangedEventArgs(IConversation conversation)
        {
            this.conversation = conversation;
        }

        public IConversation Conversation => conversation;
    }

    /// <summary>
    /// Has the same two properties as TypingStartedEventArgs, but the classes share no base beyond
    /// EventArgs, so code that handles both must take EventArgs or be written twice.
    /// </summary>
    public class TypingEndedEventArgs : EventArgs
    {
        readonly IConversation conversation;
        readonly IParticipant participant;

        public TypingEndedEventArgs(IConversation conversation, IParticipant participant)
        {
            this.conversation = conversation;
            this.participant = participant;
        }

        public IConversation Conversation => conversation;

        public IParticipant Participant => participant;
    }

    public class TypingStartedEventArgs : EventArgs
    {
        readonly IConversation conversation;
        readonly IParticipant participant;

        public TypingStartedEventArgs(IConversation conversation, IParticipant participant)
        {
            this.conversation = conversation;
            this.participant = participant;
        }

        public IConversation Conversation => conversation;

        public IParticipant Participant => participant;
    }
}
