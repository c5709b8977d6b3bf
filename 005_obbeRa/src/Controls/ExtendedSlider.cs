/*
 * Slider that snaps every new value to the nearest multiple of StepValue.
 */
using System;
using Xamarin.Forms;

namespace obbeRa.Controls
{
    public class ExtendedSlider : Slider
    {
        public double StepValue {
            get { return (double)GetValue(CurrentStepValueProperty); }
            set { SetValue(CurrentStepValueProperty, value); }
        }

        /// <summary>
        /// Registered under the XAML name StepValue, with a default step of 1.0.
        /// </summary>
        public static readonly BindableProperty CurrentStepValueProperty = BindableProperty.Create("StepValue", typeof(double), typeof(ExtendedSlider), 1.0, BindingMode.OneWay, null, null, null, null, null);

        public ExtendedSlider ()
        {
            ValueChanged += OnSliderValueChanged;
        }

        /// <summary>
        /// Updates the slider value based on increments defined in step value
        /// </summary>
        private void OnSliderValueChanged (object sender, ValueChangedEventArgs e)
        {
            // For example, a step of 0.5 and a new value of 1.3 give 2.6 steps, rounded to 3, so
            // Value becomes 1.5. Math.Round rounds halves to even, so 2.5 steps becomes 2. Setting
            // Value raises ValueChanged again, but the snapped value then rounds to itself.
            var newStep = Math.Round (e.NewValue / StepValue);
            Value = newStep * StepValue;
        }
    }
}
