/*
 * Flags for when a stick reading is taken; All (3) sets both the Before and After bits.
 */
using System;

namespace obbeRa.Models.DataModel
{
    [Flags]
    public enum StickReadingStates
    {
        Before = 1,
        After = 2,
        All = Before | After
    }
}
