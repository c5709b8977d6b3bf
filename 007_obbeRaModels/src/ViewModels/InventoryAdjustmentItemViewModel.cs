/*
 * Bindable row for adjusting the on-hand quantity of one product in one compartment, keeping the
 * original quantity beside the edited one. The companion comparer treats two rows as equal when
 * compartment and product reference match and the quantities differ by less than half a percent of
 * the first row's quantity.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using obbeRa.Models.DataModel;

namespace obbeRa.Models.ViewModels
{

    public class InventoryAdjustmentItemViewModel : BindableBase
    {
        public InventoryAdjustmentItemViewModel() : base()
        {
        }

        string _compartment;
        public string Compartment
        {
            get => _compartment;
            set => SetProperty(ref _compartment, value);
        }

        double _qtyOh;
        public double QuantityOnHand
        {
            get => _qtyOh;
            set => SetProperty(ref _qtyOh, value);
        }

        double _originalQtyOnHand;
        public double OriginalQtyOnHand
        {
            get => _originalQtyOnHand;
            set => SetProperty(ref _originalQtyOnHand, value);
        }

        Item _item;
        public Item Product
        {
            get => _item;
            // Changing the product re-notifies ItemID and UOM, both of which read from it.
            set => SetProperty(ref _item, value, () =>
            {
                RaisePropertyChanged(nameof(ItemID));
                RaisePropertyChanged(nameof(UOM));

            });
        }

        /// <summary>
        /// Shows "Empty" when no product is set or the product has no item id; UOM falls back to an
        /// empty string instead.
        /// </summary>
        public string ItemID => _item?.ItemId ?? "Empty";

        public string UOM => _item?.Uom ?? "";

        public string ItemDesc => _item?.Description ?? "Empty";
    }

    public class InventoryAdjustmentViewModelEqualityComparer : IEqualityComparer<InventoryAdjustmentItemViewModel>
    {
        public bool Equals(InventoryAdjustmentItemViewModel x, InventoryAdjustmentItemViewModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            double diffPercentage;
            try
            {
                // Relative difference measured against x. For example, 200 against 199 gives 1/200
                // = 0.005, which is not below the limit, so those rows differ. Dividing doubles by
                // zero yields NaN or infinity rather than throwing.
                diffPercentage = Math.Abs(x.QuantityOnHand - y.QuantityOnHand) / x.QuantityOnHand;
            }
            catch
            {
                diffPercentage = 0;
            }

            // Both quantities zero gives 0/0 = NaN, which is treated here as no difference.
            if (double.IsNaN(diffPercentage))
            {
                diffPercentage = 0;

            }
            // Compartment names compare case-sensitively and throw if x's name is null. Product
            // references compare as nullable values, so two rows with no product match.
            return x.Compartment.Equals(y.Compartment)
                && object.Equals(x.Product?.ItemRefId, y.Product?.ItemRefId)
                && diffPercentage < 0.005;
        }

        public int GetHashCode(InventoryAdjustmentItemViewModel obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return 0;
            }

            // Quantity is left out of the hash because rows counted as equal may have slightly
            // different quantities.
            var hashProductCode = obj.Product == null ? 0 : obj.Product.ItemRefId.GetHashCode();
            var hashCompartment = obj.Compartment == null ? 0 : obj.Compartment.ToLowerInvariant().GetHashCode();

            return (hashProductCode * 397) ^ hashCompartment;
        }
    }
}
