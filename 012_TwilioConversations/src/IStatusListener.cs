/*
 * Declares the managed shape of the Java StatusListener callback, which reports either success or
 * an ErrorInfo. OnError has a body that forwards to the Java object's onError through the shared
 * peer members, so a type that does not implement it still reaches Java. OnSuccess has no body,
 * and its registration names the invoker type for its handler. The static handler and n_ method
 * let Java call OnError on a managed implementation.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Twilio.Conversations
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='StatusListener']"
	[Register ("com/twilio/conversations/StatusListener", "", "Twilio.Conversations.IStatusListenerInvoker")]
	public partial interface IStatusListener : IJavaObject, IJavaPeerable
	{
		/// <summary>
		/// Peer metadata for the Java interface; OnError's body uses it to locate and call onError.
		/// </summary>
		private static readonly JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/StatusListener", typeof (IStatusListener), true);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='StatusListener']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.ErrorInfo']]"
		[global::Android.Runtime.Register ("onError", "(Lcom/twilio/conversations/ErrorInfo;)V", "GetOnError_Lcom_twilio_conversations_ErrorInfo_Handler:Twilio.Conversations.IStatusListener, Twilio.Conversations.Droid")]
		unsafe void OnError (global::Twilio.Conversations.ErrorInfo? errorInfo)
		{
			// Lookup key that joins the Java method name and its JNI signature; the peer members
			// resolve it to the method to invoke.
			const string __id = "onError.(Lcom/twilio/conversations/ErrorInfo;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null errorInfo is sent as a zero handle, which Java receives as null.
				__args [0] = new JniArgumentValue ((errorInfo == null) ? IntPtr.Zero : ((global::Java.Lang.Object) errorInfo).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps errorInfo reachable until the Java call returns, so its handle cannot be
				// collected and released while Java is still using it.
				global::System.GC.KeepAlive (errorInfo);
			}
		}

		private static Delegate? cb_onError_Lcom_twilio_conversations_ErrorInfo_;
		private static Delegate GetOnError_Lcom_twilio_conversations_ErrorInfo_Handler ()
		{
			if (cb_onError_Lcom_twilio_conversations_ErrorInfo_ == null)
				cb_onError_Lcom_twilio_conversations_ErrorInfo_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnError_Lcom_twilio_conversations_ErrorInfo_);
			return cb_onError_Lcom_twilio_conversations_ErrorInfo_;
		}

		/// <summary>
		/// Java-to-managed entry: maps this and errorInfo to managed peers without taking
		/// ownership, then dispatches to OnError.
		/// </summary>
		private static void n_OnError_Lcom_twilio_conversations_ErrorInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_errorInfo)
		{
			global::Twilio.Conversations.IStatusListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.IStatusListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Twilio.Conversations.ErrorInfo? errorInfo = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorInfo> (native_errorInfo, JniHandleOwnership.DoNotTransfer);
			__this.OnError (errorInfo);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='StatusListener']/method[@name='onSuccess' and count(parameter)=0]"
		[global::Android.Runtime.Register ("onSuccess", "()V", "GetOnSuccessHandler:Twilio.Conversations.IStatusListenerInvoker, Twilio.Conversations.Droid")]
		void OnSuccess ();

	}
}
