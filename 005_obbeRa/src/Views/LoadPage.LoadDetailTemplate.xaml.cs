/*
 * Builds in code the cell template for a list of load items: each item becomes a white card with a
 * coloured status strip on the left, a tappable detail area showing description, product code,
 * unit and three quantities, and a row of action icons underneath. Helper methods create
 * separators, quantity labels and icon buttons and place them in grid cells through attached
 * properties. Styles and glyphs are looked up in the page's resources first, then in the
 * application's. Most bindings resolve against the item itself, while the tap command resolves
 * through the list view passed in.
 */
using System;
using System.ComponentModel;
using obbeRa.ViewModels.Loads;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views;

public partial class LoadPage : TabbedPage, IDestructible
{
    /// <summary>
    /// The list view is passed in because the selection command lives on the list's BindingContext,
    /// not on the item. The factory lambda runs once for each cell the list creates.
    /// </summary>
    DataTemplate CreateLoadDetailTemplate(BindableObject loadDetailsListView) => new DataTemplate(() =>
    {
        // Column 0 is the fixed 16-unit strip and column 1 takes the remaining width. Row 0 holds
        // the details and row 1 holds the actions.
        var cardGrid = new Grid
        {
            RowSpacing = 0,
            ColumnSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = 16 },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };

        var statusBar = new ContentView
        {
            Margin = new Thickness(1, 1, 0, 1),
            WidthRequest = 16,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.Start
        };
        statusBar.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");
        // Spanning both rows lets the strip run down the whole card, beside both the details and
        // the actions.
        Grid.SetRowSpan(statusBar, 2);
        Grid.SetColumn(statusBar, 0);
        Grid.SetRow(statusBar, 0);
        cardGrid.Children.Add(statusBar);

        // The five rows are filled in order: description, product and unit, separator, quantities,
        // separator. The bottom margin is 0, so the action row sits directly below.
        var detailGrid = new Grid
        {
            Style = FindStyle("GridFormStyle"),
            Margin = new Thickness(16, 16, 16, 0),
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            }
        };
        Grid.SetRow(detailGrid, 0);
        Grid.SetColumn(detailGrid, 1);

        var tap = new TapGestureRecognizer();
        // Because the source is the list view, the path reads the command from the list's context.
        // The "." parameter hands over the current item. Only the detail grid carries this
        // recognizer, so taps on the action grid do not select the item.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.LoadDetailSelectedCommand", source: loadDetailsListView));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        detailGrid.GestureRecognizers.Add(tap);

        var descriptionLabel = new Label { Style = FindStyle("cardHeaderLabelStyle") };
        descriptionLabel.SetBinding(Label.TextProperty, "ItemDesc");
        Grid.SetRow(descriptionLabel, 0);
        detailGrid.Children.Add(descriptionLabel);

