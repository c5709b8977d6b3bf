using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using System;
using System.Collections.Generic;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Helper class interface for constructing truck inventory view models.
    /// </summary>
    public interface IInventoryManagementHelpers
    {
        /// <summary>
        /// Gets the products by compartment.
        /// </summary>
        /// <param name="asset">The asset.</param>
        /// <returns></returns>
        List<PriorCargoCompartmentViewModel> GetProductsByCompartment(OrgAsset asset);

        /// <summary>
        /// Gets the products by truck compartment.
        /// </summary>
        /// <parma name="assetRefId">Ref id of the asset</parma>
        /// <returns></returns>
        List<PriorCargoCompartmentViewModel> GetProductsByCompartment(List<CompartmentInventoryDTO> compartmentInventory, List<InventoryDTO> inventory, OrgAsset asset);

        /// <summary>
        /// Retrieves product inventory broken out by compartment number.
        /// </summary>
        /// <returns></returns>
        List<CompartmentInventoryDTO> GetCompartmentInventoryDTOs();
        /// <summary>
        /// Returns inventory for one asset, given by its ref id.
        /// </summary>
        List<InventoryDTO> GetInventoryDTOs(Guid assetRefId);
        /// <summary>
        /// Returns inventory grouped by bill of lading.
        /// </summary>
        List<CompartmentGroupViewModel> GetInventoryByBOL();
    }
}
