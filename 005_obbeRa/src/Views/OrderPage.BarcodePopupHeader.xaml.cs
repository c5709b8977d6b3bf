/*
 * Builds a data template for a popup header: a view tinted with the "PrimaryColor" resource,
 * holding a bold, centered white title above small silver help text that wraps. Both texts are
 * bound through Translate, which turns a resource key into a binding from TranslateExtension.
 */
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class OrderPage : TabbedPage, IDestructible
    {
        private DataTemplate CreateBarcodePopupHeaderTemplate()
        {
            // The factory runs each time the template is instantiated, so each header gets its own
            // views and bindings.
            return new DataTemplate(() =>
            {
                var headerView = new ContentView();
                // A dynamic resource stays linked to its key, so changing "PrimaryColor" at
                // runtime recolors headers already shown.
                headerView.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

                var headerLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(6d)
                };

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, Translate("MeteredDeliveryPage_Menu_EnterAssetBarcode"));
                titleLabel.TextColor = Color.White;
                titleLabel.FontAttributes = FontAttributes.Bold;
                titleLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                titleLabel.HorizontalTextAlignment = TextAlignment.Center;
                titleLabel.VerticalOptions = LayoutOptions.Center;
                headerLayout.Children.Add(titleLabel);

                var helpLabel = new Label();
                helpLabel.SetBinding(Label.TextProperty, Translate("OrderPage_BarcodePopupHelpText"));
                helpLabel.LineBreakMode = LineBreakMode.WordWrap;
                helpLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                helpLabel.TextColor = Color.Silver;
                headerLayout.Children.Add(helpLabel);

                headerView.Content = headerLayout;
                return headerView;
            });
        }

        private static BindingBase Translate(string key)
        {
            // The extension is used from code rather than XAML, so ProvideValue gets no service
            // provider.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
