using obbeRa.Models.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
	/// An interface abstracting out how the UI for selecting products in blends is displayed.
	/// </summary>
    public interface IBlenderUIHelper
    {
        /// <summary>
		/// Display a list of Product blend possibilities to the user.
		/// </summary>
		/// <param name="possibleBlends">A bindable collection of ProductBlend tuples.</param>
		/// <param name="initialPrompt">The prompt shown on multiple choice selection menu</param>
		/// <param name="singlePrompt">The prompt to show if only one possible blend is available.</param>
		/// <returns></returns>
		Task<ProductBlendViewModel> SelectProductBlend(IEnumerable<ProductBlendViewModel> possibleBlends, 
            string initialPrompt = null, string singlePrompt = null);
	}
}
