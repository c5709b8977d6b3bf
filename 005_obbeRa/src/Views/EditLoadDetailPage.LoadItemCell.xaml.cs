/*
 * Builds in code the list cell for each load item: a white card with a 16-unit status stripe
 * coloured from the item's IsValid, a caption/value detail grid, and a row of three icon buttons.
 * Item fields bind to the cell's own binding context, while commands and visibility flags bind to
 * the BindingContext of editLoadDetail and receive the item itself as command parameter. The
 * helpers look up styles, converters and glyphs through GetResource, which tries the page's
 * resources first and then the application's.
 */
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    /// <summary>
    /// An Edit Load Detail Page.
    /// </summary>	
    public partial class EditLoadDetailPage : ContentPage, IDestructible
    {
        private ViewCell CreateLoadItemCell()
        {
            // Outer grid: column 0 is the fixed-width stripe and column 1 takes the rest; row 0
            // holds the details and row 1 the actions.
            var layoutGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            layoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var statusBar = new ContentView
            {
                Margin = new Thickness(1, 1, 0, 1),
                WidthRequest = 16,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start
            };
            statusBar.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsValid", converter: (IValueConverter)GetResource("validStatusColorConverter")));
            // Spanning both rows makes the stripe run the full card height, beside both the
            // details and the action buttons.
            Grid.SetRowSpan(statusBar, 2);
            Grid.SetColumn(statusBar, 0);
            Grid.SetRow(statusBar, 0);
            layoutGrid.Children.Add(statusBar);

            var detailGrid = new Grid
            {
                Style = (Style)GetResource("GridFormStyle"),
                Margin = new Thickness(16, 16, 16, 0)
            };
            Grid.SetRow(detailGrid, 0);
            Grid.SetColumn(detailGrid, 1);
            // Six auto-height rows: five caption/value pairs in rows 0–4 and the separator in row
            // 5.
            for (int row = 0; row < 6; row++)
            {
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var tapGesture = new TapGestureRecognizer();
            // Tapping anywhere on the details runs the same command as the edit button. The source
            // is editLoadDetail because the cell's own context is the item, and the path "."
            // passes that item as the parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.EditLoadItemCommand", source: editLoadDetail));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            detailGrid.GestureRecognizers.Add(tapGesture);

            AddCaption(detailGrid, "EditLoadPage_LoadPointLabelText", 0);
            AddValue(detailGrid, new Binding("Location"), 0, null);
            AddCaption(detailGrid, "EditLoadPage_SupplierLabelText", 1);
            // Only the value label gets the visibility binding, so the caption of a hidden value
            // stays on screen; a null path leaves the value always visible.
            AddValue(detailGrid, new Binding("Supplier"), 1, "BindingContext.ShowSuppliers");
            AddCaption(detailGrid, "Global_Compartment", 2);
            AddValue(detailGrid, new Binding("ResolvedCompartment"), 2, "BindingContext.CompartmentRequired");
            AddCaption(detailGrid, "Global_BOL", 3);
            AddValue(detailGrid, new Binding("BOLNumber"), 3, "BindingContext.ShowBol");
            AddCaption(detailGrid, "EditLoadPage_QuantityLoadedLabelText", 4);
            // F1 rounds to one decimal place, so a quantity of 1234.56 shows as 1234.6.
            AddValue(detailGrid, new Binding("GrossQuantity", stringFormat: "{0:F1}"), 4, null);

            var separator = new ContentView
            {
                Style = (Style)GetResource("CardSeparatorStyle"),
                Margin = new Thickness(0, 4)
            };
            Grid.SetRow(separator, 5);
            // Spanning both columns draws the separator under the caption and value columns alike.
            Grid.SetColumnSpan(separator, 2);
            detailGrid.Children.Add(separator);
            layoutGrid.Children.Add(detailGrid);

            var actionGrid = new Grid { Style = (Style)GetResource("ActionListGridStyle") };
            Grid.SetColumn(actionGrid, 1);
            Grid.SetRow(actionGrid, 1);
            // The star column takes the spare width and the buttons sit at its end, so all three
            // icons gather at the right edge in edit, forms, remove order.
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actionGrid.Children.Add(CreateActionButton(0, "BindingContext.EditLoadItemCommand", "IconEdit"));
            actionGrid.Children.Add(CreateActionButton(1, "BindingContext.FormsCommand", "IconClipboard"));
            actionGrid.Children.Add(CreateActionButton(2, "BindingContext.RemoveLoadItemCommand", "IconTrash"));
            layoutGrid.Children.Add(actionGrid);

            var card = new Frame
            {
                Style = (Style)GetResource("CardViewStyle"),
                Margin = new Thickness(0, 4, 0, 0),
                BackgroundColor = Color.White,
                Content = layoutGrid
            };

            return new ViewCell { View = card };
        }

        /// <summary>
        /// Puts a bold, translated caption in column 0 of the given row.
        /// </summary>
        private void AddCaption(Grid grid, string textKey, int row)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            // The format appends a colon to the translated text. ProvideValue is called with no
            // service provider and yields a binding rather than a fixed string.
            var translation = new TranslateExtension { Text = textKey, StringFormat = "{0}:" };
            label.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)translation).ProvideValue(null));
            // A dynamic resource lets the colour follow later changes to PrimaryColor without
            // rebuilding the cell.
            label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);
        }

        /// <summary>
        /// Puts a value label in column 1 of the given row; visibilityPath, when given, is read
        /// from editLoadDetail rather than from the item.
        /// </summary>
        private void AddValue(Grid grid, BindingBase textBinding, int row, string visibilityPath)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, textBinding);
            label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            if (visibilityPath != null)
            {
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, source: editLoadDetail));
            }
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);
        }

        /// <summary>
        /// Makes a transparent icon button for one action column, whose glyph comes from the
        /// iconKey resource.
        /// </summary>
        private ImageButton CreateActionButton(int column, string commandPath, string iconKey)
        {
            var icon = new FontImageSource
            {
                Glyph = (string)GetResource(iconKey),
                FontFamily = "FA-S",
                Size = 24
            };
            // The icon colour is kept dynamic, so it tracks PrimaryTextColor at runtime.
            icon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");

            var button = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = icon
            };
            Grid.SetColumn(button, column);
            // The command comes from the page-level context, while the parameter "." is the cell's
            // item, so each command learns which item to act on.
            button.SetBinding(ImageButton.CommandProperty, new Binding(commandPath, source: editLoadDetail));
            button.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            return button;
        }

        /// <summary>
        /// A key that the page defines takes precedence over the application-wide one; the null
        /// check covers a page without its own resource dictionary.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources.FindResource(key);
        }
    }
}
