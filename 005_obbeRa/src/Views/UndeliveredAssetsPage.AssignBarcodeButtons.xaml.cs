/*
 * Builds a data template whose content is a white, filling panel holding a right-aligned row of a
 * cancel button and an assign button. Each button gets localized text, a command bound by path to
 * the current binding context, and a resource-based style.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace obbeRa.Views {
    
    
    public partial class UndeliveredAssetsPage : global::Xamarin.Forms.ContentPage, Prism.Navigation.IDestructible {
        
        private sealed class AssignBarcodeButtonsTemplate : DataTemplate {

            /// <summary>
            /// Passing the factory rather than a built view makes each instantiation of the
            /// template create its own controls.
            /// </summary>
            public AssignBarcodeButtonsTemplate() : base(CreateContent) {
            }

            private static object CreateContent() {
                var buttons = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    Padding = new Thickness(5d)
                };
                // Cancel is added before assign, so the horizontal row shows it on the left.
                buttons.Children.Add(CreateButton("Global_Cancel", "CancelAssignBarcodeCommand", "smallSecondaryButtonStyle"));
                buttons.Children.Add(CreateButton("Global_Assign", "AssignBarcodeCommand", "smallPrimaryButtonStyle"));

                var content = new StackLayout {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                content.Children.Add(buttons);
                return content;
            }

            private static Button CreateButton(string textKey, string commandPath, string styleKey) {
                var button = new Button {
                    HorizontalOptions = LayoutOptions.End
                };
                // The translate extension yields a binding, so the text follows the localization
                // key instead of being fixed.
                button.SetBinding(Button.TextProperty, new TranslateExtension { Text = textKey }.ProvideValue(null));
                button.SetBinding(Button.CommandProperty, new Binding(commandPath));
                // A dynamic resource keeps the style in sync if the resource under this key is
                // replaced later.
                button.SetDynamicResource(VisualElement.StyleProperty, styleKey);
                return button;
            }
        }
    }
}
