/*
 * EventArgs carrying a MeterStates value set at construction; the protected setter lets only
 * subclasses change it.
 */
using System;

namespace MeterService.Models
{
    public class MeterStateChangedEventArgs : EventArgs
    {
        public MeterStateChangedEventArgs(MeterStates meterState)
        {
            MeterState = meterState;
        }

        public MeterStates MeterState { get; protected set; }
    }
}
