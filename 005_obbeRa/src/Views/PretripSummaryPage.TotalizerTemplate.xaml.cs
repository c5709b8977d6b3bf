/*
 * Builds, in code, the view tree for one summary item: three header-and-value label pairs laid out
 * in a two-row, two-column grid. Each header shows translated text and each value label binds to a
 * property of the item's binding context: MeterName, Totalizer and LastProduct.
 */
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class PretripSummaryPage : ContentPage
    {
        /// <summary>
        /// Each call creates a fresh, unshared set of views. This lets every templated item own its
        /// controls, with the relative binding paths resolved against whatever BindingContext the
        /// grid inherits.
        /// </summary>
        object LoadDataTemplate()
        {
            var meterTitleLabel = new Label
            {
                Style = (Style)Application.Current.Resources.FindResource("summaryHeaderLabel"),
            };
            // The header text comes from the binding the translate extension provides for this
            // resource key, not from a fixed string.
            meterTitleLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "SettingsPage_MeterPageTitle" }.ProvideValue(null));

            var meterNameLabel = new Label
            {
                Style = (Style)Application.Current.Resources.FindResource("smallHeaderLabel"),
            };
            meterNameLabel.SetBinding(Label.TextProperty, "MeterName");

            var totalizerTitleLabel = new Label
            {
                Style = (Style)Application.Current.Resources.FindResource("summaryHeaderLabel"),
            };
            totalizerTitleLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "PretripSummaryPage_TotalizerLabelText" }.ProvideValue(null));

            var totalizerLabel = new Label
            {
                Style = (Style)Application.Current.Resources.FindResource("smallHeaderLabel"),
            };
            // The "n1" format adds group separators and keeps one decimal. For example, 12345.67
            // shows as "12,345.7" under an English culture.
            totalizerLabel.SetBinding(Label.TextProperty, "Totalizer", stringFormat: "{0:n1}");

            var productTitleLabel = new Label
            {
                Style = (Style)Application.Current.Resources.FindResource("summaryHeaderLabel"),
            };
            productTitleLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "TotalizerListItem_ProductLabelText" }.ProvideValue(null));

            var productLabel = new Label
            {
                Style = (Style)Application.Current.Resources.FindResource("smallHeaderLabel"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Tail truncation keeps a long product name to one line ending in an ellipsis, so the
            // second row's height does not grow.
            productLabel.SetBinding(Label.TextProperty, "LastProduct");

            var meterStack = new StackLayout
            {
                Children =
                {
                    meterTitleLabel,
                    meterNameLabel
                }
            };
            // Row 0, column 0 places the meter pair top-left, beside the totalizer pair.
            Grid.SetRow(meterStack, 0);
            Grid.SetColumn(meterStack, 0);

            var totalizerStack = new StackLayout
            {
                Children =
                {
                    totalizerTitleLabel,
                    totalizerLabel
                }
            };
            Grid.SetRow(totalizerStack, 0);
            Grid.SetColumn(totalizerStack, 1);

            var productStack = new StackLayout
            {
                Children =
                {
                    productTitleLabel,
                    productLabel
                }
            };
            Grid.SetRow(productStack, 1);
            // No column is set, so the pair starts at the default column 0 and spans both columns
            // across the second row.
            Grid.SetColumnSpan(productStack, 2);

            // The root element of your data template
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // Star widths split the width 3:2. A 500-unit grid gives the meter column
                        // 300 and the totalizer column 200.
                        Width = new GridLength(3, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(2, GridUnitType.Star)
                    }
                },
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // With Auto, the row sizes to its tallest child and the 1 is ignored.
                        Height = new GridLength(1, GridUnitType.Auto)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Auto)
                    }
                },
                Children =
                {
                    meterStack,
                    totalizerStack,
                    productStack
                }
            };

            return grid;
        }
    }
}
