/*
 * Pins the output of the app's string, number, dictionary and address helpers and of the receipt
 * template translator, using table-driven cases that each state the exact result or exception for
 * one input. The tests share no state.
 */
using System;
using System.Collections.Generic;
using EvveMex.CPLTemplates;
using obbeRa.Components.Extensions;
using obbeRa.Extensions;
using Xunit;

namespace obbeRa.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void Resource_escapes_become_line_breaks_and_tabs()
        {
            Assert.Equal("Load items:\n\tDiesel", "Load items:\\n\\tDiesel".UnescapeFormattingCharacters());
            Assert.Null(((string)null).UnescapeFormattingCharacters());
        }

        [Theory]
        [InlineData("Truck 12", 5, "Truck")]
        [InlineData("Truck", 12, "Truck")]
        [InlineData(null, 3, null)]
        public void SafeSubstring_clips_instead_of_throwing(string value, int length, string expected)
        {
            Assert.Equal(expected, value.SafeSubstring(length));
        }

        [Fact]
        public void SafeSubstring_clips_a_start_past_the_end()
        {
            // A start of 5 on a 3-character string gives an empty string instead of throwing. A
            // length of 10 from index 1 is clipped to the "bc" that remains.
            Assert.Equal("", "abc".SafeSubstring(5, 2));
            Assert.Equal("bc", "abc".SafeSubstring(1, 10));
        }

        [Theory]
        [InlineData("12", 12)]
        [InlineData("3/4", 0.75)]
        [InlineData("12 3/4", 12.75)]
        public void Stick_readings_parse_whole_numbers_and_fractions(string text, double expected)
        {
            // The last argument compares to six decimal places. "12 3/4" is the whole 12 plus 3/4,
            // which is 12.75.
            Assert.Equal(expected, text.ParseDoubleFromString(), 6);
        }

        [Theory]
        [InlineData("")]
        [InlineData("12 3/0")]
        [InlineData("twelve")]
        [InlineData("1 2 3")]
        public void A_bad_stick_reading_throws_a_format_error(string text)
        {
            // An empty string, a zero denominator, words and three space-separated parts each
            // raise FormatException rather than returning a number.
            Assert.Throws<FormatException>(() => text.ParseDoubleFromString());
        }

        [Theory]
        [InlineData("a@b.com", true)]
        [InlineData("a@b.com; c@d.org;", true)]
        [InlineData("a@b.com;not-an-address", false)]
        [InlineData(" ; ", false)]
        public void Receipt_email_lists_need_every_address_valid(string list, bool expected)
        {
            Assert.Equal(expected, list.IsValidEmailAddressDelimitedList(';'));
        }

        [Theory]
        [InlineData("https://mh-cst.example", true)]
        [InlineData("mh-pst.example/sync", true)]
        [InlineData("http://127.0.0.1:5000", false)]
        [InlineData("", false)]
        public void Only_the_hosted_servers_are_saas(string url, bool expected)
        {
            Assert.Equal(expected, url.IsSaasUrl());
        }

        [Theory]
        [InlineData(12345, 12399, 0)]
        [InlineData(123450, 12345, 1)]
        [InlineData(1234, 12345, -1)]
        [InlineData(0, 5, 0)]
        public void Odometer_magnitudes_are_compared(double entered, double previous, int expected)
        {
            Assert.Equal(expected, entered.OrderOfMagnitudeDifference(previous));
        }

        [Fact]
        public void Colour_maps_are_looked_up_ignoring_case()
        {
            var map = new Dictionary<string, string> { { "DIESEL", "#FF0000" } };

            // The key is stored in upper case and looked up in lower case, yet it is found.
            Assert.True(map.CaseInsensitiveTryGetValue("diesel", out var colour));
            Assert.Equal("#FF0000", colour);
            Assert.False(map.CaseInsensitiveContainsKey("gasoline"));
        }

        [Theory]
        [InlineData("Springfield", "IL", "62701", "Springfield, IL 62701")]
        [InlineData("Springfield", null, "62701", "Springfield, 62701")]
        [InlineData(null, "IL", null, "IL")]
        public void Stop_addresses_leave_out_blank_parts(string city, string state, string zip, string expected)
        {
            // A blank state drops both its text and its space, and with only a state given no
            // comma is added.
            Assert.Equal(expected, ModelFormattingUtils.FormatCityStateZip(city, state, zip));
        }

        [Fact]
        public void A_receipt_template_becomes_one_cpl_text_line_per_line_element()
        {
            var cpl = new CPLTranslator().Translate("<receipt><line>Order 42</line><line></line><line>Diesel 100</line></receipt>");

            // The empty line element produces no TEXT command, so the expected output has only two
            // TEXT lines between the header and FORM/PRINT.
            Assert.Equal("! 0 200 200 120 1\r\nTEXT 7 0 0 0 Order 42\r\nTEXT 7 0 0 60 Diesel 100\r\nFORM\r\nPRINT\r\n", cpl);
        }
    }
}
