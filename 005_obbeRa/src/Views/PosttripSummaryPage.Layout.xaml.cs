/*
 * Builds the post-trip summary page in code: an odometer field, a comments editor, four tappable
 * rows that show counts, and a bottom bar with back and end-trip buttons. Control values and
 * commands bind by path to the page's binding context, while visible text comes from translation
 * bindings made by Translate. Styles and icon glyphs are found through FindResource, which checks
 * page resources and then application resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.SfNumericTextBox.XForms;

using obbeRa.Converters;
using obbeRa.Extensions;
using obbeRa.ViewModels;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosttripSummaryPage : ContentPage
    {
        /// <summary>
        /// The content grid gets twelve auto-height rows: row 0 holds the odometer, row 1 the
        /// comments, row 2 the header, then separators on odd rows 3 to 11 with summary rows on
        /// rows 4, 6, 8 and 10 between them.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("nullableDoubleConverter", new NullableDoubleConverter());
            SetBinding(Page.TitleProperty, Translate("PosttripSummaryPage_Title"));

            var printItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                IconImageSource = CreateIcon("IconPrinter", "FA-R", null)
            };
            printItem.SetBinding(MenuItem.TextProperty, Translate("Global_Print"));
            printItem.SetBinding(MenuItem.CommandProperty, "PrintSummaryCommand");
            ToolbarItems.Add(printItem);

            var rootGrid = new Grid
            {
                Margin = new Thickness(16, 8),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 0);

            var contentGrid = new Grid
            {
                RowSpacing = 8,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16, 8)
            };
            for (var i = 0; i < 12; i++)
            {
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            // Odometer
            var odometerInput = new SfNumericTextBox();
            odometerInput.SetBinding(SfNumericTextBox.ValueProperty, "Odometer");
            odometerInput.SetValue(SfNumericTextBox.FormatStringProperty, "F");
            odometerInput.SetValue(SfNumericTextBox.MaximumNumberDecimalDigitsProperty, 0);
            odometerInput.SetValue(SfNumericTextBox.ParserModeProperty, Parsers.Decimal);
            odometerInput.SetValue(SfNumericTextBox.AllowNullProperty, true);
            odometerInput.SetValue(SfNumericTextBox.SelectAllOnFocusProperty, true);
            odometerInput.SetValue(SfNumericTextBox.MaximumProperty, "10000000");

            var odometerLayout = new SfTextInputLayout
            {
                ContainerType = ContainerType.Outlined,
                InputView = odometerInput
            };
            odometerLayout.SetBinding(SfTextInputLayout.HintProperty, Translate("MainPage_EndTrip_EnterOdometerPromptTitle"));
            odometerLayout.SetBinding(SfTextInputLayout.HelperTextProperty, "OdometerHelperText.Localized");
            Grid.SetRow(odometerLayout, 0);
            contentGrid.Children.Add(odometerLayout);

            // Comments
            var notesEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                MaxLength = 255,
                Keyboard = Keyboard.Text
            };
            notesEditor.SetBinding(Editor.TextProperty, "Notes");

            var notesLayout = new SfTextInputLayout
            {
                ContainerType = ContainerType.Outlined,
                CharMaxLength = 255,
                ShowCharCount = true,
                InputView = notesEditor
            };
            notesLayout.SetBinding(SfTextInputLayout.HintProperty, Translate("PosttripSummaryPage_CommentsHintText"));
            Grid.SetRow(notesLayout, 1);
            contentGrid.Children.Add(notesLayout);

            // Operation summary header
            var summaryHeader = new StackLayout { Padding = new Thickness(0, 4, 0, 4) };
            Grid.SetRow(summaryHeader, 2);
            var summaryLabel = new Label { Style = FindResource("cardHeaderLabel") as Style };
            summaryLabel.SetBinding(Label.TextProperty, Translate("PosttripSummaryPage_OperationSummaryLabelText"));
            summaryHeader.Children.Add(summaryLabel);
            contentGrid.Children.Add(summaryHeader);

            contentGrid.Children.Add(CreateSeparator(3));
            contentGrid.Children.Add(CreateSummaryRow(4, "LoadsCommand", "PosttripLoadSummaryPage_Title", "LoadCount"));
            contentGrid.Children.Add(CreateSeparator(5));
            contentGrid.Children.Add(CreateSummaryRow(6, "OrdersCommand", "PosttripOrdersSummaryPage_Title", "OrderCount"));
            contentGrid.Children.Add(CreateSeparator(7));
            contentGrid.Children.Add(CreateSummaryRow(8, "TransfersCommand", "PosttripTransferSummaryPage_Title", "TransferCount"));
            contentGrid.Children.Add(CreateSeparator(9));
            contentGrid.Children.Add(CreateSummaryRow(10, "OffloadsCommand", "PosttripOffloadSummaryPage_Title", "OffloadCount"));
            contentGrid.Children.Add(CreateSeparator(11));

            scrollView.Content = contentGrid;
            rootGrid.Children.Add(scrollView);

            // Buttons
            var buttonGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 16
            };
            Grid.SetRow(buttonGrid, 1);
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backButton = new Xamarin.Forms.Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = FindResource("secondaryButtonStyle") as Style,
                Margin = new Thickness(8, 4, 4, 8)
            };
            backButton.SetBinding(Xamarin.Forms.Button.TextProperty, Translate("Global_Back"));
            backButton.SetBinding(Xamarin.Forms.Button.CommandProperty, "SummaryBackCommand");
            Grid.SetColumn(backButton, 0);
            buttonGrid.Children.Add(backButton);

            var endTripButton = new Xamarin.Forms.Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = FindResource("primaryButtonStyle") as Style,
                Margin = new Thickness(4, 4, 8, 8)
            };
            endTripButton.SetBinding(Xamarin.Forms.Button.TextProperty, Translate("PosttripSummaryPage_EndTripButtonText"));
            endTripButton.SetBinding(Xamarin.Forms.Button.CommandProperty, "EndTripCommand");
            Grid.SetColumn(endTripButton, 1);
            buttonGrid.Children.Add(endTripButton);

            rootGrid.Children.Add(buttonGrid);

            Content = rootGrid;
        }

        private Grid CreateSummaryRow(int row, string commandPath, string titleKey, string countPath)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(8)
            };
            Grid.SetRow(grid, row);

            // The gesture sits on the whole row grid, so a tap anywhere in the row runs the
            // command found at commandPath on the binding context.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            grid.GestureRecognizers.Add(tap);

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var titleSpan = new Span();
            // The two spans join into one label; with the title "Loads" and a count of 3, "{0} ("
            // and "{0})" give "Loads (3)".
            titleSpan.SetBinding(Span.TextProperty, Translate(titleKey, "{0} ("));
            var countSpan = new Span();
            countSpan.SetBinding(Span.TextProperty, new Binding(countPath, stringFormat: "{0})"));
            var formatted = new FormattedString();
            formatted.Spans.Add(titleSpan);
            formatted.Spans.Add(countSpan);

            var label = new Label
            {
                Style = FindResource("CardBoldText") as Style,
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = formatted
            };
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            var chevron = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = CreateIcon("IconChevronRight", "FA-S", "PrimaryTextColor")
            };
            Grid.SetColumn(chevron, 1);
            grid.Children.Add(chevron);

            return grid;
        }

        private ContentView CreateSeparator(int row)
        {
            var separator = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };
            // A dynamic resource keeps the line colour in step with later changes to the
            // "DefaultTextColor" resource.
            separator.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "DefaultTextColor");
            Grid.SetRow(separator, row);
            return separator;
        }

        private FontImageSource CreateIcon(string glyphKey, string fontFamily, string colorKey)
        {
            var icon = new FontImageSource
            {
                Glyph = FindResource(glyphKey) as string,
                FontFamily = fontFamily,
                Size = 24
            };
            // A null colorKey leaves the icon colour unset, as for the toolbar printer icon.
            if (colorKey != null)
            {
                icon.SetDynamicResource(FontImageSource.ColorProperty, colorKey);
            }
            return icon;
        }

        /// <summary>
        /// Returns null when neither dictionary has the key, so callers that cast with "as Style"
        /// or "as string" end up with null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Xamarin.Forms.Application.Current != null && Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        private static BindingBase Translate(string key, string stringFormat = null)
        {
            var extension = new TranslateExtension { Text = key, StringFormat = stringFormat };
            // ProvideValue is called with a null service provider, and the resulting binding is
            // applied by the caller.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

    }
}
