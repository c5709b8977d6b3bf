/*
 * Turns a boolean into a grid column span: true gives 1 column and false gives 2.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class BooleanToColSpanConverter : IValueConverter
	{
		public BooleanToColSpanConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-bool value gives one column.
			return ((value as bool?) ?? true) ? 1 : 2;
		}

		/// <summary>
		/// Binding back from a span is not supported, so null is returned.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
