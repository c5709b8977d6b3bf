/*
 * Adapts Java StatusListener callbacks to .NET event handlers. Each instance creates its own Java
 * peer object, and when that peer's onError or onSuccess is called, the matching stored handler is
 * raised with the sender given at construction.
 */
using Android.Runtime;
using System;
using Object = Java.Lang.Object;

namespace Twilio.Conversations
{
    public class StatusListenerErrorEventArgs : EventArgs
    {
        ErrorInfo errorInfo;
        public StatusListenerErrorEventArgs (ErrorInfo errorInfo)
        {
            this.errorInfo = errorInfo;
        }

        public ErrorInfo ErrorInfo { get { return errorInfo; } }
    }

    // Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='StatusListener']"
    [global::Android.Runtime.Register ("mono/com/twilio/conversations/StatusListenerImplementor")]
    internal sealed partial class IStatusListenerImplementor : global::Java.Lang.Object, global::Twilio.Conversations.IStatusListener {
		object sender;

		/// <summary>
		/// Creation takes two steps: StartCreateInstance makes the Java object through its
		/// no-argument constructor, and FinishCreateInstance completes it once the managed base
		/// holds the handle.
		/// </summary>
		public IStatusListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/twilio/conversations/StatusListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		#pragma warning disable 0649
		public EventHandler<StatusListenerErrorEventArgs> OnErrorHandler;
		public EventHandler OnSuccessHandler;
		#pragma warning restore 0649

		public void OnError (global::Twilio.Conversations.ErrorInfo? errorInfo)
		{
			// Copying the handler into a local first means a handler cleared between the null
			// check and the call cannot lead to a null invocation.
			var __h = OnErrorHandler;
			if (__h != null)
				__h (sender, new StatusListenerErrorEventArgs (errorInfo));
		}

		public void OnSuccess ()
		{
			var __h = OnSuccessHandler;
			if (__h != null)
				__h (sender, new EventArgs ());
		}

		/// <summary>
		/// True when no handler is attached, which lets a caller tell that the listener would do
		/// nothing.
		/// </summary>
		internal static bool __IsEmpty (IStatusListenerImplementor value)
		{
			return value.OnErrorHandler == null && value.OnSuccessHandler == null;
		}
	}
}
