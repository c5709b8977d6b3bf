/*
 * Maps an item subgroup name to a color read from the "item_subgroup_color_map" preference. The
 * preference text is parsed into a static dictionary shared by every instance, and it is parsed
 * again only when the stored string differs from the last one seen. A changed setting therefore
 * takes effect on the next conversion. Names are compared upper-cased, and unknown names give
 * Transparent.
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
    public class ItemSubGroupStringToColorConverter : IValueConverter
    {
        static string colorMapString = "";
        static Dictionary<string, Color> colorMap = new Dictionary<string, Color>();
        public ItemSubGroupStringToColorConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = (value ?? "").ToString().ToUpperInvariant();
            var colorMapPreference = Preferences.Get("item_subgroup_color_map", "");

            if (!colorMapString.Equals(colorMapPreference))
            {
                colorMap.Clear();
                colorMapString = colorMapPreference;
                if (!string.IsNullOrEmpty(colorMapString))
                {
                    // Entries are separated by '|' and each one is name:color, for example
                    // "DIESEL:FF0000|OIL:#00FF00"; an entry with no ':' or more than one is
                    // skipped.
                    List<string> list = new List<string>(colorMapPreference.Split('|'));
                    list.ForEach(x => { 
                        string[] temp = x.Split(':');
                        if (temp.Length == 2)
                        {
                            string tempColor = temp[1];
                            // Colors shorter than six characters are skipped, and a '#' is added
                            // in front when missing before SafeSubstring(7) shortens the text.
                            if(tempColor.Length < 6){
                                return;
                            }
                            if(!tempColor.StartsWith("#", StringComparison.OrdinalIgnoreCase)){
                                tempColor = "#" + tempColor;
                            }
                            tempColor = tempColor.SafeSubstring(7);
                            // If Color.FromHex throws, that entry is ignored; a later entry with
                            // the same name overwrites an earlier one.
                            try{
                                var color = Color.FromHex(tempColor);
                                colorMap[temp[0].ToUpperInvariant()] = color;
                            }catch{

                            }
                            
                        }
                    });
                }
            }

            if(colorMap.CaseInsensitiveTryGetValue(stringValue, out Color returnColor))
            {
                return returnColor;
            }else{
                return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
