/*
 * Builds the whole diagnostics screen in code as two tabs: a test tab with server, meter and
 * printer cards, and a configuration tab showing a preference list. InitializeComponent sets the
 * page title, builds both tabs and then registers five named controls in the page's name scope, so
 * those controls can later be found by name. Every label, hint and title is bound through
 * Translate, and styles come from application resources through Resource. Data fields and buttons
 * bind by path and command name to whatever the page's BindingContext supplies.
 */
using obbeRa.Converters;
using obbeRa.ViewModels.Misc;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class DiagnosticsPage : TabbedPage
    {
        /// <summary>
        /// These fields are set only while CreateTestPage and CreateConfigPage run, and until then
        /// they are null.
        /// </summary>
        private Image serverResult;
        private SfCheckBox manualModeSwitch;
        private ImageButton meterResult;
        private Image printerResult;
        private CollectionView preferenceList;

        /// <summary>
        /// Both tabs must be built before the names are registered, or null would be registered for
        /// each field. An existing name scope is reused if present, otherwise a new one is attached
        /// to the page.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(TitleProperty, Translate("DiagnosticsPage_Title"));
            if (Device.RuntimePlatform == Device.iOS)
                SelectedTabColor = Color.FromHex("#b13b18");

            Children.Add(CreateTestPage());
            Children.Add(CreateConfigPage());

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("serverResult", serverResult);
            nameScope.RegisterName("manualModeSwitch", manualModeSwitch);
            nameScope.RegisterName("meterResult", meterResult);
            nameScope.RegisterName("printerResult", printerResult);
            nameScope.RegisterName("preferenceList", preferenceList);
        }

        private ContentPage CreateTestPage()
        {
            // The converter is placed in this tab's own resource dictionary under the key
            // testButtonColorConverter, so it maps true to the accent colour and false to grey for
            // any lookup that starts inside this tab.
            var testPage = new ContentPage
            {
                Resources = new ResourceDictionary
                {
                    {
                        "testButtonColorConverter",
                        new BooleanToObjectConverter
                        {
                            TrueValue = Color.FromHex("#B13B18"),
                            FalseValue = Color.FromHex("#AAAAAA")
                        }
                    }
                }
            };
            testPage.SetBinding(Page.TitleProperty, Translate("DiagnosticsPage_TestTabTitle"));
            if (Device.RuntimePlatform == Device.iOS)
                testPage.IconImageSource = CreateIcon("IconTests");

            // The outer grid stacks the three cards in three auto-height rows. Row spacing is 6 on
            // iOS, 4 on Android and 0 on any other platform.
            var mainGrid = new Grid
            {
                Style = Resource<Style>("settingsGrid"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 8),
                RowSpacing = Device.RuntimePlatform == Device.iOS ? 6 : Device.RuntimePlatform == Device.Android ? 4 : 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Each card's row count comes from its layout: the header is always row 0 and fields
            // follow from row 1.
            var serverGrid = CreateCardGrid(2);
            Grid.SetRow(serverGrid, 0);
            serverGrid.Children.Add(CreateHeader("SettingsPage_ServerPageTitle"));
            serverResult = new Image { StyleId = "serverResult", Source = "untested_circle.png" };
            // CreateReadOnlyField already puts this field in row 1, and serverResult is shown as
            // the status icon inside its outline.
            var serverField = CreateReadOnlyField("AboutPage_ServerUrlPrompt", "ServerUrl", 1, true, Keyboard.Url, serverResult);
            Grid.SetColumn(serverField, 0);
            serverGrid.Children.Add(serverField);
            var testServerButton = CreateButton("SettingsPage_TESTText", "smallPrimaryButtonStyle", "TestServerCommand", LayoutOptions.EndAndExpand);
            Grid.SetRow(testServerButton, 2);
            serverGrid.Children.Add(testServerButton);
            mainGrid.Children.Add(serverGrid);

            var meterGrid = CreateCardGrid(8);
            Grid.SetRow(meterGrid, 1);
            meterGrid.Children.Add(CreateHeader("SettingsPage_MeterPageTitle"));
            // The check box is disabled, so it only shows the GlobalManual value and the user
            // cannot toggle it.
            manualModeSwitch = new SfCheckBox
            {
                StyleId = "manualModeSwitch",
                IsEnabled = false,
                VerticalOptions = LayoutOptions.Center,
                IsThreeState = false
            };
            manualModeSwitch.SetBinding(SfCheckBox.IsCheckedProperty, "GlobalManual");
            manualModeSwitch.SetBinding(SfCheckBox.TextProperty, Translate("SettingsPage_Meter_UsePumpAndPrintPrompt"));
            Grid.SetRow(manualModeSwitch, 1);
            meterGrid.Children.Add(manualModeSwitch);
            // The meter status icon is tappable and runs the same ShowMeterTestResultsCommand as
            // the results button below it.
            meterResult = new ImageButton
            {
                StyleId = "meterResult",
                Source = "untested_circle.png",
                BackgroundColor = Color.Transparent
            };
            meterResult.SetBinding(ImageButton.CommandProperty, "ShowMeterTestResultsCommand");
            // Rows 2 to 6 of the meter card hold five read-only fields, and only the address field
            // passes no keyboard and does not fill horizontally.
            meterGrid.Children.Add(CreateReadOnlyField("SettingsPage_Meter_ObcAddressHint", "ObcIpAddress", 2, false, null, meterResult));
            meterGrid.Children.Add(CreateReadOnlyField("AboutPage_CurrentHotspotPrompt", "CurrentHotspot", 3, true, Keyboard.Plain));
            meterGrid.Children.Add(CreateReadOnlyField("SettingsPage_Meter_TruckHotspotHint", "SSID", 4, true, Keyboard.Plain));
            meterGrid.Children.Add(CreateReadOnlyField("SettingsPage_Meter_ObcMacAddressPrompt", "ObcMacAddress", 5, true, Keyboard.Plain));
            meterGrid.Children.Add(CreateReadOnlyField("SettingsPage_Meter_ObcServiceVersionPrompt", "ObcServiceVersion", 6, true, Keyboard.Plain));

            // The star column takes the leftover width, and the diagnostics button is set to End
            // inside it, so all three buttons line up at the right edge, 30 units apart.
            var meterButtons = new Grid
            {
                ColumnSpacing = 30,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(meterButtons, 7);
            var diagsButton = CreateButton("Global_OBC", "smallSecondaryButtonStyle", "ShowMeterDiagsCommand", LayoutOptions.End);
            Grid.SetColumn(diagsButton, 0);
            meterButtons.Children.Add(diagsButton);
            var resultsButton = CreateButton("SettingsPage_RESULTSText", "smallSecondaryButtonStyle", "ShowMeterTestResultsCommand", LayoutOptions.End);
            Grid.SetColumn(resultsButton, 1);
            meterButtons.Children.Add(resultsButton);
            var testMeterButton = CreateButton("SettingsPage_TESTText", "smallPrimaryButtonStyle", "TestMeterCommand", LayoutOptions.End);
            Grid.SetColumn(testMeterButton, 2);
            meterButtons.Children.Add(testMeterButton);
            meterGrid.Children.Add(meterButtons);
            mainGrid.Children.Add(meterGrid);

            var printerGrid = CreateCardGrid(4);
            Grid.SetRow(printerGrid, 2);
            printerGrid.Children.Add(CreateHeader("SettingsPage_PrinterPageTitle"));
            printerGrid.Children.Add(CreateReadOnlyField("DiagnosticsPage_PrinterAddressHintText", "PrinterAddress", 1, true));
            printerResult = new Image { StyleId = "printerResult", Source = "untested_circle.png" };
            printerGrid.Children.Add(CreateReadOnlyField("SettingsPage_PrinterPageTitle", "PrinterName", 2, true, null, printerResult));

            // Column 0 is left empty as a star spacer, which pushes the single test button in
            // column 1 to the right.
            var printerButtons = new Grid
            {
                ColumnSpacing = 30,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(printerButtons, 3);
            var testPrinterButton = CreateButton("SettingsPage_TESTText", "smallPrimaryButtonStyle", "TestPrinterCommand", LayoutOptions.End);
            Grid.SetColumn(testPrinterButton, 1);
            printerButtons.Children.Add(testPrinterButton);
            printerGrid.Children.Add(printerButtons);
            mainGrid.Children.Add(printerGrid);

            // A ScrollView wraps the cards so the three of them can still be reached when they are
            // taller than the screen.
            testPage.Content = new ScrollView { Content = mainGrid };
            return testPage;
        }

        private ContentPage CreateConfigPage()
        {
            var configPage = new ContentPage();
            configPage.SetBinding(Page.TitleProperty, Translate("DiagnosticsPage_ConfigTabTitle"));
            configPage.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            if (Device.RuntimePlatform == Device.iOS)
                configPage.IconImageSource = CreateIcon("IconGears");

            // This list is the only content of the configuration tab. Its items come from the
            // PreferenceList path, and the translated empty text is shown when that source has no
            // items.
            preferenceList = new CollectionView { StyleId = "preferenceList" };
            preferenceList.SetBinding(ItemsView.ItemsSourceProperty, "PreferenceList");
            preferenceList.SetBinding(ItemsView.EmptyViewProperty, Translate("DiagnosticsPage_EmptyPreferenceList"));
            preferenceList.ItemTemplate = CreatePreferenceItemTemplate();

            configPage.Content = preferenceList;
            return configPage;
        }

        /// <summary>
        /// Gives one auto-width column and rowCount auto-height rows. For example, the meter card's
        /// 8 rows are the header (0), the check box (1), five fields (2–6) and the button row (7).
        /// </summary>
        private static Grid CreateCardGrid(int rowCount)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int i = 0; i < rowCount; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            return grid;
        }

        /// <summary>
        /// Every header is pinned to row 0, so callers place their other content from row 1 down.
        /// </summary>
        private static Label CreateHeader(string textKey)
        {
            var label = new Label { Style = Resource<Style>("cardHeaderLabel") };
            label.SetBinding(Label.TextProperty, Translate(textKey));
            Grid.SetRow(label, 0);
            return label;
        }

        /// <summary>
        /// The command is bound by path rather than passed as an object, so it resolves against the
        /// button's inherited BindingContext.
        /// </summary>
        private static Button CreateButton(string textKey, string styleKey, string commandPath, LayoutOptions horizontalOptions)
        {
            var button = new Button
            {
                Style = Resource<Style>(styleKey),
                HorizontalOptions = horizontalOptions
            };
            button.SetBinding(Button.TextProperty, Translate(textKey));
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        /// <summary>
        /// The Entry is disabled so the bound value cannot be edited. The keyboard is set only when
        /// one is given, so passing null keeps the Entry's default. The caller chooses the grid
        /// row, and an optional trailing view, such as a status image, sits inside the outline.
        /// </summary>
        private static SfTextInputLayout CreateReadOnlyField(string hintKey, string path, int row, bool fill, Keyboard keyboard = null, View trailingView = null)
        {
            var entry = new Entry { IsEnabled = false };
            entry.SetBinding(Entry.TextProperty, path);
            if (fill)
                entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            if (keyboard != null)
                entry.Keyboard = keyboard;

            var layout = new SfTextInputLayout
            {
                ContainerType = ContainerType.Outlined,
                ReserveSpaceForAssistiveLabels = false,
                TrailingViewPosition = ViewPosition.Inside,
                TrailingView = trailingView,
                InputView = entry
            };
            layout.SetBinding(SfTextInputLayout.HintProperty, Translate(hintKey));
            Grid.SetRow(layout, row);
            return layout;
        }

        /// <summary>
        /// The glyph string is read from application resources by key and drawn at size 24 with the
        /// font family "FA-S".
        /// </summary>
        private static FontImageSource CreateIcon(string glyphKey) => new FontImageSource
        {
            FontFamily = "FA-S",
            Glyph = Resource<string>(glyphKey),
            Size = 24
        };

        /// <summary>
        /// ProvideValue is called directly with a null service provider, and the returned binding
        /// is passed straight to SetBinding. This lets every text follow the translation binding
        /// rather than being a fixed string.
        /// </summary>
        private static BindingBase Translate(string key) =>
            ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);

        /// <summary>
        /// The found value is cast directly to T, so a resource that exists under the key but has
        /// another type throws InvalidCastException.
        /// </summary>
        private static T Resource<T>(string key) => (T)Application.Current.Resources.FindResource(key);
    }
}
