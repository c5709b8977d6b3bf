using Prism.Events;
using System;

namespace MeterService.Models.Events
{
    /// <summary>
    /// First Param is Register Number, 2nd is Qty of product sold.
    /// </summary>
    public class NegativeMeterEvent : PubSubEvent<Tuple<byte,decimal>>
    {
    }
}  
