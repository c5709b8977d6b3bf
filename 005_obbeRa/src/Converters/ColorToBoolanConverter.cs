/*
 * Turns a Color into a boolean that is false only for Color.Transparent. Any input that is not a
 * Color, null included, yields true, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class ColorToBoolanConverter : IValueConverter
	{
		public ColorToBoolanConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Color)
			{
				var color = (Color)value;
				return !(color == Color.Transparent);
			}
			return true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
