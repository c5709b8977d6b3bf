/*
 * Builds a row template with a small hint label on the left and an add button on the right, hosted
 * in a ViewCell. The button's text, visibility and command come from bindings, so the row follows
 * whatever BindingContext the cell receives.
 */
using System;
using System.Threading.Tasks;
using obbeRa.Controls;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;
using Prism.Navigation;
using Syncfusion.XForms.Buttons;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditLoadDetailPage : ContentPage, IDestructible {
        DataTemplate CreateToteListCellTemplate() {
            // The factory lambda runs once per cell the template creates, so each cell gets its
            // own label and button.
            return new DataTemplate(() => {
                var hintLabel = new Label {
                    Text = "(tap cards to edit)",
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.End
                };

                var addButton = new SfButton {
                    ShowIcon = false,
                    ImageSource = "baseline_add_white_24.png",
                    CornerRadius = new Thickness(4),
                    FontFamily = "Roboto",
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(SfButton))
                };
                // The text comes from a translation resource key rather than a fixed string.
                addButton.SetBinding(SfButton.TextProperty,
                    new TranslateExtension { Text = "EditLoadPage_AddCompartmentButtonText" }.ProvideValue(null));
                // This path and the next resolve against the cell's BindingContext.
                addButton.SetBinding(VisualElement.IsVisibleProperty, "ShowAddLoadItemButton");
                addButton.SetBinding(SfButton.CommandProperty, "AddLoadItemCommand");

                // The label's StartAndExpand and the button's EndAndExpand push them to opposite
                // ends of the row.
                return new ViewCell {
                    View = new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                        Margin = new Thickness(0),
                        Children = { hintLabel, addButton }
                    }
                };
            });
        }
    }
}
