// Stand-in for Syncfusion's SfNumericTextBox: an Entry that parses its text into Value and formats Value back into its text.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public enum Parsers
    {
        Double,
        Decimal
    }

    public enum ValueChangeMode
    {
        OnLostFocus,
        OnKeyFocus
    }

    public class SfNumericTextBox : Entry
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(SfNumericTextBox), null, BindingMode.TwoWay, propertyChanged: OnFormatChanged);
        public static readonly BindableProperty AllowNullProperty = BindableProperty.Create("AllowNull", typeof(bool), typeof(SfNumericTextBox), false);
        public static readonly BindableProperty FormatStringProperty = BindableProperty.Create("FormatString", typeof(string), typeof(SfNumericTextBox), "N", propertyChanged: OnFormatChanged);
        public static readonly BindableProperty MaximumNumberDecimalDigitsProperty = BindableProperty.Create("MaximumNumberDecimalDigits", typeof(int), typeof(SfNumericTextBox), 2, propertyChanged: OnFormatChanged);
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create("Minimum", typeof(object), typeof(SfNumericTextBox), null);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create("Maximum", typeof(object), typeof(SfNumericTextBox), null);
        public static readonly BindableProperty ParserModeProperty = BindableProperty.Create("ParserMode", typeof(Parsers), typeof(SfNumericTextBox), Parsers.Double);
        public static readonly BindableProperty SelectAllOnFocusProperty = BindableProperty.Create("SelectAllOnFocus", typeof(bool), typeof(SfNumericTextBox), false);
        public static readonly BindableProperty ValueChangeModeProperty = BindableProperty.Create("ValueChangeMode", typeof(ValueChangeMode), typeof(SfNumericTextBox), ValueChangeMode.OnLostFocus);
        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create("TextAlignment", typeof(TextAlignment), typeof(SfNumericTextBox), TextAlignment.Start, propertyChanged: (b, o, n) => ((SfNumericTextBox)b).HorizontalTextAlignment = (TextAlignment)n);

        private bool updating;

        public SfNumericTextBox()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += (s, e) =>
            {
                if (ValueChangeMode == ValueChangeMode.OnKeyFocus)
                {
                    Commit(false);
                }
            };
            Focused += (s, e) =>
            {
                if (SelectAllOnFocus)
                {
                    CursorPosition = 0;
                    SelectionLength = Text?.Length ?? 0;
                }
            };
            Completed += (s, e) => Commit(true);
            Unfocused += (s, e) => Commit(true);
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool AllowNull { get => (bool)GetValue(AllowNullProperty); set => SetValue(AllowNullProperty, value); }
        public string FormatString { get => (string)GetValue(FormatStringProperty); set => SetValue(FormatStringProperty, value); }
        public int MaximumNumberDecimalDigits { get => (int)GetValue(MaximumNumberDecimalDigitsProperty); set => SetValue(MaximumNumberDecimalDigitsProperty, value); }
        public object Minimum { get => GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public object Maximum { get => GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public Parsers ParserMode { get => (Parsers)GetValue(ParserModeProperty); set => SetValue(ParserModeProperty, value); }
        public bool SelectAllOnFocus { get => (bool)GetValue(SelectAllOnFocusProperty); set => SetValue(SelectAllOnFocusProperty, value); }
        public ValueChangeMode ValueChangeMode { get => (ValueChangeMode)GetValue(ValueChangeModeProperty); set => SetValue(ValueChangeModeProperty, value); }
        public TextAlignment TextAlignment { get => (TextAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }

        private static void OnFormatChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfNumericTextBox)bindable;
            if (!box.updating)
            {
                box.ShowValue();
            }
        }

        private void ShowValue()
        {
            updating = true;
            var format = FormatString ?? string.Empty;
            if (format.Length == 1)
            {
                format += MaximumNumberDecimalDigits;
            }
            Text = Value == null ? string.Empty : Convert.ToDecimal(Value, CultureInfo.InvariantCulture).ToString(format, CultureInfo.CurrentCulture);
            updating = false;
        }

        private void Commit(bool reformat)
        {
            if (updating)
            {
                return;
            }
            decimal? number = null;
            if (!string.IsNullOrWhiteSpace(Text))
            {
                if (!decimal.TryParse(Text, NumberStyles.Any, CultureInfo.CurrentCulture, out var parsed))
                {
                    if (reformat)
                    {
                        ShowValue();
                    }
                    return;
                }
                number = parsed;
            }
            else if (!AllowNull)
            {
                number = 0m;
            }
            if (number.HasValue)
            {
                var value = Math.Round(number.Value, Math.Max(0, MaximumNumberDecimalDigits));
                if (Minimum != null)
                {
                    value = Math.Max(value, Convert.ToDecimal(Minimum, CultureInfo.InvariantCulture));
                }
                if (Maximum != null)
                {
                    value = Math.Min(value, Convert.ToDecimal(Maximum, CultureInfo.InvariantCulture));
                }
                number = value;
            }
            updating = true;
            Value = number.HasValue ? ParserMode == Parsers.Decimal ? number.Value : (object)(double)number.Value : null;
            updating = false;
            if (reformat)
            {
                ShowValue();
            }
        }
    }
}
