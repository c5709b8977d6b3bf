/*
 * Groups compartment rows under a name and a date for display, with a localized date label.
 * Equality uses the group name, ignoring case with ordinal comparison, plus the exact GroupDate.
 * The companion comparer applies the same rule and hash, so groups can be deduplicated in sets or
 * with Distinct.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using obbeRa.Models.Resources;

namespace obbeRa.Models.ViewModels
{
    public class CompartmentGroupViewModel : BindableBase, IEquatable<CompartmentGroupViewModel>
    {
        public CompartmentGroupViewModel(CultureInfo culture)
        {
            this.culture = culture;
        }

        readonly CultureInfo culture;

        DateTimeOffset _groupDate;
        public DateTimeOffset GroupDate
        {
            get => _groupDate;
            set => SetProperty(ref _groupDate, value, () => RaisePropertyChanged(nameof(GroupDateDisplay)));
        }

        public LocalizedString GroupDateDisplay
        {
            get
            {
                // Converts to local time before formatting with the date pattern from resources,
                // so the label shows the device's local clock time.
                return new LocalizedString(() => GroupDate.LocalDateTime.ToString(AppResources.ReceiptContext_DateFormat));
            }
        }

        string _groupName;
        public string GroupName
        {
            get => _groupName;
            set => SetProperty(ref _groupName, value);
        }

        ObservableRangeCollection<CompartmentViewModel> _products;
        public ObservableRangeCollection<CompartmentViewModel> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }

        public bool Equals(CompartmentGroupViewModel other)
        {
            // Throws if this group's name is null. DateTimeOffset equality compares the instant,
            // so the same moment written with different offsets counts as equal.
            return GroupName.Equals(other.GroupName, StringComparison.OrdinalIgnoreCase) && GroupDate.Equals(other.GroupDate);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap around instead of throwing when overflow
            // checking is enabled.
            return unchecked(((GroupName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(GroupName)) * 397) ^ GroupDate.GetHashCode());
        }
    }

    public class CompartmentGroupViewModelEqualityComparer : IEqualityComparer<CompartmentGroupViewModel>
    {
        public bool Equals(CompartmentGroupViewModel x, CompartmentGroupViewModel y)
        {
            // The same instance, including both being null, is equal; exactly one null is not.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            return x.GroupName.Equals(y.GroupName, StringComparison.OrdinalIgnoreCase) && x.GroupDate.Equals(y.GroupDate);
        }

        public int GetHashCode(CompartmentGroupViewModel obj)
        {
            return unchecked(((obj.GroupName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.GroupName)) * 397) ^ obj.GroupDate.GetHashCode());
        }
    } 
}
