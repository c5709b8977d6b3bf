/*
 * Builds the log-viewing page in code: toolbar share and delete items, a search row with filter
 * and search icons, a recycling log list with infinite-scroll paging, and a filter popup that
 * wraps all content. The constructor builds the controls first, then resolves the view model from
 * the container and makes it the binding context, so every command and property binding set during
 * construction resolves against it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using obbeRa.Models;
using obbeRa.Behaviors;
using obbeRa.Converters;
using obbeRa.Helpers;
using obbeRa.Resources;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using obbeRa.ViewModels;
using obbeRa.ViewModels.Misc;
using Unity;
using Xamarin.CommunityToolkit.Extensions;

namespace obbeRa.Views
{
    public partial class ViewLogsPage : ContentPage
    {
        private Entry searchBar;
        private ListView logViewList;

        public ViewLogsPage()
        {
            InitializeComponent();

            Title = "ViewLogsPage_Title".Translate();

            // Prism autowiring is turned off so the view model comes only from the container
            // below.
            Prism.Mvvm.ViewModelLocator.SetAutowireViewModel(this, false);
            // searchBar and logViewList are created inside InitializeComponent, so it must run
            // before these lines or they are null.
            searchBar.BindingContext = BindingContext = App.IocContainer.Resolve<ViewLogsPageViewModel>();
            logViewList.BindingContext = BindingContext;
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("timeSpanToMinutesConverter", new TimeSpanToMinutesConverter());

            SetBinding(TitleProperty, Translated("ViewLogsPage_Title"));

            var shareItem = new ToolbarItem { IconImageSource = CreateIcon("FA-L", "IconShare", 24, null) };
            shareItem.SetBinding(MenuItem.CommandProperty, "ShareCommand");
            ToolbarItems.Add(shareItem);

            var deleteItem = new ToolbarItem { IconImageSource = CreateIcon("FA-L", "IconTrash", 24, null) };
            deleteItem.SetBinding(MenuItem.CommandProperty, "DeleteCommand");
            ToolbarItems.Add(deleteItem);

            // Search row
            var searchGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, -10, 0, 0),
                Padding = new Thickness(0, 0, 8, 0)
            };
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            searchGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var filterImage = new Image
            {
                Margin = new Thickness(0, -4, 0, 0),
                Source = CreateIcon("FA-S", "IconFilter", 24, "AccentColor")
            };
            var filterTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            filterTap.SetBinding(TapGestureRecognizer.CommandProperty, "SetFilterCommand");
            filterImage.GestureRecognizers.Add(filterTap);

            searchBar = new Entry
            {
                ReturnType = ReturnType.Next,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry))
            };
            searchBar.SetBinding(Entry.TextProperty, "Filter", BindingMode.TwoWay);

            var searchInputLayout = new SfTextInputLayout
            {
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                ContainerType = ContainerType.None,
                ReserveSpaceForAssistiveLabels = false,
                TrailingViewPosition = ViewPosition.Outside,
                TrailingView = filterImage,
                InputView = searchBar
            };
            searchInputLayout.SetBinding(SfTextInputLayout.HintProperty, Translated("CustomerSearchPage_SearchTermHint"));
            Grid.SetColumn(searchInputLayout, 0);
            Grid.SetRow(searchInputLayout, 0);
            searchGrid.Children.Add(searchInputLayout);

            var searchImage = new Image
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 17, 0, 0),
                Source = CreateIcon("FA-R", "IconSearch", 28, "AccentColor")
            };
            var searchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "SearchButtonPressedCommand");
            searchImage.GestureRecognizers.Add(searchTap);
            Grid.SetColumn(searchImage, 1);
            Grid.SetRow(searchImage, 0);
            searchGrid.Children.Add(searchImage);

            // Log list
            logViewList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                Margin = new Thickness(0, 8, 0, 0),
                ItemTemplate = CreateLogItemTemplate()
            };
            logViewList.SetBinding(ListView.ItemsSourceProperty, "Logs");

            var infiniteScroll = new InfiniteScroll();
            infiniteScroll.SetBinding(InfiniteScroll.LoadMoreCommandProperty, "LoadMore");
            logViewList.Behaviors.Add(infiniteScroll);

            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5),
                Spacing = 8
            };
            contentLayout.Children.Add(searchGrid);
            contentLayout.Children.Add(logViewList);

            // Filter popup
            var popupStyle = new PopupStyle { HeaderTextColor = Color.White };
            ((IDynamicResourceHandler)popupStyle).SetDynamicResource(PopupStyle.AcceptButtonTextColorProperty, "SecondaryTextColor");
            ((IDynamicResourceHandler)popupStyle).SetDynamicResource(PopupStyle.AcceptButtonBackgroundColorProperty, "AccentColor");
            ((IDynamicResourceHandler)popupStyle).SetDynamicResource(PopupStyle.DeclineButtonTextColorProperty, "AccentColor");
            ((IDynamicResourceHandler)popupStyle).SetDynamicResource(PopupStyle.HeaderBackgroundColorProperty, "PrimaryColor");

            var popupView = new PopupView
            {
                HeaderTitle = "Filter Logs",
                ShowCloseButton = false,
                HeightRequest = 275,
                PopupStyle = popupStyle,
                ContentTemplate = CreateFilterContentTemplate(),
                FooterTemplate = CreateApplyFilterTemplate()
            };

            var popupLayout = new SfPopupLayout
            {
                Content = contentLayout,
                PopupView = popupView
            };
            popupLayout.SetBinding(SfPopupLayout.IsOpenProperty, "ShowFilterPopup");

            Content = popupLayout;
        }

        private static BindingBase Translated(string key)
        {
            // Turns a resource key into the translation binding the markup extension would
            // produce; used for the page title and the search hint.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static FontImageSource CreateIcon(string fontFamily, string glyphKey, double size, string colorKey)
        {
            var icon = new FontImageSource
            {
                FontFamily = fontFamily,
                Glyph = (string)Application.Current.Resources.FindResource(glyphKey),
                Size = size
            };
            // With a null key the icon keeps its default color; otherwise the color follows the
            // named dynamic resource and updates when it changes.
            if (colorKey != null)
                icon.SetDynamicResource(FontImageSource.ColorProperty, colorKey);
            return icon;
        }
    }
}
