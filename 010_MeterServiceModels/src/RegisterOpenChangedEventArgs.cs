/*
 * EventArgs reporting whether a register is open, its name as text and a double value, all set by
 * the constructor; only subclasses can reassign them.
 */
using System;

namespace MeterService.Models
{
    public class RegisterOpenChangedEventArgs : EventArgs
    {
        public RegisterOpenChangedEventArgs(bool isOpen, string register, double registerValue)
        {
            IsOpen = isOpen;

            Register = register;
            RegisterValue = registerValue;
        }

        public bool IsOpen { get; protected set; }

        public string Register { get; protected set; }
        public double RegisterValue { get; protected set; }
    }
}
