/*
 * Wraps one order from a search result as a map pin item, copying the order's fields once when it
 * is constructed. Tapping the pin publishes this object through the event aggregator as a
 * MapPinClickedEvent, and a separate command shows the order's instructions in an alert. Title is
 * another name for OrderNumber, so setting either one changes both.
 */
using System;
using System.Windows.Input;
using obbeRa.Events;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.ViewModels
{
    public partial class OrderSearchResultViewModel : ILocationViewModel
    {
        private IUserPrompts userPrompts;
        private readonly IEventAggregator eventAggregator;

        public OrderSearchResultViewModel(IEventAggregator eventAggregator, IUserPrompts userPrompts, OrderDTO order)
        {
            this.userPrompts = userPrompts;
            this.eventAggregator = eventAggregator;
            OrderRefId = order.OrderRefId;
            Name = order.Name;
            AccountNumber = order.AccountNumber;
            OrderNumber = order.OrderNo;
            Address = order.Address;
            City = order.City;
            State = order.State;
            Zip = order.Zip;
            Instructions = order.Instructions;
            // When GeoLocation is null, latitude and longitude both fall back to 0, so the pin is
            // placed at (0, 0) instead of throwing.
            Location = new Position(order.GeoLocation?.Latitude ?? 0, order.GeoLocation?.Longitude ?? 0);
            // The command argument is ignored, and subscribers receive this view model itself.
            Command = new Command(arg =>
            {
                this.eventAggregator.GetEvent<MapPinClickedEvent>().Publish(this);
            });
            InstructionsCommand = new DelegateCommand(async () =>
            {
                await this.userPrompts.AlertAsync(Instructions, "Special Instructions");
            });
        }

        public Guid OrderRefId { get; set; }
        public string OrderNumber { get; set; }
        public string Name { get; set; }
        public string AccountNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Instructions { get; set; }
        public ICommand Command { get; private set; }
        public ICommand InstructionsCommand { get; private set; }
        /// <summary>
        /// Zip is left out; for example, Name "Ann", Address "1 Elm", City "Reno" and State "NV"
        /// give "Ann\n1 Elm, Reno, NV".
        /// </summary>
        public string Description => Name + "\n" + Address + ", " + City + ", " + State;
        public Position Location { get; private set; }
        public PinType PinType => PinType.SearchResult;
        /// <summary>
        /// Every search result pin gets the default status color, whatever the order holds.
        /// </summary>
        public Color PinColor => Color.FromHex(AppConstants.STATUS_COLOR_DEFAULT);
        public string Title { get => OrderNumber; set => OrderNumber = value; }
    }
}
