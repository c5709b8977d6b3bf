using System;
using Android.Runtime;

namespace Twilio.Conversations
{
	/// <summary>
	/// <para>A cancellation token used for stopping long-running tasks.</para>
	/// <para>Also see [com.twilio.conversations.CancellationToken](https://twilio.github.io/twilio-conversations-android/com/twilio/conversations/CancellationToken.html)
	/// Docs: <a href="https://twilio.github.io/twilio-conversations-android/com/twilio/conversations/CancellationToken.html">[android-docs] com.twilio.conversations.CancellationToken</a></para>
	/// </summary>
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.twilio.conversations']/interface[@name='CancellationToken']"
	[Register ("com/twilio/conversations/CancellationToken", "", "Twilio.Conversations.ICancellationTokenInvoker")]
	public partial interface ICancellationToken : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// <para>Cancels the long-running task associated with this token. Also sets cancelled to true.</para>
		/// <format type="text/html"><a href="https://twilio.github.io/twilio-conversations-android/com/twilio/conversations/CancellationToken.html#cancel--">[Android Docs] public void cancel ()</a></format>
		/// </summary>
		[global::Android.Runtime.Register ("cancel", "()V", "GetCancelHandler:Twilio.Conversations.ICancellationTokenInvoker, Twilio.Conversations.Droid")]
		void Cancel ();

	}
}
