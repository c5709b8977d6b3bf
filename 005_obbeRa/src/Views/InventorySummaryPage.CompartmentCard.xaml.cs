/*
 * Builds, in code, the card for one compartment on the inventory summary page: a framed two-row
 * grid with a header showing the compartment name, capacity and last-product details, over a list
 * of the compartment's products. Every shown value comes from a binding against the card's
 * inherited BindingContext, including CompartmentNameDisplay, CapacityDisplay,
 * LastProductDescription, LastProductDeliveredDate, ShowLastProduct and Products. Styles are
 * looked up in the page's resources before the application's, and colors are dynamic resources so
 * they follow resource changes at runtime. Translated captions are bindings built by a small
 * helper around TranslateExtension.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class InventorySummaryPage : TabbedPage
    {
        /// <summary>
        /// Each call builds a fresh view tree and caches nothing, so every card resolves its
        /// bindings against whatever BindingContext it receives from its parent.
        /// </summary>
        private View CreateCompartmentCardView()
        {
            var frame = new Frame
            {
                Style = (Style)FindStaticResource("FrameCardStyle")
            };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryTextColor");

            // Both rows are Auto-sized, so the card's height follows the header plus however many
            // product rows the list produces; the single star column gives both rows the full card
            // width.
            var cardGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // The 2:3:6 star columns split the width proportionally: at 330 units wide, that is 60
            // for the name, 90 for captions and 180 for values.
            var headerGrid = new Grid
            {
                Padding = new Thickness(4),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                }
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);

            var compartmentNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Style = (Style)FindStaticResource("headerLabel"),
                FontSize = 40,
                Padding = new Thickness(8, 0, 4, 0)
            };
            Grid.SetRow(compartmentNameLabel, 0);
            Grid.SetColumn(compartmentNameLabel, 0);
            // Spanning all three rows lets the 40-point name fill the left column while captions
            // and values stack in rows 0 to 2 beside it.
            Grid.SetRowSpan(compartmentNameLabel, 3);
            compartmentNameLabel.SetBinding(Label.TextProperty, new Binding("CompartmentNameDisplay"));
            compartmentNameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            headerGrid.Children.Add(compartmentNameLabel);

            var capacityCaptionLabel = new Label
            {
                Style = (Style)FindStaticResource("SmallLabelStyle")
            };
            // The "{0}:" format appends a colon to the translated text, so a translation of
            // "Capacity" is shown as "Capacity:".
            capacityCaptionLabel.SetBinding(Label.TextProperty, Translate("Global_Capacity", "{0}:"));
            Grid.SetRow(capacityCaptionLabel, 0);
            Grid.SetColumn(capacityCaptionLabel, 1);
            headerGrid.Children.Add(capacityCaptionLabel);

            var capacityLabel = new Label
            {
                Style = (Style)FindStaticResource("smallHeaderLabel")
            };
            capacityLabel.SetBinding(Label.TextProperty, new Binding("CapacityDisplay"));
            Grid.SetRow(capacityLabel, 0);
            Grid.SetColumn(capacityLabel, 2);
            headerGrid.Children.Add(capacityLabel);

            var lastProductCaptionLabel = new Label
            {
                Style = (Style)FindStaticResource("SmallLabelStyle")
            };
            Grid.SetRow(lastProductCaptionLabel, 1);
            Grid.SetColumn(lastProductCaptionLabel, 1);
            // The caption, the description and the date line share the ShowLastProduct binding, so
            // the last-product lines appear and disappear together.
            lastProductCaptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLastProduct"));
            var lastProductTextSpan = new Span();
            lastProductTextSpan.SetBinding(Span.TextProperty, Translate("PriorCargoPage_LastProductLabelText"));
            // Using spans lets a bound, translated piece and the literal ": " sit in one label,
            // which a single Text binding cannot combine.
            lastProductCaptionLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    lastProductTextSpan,
                    new Span { Text = ": " }
                }
            };
            headerGrid.Children.Add(lastProductCaptionLabel);

            var lastProductLabel = new Label
            {
                Style = (Style)FindStaticResource("smallHeaderLabel"),
                Margin = new Thickness(0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(lastProductLabel, 1);
            Grid.SetColumn(lastProductLabel, 2);
            lastProductLabel.SetBinding(Label.TextProperty, new Binding("LastProductDescription"));
            lastProductLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLastProduct"));
            headerGrid.Children.Add(lastProductLabel);

            var lastProductDateLabel = new Label
            {
                Style = (Style)FindStaticResource("smallHeaderLabel"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(lastProductDateLabel, 2);
            Grid.SetColumn(lastProductDateLabel, 2);
            lastProductDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLastProduct"));
            var onSpan = new Span();
            onSpan.SetBinding(Span.TextProperty, Translate("Global_On"));
            var deliveredDateSpan = new Span();
            // "{0:d}" formats the date with the current culture's short date pattern; the spans
            // join into " (", the translated word, a space, that date and ")".
            deliveredDateSpan.SetBinding(Span.TextProperty, new Binding("LastProductDeliveredDate", stringFormat: "{0:d}"));
            lastProductDateLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = " (" },
                    onSpan,
                    new Span { Text = " " },
                    deliveredDateSpan,
                    new Span { Text = ")" }
                }
            };
            headerGrid.Children.Add(lastProductDateLabel);

            cardGrid.Children.Add(headerGrid);

            var productsGrid = new Grid();
            Grid.SetRow(productsGrid, 1);
            Grid.SetColumn(productsGrid, 0);

            var productsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            // BindableLayout creates one child view per item directly inside this StackLayout,
            // with no virtualization, so every product row exists at once.
            productsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Products"));

            var emptyLayout = new StackLayout
            {
                Margin = new Thickness(8, 4)
            };
            emptyLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "DisabledColor");
            var noProductsLabel = new Label
            {
                Padding = new Thickness(8)
            };
            noProductsLabel.SetBinding(Label.TextProperty, Translate("PriorCargoPage_NoProductsInCompartmentLabelText"));
            emptyLayout.Children.Add(noProductsLabel);
            // This view is shown in place of the rows when Products has no items, giving the empty
            // compartment a visible message.
            BindableLayout.SetEmptyView(productsLayout, emptyLayout);

            // Each product row is created by CompartmentItemTemplate once per item in Products.
            BindableLayout.SetItemTemplate(productsLayout, new DataTemplate(new InventoryTabTemplate.CompartmentItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate));

            productsGrid.Children.Add(productsLayout);
            cardGrid.Children.Add(productsGrid);

            frame.Content = cardGrid;
            return frame;
        }

        /// <summary>
        /// Builds a translation binding by invoking the markup extension from code rather than
        /// XAML; when stringFormat is null, the binding carries the translated text without extra
        /// formatting.
        /// </summary>
        private static BindingBase Translate(string key, string stringFormat = null)
        {
            return new TranslateExtension { Text = key, StringFormat = stringFormat }.ProvideValue(null);
        }

        /// <summary>
        /// Checks the page's own dictionary first, so a page-level entry overrides an
        /// application-level one with the same key. Only otherwise does it search the application's
        /// resources. Callers cast the result to Style.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources.FindResource(key);
        }
    }
}
