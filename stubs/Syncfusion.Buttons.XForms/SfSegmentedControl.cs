// Stand-in for Syncfusion's SfSegmentedControl: shows its items as segments; a tap selects one, and SelectedIndex follows two-way.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SelectionIndicatorSettings : Element
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(SelectionIndicatorSettings), Color.Default, propertyChanged: (b, o, n) => (((Element)b).Parent as SfSegmentedControl)?.Update());

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class SfSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create("ItemsSource", typeof(IEnumerable), null);
        public static readonly BindableProperty SelectedIndexProperty = Create("SelectedIndex", typeof(int), -1, BindingMode.TwoWay);
        /// <summary>
        /// VisibleSegmentsCount, BorderThickness and SegmentCornerRadius only trigger a rebuild,
        /// and Update never reads them, so every segment shows, unbordered and square; Syncfusion's
        /// control shows that many segments at a time and borders and rounds them.
        /// </summary>
        public static readonly BindableProperty VisibleSegmentsCountProperty = Create("VisibleSegmentsCount", typeof(int), 0);
        public static readonly BindableProperty FontColorProperty = Create("FontColor", typeof(Color), Color.Default);
        public static readonly BindableProperty SelectionTextColorProperty = Create("SelectionTextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty DisabledTextColorProperty = Create("DisabledTextColor", typeof(Color), Color.Default);
        public static readonly BindableProperty BorderColorProperty = Create("BorderColor", typeof(Color), Color.Default);
        public static readonly BindableProperty BorderThicknessProperty = Create("BorderThickness", typeof(int), 0);
        public static readonly BindableProperty SegmentCornerRadiusProperty = Create("SegmentCornerRadius", typeof(int), 0);
        public static readonly BindableProperty FontFamilyProperty = Create("FontFamily", typeof(string), null);
        public static readonly BindableProperty FontAttributesProperty = Create("FontAttributes", typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = Create("SelectionIndicatorSettings", typeof(SelectionIndicatorSettings), null);

        private readonly Grid segments = new Grid { ColumnSpacing = 0 };

        public SfSegmentedControl()
        {
            Content = segments;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public int VisibleSegmentsCount { get => (int)GetValue(VisibleSegmentsCountProperty); set => SetValue(VisibleSegmentsCountProperty, value); }
        public Color FontColor { get => (Color)GetValue(FontColorProperty); set => SetValue(FontColorProperty, value); }
        public Color SelectionTextColor { get => (Color)GetValue(SelectionTextColorProperty); set => SetValue(SelectionTextColorProperty, value); }
        public Color DisabledTextColor { get => (Color)GetValue(DisabledTextColorProperty); set => SetValue(DisabledTextColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public int BorderThickness { get => (int)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public int SegmentCornerRadius { get => (int)GetValue(SegmentCornerRadiusProperty); set => SetValue(SegmentCornerRadiusProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty); set => SetValue(SelectionIndicatorSettingsProperty, value); }

        private static BindableProperty Create(string name, System.Type type, object defaultValue, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfSegmentedControl), defaultValue, mode, propertyChanged: (b, o, n) => ((SfSegmentedControl)b).Update());
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                Update();
            }
        }

        internal void Update()
        {
            if (SelectionIndicatorSettings != null)
            {
                SelectionIndicatorSettings.Parent = this;
            }
            segments.Children.Clear();
            segments.ColumnDefinitions.Clear();
            int index = 0;
            foreach (var item in ItemsSource ?? new object[0])
            {
                int segment = index++;
                bool selected = segment == SelectedIndex;
                var label = new Label
                {
                    Text = item?.ToString(),
                    FontFamily = FontFamily,
                    FontAttributes = FontAttributes,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = !IsEnabled ? DisabledTextColor : selected ? SelectionTextColor : FontColor,
                    BackgroundColor = selected ? SelectionIndicatorSettings?.Color ?? BorderColor : Color.Transparent
                };
                var tap = new TapGestureRecognizer();
                // A tap only sets SelectedIndex, and no SelectionChanged event is raised, unlike
                // Syncfusion's SfSegmentedControl.
                tap.Tapped += (s, e) => SelectedIndex = segment;
                label.GestureRecognizers.Add(tap);
                segments.ColumnDefinitions.Add(new ColumnDefinition());
                segments.Children.Add(label, segment, 0);
            }
        }
    }
}
