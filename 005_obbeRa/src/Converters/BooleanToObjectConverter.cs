/*
 * Picks TrueValue or FalseValue for a boolean binding. Either value that is a string is first
 * treated as a key into LocalizationResourceManager.Current, and the looked-up text is returned
 * instead; a non-bool input yields null.
 */
using System;
using System.Globalization;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class BooleanToObjectConverter : IValueConverter
	{
		public object TrueValue { get; set; }
		public object FalseValue { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is bool))
				return null;
			bool boolValue = (bool)value;
			object trueValueR = TrueValue;
			object falseValueR = FalseValue;
			if (TrueValue is string transKeyT)
			{
				// If the lookup throws, the raw string itself is used, so a literal such as "Yes"
				// still shows.
				try
				{
					trueValueR = LocalizationResourceManager.Current[transKeyT];

				}
				catch
				{
					trueValueR = TrueValue;
				}
			}
			if (FalseValue is string transKeyF)
			{
				try
				{
					falseValueR = LocalizationResourceManager.Current[transKeyF];

				}
				catch
				{
					falseValueR = FalseValue;
				}

			}
			return (boolValue) ? trueValueR : falseValueR;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
