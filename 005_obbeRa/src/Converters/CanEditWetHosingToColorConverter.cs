/*
 * Shows an editable wet-hosing field with a transparent background and a read-only one in
 * SaddleBrown; System.Convert.ToBoolean treats null as false and also accepts the strings "True"
 * and "False".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class CanEditWetHosingToColorConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (System.Convert.ToBoolean(value))
			{
				return Color.Transparent;
			}
			else
			{
				return Color.SaddleBrown;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
