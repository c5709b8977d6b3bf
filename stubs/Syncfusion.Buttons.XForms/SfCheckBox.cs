// Stand-in for Syncfusion's ToggleButton and SfCheckBox: a click toggles IsChecked (through null when three-state) and raises StateChanged.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; internal set; }
    }

    public class ToggleButton : SfButton
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool?), typeof(ToggleButton), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((ToggleButton)b).StateChanged?.Invoke(b, new StateChangedEventArgs { IsChecked = (bool?)n }));
        public static readonly BindableProperty IsThreeStateProperty = BindableProperty.Create("IsThreeState", typeof(bool), typeof(ToggleButton), false);

        public ToggleButton()
        {
            Clicked += (s, e) => IsChecked = IsChecked == true ? (IsThreeState ? (bool?)null : false) : IsChecked == null ? false : true;
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public bool IsThreeState { get => (bool)GetValue(IsThreeStateProperty); set => SetValue(IsThreeStateProperty, value); }
    }

    /// <summary>
    /// Nothing here draws a box or check mark, so it looks like a plain button; Syncfusion's
    /// SfCheckBox draws a box beside its text.
    /// </summary>
    public class SfCheckBox : ToggleButton
    {
    }
}
