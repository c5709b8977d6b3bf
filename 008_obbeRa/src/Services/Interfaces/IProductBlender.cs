using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Interface for product blending helpers, intended to allow blending of several ssytem products in a product i.e. coalescing inventory of various products if possible to constitute a bule product.
    /// </summary>
    public interface IProductBlender
    {
        /// <summary>
        /// Each tuple holds three items that make up a blend. When the id is null, blends for all
        /// items may be returned.
        /// </summary>
        List<Tuple<Item, Item, Item>> GetProductBlends(Guid? itemRefid = null);
        /// <summary>
        /// The caller's predicate selects recipes from the matrix.
        /// </summary>
        IEnumerable<ProductBlendViewModel> GetBlendingRecipes(Func<ProductBlendingMatrix, bool> query);
        /// <summary>
        /// The two product quantities are passed separately, into a single compartment.
        /// </summary>
        void BlendProducts(ProductBlendViewModel recipe, Guid truckInventoryLocation, double product1Qty, double product2Qty, string compartment);
        /// <summary>
        /// Blends using the compartment grouping by its key.
        /// </summary>
        void BlendProducts(ProductBlendViewModel recipe, Guid truckInventoryLocation, IGrouping<string, CompartmentViewModel> compartment);
    }
}
