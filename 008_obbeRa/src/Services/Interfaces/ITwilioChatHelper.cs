/*
 * Declares a chat client's lifecycle and messaging: create and log out, hold an object-typed
 * device token, and send, mark read or list messages by channel id.
 */
using obbeRa.Models.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface ITwilioChatHelper
    {
        bool IsConnected { get; }
        Task CreateClient();
        void SetDeviceToken(object token);
        object GetDeviceToken();
        void SendMessage(string channelId, string message, string truckNumber, string tripCode);
        void MarkMessagesRead(string channelId);
        void Logout();
        List<ChatMessage> GetChannelMessages(string channelId);
    }
}
