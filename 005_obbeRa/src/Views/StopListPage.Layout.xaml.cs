/*
 * Builds the page in code: a menu toolbar item, a trip header above a grouped, refreshable stop
 * list, and a messages button, all wrapped in a bound popup layout.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using obbeRa.Converters;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using SuaveControls.Views;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Prism.Ioc;
using Prism.Navigation;
using System.Collections.Generic;
using MvvmHelpers;

namespace obbeRa.Views
{
    public partial class StopListPage : ContentPage, IDestructible
	{
		ListView listViewStops;

		private void InitializeComponent()
		{
			Resources = new ResourceDictionary
			{
				{ "cnvStatusConverter", new StopStatusConverter() },
				{ "isVisibleBackGroundColorConverter", new ColorToBoolanConverter() },
				{ "isVisibleColspanConverter", new BooleanToColSpanConverter() },
				{ "orderTypeConverter", new ContainerProvider<OrderTypeStringToColorConverter>() },
				{ "titleCaseConverter", new StringToTitleCaseConverter() }
			};

			SetBinding(TitleProperty, new TranslateExtension { Text = "StopListPage_Title" }.ProvideValue(null));

			var menuItem = new ToolbarItem
			{
				Order = ToolbarItemOrder.Primary,
				Priority = 0,
				IconImageSource = new FontImageSource
				{
					Glyph = (string)Application.Current.Resources.FindResource("IconMore"),
					FontFamily = "FA-R",
					Size = 24
				}
			};
			menuItem.SetBinding(MenuItem.TextProperty, new TranslateExtension { Text = "Global_Menu" }.ProvideValue(null));
			menuItem.SetBinding(MenuItem.CommandProperty, "MenuCommand");
			ToolbarItems.Add(menuItem);

			var grid = new Grid
			{
				Style = (Style)Application.Current.Resources.FindResource("cardListGridStyle"),
				Padding = new Thickness(8, 8, 8, 0),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star }
				}
			};

			var tripLabel = new Label
			{
				Style = (Style)Application.Current.Resources.FindResource("cardHeaderLabel"),
				HorizontalTextAlignment = TextAlignment.Center
			};
			tripLabel.SetBinding(Label.TextProperty, "TripCode");
			Grid.SetRow(tripLabel, 0);
			grid.Children.Add(tripLabel);

			listViewStops = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				StyleId = "listViewStops",
				IsPullToRefreshEnabled = true,
				IsGroupingEnabled = true,
				HasUnevenRows = true,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SeparatorVisibility = SeparatorVisibility.None,
				ItemTemplate = new DataTemplate(LoadStopItemTemplate),
				GroupHeaderTemplate = CreateGroupHeaderTemplate(),
				FooterTemplate = CreateNoStopsFooterTemplate()
			};
			listViewStops.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
			listViewStops.SetBinding(ListView.ItemsSourceProperty, "StopList");
			listViewStops.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
			listViewStops.SetBinding(ListView.FooterProperty, "ShouldShowFooter");
			listViewStops.SetBinding(ListView.SelectedItemProperty, "SelectedStop");
			listViewStops.ItemTapped += Handle_ItemTapped;
			Grid.SetRow(listViewStops, 1);
			grid.Children.Add(listViewStops);

			var messagesButton = new FloatingActionButton
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand,
				Margin = new Thickness(0, 0, 8, 8),
				WidthRequest = new OnPlatform<double>
				{
					Platforms =
					{
						new On { Platform = new List<string> { "iOS" }, Value = 50d },
						new On { Platform = new List<string> { "Android" }, Value = 80d }
					}
				},
				HeightRequest = new OnPlatform<double>
				{
					Platforms =
					{
						new On { Platform = new List<string> { "iOS" }, Value = 50d },
						new On { Platform = new List<string> { "Android" }, Value = 90d }
					}
				}
			};
			messagesButton.SetValue(Button.ImageSourceProperty, ImageSource.FromFile("baseline_chat_white_24.png"));
			messagesButton.SetBinding(Button.CommandProperty, "ReadMessagesCommand");
			messagesButton.SetDynamicResource(FloatingActionButton.ButtonColorProperty, "AccentColor");
			messagesButton.SetBinding(IsVisibleProperty, "MessagesWaiting");
			grid.Children.Add(messagesButton);

			var orderListPopup = new SfPopupLayout
			{
				Content = grid,
				PopupView = new PopupView
				{
					ShowCloseButton = false,
					HeightRequest = 400,
					HeaderHeight = 75,
					HeaderTemplate = new DataTemplate(CreateLoadPopupHeaderTemplate),
					FooterTemplate = new DataTemplate(new LoadPopupFooterTemplate().LoadDataTemplate)
				}
			};
			orderListPopup.SetBinding(SfPopupLayout.IsOpenProperty, "ShowOrderListPopup");

			Content = orderListPopup;
		}
	}
}
