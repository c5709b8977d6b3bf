/*
 * Defines a Prism pub-sub event whose payload is a BarcodeEventArgs.
 */
using Prism.Events;
using Prism.Mvvm;

namespace BarcodeScanning.Components
{
    public class BarcodeEvent : PubSubEvent<BarcodeEventArgs>
    {
        public BarcodeEvent()
        {
        }
    }
}
