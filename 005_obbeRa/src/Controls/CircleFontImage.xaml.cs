/*
 * Shows a font glyph inside a sized, rounded, coloured container by forwarding bindable properties
 * onto named child elements that InitializeComponent builds. Each property has a static change
 * callback that casts the bindable back to the control and copies the new value: the Container
 * values go to container, Source goes to image, and the Glyph values go to fontImageSource. These
 * callbacks run only when a value changes, so the declared defaults are never pushed into the
 * children. An unset property leaves its child with whatever value it was built with. Every
 * property binds two-way by default.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircleFontImage : ContentView
    {
        /// <summary>
        /// Creates container, image and fontImageSource; every change callback below dereferences
        /// one of them, so they must exist before any property is set.
        /// </summary>
        public CircleFontImage()
        {
            InitializeComponent();
        }

        public double ContainerWidth
        {
            get => (double)GetValue(ContainerWidthProperty);
            set => SetValue(ContainerWidthProperty, value);
        }

        /// <summary>
        /// Copies the new width to container.WidthRequest; Xamarin.Forms skips change callbacks
        /// when the same value is assigned again, so this runs only on a real change.
        /// </summary>
        private static void ContainerWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).container.WidthRequest = (double)newValue;
        }

        public double ContainerHeight
        {
            get => (double)GetValue(ContainerHeightProperty);
            set => SetValue(ContainerHeightProperty, value);
        }

        /// <summary>
        /// Same pattern as the width callback, applied to container.HeightRequest.
        /// </summary>
        private static void ContainerHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).container.HeightRequest = (double)newValue;
        }

        public double ContainerCornerRadius
        {
            get => (double)GetValue(ContainerCornerRadiusProperty);
            set => SetValue(ContainerCornerRadiusProperty, value);
        }

        /// <summary>
        /// The double goes straight to container.CornerRadius; the default of 36 is never applied
        /// here because a default is not a change.
        /// </summary>
        private static void ContainerCornerRadiusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).container.CornerRadius = (double)newValue;
        }

        public Color ContainerBackgroundColor
        {
            get => (Color)GetValue(ContainerBackgroundColorProperty);
            set => SetValue(ContainerBackgroundColorProperty, value);
        }

        private static void ContainerBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).container.BackgroundColor = (Color)newValue;
        }

        public FontImageSource Source
        {
            get => (FontImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// The as cast turns anything that is not a FontImageSource, including null, into null,
        /// which leaves image with no source. The Glyph properties keep editing fontImageSource
        /// whatever Source holds.
        /// </summary>
        private static void SourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).image.Source = newValue as FontImageSource;
        }

        /// <summary>
        /// Returns null rather than throwing when nothing is stored, because ToString is reached
        /// through the null-conditional operator.
        /// </summary>
        public string Glyph
        {
            get => GetValue(GlyphProperty)?.ToString();
            set => SetValue(GlyphProperty, value);
        }

        /// <summary>
        /// Null does not clear the glyph: with old value "A" and new value null, newValue ??
        /// oldValue keeps "A". When both are null, the interpolation yields an empty string.
        /// </summary>
        private static void GlyphPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).fontImageSource.Glyph = $"{(newValue ?? oldValue)}";
        }

        public double GlyphSize
        {
            get => (double)GetValue(GlyphSizeProperty);
            set => SetValue(GlyphSizeProperty, value);
        }

        private static void GlyphSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).fontImageSource.Size = (double)newValue;
        }

        public Color GlyphColor
        {
            get => (Color)GetValue(GlyphColorProperty);
            set => SetValue(GlyphColorProperty, value);
        }

        private static void GlyphColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).fontImageSource.Color = (Color)newValue;
        }

        public string GlyphFontFamily
        {
            get => (string)GetValue(GlyphFontFamilyProperty);
            set => SetValue(GlyphFontFamilyProperty, value);
        }

        /// <summary>
        /// A null family stays null through the null-conditional ToString instead of throwing.
        /// </summary>
        private static void GlyphFontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleFontImage).fontImageSource.FontFamily = newValue?.ToString();
        }

        /// <summary>
        /// These defaults are what the getters return until a value is set; width, height, corner
        /// radius and glyph size all start at 36.
        /// </summary>
        public static readonly BindableProperty ContainerWidthProperty =
            BindableProperty.Create("ContainerWidth", typeof(double), typeof(CircleFontImage), 36D, BindingMode.TwoWay, null, ContainerWidthPropertyChanged, null, null, null);

        public static readonly BindableProperty ContainerHeightProperty =
            BindableProperty.Create("ContainerHeight", typeof(double), typeof(CircleFontImage), 36D, BindingMode.TwoWay, null, ContainerHeightPropertyChanged, null, null, null);

        public static readonly BindableProperty ContainerCornerRadiusProperty =
            BindableProperty.Create("ContainerCornerRadius", typeof(double), typeof(CircleFontImage), 36D, BindingMode.TwoWay, null, ContainerCornerRadiusPropertyChanged, null, null, null);

        public static readonly BindableProperty ContainerBackgroundColorProperty =
            BindableProperty.Create("ContainerBackgroundColor", typeof(Color), typeof(CircleFontImage), Color.Green, BindingMode.TwoWay, null, ContainerBackgroundColorPropertyChanged, null, null, null);

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create("Source", typeof(FontImageSource), typeof(CircleFontImage), null, BindingMode.TwoWay, null, SourcePropertyChanged, null, null, null);

        public static readonly BindableProperty GlyphProperty =
            BindableProperty.Create("Glyph", typeof(string), typeof(CircleFontImage), "", BindingMode.TwoWay, null, GlyphPropertyChanged, null, null, null);

        public static readonly BindableProperty GlyphSizeProperty =
            BindableProperty.Create("GlyphSize", typeof(double), typeof(CircleFontImage), 36D, BindingMode.TwoWay, null, GlyphSizePropertyChanged, null, null, null);

        /// <summary>
        /// Transparent is only what GlyphColor reports by default; fontImageSource.Color keeps its
        /// own value until GlyphColor is set to something different.
        /// </summary>
        public static readonly BindableProperty GlyphColorProperty =
            BindableProperty.Create("GlyphColor", typeof(Color), typeof(CircleFontImage), Color.Transparent, BindingMode.TwoWay, null, GlyphColorPropertyChanged, null, null, null);

        public static readonly BindableProperty GlyphFontFamilyProperty =
            BindableProperty.Create("GlyphFontFamily", typeof(string), typeof(CircleFontImage), "", BindingMode.TwoWay, null, GlyphFontFamilyPropertyChanged, null, null, null);
    }
}
