/*
 * Inverts a boolean in both directions, so it fits two-way bindings; a null or non-bool value
 * makes the cast throw.
 */
using System;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class NegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }
    }
}
