/*
 * Builds the footer template for the PFD asset picker: a white panel with Cancel and OK buttons
 * aligned to the bottom right. The buttons take their text from Translate and their commands from
 * the binding context the template inherits. FindStaticResource supplies their styles, looking in
 * the page's resources first.
 */
using obbeRa.ViewModels;
using MvvmHelpers.Commands;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class OrderPage : TabbedPage, IDestructible
    {
        private DataTemplate CreatePfdAssetPickerFooterTemplate () {
            // The factory lambda runs each time the template is instantiated, so every footer gets
            // its own new views.
            return new DataTemplate(() => {
                var footerLayout = new StackLayout {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // End alignment on both axes keeps the buttons in the bottom-right corner of the
                // filling outer panel.
                var buttonLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    Padding = new Thickness(5d)
                };

                var cancelButton = new Button();
                cancelButton.SetBinding(Button.TextProperty, Translate("Global_Cancel"));
                cancelButton.TextTransform = TextTransform.Uppercase;
                cancelButton.HorizontalOptions = LayoutOptions.End;
                // The command path is resolved against the footer's binding context, which must
                // expose PfdAssetPickerDeclineCommand.
                cancelButton.SetBinding(Button.CommandProperty, "PfdAssetPickerDeclineCommand");
                cancelButton.Style = (Style)FindStaticResource("smallSecondaryButtonStyle");
                // Cancel is added before OK, so in this horizontal row it sits to the left of OK.
                buttonLayout.Children.Add(cancelButton);

                var okButton = new Button();
                okButton.SetBinding(Button.TextProperty, Translate("Global_Ok"));
                okButton.TextTransform = TextTransform.Uppercase;
                okButton.HorizontalOptions = LayoutOptions.End;
                okButton.SetBinding(Button.CommandProperty, "PfdAssetPickerAcceptCommand");
                okButton.Style = (Style)FindStaticResource("smallPrimaryButtonStyle");
                buttonLayout.Children.Add(okButton);

                footerLayout.Children.Add(buttonLayout);
                return footerLayout;
            });
        }

        private object FindStaticResource (string key) {
            // A key in the page's own resources wins over the application-wide dictionary; a null
            // page dictionary skips straight to the fallback.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources.FindResource(key);
        }
    }
}
