/*
 * Declares the outcomes of applying a preset, a small controller contract exposing connection and
 * busy state, and the start/stop meter commands.
 */
namespace MeterService.Models
{
    using obbeRa.Extensions;
    using Prism.Events;
    using Xamarin.Forms;
    using MeterService;


    public enum ApplyPresetResult
    {
        Success,
        TryAgain,
        Failure
    }

    public interface IMeterServiceController
    {
        bool IsConnected { get; }
        bool IsBusy { get; set; }
    }

    public enum MeterCmd
    {
        Start,
        Stop
    }
}
