/*
 * Underlines text when the bound boolean is true and removes any decoration otherwise. The value
 * must be a bool, because the cast throws on null or any other type, and ConvertBack throws
 * NotSupportedException.
 */
using System;
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class InventoryAdjustmentDecorationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return TextDecorations.Underline;
            }
            return TextDecorations.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
