/*
 * Builds a standalone Handlebars.Net environment with custom template helpers. They cover
 * HTML-encoding, counting, number, text and date formatting with fixed-width padding, order-type
 * visibility flags, and a block helper for comparisons. ConfigCompiler creates a fresh compiler on
 * each call and registers every helper on it, and callers compile templates from the returned
 * instance. The only shared state is the injected instrumentation, which logs failures in the
 * "safe" helper. The formatting helpers share one width rule: a negative width pads on the right,
 * a positive width pads on the left, and zero leaves the text unchanged.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using HandlebarsDotNet;
using Acr.UserDialogs;
using obbeRa.Components.Extensions;
using obbeRa.Locator.Extensions;
using obbeRa.Services.Interfaces;
using Prism.Mvvm;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.CommunityToolkit.Extensions;

namespace obbeRa.Services
{
    public class HandlebarsHelper : IHandlebarsHelper
    {
        /// <summary>
        /// Only the "safe" helper uses this, to record exceptions; no other helper logs anything.
        /// </summary>
        private readonly IInstrumentation instruments;

        public HandlebarsHelper(
            IInstrumentation instrumentation)
        {
            this.instruments = instrumentation;
        }

        /// <summary>
        /// Each call returns a new isolated IHandlebars instance, so these registrations never
        /// touch the static Handlebars environment or other compilers. Templates must be compiled
        /// with the returned instance to see these helpers.
        /// </summary>
        public HandlebarsDotNet.IHandlebars ConfigCompiler()
        {
            var compiler = HandlebarsDotNet.Handlebars.Create();

            compiler.RegisterHelper("safe", (writer, options, args) =>
            {
                // With no arguments, or with a null first argument, the helper writes nothing
                // rather than failing.
                if (args.Length == 0)
                {
                    writer.Write(string.Empty);
                    return;
                }
                var text = string.Empty;
                try
                {
                    if (args[0] == null)
                    {
                        writer.Write(string.Empty);
                        return;
                    }
                    // Markup characters are encoded, so a value "<b>" renders as "&lt;b&gt;"
                    // instead of becoming live HTML.
                    text = WebUtility.HtmlEncode(args[0].ToString());

                    writer.Write(text);
                }
                catch (Exception ex)
                {
                    // On failure the exception is logged and nothing is written, so the rest of
                    // the template still renders.
                    instruments.Verbose($"error 'safe'ing text in template: {ex.Message}", "MOBILE");
                }
            });

            compiler.RegisterHelper("increment", (writer, context, args) =>
            {
                try
                {
                    // Convert.ToInt32 treats null as 0 and rounds doubles to even, so null renders
                    // "1", 4 renders "5" and 2.5 renders "3". A missing argument or an
                    // unconvertible value lands in the catch and renders "0".
                    int input = Convert.ToInt32(args[0]);
                    writer.Write((++input).ToString());
                }
                catch
                {
                    writer.Write("0");
                }
            });

            compiler.RegisterHelper("formatNumber", (writer, invContext, args) =>
            {
                double number;
                // The default is one decimal place, so 3.14159 renders "3.1" with the current
                // culture's decimal separator.
                var format = "F1";
                try
                {
                    // Parsing uses the current culture. Unparsable text renders empty, and so does
                    // a missing or null first argument, because its exception is caught here.
                    if (!double.TryParse(args[0].ToString(), out number))
                    {
                        writer.Write(string.Empty);
                        return;
                    }
                }
                catch
                {
                    writer.Write(string.Empty);
                    return;
                }
                int width = 0;
                if (args.Length >= 2)
                {
                    // A second argument replaces the format string. The width is read only when
                    // exactly three arguments are given, and non-integer text leaves it at 0.
                    format = args[1].ToString();
                }
                if (args.Length == 3)
                {
                    int.TryParse(args[2].ToString(), out width);
                }

                var numberFormat = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                // Any format starting with C or c drops the currency group separator, so 1234.5
                // with "C2" under en-US renders "$1234.50" rather than "$1,234.50". The format
                // info is cloned first so the current culture's shared object stays unchanged.
                if (format.StartsWith("C", StringComparison.OrdinalIgnoreCase))
                {
                    //hack hack hack
                    numberFormat = (System.Globalization.NumberFormatInfo)numberFormat.Clone();
                    numberFormat.CurrencyGroupSeparator = string.Empty;
                }
                var result = number.ToString(format, numberFormat);

                // With width -6, "3.5" becomes "3.5   ", and with width 6 it becomes "   3.5".
                // Padding never shortens a longer result.
                if (width < 0)
                {
                    result = result.PadRight(Math.Abs(width));
                }
                else if (width > 0)
                {
                    result = result.PadLeft(Math.Abs(width));
                }

                writer.Write(result);
            });

            compiler.RegisterHelper("formatText", (writer, footerContext, args) =>
            {
                var width = 0;

                // The width is read only with exactly two arguments; text that is not an integer
                // leaves it at 0.
                if (args.Length == 2)
                {
                    int.TryParse(args[1].ToString(), out width);
                }

                string result = args[0].ToString();

                if (width < 0)
                {
                    result = result.PadRight(Math.Abs(width));
                }
                else if (width > 0)
                {
                    result = result.PadLeft(Math.Abs(width));
                }

                // The final call receives the absolute width, the same count used for padding
                // above.
                writer.Write(result.SafeSubstring(Math.Abs(width)));
            });

            compiler.RegisterHelper("showPrice", (writer, context, args) =>
            {
                var coolDude = false;
                var pickup = false;
                var showPriceSetting = false;

                // Which flag gets read depends on the argument count. With one argument, that
                // argument is parsed as a bool. With two, only the second is parsed as a bool.
                // With three, the second is an order type looked up in the third, a
                // comma-separated list. Unparsable values count as false.
                if (args.Length == 1)
                {
                    if (!bool.TryParse(args[0].ToString(), out coolDude))
                    {
                        coolDude = false;
                    }
                }

                if (args.Length == 2)
                {
                    if (!bool.TryParse(args[1].ToString(), out pickup))
                    {
                        pickup = false;
                    }
                }

                if (args.Length == 3)
                {
                    try
                    {
                        var orderType = args[1].ToString().ToLowerInvariant();
                        // Matching is case-insensitive but exact per entry, so "Pickup" matches
                        // "delivery,pickup" but not "delivery, pickup", because the space stays
                        // part of the entry.
                        showPriceSetting = args[2].ToString().ToLowerInvariant().Split(',').Contains(orderType);
                    }
                    catch
                    {
                        showPriceSetting = false;
                    }
                }

                var show = coolDude || pickup || showPriceSetting;


                // The helper writes the text "true" when any flag is set and null otherwise, so
                // the false case produces an empty result.
                writer.WriteSafeString(show ? "true" : null);
            });

            compiler.RegisterHelper("showForOrderType", (writer, context, args) =>
            {
                var show = false;
                // This uses the same lookup as the three-argument showPrice case: the first
                // argument is the order type and the second the comma list. Any other argument
                // count yields false.
                if (args.Length == 2)
                {
                    try
                    {
                        var orderType = args[0].ToString().ToLowerInvariant();
                        show = args[1].ToString().ToLowerInvariant().Split(',').Contains(orderType);
                    }
                    catch
                    {
                        show = false;
                    }
                }

                writer.WriteSafeString(show ? "true" : null);
            });

            compiler.RegisterHelper("formatDate", (writer, context, args) =>
            {
                // Unlike formatNumber, this conversion sits outside any try, so an unconvertible
                // first argument raises its exception out of the render call. The default "s" is
                // the sortable date-time pattern.
                var date = Convert.ToDateTime(args[0]);
                var format = "s";
                if (args.Length > 1)
                {
                    format = args[1].ToString();
                }

                var padStyle = 0;

                // The third argument pads with the same sign rule as formatNumber and formatText.
                if (args.Length > 2)
                {
                    int.TryParse(args[2].ToString(), out padStyle);
                }

                var result = date.ToString(format);
                if (padStyle < 0)
                {
                    result = result.PadRight(Math.Abs(padStyle));
                }
                else if (padStyle > 0)
                {
                    result = result.PadLeft(Math.Abs(padStyle));
                }

                writer.Write(result);
            });

            // Because it is registered with options and context, this is a block helper: Template
            // renders the main block and Inverse renders the else block, both against the current
            // context.
            compiler.RegisterHelper("ifCond", (writer, options, context, args) =>
            {
                // Problems are written into the output as text rather than thrown, so a bad call
                // shows up in the rendered document.
                if (args.Length != 3)
                {
                    writer.Write("ifCond:Wrong number of arguments");
                    return;
                }

                // Unresolved template paths arrive as an UndefinedBindingResult object rather than
                // as null, so the type name is checked too.
                if (args[0] == null || args[0].GetType().Name == "UndefinedBindingResult")
                {
                    writer.Write("ifCond:args[0] undefined");
                    return;
                }

                if (args[1] == null || args[1].GetType().Name == "UndefinedBindingResult")
                {
                    writer.Write("ifCond:args[1] undefined");
                    return;
                }

                if (args[2] == null || args[2].GetType().Name == "UndefinedBindingResult")
                {
                    writer.Write("ifCond:args[2] undefined");
                    return;
                }

                // Strings and JValue tokens are compared as text. Here "<" and ">" compare numeric
                // values when both sides are numbers and lengths otherwise, rather than sort order,
                // so "10" > "9" is true, but "abc" > "xyz" is false. An
                // operator that is not listed renders neither block.
                if (args[0].GetType().Name == "String" || args[0].GetType().Name == "JValue")
                {
                    var arg1 = args[0].ToString();
                    var arg2 = args[2].ToString();
                    var opp = args[1].ToString();
                    // "=" and "==" are aliases, and the % forms are case-insensitive variants.
                    // Equality is exact text, so "1.0" == "1" is false here, while only "<" and
                    // ">" go through CompareNumbersOrLengths.
                    switch (opp)
                    {
                        case ">":
                            if (CompareNumbersOrLengths(arg1, arg2) > 0)
                                options.Template(writer, context);
                            else
                                options.Inverse(writer, context);
                            break;

                        case "=":
                        case "==":
                            if (arg1 == arg2)
                                options.Template(writer, context);
                            else
                                options.Inverse(writer, context);
                            break;

                        case "%=":
                            if (arg1.Equals(arg2, StringComparison.OrdinalIgnoreCase))
                                options.Template(writer, context);
                            else
                                options.Inverse(writer, context);
                            break;

                        case "<":
                            if (CompareNumbersOrLengths(arg1, arg2) < 0)
                                options.Template(writer, context);
                            else
                                options.Inverse(writer, context);
                            break;

                        case "!=":
                        case "<>":
                            if (arg1 != arg2)
                                options.Template(writer, context);
                            else
                                options.Inverse(writer, context);
                            break;

                        case "%!=":
                        case "%<>":
                            if (!arg1.Equals(arg2, StringComparison.OrdinalIgnoreCase))
                                options.Template(writer, context);
                            else
                                options.Inverse(writer, context);
                            break;

                        default:
                            break;
                    }

                    return;
                }

                // Else, fall back to numeric comparrisons
                float leftNumber = float.Parse(args[0].ToString());
                float rightNumber = float.Parse(args[2].ToString());
                // Both operands have been parsed as float in the current culture, and text that
                // does not parse throws. The case-insensitive % operators have no case in this
                // switch, so they render neither block.
                string oper = args[1].ToString();

                switch (oper)
                {
                    case ">":
                        if (leftNumber > rightNumber)
                            options.Template(writer, context);
                        else
                            options.Inverse(writer, context);
                        break;

                    case "=":
                    case "==":
                        if (leftNumber == rightNumber)
                            options.Template(writer, context);
                        else
                            options.Inverse(writer, context);
                        break;

                    case "<":
                        if (leftNumber < rightNumber)
                            options.Template(writer, context);
                        else
                            options.Inverse(writer, context);
                        break;

                    case "!=":
                    case "<>":
                        if (leftNumber != rightNumber)
                            options.Template(writer, context);
                        else
                            options.Inverse(writer, context);
                        break;

                    default:
                        break;
                }
            });

            return compiler;
        }

        private static int CompareNumbersOrLengths(string left, string right)
        {
            // Only when both sides parse as doubles are they compared as numbers; otherwise only
            // lengths count. For "5" against "abc" the lengths are 1 and 3, so the result is
            // negative and "5" < "abc" is true.
            if (double.TryParse(left, out var leftNumber) && double.TryParse(right, out var rightNumber))
                return leftNumber.CompareTo(rightNumber);
            return left.Length.CompareTo(right.Length);
        }
    }
}
