/*
 * Generic lookup converter that maps a key of type T to a value of type U through ValuesMapping,
 * and maps a value back to the first key whose entry equals it. A null mapping or a missing entry
 * yields the default of the target type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace obbeRa.Converters
{
    public class DictionaryToValueConverter<T, U> : IValueConverter
    {
        public IDictionary<T, U> ValuesMapping { get; set; }

        public object Convert(object key, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            if (ValuesMapping != null)
            {
                // The cast throws when the bound value is not a T, for example null when T is a
                // value type.
                var enumVal = (T)key;
                if (ValuesMapping.ContainsKey(enumVal))
                {
                    return ValuesMapping[enumVal];
                }
                else
                    return default(U);
            }

            return default(U);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            if (ValuesMapping != null)
            {
                U valueU = (U)value;
                // When several keys share one value, the dictionary's enumeration order decides
                // which key is returned.
                var filtered = ValuesMapping.Where(kvp => kvp.Value.Equals(valueU));
                if (filtered.Any())
                    return filtered.First().Key;
                else
                    return default(T);
            }
            return default(T);
        }
    }
}
