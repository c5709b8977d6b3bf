/*
 * Builds the pricing footer of the order page in code: a silver divider followed by three rows for
 * price, tax and total. The footer is shown only when the binding context's ShouldShowPricing is
 * true. LoadDataTemplate assembles the stack and hands each row to CreateTotalRow, which pairs a
 * translated caption with a currency-formatted value bound to a path on the inherited binding
 * context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace obbeRa.Views{
public partial class OrderPage : global::Xamarin.Forms.TabbedPage, global::Prism.Navigation.IDestructible {
private sealed class PricingTotalsTemplate
{
    internal object[] parentValues;
    internal OrderPage root;

    public PricingTotalsTemplate()
    {
    }

    internal object LoadDataTemplate()
    {
        var totals = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0, 0, 5, 0)
        };
        // Because visibility is bound on the outer stack, the divider and all three rows hide
        // together.
        totals.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShouldShowPricing"));

        totals.Children.Add(new BoxView { Color = Color.Silver, HeightRequest = 1 });
        totals.Children.Add(CreateTotalRow("Global_Price", "OrderTotalPrice"));
        totals.Children.Add(CreateTotalRow("Global_Tax", "OrderTotalTax"));
        totals.Children.Add(CreateTotalRow("Global_Total", "OrderTotal"));

        return totals;
    }

    private static StackLayout CreateTotalRow(string captionKey, string valuePath)
    {
        var caption = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
        var translation = new TranslateExtension { StringFormat = "{0}:", Text = captionKey };
        // The extension turns the caption key into a binding, so a translation "Tax" appears as
        // "Tax:".
        caption.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)translation).ProvideValue(null));

        var value = new Label { HorizontalOptions = LayoutOptions.End };
        // The currency format follows the current culture, so 12.5 shows as "$12.50" under en-US.
        value.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: "{0:c}"));

        // The caption fills the spare width and the value is end-aligned, so the amounts line up
        // at the right edge.
        var row = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = 2,
            Padding = new Thickness(2, 0, 2, 0)
        };
        row.Children.Add(caption);
        row.Children.Add(value);
        return row;
    }
}

private sealed partial class ItemTemplateLoader
{
    internal object[] parentValues;
    internal OrderPage root;

    public ItemTemplateLoader()
    {
    }
}
}}
