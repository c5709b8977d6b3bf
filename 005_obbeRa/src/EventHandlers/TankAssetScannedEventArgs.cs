/*
 * Event data type with no members; raising the event is the whole signal.
 */
using System;

namespace obbeRa.EventHandlers
{
    public class TankAssetScannedEventArgs : EventArgs
    {
    }
}
