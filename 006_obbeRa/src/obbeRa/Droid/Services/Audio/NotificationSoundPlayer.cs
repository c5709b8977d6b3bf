/*
 * Plays the device's default notification sound once, using the current activity as the context.
 */
using Android.Media;
using obbeRa.Services.Interfaces;
using Plugin.CurrentActivity;

namespace obbeRa.Droid.Services.Audio
{
    public class NotificationSoundPlayer : INotificationSoundPlayer
    {
        public NotificationSoundPlayer()
        {
        }

        public void PlayNotificationSound()
        {
            // Any failure here, such as a missing default sound or a null ringtone, is swallowed,
            // so callers never see an exception.
            try
            {
                var defaultRingtoneUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                var ringtone = RingtoneManager.GetRingtone(CrossCurrentActivity.Current.Activity, defaultRingtoneUri);
                ringtone.Play();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
