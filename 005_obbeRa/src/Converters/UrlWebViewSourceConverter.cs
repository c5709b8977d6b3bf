/*
 * Turns a bound string into a web view source. UrlWebViewSourceConverter builds a URL source and
 * can read the URL back. StringToHtmlSourceConverter builds an HTML source and converts one way
 * only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace obbeRa.Converters
{
    public class UrlWebViewSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UrlWebViewSource urlWebViewSource = new UrlWebViewSource();
            // A null value still produces a new source, only with no Url assigned.
            if (value != null)
                urlWebViewSource.Url = value.ToString();

            return urlWebViewSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a URL source, null included, converts back to an empty string.
            if (value is UrlWebViewSource webViewSource)
                return webViewSource.Url;

            return string.Empty;
        }
    }

    public class StringToHtmlSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            HtmlWebViewSource htmlWebViewSource = new HtmlWebViewSource();
            if (value != null)
                htmlWebViewSource.Html = value.ToString();

            return htmlWebViewSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // There is no conversion from an HTML source back to a string, so this converter suits
            // one-way bindings only.
            throw new NotSupportedException();
        }
    }
}
