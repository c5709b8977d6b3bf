/*
 * Builds a tappable menu card in code: a frame that holds a glyph label beside a header and a
 * caption, each bound to this control's bindable properties, with a tap recognizer bound to
 * Command. Only a change to State restyles the card, through ApplyState, which reads the frame
 * kept in a field.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace obbeRa.Controls
{
    /// <summary>
    /// A main-menu card: icon glyph, header and caption. State "Primary" highlights it, "Inactive"
    /// disables it, anything else ("Secondary") shows it plain.
    /// </summary>
    public class MainMenuButton : ContentView
    {
        /// <summary>
        /// The glyph is drawn in the "FA-S" font family, so its text is expected to be an icon code
        /// from that font.
        /// </summary>
        public static readonly BindableProperty GlyphProperty = BindableProperty.Create(nameof(Glyph), typeof(string), typeof(MainMenuButton), null);
        /// <summary>
        /// ApplyState runs only when State changes value. Until State is first set, the card stays
        /// enabled and plain.
        /// </summary>
        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(string), typeof(MainMenuButton), null, propertyChanged: (b, o, n) => ((MainMenuButton)b).ApplyState());
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(MainMenuButton), null);
        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(MainMenuButton), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MainMenuButton), null);

        /// <summary>
        /// Kept in a field so ApplyState can change its background.
        /// </summary>
        private readonly Frame frame;

        public MainMenuButton()
        {
            var glyph = new Label { FontFamily = "FA-S", FontSize = 24, VerticalOptions = LayoutOptions.Center };
            // The bindings use source: this, so they follow this control's properties and not the
            // inherited BindingContext.
            glyph.SetBinding(Label.TextProperty, new Binding(nameof(Glyph), source: this));
            var header = new Label { FontAttributes = FontAttributes.Bold };
            header.SetBinding(Label.TextProperty, new Binding(nameof(HeaderText), source: this));
            var caption = new Label { FontSize = 12 };
            caption.SetBinding(Label.TextProperty, new Binding(nameof(CaptionText), source: this));

            frame = new Frame
            {
                Padding = 12,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 12,
                    Children = { glyph, new StackLayout { Spacing = 2, Children = { header, caption } } }
                }
            };
            var tap = new TapGestureRecognizer();
            // A tap anywhere on the frame runs the bound Command.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            frame.GestureRecognizers.Add(tap);
            Content = frame;
        }

        public string Glyph { get => (string)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public string State { get => (string)GetValue(StateProperty); set => SetValue(StateProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        private void ApplyState()
        {
            // Example: "Inactive" disables the card and sets its opacity to 0.5; "Primary" and any
            // other value, including null, leave it enabled at full opacity.
            IsEnabled = State != "Inactive";
            Opacity = IsEnabled ? 1 : 0.5;
            // The highlight follows the AccentColor resource dynamically, so a change to that
            // resource recolors the card; the other states drop this link.
            if (State == "Primary")
                frame.SetDynamicResource(BackgroundColorProperty, "AccentColor");
            else
                frame.RemoveDynamicResource(BackgroundColorProperty);
        }
    }
}
