/*
 * Builds, in code, the grouped list's header and empty-list footer templates for the stop list
 * page. The header shows each group's Key through a status converter looked up first in the page's
 * resources and then in the application's. The footer shows translated text.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace obbeRa.Views
{
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/TripsAndStops/StopListPage.xaml")]
    public partial class StopListPage : Xamarin.Forms.ContentPage, Prism.Navigation.IDestructible
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var statusLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center
                };
                // If neither resource dictionary holds "cnvStatusConverter", the converter is null
                // and the Key is shown as it is.
                statusLabel.SetBinding(Label.TextProperty, new Binding("Key", converter: FindConverter("cnvStatusConverter")));

                var layout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
                layout.Children.Add(statusLabel);

                // The header row height is fixed at 35, whatever the label's font size.
                return new ViewCell
                {
                    Height = 35d,
                    View = new ContentView { Content = layout }
                };
            });
        }

        private DataTemplate CreateNoStopsFooterTemplate()
        {
            return new DataTemplate(() =>
            {
                var footerLabel = new Label();
                // The binding that the translate extension returns is applied directly, with a
                // null service provider.
                footerLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "StopListPage_NoStopsFoundFooterText" }.ProvideValue(null));
                return footerLabel;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            // A page resource takes precedence over an application resource with the same key. A
            // page value under this key that is not an IValueConverter yields null rather than
            // falling through to the application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as IValueConverter;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }

            return null;
        }
    }
}
