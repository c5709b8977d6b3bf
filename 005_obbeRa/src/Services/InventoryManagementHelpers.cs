/*
 * Builds inventory views for a vehicle from the delivery database: flat DTOs for compartment stock
 * and vehicle stock, BOL-grouped view models, and per-compartment prior-cargo view models. The
 * one-argument GetProductsByCompartment fetches both DTO lists and hands them to the
 * three-argument overload. That overload groups compartment stock by location and matches each
 * group to the asset's compartments. It then adds empty entries for asset compartments that have
 * no stock, and gathers any vehicle stock not listed in a compartment into a trailing default
 * compartment. All reads go through the injected database, and the compartment view models are
 * resolved from the app container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using Unity;
using Xamarin.CommunityToolkit.ObjectModel;
using AppResources = obbeRa.Resources.AppResources;

namespace obbeRa.Services
{
    public class InventoryManagementHelpers : IInventoryManagementHelpers
    {
        private readonly IDeliveryDb database;

        public InventoryManagementHelpers(IDeliveryDb database)
        {
            this.database = database;
        }

        public List<CompartmentInventoryDTO> GetCompartmentInventoryDTOs()
        {
            // Quantity is widened to decimal, and ChangeStamp becomes LastDeliveredDate, which
            // later dates each compartment group.
            return database.GetCompartments(true).ConvertAll(i => new CompartmentInventoryDTO
            {
                ItemRefId = i.ItemRefId,
                Location = i.Compartment,
                Quantity = Convert.ToDecimal(i.Quantity),
                LastDeliveredDate = i.ChangeStamp
            });
        }

        public List<CompartmentGroupViewModel> GetInventoryByBOL()
        {
            var confirmedBols = database.GetBols();
            // Caches item descriptions by item id so that each distinct item is read from the
            // database only once per call.
            var itemRefIds = new Dictionary<Guid, string>();

            return confirmedBols
                .ConvertAll(i =>
                {
                    // On a cache miss the item is read and its Description is stored, so repeated
                    // BOLs for the same item reuse it.
                    if (!itemRefIds.TryGetValue(i.ItemRefId, out string productCode))
                    {
                        var product = database.GetItem(i.ItemRefId);
                        productCode = product.Description;
                        itemRefIds.Add(i.ItemRefId, product.Description);
                    }
                    return new CompartmentViewModel
                    {
                        ChangeStamp = i.OpenDate,
                        ProductCode = productCode,
                        Compartment = i.BOLNumber,
                        Quantity = i.Quantity,
                    };
                })
                .OrderByDescending(b => b.ChangeStamp)
                .GroupBy(b => new { b.Compartment, b.ChangeStamp })
                .Select(
                    bolGroup => new CompartmentGroupViewModel(AppResources.Culture)
                    {
                        GroupDate = bolGroup.Key.ChangeStamp,
                        GroupName = bolGroup.Key.Compartment,
                        Products = new ObservableRangeCollection<CompartmentViewModel>(bolGroup.ToList()),
                    })
                .OrderBy(g => g.GroupDate)
                .ToList();
        }

        public List<InventoryDTO> GetInventoryDTOs(Guid vehicleRefId)
        {
            return database.GetInventoryForVehicle(vehicleRefId)
                .ConvertAll(i => new InventoryDTO
                {
                    itemRefId = i.ItemRefID,
                    qtyoh = i.QtyOH,
                    uom = i.Uom,
                    itemId = i.ItemID,
                    itemDescription = i.ItemDescription
                });
        }

        /// <summary>
        /// Builds one view model per stocked location, then entries for asset compartments with no
        /// stock, then a default compartment for the leftover vehicle stock.
        /// </summary>
        public List<PriorCargoCompartmentViewModel> GetProductsByCompartment(
            List<CompartmentInventoryDTO> compartmentInventory,
            List<InventoryDTO> inventory,
            OrgAsset asset)
        {
            // Grouping uses the exact location string, while the matches against asset
            // compartments below ignore case.
            var compartmentInventoryGrouping = compartmentInventory.GroupBy(c => c.Location);

            var compartments = new List<PriorCargoCompartmentViewModel>();

            foreach (var cGrp in compartmentInventoryGrouping)
            {
                var cp = cGrp
                    .ToList()
                    .ConvertAll(i =>
                    {
                        // Every row triggers its own item read, with no cache here, unlike
                        // GetInventoryByBOL.
                        var item = database.GetItem(i.ItemRefId);
                        return new PriorCargoCompartmentItemViewModel
                        {
                            Compartment = i.Location,
                            Quantity = Convert.ToDouble(i.Quantity),
                            ItemRefId = i.ItemRefId,
                            ItemId = item.ItemId,
                            Description = item.Description,
                            Uom = item.Uom
                        };
                    });

                // Bulk-UOM items stay even at zero or negative quantity, but other items need a
                // positive quantity. For example, a bulk item at 0 is kept and a non-bulk item at
                // 0 is dropped.
                cp = cp.Where(ci => database.IsBulkItem(ci.Uom) || ci.Quantity > 0).ToList();

                var a = asset.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(cGrp.Key, StringComparison.OrdinalIgnoreCase));
                // For a location that matches no asset compartment, zero-quantity bulk rows are
                // dropped too.
                if (a == null)
                {
                    cp.RemoveAll(i => i.Quantity == 0);
                }

                var compartment = App.IocContainer.Resolve<PriorCargoCompartmentViewModel>();
                // An unmatched location gets a capacity of 0.
                compartment.Capacity = a?.MaxVolume ?? 0;
                compartment.CompartmentName = cGrp.Key;
                // The date is taken from the first raw row of the group, before any filtering.
                compartment.LastProductDeliveredDate = cGrp.FirstOrDefault()?.LastDeliveredDate ?? DateTimeOffset.Now;
                // The last product is the first surviving item, which can be a zero-quantity bulk
                // item that never appears in Products.
                compartment.LastProductDescription = cp.FirstOrDefault()?.Description ?? AppResources.Global_ProductNotFound;
                compartment.LastProductId = cp.FirstOrDefault()?.ItemId ?? AppResources.Global_ProductNotFound;
                // The product is shown only when an item survived, which is detected by comparing
                // against the not-found resource string.
                compartment.ShowLastProduct = compartment.LastProductId != AppResources.Global_ProductNotFound;
                compartment.Products = new ObservableRangeCollection<PriorCargoCompartmentItemViewModel>(cp.Where(i => i.Quantity > 0));
                // A compartment that holds any listed bulk product accepts no further products.
                compartment.CanAddProducts = !compartment.Products.Any(p => database.IsBulkItem(p.Uom));

                compartments.Add(compartment);
            }

            // Finds vehicle stock ids missing from every compartment's product list. For example,
            // if the inventory holds A, B and C and the compartments list only A, then B and C are
            // missing.
            var missingItemRefIds = inventory
                .Select(i => i.itemRefId)
                .Except(compartments.SelectMany(c => c.Products).Select(p => p.ItemRefId).Distinct())
                .ToList();

            // The default compartment is always built, with unbounded capacity, but it is returned
            // only when it ends up with products.
            var defaultCompartment = App.IocContainer.Resolve<PriorCargoCompartmentViewModel>();
            defaultCompartment.Capacity = int.MaxValue;
            defaultCompartment.CompartmentName = AppResources.Global_Default.ToUpper();
            defaultCompartment.LastProductDeliveredDate = DateTimeOffset.Now;
            defaultCompartment.LastProductDescription = AppResources.Global_Multiple;
            defaultCompartment.LastProductId = AppResources.Global_Multiple;
            defaultCompartment.ShowLastProduct = false;
            if (missingItemRefIds.Any())
            {
                var defaultCompartmentProducts = new List<PriorCargoCompartmentItemViewModel>();
                missingItemRefIds
                    .ForEach(i =>
                    {
                        var product = inventory.FirstOrDefault(p => p.itemRefId == i);
                        // Takes the first inventory row for the id and skips it unless its on-hand
                        // quantity is positive.
                        if (product != null && product.qtyoh > 0)
                        {
                            var defaultCompartmentProduct = new PriorCargoCompartmentItemViewModel
                            {
                                Compartment = AppResources.Global_Default,
                                Quantity = (double)product.qtyoh,
                                ItemRefId = product.itemRefId,
                                ItemId = product.itemId,
                                Description = product.itemDescription,
                                Uom = product.uom
                            };
                            defaultCompartmentProducts.Add(defaultCompartmentProduct);
                        }
                    });
                if (defaultCompartmentProducts.Any())
                {
                    defaultCompartment.Products = new ObservableRangeCollection<PriorCargoCompartmentItemViewModel>(defaultCompartmentProducts);
                }
            }

            if (asset.Compartments.Any())
            {
                // Upper-cased ids are compared, and only locations with no inventory group count
                // as missing; a group whose items were all filtered out still produced a
                // compartment above.
                var missingCompartments = asset.Compartments.Select(c => c.CompartmentId.ToUpperInvariant()).Except(compartmentInventoryGrouping.Select(c => c.Key.ToUpperInvariant()));
                foreach (var missingCompartment in missingCompartments)
                {
                    // The case-insensitive lookup recovers the asset entry for its capacity, while
                    // the name shown is the upper-cased id.
                    var c = asset.Compartments.FirstOrDefault(c => c.CompartmentId.Equals(missingCompartment, StringComparison.OrdinalIgnoreCase));
                    if (c != null)
                    {
                        var priorCargoCompartment = App.IocContainer.Resolve<PriorCargoCompartmentViewModel>();
                        priorCargoCompartment.CompartmentName = missingCompartment;
                        priorCargoCompartment.LastProductDeliveredDate = DateTimeOffset.Now;
                        priorCargoCompartment.LastProductDescription = AppResources.PriorCargoPage_NoPriorCargoLabelText;
                        priorCargoCompartment.LastProductId = AppResources.PriorCargoPage_NoPriorCargoLabelText;
                        priorCargoCompartment.Capacity = c.MaxVolume;
                        priorCargoCompartment.CanAddProducts = true;
                        compartments.Add(priorCargoCompartment);
                    }
                }
            }

            // The default compartment is appended after sorting so it always stays last.
            var result = compartments.OrderBy(c => c.CompartmentName).ToList();

            if (defaultCompartment.Products.Any()) result.Add(defaultCompartment);

            return result;
        }

        public List<PriorCargoCompartmentViewModel> GetProductsByCompartment(OrgAsset asset)
        {
            // Reads compartment stock and the asset's vehicle stock, then delegates to the
            // three-argument overload.
            var compartmentInventory = GetCompartmentInventoryDTOs();
            var inventory = GetInventoryDTOs(asset.AssetRefId);
            return GetProductsByCompartment(compartmentInventory, inventory, asset);
        }
    }
}
