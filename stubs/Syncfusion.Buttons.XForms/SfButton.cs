// Stand-in for Syncfusion's SfButton: a button with text, command and an optional icon.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum Alignment
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public class SfButton : Button
    {
        /// <summary>
        /// ShowIcon is stored but never read, so the image shows whatever its value, whereas
        /// Syncfusion's SfButton shows its icon only when ShowIcon is true.
        /// </summary>
        public static readonly BindableProperty ShowIconProperty = BindableProperty.Create("ShowIcon", typeof(bool), typeof(SfButton), false);
        public static readonly BindableProperty ImageAlignmentProperty = BindableProperty.Create("ImageAlignment", typeof(Alignment), typeof(SfButton), Alignment.Left, propertyChanged: (b, o, n) => ((Button)b).ContentLayout = new ButtonContentLayout((ButtonContentLayout.ImagePosition)(int)n, 8));
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create("LineBreakMode", typeof(LineBreakMode), typeof(SfButton), LineBreakMode.NoWrap);
        public static new readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(Thickness), typeof(SfButton), default(Thickness), propertyChanged: (b, o, n) => ((Button)b).CornerRadius = (int)((Thickness)n).Left);

        public bool ShowIcon { get => (bool)GetValue(ShowIconProperty); set => SetValue(ShowIconProperty, value); }
        public Alignment ImageAlignment { get => (Alignment)GetValue(ImageAlignmentProperty); set => SetValue(ImageAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public new Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }
}
