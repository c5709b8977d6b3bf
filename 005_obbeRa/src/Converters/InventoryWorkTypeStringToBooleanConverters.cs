/*
 * Four boolean converters used for showing or hiding parts of a view. Two compare an inventory
 * operation name with Inventory.INV_OP_PFD.OperationName and treat null as the offload operation's
 * name. The other two compare an asset type with "transient", ignoring case and treating null as
 * empty. Each Negate variant returns the opposite of its partner.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using obbeRa.Models.DataModel;

namespace obbeRa.Converters
{
    public class InventoryWorkTypeStringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True for every operation except PFD; a null value counts as offload, so it also
            // gives true.
            return !((value ?? Inventory.INV_OP_OFFLOAD.OperationName).ToString() == Inventory.INV_OP_PFD.OperationName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    public class InventoryWorkTypeStringToBooleanNegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only when the name equals the PFD operation name exactly, with case counted.
            return (value ?? Inventory.INV_OP_OFFLOAD.OperationName).ToString() == Inventory.INV_OP_PFD.OperationName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    public class AssetTypeStringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True for any asset type except "transient", so "Transient" and "TRANSIENT" both give
            // false.
            return !(value ?? "").ToString().Equals("transient", StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    public class AssetTypeStringToBooleanNegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value ?? "").ToString().Equals("transient", StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
