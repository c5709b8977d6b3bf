/*
 * Builds the view for one contact chip on the order-completion page: a rounded frame holding a
 * name label and a remove button, each bound to the chip's own item. The constructor resolves the
 * page's view model from the app's Unity container. Chip commands reach that view model through
 * contactChipGroup's BindingContext and pass the chip item as their parameter.
 */
using obbeRa.ViewModels;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views;

[XamlFilePath("Views/Orders/CompleteOrderPage.xaml")]
public partial class CompleteOrderPage : ContentPage
{
    public CompleteOrderPage()
    {
        InitializeComponent();

        // The view model is resolved from the container rather than constructed here, so the
        // container's registrations supply its dependencies.
        BindingContext = App.IocContainer.Resolve<CompleteOrderPageViewModel>();
    }

    /// <summary>
    /// Each call returns a new view tree, so every chip gets its own controls. All bindings except
    /// the two commands resolve against the chip's inherited BindingContext.
    /// </summary>
    private object LoadDataTemplate()
    {
        var frame = new Frame
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = 4,
            VerticalOptions = LayoutOptions.Start,

            CornerRadius = 15,
            HasShadow = false
        };
        frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

        var grid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,

            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto }
            },

            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(30) }
            }
        };

        var nameLabel = new Label
        {
            LineBreakMode = LineBreakMode.MiddleTruncation,
            TextColor = Color.AntiqueWhite,
            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetRow(nameLabel, 0);
        Grid.SetColumn(nameLabel, 0);
        nameLabel.SetBinding(Label.TextProperty, "ContactName");

        var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        // The command lives on the page's view model, not on the chip item, so the source is
        // contactChipGroup and the path goes through its BindingContext. The "." parameter passes
        // the chip item itself.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ShowContactInfoCommand", source: contactChipGroup));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        nameLabel.GestureRecognizers.Add(tapGesture);

        grid.Children.Add(nameLabel);

        var removeButton = new ImageButton
        {
            BackgroundColor = Color.Transparent,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(removeButton, 0);
        Grid.SetColumn(removeButton, 1);
        // The remove button is shown only for items whose CreatedOnMobile is true.
        removeButton.SetBinding(VisualElement.IsVisibleProperty, "CreatedOnMobile");
        removeButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.RemoveContactInfoCommand", source: contactChipGroup));
        removeButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

        // Looks for the glyph in the page's own resources first and falls back to the
        // application's resources.
        if (!Resources.TryGetValue("IconCancelCircle", out var glyph))
            glyph = Application.Current.Resources.FindResource("IconCancelCircle");

        var icon = new FontImageSource
        {
            FontFamily = "FA-S",
            Glyph = (string)glyph,
            Size = 24
        };
        // A dynamic resource keeps the icon color in step if SecondaryTextColor is replaced at
        // runtime.
        icon.SetDynamicResource(FontImageSource.ColorProperty, "SecondaryTextColor");
        removeButton.Source = icon;

        grid.Children.Add(removeButton);

        frame.Content = grid;
        return frame;
    }
}
