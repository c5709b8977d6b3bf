/*
 * Builds the item card for each row of the order's detail list entirely in code, as a
 * Xamarin.Forms ViewCell. OrderDetailTemplate lazily wraps CreateOrderDetailCell in one
 * DataTemplate, and each cell it produces gets its own fresh set of views. CreateOrderDetailCell
 * wires every view to the row item through bindings, and reaches the page-level command through
 * the element named detailsList. The helper methods supply the separators, icons, translated
 * bindings and styles it needs. Styles, converters and glyph strings come from GetResource, which
 * looks in the page's resources first and then in the application's.
 */
using System;
using obbeRa.Models;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using VisualElement = Xamarin.Forms.VisualElement;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPage : Xamarin.Forms.TabbedPage, Prism.Navigation.IDestructible
    {
        /// <summary>
        /// Cache behind OrderDetailTemplate; it stays null until the property is first read.
        /// </summary>
        private DataTemplate _orderDetailTemplate;

        public OrderPage()
        {
            InitializeComponent();

            //Mix in transparent translucency for a frosted glassy look
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetTranslucencyMode(TranslucencyMode.Translucent);
            
        }

        /// <summary>
        /// The ??= creates the DataTemplate only on the first read, so later reads return the same
        /// template. The template still calls CreateOrderDetailCell for every cell it realizes, so
        /// no views are shared between rows.
        /// </summary>
        private DataTemplate OrderDetailTemplate => _orderDetailTemplate ??= new DataTemplate(CreateOrderDetailCell);

        /// <summary>
        /// Assembles one card as a three-column grid: a 16-unit status strip, the details and
        /// actions in the middle, and a 16-unit sub-group strip. All bindings are relative to the
        /// cell's BindingContext, which is the row item, except the tap command.
        /// </summary>
        private ViewCell CreateOrderDetailCell()
        {
            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            // Created first because the detailsGrid and actionGrid column-span bindings use it as
            // their source. Its own bindings are attached further down.
            var subGroupColor = new BoxView
            {
                StyleId = "subGroupColor",
                Margin = new Thickness(0, 1, 1, 1),
                CornerRadius = new CornerRadius(0, 3, 0, 3),
                WidthRequest = 16,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start
            };

            // CornerRadius is top-left, top-right, bottom-left, bottom-right. Here (3,0,3,0)
            // rounds only the left edge, and subGroupColor's (0,3,0,3) rounds only the right edge,
            // so the two strips frame the card.
            var statusColor = new BoxView
            {
                CornerRadius = new CornerRadius(3, 0, 3, 0),
                Margin = new Thickness(1, 1, 0, 1),
                WidthRequest = 16,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start
            };
            statusColor.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");
            Grid.SetRowSpan(statusColor, 2);
            Grid.SetColumn(statusColor, 0);

            // Item details
            var detailsGrid = new Grid
            {
                Style = GetResource<Style>("GridFormStyle"),
                Margin = new Thickness(16, 16, 16, 0)
            };
            Grid.SetColumn(detailsGrid, 1);
            Grid.SetRow(detailsGrid, 0);
            // Column span follows subGroupColor.IsVisible through the isVisibleColspanConverter
            // resource. This lets the details area's width react to whether the sub-group strip is
            // shown.
            detailsGrid.SetBinding(Grid.ColumnSpanProperty, new Binding("IsVisible", converter: GetResource<IValueConverter>("isVisibleColspanConverter"), source: subGroupColor));
            // Nine auto-height rows, 0 to 8, matching the rows used below: header, product,
            // not-to-exceed, separator, quantities, separator, BOL, notes, separator.
            for (int row = 0; row < 9; row++)
            {
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var tapGesture = new TapGestureRecognizer();
            // The cell's own BindingContext is the item, so the selection command is taken from
            // detailsList's BindingContext instead. The "." parameter then passes the item itself
            // to that command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OrderDetailSelectedCommand", source: detailsList));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            detailsGrid.GestureRecognizers.Add(tapGesture);

            var itemDescLabel = new Label { Style = GetResource<Style>("cardHeaderLabelStyle") };
            itemDescLabel.SetBinding(Label.TextProperty, "ItemDesc");
            Grid.SetRow(itemDescLabel, 0);
            detailsGrid.Children.Add(itemDescLabel);

            var productStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(productStack, 1);
            var productCodeLabel = new Label();
            productCodeLabel.SetBinding(Label.TextProperty, "ProductCode");
            productStack.Children.Add(productCodeLabel);
            var uomLabel = new Label();
            // The format wraps the unit in parentheses after the product code, e.g. a Uom of
            // "each" shows as "(each)".
            uomLabel.SetBinding(Label.TextProperty, new Binding("Uom", stringFormat: "({0})"));
            productStack.Children.Add(uomLabel);
            detailsGrid.Children.Add(productStack);

            var notToExceedLabel = new Label { FontAttributes = FontAttributes.Bold };
            // The text comes through the notToExceedBooleanConverter resource. Visibility binds to
            // the same NotToExceed property directly, so the label shows only when that value is
            // true.
            notToExceedLabel.SetBinding(Label.TextProperty, new Binding("NotToExceed", converter: GetResource<IValueConverter>("notToExceedBooleanConverter")));
            Grid.SetRow(notToExceedLabel, 2);
            notToExceedLabel.SetBinding(VisualElement.IsVisibleProperty, "NotToExceed");
            detailsGrid.Children.Add(notToExceedLabel);

            detailsGrid.Children.Add(CreateSeparator(3));

            // Quantities
            var quantityGrid = new Grid();
            Grid.SetRow(quantityGrid, 4);
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            quantityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            quantityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var orderedHeader = new Label { FontSize = smallFontSize, HorizontalTextAlignment = TextAlignment.End };
            orderedHeader.SetBinding(Label.TextProperty, Translate("MeteredDeliveryPage_Ordered"));
            Grid.SetColumn(orderedHeader, 0);
            Grid.SetRow(orderedHeader, 0);
            quantityGrid.Children.Add(orderedHeader);

            var deliveredHeader = new Label { FontSize = smallFontSize, HorizontalTextAlignment = TextAlignment.End };
            deliveredHeader.SetBinding(Label.TextProperty, Translate("OrderDetail_OrderDisplayLineDelivered"));
            Grid.SetColumn(deliveredHeader, 1);
            Grid.SetRow(deliveredHeader, 0);
            quantityGrid.Children.Add(deliveredHeader);

            var backorderHeader = new Label { FontSize = smallFontSize, HorizontalTextAlignment = TextAlignment.End };
            backorderHeader.SetBinding(Label.TextProperty, Translate("DeliveryPage_BackorderQuantityPlaceholderText"));
            Grid.SetColumn(backorderHeader, 2);
            Grid.SetRow(backorderHeader, 0);
            quantityGrid.Children.Add(backorderHeader);

            var orderQtyLabel = new Label { FontSize = smallFontSize, HorizontalTextAlignment = TextAlignment.End };
            // F1 always shows one decimal place, e.g. 12 becomes "12.0" and 3.46 becomes "3.5".
            orderQtyLabel.SetBinding(Label.TextProperty, new Binding("OrderQty", stringFormat: "{0:F1}"));
            Grid.SetColumn(orderQtyLabel, 0);
            Grid.SetRow(orderQtyLabel, 1);
            quantityGrid.Children.Add(orderQtyLabel);

            var deliverQtyLabel = new Label { FontSize = smallFontSize, HorizontalTextAlignment = TextAlignment.End };
            deliverQtyLabel.SetBinding(Label.TextProperty, new Binding("DeliverQty", stringFormat: "{0:F1}"));
            Grid.SetColumn(deliverQtyLabel, 1);
            Grid.SetRow(deliverQtyLabel, 1);
            quantityGrid.Children.Add(deliverQtyLabel);

            var backorderedQtyLabel = new Label { FontSize = smallFontSize, HorizontalTextAlignment = TextAlignment.End };
            backorderedQtyLabel.SetBinding(Label.TextProperty, new Binding("BackorderedQty", stringFormat: "{0:F1}"));
            Grid.SetColumn(backorderedQtyLabel, 2);
            Grid.SetRow(backorderedQtyLabel, 1);
            quantityGrid.Children.Add(backorderedQtyLabel);

            detailsGrid.Children.Add(quantityGrid);

            detailsGrid.Children.Add(CreateSeparator(5));

            // Bill of lading
            var bolLabel = new Label { TextColor = Color.Gray };
            Grid.SetColumn(bolLabel, 0);
            Grid.SetRow(bolLabel, 6);
            // Caption and value are separate spans in one label. The caption binding appends ":"
            // via "{0}:", and no space span is inserted between caption and value.
            var bolText = new FormattedString();
            var bolCaption = new Span();
            bolCaption.SetBinding(Span.TextProperty, Translate("Global_BOL", "{0}:"));
            bolText.Spans.Add(bolCaption);
            var bolValue = new Span();
            bolValue.SetBinding(Span.TextProperty, "BOL");
            bolText.Spans.Add(bolValue);
            bolLabel.FormattedText = bolText;
            detailsGrid.Children.Add(bolLabel);

            // Line notes
            var notesLabel = new Label { TextColor = Color.Gray };
            Grid.SetColumn(notesLabel, 0);
            Grid.SetRow(notesLabel, 7);
            var notesText = new FormattedString();
            var notesCaption = new Span();
            notesCaption.SetBinding(Span.TextProperty, Translate("Global_Notes", "{0}:"));
            notesText.Spans.Add(notesCaption);
            var notesValue = new Span();
            notesValue.SetBinding(Span.TextProperty, "LineNotes");
            notesText.Spans.Add(notesValue);
            notesLabel.FormattedText = notesText;
            detailsGrid.Children.Add(notesLabel);

            // Column 0 is already the default, so this separator ends up placed the same way as
            // the others.
            var lastSeparator = CreateSeparator(8);
            Grid.SetColumn(lastSeparator, 0);
            detailsGrid.Children.Add(lastSeparator);

            // Actions
            var actionGrid = new Grid { Style = GetResource<Style>("ActionListGridStyle") };
            Grid.SetRow(actionGrid, 1);
            Grid.SetColumn(actionGrid, 1);
            actionGrid.SetBinding(Grid.ColumnSpanProperty, new Binding("IsVisible", converter: GetResource<IValueConverter>("isVisibleColspanConverter"), source: subGroupColor));
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var deliveredButton = new ImageButton { HorizontalOptions = LayoutOptions.End };
            Grid.SetColumn(deliveredButton, 0);
            // Unlike the tap gesture, these commands resolve on the row item itself, and "." hands
            // that same item to the command.
            deliveredButton.SetBinding(ImageButton.CommandProperty, "ItemDeliveredAsOrderedCommand");
            deliveredButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            deliveredButton.SetBinding(VisualElement.IsVisibleProperty, "CanDeliverAsOrdered");
            deliveredButton.Source = CreateIcon("IconDolly");
            actionGrid.Children.Add(deliveredButton);

            // RotationX = 180 flips the glyph vertically. The label shares column 1 with
            // notDeliveredButton, so the two occupy the same cell, and the button, added later, is
            // drawn on top.
            var slashLabel = new Label
            {
                Text = GetResource<string>("IconSlash"),
                FontFamily = "FA-R",
                FontSize = 30,
                RotationX = 180
            };
            Grid.SetColumn(slashLabel, 1);
            actionGrid.Children.Add(slashLabel);

            var notDeliveredButton = new ImageButton { HorizontalOptions = LayoutOptions.End };
            Grid.SetColumn(notDeliveredButton, 1);
            notDeliveredButton.SetBinding(ImageButton.CommandProperty, "ItemNotDeliveredCommand");
            notDeliveredButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            notDeliveredButton.Source = CreateIcon("IconDolly");
            actionGrid.Children.Add(notDeliveredButton);

            var menuButton = new ImageButton
            {
                Padding = new Thickness(12, 0, 12, 0),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(menuButton, 2);
            menuButton.SetBinding(ImageButton.CommandProperty, "ActionListMenuCommand");
            menuButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            menuButton.Source = CreateIcon("IconMore");
            actionGrid.Children.Add(menuButton);

            // Sub group marker
            subGroupColor.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ItemSubGroup", converter: GetResource<IValueConverter>("itemSubGroupConverter")));
            // Visibility binds to the strip's own BackgroundColor (Self source), giving this
            // chain: ItemSubGroup, then colour, then IsVisible, then the ColumnSpan of detailsGrid
            // and actionGrid.
            subGroupColor.SetBinding(VisualElement.IsVisibleProperty, new Binding("BackgroundColor", converter: GetResource<IValueConverter>("isVisibleBackGroundColorConverter"), source: RelativeBindingSource.Self));
            Grid.SetRowSpan(subGroupColor, 2);
            Grid.SetColumn(subGroupColor, 2);

            // Zero spacing keeps the two colour strips flush against the middle content. The
            // 16-unit outer columns match the strips' WidthRequest.
            var cardGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.Children.Add(statusColor);
            cardGrid.Children.Add(detailsGrid);
            cardGrid.Children.Add(actionGrid);
            cardGrid.Children.Add(subGroupColor);

            var card = new Frame
            {
                Style = GetResource<Style>("CardViewStyle"),
                Margin = new Thickness(0, 4, 0, 0),
                BackgroundColor = Color.White,
                Content = cardGrid
            };

            return new ViewCell { View = card };
        }

        /// <summary>
        /// Returns a styled spacer already placed in the given row. The caller still has to add it
        /// to the grid.
        /// </summary>
        private ContentView CreateSeparator(int row)
        {
            var separator = new ContentView
            {
                Style = GetResource<Style>("CardSeparatorStyle"),
                Margin = new Thickness(0, 4)
            };
            Grid.SetRow(separator, row);
            return separator;
        }

        /// <summary>
        /// The glyph string is looked up by resource key. Its colour is set as a dynamic resource,
        /// so it follows later changes to PrimaryTextColor rather than being fixed at creation.
        /// </summary>
        private FontImageSource CreateIcon(string glyphKey)
        {
            var icon = new FontImageSource
            {
                FontFamily = "FA-S",
                Glyph = GetResource<string>(glyphKey),
                Size = 30
            };
            icon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");
            return icon;
        }

        /// <summary>
        /// Builds the binding produced by TranslateExtension for a localization key, with a null
        /// service provider. The optional format is applied to the translated text, e.g. "{0}:"
        /// adds a colon.
        /// </summary>
        private static BindingBase Translate(string key, string stringFormat = null)
        {
            return new TranslateExtension { Text = key, StringFormat = stringFormat }.ProvideValue(null);
        }

        /// <summary>
        /// Page resources win over application resources when both hold the key. A key found in
        /// neither returns default(T), which is null for the Style, converter and string types used
        /// here. A value of another type makes the cast throw InvalidCastException.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            // The null-conditional guards against Application.Current being null, in which case
            // the method falls through to default.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }

            return default;
        }
    }
}
