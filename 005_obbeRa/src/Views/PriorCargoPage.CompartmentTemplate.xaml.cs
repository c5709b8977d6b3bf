/*
 * Builds, in code, the card shown for one compartment on the prior cargo page. The card is a Frame
 * holding a three-row grid: a header with name, capacity and last-product details, a list of
 * products, and two action buttons. Every data value comes through a binding path, so the card
 * shows whatever binding context it is given. Styles are looked up by FindStyle, which checks the
 * page's resources and then the application's. Localized text comes through Translate, which turns
 * a key into a binding. Product rows are built by CompartmentItemTemplate, which receives this
 * page as its parent value.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using obbeRa.Services.Interfaces;
using System.Diagnostics;
using Prism.Navigation;
using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.Extensions;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PriorCargoPage : ContentPage, IDestructible
    {
        private object LoadCompartmentTemplate()
        {
            var frame = new Frame
            {
                Style = FindStyle("FrameCardStyle")
            };
            // SetDynamicResource keeps the background linked to the "SecondaryTextColor" key, so a
            // later change to that resource reaches cards that already exist. A plain assignment
            // would copy the colour only once.
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryTextColor");

            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0)
            };
            // The rows are 0 for the header, 1 for the products and 2 for the actions. Each child
            // sets its own row with Grid.SetRow.
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Compartment header
            var headerGrid = new Grid
            {
                Padding = new Thickness(4),
                RowSpacing = 0
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star weights 2:3:6 split the width into elevenths. The name column gets 2,
            // captions get 3 and values get 6. For example, 330 units of width gives 60, 90 and
            // 180.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });

            var compartmentNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Style = FindStyle("headerLabel"),
                FontSize = 40,
                Padding = new Thickness(8, 0, 4, 0)
            };
            Grid.SetRow(compartmentNameLabel, 0);
            Grid.SetColumn(compartmentNameLabel, 0);
            // Spanning all three header rows lets the 40-point name sit to the left of the caption
            // and value rows without making the first row taller.
            Grid.SetRowSpan(compartmentNameLabel, 3);
            compartmentNameLabel.SetBinding(Label.TextProperty, "CompartmentNameDisplay");
            compartmentNameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            headerGrid.Children.Add(compartmentNameLabel);

            var capacityCaptionLabel = new Label
            {
                Style = FindStyle("SmallLabelStyle")
            };
            // The "{0}:" format adds a colon after the translated caption. Translated text "X" is
            // shown as "X:".
            capacityCaptionLabel.SetBinding(Label.TextProperty, Translate("Global_Capacity", "{0}:"));
            Grid.SetRow(capacityCaptionLabel, 0);
            Grid.SetColumn(capacityCaptionLabel, 1);
            headerGrid.Children.Add(capacityCaptionLabel);

            var capacityLabel = new Label
            {
                Style = FindStyle("smallHeaderLabel")
            };
            capacityLabel.SetBinding(Label.TextProperty, "CapacityDisplay");
            Grid.SetRow(capacityLabel, 0);
            Grid.SetColumn(capacityLabel, 2);
            headerGrid.Children.Add(capacityLabel);

            var lastProductCaptionLabel = new Label
            {
                Style = FindStyle("SmallLabelStyle")
            };
            Grid.SetRow(lastProductCaptionLabel, 1);
            Grid.SetColumn(lastProductCaptionLabel, 1);
            // The caption, the description and the delivery line all bind IsVisible to
            // ShowLastProduct, so all three appear or hide together.
            lastProductCaptionLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowLastProduct");
            var lastProductCaptionText = new FormattedString();
            var lastProductCaptionSpan = new Span();
            lastProductCaptionSpan.SetBinding(Span.TextProperty, Translate("PriorCargoPage_LastProductLabelText"));
            lastProductCaptionText.Spans.Add(lastProductCaptionSpan);
            // The colon is a separate fixed span because this translation binding has no string
            // format, unlike the capacity caption.
            lastProductCaptionText.Spans.Add(new Span { Text = ": " });
            lastProductCaptionLabel.FormattedText = lastProductCaptionText;
            headerGrid.Children.Add(lastProductCaptionLabel);

            var lastProductLabel = new Label
            {
                Style = FindStyle("smallHeaderLabel"),
                Margin = new Thickness(0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(lastProductLabel, 1);
            Grid.SetColumn(lastProductLabel, 2);
            lastProductLabel.SetBinding(Label.TextProperty, "LastProductDescription");
            // TailTruncation cuts a long description with an ellipsis so it stays inside column 2
            // and row 1.
            lastProductLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowLastProduct");
            headerGrid.Children.Add(lastProductLabel);

            var lastDeliveryLabel = new Label
            {
                Style = FindStyle("smallHeaderLabel"),
                Margin = new Thickness(0)
            };
            // The delivery line sits under the description in the value column, while column 1 of
            // row 2 stays empty. Its text is built as " (" + translated word + " " + date + ")".
            Grid.SetRow(lastDeliveryLabel, 2);
            Grid.SetColumn(lastDeliveryLabel, 2);
            lastDeliveryLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowLastProduct");
            var lastDeliveryText = new FormattedString();
            lastDeliveryText.Spans.Add(new Span { Text = " (" });
            var onSpan = new Span();
            onSpan.SetBinding(Span.TextProperty, Translate("Global_On"));
            lastDeliveryText.Spans.Add(onSpan);
            lastDeliveryText.Spans.Add(new Span { Text = " " });
            var deliveredDateSpan = new Span();
            // "{0:d}" formats the date in the current culture's short date pattern.
            deliveredDateSpan.SetBinding(Span.TextProperty, new Binding("LastProductDeliveredDate", stringFormat: "{0:d}"));
            lastDeliveryText.Spans.Add(deliveredDateSpan);
            lastDeliveryText.Spans.Add(new Span { Text = ")" });
            lastDeliveryLabel.FormattedText = lastDeliveryText;
            headerGrid.Children.Add(lastDeliveryLabel);

            mainGrid.Children.Add(headerGrid);

            // Products in the compartment
            var productsGrid = new Grid();
            Grid.SetRow(productsGrid, 1);
            Grid.SetColumn(productsGrid, 0);

            var productsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3
            };
            // BindableLayout creates one child view per item in Products, inside this StackLayout.
            productsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Products");

            var emptyLayout = new StackLayout
            {
                Margin = new Thickness(8, 4)
            };
            emptyLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "DisabledColor");
            var emptyLabel = new Label
            {
                Padding = new Thickness(8)
            };
            emptyLabel.SetBinding(Label.TextProperty, Translate("PriorCargoPage_NoProductsInCompartmentLabelText"));
            emptyLayout.Children.Add(emptyLabel);
            // The empty view, a shaded box with a translated message, is shown instead of rows
            // when Products has no items.
            BindableLayout.SetEmptyView(productsLayout, emptyLayout);

            // The product template is called once per product item, so each row gets its own
            // control tree.
            BindableLayout.SetItemTemplate(productsLayout, new DataTemplate(new CompartmentTemplate.CompartmentItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate));

            // The product list sits in a one-cell grid in row 1 of mainGrid. Both the empty view
            // and the item template are set before the list is added.
            productsGrid.Children.Add(productsLayout);
            mainGrid.Children.Add(productsGrid);

            // Actions
            var actionsGrid = new Grid
            {
                Style = FindStyle("ActionListGridStyle"),
                Margin = new Thickness(8, 8, 8, 4)
            };
            Grid.SetRow(actionsGrid, 2);
            Grid.SetColumn(actionsGrid, 0);
            // Two equal star columns give each action button half of the row.
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var addProductButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = FindStyle("smallTertiaryButtonStyle")
            };
            Grid.SetRow(addProductButton, 0);
            Grid.SetColumn(addProductButton, 0);
            // Both button commands come from the compartment binding context, so this card holds
            // no action logic of its own.
            addProductButton.SetBinding(Button.CommandProperty, "AddProductCommand");
            addProductButton.SetBinding(Button.TextProperty, Translate("PriorCargoPage_AddProductButtonText"));
            actionsGrid.Children.Add(addProductButton);

            var emptyCompartmentButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = FindStyle("smallTertiaryButtonStyle")
            };
            Grid.SetRow(emptyCompartmentButton, 0);
            Grid.SetColumn(emptyCompartmentButton, 1);
            emptyCompartmentButton.SetBinding(Button.CommandProperty, "EmptyCompartmentCommand");
            emptyCompartmentButton.SetBinding(Button.TextProperty, Translate("PriorCargoPage_EmptyCompartmentButtonText"));
            actionsGrid.Children.Add(emptyCompartmentButton);

            mainGrid.Children.Add(actionsGrid);

            // The Frame is the root that is returned. The header, products and actions live in
            // mainGrid, which becomes the Frame's single content.
            frame.Content = mainGrid;
            return frame;
        }

        /// <summary>
        /// Resolves a style by key, looking first in this page's own resources and then in the
        /// application's resources.
        /// </summary>
        private Style FindStyle(string key)
        {
            // The null check covers a page with no resource dictionary. When both the page and the
            // application define the key, the page entry wins.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;

            // The direct cast throws InvalidCastException if the resource found is not a Style,
            // while a null result passes through unchanged.
            return (Style)Application.Current.Resources.FindResource(key);
        }

        /// <summary>
        /// Makes a new TranslateExtension on each call, so every returned binding is separate and
        /// can be set on exactly one property.
        /// </summary>
        private static BindingBase Translate(string key, string stringFormat = null)
        {
            var extension = new TranslateExtension
            {
                Text = key,
                StringFormat = stringFormat
            };
            // The explicit interface cast selects the generic ProvideValue that returns
            // BindingBase. It passes null because a control tree built in code has no XAML service
            // provider.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }
    }
}
