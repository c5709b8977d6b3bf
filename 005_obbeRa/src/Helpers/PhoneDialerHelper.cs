/*
 * Checks text against a US-style phone pattern and opens the platform dialer only for matches.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

namespace obbeRa.Helpers
{
    public class PhoneDialerHelper
    {
        /// <summary>
        /// The area code, optionally in parentheses, and the exchange both begin with 2-9, with an
        /// optional space, '-', '.' or ',' between groups. The pattern is unanchored, so "call
        /// 312-555-0100 now" passes.
        /// </summary>
        public static readonly string REGEX_US_PATTERN = @"(\([2-9]\d\d\)|[2-9]\d\d) ?[-.,]? ?[2-9]\d\d ?[-.,]? ?\d{4}";

        public PhoneDialerHelper()
        {
        }

        public static bool ValidateNumber(string phoneNumber)
        {
            Regex regex = new Regex(REGEX_US_PATTERN);
            return regex.IsMatch(phoneNumber);
        }

        public static void LaunchPhoneDialer(string phoneNumber)
        {
            if (ValidateNumber(phoneNumber))
            {
                // Exceptions from the dialer are swallowed; only a failed match surfaces, as
                // FormatException.
                try
                {
                    PhoneDialer.Open(phoneNumber);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                throw new FormatException(string.Format("The passed value {0} is not a valid phone number.", phoneNumber));
            }
        }
    }
}
