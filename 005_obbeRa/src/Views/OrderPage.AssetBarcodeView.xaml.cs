/*
 * Builds, in code, a padded outlined text input for an asset barcode, with hint and helper text
 * bound to translation keys, a camera image button inside its trailing edge and a text entry as
 * its input. Each binding path without a source resolves against the inherited binding context, so
 * that context must expose CanUseCamera, ScanBarcodeCommand and PfdAssetBarcode.
 */
using Prism.Navigation;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace obbeRa.Views
{
    /// <summary>
    /// Represents a view for the Order that provides users with identification beginning of the delivery.
    /// </summary>
    /// <seealso cref="Prism.Navigation.IDestructible" />
    /// <seealso cref="Xamarin.Forms.TabbedPage" />
    public partial class OrderPage : TabbedPage, IDestructible
    {
        /// <summary>
        /// Builds the template content where the asset barcode is typed or scanned.
        /// </summary>
        private static View CreateAssetBarcodeView()
        {
            var container = new ContentView();
            container.Padding = new Thickness(8);

            var inputLayout = new SfTextInputLayout();
            inputLayout.ContainerType = ContainerType.Outlined;

            var hintText = new TranslateExtension();
            hintText.Text = "MeteredDeliveryPage_AssetBarcodeHintText";
            // ProvideValue is called without a service provider, and its result is applied as a
            // binding, so the hint shows the translated text for this key.
            inputLayout.SetBinding(SfTextInputLayout.HintProperty, hintText.ProvideValue(null));

            var helperText = new TranslateExtension();
            helperText.Text = "MeteredDeliveryPage_AssetBarcodeHelperText";
            inputLayout.SetBinding(SfTextInputLayout.HelperTextProperty, helperText.ProvideValue(null));

            inputLayout.TrailingViewPosition = ViewPosition.Inside;

            var assetBarcode = new ImageButton();
            assetBarcode.StyleId = "assetBarcode";
            assetBarcode.BackgroundColor = Color.Transparent;
            assetBarcode.VerticalOptions = LayoutOptions.Center;
            assetBarcode.Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("camera_scan_36.png");
            // The scan button appears only while CanUseCamera is true; without it the barcode can
            // still be typed.
            assetBarcode.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "CanUseCamera" });
            assetBarcode.SetBinding(ImageButton.CommandProperty, new Binding { Path = "ScanBarcodeCommand" });
            inputLayout.TrailingView = assetBarcode;

            var entry = new Entry();
            // Entry.Text binds two-way by default, so typed text is written back to
            // PfdAssetBarcode.
            entry.SetBinding(Entry.TextProperty, new Binding { Path = "PfdAssetBarcode" });
            entry.Keyboard = (Keyboard)new KeyboardTypeConverter().ConvertFromInvariantString("Text");
            entry.IsVisible = true;
            inputLayout.InputView = entry;

            container.Content = inputLayout;
            return container;
        }
    }
}
