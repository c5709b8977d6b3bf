using System.CodeDom.Compiler;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlFilePath("Views/Misc/ViewLogsPage.xaml")]
    public partial class ViewLogsPage : Xamarin.Forms.ContentPage
    {
        private void __InitComponentRuntime()
        {
            // The XAML must load first; the lookups resolve by the x:Name values defined there.
            this.LoadFromXaml(typeof(ViewLogsPage));
            searchBar = this.FindByName<Entry>("searchBar");
            logViewList = this.FindByName<ListView>("logViewList");
        }

        private DataTemplate CreateLogItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 4),
                    Spacing = 3
                };

                var tapGesture = new TapGestureRecognizer();
                // The cell's context is the log item, so the command is taken from the list's
                // context; logViewList is read when each cell is created and must already be set.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ViewEntireMessageCommand", source: logViewList));
                // Passes the full message, while the label below shows at most three lines.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("LogMsg"));
                layout.GestureRecognizers.Add(tapGesture);

                var headerLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                headerLabel.SetBinding(Label.TextProperty, new Binding("LogHeader"));
                headerLabel.SetBinding(Label.TextColorProperty, new Binding("HeaderColor"));
                // Uppercased for display only; the bound LogHeader is unchanged.
                headerLabel.TextTransform = TextTransform.Uppercase;
                layout.Children.Add(headerLabel);

                var messageLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                };
                messageLabel.SetBinding(Label.TextProperty, new Binding("LogMsg"));
                messageLabel.LineBreakMode = LineBreakMode.TailTruncation;
                // Longer messages are cut at three lines with a trailing ellipsis.
                messageLabel.MaxLines = 3;
                messageLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                messageLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                layout.Children.Add(messageLabel);

                var viewEntireMessageLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    FontAttributes = FontAttributes.Bold
                };
                var translate = new TranslateExtension { Text = "ViewLogsPage_ViewEntireMessageLabelText" };
                viewEntireMessageLabel.SetBinding(Label.TextProperty,
                    ((IMarkupExtension<BindingBase>)translate).ProvideValue(null));
                layout.Children.Add(viewEntireMessageLabel);

                cell.View = layout;
                return cell;
            });
        }
    }
}
