using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.Models.ViewModels
{
    /// <summary>
    /// Something shown as a pin on a map; Command runs when the pin is tapped.
    /// </summary>
    public interface ILocationViewModel
    {
        string Title { get; }
        string Description { get; }
        Position Location { get; }
        PinType PinType { get; }
        Color PinColor { get; }
        ICommand Command { get; }
    }
}
