// Stand-in for Xamarin.CommunityToolkit's ObservableRangeCollection: adds or removes many items with one notification.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Always raises Reset here, even when no items are added; the toolkit's AddRange by
        /// default raises one Add with the new items, and nothing when there are none.
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            CheckReentrancy();
            foreach (var item in collection)
            {
                Items.Add(item);
            }
            RaiseReset();
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            CheckReentrancy();
            foreach (var item in collection)
            {
                Items.Remove(item);
            }
            RaiseReset();
        }

        void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
