/*
 * Picks the on-screen keyboard for an entry from a type string: "alpha" gives Keyboard.Text,
 * "numeric" or null gives Keyboard.Numeric, and any other text gives Keyboard.Plain, with case
 * counted in the match.
 */
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class StringToKeyboardConverter : IValueConverter
	{
		public StringToKeyboardConverter() { }

		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			switch (value?.ToString() ?? "numeric")
			{
				case "alpha":
					return Keyboard.Text;
				case "numeric":
					return Keyboard.Numeric;
				default:
					return Keyboard.Plain;
			}

		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
