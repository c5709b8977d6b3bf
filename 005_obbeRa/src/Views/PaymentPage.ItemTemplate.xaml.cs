/*
 * Builds in code the row template for a list of payment line items. The template is a ViewCell
 * around a padded card whose stack holds the item description, a four-column grid of translated
 * headers over bound quantity and money values, and a small uppercase helper note.
 * LoadDataTemplate assembles the tree from the top down and uses three static helpers. Translate
 * turns a text key into a binding, and AddHeader and AddAmount place right-aligned labels in row 0
 * or row 1 of a chosen column. All data bindings are relative paths, so they resolve against
 * whatever item the cell's binding context holds.
 */
namespace obbeRa.Views
{
    using System;
    using obbeRa.ViewModels;
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class PaymentPage : ContentPage
    {
        private sealed partial class PaymentDetailTemplate
        {
            /// <summary>
            /// Creates a new ViewCell tree on each call, so no view instance is shared between
            /// rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var container = new ContentView { Padding = new Thickness(5.0, 2.0) };

                var card = new Frame { Padding = new Thickness(10.0) };
                // SetDynamicResource keeps a live link to "CardViewStyle", so the card follows
                // that resource if it is found or replaced later, instead of resolving it once.
                card.SetDynamicResource(VisualElement.StyleProperty, "CardViewStyle");

                var stack = new StackLayout { VerticalOptions = LayoutOptions.Start };

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("ItemDesc"));
                stack.Children.Add(descriptionLabel);

                var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The column widths are 2:1:1:1, so quantity gets 40% and each money column 20%;
                // on 300 units of width that gives 120, 60, 60 and 60.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // This header is added here rather than through AddHeader, so it keeps the default
                // alignment over the quantity column, unlike the right-aligned money headers.
                var qtyHeader = new Label();
                qtyHeader.SetBinding(Label.TextProperty, Translate("Global_Qty"));
                Grid.SetRow(qtyHeader, 0);
                Grid.SetColumn(qtyHeader, 0);
                grid.Children.Add(qtyHeader);

                AddHeader(grid, "Global_UnitPrice", 1);
                AddHeader(grid, "Global_Tax", 2);
                AddHeader(grid, "Global_Total", 3);

                var qtyLabel = new Label();
                Grid.SetRow(qtyLabel, 1);
                Grid.SetColumn(qtyLabel, 0);
                // Quantity and unit share one label as spans, so a Qty of 2.5 with Uom "kg" shows
                // "2.5 kg"; F1 always gives one decimal, so 3 shows as "3.0".
                var qtyText = new FormattedString();
                var qtySpan = new Span();
                qtySpan.SetBinding(Span.TextProperty, new Binding("Qty", stringFormat: "{0:F1}"));
                qtyText.Spans.Add(qtySpan);
                qtyText.Spans.Add(new Span { Text = " " });
                var uomSpan = new Span();
                uomSpan.SetBinding(Span.TextProperty, new Binding("Uom"));
                qtyText.Spans.Add(uomSpan);
                qtyLabel.FormattedText = qtyText;
                grid.Children.Add(qtyLabel);

                AddAmount(grid, "ItemPrice", 1);
                AddAmount(grid, "ItemTax", 2);
                AddAmount(grid, "TotalPrice", 3);

                stack.Children.Add(grid);

                var helperLabel = new Label
                {
                    TextTransform = TextTransform.Uppercase,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = Color.FromRgb(177, 59, 24)
                };
                helperLabel.SetBinding(Label.TextProperty, Translate("PaymentPage_UpdateUnitPriceHelperText"));
                // The note shows only while ShowUpdateUnitPrice is true; when it is hidden, the
                // stack gives it no space.
                helperLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUpdateUnitPrice"));
                stack.Children.Add(helperLabel);

                card.Content = stack;
                container.Content = card;
                cell.View = container;
                return cell;
            }

            private static BindingBase Translate(string key)
            {
                // ProvideValue is passed a null service provider, so this depends on
                // TranslateExtension building its binding without one.
                return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
            }

            private static void AddHeader(Grid grid, string key, int column)
            {
                var label = new Label { HorizontalTextAlignment = TextAlignment.End };
                label.SetBinding(Label.TextProperty, Translate(key));
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                grid.Children.Add(label);
            }

            /// <summary>
            /// Puts a small, right-aligned currency value in row 1, under the header in the same
            /// column.
            /// </summary>
            private static void AddAmount(Grid grid, string path, int column)
            {
                var label = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.End
                };
                // "{0:C}" uses the current culture's currency format, so 12.5 under en-US shows as
                // "$12.50".
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0:C}"));
                Grid.SetRow(label, 1);
                Grid.SetColumn(label, column);
                grid.Children.Add(label);
            }
        }
    }
}
