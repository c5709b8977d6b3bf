using MeterService.Models.Events;
using Prism.Events;
using Xamarin.Forms;

namespace MeterService.Models
{
    /// <summary>
    /// Base for meter view models that add Connect, StartStop and End commands on top of the
    /// delivery polling in MeterWatcher.
    /// </summary>
    public abstract class MeterController : MeterWatcher, IMeterServiceController
    {
        protected bool _isConnected;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="meterService"></param>
        protected MeterController(IEventAggregator eventAggregator, IMeterService meterService)
            : base(eventAggregator, meterService)
        {
        }

        #region properties
        /// <summary>
        /// Gets or sets a value that indicates that meter service is busy
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                // Command availability depends on IsBusy, so each change re-queries CanExecute on
                // the UI thread. The casts require all three commands to be Xamarin.Forms Command
                // instances and already assigned before IsBusy first changes.
                SetProperty(ref _isBusy, value, () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ((Command)Connect).ChangeCanExecute();
                        ((Command)StartStop).ChangeCanExecute();
                        ((Command)End).ChangeCanExecute();
                    });
                });
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates if any Legacy meter controller is connected to any meter. 
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value); }
        }

        /// <summary>
        /// Gets or sets the connect command
        /// </summary>
        public System.Windows.Input.ICommand Connect { get; protected set; }

        /// <summary>
        /// Gets or sets the start stop command
        /// </summary>
        public System.Windows.Input.ICommand StartStop { get; protected set; }

        /// <summary>
        /// Gets or sets the end command
        /// </summary>
        public System.Windows.Input.ICommand End { get; protected set; }
        #endregion     
    }
}
