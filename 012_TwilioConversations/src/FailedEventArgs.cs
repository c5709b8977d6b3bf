/*
 * Event data that wraps one ErrorInfo, set at construction and exposed read-only.
 */
using System;

namespace Twilio.Conversations 
{ 
    public class FailedEventArgs : EventArgs
    {
        private ErrorInfo errorInfo;

        public FailedEventArgs(ErrorInfo errorInfo) {
            this.errorInfo = errorInfo;
        }

        public ErrorInfo ErrorInfo => this.errorInfo;
    }
}
