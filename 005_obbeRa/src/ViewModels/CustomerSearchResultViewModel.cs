/*
 * Wraps one customer record as an item that can appear in a result list and as a search-result pin
 * on a map. All values are copied from the DTO once, in the constructor. Tapping the item runs its
 * command, which publishes the item itself on the shared map-pin-clicked event. Whatever
 * subscribes to that event decides what to do with it.
 */
using System;
using System.Windows.Input;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.ViewModels
{
    public class CustomerSearchResultViewModel : ILocationViewModel
    {
        private readonly IEventAggregator eventAggregator;

        public CustomerSearchResultViewModel(IEventAggregator eventAggregator, CustomerDTO customer)
        {
            this.eventAggregator = eventAggregator;

            CustomerRefId = customer.CustomerRefId;
            Title = customer.Name;
            AccountNumber = customer.AccountNumber;
            Address = customer.Address;
            City = customer.City;
            State = customer.State;
            Zip = customer.Zip;
            // A customer without a GeoLocation is placed at latitude 0, longitude 0 instead of
            // failing.
            Location = new Position(customer.GeoLocation?.Latitude ?? 0, customer.GeoLocation?.Longitude ?? 0);
            IsLocal = customer.IsLocal;
            CreditHold = customer.CreditHold;
            // The command ignores its argument and always publishes this instance, so subscribers
            // can test its type.
            Command = new Command((arg) =>
            {
                this.eventAggregator.GetEvent<Events.MapPinClickedEvent>().Publish(this);
            });
        }

        public Guid CustomerRefId { get; set; }
        public string Name { get; set; }
        public string AccountNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public bool IsLocal { get; set; }
        public bool CreditHold { get; set; }
        public ICommand Command { get; private set; }

        /// <summary>
        /// For example, Address "12 Main St", City "Springfield", State "IL" and Zip "62701" give
        /// "12 Main St, Springfield, IL  62701", with two spaces before the zip.
        /// </summary>
        public string Description => $"{Address}, {City}, {State}  {Zip}";

        public Position Location { get; private set; }

        public PinType PinType => PinType.SearchResult;

        public Color PinColor => Color.FromHex(AppConstants.STATUS_COLOR_DEFAULT);

        /// <summary>
        /// Title and Name share one value, so setting either one changes both.
        /// </summary>
        public string Title
        {
            get => Name;
            set => Name = value;
        }
    }
}
