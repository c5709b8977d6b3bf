using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	/// <summary>
	/// Negative numbers are shown in red, and all others use the default colour.
	/// </summary>
	public class NegativeNumberToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (System.Convert.ToDouble(value) < 0)
            {
                return Color.Red;
            }
            else
            {
                return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
