/*
 * Shows a value with exactly two decimals and reads edited text back as hundredths, after
 * stripping every non-digit.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing uses NumberStyles.Any and the binding culture, so "1,234.5" in en-US becomes
            // "1234.50"; text that does not parse is returned unchanged.
            if (decimal.TryParse((value ?? "").ToString(), NumberStyles.Any, culture, out var decVal))
                return decVal.ToString("F2");

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var decimalString = Regex.Replace((value ?? "").ToString(), @"\D", "");
            //attempt conversion
            if (decimalString.Length <= 0)
            {
                return decimal.Zero;
            }

            if (!long.TryParse(decimalString, out var outValue))
            {
                return decimal.Zero;
            }

            if (outValue <= 0)
            {
                return decimal.Zero;
            }

            // For example, "12.5" gives the digits 125 and a result of 1.25, so text must carry
            // both decimals to round-trip.
            return outValue / new decimal(100.0);
        }
    }
}
