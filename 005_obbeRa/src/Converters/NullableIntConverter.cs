/*
 * Shows a nullable int as text, with null shown as empty, and parses edited text back. Empty text,
 * text with decimals such as "2.5", or a number beyond Int32 range gives null.
 */
using System;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class NullableIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = value as int?;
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
            var val = default(int?);
            if(Int32.TryParse(input, out var tmpVal))
            {
                val = tmpVal;
            }
            return val;
        }
    }
}
