// Stand-in for Syncfusion's SfPopupLayout, PopupView and PopupStyle: a popup that opens over the content, builds its header, body and footer from templates, runs its accept/decline commands and closes.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AppearanceMode
    {
        OneButton,
        TwoButton
    }

    public class PopupStyle : Element
    {
        public static readonly BindableProperty HeaderTextColorProperty = BindableProperty.Create("HeaderTextColor", typeof(Color), typeof(PopupStyle), Color.Default);
        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create("HeaderBackgroundColor", typeof(Color), typeof(PopupStyle), Color.Default);
        public static readonly BindableProperty AcceptButtonTextColorProperty = BindableProperty.Create("AcceptButtonTextColor", typeof(Color), typeof(PopupStyle), Color.Default);
        public static readonly BindableProperty AcceptButtonBackgroundColorProperty = BindableProperty.Create("AcceptButtonBackgroundColor", typeof(Color), typeof(PopupStyle), Color.Default);
        public static readonly BindableProperty DeclineButtonTextColorProperty = BindableProperty.Create("DeclineButtonTextColor", typeof(Color), typeof(PopupStyle), Color.Default);

        public Color HeaderTextColor { get => (Color)GetValue(HeaderTextColorProperty); set => SetValue(HeaderTextColorProperty, value); }
        public Color HeaderBackgroundColor { get => (Color)GetValue(HeaderBackgroundColorProperty); set => SetValue(HeaderBackgroundColorProperty, value); }
        public Color AcceptButtonTextColor { get => (Color)GetValue(AcceptButtonTextColorProperty); set => SetValue(AcceptButtonTextColorProperty, value); }
        public Color AcceptButtonBackgroundColor { get => (Color)GetValue(AcceptButtonBackgroundColorProperty); set => SetValue(AcceptButtonBackgroundColorProperty, value); }
        public Color DeclineButtonTextColor { get => (Color)GetValue(DeclineButtonTextColorProperty); set => SetValue(DeclineButtonTextColorProperty, value); }
    }

    public class PopupView : ContentView
    {
        public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create("HeaderTitle", typeof(string), typeof(PopupView), null);
        public static readonly BindableProperty AcceptButtonTextProperty = BindableProperty.Create("AcceptButtonText", typeof(string), typeof(PopupView), "ACCEPT");
        public static readonly BindableProperty DeclineButtonTextProperty = BindableProperty.Create("DeclineButtonText", typeof(string), typeof(PopupView), "DECLINE");
        public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create("AcceptCommand", typeof(ICommand), typeof(PopupView), null);
        public static readonly BindableProperty DeclineCommandProperty = BindableProperty.Create("DeclineCommand", typeof(ICommand), typeof(PopupView), null);

        public string HeaderTitle { get => (string)GetValue(HeaderTitleProperty); set => SetValue(HeaderTitleProperty, value); }
        public string AcceptButtonText { get => (string)GetValue(AcceptButtonTextProperty); set => SetValue(AcceptButtonTextProperty, value); }
        public string DeclineButtonText { get => (string)GetValue(DeclineButtonTextProperty); set => SetValue(DeclineButtonTextProperty, value); }
        public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
        public ICommand DeclineCommand { get => (ICommand)GetValue(DeclineCommandProperty); set => SetValue(DeclineCommandProperty, value); }
        public AppearanceMode AppearanceMode { get; set; }
        public bool ShowCloseButton { get; set; } = true;
        public int HeaderHeight { get; set; } = 50;
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate ContentTemplate { get; set; }
        public DataTemplate FooterTemplate { get; set; }

        private PopupStyle popupStyle;
        public PopupStyle PopupStyle
        {
            get => popupStyle;
            set
            {
                popupStyle = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        internal void Build(SfPopupLayout layout)
        {
            var style = PopupStyle ?? new PopupStyle();
            var header = HeaderTemplate?.CreateContent() as View;
            if (header == null)
            {
                var title = new Label { TextColor = style.HeaderTextColor, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
                title.SetBinding(Label.TextProperty, new Binding(nameof(HeaderTitle), source: this));
                var close = new Button { Text = "X", IsVisible = ShowCloseButton, Command = new Command(layout.Dismiss) };
                header = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = style.HeaderBackgroundColor, Children = { title, close } };
            }
            header.HeightRequest = HeaderHeight;
            var footer = FooterTemplate?.CreateContent() as View;
            if (footer == null)
            {
                var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
                if (AppearanceMode == AppearanceMode.TwoButton)
                {
                    buttons.Children.Add(CreateButton(layout, DeclineButtonTextProperty, DeclineCommandProperty, style.DeclineButtonTextColor, Color.Transparent));
                }
                buttons.Children.Add(CreateButton(layout, AcceptButtonTextProperty, AcceptCommandProperty, style.AcceptButtonTextColor, style.AcceptButtonBackgroundColor));
                footer = buttons;
            }
            var body = ContentTemplate?.CreateContent() as View ?? new ContentView();
            body.VerticalOptions = LayoutOptions.FillAndExpand;
            Content = new StackLayout { Spacing = 0, Children = { header, body, footer } };
        }

        private Button CreateButton(SfPopupLayout layout, BindableProperty textProperty, BindableProperty commandProperty, Color textColor, Color backgroundColor)
        {
            var button = new Button { TextColor = textColor, BackgroundColor = backgroundColor };
            button.SetBinding(Button.TextProperty, new Binding(textProperty.PropertyName, source: this));
            button.Clicked += (s, e) =>
            {
                var command = (ICommand)GetValue(commandProperty);
                if (command == null || command.CanExecute(null))
                {
                    command?.Execute(null);
                    layout.Dismiss();
                }
            };
            return button;
        }
    }

    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create("IsOpen", typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnIsOpenChanged((bool)n));
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create("PopupView", typeof(PopupView), typeof(SfPopupLayout), null, propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnPopupViewChanged((PopupView)o, (PopupView)n));

        public SfPopupLayout()
        {
            PopupView = new PopupView();
        }

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }

        public void Show()
        {
            IsOpen = true;
        }

        public void Dismiss()
        {
            IsOpen = false;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (PopupView != null)
            {
                SetInheritedBindingContext(PopupView, BindingContext);
            }
        }

        private void OnPopupViewChanged(PopupView oldView, PopupView newView)
        {
            if (oldView != null)
            {
                oldView.Parent = null;
            }
            if (newView != null)
            {
                // The popup is only given a parent here and is never placed in Content, so opening
                // it draws nothing over the page and no tap outside closes it, unlike Syncfusion's
                // SfPopupLayout, which shows the popup above its content.
                newView.Parent = this;
                newView.IsVisible = IsOpen;
                SetInheritedBindingContext(newView, BindingContext);
            }
        }

        private void OnIsOpenChanged(bool isOpen)
        {
            if (PopupView == null)
            {
                return;
            }
            if (isOpen)
            {
                PopupView.Build(this);
            }
            PopupView.IsVisible = isOpen;
        }
    }
}
