// Stand-in for Syncfusion's SfTextInputLayout: an input view with a hint, helper or error text, a char count and leading/trailing views.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Filled,
        Outlined,
        None
    }

    public enum ViewPosition
    {
        Inside,
        Outside
    }

    [ContentProperty("InputView")]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty = Create<View>("InputView", null);
        public static readonly BindableProperty HintProperty = Create<string>("Hint", null);
        public static readonly BindableProperty HelperTextProperty = Create<string>("HelperText", null);
        public static readonly BindableProperty ErrorTextProperty = Create<string>("ErrorText", null);
        public static readonly BindableProperty HasErrorProperty = Create("HasError", false);
        public static readonly BindableProperty ShowHelperTextProperty = Create("ShowHelperText", true);
        public static readonly BindableProperty ContainerTypeProperty = Create("ContainerType", ContainerType.Filled);
        public static readonly BindableProperty CharMaxLengthProperty = Create("CharMaxLength", int.MaxValue);
        public static readonly BindableProperty ShowCharCountProperty = Create("ShowCharCount", false);
        public static readonly BindableProperty LeadingViewProperty = Create<View>("LeadingView", null);
        public static readonly BindableProperty TrailingViewProperty = Create<View>("TrailingView", null);
        public static readonly BindableProperty LeadingViewPositionProperty = Create("LeadingViewPosition", ViewPosition.Inside);
        public static readonly BindableProperty TrailingViewPositionProperty = Create("TrailingViewPosition", ViewPosition.Inside);
        public static readonly BindableProperty ReserveSpaceForAssistiveLabelsProperty = Create("ReserveSpaceForAssistiveLabels", true);
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = Create("EnablePasswordVisibilityToggle", false);

        /// <summary>
        /// The hint is a fixed label always shown above the field; it does not sit inside the empty
        /// field and float up on focus as in Syncfusion's SfTextInputLayout.
        /// </summary>
        private readonly Label hintLabel = new Label { FontSize = 12 };
        private readonly Label assistiveLabel = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.StartAndExpand };
        private readonly Label countLabel = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.End };
        private readonly Label passwordToggle = new Label { Text = "\U0001F441", VerticalOptions = LayoutOptions.Center };
        private readonly ContentView input = new ContentView { HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly ContentView leadingInside = new ContentView(), trailingInside = new ContentView();
        private readonly ContentView leadingOutside = new ContentView(), trailingOutside = new ContentView();
        private readonly Frame field = new Frame { HasShadow = false, Padding = new Thickness(4), HorizontalOptions = LayoutOptions.FillAndExpand };

        public SfTextInputLayout()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (InputView is Entry entry)
                {
                    entry.IsPassword = !entry.IsPassword;
                }
            };
            passwordToggle.GestureRecognizers.Add(tap);
            field.Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { leadingInside, input, trailingInside, passwordToggle } };
            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    hintLabel,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { leadingOutside, field, trailingOutside } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { assistiveLabel, countLabel } }
                }
            };
            Update();
        }

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public string HelperText { get => (string)GetValue(HelperTextProperty); set => SetValue(HelperTextProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public bool ShowHelperText { get => (bool)GetValue(ShowHelperTextProperty); set => SetValue(ShowHelperTextProperty, value); }
        public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }
        public int CharMaxLength { get => (int)GetValue(CharMaxLengthProperty); set => SetValue(CharMaxLengthProperty, value); }
        public bool ShowCharCount { get => (bool)GetValue(ShowCharCountProperty); set => SetValue(ShowCharCountProperty, value); }
        public View LeadingView { get => (View)GetValue(LeadingViewProperty); set => SetValue(LeadingViewProperty, value); }
        public View TrailingView { get => (View)GetValue(TrailingViewProperty); set => SetValue(TrailingViewProperty, value); }
        public ViewPosition LeadingViewPosition { get => (ViewPosition)GetValue(LeadingViewPositionProperty); set => SetValue(LeadingViewPositionProperty, value); }
        public ViewPosition TrailingViewPosition { get => (ViewPosition)GetValue(TrailingViewPositionProperty); set => SetValue(TrailingViewPositionProperty, value); }
        public bool ReserveSpaceForAssistiveLabels { get => (bool)GetValue(ReserveSpaceForAssistiveLabelsProperty); set => SetValue(ReserveSpaceForAssistiveLabelsProperty, value); }
        public bool EnablePasswordVisibilityToggle { get => (bool)GetValue(EnablePasswordVisibilityToggleProperty); set => SetValue(EnablePasswordVisibilityToggleProperty, value); }

        private static BindableProperty Create<T>(string name, T defaultValue)
        {
            return BindableProperty.Create(name, typeof(T), typeof(SfTextInputLayout), defaultValue, propertyChanged: (b, o, n) => ((SfTextInputLayout)b).OnChanged(o, n));
        }

        private void OnChanged(object oldValue, object newValue)
        {
            if (oldValue is InputView oldInput)
            {
                oldInput.TextChanged -= OnInputTextChanged;
            }
            if (newValue is InputView newInput && newInput == InputView)
            {
                newInput.TextChanged += OnInputTextChanged;
            }
            Update();
        }

        private void OnInputTextChanged(object sender, TextChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            input.Content = InputView;
            bool inside = LeadingViewPosition == ViewPosition.Inside;
            leadingInside.Content = inside ? LeadingView : null;
            leadingOutside.Content = inside ? null : LeadingView;
            inside = TrailingViewPosition == ViewPosition.Inside;
            trailingInside.Content = inside ? TrailingView : null;
            trailingOutside.Content = inside ? null : TrailingView;
            passwordToggle.IsVisible = EnablePasswordVisibilityToggle && InputView is Entry;

            // The colours are fixed, red on error and gray otherwise, and never change with focus,
            // whereas Syncfusion's layout takes its focused colour while the input has focus.
            var color = HasError ? Color.Red : Color.Gray;
            hintLabel.Text = Hint;
            hintLabel.TextColor = color;
            assistiveLabel.Text = HasError ? ErrorText : ShowHelperText ? HelperText : null;
            assistiveLabel.TextColor = color;
            assistiveLabel.IsVisible = ReserveSpaceForAssistiveLabels || !string.IsNullOrEmpty(assistiveLabel.Text);
            countLabel.IsVisible = ShowCharCount;
            countLabel.Text = $"{((InputView as InputView)?.Text ?? string.Empty).Length}/{CharMaxLength}";
            field.BorderColor = ContainerType == ContainerType.Outlined ? color : Color.Transparent;
            field.BackgroundColor = ContainerType == ContainerType.Filled ? Color.FromRgb(0xEE, 0xEE, 0xEE) : Color.Transparent;
        }
    }
}
