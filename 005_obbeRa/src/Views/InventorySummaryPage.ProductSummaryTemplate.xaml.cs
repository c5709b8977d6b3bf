/*
 * Builds, in code, a data template that shows each inventory item as a card: a header with the
 * description and an "ID (unit)" line, above a tinted frame of three quantity columns. Every label
 * binds to a property of the item that becomes the card's binding context: ItemDescription,
 * ItemID, UOMExpansion, ResolvedQuantity, QtyOnRoute, OverShort and ShowItem. Styles and the
 * converter come from GetStaticResource, which checks the page's resources before the
 * application's, while colors set with SetDynamicResource follow later changes to those resource
 * keys. CreateQuantityStack builds each caption-and-value column, and the template then reaches
 * into the over/short column to add a color binding.
 */
using obbeRa.Models;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventorySummaryPage : TabbedPage
    {
        private DataTemplate CreateProductSummaryTemplate()
        {
            // The factory lambda runs for each item the list realizes, so every card gets its own
            // fresh views, and the named resources are looked up again on each run.
            return new DataTemplate(() =>
            {
                var descriptionLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = (Style)GetStaticResource("headerLabel"),
                    FontSize = 24,
                    Padding = new Thickness(8, 0, 4, 0),
                    VerticalOptions = LayoutOptions.End
                };
                descriptionLabel.SetBinding(Label.TextProperty, "ItemDescription");
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                Grid.SetRow(descriptionLabel, 0);
                Grid.SetColumn(descriptionLabel, 0);

                // Two bound spans sit between literal spans, so an ItemID of "A12" with a
                // UOMExpansion of "Case" reads "A12 (Case)".
                var itemIdSpan = new Span();
                itemIdSpan.SetBinding(Span.TextProperty, "ItemID");
                var unitSpan = new Span();
                unitSpan.SetBinding(Span.TextProperty, "UOMExpansion");
                var itemText = new FormattedString();
                itemText.Spans.Add(itemIdSpan);
                itemText.Spans.Add(new Span { Text = " (" });
                itemText.Spans.Add(unitSpan);
                itemText.Spans.Add(new Span { Text = ")" });

                var itemLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Style = (Style)GetStaticResource("headerLabel"),
                    FontSize = 16,
                    Padding = new Thickness(8, 0, 4, 0),
                    FormattedText = itemText
                };
                itemLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                Grid.SetColumn(itemLabel, 0);
                Grid.SetRow(itemLabel, 1);

                // A StackLayout with zero spacing puts the two header labels one under the other
                // inside the single auto-sized cell of headerGrid.
                var headerStack = new StackLayout { Spacing = 0 };
                Grid.SetRow(headerStack, 0);
                Grid.SetColumn(headerStack, 0);
                headerStack.Children.Add(descriptionLabel);
                headerStack.Children.Add(itemLabel);

                var headerGrid = new Grid
                {
                    Padding = new Thickness(4),
                    RowSpacing = 0
                };
                Grid.SetRow(headerGrid, 0);
                Grid.SetColumn(headerGrid, 0);
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                headerGrid.Children.Add(headerStack);

                var onHandStack = CreateQuantityStack("InventorySummaryPage_ByProduct_OnHandLabelText", "ResolvedQuantity", 0);
                var orderedStack = CreateQuantityStack("InventorySummaryPage_ByProduct_OrderedLabelText", "QtyOnRoute", 1);
                var overShortStack = CreateQuantityStack("InventorySummaryPage_ByProduct_OverShortLabelText", "OverShort", 2);
                // Index 1 is the value label because CreateQuantityStack adds the caption first
                // and the value second; changing that order breaks this cast. The over/short
                // converter turns the OverShort value into the label's text color.
                var overShortValueLabel = (Label)overShortStack.Children[1];
                overShortValueLabel.SetBinding(Label.TextColorProperty,
                    new Binding("OverShort", converter: (IValueConverter)GetStaticResource("overShortConverter")));

                // Three equal star-width columns; each quantity stack places itself through the
                // column index it was given (0, 1 and 2).
                var quantityGrid = new Grid { Margin = new Thickness(8) };
                quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                quantityGrid.Children.Add(onHandStack);
                quantityGrid.Children.Add(orderedStack);
                quantityGrid.Children.Add(overShortStack);

                var quantityFrame = new Frame
                {
                    Style = (Style)GetStaticResource("FrameCardStyle"),
                    BackgroundColor = Color.FromHex("#D5F4F5"),
                    Content = quantityGrid
                };
                Grid.SetRow(quantityFrame, 1);
                Grid.SetColumn(quantityFrame, 0);
                quantityFrame.SetDynamicResource(Frame.BorderColorProperty, "TransparentColor");
                // When ShowItem is false the whole quantity frame is hidden, so the card shows
                // only its header and the auto-height row 1 takes no space.
                quantityFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowItem");

                var cardGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Margin = new Thickness(0)
                };
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                cardGrid.Children.Add(headerGrid);
                cardGrid.Children.Add(quantityFrame);

                // The outer card frame wraps the two-row grid, with the header in row 0 and the
                // quantity frame in row 1.
                var cardFrame = new Frame
                {
                    Style = (Style)GetStaticResource("FrameCardStyle"),
                    Content = cardGrid
                };
                cardFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryTextColor");
                return cardFrame;
            });
        }

        /// <summary>
        /// Builds one column with a caption label above a value label shown to one decimal place: a
        /// value of 12 shows "12.0" and 3.456 shows "3.5". The returned stack holds the caption at
        /// index 0 and the value at index 1, and the over/short color binding depends on that
        /// order.
        /// </summary>
        private StackLayout CreateQuantityStack(string captionKey, string valuePath, int column)
        {
            var captionLabel = new Label
            {
                Style = (Style)GetStaticResource("summaryHeaderLabel")
            };
            // The caption's text comes from the binding that Translate returns rather than from a
            // fixed string.
            captionLabel.SetBinding(Label.TextProperty, Translate(captionKey));

            var valueLabel = new Label
            {
                Style = (Style)GetStaticResource("smallHeaderLabel")
            };
            valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: "{0:F1}"));

            var stack = new StackLayout();
            Grid.SetRow(stack, 0);
            Grid.SetColumn(stack, column);
            stack.Children.Add(captionLabel);
            stack.Children.Add(valueLabel);
            return stack;
        }

        /// <summary>
        /// Calls the translate markup extension directly through its
        /// IMarkupExtension&lt;BindingBase&gt; interface with a null service provider, so this
        /// works only if the extension needs no service to produce its binding.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Looks in the page's own dictionary first, so a page entry overrides an application entry
        /// with the same key; on a miss it falls back to the application's resources. Callers cast
        /// the result to Style or IValueConverter, so a value of another type under the key makes
        /// that cast throw.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources.FindResource(key);
        }
    }
}
