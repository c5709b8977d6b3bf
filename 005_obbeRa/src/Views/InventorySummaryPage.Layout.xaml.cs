/*
 * Builds a three-tab inventory summary page entirely in code, so every tab's content binds by path
 * string to whatever BindingContext the page receives. The tabs are a by-product list, a
 * by-compartment list and a by-BOL list. InitializeComponent adds them in that order. Each tab is
 * assembled from shared helpers that wrap its list in padding, give it an empty-state label from a
 * translation key, and attach a font glyph as its icon. Only the by-product list is kept in a
 * field and exposed to other code.
 */
using obbeRa.Converters;
using Syncfusion.XForms.Buttons;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace obbeRa.Views
{
    public partial class InventorySummaryPage : TabbedPage
    {
        /// <summary>
        /// Assigned only inside CreateByProductPage, so it stays null until InitializeComponent has
        /// run.
        /// </summary>
        private CollectionView inventoryListView;

        /// <summary>
        /// Read-only access to the by-product list; the compartment and BOL lists are local
        /// variables and cannot be reached from outside.
        /// </summary>
        public CollectionView InventoryListView
        {
            get { return inventoryListView; }
        }

        /// <summary>
        /// The order of the Children.Add calls is the order in which the tabs appear.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(TitleProperty, Translate("InventorySummaryPage_Title"));

            Children.Add(CreateByProductPage());
            Children.Add(CreateByCompartmentPage());
            Children.Add(CreateByBolPage());
        }

        private ContentPage CreateByProductPage()
        {
            var page = new ContentPage();
            page.SetBinding(Page.TitleProperty, Translate("InventorySummaryPage_ByProductTabTitle"));
            // Registers the converter under this key on the page, so bindings inside this page's
            // item templates can find it by name.
            page.Resources = new ResourceDictionary
            {
                { "overShortConverter", new NegativeNumberToColorConverter() }
            };
            // SetTabIcon only sets an icon on iOS; other platforms show the tab without one.
            SetTabIcon(page, "IconPackage");
            page.ToolbarItems.Add(CreateMenuItem("ByProductMenuCommand", "IconPrinter"));

            // IsThreeState is false, so the box only toggles between checked and unchecked and
            // never shows an indeterminate state.
            var showFutureLoads = new SfCheckBox
            {
                VerticalOptions = LayoutOptions.Center,
                IsThreeState = false,
                Margin = new Thickness(4, 8, 0, 0)
            };
            showFutureLoads.SetBinding(ToggleButton.IsCheckedProperty, "ShowFutureLoads");
            showFutureLoads.SetBinding(ToggleButton.TextProperty, Translate("InventorySummaryPage_ShowFutureLoadsLabelText"));
            Grid.SetColumn(showFutureLoads, 0);
            Grid.SetColumnSpan(showFutureLoads, 4);

            // Passed to the list as its Header, so the checkbox scrolls with the items instead of
            // staying fixed above them.
            var header = new StackLayout { Padding = new Thickness(4) };
            header.Children.Add(showFutureLoads);

            inventoryListView = new CollectionView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 8 },
                EmptyView = CreateEmptyView("PriorCargoPage_TruckIsEmptyLabelText"),
                Header = header,
                ItemTemplate = CreateProductSummaryTemplate()
            };
            // A nested path: the list updates when either InventoryReport or its Items property
            // raises a change.
            inventoryListView.SetBinding(ItemsView.ItemsSourceProperty, "InventoryReport.Items");

            page.Content = CreateTabContent(inventoryListView);
            return page;
        }

        private ContentPage CreateByCompartmentPage()
        {
            var page = new ContentPage();
            page.SetBinding(Page.TitleProperty, Translate("InventorySummaryPage_ByCompartmentTabTitle"));
            page.Resources = new ResourceDictionary
            {
                { "InvertedBoolConverter", new InvertedBoolConverter() }
            };
            SetTabIcon(page, "IconContainer");
            page.ToolbarItems.Add(CreateMenuItem("ByCompartmentMenuCommand", "IconEdit"));

            var compartmentListView = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 8 },
                EmptyView = CreateEmptyView("PriorCargoPage_TruckIsEmptyLabelText"),
                ItemTemplate = new DataTemplate(CreateCompartmentCardView)
            };
            compartmentListView.SetBinding(ItemsView.ItemsSourceProperty, "InventoryByCompartment");
            // A dynamic resource, unlike a static lookup, re-applies if PageBackgroundColor is
            // replaced at runtime.
            compartmentListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            page.Content = CreateTabContent(compartmentListView);
            return page;
        }

        private ContentPage CreateByBolPage()
        {
            var page = new ContentPage();
            page.SetBinding(Page.TitleProperty, Translate("InventorySummaryPage_ByBOLTabTitle"));
            SetTabIcon(page, "IconNotes");

            var bolListView = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 8 },
                EmptyView = CreateEmptyView("InventorySummaryPage_ByBOLTab_EmptyTitle"),
                ItemTemplate = new DataTemplate(CreateProductSummaryCard)
            };
            bolListView.SetBinding(ItemsView.ItemsSourceProperty, "InventoryByBOL");
            bolListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            page.Content = CreateTabContent(bolListView);
            return page;
        }

        /// <summary>
        /// All three tabs share this layout: the list fills the page inside 4 units of padding.
        /// </summary>
        private static StackLayout CreateTabContent(CollectionView listView)
        {
            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4)
            };
            content.Children.Add(listView);
            return content;
        }

        /// <summary>
        /// The EmptyView is displayed only while the bound ItemsSource has no items.
        /// </summary>
        private static StackLayout CreateEmptyView(string textKey)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, Translate(textKey));

            var emptyView = new StackLayout();
            emptyView.Children.Add(label);
            return emptyView;
        }

        private static void SetTabIcon(Page page, string iconKey)
        {
            // On any platform other than iOS this method does nothing.
            if (Device.RuntimePlatform == Device.iOS)
            {
                page.IconImageSource = new FontImageSource
                {
                    FontFamily = "FA-R",
                    Glyph = GetGlyph(iconKey)
                };
            }
        }

        /// <summary>
        /// Every toolbar item gets the same Global_Menu text; the items differ only in the command
        /// path they bind to and in their glyph.
        /// </summary>
        private static ToolbarItem CreateMenuItem(string commandPath, string iconKey)
        {
            var item = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            item.SetBinding(MenuItem.TextProperty, Translate("Global_Menu"));
            item.SetBinding(MenuItem.CommandProperty, commandPath);
            item.IconImageSource = new FontImageSource
            {
                Glyph = GetGlyph(iconKey),
                FontFamily = "FA-R",
                Size = 24
            };
            return item;
        }

        /// <summary>
        /// The resource is cast directly to string, so a resource of any other type raises an
        /// InvalidCastException at page construction.
        /// </summary>
        private static string GetGlyph(string key)
        {
            return (string)Application.Current.Resources.FindResource(key);
        }
    }
}
