/*
 * Declares one parameterless call that plays the notification sound.
 */
namespace obbeRa.Services.Interfaces
{
    public interface INotificationSoundPlayer
    {
        void PlayNotificationSound();
    }
}
