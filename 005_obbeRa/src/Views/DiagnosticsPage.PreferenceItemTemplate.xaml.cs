/*
 * Builds the row template for the diagnostics page's preference list in code. Each row stacks the
 * preference key, its value cut to two lines and a translated hint. Tapping a row sends that
 * preference entry to a command on the list's view model.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class DiagnosticsPage : TabbedPage
    {
        private DataTemplate CreatePreferenceItemTemplate()
        {
            // The method is passed rather than a finished view, so the template calls it for each
            // row it creates and every row gets its own labels and gesture.
            return new DataTemplate(CreatePreferenceItemView);
        }

        private View CreatePreferenceItemView()
        {
            var itemLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4D, 8D, 4D, 8D),
                Spacing = 3D
            };

            var tapGesture = new TapGestureRecognizer();
            // The row's BindingContext is the preference entry, so the command is looked up on
            // preferenceList's BindingContext instead. preferenceList is read when this line runs,
            // so it must exist before rows are built.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewEntirePreferenceCommand", source: preferenceList));
            // The "." path binds the whole entry, so the command receives the preference itself
            // rather than its key or value.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemLayout.GestureRecognizers.Add(tapGesture);

            var keyLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextTransform = TextTransform.Uppercase
            };
            keyLabel.SetBinding(Label.TextProperty, new Binding("Key"));
            itemLayout.Children.Add(keyLabel);

            var valueLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            valueLabel.SetBinding(Label.TextProperty, new Binding("Value"));
            itemLayout.Children.Add(valueLabel);

            var hintLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            var hintText = new TranslateExtension { Text = "DiagnosticsPage_ViewEntirePreferenceLabelText" };
            // ProvideValue returns a binding instead of a fixed string, and that binding supplies
            // the translated text for the resource key.
            hintLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)hintText).ProvideValue(null));
            itemLayout.Children.Add(hintLabel);

            return itemLayout;
        }
    }
}
