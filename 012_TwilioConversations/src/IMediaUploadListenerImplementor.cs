/*
 * Bridges media upload callbacks from a Java listener object to .NET event handlers. Construction
 * creates the Java peer and records a sender. Each callback builds an EventArgs from its arguments
 * and invokes the matching delegate with that sender, skipping null delegates. __IsEmpty reports
 * whether every handler is unset.
 */
using System;
using Android.Runtime;

namespace Twilio.Conversations {
    [Register("mono/com/twilio/conversations/MediaUploadListenerImplementor")]
    internal sealed class IMediaUploadListenerImplementor : Java.Lang.Object, IMediaUploadListener
    {
        /// <summary>
        /// Passed as the sender of every raised event, in place of this listener.
        /// </summary>
        private object sender;

        public EventHandler<CompletedEventArgs> OnCompletedHandler;
        public EventHandler<FailedEventArgs> OnFailedHandler;
        public EventHandler<ProgressEventArgs> OnProgressHandler;
        public EventHandler OnStartedHandler;


        /// <summary>
        /// The base call allocates the Java instance for the registered class with the no-argument
        /// constructor signature and takes ownership of its local reference. FinishCreateInstance
        /// then runs that constructor.
        /// </summary>
        public IMediaUploadListenerImplementor(object sender)
            : base (
                JNIEnv.StartCreateInstance("mono/com/twilio/conversations/MediaUploadListenerImplementor", "()V", Array.Empty<JValue>()),
                JniHandleOwnership.TransferLocalRef)
        {
            JNIEnv.FinishCreateInstance(this.Handle, "()V", Array.Empty<JValue>());
            this.sender = sender;
        }

        public void OnCompleted(string mediaSid)
        {
            OnCompletedHandler?.Invoke(this.sender, new CompletedEventArgs(mediaSid));
        }

        public void OnFailed(ErrorInfo errorInfo)
        {
            OnFailedHandler?.Invoke(this.sender, new FailedEventArgs(errorInfo));
        }

        public void OnProgress(long bytesSent)
        {
            OnProgressHandler?.Invoke(this.sender, new ProgressEventArgs(bytesSent));
        }

        public void OnStarted()
        {
            OnStartedHandler?.Invoke(this.sender, new EventArgs());
        }

        internal static bool __IsEmpty(IMediaUploadListenerImplementor value)
        {
            return value.OnCompletedHandler == null
                && value.OnFailedHandler == null
                && value.OnProgressHandler == null
                && value.OnStartedHandler == null;
        }
    }
}
