using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewLogsPage : ContentPage
    {
        /// <summary>
        /// Builds the footer template shown under the log filter; each call of the factory creates
        /// a fresh layout and button, so realised views never share controls.
        /// </summary>
        private DataTemplate CreateApplyFilterTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var okButton = new Button
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 8, 0)
                };
                okButton.SetBinding(Button.TextProperty, new TranslateExtension { Text = "Global_Ok" }.ProvideValue(null));
                // Binds by path against the inherited BindingContext, so the command resolves only
                // if that context exposes ApplyFilterCommand.
                okButton.SetBinding(Button.CommandProperty, "ApplyFilterCommand");
                okButton.Style = FindStyle("smallPrimaryButtonStyle");

                layout.Children.Add(okButton);
                return layout;
            });
        }

        /// <summary>
        /// Page resources win over application resources; returns null when neither holds the key
        /// or the value is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }
    }
}
