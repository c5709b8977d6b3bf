using System.Linq;

namespace obbeRa.Extensions
{
    public static class ModelFormattingUtils
    {
        /// <summary>
        /// "City, ST 12345", leaving out the parts that are blank.
        /// </summary>
        public static string FormatCityStateZip(string city, string state, string zip)
        {
            var stateZip = string.Join(" ", new[] { state, zip }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
            return string.Join(", ", new[] { city?.Trim(), stateZip }.Where(p => !string.IsNullOrEmpty(p)));
        }
    }
}
