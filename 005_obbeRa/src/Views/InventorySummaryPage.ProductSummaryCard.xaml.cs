/*
 * Builds, in code, a card that shows a product code and its quantity side by side, with captions
 * whose bindings come from Translate. Styles are looked up first in the page's resources and then
 * in the application's. The card hides itself through a binding to ShowItem, so its binding
 * context must supply ShowItem, ProductCode and Quantity.
 */
using obbeRa.ViewModels;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlFilePath("Views/Inventory/InventorySummaryPage.xaml")]
    public partial class InventorySummaryPage : TabbedPage
    {
        /// <summary>
        /// Returns the Frame typed as object, so callers must cast it before using it as a view.
        /// </summary>
        private object CreateProductSummaryCard()
        {
            var frame = new Frame
            {
                Style = (Style)FindResource("FrameCardStyle"),
                BackgroundColor = Color.FromHex("#D5F4F5")
            };
            frame.SetDynamicResource(Frame.BorderColorProperty, "TransparentColor");
            frame.SetBinding(IsVisibleProperty, "ShowItem");

            var grid = new Grid
            {
                Margin = new Thickness(8, 4, 8, 4)
            };
            // The row setting only takes effect if this grid is later placed inside another Grid.
            Grid.SetRow(grid, 1);
            // Two equal star columns split the width evenly, so in a grid 300 units wide the
            // product and quantity stacks each get 150.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var productStack = new StackLayout();
            Grid.SetRow(productStack, 0);
            Grid.SetColumn(productStack, 0);

            var productCaption = new Label
            {
                Style = (Style)FindResource("summaryHeaderLabel")
            };
            productCaption.SetBinding(Label.TextProperty, Translate("Global_Product"));
            productStack.Children.Add(productCaption);

            var productCode = new Label
            {
                Style = (Style)FindResource("smallHeaderLabel")
            };
            productCode.SetBinding(Label.TextProperty, "ProductCode");
            productStack.Children.Add(productCode);

            grid.Children.Add(productStack);

            var quantityStack = new StackLayout();
            Grid.SetRow(quantityStack, 0);
            Grid.SetColumn(quantityStack, 1);

            var quantityCaption = new Label
            {
                Style = (Style)FindResource("summaryHeaderLabel")
            };
            quantityCaption.SetBinding(Label.TextProperty, Translate("MeteredDeliveryPage_BolRemainingQuantityPromptTitle"));
            quantityStack.Children.Add(quantityCaption);

            var quantity = new Label
            {
                Style = (Style)FindResource("smallHeaderLabel")
            };
            // The F1 format keeps one decimal place, so 12.345 shows as 12.3 and 7 shows as 7.0.
            quantity.SetBinding(Label.TextProperty, "Quantity", stringFormat: "{0:F1}");
            quantityStack.Children.Add(quantity);

            grid.Children.Add(quantityStack);

            frame.Content = grid;
            return frame;
        }

        /// <summary>
        /// Page resources take precedence over application resources with the same key. A missing
        /// key returns null, so the (Style) casts above then leave Style null and the default look
        /// is used.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
