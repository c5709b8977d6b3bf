/*
 * Forwards PropertyChanged from each item as ItemPropertyChanged, with the item's index. Every
 * path that adds, replaces, removes or clears items hooks or unhooks the item's handler, so only
 * items that are currently in the collection report changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace obbeRa.Components
{
    /// <summary>
    /// An ObservableCollection that also reports property changes of its items.
    /// </summary>
    public class FullyObservableCollection<T> : ObservableCollection<T>
    {
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

        public FullyObservableCollection()
        {
        }

        public FullyObservableCollection(IEnumerable<T> items) : base(items)
        {
            // Items passed to the base constructor do not go through InsertItem, so they are
            // hooked here.
            foreach (var item in Items)
                Hook(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            // Each item goes through Add, which raises one CollectionChanged per item.
            foreach (var item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Hook(item);
        }

        protected override void SetItem(int index, T item)
        {
            // The outgoing item is unhooked before it is replaced, so it stops raising events once
            // it has left the collection.
            Unhook(this[index]);
            base.SetItem(index, item);
            Hook(item);
        }

        protected override void RemoveItem(int index)
        {
            Unhook(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // The items are unhooked while they can still be reached, before base.ClearItems
            // empties the list.
            foreach (var item in Items)
                Unhook(item);
            base.ClearItems();
        }

        private void Hook(T item)
        {
            if (item is INotifyPropertyChanged notifying)
                notifying.PropertyChanged += OnItemPropertyChanged;
        }

        private void Unhook(T item)
        {
            if (item is INotifyPropertyChanged notifying)
                notifying.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IndexOf finds the first equal item, so with duplicates the index is that of the
            // first copy. An item added twice is hooked twice and reports each change twice.
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs(IndexOf((T)sender), e.PropertyName));
        }
    }

    public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public ItemPropertyChangedEventArgs(int collectionIndex, string propertyName) : base(propertyName)
        {
            CollectionIndex = collectionIndex;
        }

        public int CollectionIndex { get; }
    }
}
