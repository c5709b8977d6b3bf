using obbeRa.Models.DataModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace obbeRa.Services.Interfaces.Loads
{
    /// <summary>
    /// Load stops. The validation methods come from IStopValidator.
    /// </summary>
    public interface ILoadManager: IStopValidator
    {
        /// <summary>
        /// Initiate a load.
        /// </summary>
        /// <param name="load">The load to process</param>
        /// <param name="progressDialog">An optional progress dialog</param>
        /// <returns></returns>
        Task<bool> StartLoad(Load load, IProgressDialog progressDialog = null);
        /// <summary>
        /// Loads a truck as ordered (i.e. as listed on orders)for a given set of product load details.
        ///Tells a caller method whether the product can be fully satisfied and moved from the supplier location.
        /// </summary>
        /// <param name="details"></param>
        /// <param name="location"></param>
        /// <param name="currentOnBoard"></param>
        /// <param name="compartment"></param>
        /// <returns></returns>
        List<LoadDetail> LoadAsOrdered(List<LoadDetail> details, InventoryLocation location, Dictionary<Guid, float> currentOnBoard, string compartment);
        /// <summary>
        /// Complete a load in its entirety.
        /// </summary>
        /// <param name="load"></param>
        /// <param name="origOnBoardQty"></param>
        /// <param name="currentOnBoardQty"></param>
        /// <returns></returns>
        Task<Tuple<bool, string>> CompleteLoad(Load load, Dictionary<Guid, float> origOnBoardQty, Dictionary<Guid, float> currentOnBoardQty);
        /// <summary>
        /// Rejects the load for the given reason.
        /// </summary>
        Tuple<bool, string> RejectLoad(Load load, string reason);
        /// <summary>
        /// earliestEta is passed in to decide whether the load may start.
        /// </summary>
        Task<bool> CanStartStop(Load load, DateTime earliestEta);
        /// <summary>
        /// Returns the updated list of details.
        /// </summary>
        List<LoadDetail> ClearInventoryLocation(List<LoadDetail> details);
        /// <summary>
        /// Looks up the compartment number for loading as ordered.
        /// </summary>
        Task<string> GetCompartmentNumberForLoadAsOrdered(Guid vehicleRefId);
    }
}
