/*
 * Builds the load page in code as two tabs. The load tab holds a scrolling card with header
 * details, a stop image, action buttons and instructions. The details tab holds a recycling list.
 * Views bind by property name to the auto-wired view model, and take translated text from
 * TranslateBinding.
 */
using obbeRa.ViewModels.Loads;
using Prism.Mvvm;
using Prism.Navigation;
using Syncfusion.ListView.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class LoadPage : TabbedPage, IDestructible
    {
        private ListView loadDetailsListView;

        /// <summary>
        /// The start and complete buttons share cell (0,0) of the actions grid, so their visibility
        /// bindings decide which one shows.
        /// </summary>
        private void InitializeComponent()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);
            this.SetBinding(TitleProperty, "TerminalName");

            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double microFontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            // Load tab
            var loadTab = new ContentPage();
            loadTab.SetBinding(TitleProperty, TranslateBinding("LoadPage_LoadTabTitle"));
            if (Device.RuntimePlatform == Device.iOS)
            {
                loadTab.IconImageSource = new FontImageSource
                {
                    FontFamily = "FA-R",
                    Glyph = GetResource<string>("IconReceipt")
                };
            }

            var statusBar = new BoxView
            {
                Margin = new Thickness(1, 1, 0, 0),
                CornerRadius = new CornerRadius(3, 0, 0, 0),
                WidthRequest = 16
            };
            statusBar.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");

            var headerGrid = new Grid
            {
                Style = GetResource<Style>("GridFormStyle"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var terminalLabel = new Label { Style = GetResource<Style>("cardHeaderLabelStyle") };
            terminalLabel.SetBinding(Label.TextProperty, "TerminalName");
            var selectTerminalTap = new TapGestureRecognizer();
            selectTerminalTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectTerminalCommand");
            terminalLabel.GestureRecognizers.Add(selectTerminalTap);
            headerGrid.Children.Add(terminalLabel, 0, 0);

            var ticketLabel = new Label { FontSize = smallFontSize };
            ticketLabel.SetBinding(Label.TextProperty, "TicketNumber");
            headerGrid.Children.Add(ticketLabel, 0, 1);

            var addressLabel = new Label { FontSize = smallFontSize };
            addressLabel.SetBinding(Label.TextProperty, "FullAddress");
            headerGrid.Children.Add(addressLabel, 0, 2);

            var phoneCaptionSpan = new Span();
            phoneCaptionSpan.SetBinding(Span.TextProperty, TranslateBinding("OrderPage_PhoneLabelText", "{0}:"));
            var phoneSpan = new Span { Style = GetResource<Style>("LinkSpanStyle") };
            phoneSpan.SetBinding(Span.TextProperty, "TerminalPhone");
            var phoneTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            phoneTap.SetBinding(TapGestureRecognizer.CommandProperty, "LaunchPhoneCommand");
            phoneSpan.GestureRecognizers.Add(phoneTap);
            var phoneLabel = new Label
            {
                FontSize = smallFontSize,
                FormattedText = new FormattedString { Spans = { phoneCaptionSpan, phoneSpan } }
            };
            phoneLabel.SetBinding(VisualElement.IsVisibleProperty, "HasPhone");
            headerGrid.Children.Add(phoneLabel, 0, 3);

            var startTimeLabel = new Label { FontSize = microFontSize };
            startTimeLabel.SetBinding(Label.TextProperty, "StartTimeInfo");
            headerGrid.Children.Add(startTimeLabel, 0, 4);

            var statusGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(16) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            statusGrid.Children.Add(statusBar, 0, 0);
            statusGrid.Children.Add(headerGrid, 1, 0);

            var stopLocationImage = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(1, 0, 1, 0)
            };
            stopLocationImage.SetBinding(Image.SourceProperty, "StopLocationUrl");
            stopLocationImage.SizeChanged += Image_SizeChanged;

            var startLoadButton = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(8, 4, 8, 4),
                TextTransform = TextTransform.Uppercase
            };
            startLoadButton.SetBinding(VisualElement.IsVisibleProperty, "IsNotStarted");
            startLoadButton.SetBinding(Button.TextProperty, TranslateBinding("LoadPage_StartLoadButtonText"));
            startLoadButton.SetBinding(Button.CommandProperty, "StartLoadCommand");

            var completeButton = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(8, 4, 8, 4),
                TextTransform = TextTransform.Uppercase
            };
            completeButton.SetBinding(VisualElement.IsVisibleProperty, "CompleteButtonVisible");
            completeButton.SetBinding(Button.TextProperty, TranslateBinding("Global_Complete"));
            completeButton.SetBinding(Button.CommandProperty, "CompleteLoadCommand");

            var addPhotoButton = new ImageButton
            {
                HorizontalOptions = LayoutOptions.End,
                Source = CreateColoredIcon("FA-S", "IconCamera", 30)
            };
            addPhotoButton.SetBinding(ImageButton.CommandProperty, "AddPhotoCommand");

            var launchMapButton = new ImageButton
            {
                HorizontalOptions = LayoutOptions.End,
                Source = CreateColoredIcon("FA-S", "IconMapMarker", 30)
            };
            launchMapButton.SetBinding(ImageButton.CommandProperty, "LaunchMapCommand");

            var actionsGrid = new Grid
            {
                Margin = new Thickness(8),
                ColumnSpacing = 16,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            actionsGrid.Children.Add(startLoadButton, 0, 0);
            actionsGrid.Children.Add(completeButton, 0, 0);
            actionsGrid.Children.Add(addPhotoButton, 1, 0);
            actionsGrid.Children.Add(launchMapButton, 2, 0);

            var separator = new ContentView
            {
                BackgroundColor = Color.FromHex("#EFEFEF"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };

            var instructionsCaptionLabel = new Label { Text = "Instructions:" };

            var instructionsLabel = new Label
            {
                FontSize = smallFontSize,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            instructionsLabel.SetBinding(Label.TextProperty, "Instructions");
            var instructionsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            instructionsTap.SetBinding(TapGestureRecognizer.CommandProperty, "InstructionsCommand");
            instructionsLabel.GestureRecognizers.Add(instructionsTap);

            var enlargeLabel = new Label { FontSize = microFontSize };
            enlargeLabel.SetBinding(Label.TextProperty, TranslateBinding("TripInstructionsPage_EnlargeLabelText"));

            var instructionsGrid = new Grid
            {
                RowSpacing = 4,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            instructionsGrid.Children.Add(instructionsCaptionLabel, 0, 0);
            instructionsGrid.Children.Add(instructionsLabel, 0, 1);
            instructionsGrid.Children.Add(enlargeLabel, 0, 2);

            var instructionsContainer = new Grid { Margin = new Thickness(8) };
            instructionsContainer.Children.Add(instructionsGrid);

            var cardGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            cardGrid.Children.Add(statusGrid, 0, 0);
            cardGrid.Children.Add(stopLocationImage, 0, 1);
            cardGrid.Children.Add(actionsGrid, 0, 2);
            cardGrid.Children.Add(separator, 0, 3);
            cardGrid.Children.Add(instructionsContainer, 0, 4);

            var card = new Frame
            {
                Style = GetResource<Style>("CardViewStyle"),
                Margin = new Thickness(8),
                Content = cardGrid
            };

            loadTab.Content = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 8),
                Content = card
            };
            Children.Add(loadTab);

            // Details tab
            var detailsTab = new ContentPage();
            detailsTab.SetBinding(TitleProperty, TranslateBinding("LoadPage_DetailsTabTitle"));

            var menuItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                IconImageSource = new FontImageSource
                {
                    Glyph = GetResource<string>("IconMore"),
                    FontFamily = "FA-R",
                    Size = 24
                }
            };
            menuItem.SetBinding(MenuItem.TextProperty, TranslateBinding("Global_Menu"));
            menuItem.SetBinding(MenuItem.CommandProperty, "MenuCommand");
            detailsTab.ToolbarItems.Add(menuItem);

            if (Device.RuntimePlatform == Device.iOS)
            {
                detailsTab.IconImageSource = new FontImageSource
                {
                    FontFamily = "FA-R",
                    Glyph = GetResource<string>("IconList")
                };
            }

            loadDetailsListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            loadDetailsListView.ItemTemplate = CreateLoadDetailTemplate(loadDetailsListView);
            loadDetailsListView.SetBinding(ListView.ItemsSourceProperty, "LoadDetails");
            loadDetailsListView.ItemTapped += LoadDetailsList_ItemTapped;

            var detailsGrid = new Grid { Style = GetResource<Style>("cardListGridStyle") };
            detailsGrid.Children.Add(loadDetailsListView);

            detailsTab.Content = detailsGrid;
            Children.Add(detailsTab);
        }

        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources.FindResource(key);
        }

        private static BindingBase TranslateBinding(string text, string stringFormat = null)
        {
            var extension = new TranslateExtension { Text = text };
            // The format is applied only when one is given; for example, "{0}:" adds a colon after
            // the translated caption.
            if (stringFormat != null)
                extension.StringFormat = stringFormat;
            // The extension is used outside XAML here, so no service provider is passed.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        private static FontImageSource CreateColoredIcon(string fontFamily, string glyphKey, double size)
        {
            var icon = new FontImageSource
            {
                FontFamily = fontFamily,
                Glyph = GetResource<string>(glyphKey),
                Size = size
            };
            // A dynamic resource is used so the icon color follows PrimaryTextColor if that
            // resource changes at runtime.
            icon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");
            return icon;
        }
    }
}
