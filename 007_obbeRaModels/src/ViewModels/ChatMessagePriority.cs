/*
 * Chat message priority with two levels; Normal is zero and the default.
 */
using obbeRa.Models.Interfaces;

namespace obbeRa.Models.ViewModels
{
    public enum ChatMessagePriority
    {
        Normal,
        High
    }
}
