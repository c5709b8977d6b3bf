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
                internal object[] parentValues;

                /// <summary>
                /// Builds one compartment row in code: a message label shown only when ShowItem is
                /// false, and a card shown only when it is true, so exactly one of the two is
                /// visible per item.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var sl1 = new StackLayout();
                    sl1.Orientation = StackOrientation.Vertical;

                    var lbli2 = new Label();
                    // The inverted converter makes this label the complement of the card's
                    // visibility below; if the resource is missing, FindResource returns null and
                    // the binding applies no conversion, so both would show together.
                    lbli2.SetBinding(VisualElement.IsVisibleProperty, "ShowItem", converter: (IValueConverter)FindResource("InvertedBoolConverter"));
                    // The text comes from a translation binding rather than a fixed string, so it
                    // follows the current language.
                    lbli2.SetBinding(Label.TextProperty, Translate("PriorCargoPage_NoProductsInCompartmentLabelText"));
                    lbli2.Padding = new Thickness(8.0);
                    sl1.Children.Add(lbli2);

                    var fr1 = new Frame();
                    fr1.Style = (Style)FindResource("FrameCardStyle");
                    fr1.BackgroundColor = Color.FromHex("#D5F4F5");
                    fr1.SetDynamicResource(Frame.BorderColorProperty, "TransparentColor");
                    fr1.SetBinding(VisualElement.IsVisibleProperty, "ShowItem");

                    var grd1 = new Grid();
                    grd1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grd1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    var grd2 = new Grid();
                    Grid.SetRow(grd2, 0);
                    Grid.SetColumn(grd2, 0);
                    grd2.Margin = new Thickness(4.0, 8.0, 0.0, 8.0);
                    grd2.VerticalOptions = LayoutOptions.FillAndExpand;
                    grd2.HorizontalOptions = LayoutOptions.FillAndExpand;
                    grd2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grd2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    var lbli3 = new Label();
                    Grid.SetRow(lbli3, 0);
                    lbli3.LineBreakMode = LineBreakMode.TailTruncation;
                    var fsi1 = new FormattedString();
                    var si1 = new Span();
                    si1.SetBinding(Span.TextProperty, "Description");
                    fsi1.Spans.Add(si1);
                    fsi1.Spans.Add(new Span { Text = " (" });
                    var si3 = new Span();
                    si3.SetBinding(Span.TextProperty, "ItemId");
                    fsi1.Spans.Add(si3);
                    fsi1.Spans.Add(new Span { Text = ")" });
                    lbli3.FormattedText = fsi1;
                    grd2.Children.Add(lbli3);

                    var lbli4 = new Label();
                    Grid.SetRow(lbli4, 1);
                    var fsi2 = new FormattedString();
                    var si6 = new Span();
                    si6.SetBinding(Span.TextProperty, Translate("Global_OnBoard"));
                    fsi2.Spans.Add(si6);
                    fsi2.Spans.Add(new Span { Text = ": " });
                    var si8 = new Span();
                    // F0 drops the fractional part for display, e.g. 12.6 becomes "13" and 12.0
                    // becomes "12"; the bound value itself is unchanged.
                    si8.SetBinding(Span.TextProperty, "Quantity", stringFormat: "{0:F0}");
                    si8.FontFamily = "Roboto-Bold";
                    si8.FontAttributes = FontAttributes.Bold;
                    fsi2.Spans.Add(si8);
                    fsi2.Spans.Add(new Span { Text = " " });
                    var si10 = new Span();
                    si10.SetBinding(Span.TextProperty, "Uom");
                    si10.FontFamily = "Roboto-Bold";
                    si10.FontAttributes = FontAttributes.Bold;
                    fsi2.Spans.Add(si10);
                    lbli4.FormattedText = fsi2;
                    grd2.Children.Add(lbli4);

                    grd1.Children.Add(grd2);
                    fr1.Content = grd1;
                    sl1.Children.Add(fr1);
                    return sl1;
                }

                /// <summary>
                /// Searches the resources of parentValues in their stored order and returns the
                /// first match, so an earlier entry overrides a later one and both override
                /// application resources. Returns null when the key is found nowhere, and callers
                /// cast the result directly.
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

                    if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                        return appResource;

                    return null;
                }

                /// <summary>
                /// Produces the binding a TranslateExtension would give in XAML; ProvideValue is
                /// called without a service provider, so the extension must not rely on one.
                /// </summary>
                private static BindingBase Translate(string text)
                {
                    return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text }).ProvideValue(null);
                }
            }
        }
    }
}
