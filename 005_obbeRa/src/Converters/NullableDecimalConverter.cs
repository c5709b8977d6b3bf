/*
 * Shows a nullable decimal as text, with null shown as empty, and parses edited text back. Empty
 * or unparseable text gives null, so the field can be cleared. Both directions use the current
 * culture rather than the culture argument.
 */
using System;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class NullableDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = value as decimal?;
            var passVal = string.Empty;
            if (val.HasValue)
            {
                passVal = val.Value.ToString();
            }
            return passVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var input = value as string;
            var val = default(decimal?);
            decimal tmpVal;
            if(decimal.TryParse(input, out tmpVal))
            {
                val = tmpVal;
            }
            return val;
        }
    }
}
