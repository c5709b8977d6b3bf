/*
 * Exposes a Java media object to C# so its category, content type, filename, sid and size can be
 * read through registered Java getters. It also turns the callback-based temporary URL request
 * into a Task: a listener collects the result, and the request's cancellation token is linked to a
 * .NET token until the await ends.
 */
using System;
using Android.Runtime;
using Object = Java.Lang.Object;

namespace Twilio.Conversations
{
	/// <summary>
	/// The third argument names the invoker class the binding uses to call into Java for this
	/// interface.
	/// </summary>
	[Register("com/twilio/conversations/Media", "", "Twilio.Conversations.IMediaInvoker")]
	public interface IMedia : IJavaObject, IDisposable, Java.Interop.IJavaPeerable
	{
		MediaCategory Category
		{
			[Register("getCategory", "()Lcom/twilio/conversations/MediaCategory;", "GetGetCategoryHandler:Twilio.Conversations.IMediaInvoker, Twilio.Conversations.Droid")]
			get;
		}

		string ContentType
		{
			[Register("getContentType", "()Ljava/lang/String;", "GetGetContentTypeHandler:Twilio.Conversations.IMediaInvoker, Twilio.Conversations.Droid")]
			get;
		}

		string Filename
		{
			[Register("getFilename", "()Ljava/lang/String;", "GetGetFilenameHandler:Twilio.Conversations.IMediaInvoker, Twilio.Conversations.Droid")]
			get;
		}

		string Sid
		{
			[Register("getSid", "()Ljava/lang/String;", "GetGetSidHandler:Twilio.Conversations.IMediaInvoker, Twilio.Conversations.Droid")]
			get;
		}

		long Size
		{
			[Register("getSize", "()J", "GetGetSizeHandler:Twilio.Conversations.IMediaInvoker, Twilio.Conversations.Droid")]
			get;
		}

		[Register("getTemporaryContentUrl", "(Lcom/twilio/conversations/CallbackListener;)Lcom/twilio/conversations/CancellationToken;", "GetGetTemporaryContentUrl_Lcom_twilio_conversations_CallbackListener_Handler:Twilio.Conversations.IMediaInvoker, Twilio.Conversations.Droid")]
		ICancellationToken GetTemporaryContentUrl(ICallbackListener listener);

		public async System.Threading.Tasks.Task<string> GetTemporaryContentUrlAsync(System.Threading.CancellationToken cancellationToken = default)
		{
			var listener = new AsyncCallbackListener<Java.Lang.String>();
			// The request starts here, and the Java token it returns is paired with the caller's
			// token.
			var registration = Utils.CancelWith(GetTemporaryContentUrl(listener), cancellationToken);
			try
			{
				// The null-conditional keeps a null Java string as null instead of throwing.
				return (await listener.GetResultAsync())?.ToString();
			}
			finally
			{
				// This runs in finally, so the pairing is released whether the await completes,
				// faults or is cancelled.
				registration.Dispose();
			}
		}
	}
}
