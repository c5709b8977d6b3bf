/*
 * Two-way converter between a nullable DateTime and text. Convert formats the date with the
 * converter parameter as the format string and falls back to the general "g" pattern; null gives
 * an empty string. ConvertBack returns null when the text does not parse, so a cleared entry
 * clears the date.
 */
using System;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class NullableDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = value as DateTime?;
            if (val.HasValue)
            {
                /* Read the string format from converter parameter */
                return ParseDate(val.Value, parameter);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var input = value as string;
            DateTime? val = null;
            DateTime tmpDate = DateTime.MinValue;
            // TryParse uses the current culture, not the culture argument passed by the binding.
            if (DateTime.TryParse(input, out tmpDate))
            {
                val = tmpDate;
            }

            return val;
        }

        private string ParseDate(DateTime date, object parameter)
        {
            if (parameter == null || string.IsNullOrEmpty(parameter.ToString()))
                return date.ToString("g");

            var format = parameter.ToString();
            var resultDate = "";
            // An invalid format string makes ToString throw FormatException; the error is written
            // to the console and "g" is used instead.
            try
            {
                resultDate = date.ToString(format);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error parsing string format ({0}): {1}", format, error);
                resultDate = date.ToString("g");
            }
            return resultDate;
        }
    }
}
