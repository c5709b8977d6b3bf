// Stand-in for Xamarin.CommunityToolkit's validation behaviors: each checks its input view's text as it changes and applies InvalidStyle while it is invalid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public abstract class ValidationBehavior : Behavior<InputView>
    {
        /// <summary>
        /// Valid text puts back the style the view had when the behavior was attached; the
        /// toolkit's behavior has ValidStyle and IsValid properties, which this stub lacks.
        /// </summary>
        Style validStyle;

        public Style InvalidStyle { get; set; }

        internal abstract bool Validate(string text);

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            validStyle = bindable.Style;
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (InvalidStyle != null)
            {
                ((InputView)sender).Style = Validate(e.NewTextValue) ? validStyle : InvalidStyle;
            }
        }
    }

    [ContentProperty(nameof(Children))]
    public class MultiValidationBehavior : ValidationBehavior
    {
        public IList<ValidationBehavior> Children { get; } = new List<ValidationBehavior>();

        internal override bool Validate(string text) => Children.All(c => c.Validate(text));
    }

    public class TextValidationBehavior : ValidationBehavior
    {
        internal override bool Validate(string text) => text != null;
    }

    public class EmailValidationBehavior : TextValidationBehavior
    {
        internal override bool Validate(string text) => text != null && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    public class UriValidationBehavior : TextValidationBehavior
    {
        /// <summary>
        /// Only absolute URIs pass here; the toolkit's behavior has a UriKind property that also
        /// accepts relative ones by default.
        /// </summary>
        internal override bool Validate(string text) => Uri.TryCreate(text, UriKind.Absolute, out _);
    }

    public class NumericValidationBehavior : ValidationBehavior
    {
        public double MinimumValue { get; set; } = double.NegativeInfinity;

        public double MaximumValue { get; set; } = double.PositiveInfinity;

        public int MinimumDecimalPlaces { get; set; }

        public int MaximumDecimalPlaces { get; set; } = int.MaxValue;

        internal override bool Validate(string text)
        {
            if (!double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var value))
            {
                return false;
            }
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var index = text.LastIndexOf(separator, StringComparison.Ordinal);
            var places = index < 0 ? 0 : text.Length - index - separator.Length;
            return value >= MinimumValue && value <= MaximumValue && places >= MinimumDecimalPlaces && places <= MaximumDecimalPlaces;
        }
    }
}
