/*
 * Builds in code the list cell for one stop. The cell is a card whose grid holds a status color
 * strip on the left, a details block and a row of action buttons in the middle, and an optional
 * order-type strip on the right. Texts, colors and button commands are bound to the cell's binding
 * context, the stop item, while a tap on the details runs a command from the binding context of
 * listViewStops. Resources are looked up in the page first, then in the application. The
 * order-type strip's IsVisible feeds the column span of the details and action grids, so their
 * span follows whether that strip is shown.
 */
using obbeRa.Components;
using obbeRa.Models;
using obbeRa.ViewModels;
using Prism.Behaviors;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views

{
	public partial class StopListPage : ContentPage, IDestructible
	{
        /// <summary>
        /// Page-level resources win over application-level ones with the same key; only when the
        /// page has no such key does the lookup fall back to the application dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources.FindResource(key);
        }

        /// <summary>
        /// The glyph resource is cast to string, so a key that resolves to a non-string value
        /// throws InvalidCastException here.
        /// </summary>
        private ImageButton CreateActionButton(string commandPath, string glyphKey, int column)
        {
            var icon = new FontImageSource
            {
                FontFamily = "FA-S",
                Glyph = (string)FindResource(glyphKey),
                Size = 30d
            };
            // A dynamic resource, unlike a plain lookup, keeps the icon color in step with later
            // changes to PrimaryTextColor in the resources.
            icon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");

            var button = new ImageButton
            {
                HorizontalOptions = LayoutOptions.End,
                Source = icon
            };
            // The command path is resolved on the cell's binding context, so each button calls a
            // command exposed by the stop item, not by the page.
            button.SetBinding(ImageButton.CommandProperty, new Binding(commandPath));
            // The "." path passes the whole stop item as the command parameter.
            button.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            Grid.SetColumn(button, column);
            return button;
        }

        /// <summary>
        /// Each call builds a new, independent ViewCell; nothing is shared between cells apart from
        /// looked-up resources.
        /// </summary>
        private ViewCell LoadStopItemTemplate()
        {
            // Created first because the details and action grids bind their column span to this
            // view's IsVisible; its own bindings and grid placement come at the end of the method.
            var orderTypeColor = new BoxView
            {
                StyleId = "orderTypeColor",
                Margin = new Thickness(0, 1, 1, 1),
                CornerRadius = new CornerRadius(0, 3, 0, 3),
                WidthRequest = 16d,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start
            };

            // Column 0 (16 wide) holds the status strip, column 2 (16 wide) the order-type strip,
            // and the star column between them the content; row 0 holds the details, row 1 the
            // actions.
            var cardGrid = new Grid
            {
                RowSpacing = 0d,
                ColumnSpacing = 0d,
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(16) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(16) }
                }
            };

            var statusColor = new BoxView
            {
                Margin = new Thickness(1, 1, 0, 1),
                CornerRadius = new CornerRadius(3, 0, 3, 0),
                WidthRequest = 16d,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start
            };
            statusColor.SetBinding(VisualElement.BackgroundColorProperty, new Binding("StatusColor"));
            // Spanning both rows makes the status strip run the full height of the card, beside
            // both the details and the actions.
            Grid.SetRowSpan(statusColor, 2);
            Grid.SetColumn(statusColor, 0);
            cardGrid.Children.Add(statusColor);

            var detailsGrid = new Grid
            {
                Style = (Style)FindResource("GridFormStyle"),
                Margin = new Thickness(16, 16, 16, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(detailsGrid, 0);
            Grid.SetColumn(detailsGrid, 1);
            // The converter turns the order-type strip's IsVisible into this grid's column span,
            // so the span changes whenever that strip is shown or hidden.
            detailsGrid.SetBinding(Grid.ColumnSpanProperty, new Binding("IsVisible", converter: (IValueConverter)FindResource("isVisibleColspanConverter"), source: orderTypeColor));

            var tapGesture = new TapGestureRecognizer();
            // The source is listViewStops, so this command comes from the list's binding context
            // rather than the item, and the parameter on the next line is the tapped stop item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.StopItemSelectedCommand", source: listViewStops));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            detailsGrid.GestureRecognizers.Add(tapGesture);

            var descriptionLabel = new Label
            {
                Style = (Style)FindResource("cardHeaderLabelStyle")
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            Grid.SetColumn(descriptionLabel, 0);
            Grid.SetRow(descriptionLabel, 0);
            detailsGrid.Children.Add(descriptionLabel);

            var itemGrid = new Grid
            {
                RowSpacing = 0d,
                ColumnSpacing = 0d,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // The Auto, Star and Auto columns put the type label left and the extra info at the
            // right edge, with the ID taking the remaining width.
            Grid.SetColumn(itemGrid, 0);
            Grid.SetRow(itemGrid, 1);

            var itemTypeLabel = new Label();
            // StringFormat is applied to the converter's output, so if the converter returns "Box"
            // the label reads "Box:".
            itemTypeLabel.SetBinding(Label.TextProperty, new Binding("ItemTypeName", converter: (IValueConverter)FindResource("titleCaseConverter"), stringFormat: "{0}:"));
            Grid.SetColumn(itemTypeLabel, 0);
            itemGrid.Children.Add(itemTypeLabel);

            var idLabel = new Label
            {
                Margin = new Thickness(4, 0, 0, 0)
            };
            idLabel.SetBinding(Label.TextProperty, new Binding("ID"));
            Grid.SetColumn(idLabel, 1);
            itemGrid.Children.Add(idLabel);

            var extraInfoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold
            };
            extraInfoLabel.SetBinding(Label.TextProperty, new Binding("ExtraInfo"));
            Grid.SetColumn(extraInfoLabel, 2);
            itemGrid.Children.Add(extraInfoLabel);

            detailsGrid.Children.Add(itemGrid);

            var addressLabel = new Label();
            addressLabel.SetBinding(Label.TextProperty, new Binding("Address"));
            Grid.SetColumn(addressLabel, 0);
            Grid.SetRow(addressLabel, 2);
            detailsGrid.Children.Add(addressLabel);

            var cityStateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            cityStateLabel.SetBinding(Label.TextProperty, new Binding("CityState"));
            Grid.SetColumn(cityStateLabel, 0);
            Grid.SetRow(cityStateLabel, 3);
            detailsGrid.Children.Add(cityStateLabel);

            var arrivalTimeLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            arrivalTimeLabel.SetBinding(Label.TextProperty, new Binding("ArrivalTimeInfo"));
            Grid.SetColumn(arrivalTimeLabel, 0);
            Grid.SetRow(arrivalTimeLabel, 4);
            detailsGrid.Children.Add(arrivalTimeLabel);

            var separator = new ContentView
            {
                Style = (Style)FindResource("CardSeparatorStyle"),
                Margin = new Thickness(0, 4)
            };
            // The separator sits in the last of the six rows, under the arrival time.
            Grid.SetRow(separator, 5);
            detailsGrid.Children.Add(separator);

            cardGrid.Children.Add(detailsGrid);

            var actionGrid = new Grid
            {
                Style = (Style)FindResource("ActionListGridStyle"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // Placed in row 1 of the card, directly under the details grid, and given the same
            // column-span binding so both stay aligned.
            Grid.SetColumn(actionGrid, 1);
            Grid.SetRow(actionGrid, 1);
            actionGrid.SetBinding(Grid.ColumnSpanProperty, new Binding("IsVisible", converter: (IValueConverter)FindResource("isVisibleColspanConverter"), source: orderTypeColor));

            actionGrid.Children.Add(CreateActionButton("LogEventCommand", "IconAddEvent", 0));
            actionGrid.Children.Add(CreateActionButton("RejectCommand", "IconThumbDown", 1));

            var menuButton = CreateActionButton("ActionListMenuCommand", "IconMore", 2);
            // Only the menu button gets this extra padding; the other two buttons keep the
            // default.
            menuButton.Padding = new Thickness(8, 0, 12, 0);
            actionGrid.Children.Add(menuButton);

            cardGrid.Children.Add(actionGrid);

            // The strip's color comes from StopSubType through the converter.
            orderTypeColor.SetBinding(VisualElement.BackgroundColorProperty, new Binding("StopSubType", converter: (IValueConverter)FindResource("orderTypeConverter")));
            // Visibility is bound to this view's own BackgroundColor through
            // RelativeBindingSource.Self, so whether the strip shows depends on the color chosen
            // above, and that in turn drives the two column spans.
            orderTypeColor.SetBinding(VisualElement.IsVisibleProperty, new Binding("BackgroundColor", converter: (IValueConverter)FindResource("isVisibleBackGroundColorConverter"), source: RelativeBindingSource.Self));
            Grid.SetRowSpan(orderTypeColor, 2);
            Grid.SetColumn(orderTypeColor, 2);
            // Added as the last child, so it is drawn above any earlier child that spans into
            // column 2.
            cardGrid.Children.Add(orderTypeColor);

            // The bottom margin of 8 separates one card from the next in the list.
            var card = new Frame
            {
                Style = (Style)FindResource("CardViewStyle"),
                Margin = new Thickness(0, 0, 0, 8),
                Content = cardGrid
            };

            return new ViewCell { View = card };
        }

    }
}
