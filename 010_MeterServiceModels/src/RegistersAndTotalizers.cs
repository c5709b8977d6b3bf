using obbeRa.Models;

namespace MeterService.Models
{
    /// <summary>
    /// Result of reading all registers and totalizers, with a flag for whether any step failed.
    /// </summary>
    public class RegistersAndTotalizers
    {
        /// <summary>
        /// Both lists start empty, not null, and ErrorsOccurred starts false.
        /// </summary>
        public RegistersAndTotalizers()
        {
            Registers = new System.Collections.Generic.List<RegisterInfo>();
            Totalizers = new System.Collections.Generic.List<ViewModels.TotalizerViewModel>();
            ErrorsOccurred = false;
        }

        /// <summary>
        /// Gets or sets the list of registers
        /// </summary>
        public System.Collections.Generic.List<RegisterInfo> Registers { get; set; }

        public System.Collections.Generic.List<ViewModels.TotalizerViewModel> Totalizers { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates that errors
        /// occurred during the process... i.e. unable
        /// to establish a connection to the MeterService Windows Service from the meters.
        /// </summary>
        public bool ErrorsOccurred { get; set; }
    }
}
