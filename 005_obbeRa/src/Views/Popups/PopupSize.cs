using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Sample.Pages.Views.Popups
{
    /// <summary>
    /// The popup sizes the popups' XAML names, in device-independent units.
    /// </summary>
    public static class PopupSize
    {
        public static Size Medium { get; } = new Size(300, 300);
        public static Size Large { get; } = new Size(350, 500);
        public static Size XLarge { get; } = new Size(380, 640);
        public static Size LargeWidthMediumHeight { get; } = new Size(350, 300);
        public static Size LargeWidthSmallHeight { get; } = new Size(350, 200);
    }
}
