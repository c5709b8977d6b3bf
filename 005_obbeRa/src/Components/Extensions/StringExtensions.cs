/*
 * Standalone string and dictionary helpers: clipping substrings, making random codes, parsing
 * whole numbers and fractions, checking address lists, matching hosted server URLs, looking up
 * keys ignoring case, comparing orders of magnitude and converting UTC times to local time. The
 * one-length SafeSubstring and CaseInsensitiveContainsKey delegate to their fuller forms, both
 * magnitude overloads share Magnitude, and the one shared Random is locked while it is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace obbeRa.Components.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Shared by all callers; RandomString locks it because Random is not thread-safe.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// IsSaasUrl matches the parsed host against these, ignoring case.
        /// </summary>
        private static readonly string[] SaasHosts = { "mh-est.example", "mh-cst.example", "mh-mst.example", "mh-pst.example", "mh-akst.example" };

        /// <summary>
        /// Resource texts keep line breaks and tabs as the two characters "\n", "\r", "\t".
        /// </summary>
        public static string UnescapeFormattingCharacters(this string value)
        {
            // Carriage returns are replaced first, then line feeds, then tabs; a null value stays
            // null.
            return value?.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
        }

        public static string RemoveNonAlphanumericCharacters(this string value)
        {
            return value == null ? null : new string(value.Where(char.IsLetterOrDigit).ToArray());
        }

        public static string SafeSubstring(this string value, int length)
        {
            // Gives the first length characters, or the whole string when it is shorter; null
            // stays null.
            return value.SafeSubstring(0, length);
        }

        /// <summary>
        /// Substring that clips start and length to the string instead of throwing.
        /// </summary>
        public static string SafeSubstring(this string value, int startIndex, int length)
        {
            if (value == null)
                return null;

            // Start is clamped to 0..Length, so a start past the end gives an empty string rather
            // than an exception.
            startIndex = Math.Max(0, Math.Min(startIndex, value.Length));
            // Example: "abcdef" with start 4 and length 10 takes min(10, 2) = 2 characters, giving
            // "ef"; a negative length gives "".
            return value.Substring(startIndex, Math.Max(0, Math.Min(length, value.Length - startIndex)));
        }

        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var builder = new StringBuilder(length);
            lock (random)
            {
                // Each character is drawn uniformly from the 36 uppercase letters and digits;
                // length 0 gives "".
                for (var i = 0; i < length; i++)
                    builder.Append(chars[random.Next(chars.Length)]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads a whole number, a fraction or both ("12", "3/4", "12 3/4"). Throws FormatException
        /// on anything else.
        /// </summary>
        public static double ParseDoubleFromString(this string value)
        {
            // Example: "12 3/4" splits into "12" and "3/4", which add to 12.75; extra spaces are
            // ignored, and null or blank input throws.
            var parts = (value ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Length > 2)
                throw new FormatException($"'{value}' is not a number");

            double result = 0;
            foreach (var part in parts)
            {
                var fraction = part.Split('/');
                // A part with more than one slash, such as "1/2/3", goes to double.Parse as a
                // whole and throws.
                if (fraction.Length == 2)
                {
                    // double.Parse uses the current culture; a zero denominator is rejected
                    // instead of adding infinity to the result.
                    var denominator = double.Parse(fraction[1]);
                    if (denominator == 0)
                        throw new FormatException($"'{value}' is not a number");
                    result += double.Parse(fraction[0]) / denominator;
                }
                else
                    result += double.Parse(part);
            }
            return result;
        }

        public static bool IsValidEmailAddressDelimitedList(this string value, char delimiter)
        {
            // Empty entries between delimiters, such as a trailing delimiter, are dropped; the
            // list is valid only if at least one address remains and every address matches.
            var addresses = (value ?? "").Split(delimiter).Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
            return addresses.Any() && addresses.All(a => Regex.IsMatch(a, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"));
        }

        /// <summary>
        /// True for the hosted servers that the default-URL setting picks by time zone.
        /// </summary>
        public static bool IsSaasUrl(this string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                url = $"https://{url}";
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && SaasHosts.Contains(uri.Host, StringComparer.OrdinalIgnoreCase);
        }

        public static bool CaseInsensitiveTryGetValue<TValue>(this IDictionary<string, TValue> dictionary, string key, out TValue value)
        {
            // The exact lookup comes first. A linear scan runs only when it misses, and takes the
            // first key in enumeration order that matches ignoring case.
            if (dictionary.TryGetValue(key, out value))
                return true;

            var match = dictionary.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
            if (match == null)
                return false;

            value = dictionary[match];
            return true;
        }

        public static bool CaseInsensitiveContainsKey<TValue>(this IDictionary<string, TValue> dictionary, string key)
        {
            return dictionary.CaseInsensitiveTryGetValue(key, out _);
        }

        /// <summary>
        /// Difference of the decimal orders of magnitude (10 vs 100 gives -1); 0 counts as magnitude 0.
        /// </summary>
        public static int OrderOfMagnitudeDifference(this double value, double other)
        {
            return Magnitude(value) - Magnitude(other);
        }

        public static int OrderOfMagnitudeDifference(this decimal value, decimal other)
        {
            // The decimals are converted to double before logarithms are taken.
            return Magnitude((double)value) - Magnitude((double)other);
        }

        private static int Magnitude(double value)
        {
            // Example: 250 gives floor(2.397) = 2 and 0.05 gives -2, so their difference is 4;
            // negative values use their absolute value.
            return value == 0 ? 0 : (int)Math.Floor(Math.Log10(Math.Abs(value)));
        }

        /// <summary>
        /// The device's local time for a UTC time; other times are already local.
        /// </summary>
        public static DateTime ToTabletTime(this DateTime dateTime)
        {
            // Local and Unspecified times are returned unchanged.
            return dateTime.Kind == DateTimeKind.Utc ? dateTime.ToLocalTime() : dateTime;
        }
    }
}
