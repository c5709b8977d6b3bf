using System;

using Android.Runtime;

namespace Twilio.Conversations
{
    /// <summary>
    /// <para>An interface for receiving events while Message.MessageOptions media is being uploaded.</para>
    /// <para>See documentation for methods originating from twilio-conversations-android SDK <a href="https://twilio.github.io/twilio-conversations-android/com/twilio/conversations/MediaUploadListener.html">[android-docs] here.</a></para>
    /// </summary>
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='MediaUploadListener']"
    [Register ("com/twilio/conversations/MediaUploadListener", "", "Twilio.Conversations.IMediaUploadListenerInvoker")]
    public partial interface IMediaUploadListener : global::Android.Runtime.IJavaObject, System.IDisposable, global::Java.Interop.IJavaPeerable {
        /// <summary>
        /// <para>Invoked when media upload to the Twilio servers has been completed successfully.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>

        [global::Android.Runtime.Register ("onCompleted", "(Ljava/lang/String;)V", "GetOnCompleted_Ljava_lang_String_Handler:Twilio.Conversations.IMediaUploadListenerInvoker, Twilio.Conversations.Droid")]
        void OnCompleted (string mediaSid);

        /// <summary>
        /// <para>Invoked when media upload to the Twilio servers has failed.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>

        [global::Android.Runtime.Register ("onFailed", "(Lcom/twilio/conversations/ErrorInfo;)V", "GetOnFailed_Lcom_twilio_conversations_ErrorInfo_Handler:Twilio.Conversations.IMediaUploadListenerInvoker, Twilio.Conversations.Droid")]
        void OnFailed (ErrorInfo errorInfo);

        /// <summary>
        /// <para>Invoked when media upload to the Twilio servers has started.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>

        [global::Android.Runtime.Register ("onStarted", "()V", "GetOnStartedHandler:Twilio.Conversations.IMediaUploadListenerInvoker, Twilio.Conversations.Droid")]
        void OnStarted ();

        /// <summary>
        /// <para>Invoked as media upload to the Twilio servers progresses, with the number of bytes sent.</para>
        /// <para>
        /// This callback may be called on a thread other than the thread where the SDK objects are created.
        /// </para>
        /// </summary>
        [global::Android.Runtime.Register ("onProgress", "(J)V", "GetOnProgress_JHandler:Twilio.Conversations.IMediaUploadListenerInvoker, Twilio.Conversations.Droid")]
        void OnProgress (long bytesSent);
    }
}
