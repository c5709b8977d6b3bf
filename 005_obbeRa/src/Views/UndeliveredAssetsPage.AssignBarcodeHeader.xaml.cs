/*
 * Builds the header template for an assign-barcode view: a coloured panel holding a bold title and
 * a wrapped caption that names the current asset. The caption is one FormattedString of three
 * spans, two translated phrases around the bound AssetID, so each part updates through its own
 * binding.
 */
using obbeRa.ViewModels;
using obbeRa.Views.Popups;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class UndeliveredAssetsPage : ContentPage, IDestructible
    {
        /// <summary>
        /// The factory lambda builds a new view tree each time the template is instantiated, so
        /// separate headers never share controls.
        /// </summary>
        static DataTemplate CreateAssignBarcodeHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var header = new ContentView();
                // A dynamic resource lets the background follow runtime changes to the
                // PrimaryColor entry, which a fixed colour would not.
                header.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(6)
                };

                layout.Children.Add(new Label
                {
                    Text = "Assign Barcode",
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                });

                var message = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = Color.Silver
                };

                var formatted = new FormattedString();

                var prefix = new Span();
                prefix.SetBinding(Span.TextProperty, Translate("UndeliveredAssetsPage_PopupHeaderText1", "{0} '"));
                formatted.Spans.Add(prefix);

                var assetId = new Span();
                // AssetID resolves against the header's BindingContext; with AssetID "A7" the
                // caption reads the first phrase, then 'A7', then the second phrase.
                assetId.SetBinding(Span.TextProperty, new Binding("AssetID"));
                formatted.Spans.Add(assetId);

                var suffix = new Span();
                suffix.SetBinding(Span.TextProperty, Translate("UndeliveredAssetsPage_PopupHeaderText2", "' {0}"));
                formatted.Spans.Add(suffix);

                message.FormattedText = formatted;
                layout.Children.Add(message);

                header.Content = layout;
                return header;
            });
        }

        static BindingBase Translate(string key, string format)
        {
            // The StringFormat wraps the translated text, so "{0} '" adds an opening quote after
            // the first phrase and "' {0}" puts the closing quote before the second.
            return new TranslateExtension { Text = key, StringFormat = format }.ProvideValue(null);
        }
    }
}
