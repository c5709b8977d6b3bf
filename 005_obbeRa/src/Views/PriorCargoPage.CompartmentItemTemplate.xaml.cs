/*
 * Builds in code the view for one compartment item: a padded label shown while the item's ShowItem
 * is false, and a card shown while it is true that holds an edit button, the item's description,
 * id and on-board quantity, and a delete button. parentValues carries the ancestor objects and
 * must be set before LoadDataTemplate runs. It is used twice: to find the PriorCargoPage that the
 * buttons bind to, and by FindResource to look up styles, converters and glyphs before falling
 * back to application resources.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class PriorCargoPage
    {
        private sealed partial class CompartmentTemplate
        {
            internal sealed partial class CompartmentItemTemplate
            {
                /// <summary>
                /// Ancestor objects searched in their stored order; if this is null, the OfType
                /// calls throw.
                /// </summary>
                internal object[] parentValues;

                internal object LoadDataTemplate()
                {
                    // First PriorCargoPage among the ancestors; it is the binding source for both
                    // buttons, which is why their paths begin with BindingContext.
                    var page = parentValues.OfType<PriorCargoPage>().FirstOrDefault();

                    var layout = new StackLayout { Orientation = StackOrientation.Vertical };

                    var emptyLabel = new Label();
                    emptyLabel.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding("ShowItem", converter: (IValueConverter)FindResource("InvertedBoolConverter")));
                    emptyLabel.SetBinding(Label.TextProperty, Translate("PriorCargoPage_NoProductsInCompartmentLabelText"));
                    emptyLabel.Padding = new Thickness(8);
                    layout.Children.Add(emptyLabel);

                    var card = new Frame
                    {
                        Style = (Style)FindResource("FrameCardStyle"),
                        BackgroundColor = new Color(0.8352941274642944, 0.95686274766922, 0.9607843160629272, 1)
                    };
                    // A dynamic resource, unlike the static lookups, so the border follows later
                    // changes to TransparentColor.
                    card.SetDynamicResource(Frame.BorderColorProperty, "TransparentColor");
                    card.SetBinding(VisualElement.IsVisibleProperty, "ShowItem");

                    // One Auto row and three columns: the Auto outer columns size to the two
                    // buttons, and the Star middle column gives the details all remaining width.
                    var grid = new Grid();
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                    // Edit button in column 0, shown by the page's CanAdjustInventory and running
                    // its EditCompartmentItemCommand.
                    grid.Children.Add(CreateItemButton(0, page,
                        "BindingContext.CanAdjustInventory", "BindingContext.EditCompartmentItemCommand", "IconEdit"));

                    var details = new Grid
                    {
                        Margin = new Thickness(4, 8, 0, 8),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // The details sit in the middle column; their two Auto rows stack description
                    // over quantity.
                    Grid.SetRow(details, 0);
                    Grid.SetColumn(details, 1);
                    details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    details.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    // Builds "Description (ItemId)" from four spans, for example "Diesel (42)";
                    // TailTruncation cuts long text with an ellipsis.
                    var descriptionLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
                    Grid.SetRow(descriptionLabel, 0);
                    var descriptionText = new FormattedString();
                    var descriptionSpan = new Span();
                    descriptionSpan.SetBinding(Span.TextProperty, "Description");
                    descriptionText.Spans.Add(descriptionSpan);
                    descriptionText.Spans.Add(new Span { Text = " (" });
                    var itemIdSpan = new Span();
                    itemIdSpan.SetBinding(Span.TextProperty, "ItemId");
                    descriptionText.Spans.Add(itemIdSpan);
                    descriptionText.Spans.Add(new Span { Text = ")" });
                    descriptionLabel.FormattedText = descriptionText;
                    details.Children.Add(descriptionLabel);

                    var quantityLabel = new Label();
                    Grid.SetRow(quantityLabel, 1);
                    var quantityText = new FormattedString();
                    var onBoardSpan = new Span();
                    // Translate yields a binding, so this span gets the localized text for the
                    // Global_OnBoard key.
                    onBoardSpan.SetBinding(Span.TextProperty, Translate("Global_OnBoard"));
                    quantityText.Spans.Add(onBoardSpan);
                    quantityText.Spans.Add(new Span { Text = ": " });
                    var quantitySpan = new Span { FontFamily = "Roboto-Bold", FontAttributes = FontAttributes.Bold };
                    // F0 shows no decimals, so a Quantity of 12.6 with Uom "L" reads "<on-board
                    // text>: 13 L", with the number and unit in bold.
                    quantitySpan.SetBinding(Span.TextProperty, new Binding("Quantity", stringFormat: "{0:F0}"));
                    quantityText.Spans.Add(quantitySpan);
                    quantityText.Spans.Add(new Span { Text = " " });
                    var uomSpan = new Span { FontFamily = "Roboto-Bold", FontAttributes = FontAttributes.Bold };
                    uomSpan.SetBinding(Span.TextProperty, "Uom");
                    quantityText.Spans.Add(uomSpan);
                    quantityLabel.FormattedText = quantityText;
                    details.Children.Add(quantityLabel);

                    grid.Children.Add(details);

                    // Delete button in column 2, gated by CanZeroOutInventory and wired to
                    // RemoveCompartmentItemCommand.
                    grid.Children.Add(CreateItemButton(2, page,
                        "BindingContext.CanZeroOutInventory", "BindingContext.RemoveCompartmentItemCommand", "IconTrash"));

                    card.Content = grid;
                    layout.Children.Add(card);
                    return layout;
                }

                /// <summary>
                /// Makes an icon button for the given grid column whose visibility and command bind
                /// to paths on page, while its parameter is the item itself.
                /// </summary>
                private ImageButton CreateItemButton(int column, object page, string visiblePath, string commandPath, string iconKey)
                {
                    var button = new ImageButton
                    {
                        Margin = new Thickness(16, 8),
                        BackgroundColor = Color.Transparent,
                        BorderColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center
                    };
                    Grid.SetColumn(button, column);
                    button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath, source: page));
                    button.SetBinding(ImageButton.CommandProperty, new Binding(commandPath, source: page));
                    // "." with no source binds the button's own binding context, the item, so the
                    // page command receives the item it acts on.
                    button.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

                    // The glyph comes from a resource lookup, so a missing icon key throws
                    // KeyNotFoundException.
                    var icon = new FontImageSource
                    {
                        Glyph = (string)FindResource(iconKey),
                        FontFamily = "FA-S",
                        Size = 24
                    };
                    // The icon colour follows PrimaryTextColor dynamically.
                    icon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");
                    button.Source = icon;
                    return button;
                }

                /// <summary>
                /// Searches the VisualElement ancestors in parentValues order and returns the first
                /// match, skipping any whose Resources is null, then tries application resources;
                /// if no dictionary has the key it throws, which stops LoadDataTemplate.
                /// </summary>
                private object FindResource(string key)
                {
                    foreach (var parent in parentValues.OfType<VisualElement>())
                    {
                        if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                    if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                        return appValue;
                    throw new KeyNotFoundException($"StaticResource not found for key {key}");
                }

                private static BindingBase Translate(string key)
                {
                    // Creates a TranslateExtension for the key and calls ProvideValue with a null
                    // service provider to get the binding that callers pass to SetBinding.
                    return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
                }
            }
        }
    }
}
