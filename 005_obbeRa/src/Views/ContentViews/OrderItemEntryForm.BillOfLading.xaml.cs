/*
 * Extends the order item form with bindable properties that let a page pass bill-of-lading data
 * and a selection command into the bolNumber control declared in the XAML. Three of the properties
 * have change callbacks that copy the new value straight onto that control. The id list and the
 * id-to-parameter dictionary both become its ItemsSource, and the command becomes its
 * SelectedIndexChangedCommand. The titles and the default tracking item source are only stored;
 * nothing in this code reacts to them. Because two properties write the same ItemsSource,
 * whichever of them changed last decides what bolNumber lists.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using obbeRa.Controls;

namespace obbeRa.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderItemEntryForm : ContentView
    {
        /// <summary>
        /// The ids flow one way from the binding context; on change the sequence is handed to
        /// bolNumber as its ItemsSource, and a null value is passed through as null.
        /// </summary>
        public static readonly BindableProperty BillOfLadingIdsProperty =
            BindableProperty.Create(nameof(BillOfLadingIds),
                typeof(IEnumerable<int>),
                typeof(OrderItemEntryForm), null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanging: OnBillOfLadingIdsChanging,
                propertyChanged: OnBillOfLadingIdsChanged);

        /// <summary>
        /// Holds pairs of a display string and an optional int; with no callback, setting it leaves
        /// bolNumber untouched here.
        /// </summary>
        public static readonly BindableProperty BillOfLadingTrackingDisplayDefaultItemSourceProperty =
            BindableProperty.Create(nameof(BillOfLadingTrackingDisplayDefaultItemSource),
                typeof(IEnumerable<KeyValuePair<string, int?>>),
                typeof(OrderItemEntryForm), null,
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty BillOfLadingTitlesProperty =
            BindableProperty.Create(nameof(BillOfLadingTitles),
                typeof(IEnumerable<string>),
                typeof(OrderItemEntryForm), null,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Maps an int key to a command parameter; on change the whole dictionary, which enumerates
        /// as key/value pairs, replaces bolNumber's ItemsSource and overrides any list set through
        /// BillOfLadingIds.
        /// </summary>
        public static readonly BindableProperty BillOfLadingIdTrackingSelectedIndexDictionaryProperty =
            BindableProperty.Create(nameof(BillOfLadingIdTrackingSelectedIndexDictionary),
                typeof(IDictionary<int, SelectedIndexChangedCommandParameter>),
                typeof(OrderItemEntryForm), null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanging: OnBillOfLadingIdTrackingSelectedIndexDictionaryChanging,
                propertyChanged: OnBillOfLadingIdTrackingSelectedIndexDictionaryChanged);

        /// <summary>
        /// The command that bolNumber is given for selection changes; every new value, including
        /// null, is forwarded by the callback.
        /// </summary>
        public static readonly BindableProperty BillOfLadingIdSelectedIndexChangedCommandProperty =
            BindableProperty.Create(nameof(BillOfLadingIdSelectedIndexChangedCommand),
                typeof(Command<SelectedIndexChangedCommandParameter>),
                typeof(OrderItemEntryForm), null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnBillOfLadingIdSelectedIndexChanged);

#region Properties

        public IEnumerable<int> BillOfLadingIds
        {
            get => (IEnumerable<int>)this.GetValue(BillOfLadingIdsProperty);
            set => this.SetValue(BillOfLadingIdsProperty, value);
        }

        public IEnumerable<KeyValuePair<string, int?>> BillOfLadingTrackingDisplayDefaultItemSource
        {
            get => (IEnumerable<KeyValuePair<string, int?>>)this.GetValue(BillOfLadingTrackingDisplayDefaultItemSourceProperty);
            set => this.SetValue(BillOfLadingTrackingDisplayDefaultItemSourceProperty, value);
        }

        public IEnumerable<string> BillOfLadingTitles
        {
            get => (IEnumerable<string>)this.GetValue(BillOfLadingTitlesProperty);
            set => this.SetValue(BillOfLadingTitlesProperty, value);
        }

        public IDictionary<int, SelectedIndexChangedCommandParameter> BillOfLadingIdTrackingSelectedIndexDictionary
        {
            get => (IDictionary<int, SelectedIndexChangedCommandParameter>)this.GetValue(BillOfLadingIdTrackingSelectedIndexDictionaryProperty);
            set => this.SetValue(BillOfLadingIdTrackingSelectedIndexDictionaryProperty, value);
        }

        public Command<SelectedIndexChangedCommandParameter> BillOfLadingIdSelectedIndexChangedCommand
        {
            get => (Command<SelectedIndexChangedCommandParameter>)this.GetValue(BillOfLadingIdSelectedIndexChangedCommandProperty);
            set => this.SetValue(BillOfLadingIdSelectedIndexChangedCommandProperty, value);
        }
#endregion

#region BillOfLadingIds

        private static void OnBillOfLadingIdsChanging(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// The callback runs after the new value is stored; bindable is the form instance, whose
        /// XAML-generated bolNumber field receives the items.
        /// </summary>
        private static void OnBillOfLadingIdsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var items = (IEnumerable<int>)newValue;

            var control = ((OrderItemEntryForm)bindable).bolNumber;

            control.ItemsSource = items;
        }
#endregion BillOfLadingIds

#region BillOfLadingIdTrackingSelectedIndexDictionary

        private static void OnBillOfLadingIdTrackingSelectedIndexDictionaryChanging(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Follows the same pattern as the id callback, but the items are dictionary entries, e.g.
        /// a dictionary {7: p} makes bolNumber list one entry pairing key 7 with p.
        /// </summary>
        private static void OnBillOfLadingIdTrackingSelectedIndexDictionaryChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var items = (IDictionary<int, SelectedIndexChangedCommandParameter>)newValue;

            var control = ((OrderItemEntryForm)bindable).bolNumber;

            control.ItemsSource = items;
        }

        /// <summary>
        /// Assigning the command here means a later rebinding of the property also swaps the
        /// command on bolNumber.
        /// </summary>
        private static void OnBillOfLadingIdSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var command = (Command<SelectedIndexChangedCommandParameter>)newValue;

            var control = ((OrderItemEntryForm)bindable).bolNumber;

            control.SelectedIndexChangedCommand = command;
        }
#endregion
    }
}
