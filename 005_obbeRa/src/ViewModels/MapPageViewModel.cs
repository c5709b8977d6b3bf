/*
 * Holds map-pin view-models that turn an order, a load, an activity or the device's own position
 * into the title, description, coordinates, pin type and color that ILocationViewModel exposes.
 * Each constructor that takes an entity also takes an optional Position, and a passed position
 * replaces the coordinates stored on the entity. A missing stored coordinate becomes 0. Null
 * descriptions become empty strings. None of these pins supplies a command.
 */
using System.Collections.Generic;

using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;

using Prism.Commands;
using Prism.Navigation;

using Syncfusion.ListView.XForms;


using Geo = Xamarin.Essentials.Geolocation;
using static obbeRa.AppConstants;
using static obbeRa.Models.DataModel.Order;
using System.ComponentModel;
using Xamarin.Forms.Maps;
using System.Windows.Input;
using Xamarin.Forms;

namespace obbeRa.ViewModels
{
    /// <summary>
    /// Order map view-model.
    /// </summary>
    public class OrderMapViewModel : ILocationViewModel
    {
        /// <summary>
        /// Leaves every property at its default: a null Title and Description, and a default
        /// Position.
        /// </summary>
        public OrderMapViewModel()
        {

        }
        public OrderMapViewModel(Order order, Position? position = default)
        {
            Title = order.CustName;
            // The empty-string fallback means this constructor never leaves Description null.
            Description = order.CustAccountNo == null ? "" : order.CustAccountNo;
            // A position passed by the caller wins. Without one, the customer's latitude 51.5 and
            // a null longitude give (51.5, 0).
            Location = position.GetValueOrDefault(new Position(order.CustomerLatitude.GetValueOrDefault(0), order.CustomerLongitude.GetValueOrDefault(0)));
        }

        public string Title { get; set; }
        public string Description { get; private set; }
        public Position Location { get; private set; }

        public PinType PinType => PinType.Place;

        /// <summary>
        /// The hex constant is parsed again on every read.
        /// </summary>
        public Color PinColor { get => Color.FromHex(STATUS_COLOR_DEFAULT);}

        /// <summary>
        /// Returns null, so tapping this pin has no bound command.
        /// </summary>
        public ICommand Command => null;
    }

    /// <summary>
    /// Delivery Run Load map view-model.
    /// </summary>
    public class LoadMapViewModel : ILocationViewModel
    {
        public LoadMapViewModel(Load load, Position? position = default)
        {
            Title = load.TerminalId;
            // A null ticket id becomes an empty string.
            Description = load.TicketId == null ? "" : load.TicketId;
            // The terminal coordinates are used only when no position is passed, and each null
            // coordinate becomes 0.
            Location = position.GetValueOrDefault(new Position(load.TerminalLatitude.GetValueOrDefault(0), load.TerminalLongitude.GetValueOrDefault(0)));
        }

        public string Title { get; set; }
        /// <summary>
        /// Get-only, so Description and Location are fixed once the constructor has run.
        /// </summary>
        public string Description { get; }
        public Position Location { get; }

        public PinType PinType => PinType.Place;
        public Color PinColor { get => Color.FromHex(STATUS_COLOR_DEFAULT); }

        public ICommand Command => null;
    }

    /// <summary>
    /// Activity map view-model.
    /// </summary>
    public class ActivityMapViewModel : ILocationViewModel
    {
        public ActivityMapViewModel()
        {

        }

        public ActivityMapViewModel(Activity activity, Position? position = default)
        {
            Title = activity.ActivityType;
            Description = activity.Description == null ? "" : activity.Description;
            // The same rule applies here: the passed position first, otherwise the activity's own
            // coordinates, with each null coordinate set to 0.
            Location = position.GetValueOrDefault(new Position(activity.Latitude.GetValueOrDefault(0), activity.Longitude.GetValueOrDefault(0)));
        }

        public string Title { get; set; }
        public string Description { get; private set; }
        public Position Location { get; private set; }

        public PinType PinType => PinType.Place;
        public Color PinColor { get => Color.FromHex(STATUS_COLOR_DEFAULT); }

        public ICommand Command => null;
    }

    /// <summary>
    /// My current's location map pin view-model.
    /// </summary>
    public class MyLocationMapViewModel : ILocationViewModel
    {
        public MyLocationMapViewModel(Position? position = default)
        {
            // With no position passed, this pin sits at (0, 0).
            Location = position.GetValueOrDefault(new Position(0, 0));
            Title = AppResources.MapPins_CurrentLocationTitle;
        }

        public string Title { get; set; }
        /// <summary>
        /// The description is read from the resources on each access, and it cannot be set.
        /// </summary>
        public string Description { get => AppResources.MapPins_CurrentLocationDescription; }
        public Position Location { get; }

        /// <summary>
        /// The Generic type and fixed dark gray set this pin apart from the Place pins above, which
        /// use the default status color.
        /// </summary>
        public PinType PinType => PinType.Generic;
        public Color PinColor => Color.DarkGray;

        public ICommand Command => null;
    }
}
