/*
 * Binds a TimeSpan as a whole number of minutes and back again, falling back to the current time
 * of day whenever the input cannot be used.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class TimeSpanToMinutesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt32 rounds halves to even: 90.5 minutes gives 90, and 91.5 gives 92.
            if (value is TimeSpan tValue)
                return System.Convert.ToInt32(tValue.TotalMinutes);

            return System.Convert.ToInt32(DateTime.Now.TimeOfDay.TotalMinutes);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses with the current culture; text that fails to parse yields the current time of
            // day, not an error.
            if (double.TryParse(value.ToString(), out double tValue))
                return TimeSpan.FromMinutes(tValue);

            return DateTime.Now.TimeOfDay;
        }
    }
}
