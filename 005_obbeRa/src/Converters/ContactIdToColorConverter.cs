/*
 * Colors a CustomerContact: a contact without an ID that was not created on the mobile device gets
 * StyleInitializer.AccentColor. Every other case, including null or non-contact input, gets
 * StyleInitializer.PrimaryColor.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using obbeRa.Models.DataModel;

namespace obbeRa.Converters
{
	public class ContactIdToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var newContact = value as CustomerContact;
			if (newContact != null)
			{
				if (!newContact.ID.HasValue && newContact.CreatedOnMobile)
					return StyleInitializer.PrimaryColor;
				if (!newContact.ID.HasValue && !newContact.CreatedOnMobile)
					return StyleInitializer.AccentColor;
			}

			return StyleInitializer.PrimaryColor;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
