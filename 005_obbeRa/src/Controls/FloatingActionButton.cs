// The SuaveControls floating action button, compiled into the app as its XAML (assembly=obbeRa) says.
using Xamarin.Forms;

namespace SuaveControls.Views
{
    /// <summary>
    /// A round button floating over the page; ButtonColor is its fill.
    /// </summary>
    public class FloatingActionButton : Button
    {
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(FloatingActionButton), Color.Accent, propertyChanged: (b, o, n) => ((FloatingActionButton)b).BackgroundColor = (Color)n);

        public FloatingActionButton()
        {
            BackgroundColor = ButtonColor;
            SizeChanged += (sender, e) => CornerRadius = (int)(System.Math.Min(Width, Height) / 2);
        }

        public Color ButtonColor
        {
            get => (Color)GetValue(ButtonColorProperty);
            set => SetValue(ButtonColorProperty, value);
        }
    }
}
