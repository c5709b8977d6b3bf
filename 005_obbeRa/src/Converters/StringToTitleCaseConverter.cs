/*
 * Shows text in title case by lower-casing it first, so Humanizer capitalizes each word: "FRONT
 * TANK" becomes "Front Tank". Null shows as empty, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Humanizer;

namespace obbeRa.Converters
{
	public class StringToTitleCaseConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
				return string.Empty;

			return value.ToString().ToLower().Humanize(LetterCasing.Title);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
