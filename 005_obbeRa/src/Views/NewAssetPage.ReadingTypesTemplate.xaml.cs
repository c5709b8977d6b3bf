/*
 * Builds, in code, a data template showing a padded list of reading types, each row a name beside
 * a two-state checkbox. The list binds to AssetReadingTypes on the binding context and sends taps
 * to Handle_ItemTapped. Each row binds its label to Data.ReadingTypeName and its checkbox to
 * IsSelected.
 */
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Services.Interfaces;
using obbeRa.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using Prism.Navigation;
using obbeRa.ViewModels;
using Syncfusion.XForms.Buttons;
using ZXing.Rendering;
using ZXing.Net.Mobile.Forms;
using ZXing.Common;
using ZXing;


namespace obbeRa.Views
{
	public partial class NewAssetPage : ContentPage, IDestructible
	{
		private DataTemplate CreateReadingTypesTemplate()
		{
			return new DataTemplate(() =>
			{
				// RecycleElement reuses cells while scrolling, so each row must take all of its
				// state from bindings.
				var readingTypesList = new ListView(ListViewCachingStrategy.RecycleElement)
				{
					SeparatorVisibility = SeparatorVisibility.None
				};
				readingTypesList.ItemTapped += Handle_ItemTapped;
				readingTypesList.SetBinding(ListView.ItemsSourceProperty, "AssetReadingTypes");
				// Passing the factory method builds a new cell, with its own grid, for each row.
				readingTypesList.ItemTemplate = new DataTemplate(CreateReadingTypeCell);

				return new ContentView
				{
					Padding = new Thickness(8),
					Content = readingTypesList
				};
			});
		}

		private static ViewCell CreateReadingTypeCell()
		{
			var grid = new Grid
			{
				Margin = new Thickness(0, 0, 0, 10)
			};
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			// Star gives the name the remaining width, and Auto sizes the checkbox column to its
			// content, so the checkbox sits at the right edge.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var nameStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(nameStack, 0);
			var nameLabel = new Label();
			nameLabel.SetBinding(Label.TextProperty, "Data.ReadingTypeName");
			nameStack.Children.Add(nameLabel);
			grid.Children.Add(nameStack);

			var selectedCheckBox = new SfCheckBox();
			selectedCheckBox.SetBinding(ToggleButton.IsCheckedProperty, "IsSelected");
			selectedCheckBox.VerticalOptions = LayoutOptions.Center;
			// With three-state off, the bound IsSelected value is either checked or unchecked,
			// never indeterminate.
			selectedCheckBox.IsThreeState = false;
			Grid.SetColumn(selectedCheckBox, 1);
			grid.Children.Add(selectedCheckBox);

			return new ViewCell
			{
				View = grid
			};
		}
	}
}
