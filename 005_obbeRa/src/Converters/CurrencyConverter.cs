/*
 * Formats a number as currency text in the current culture and reads typed text back as a decimal
 * counted in cents.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // decimal.TryParse fails on null, empty or non-numeric input, because "" cannot be
            // parsed; such input is shown as zero.
            return decimal.TryParse((value ?? "").ToString(), out var amount) ? amount.ToString("C") : decimal.Zero.ToString("C");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack keeps only the digits and divides by 100, so "$12.34" gives 1234 and
            // then 12.34, and "-5" gives 5 and then 0.05. Separators and signs are dropped
            // wherever they appear.
            var decimalString = Regex.Replace((value ?? "").ToString(), @"\D", "");
            //attempt conversion
            if (decimalString.Length <= 0)
            {
                return decimal.Zero;
            }

            // A digit string too long for a long fails to parse and gives zero, as does a string
            // of only zeros.
            if (!long.TryParse(decimalString,out var outValue))
            {
                return decimal.Zero;
            }

            if (outValue <= 0)
            {
                return decimal.Zero;
            }

            return outValue / new decimal(100.0);
        }
    }
}
