/*
 * Builds in code the header for the stop list's load popup: a bold centred title above a small
 * word-wrapped message, both on the theme's primary colour and both with localized text.
 */
using obbeRa.Views;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class StopListPage : ContentPage, IDestructible
    {
        private static View CreateLoadPopupHeaderTemplate()
        {
            var header = new ContentView();
            // A dynamic resource, so the background follows the current "PrimaryColor" value
            // rather than a colour fixed at build time.
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(6d)
            };

            var title = new Label
            {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The extension is invoked directly with no service provider, and its result is
            // applied as the title's text binding.
            title.SetBinding(Label.TextProperty, new TranslateExtension { Text = "StopListPage_LoadPopup_Title" }.ProvideValue(null));
            layout.Children.Add(title);

            var message = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.Silver
            };
            message.SetBinding(Label.TextProperty, new TranslateExtension { Text = "StopListPage_LoadPopup_Message" }.ProvideValue(null));
            layout.Children.Add(message);

            header.Content = layout;
            // Static, but it builds a fresh view tree on every call.
            return header;
        }
    }
}
