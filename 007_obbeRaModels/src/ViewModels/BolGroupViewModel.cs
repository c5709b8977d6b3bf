/*
 * Holds one named, dated group of BolViewModel items for data binding, raising change
 * notifications through Prism's SetProperty. Changing the date also notifies the display text, and
 * equality matches name ignoring case plus date.
 */
using System;
using System.Globalization;
using obbeRa.Models.Resources;
using Humanizer.Localisation;
using Prism.Mvvm;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;

namespace obbeRa.Models.ViewModels
{
    public class BolGroupViewModel : BindableBase, IEquatable<BolGroupViewModel>
    {
        private DateTimeOffset _groupDate;
        private string _groupName;
        private readonly CultureInfo culture;
        private ObservableRangeCollection<BolViewModel> _products;

        public BolGroupViewModel(CultureInfo culture)
        {
            this.culture = culture;
        }
        
        public DateTimeOffset GroupDate
        {
            get => _groupDate;
            // The callback runs only when the value really changes, so bindings to
            // GroupDateDisplay refresh with the date.
            set => SetProperty(ref _groupDate, value, 
                                 () => RaisePropertyChanged(nameof(GroupDateDisplay)));
        }

        public LocalizedString GroupDateDisplay
        {
            // Each read builds a new LocalizedString whose delegate formats the local time using
            // the resource date format.
            get => new LocalizedString(() => GroupDate.LocalDateTime.ToString(AppResources.ReceiptContext_DateFormat));
        }

        public string GroupName
        {
            get => _groupName;
            set => SetProperty(ref _groupName, value);
        }

        public ObservableRangeCollection<BolViewModel> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }

        public bool Equals(BolGroupViewModel other)
        {
            // DateTimeOffset equality compares instants, so equal times with different offsets
            // still match.
            return (GroupName.Equals(other.GroupName, StringComparison.OrdinalIgnoreCase) &&
                    GroupDate.Equals(other.GroupDate));
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same case-insensitive comparer as Equals, so "A" and "a" hash alike.
                return ((GroupName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(GroupName)) * 397) ^
                       GroupDate.GetHashCode();
            }
        }
    }
}
