using obbeRa.Resources;

namespace obbeRa.Helpers
{
    public static class TranslationExtensions
    {
        /// <summary>
        /// The text of a resource key in the current culture, or the key itself when it has none.
        /// </summary>
        public static string Translate(this string key)
        {
            return AppResources.ResourceManager.GetString(key, AppResources.Culture) ?? key;
        }
    }
}
