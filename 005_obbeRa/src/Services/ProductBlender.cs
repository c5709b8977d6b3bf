/*
 * Blends two products held in a truck compartment into a third product and records the result.
 * Recipes come from ProductBlendingMatrix rows, and each row is resolved into its from, add and
 * becomes items. A blend runs in a fixed order: it adjusts compartment inventory, posts two issue
 * transactions and one receive transaction, and draws down each ingredient's BOL inventory. It
 * then builds a combined BOL label for the blended product, writes a JSON audit record and credits
 * the blended product's BOL inventory with the full blended quantity.
 */
using obbeRa.Models.DataModel;
using static obbeRa.Models.DataModel.Audit;
using obbeRa.Models.ViewModels;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace obbeRa.Services
{
    public class ProductBlender : IProductBlender
    {
        private readonly IDeliveryDb database;
        private readonly IPODHelpers podHelpers;

        public ProductBlender(IDeliveryDb database, IPODHelpers podHelpers)
        {
            this.database = database;
            this.podHelpers = podHelpers;
        }

        /// <summary>
        /// Debits the item's BOL rows in the order the database returns them. Each row gives up
        /// min(remaining, row quantity) until nothing is left. Example: 500 needed with BOL A=300
        /// and B=400 debits A by 300 and B by 200, then returns "A|B". Any quantity left after the
        /// last row is not debited from any BOL.
        /// </summary>
        private string AdjustBolInventoryForBlendIngredient(Guid itemRefId, double compartmentQty)
        {
            var allBols = new List<string>();
            var bols = database.GetBolInventoriesForItem(itemRefId);
            var remainingQty = compartmentQty;
            foreach (var bol in bols)
            {
                var bolAdjAm = Math.Min(remainingQty, bol.Quantity);
                allBols.Add(bol.BOLNumber);
                podHelpers.UpdateBolInventory(itemRefId, bol.BOLNumber, bolAdjAm * -1);
                remainingQty -= bolAdjAm;
                // Stops as soon as the quantity is covered, so later BOLs are neither touched nor
                // listed in the result.
                if (remainingQty <= 0) break;
            }
            return string.Join("|", allBols.ToArray());
        }

        /// <summary>
        /// With an item id, keeps rows where the item is either ingredient; rows where it is only
        /// the result are excluded. Each tuple is (from, add, becomes) and costs three item
        /// lookups.
        /// </summary>
        public List<Tuple<Item, Item, Item>> GetProductBlends(Guid? itemRefid = null)
        {
            IEnumerable<ProductBlendingMatrix> rows = database.GetTable<ProductBlendingMatrix>();
            if (itemRefid != null)
            {
                rows = rows.Where(m => m.AddItemRefId == itemRefid.Value || m.FromItemRefId == itemRefid.Value);
            }
            var returnVal = new List<Tuple<Item, Item, Item>>();
            foreach (var r in rows.ToList())
            {
                returnVal.Add(new Tuple<Item, Item, Item>(database.GetItem(r.FromItemRefId), database.GetItem(r.AddItemRefId), database.GetItem(r.BecomesItemRefId)));
            }
            return returnVal;
        }

        /// <summary>
        /// The caller supplies both ingredient quantities, and the blended quantity is their sum.
        /// For example, 300 + 200 gives 500 received into the truck location.
        /// </summary>
        public void BlendProducts(ProductBlendViewModel recipe, Guid truckInventoryLocation, double fromItemQty, double addItemQty, string compartment)
        {
            var trip = database.GetTrip();
            var totalBlendedQty = fromItemQty + addItemQty;
            UpdateCompartmentForBlend(compartment, recipe.FromItem.ItemRefId, recipe.AddItem.ItemRefId, recipe.BecomesItem.ItemRefId, fromItemQty, addItemQty);

            List<InventoryTxn> xactions = new List<InventoryTxn>();
            // Issues go from the truck location to the default location, and the receive below
            // goes the opposite way.
            xactions.Add(podHelpers.BuildInvTxn("issue", recipe.FromItem.ItemRefId, truckInventoryLocation, default, fromItemQty, trip.TripCode, null, null, comment: $"Blended with {recipe.AddItem.ItemId} to make {recipe.BecomesItem.ItemId}"));
            xactions.Add(podHelpers.BuildInvTxn("issue", recipe.AddItem.ItemRefId, truckInventoryLocation, default, addItemQty, trip.TripCode, null, null, comment: $"Blended with {recipe.FromItem.ItemId} to make {recipe.BecomesItem.ItemId}"));


            xactions.Add(podHelpers.BuildInvTxn("receive", recipe.BecomesItem.ItemRefId, default, truckInventoryLocation, totalBlendedQty, trip.TripCode, null, null, comment: $"Blended from {recipe.FromItem.ItemId} and {recipe.AddItem.ItemId}"));


            database.ProcessInventoryTransactions(xactions, true);

            //adjust Bol inventory

            var fromBolString = AdjustBolInventoryForBlendIngredient(recipe.FromItem.ItemRefId, fromItemQty);
            // The pipe-joined BOL lists returned here feed both the combined BOL label and the
            // audit.
            var addBolString = AdjustBolInventoryForBlendIngredient(recipe.AddItem.ItemRefId, addItemQty);

            var newBolString = GetBlendedProductBol(fromBolString, addBolString);
            SaveBlendAudit(recipe, compartment, fromBolString, fromItemQty, addBolString, addItemQty, newBolString, totalBlendedQty, trip);
            // The blended product's BOL row is credited under the combined label, for example
            // "A|B-C", with the full total.
            podHelpers.UpdateBolInventory(recipe.BecomesItem.ItemRefId, newBolString, totalBlendedQty);
        }

        /// <summary>
        /// The group key is the compartment name. The first element is treated as the from
        /// ingredient and the last as the add ingredient; with a single element, both roles refer
        /// to the same entry.
        /// </summary>
        public void BlendProducts(ProductBlendViewModel recipe, Guid truckInventoryLocation, IGrouping<string, CompartmentViewModel> compartment)
        {
            var trip = database.GetTrip();
            var fromItem = compartment.First();
            var addItem = compartment.Last();
            var totalBlendedQty = fromItem.Quantity + addItem.Quantity;
            UpdateCompartmentForBlend(compartment.Key, fromItem.ItemRefId, addItem.ItemRefId, recipe.BecomesItem.ItemRefId, fromItem.Quantity, addItem.Quantity);

            List<InventoryTxn> xactions = new List<InventoryTxn>();
            xactions.Add(podHelpers.BuildInvTxn("issue", fromItem.ItemRefId, truckInventoryLocation, default, fromItem.Quantity, trip.TripCode, null, null, comment: $"Blended with {addItem.ProductCode} to make {recipe.BecomesItem.ItemId}"));
            xactions.Add(podHelpers.BuildInvTxn("issue", addItem.ItemRefId, truckInventoryLocation, default, addItem.Quantity, trip.TripCode, null, null, comment: $"Blended with {fromItem.ProductCode} to make {recipe.BecomesItem.ItemId}"));
            // The receive comment and the audit item ids come from the recipe, while quantities,
            // item refs and BOLs come from the group's entries.
            xactions.Add(podHelpers.BuildInvTxn("receive", recipe.BecomesItem.ItemRefId, default, truckInventoryLocation, totalBlendedQty, trip.TripCode, null, null, comment: $"Blended from {recipe.FromItem.ItemId} and {recipe.AddItem.ItemId}"));

            database.ProcessInventoryTransactions(xactions, true);

            //adjust Bol inventory

            var fromBolString = AdjustBolInventoryForBlendIngredient(fromItem.ItemRefId, fromItem.Quantity);
            var addBolString = AdjustBolInventoryForBlendIngredient(addItem.ItemRefId, addItem.Quantity);

            var newBolString = GetBlendedProductBol(fromBolString, addBolString);
            SaveBlendAudit(recipe, compartment.Key, fromBolString, fromItem.Quantity, addBolString, addItem.Quantity, newBolString, totalBlendedQty, trip);
            podHelpers.UpdateBolInventory(recipe.BecomesItem.ItemRefId, newBolString, totalBlendedQty);

        }

        /// <summary>
        /// Serializes the blend details to JSON and stores them as a PRODUCT_BLEND information
        /// record attached to the trip by TripRefId.
        /// </summary>
        private void SaveBlendAudit(ProductBlendViewModel recipe, string compartment, string fromBolString, double fromItemQty, string toBolString, double addItemQty, string newBolString, double totalQty, Trip trip)
        {
            var infoObject = new BlendAuditInfo()
            {
                truckNumber = trip.ActiveTripAssetId,
                compartment = compartment,
                item1 = new BlendAuditInfoProduct() { itemId = recipe.FromItem.ItemId, bol = fromBolString, qty = fromItemQty },
                item2 = new BlendAuditInfoProduct() { itemId = recipe.AddItem.ItemId, bol = toBolString, qty = addItemQty },
                newItem = new BlendAuditInfoProduct() { itemId = recipe.BecomesItem.ItemId, bol = newBolString, qty = totalQty }
            };
            database.CreateAuditRecord(JsonConvert.SerializeObject(infoObject), "PRODUCT_BLEND", LogLevel.INFORMATION, trip.TripRefId, nameof(Trip));
        }

        /// <summary>
        /// Case-insensitive match returns one label; otherwise both are joined with a hyphen.
        /// Example: "A|B" and "c" give "A|B-c", while "A" and "a" give "A".
        /// </summary>
        private string GetBlendedProductBol(string fromBol, string toBol)
        {
            if (fromBol.Equals(toBol, StringComparison.OrdinalIgnoreCase))
            {
                return fromBol;
            }
            return $"{fromBol}-{toBol}";
        }


        /// <summary>
        /// Debits both ingredients in the compartment and credits the result with their sum, so the
        /// compartment's total quantity is unchanged. Example: -300, -200, +500.
        /// </summary>
        private void UpdateCompartmentForBlend(string compartment, Guid fromItemRefId, Guid addItemRefId, Guid becomesItemRefId, double fromItemQty, double addItemQty)
        {
            podHelpers.UpdateCompartmentInventory(fromItemRefId, compartment, fromItemQty * -1);
            podHelpers.UpdateCompartmentInventory(addItemRefId, compartment, addItemQty * -1);
            podHelpers.UpdateCompartmentInventory(becomesItemRefId, compartment, fromItemQty + addItemQty);
        }

        /// <summary>
        /// Because the filter is a Func rather than an expression, the Enumerable Where overload
        /// applies. The predicate therefore runs in memory over the rows the table returns, and
        /// each match costs three item lookups.
        /// </summary>
        public IEnumerable<ProductBlendViewModel> GetBlendingRecipes(Func<ProductBlendingMatrix, bool> query)
        {
            var baseRecipes = database.GetTable<ProductBlendingMatrix>().Where(query).ToList();
            var returnVal = new List<ProductBlendViewModel>();
            foreach (var recipe in baseRecipes)
            {
                returnVal.Add(new ProductBlendViewModel()
                {
                    FromItem = database.GetItem(recipe.FromItemRefId),
                    AddItem = database.GetItem(recipe.AddItemRefId),
                    BecomesItem = database.GetItem(recipe.BecomesItemRefId)
                });
            }
            return returnVal;
        }

        /// <summary>
        /// Property names serialize as the JSON keys of the audit record, so renaming one changes
        /// the stored audit format.
        /// </summary>
        private class BlendAuditInfo
        {
            public string truckNumber { get; set; }
            public string compartment { get; set; }
            public BlendAuditInfoProduct item1 { get; set; }
            public BlendAuditInfoProduct item2 { get; set; }
            public BlendAuditInfoProduct newItem { get; set; }
        }

        /// <summary>
        /// One product line in the audit: item id, pipe-joined or combined BOL label, and quantity.
        /// </summary>
        private class BlendAuditInfoProduct
        {
            public string itemId { get; set; }
            public string bol { get; set; }
            public double qty { get; set; }
        }
    }
}
