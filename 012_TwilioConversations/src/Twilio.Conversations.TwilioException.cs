/*
 * A Java RuntimeException that carries an ErrorInfo and uses its Message as the exception message.
 */
#pragma warning disable 1591

namespace Twilio.Conversations {
	public class TwilioException : global::Java.Lang.RuntimeException {
		public global::Twilio.Conversations.ErrorInfo ErrorInfo {
			get ;
		}

		public TwilioException (global::Twilio.Conversations.ErrorInfo errorInfo)
		: base (errorInfo.Message)
		{
			ErrorInfo = errorInfo;
		}
	}
}
