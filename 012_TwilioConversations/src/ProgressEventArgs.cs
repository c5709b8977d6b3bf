/*
 * Event data holding a bytesSent count, set at construction and exposed read-only.
 */
using System;

namespace Twilio.Conversations
{
    public class ProgressEventArgs : EventArgs
    {
        private long bytesSent;

        public ProgressEventArgs(long bytesSent)
        {
            this.bytesSent = bytesSent;
        }

        public long BytesSent => this.bytesSent;
    }
}
