/*
 * Two converters highlight products that have no product type. The label is cut before its first
 * '(' and trimmed; when it reads exactly "NO PRODUCT TYPE", the background turns red and the text
 * white. Any other label gets Color.Default from both converters.
 */
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using obbeRa.Views;
using obbeRa.Components.Extensions;
using System;
using Xamarin.Forms;
using System.Globalization;

namespace obbeRa.Converters
{
    public class ProductStringToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = (value ?? "").ToString();
            var ind = stringValue.IndexOf('(');
            // When the label has no '(', the index is set to 0 instead of being left at -1 before
            // SafeSubstring is called.
            if (ind < 0) ind = 0;

            // For "NO PRODUCT TYPE (123)" the index is 16, just after "NO PRODUCT TYPE ", and
            // trimming removes the trailing space.
            var productNameString = stringValue.SafeSubstring(0, ind).Trim() ?? "";

            if (productNameString == "NO PRODUCT TYPE")
                return Color.Red;
            else
                return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    public class ProductStringToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = (value ?? "").ToString();
            var ind = stringValue.IndexOf('(');
            if(ind < 0) ind = 0;

            // Uses the same cut and comparison as the background converter, so the text and
            // background colors change together.
            var productNameString = stringValue.SafeSubstring(0, ind).Trim() ?? "";

            if (productNameString == "NO PRODUCT TYPE")
                return Color.White;
            else
                return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