        var productCodeLabel = new Label();
        productCodeLabel.SetBinding(Label.TextProperty, "ProductCode");
        var uomLabel = new Label();
        // The format wraps the unit in parentheses, so "kg" is shown as "(kg)".
        uomLabel.SetBinding(Label.TextProperty, "Uom", stringFormat: "({0})");
        var productRow = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children = { productCodeLabel, uomLabel }
        };
        Grid.SetRow(productRow, 1);
        detailGrid.Children.Add(productRow);

        detailGrid.Children.Add(CreateSeparator(2));

        // Three equal columns: row 0 holds translated headers and row 1 holds the matching values.
        var quantityGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            },
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            }
        };
        Grid.SetRow(quantityGrid, 3);
        quantityGrid.Children.Add(CreateQuantityLabel(Translate("Global_OnBoard"), 0, 0));
        quantityGrid.Children.Add(CreateQuantityLabel(Translate("MeteredDeliveryPage_Ordered"), 1, 0));
        quantityGrid.Children.Add(CreateQuantityLabel(Translate("Global_Loaded"), 2, 0));
        // "{0:F1}" shows one decimal place, so 12.345 displays as "12.3".
        quantityGrid.Children.Add(CreateQuantityLabel(new Binding("OnBoardQty", stringFormat: "{0:F1}"), 0, 1));
        quantityGrid.Children.Add(CreateQuantityLabel(new Binding("EstimatedQty", stringFormat: "{0:F1}"), 1, 1));
        quantityGrid.Children.Add(CreateQuantityLabel(new Binding("GrossQty", stringFormat: "{0:F1}"), 2, 1));
        detailGrid.Children.Add(quantityGrid);

        detailGrid.Children.Add(CreateSeparator(4));
        cardGrid.Children.Add(detailGrid);

        var actionGrid = new Grid
        {
            Style = FindStyle("ActionListGridStyle"),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        Grid.SetColumn(actionGrid, 1);
        Grid.SetRow(actionGrid, 1);

        // Each action command is resolved on the item and receives the item as its parameter. This
        // button is shown only while CanLoadAsOrdered is true.
        var loadedAsOrderedButton = CreateActionButton("IconDolly", "ItemLoadedAsOrderedCommand", 0);
        loadedAsOrderedButton.SetBinding(VisualElement.IsVisibleProperty, "CanLoadAsOrdered");
        actionGrid.Children.Add(loadedAsOrderedButton);

        // The slash shares column 1 with the not-loaded button, so it is drawn over that button's
        // dolly glyph. RotationX of 180 flips it vertically.
        var slashLabel = new Label
        {
            Text = (string)FindResource("IconSlash"),
            FontFamily = "FA-R",
            FontSize = 30,
            RotationX = 180
        };
        Grid.SetColumn(slashLabel, 1);
        actionGrid.Children.Add(slashLabel);

        actionGrid.Children.Add(CreateActionButton("IconDolly", "ItemNotLoadedCommand", 1));

        var moveButton = CreateActionButton("IconClone", "MoveItemCommand", 2);
        moveButton.Padding = new Thickness(12, 0, 12, 0);
        actionGrid.Children.Add(moveButton);

        cardGrid.Children.Add(actionGrid);

        // The top margin of 4 separates consecutive cards.
        return new ViewCell
        {
            View = new Frame
            {
                Style = FindStyle("CardViewStyle"),
                Margin = new Thickness(0, 4, 0, 0),
                BackgroundColor = Color.White,
                Content = cardGrid
            }
        };
    });

    /// <summary>
    /// Returns a styled separator already assigned to the given row of the detail grid. The caller
    /// still has to add it.
    /// </summary>
    ContentView CreateSeparator(int row)
    {
        var separator = new ContentView
        {
            Style = FindStyle("CardSeparatorStyle"),
            Margin = new Thickness(0, 4)
        };
        Grid.SetRow(separator, row);
        return separator;
    }

    /// <summary>
    /// It takes a BindingBase so one helper serves both the translated headers from Translate and
    /// the value bindings. End alignment lines up the numbers in each column.
    /// </summary>
    static Label CreateQuantityLabel(BindingBase text, int column, int row)
    {
        var label = new Label
        {
            HorizontalTextAlignment = TextAlignment.End,
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
        };
        label.SetBinding(Label.TextProperty, text);
        Grid.SetColumn(label, column);
        Grid.SetRow(label, row);
        return label;
    }

    ImageButton CreateActionButton(string glyphKey, string commandPath, int column)
    {
        var icon = new FontImageSource
        {
            FontFamily = "FA-S",
            Glyph = (string)FindResource(glyphKey),
            Size = 30
        };
        // A dynamic resource lets the icon colour follow later changes to PrimaryTextColor, which
        // a one-time lookup would not.
        icon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");
        var button = new ImageButton
        {
            HorizontalOptions = LayoutOptions.End,
            Source = icon
        };
        button.SetBinding(ImageButton.CommandProperty, commandPath);
        button.SetBinding(ImageButton.CommandParameterProperty, ".");
        Grid.SetColumn(button, column);
        return button;
    }

    /// <summary>
    /// ProvideValue is called directly with a null service provider to get a binding usable from
    /// code.
    /// </summary>
    static BindingBase Translate(string key) =>
        ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);

    /// <summary>
    /// When the page has no resources or lacks the key, lookup falls back to the application-level
    /// resources.
    /// </summary>
    object FindResource(string key) =>
        Resources != null && Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources.FindResource(key);

    /// <summary>
    /// A resource under this key that is not a Style throws an InvalidCastException here.
    /// </summary>
    Style FindStyle(string key) => (Style)FindResource(key);
}
