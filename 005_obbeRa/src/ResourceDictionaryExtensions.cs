using System.Collections.Generic;
using Xamarin.Forms;

namespace obbeRa
{
    public static class ResourceDictionaryExtensions
    {
        /// <summary>
        /// Finds a key in the dictionary or in the dictionaries merged into it (App.xaml and
        /// StyleInitializer merge theirs), which the indexer does not search.
        /// </summary>
        public static object FindResource(this ResourceDictionary resources, string key)
        {
            if (resources.TryGetValue(key, out var value))
            {
                return value;
            }
            throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
        }
    }
}
