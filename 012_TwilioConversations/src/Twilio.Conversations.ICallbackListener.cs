/*
 * Binds a generic Java callback interface with a success callback and an error callback. Java
 * reaches onError through a lazily created native delegate, which finds the managed implementer
 * and an ErrorInfo wrapper for the raw references and then calls OnError. OnError also has a
 * default body that calls the Java onError method on this object's instance. OnSuccess has no body
 * here; its registration names a handler on ICallbackListenerInvoker.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Twilio.Conversations
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='CallbackListener']"
	[Register ("com/twilio/conversations/CallbackListener", "", "Twilio.Conversations.ICallbackListenerInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public partial interface ICallbackListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		// Member table for the Java interface. isInterface makes lookups treat it as an interface
		// type.
		private static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/twilio/conversations/CallbackListener", typeof (ICallbackListener), isInterface: true);
		// Cached onError delegate, null until first requested.
		private static global::System.Delegate? cb_onError_Lcom_twilio_conversations_ErrorInfo_;
#pragma warning disable 0169
		private static global::System.Delegate GetOnError_Lcom_twilio_conversations_ErrorInfo_Handler ()
		{
			// Created once and then reused. The cast to _JniMarshal_PPL_V fixes the native shape:
			// the JNIEnv pointer, the this reference, one object argument and a void result.
			if (cb_onError_Lcom_twilio_conversations_ErrorInfo_ == null)
				cb_onError_Lcom_twilio_conversations_ErrorInfo_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnError_Lcom_twilio_conversations_ErrorInfo_);
			return cb_onError_Lcom_twilio_conversations_ErrorInfo_;
		}

		private static void n_OnError_Lcom_twilio_conversations_ErrorInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_errorInfo)
		{
			// DoNotTransfer is used because both references belong to the JNI caller. Taking
			// ownership would free references the caller still holds.
			global::Twilio.Conversations.ICallbackListener __this = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ICallbackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Twilio.Conversations.ErrorInfo? errorInfo = global::Java.Lang.Object.GetObject<global::Twilio.Conversations.ErrorInfo> (native_errorInfo, JniHandleOwnership.DoNotTransfer)!;
			// Calls the managed OnError, which is either the implementer's own or the default body
			// below.
			__this.OnError (errorInfo);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='CallbackListener']/method[@name='onSuccess' and count(parameter)=1 and parameter[1][@type='T']]"
		[global::Android.Runtime.Register ("onSuccess", "(Ljava/lang/Object;)V", "GetOnSuccess_Ljava_lang_Object_Handler:Twilio.Conversations.ICallbackListenerInvoker, Twilio.Conversations.Droid")]
		void OnSuccess (global::Java.Lang.Object? result);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='CallbackListener']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='com.twilio.conversations.ErrorInfo']]"
		[global::Android.Runtime.Register ("onError", "(Lcom/twilio/conversations/ErrorInfo;)V", "GetOnError_Lcom_twilio_conversations_ErrorInfo_Handler:Twilio.Conversations.ICallbackListener, Twilio.Conversations.Droid")]
		unsafe void OnError (global::Twilio.Conversations.ErrorInfo? errorInfo)
		{
			const string __id = "onError.(Lcom/twilio/conversations/ErrorInfo;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null errorInfo is passed as a null Java reference.
				__args [0] = new JniArgumentValue ((errorInfo == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) errorInfo).Handle);
				// Virtual dispatch, so the Java object's own onError runs.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps errorInfo reachable until the call has used its handle.
				global::System.GC.KeepAlive (errorInfo);
			}
		}

	}
}
