/*
 * Fixed popup dimensions in device-independent units, with width first and height second; each
 * property builds a new Size on every read.
 */
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Sample.Pages.Views.Popups
{
    public static class PopupSize
    {
        public static Size Medium => new Size(300, 300);

        public static Size Large => new Size(350, 400);

        public static Size XLarge => new Size(400, 600);

        public static Size LargeWidthMediumHeight => new Size(350, 300);

        public static Size LargeWidthSmallHeight => new Size(350, 200);
    }
}
