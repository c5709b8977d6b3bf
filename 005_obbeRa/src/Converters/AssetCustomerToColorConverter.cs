/*
 * Colors an asset row by comparing its customer Guid with the CustomerRefId of the
 * UndeliveredAssetsPageViewModel bound to the page given as converter parameter: a different
 * customer gives SaddleBrown and every other case gives Transparent.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
	public class AssetCustomerToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var returnVal = Color.Transparent;
			if (value is Guid customerId)
			{
				// The page must be passed as ConverterParameter; without it every value stays
				// Transparent.
				if (parameter is ContentPage page)
				{
					if (page.BindingContext is ViewModels.UndeliveredAssetsPageViewModel viewModel)
					{
						if (!customerId.Equals(viewModel.CustomerRefId))
							return Color.SaddleBrown;
					}
				}

			}
			return returnVal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
