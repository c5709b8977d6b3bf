/*
 * Receives the result of registering the FCM push token with the chat client and only logs success
 * or the error message.
 */
using System;
using Android.Util;
using Twilio.Conversations;

namespace ChatDemo.Droid.StatusListeners
{
    public class RegisterFCMTokenStatusListener : Java.Lang.Object, IStatusListener
    {
        public void OnError(ErrorInfo errorInfo)
        {
            Log.Error("GO_ROAM", "RegisterFCMTokenStatusListener: " + errorInfo.Message);
        }

        public void OnSuccess()
        {
            Log.Info("GO_ROAM", "RegisterFCMTokenStatusListener: Success");
        }
    }
}
