/*
 * Builds in code the item template for the pretrip summary list. Each item becomes a two-column
 * grid: item ID and on-hand quantity share the top row, and the description spans both columns
 * below. Header captions come from translation keys turned into bindings. Styles are looked up on
 * the page's resources first, then on the application's, and a missing key leaves the style null.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PretripSummaryPage : ContentPage
    {
        private DataTemplate CreateItemSummaryTemplate()
        {
            // The factory runs once for each displayed item, so every cell gets its own controls,
            // and the bindings resolve against that item's binding context.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // Star widths split the row 3:2, so a 300-unit-wide grid gives the item column 180
                // and the quantity column 120.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var itemStack = new StackLayout();
                itemStack.Children.Add(CreateHeaderLabel("Global_Item"));
                var itemIdLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = GetStyle("smallHeaderLabel")
                };
                itemIdLabel.SetBinding(Label.TextProperty, "ItemID");
                itemStack.Children.Add(itemIdLabel);
                grid.Children.Add(itemStack, 0, 0);

                var quantityStack = new StackLayout();
                quantityStack.Children.Add(CreateHeaderLabel("AdjustCompartmentInventory_Popup_OnBoardHintText"));
                var quantityLabel = new Label
                {
                    Style = GetStyle("smallHeaderLabel")
                };
                // The format "n1" shows one decimal place with group separators, so 1234.5 appears
                // as 1,234.5 under an en-US culture.
                quantityLabel.SetBinding(Label.TextProperty, "QtyOH", stringFormat: "{0:n1}");
                Grid.SetColumn(quantityLabel, 2);
                quantityStack.Children.Add(quantityLabel);
                grid.Children.Add(quantityStack, 1, 0);

                var descriptionStack = new StackLayout();
                descriptionStack.Children.Add(CreateHeaderLabel("Global_Description"));
                var descriptionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = GetStyle("smallHeaderLabel")
                };
                descriptionLabel.SetBinding(Label.TextProperty, "ItemDescription");
                descriptionStack.Children.Add(descriptionLabel);
                // The arguments are left, right, top and bottom: columns 0 up to 2 and rows 1 up
                // to 2, so the description fills the whole second row.
                grid.Children.Add(descriptionStack, 0, 2, 1, 2);

                return grid;
            });
        }

        private Label CreateHeaderLabel(string translationKey)
        {
            var label = new Label
            {
                Style = GetStyle("summaryHeaderLabel")
            };
            // The header text is bound through the translation extension's binding rather than set
            // once as a fixed string.
            label.SetBinding(Label.TextProperty, Translate(translationKey));
            return label;
        }

        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private Style GetStyle(string key)
        {
            // A page resource under the key wins even if it is not a Style; the as-cast then
            // returns null instead of falling through to application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
