/*
 * Exception for meter failures that also carries a PromptForDisconnection flag, which defaults to
 * true except when built with an inner exception.
 */
using System;

namespace MeterService.Models.Exceptions
{
    public class MeterException : Exception
    {
        public bool PromptForDisconnection { get; private set; }

        public MeterException()
            : base()
        {
            PromptForDisconnection = true;
        }

        public MeterException(string message, bool promptUserForDisconnection = true)
            : base(message)
        {
            PromptForDisconnection = promptUserForDisconnection;
        }

        /// <summary>
        /// Leaves PromptForDisconnection at false, unlike the other two constructors, which default
        /// it to true.
        /// </summary>
        public MeterException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
