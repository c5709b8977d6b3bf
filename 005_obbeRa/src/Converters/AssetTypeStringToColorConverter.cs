/*
 * Maps an asset type string to a color by lower-casing it and switching on "tank", "vehicle" and
 * "transient". Null becomes an empty string and, like any other unmatched text, ends red;
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class AssetTypeStringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //tank, vehicle, transient
            var stringValue = (value ?? "").ToString().ToLower();
            
            // The default case sets red again, so a type such as "Trailer" or an empty value is
            // shown in red.
            var retVal = Color.Red;
            switch (stringValue)
            {
                case "tank":
                    retVal = Color.Yellow;
                    break;

                case "vehicle":
                    retVal = Color.Blue;
                    break;

                case "transient":
                    retVal = Color.Black;
                    break;

                default:
                    retVal = Color.Red;
                    break;
			}

            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
