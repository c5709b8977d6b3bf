/*
 * Meter exception subtype for connection failures; each constructor forwards to the matching
 * MeterException constructor, so the disconnection-prompt flag follows the same defaults.
 */
using System;

namespace MeterService.Models.Exceptions
{
    public class MeterConnectionException : MeterException
    {
        public MeterConnectionException()
            : base()
        {

        }

        public MeterConnectionException(string message, bool promptUserForDisconnection = true)
            : base(message, promptUserForDisconnection)
        {

        }

        public MeterConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
