using Xamarin.Forms;

namespace obbeRa.Controls
{
    public class TortaroPicker : Picker
    {
        /// <summary>
        /// If picker_items.Count exactly equals 1 then it will direcly select it without opening dialog (Useful in cases where the picker item would not anyway be pickable)
        /// </summary>
        public bool SelectWhenSingleOption
        {
            get => (bool)GetValue(SelectWhenSingleOptionProperty);
            set => SetValue(SelectWhenSingleOptionProperty, value);
        }

        /// <summary>
        /// Define the property SelectWhenSingleOption as bindable
        /// </summary>
        public static readonly BindableProperty SelectWhenSingleOptionProperty =
            BindableProperty.Create("SelectWhenSingleOption", typeof(bool), typeof(TortaroPicker), false, BindingMode.TwoWay, null, null, null, null, null);

        /// <summary>
        /// Auto-selection happens only when the binding context changes. Setting ItemsSource or
        /// SelectWhenSingleOption afterwards does not select anything by itself.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null ItemsSource makes the count check false, so nothing is selected.
            if (this.ItemsSource?.Count == 1 && SelectWhenSingleOption)
                this.SetValue(SelectedIndexProperty, 0);
        }
    }
}
