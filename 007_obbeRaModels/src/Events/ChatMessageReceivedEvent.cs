/*
 * A Prism event whose payload is a received ChatMessage view model.
 */
using obbeRa.Models.ViewModels;
using Prism.Events;

namespace obbeRa.Models.Events
{
    public class ChatMessageReceivedEvent : PubSubEvent<ChatMessage> { }
}
