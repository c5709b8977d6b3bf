/*
 * Bindable row for one product in one vehicle compartment, with its quantity, original quantity
 * and change time. The class's own Equals keys on item reference and compartment name, ignoring
 * case. The separate comparer also requires equal quantities and compares compartment names with
 * case. DisplayString shows compartment and quantity and is re-notified when either changes.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using obbeRa.Models.DataModel;

namespace obbeRa.Models.ViewModels
{
    public class CompartmentViewModel : BindableBase, IEquatable<CompartmentViewModel>
    {
        Guid _itemRefId;
        public Guid ItemRefId
        {
            get => _itemRefId;
            set => SetProperty(ref _itemRefId, value);
        }

        string _productCode;
        public string ProductCode
        {
            get => _productCode;
            set => SetProperty(ref _productCode, value);
        }

        string _compartment;
        public string Compartment
        {
            get => _compartment;
            set => SetProperty(ref _compartment, value, () => RaisePropertyChanged(nameof(DisplayString)));
        }

        double _quantity;
        public double Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value, () => RaisePropertyChanged(nameof(DisplayString)));
        }

        /// <summary>
        /// For example, compartment "2" with quantity 1500.04 gives "2 (1500.0)".
        /// </summary>
        public string DisplayString => $"{Compartment} ({Quantity:F1})";

        double _originalQuantity;
        public double OriginalQuantity
        {
            get => _originalQuantity;
            set => SetProperty(ref _originalQuantity, value);
        }

        Item _product;
        public Item Product
        {
            get => _product;
            set => SetProperty(ref _product, value);
        }

        DateTimeOffset _changeStamp;
        public DateTimeOffset ChangeStamp
        {
            get => _changeStamp;
            set => SetProperty(ref _changeStamp, value);
        }

        public bool Equals(CompartmentViewModel other)
        {
            // Throws if this instance's Compartment is null. Quantity is not part of this
            // identity.
            return ItemRefId.Equals(other.ItemRefId) && Compartment.Equals(other.Compartment, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // A null compartment hashes as 0. The case-insensitive hash keeps hashes consistent
            // with Equals.
            return (ItemRefId.GetHashCode() * 397) ^ (Compartment == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Compartment));
        }

        public override string ToString()
        {
            return DisplayString;
        }
    }

    public class CompartmentViewModelEqualityComparer : IEqualityComparer<CompartmentViewModel>
    {
        public bool Equals(CompartmentViewModel x, CompartmentViewModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            // Compartment names are compared ordinally and case-sensitively here, and quantities
            // must be exactly equal, so 10.0 and 10.0000001 count as different rows.
            return x.Compartment.Equals(y.Compartment) && x.ItemRefId.Equals(y.ItemRefId) && x.Quantity.Equals(y.Quantity);
        }

        public int GetHashCode(CompartmentViewModel obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return 0;
            }

            var hashProductCode = obj.ItemRefId.GetHashCode();
            // Lowercasing before hashing makes names that differ only in case hash alike. That
            // stays consistent, because equal objects still get equal hashes.
            var hashCompartment = obj.Compartment == null ? 0 : obj.Compartment.ToLowerInvariant().GetHashCode();
            var hashQuantity = obj.Quantity.GetHashCode();

            // Mixes the item, compartment and quantity hashes in that order, using 397 as the
            // multiplier.
            return (((hashProductCode * 397) ^ hashCompartment) * 397) ^ hashQuantity;
        }
    }
}
