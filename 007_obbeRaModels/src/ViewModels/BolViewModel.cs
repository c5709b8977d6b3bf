/*
 * Bindable view model for one bill of lading line. Its identity is the item reference plus the BOL
 * number, and DisplayString shows the number with gross and net quantities. The setters for BOL
 * number, gross and net also raise a change notice for DisplayString, so bound labels refresh. The
 * original gross and net quantities are kept apart from the editable ones.
 */
using Prism.Mvvm;
using System;
using obbeRa.Models.DataModel;

namespace obbeRa.Models.ViewModels
{
    public class BolViewModel : BindableBase
    {
        public BolViewModel()
        {

        }

        Guid _itemRefId;
        public Guid ItemRefId
        {
            get => _itemRefId;
            set => SetProperty(ref _itemRefId, value);
        }

        string _bolNumber;
        public string BOLNumber
        {
            get => _bolNumber;
            // Prism runs the third argument only when the stored value actually changed, so
            // DisplayString is re-notified only on a real edit.
            set => SetProperty(ref _bolNumber, value, () => RaisePropertyChanged(nameof(DisplayString)));
        }

        double _netQuantity;
        public double NetQuantity
        {
            get => _netQuantity;
            set => SetProperty(ref _netQuantity, value, () => RaisePropertyChanged(nameof(DisplayString)));
        }

        double _grossQuantity;
        public double GrossQuantity
        {
            get => _grossQuantity;
            set => SetProperty(ref _grossQuantity, value, () => RaisePropertyChanged(nameof(DisplayString)));
        }

        double _originalGrossQuantity;
        public double OriginalGrossQuantity
        {
            get => _originalGrossQuantity;
            set => SetProperty(ref _originalGrossQuantity, value);
        }

        double _originalNetQuantity;
        public double OriginalNetQuantity
        {
            get => _originalNetQuantity;
            set => SetProperty(ref _originalNetQuantity, value);
        }

        string _product;
        public string Product
        {
            get => _product;
            set => SetProperty(ref _product, value);
        }

        double _quantity;
        public double Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        DateTimeOffset _openDate;
        public DateTimeOffset OpenDate
        {
            get => _openDate;
            set => SetProperty(ref _openDate, value);
        }

        /// <summary>
        /// Quantities are formatted to one decimal place. For example, BOL "A12" with gross 1000.26
        /// and net 998 gives "A12 (1000.3/998.0)".
        /// </summary>
        public string DisplayString => $"{BOLNumber} ({GrossQuantity:F1}/{NetQuantity:F1})";

        public bool Equals(BolViewModel other)
        {
            // Two lines match when the item references are equal and the BOL numbers are equal
            // ignoring case under the invariant culture. A null BOL number on this instance
            // throws.
            return ItemRefId.Equals(other.ItemRefId) && BOLNumber.Equals(other.BOLNumber, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Combines the item hash, scaled by 397, with a case-insensitive hash of the BOL
            // number, so lines equal under Equals hash alike. A null number contributes 0.
            return (ItemRefId.GetHashCode() * 397) ^ (BOLNumber == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(BOLNumber));
        }

        public override string ToString()
        {
            return DisplayString;
        }
    }
}
