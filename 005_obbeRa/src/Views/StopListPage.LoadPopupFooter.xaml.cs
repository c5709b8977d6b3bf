/*
 * Builds in code the footer view for a load popup. A white stack fills the available space, and
 * inside it a right-aligned horizontal row holds a cancel button and an OK button. The button
 * texts are bindings produced by a TranslateExtension. The commands bind by name to
 * CancelLoadCommand and LoadByOrderSelectedCommand on whatever binding context the footer
 * inherits.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Prism.Navigation;

namespace obbeRa.Views
{
  public partial class StopListPage : ContentPage, IDestructible
  {
      private sealed partial class LoadPopupFooterTemplate
      {
          internal object LoadDataTemplate()
          {
              // Each call creates a fresh view tree, so no views are shared between uses.
              var footer = new StackLayout
              {
                  BackgroundColor = Color.White,
                  HorizontalOptions = LayoutOptions.FillAndExpand,
                  VerticalOptions = LayoutOptions.FillAndExpand
              };

              var buttons = new StackLayout
              {
                  Orientation = StackOrientation.Horizontal,
                  HorizontalOptions = LayoutOptions.End,
                  VerticalOptions = LayoutOptions.End,
                  Padding = new Thickness(5)
              };

              var cancelButton = new Button { HorizontalOptions = LayoutOptions.End };
              cancelButton.SetBinding(Button.TextProperty, Translate("Global_Cancel"));
              cancelButton.SetBinding(Button.CommandProperty, "CancelLoadCommand");
              cancelButton.SetDynamicResource(VisualElement.StyleProperty, "smallSecondaryButtonStyle");
              // Cancel is added before OK, so it sits to the left of OK in the horizontal row.
              buttons.Children.Add(cancelButton);

              var okButton = new Button { HorizontalOptions = LayoutOptions.End };
              okButton.SetBinding(Button.TextProperty, Translate("Global_Ok"));
              okButton.SetBinding(Button.CommandProperty, "LoadByOrderSelectedCommand");
              okButton.SetDynamicResource(VisualElement.StyleProperty, "smallPrimaryButtonStyle");
              buttons.Children.Add(okButton);

              footer.Children.Add(buttons);
              return footer;
          }

          private static BindingBase Translate(string text)
          {
              var extension = new TranslateExtension { Text = text };
              // ProvideValue gets a null service provider, so the extension must produce its
              // binding without one.
              return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
          }
      }
  }
}
