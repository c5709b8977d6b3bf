/*
 * Declares Prism pub/sub event types and the argument classes some of them carry. Each event class
 * only fixes its payload type. Publishers and subscribers reach the shared instance through
 * Prism's IEventAggregator.GetEvent<T>(), so the type itself is the channel key. Events with no
 * type argument carry no payload and only signal that something happened. The argument classes
 * take every value in their constructor and expose get-only properties, so a payload cannot be
 * changed after it is published.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using Plugin.Geolocator.Abstractions;
using Prism.Events;

namespace obbeRa.Models.Events
{
    public class SettingChangedEvent : PubSubEvent<SettingChangedEventArgs> { }
    public class WorkItemStartedEvent : PubSubEvent<WorkItemStartedEventArgs> { }
    /// <summary>
    /// Carries the saved Activity, Load or Order.
    /// </summary>
    public class WorkItemSavedEvent : PubSubEvent<object> { }
    public class TripLifecycleEvent : PubSubEvent<TripLifecycleStep> { }
    public class ChatChannelJoinedEvent : PubSubEvent<string> { }
    public class MessagesReadEvent : PubSubEvent { }
    public class RouteCalculatedEvent : PubSubEvent { }
    public class SyncAuthenticationFailedEvent : PubSubEvent { }
    public class WiFiChangedEvent : PubSubEvent<string> { }
    public class WiFiNetworkScanCompleteEvent : PubSubEvent<List<string>> { }
    public class WifiSignalStrengthChangedEvent : PubSubEvent<WiFiSignalStrength> { }
    public class FocusChangedEvent : PubSubEvent<string> { }
    /// <summary>
    /// The payload pairs a Guid with a float quantity, and Item1 and Item2 carry no names, so
    /// publisher and subscriber must agree on their order.
    /// </summary>
    public class InventoryOperationCompletedEvent : PubSubEvent<Tuple<Guid, float>> { }
    public class InventoryUpdatedEvent : PubSubEvent<List<InvTxnDTO>> { }
    public class LanguageChangedEvent : PubSubEvent<CultureInfo> { }
    public class AllowLandscapeEvent : PubSubEvent<bool> { }
    /// <summary>
    /// Two location events with different payload types: Plugin.Geolocator's Position here, and
    /// Xamarin.Essentials.Location in the next one.
    /// </summary>
    public class LocationUpdateEvent : PubSubEvent<Position> { }
    public class LocationServiceLocationUpdateEvent : PubSubEvent<Xamarin.Essentials.Location> { }
    public class LocationServiceErrorEvent : PubSubEvent<Exception> { }

    public class SettingChangedEventArgs : EventArgs
    {
        public SettingChangedEventArgs(string settingKey, object newSettingValue)
        {
            SettingKey = settingKey;
            NewSettingValue = newSettingValue;
        }

        public string SettingKey { get; }
        public object NewSettingValue { get; }
    }

    public class WorkItemStartedEventArgs : EventArgs
    {
        public WorkItemStartedEventArgs(Guid refId, DateTime rtaUtc)
        {
            RefId = refId;
            RtaUtc = rtaUtc;
        }

        public Guid RefId { get; }
        public DateTime RtaUtc { get; }
    }

    public class LogLineEventArgs : EventArgs
    {
        public LogLineEventArgs(LogLine line)
        {
            Line = line;
        }

        public LogLine Line { get; }
    }
}
