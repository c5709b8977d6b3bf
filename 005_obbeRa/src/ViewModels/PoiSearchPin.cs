/*
 * Holds the bindable data for one point of interest shown as a map pin: its text, postal address,
 * distance, position, pin type and color. Every setter goes through Prism's SetProperty, so bound
 * views are notified only when a value actually changes. The constructor keeps the injected event
 * aggregator and builds the pin's Command, which is the only behavior here. Tapping a
 * search-result pin publishes that pin on MapPinClickedEvent, while a pin of any other type does
 * nothing.
 */
using System.Windows.Input;
using obbeRa.Events;
using obbeRa.Models.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.ViewModels
{
    public partial class PoiSearchPin : Prism.Mvvm.BindableBase, ILocationViewModel
    {
        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _description;
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
        
        private string _address;
        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }
        
        private string _city;
        public string City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }
        
        private string _state;
        public string State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }
        
        private string _zip;
        public string Zip
        {
            get => _zip;
            set => SetProperty(ref _zip, value);
        }
        
        private double _distance;
        public double Distance
        {
            get => _distance;
            set => SetProperty(ref _distance, value);
        }

        private Position _location;
        public Position Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        /// <summary>
        /// Decides whether Command publishes anything; the check runs inside the command body, so
        /// changing the type after construction takes effect on the next execution.
        /// </summary>
        private PinType _pinType;
        public PinType PinType
        {
            get => _pinType;
            set => SetProperty(ref _pinType, value);
        }

        private Color _pinColor;
        public Color PinColor {
            get => _pinColor;
            set => SetProperty(ref _pinColor, value);
        }
        
        /// <summary>
        /// Private setter: assigned once in the constructor, so the command instance bound to the
        /// pin stays the same for the pin's lifetime.
        /// </summary>
        public ICommand Command { get; private set; }
        
        private readonly IEventAggregator eventAggregator;
        
        public PoiSearchPin(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;

            Command = new DelegateCommand(() =>
            {
                if (PinType == PinType.SearchResult)
                {
                    // Subscribers receive this very instance, so they see its Title, Location and
                    // other values as they are at the time of the tap.
                    this.eventAggregator.GetEvent<MapPinClickedEvent>().Publish(this);
                }
            });
        }
    }
}
