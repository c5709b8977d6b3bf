using Xamarin.Forms;

namespace obbeRa.Controls
{
    /// <summary>
    /// One compartment of the prior-cargo list: its name and capacity, then each product in it
    /// (description, item id, quantity on board) with the page's edit and remove commands.
    /// </summary>
    public class PriorCargoCompartmentControl : ContentView
    {
        public PriorCargoCompartmentControl()
        {
            var header = new Label { FontAttributes = FontAttributes.Bold };
            header.SetBinding(Label.TextProperty, "CompartmentName");
            var capacity = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
            capacity.SetBinding(Label.TextProperty, new Binding("Capacity", stringFormat: "{0:F0}"));

            var products = new StackLayout { Spacing = 4 };
            products.SetBinding(BindableLayout.ItemsSourceProperty, "Products");
            BindableLayout.SetItemTemplate(products, new DataTemplate(CreateProductView));

            Content = new Frame
            {
                Padding = 8,
                Content = new StackLayout
                {
                    Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Children = { header, capacity } }, products }
                }
            };
        }

        private static View CreateProductView()
        {
            var description = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            description.SetBinding(Label.TextProperty, new MultiBinding
            {
                Bindings = { new Binding("Description"), new Binding("ItemId") },
                StringFormat = "{0} ({1})"
            });
            var quantity = new Label();
            quantity.SetBinding(Label.TextProperty, new MultiBinding
            {
                Bindings = { new Binding("Quantity"), new Binding("Uom") },
                StringFormat = "{0:F0} {1}"
            });
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Children = { description, quantity } },
                    CreatePageCommandButton("IconEdit", "BindingContext.CanAdjustInventory", "BindingContext.EditCompartmentItemCommand"),
                    CreatePageCommandButton("IconTrash", "BindingContext.CanZeroOutInventory", "BindingContext.RemoveCompartmentItemCommand")
                }
            };
            row.SetBinding(IsVisibleProperty, "ShowItem");
            return row;
        }

        /// <summary>
        /// An icon button bound to the page's view model; its parameter is the product itself.
        /// </summary>
        private static Button CreatePageCommandButton(string iconKey, string visiblePath, string commandPath)
        {
            var page = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page));
            var button = new Button { FontFamily = "FA-S", BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.Center };
            button.SetDynamicResource(Button.TextProperty, iconKey);
            button.SetBinding(IsVisibleProperty, new Binding(visiblePath, source: page));
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: page));
            button.SetBinding(Button.CommandParameterProperty, ".");
            return button;
        }
    }
}
