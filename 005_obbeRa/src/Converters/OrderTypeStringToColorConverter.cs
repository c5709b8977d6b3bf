/*
 * Maps an order type name to a color set in the "order_type_color_map" preference. The preference
 * is read on every conversion but parsed into a static dictionary only when its text differs from
 * the cached copy. All instances therefore share one map and pick up changes on their next call.
 * Lookup uses the upper-cased name and returns Transparent when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Essentials;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;

namespace obbeRa.Converters
{
    public class OrderTypeStringToColorConverter : IValueConverter
    {
        static string colorMapString = "";
        static Dictionary<string, Color> colorMap = new Dictionary<string, Color>();
        public OrderTypeStringToColorConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = (value ?? "").ToString().ToUpperInvariant();
            var tempSettings = Preferences.Get("order_type_color_map", "");
            if (!colorMapString.Equals(tempSettings))
            {
                colorMap.Clear();
                colorMapString = tempSettings;
                if (!string.IsNullOrEmpty(colorMapString))
                {
                    // The setting holds '|'-separated name:color pairs, for example
                    // "PICKUP:00AA00|RUSH:#FF0000"; a pair with no colon or more than one is
                    // ignored.
                    List<string> list = new List<string>(tempSettings.Split('|'));
                    list.ForEach(x =>
                    {
                        string[] temp = x.Split(':');
                        if (temp.Length == 2)
                        {
                            string tempColor = temp[1];
                            // Values under six characters are dropped. Other values get a leading
                            // '#' when it is absent and are shortened by SafeSubstring(7) before
                            // parsing.
                            if (tempColor.Length < 6)
                            {
                                return;
                            }
                            if (!tempColor.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                            {
                                tempColor = "#" + tempColor;
                            }

                            tempColor = tempColor.SafeSubstring(7);
                            // Text that makes Color.FromHex throw skips that pair, and a name that
                            // appears twice keeps the color of its last entry.
                            try
                            {
                                var color = Color.FromHex(tempColor);
                                colorMap[temp[0].ToUpperInvariant()] = color;
                            }catch
                            {

                            }
                        }
                    });
                }
            }

            if (colorMap.CaseInsensitiveTryGetValue(stringValue, out Color returnColor))
            {
                return returnColor;
            }
            else
            {
                return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
