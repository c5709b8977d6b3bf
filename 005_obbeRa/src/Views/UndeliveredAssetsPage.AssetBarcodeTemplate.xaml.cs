/*
 * Builds, in code, a padded view for entering an asset barcode: an outlined input layout that
 * counts characters, holds a text entry two-way bound to AssetBarcode, and shows a camera scan
 * button inside its trailing edge. The button appears only when CanUseCamera is true and runs
 * ScanBarcodeCommand; hint and helper texts come from translation bindings, and all bindings
 * resolve against the inherited binding context.
 */
using Prism.Navigation;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class UndeliveredAssetsPage : ContentPage, IDestructible
    {
        /// <summary>
        /// Each call builds a fresh set of views, so every template instance gets its own button,
        /// entry and name scope.
        /// </summary>
        private object LoadAssetBarcodeTemplate()
        {
            var container = new ContentView { Padding = new Thickness(8) };

            var scanButton = new ImageButton
            {
                StyleId = "assetBarcode",
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };

            // The scope on the container lets FindByName("assetBarcode") on this view find the
            // scan button.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(container, nameScope);
            nameScope.RegisterName("assetBarcode", scanButton);

            var inputLayout = new SfTextInputLayout
            {
                ContainerType = ContainerType.Outlined,
                CharMaxLength = 25,
                ShowCharCount = true,
                TrailingViewPosition = ViewPosition.Inside
            };
            inputLayout.SetBinding(SfTextInputLayout.HintProperty, Translate("MeteredDeliveryPage_AssetBarcodeHintText"));
            inputLayout.SetBinding(SfTextInputLayout.HelperTextProperty, Translate("MeteredDeliveryPage_AssetBarcodeHelperText"));

            scanButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanUseCamera"));
            scanButton.SetBinding(ImageButton.CommandProperty, new Binding("ScanBarcodeCommand"));

            // Page resources win over application resources; if neither holds the key, the glyph
            // is null.
            object glyph;
            if (!Resources.TryGetValue("IconCameraScan", out glyph))
                Application.Current.Resources.TryGetValue("IconCameraScan", out glyph);

            var icon = new FontImageSource
            {
                Glyph = (string)glyph,
                FontFamily = "FA-R",
                Size = 30
            };
            // A dynamic resource keeps the icon colour in step with later changes to
            // SecondaryColor.
            icon.SetDynamicResource(FontImageSource.ColorProperty, "SecondaryColor");
            scanButton.Source = icon;
            inputLayout.TrailingView = scanButton;

            var barcodeEntry = new Entry
            {
                Keyboard = Keyboard.Text,
                IsVisible = true,
                MaxLength = 25
            };
            barcodeEntry.SetBinding(Entry.TextProperty, new Binding("AssetBarcode"));
            inputLayout.InputView = barcodeEntry;

            container.Content = inputLayout;
            return container;
        }

        private static BindingBase Translate(string key)
        {
            // Passes no service provider and hands the extension's binding straight to SetBinding.
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
