/*
 * Builds, in code, the card shown for each undelivered asset row. The card is a framed
 * three-column grid: a type-coloured bar on the left, the asset details and a map action in the
 * middle, and a customer-coloured bar on the right. LoadDataTemplate assembles the whole element
 * tree and returns it wrapped in a ViewCell. It calls CreateDetailLabel for the repeated
 * caption-plus-value labels, Translate for localized captions and FindResource for styles and
 * converters. Bindings without an explicit source resolve against the row's item, while command
 * bindings reach the view models through named elements of the owning page.
 */
using obbeRa.ViewModels;
using obbeRa.Extensions;
using obbeRa.Models;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Xamarin.CommunityToolkit.Extensions;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UndeliveredAssetsPage : ContentPage, IDestructible
    {
        private sealed partial class AssetItemTemplate
        {
            /// <summary>
            /// The page that hosts the list; its named elements supply the command binding sources
            /// and its Resources dictionary is searched first by FindResource.
            /// </summary>
            private readonly UndeliveredAssetsPage ownerPage;

            public AssetItemTemplate(UndeliveredAssetsPage ownerPage)
            {
                this.ownerPage = ownerPage;
            }

            /// <summary>
            /// Creates a new element tree on every call, so each row gets its own controls; only
            /// the looked-up resources can be shared between cells.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Looked up once per call and used only as binding sources, which is why the plain
                // object type is enough.
                var assetListView = ownerPage.FindByName<object>("assetListView");
                var rootPage = ownerPage.FindByName<object>("RootPage");

                // Coloured bar on the left showing the asset type
                var assetTypeBar = new BoxView
                {
                    WidthRequest = 16,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(1, 1, 0, 1),
                    CornerRadius = new CornerRadius(3, 0, 3, 0)
                };
                // FindResource returns object, so a missing converter casts to null, while a
                // resource of another type would throw InvalidCastException.
                assetTypeBar.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("AssetType", converter: (IValueConverter)FindResource("assetTypeToColorConverter")));
                Grid.SetRow(assetTypeBar, 0);
                Grid.SetColumn(assetTypeBar, 0);
                // Spanning both card rows keeps the bar beside the details row and the action row
                // alike.
                Grid.SetRowSpan(assetTypeBar, 2);

                // Header: barcode caption and filled indicator
                var barcodeCaptionLabel = new Label
                {
                    Style = (Style)FindResource("cardHeaderLabel"),
                    FontSize = 18
                };
                // Translate returns a binding rather than a string, so the caption follows the
                // toolkit's localization and ends with a colon.
                barcodeCaptionLabel.SetBinding(Label.TextProperty, Translate("MeteredDeliveryPage_AssetBarcodeHelperText"));
                Grid.SetColumn(barcodeCaptionLabel, 0);
                Grid.SetRow(barcodeCaptionLabel, 0);

                var alreadyFilledImage = new Image
                {
                    HeightRequest = 24,
                    WidthRequest = 24,
                    HorizontalOptions = LayoutOptions.End
                };
                // The converter maps the AlreadyFilled flag to an image source, so the picture
                // shown depends on that flag.
                alreadyFilledImage.SetBinding(Image.SourceProperty,
                    new Binding("AlreadyFilled", converter: (IValueConverter)FindResource("alreadyFilledBooleanConverter")));
                Grid.SetColumn(alreadyFilledImage, 1);
                Grid.SetRow(alreadyFilledImage, 0);

                // Star then Auto: the indicator keeps its 24-unit width at the right and the
                // caption fills the remaining space.
                var headerGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                Grid.SetColumn(headerGrid, 0);
                Grid.SetRow(headerGrid, 0);
                headerGrid.Children.Add(barcodeCaptionLabel);
                headerGrid.Children.Add(alreadyFilledImage);

                // Barcode with the option to assign a new one
                var barcodeLabel = new Label
                {
                    Style = (Style)FindResource("cardHeaderLabel"),
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = 18
                };
                barcodeLabel.SetBinding(Label.TextProperty, new Binding("AssetBarcode"));
                var assignBarcodeTap = new TapGestureRecognizer();
                // The cell's BindingContext is the asset item itself, so the page command is
                // reached through the list view's BindingContext; "." then passes the tapped item
                // as the parameter.
                assignBarcodeTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.AssignNewBarcodeCommand", source: assetListView));
                assignBarcodeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                barcodeLabel.GestureRecognizers.Add(assignBarcodeTap);

                var editIcon = new FontImageSource
                {
                    FontFamily = "FA-R",
                    Glyph = (string)FindResource("IconEdit"),
                    Size = 24
                };
                // A dynamic resource, so the icon colour follows later changes to PrimaryTextColor
                // in the resources.
                editIcon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");

                var assignBarcodeButton = new ImageButton
                {
                    WidthRequest = 36,
                    HorizontalOptions = LayoutOptions.End,
                    Source = editIcon
                };
                // Bound to the same command and parameter as the label tap, so tapping either the
                // barcode text or the edit icon requests a new barcode for this item.
                assignBarcodeButton.SetBinding(ImageButton.CommandProperty,
                    new Binding("BindingContext.AssignNewBarcodeCommand", source: assetListView));
                assignBarcodeButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

                var barcodeStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(barcodeStack, 1);
                Grid.SetColumn(barcodeStack, 0);
                barcodeStack.Children.Add(barcodeLabel);
                barcodeStack.Children.Add(assignBarcodeButton);

                // Asset details
                var customerAssetNumberLabel = CreateDetailLabel("UndeliveredAssetsPage_CustomerAssetNumberLabelText", new Binding("AssetID"), 2);
                var productTypeLabel = CreateDetailLabel("UndeliveredAssetsPage_ProductTypeLabelText", new Binding("AssetClass"), 3);
                // n0 formats the value with group separators and no decimals in the current
                // culture; for example, 12345.6 shows as 12,346 under an English culture.
                var capacityLabel = CreateDetailLabel("UndeliveredAssetsPage_CapacityLabelText", new Binding("Capacity", stringFormat: "{0:n0}"), 4);

                var descriptionLabel = new Label
                {
                    Style = (Style)FindResource("CardText"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.Center
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetColumn(descriptionLabel, 0);
                Grid.SetRow(descriptionLabel, 5);

                var separator = new ContentView
                {
                    Style = (Style)FindResource("CardSeparatorStyle"),
                    Margin = new Thickness(0, 4)
                };
                // No column is set, so the separator sits in column 0, which is the only column
                // detailsGrid defines.
                Grid.SetRow(separator, 6);

                // Rows used by the children: 0 header, 1 barcode, 2 to 4 detail labels, 5
                // description and 6 separator. A new row needs its own RowDefinition here.
                var detailsGrid = new Grid
                {
                    Margin = new Thickness(4, 8, 0, 8),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                Grid.SetRow(detailsGrid, 0);
                Grid.SetColumn(detailsGrid, 1);
                // A tap anywhere on the details area sends the item to SelectAssetCommand, reached
                // through the same list view binding context as the barcode commands.
                var selectAssetTap = new TapGestureRecognizer();
                selectAssetTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectAssetCommand", source: assetListView));
                selectAssetTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                detailsGrid.GestureRecognizers.Add(selectAssetTap);
                detailsGrid.Children.Add(headerGrid);
                detailsGrid.Children.Add(barcodeStack);
                detailsGrid.Children.Add(customerAssetNumberLabel);
                detailsGrid.Children.Add(productTypeLabel);
                detailsGrid.Children.Add(capacityLabel);
                detailsGrid.Children.Add(descriptionLabel);
                detailsGrid.Children.Add(separator);

                // Action row with the map button
                var mapIcon = new FontImageSource
                {
                    FontFamily = "FA-S",
                    Glyph = (string)FindResource("IconMapMarker"),
                    Size = 24
                };
                mapIcon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");

                var mapButton = new ImageButton
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = mapIcon
                };
                Grid.SetColumn(mapButton, 1);
                // This command comes from the RootPage element's BindingContext rather than from
                // the list view's.
                mapButton.SetBinding(ImageButton.CommandProperty,
                    new Binding("BindingContext.LaunchMapCommand", source: rootPage));
                mapButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

                var actionGrid = new Grid
                {
                    Style = (Style)FindResource("ActionListGridStyle"),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                Grid.SetColumn(actionGrid, 1);
                Grid.SetRow(actionGrid, 1);
                actionGrid.Children.Add(mapButton);

                // Coloured bar on the right showing the customer
                var customerBar = new BoxView
                {
                    Margin = new Thickness(0, 1, 1, 1),
                    CornerRadius = new CornerRadius(0, 3, 0, 3),
                    WidthRequest = 16,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Start
                };
                // A converter turns the customer reference into a colour and receives the root
                // page as its converter parameter.
                customerBar.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("CustomerRefId",
                        converter: (IValueConverter)FindResource("assetCustomerToColorConverter"),
                        converterParameter: rootPage));
                // Binds to the bar's own BackgroundColor through Self, so the bar's visibility is
                // derived from the colour the customer binding produced, not from the item
                // directly.
                customerBar.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("BackgroundColor",
                        converter: (IValueConverter)FindResource("isVisibleBackGroundColorConverter"),
                        source: RelativeBindingSource.Self));
                Grid.SetColumn(customerBar, 2);
                Grid.SetRowSpan(customerBar, 2);

                // The 16-wide outer columns match the two 16-wide bars. Row 0 holds the details
                // and row 1 the action row, and zero spacing keeps the bars flush with the
                // content.
                var cardGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Margin = new Thickness(0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(16) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(16) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                cardGrid.Children.Add(assetTypeBar);
                cardGrid.Children.Add(detailsGrid);
                cardGrid.Children.Add(actionGrid);
                cardGrid.Children.Add(customerBar);

                var cardFrame = new Frame
                {
                    Style = (Style)FindResource("FrameCardStyle"),
                    BackgroundColor = Color.White,
                    Content = cardGrid
                };

                // The frame is wrapped in a ViewCell so that it can serve as a list cell; the
                // return type is plain object.
                return new ViewCell { View = cardFrame };
            }

            /// <summary>
            /// Builds one gray label whose formatted text joins two spans: the translated caption
            /// with its colon, then the bound value. The label goes in column 0 at the given row of
            /// detailsGrid.
            /// </summary>
            private Label CreateDetailLabel(string captionKey, BindingBase valueBinding, int row)
            {
                var captionSpan = new Span();
                captionSpan.SetBinding(Span.TextProperty, Translate(captionKey));

                var valueSpan = new Span();
                valueSpan.SetBinding(Span.TextProperty, valueBinding);

                var formattedText = new FormattedString();
                formattedText.Spans.Add(captionSpan);
                formattedText.Spans.Add(valueSpan);

                var label = new Label
                {
                    Style = (Style)FindResource("CardText"),
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.Gray,
                    FormattedText = formattedText
                };
                Grid.SetColumn(label, 0);
                Grid.SetRow(label, row);
                return label;
            }

            /// <summary>
            /// Wraps the key in the toolkit's TranslateExtension and returns the binding it
            /// provides. StringFormat "{0}:" appends a colon to the translated text.
            /// </summary>
            private static BindingBase Translate(string key)
            {
                var translation = new Xamarin.CommunityToolkit.Extensions.TranslateExtension
                {
                    Text = key,
                    StringFormat = "{0}:"
                };
                return translation.ProvideValue(null);
            }

            /// <summary>
            /// The owning page's Resources are searched first, so a page-level entry overrides an
            /// application-wide one with the same key.
            /// </summary>
            private object FindResource(string key)
            {
                if (ownerPage.Resources != null && ownerPage.Resources.TryGetValue(key, out var value))
                    return value;
                // Otherwise the lookup falls back to the application's resources through the
                // FindResource extension on the resource dictionary.
                return Application.Current.Resources.FindResource(key);
            }
        }
    }
}
