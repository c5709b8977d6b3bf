/*
 * Builds in code the visual tree for one compartment entry: a vertical stack that holds a "no
 * products" label and a card showing the product and its on-board quantity. Both children bind to
 * ShowItem, the label through an inverted converter, so for a boolean value only one of the two is
 * visible. The converter and the card style come from FindResource, which searches parentValues
 * before the application resources. Translated captions come from Translate.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class InventorySummaryPage : TabbedPage
    {
        private sealed partial class InventoryTabTemplate
        {
            internal sealed partial class CompartmentItemTemplate
            {
                /// <summary>
                /// Ordered chain of objects searched by FindResource. The first VisualElement whose
                /// resources hold the key wins, and other entries are skipped. A null chain means
                /// only the application resources are consulted.
                /// </summary>
                internal object[] parentValues;

                /// <summary>
                /// Returns a new StackLayout on each call, so every item gets its own controls. The
                /// bindings name no source, so they resolve against the BindingContext the returned
                /// layout inherits.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var row = new StackLayout();
                    row.Orientation = StackOrientation.Vertical;

                    var noProductsLabel = new Label();
                    // If the key is found nowhere, FindResource returns null and the cast passes a
                    // null converter, which leaves ShowItem uninverted.
                    noProductsLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowItem", converter: (IValueConverter)FindResource("InvertedBoolConverter"));
                    noProductsLabel.SetBinding(Label.TextProperty, Translate("PriorCargoPage_NoProductsInCompartmentLabelText"));
                    noProductsLabel.Padding = new Thickness(8.0);
                    row.Children.Add(noProductsLabel);

                    var card = new Frame();
                    card.Style = (Style)FindResource("FrameCardStyle");
                    card.BackgroundColor = Color.FromHex("#D5F4F5");
                    // A dynamic resource is re-read when that resource changes, unlike the fixed
                    // hex background set above.
                    card.SetDynamicResource(Frame.BorderColorProperty, "TransparentColor");
                    // The card binds to ShowItem without the converter, the opposite of the label
                    // above.
                    card.SetBinding(VisualElement.IsVisibleProperty, "ShowItem");

                    var cardGrid = new Grid();
                    cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    var detailsGrid = new Grid();
                    Grid.SetRow(detailsGrid, 0);
                    Grid.SetColumn(detailsGrid, 0);
                    detailsGrid.Margin = new Thickness(4.0, 8.0, 0.0, 8.0);
                    detailsGrid.VerticalOptions = LayoutOptions.FillAndExpand;
                    detailsGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
                    detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    var productLabel = new Label();
                    Grid.SetRow(productLabel, 0);
                    // The text reads "Description (ItemId)". When it is too long the end is cut,
                    // so the item id disappears first.
                    productLabel.LineBreakMode = LineBreakMode.TailTruncation;
                    var productText = new FormattedString();
                    var descriptionSpan = new Span();
                    descriptionSpan.SetBinding(Span.TextProperty, "Description");
                    productText.Spans.Add(descriptionSpan);
                    productText.Spans.Add(new Span { Text = " (" });
                    var itemIdSpan = new Span();
                    itemIdSpan.SetBinding(Span.TextProperty, "ItemId");
                    productText.Spans.Add(itemIdSpan);
                    productText.Spans.Add(new Span { Text = ")" });
                    productLabel.FormattedText = productText;
                    detailsGrid.Children.Add(productLabel);

                    var onBoardLabel = new Label();
                    Grid.SetRow(onBoardLabel, 1);
                    var onBoardText = new FormattedString();
                    var onBoardCaptionSpan = new Span();
                    onBoardCaptionSpan.SetBinding(Span.TextProperty, Translate("Global_OnBoard"));
                    onBoardText.Spans.Add(onBoardCaptionSpan);
                    onBoardText.Spans.Add(new Span { Text = ": " });
                    var quantitySpan = new Span();
                    // For a numeric Quantity, F0 rounds to no decimals. For example, 12.6 shows as
                    // 13, giving a line like "caption: 13 Uom".
                    quantitySpan.SetBinding(Span.TextProperty, "Quantity", stringFormat: "{0:F0}");
                    quantitySpan.FontFamily = "Roboto-Bold";
                    quantitySpan.FontAttributes = FontAttributes.Bold;
                    onBoardText.Spans.Add(quantitySpan);
                    onBoardText.Spans.Add(new Span { Text = " " });
                    var uomSpan = new Span();
                    uomSpan.SetBinding(Span.TextProperty, "Uom");
                    uomSpan.FontFamily = "Roboto-Bold";
                    uomSpan.FontAttributes = FontAttributes.Bold;
                    onBoardText.Spans.Add(uomSpan);
                    onBoardLabel.FormattedText = onBoardText;
                    detailsGrid.Children.Add(onBoardLabel);

                    cardGrid.Children.Add(detailsGrid);
                    card.Content = cardGrid;
                    row.Children.Add(card);
                    return row;
                }

                /// <summary>
                /// Returns the first match in parentValues order, then the application-wide match,
                /// else null.
                /// </summary>
                private object FindResource(string key)
                {
                    if (parentValues != null)
                    {
                        foreach (var value in parentValues)
                        {
                            if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                                return resource;
                        }
                    }

                    // The null-conditional covers the case where Application.Current is not set.
                    if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                        return appResource;

                    return null;
                }

                private static BindingBase Translate(string text)
                {
                    // Wraps the resource key in a TranslateExtension and asks it for its binding,
                    // passing no service provider. The result is applied with SetBinding to label
                    // and span text.
                    return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text }).ProvideValue(null);
                }
            }
        }
    }
}
