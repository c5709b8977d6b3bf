/*
 * Declares the Prism event types that view models and pages publish and subscribe to through the
 * event aggregator; each payload type fixes what subscribers receive. Order, stop, delivery, stick
 * reading, sync and trip events carry a model, a view model or no payload. One plain EventArgs
 * class wraps a selected StopViewModel.
 */
using System;
using System.Collections.Generic;
using Prism.Events;
using obbeRa.ViewModels;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;


namespace obbeRa.Events
{
    public class MockPrinterEvent: PubSubEvent<string>
    {}

    public class OrderOpenedEvent : PubSubEvent<Order>
    {}
    public class OrderClosedEvent : PubSubEvent<Order> { }

    public class ManualOrderEvent : PubSubEvent<StopViewModel>
    { }

    public class OrderDetailUpdatedEvent : PubSubEvent<OrderDetail>
    {}

    public class PumpFromDrumEvent : PubSubEvent<OrderDetailViewModel>
    { }

    public class ManualOrderItemEvent : PubSubEvent<OrderDetailViewModel>
    { }

    public class DropSaleEvent : PubSubEvent<OrderDetailViewModel>
    { }

    public class OrderDetailMobileFormsEvent : PubSubEvent<OrderDetailViewModel>
    { }

    public class StickReadingAddedEvent : PubSubEvent<StickReading>
    {}
    public class SplitDeliveryEvent : PubSubEvent<OrderDetail>
    {}
    public class SubstituteDeliveryEvent : PubSubEvent<OrderDetail>
    {}
    /// <summary>
    /// Carries a list of OrderDetail items in one publish, while SplitDeliveryEvent carries a
    /// single OrderDetail.
    /// </summary>
    public class AutoSplitDeliveryEvent : PubSubEvent<List<OrderDetail>>
    {}
    /// <summary>
    /// Subscribers receive the AssetFillingRecord and a Guid together, as Item1 and Item2 of the
    /// tuple.
    /// </summary>
    public class BatchNumberDeletedEvent : PubSubEvent<Tuple<AssetFillingRecord,Guid>>
    {}

    /// <summary>
    /// Events without a payload carry no data, so subscribers receive only the notification.
    /// </summary>
    public class StickReadingsChangedEvent : PubSubEvent { }

	public class StartButtonClickedEvent : PubSubEvent {}
	public class CompleteButtonClickedEvent : PubSubEvent {}
	public class PoiSearchRequestedEvent : PubSubEvent<StopViewModel> { }
	public class FormsGalleryRequestedEvent : PubSubEvent<StopViewModel> { }
	public class CompletedFormsRequestedEvent : PubSubEvent<StopViewModel> { }

	public class WetHosingOverrideEvent : PubSubEvent { }

	public class DriverOneTheWayRequestedEvent : PubSubEvent<StopViewModel>	{ }

	/// <summary>
	/// Standard EventArgs for a stop list selection; TripItemModel is set once in the constructor
	/// and has a private setter.
	/// </summary>
	public class StopListItemSelectedEventArgs : EventArgs
	{
		public StopListItemSelectedEventArgs(StopViewModel model)
		{
			TripItemModel = model;
		}

		public StopViewModel TripItemModel { get; private set; }
	}

	public class StopUpdatedEvent : PubSubEvent { }
	public class SyncCompleteEvent : PubSubEvent{}
	public class SyncStartedEvent : PubSubEvent{}
	public class TripItemSelectedEvent : PubSubEvent <TripItem>{}
	public class TripUpdatedEvent : PubSubEvent<TripUpdateSource> { }
	public class TripStartedEvent : PubSubEvent { }
	public class TripCompletedEvent : PubSubEvent { }

}
