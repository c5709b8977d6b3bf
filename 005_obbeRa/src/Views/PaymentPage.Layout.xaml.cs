/*
 * Builds the payment page in code: an order list and totals grid fill an AbsoluteLayout, followed
 * by hidden payment and unit-price overlay dialogs that are added later so they cover it when
 * shown.
 */
using System;
using System.Linq;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    public partial class PaymentPage : ContentPage
    {
        private ListView itemsListView;
        private Label totalValueLabel;
        private Label amountPaidLabel;
        private Label balanceLabel;
        private Label paymentIdLabel;
        private Frame paymentDialog;
        private SfNumericTextBox payAmountEntry;
        private Entry paymentIdEntry;
        private Frame unitPriceDialog;
        private SfNumericTextBox unitPriceAmountEntry;

        /// <summary>
        /// Resources is replaced before any lookup, so FindResource finds "labelText" on the page
        /// and falls back to application resources for other keys.
        /// </summary>
        private void InitializeComponent()
        {
            BindingBase Translate(string text, string stringFormat = null) =>
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text, StringFormat = stringFormat }).ProvideValue(null);

            object FindResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources.FindResource(key);

            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double mediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            Color overlayColor = Color.FromRgba(128, 128, 128, 192);

            var labelTextStyle = new Style(typeof(Label));
            labelTextStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = smallSize });
            Resources = new ResourceDictionary { { "labelText", labelTextStyle } };

            Padding = new Thickness(5);
            SetBinding(TitleProperty, Translate("PaymentPage_Payment"));

            var saveItem = new ToolbarItem();
            saveItem.SetBinding(MenuItem.TextProperty, Translate("Global_Save"));
            saveItem.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand"));
            saveItem.Order = ToolbarItemOrder.Primary;
            saveItem.Priority = 0;
            saveItem.IconImageSource = new FontImageSource
            {
                Glyph = (string)FindResource("IconCheck"),
                FontFamily = "FA-R",
                Size = 24
            };
            ToolbarItems.Add(saveItem);

            var rootLayout = new AbsoluteLayout();

            // Order details
            var mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 20, 10, 10)
            };
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);

            var headerLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = mediumSize
            };
            headerLabel.SetBinding(Label.TextProperty, Translate("PaymentPage_OrderDetailsListLabelText"));
            mainLayout.Children.Add(headerLabel);

            mainLayout.Children.Add(new ContentView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray
            });

            itemsListView = new ListView
            {
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None
            };
            itemsListView.ItemSelected += OrderItem_Selected;
            itemsListView.SetBinding(ListView.ItemsSourceProperty, new Binding("PaymentDetails"));
            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new PaymentDetailTemplate();
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            itemsListView.ItemTemplate = itemTemplate;
            mainLayout.Children.Add(itemsListView);

            mainLayout.Children.Add(new ContentView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray
            });

            var totalsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });

            var totalLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End
            };
            totalLabel.SetBinding(Label.TextProperty, Translate("Global_Total", "{0}:"));
            totalLabel.Style = (Style)FindResource("labelText");
            Grid.SetColumnSpan(totalLabel, 2);
            totalsGrid.Children.Add(totalLabel, 0, 0);

            totalValueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End
            };
            totalValueLabel.SetBinding(Label.TextProperty, new Binding("OrderTotal", stringFormat: "{0:C}"));
            totalValueLabel.Style = (Style)FindResource("labelText");
            totalsGrid.Children.Add(totalValueLabel, 2, 0);

            var amountPaidCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End
            };
            amountPaidCaption.SetBinding(Label.TextProperty, Translate("PaymentPage_AmountPaid", "{0}:"));
            amountPaidCaption.Style = (Style)FindResource("labelText");
            totalsGrid.Children.Add(amountPaidCaption, 0, 1);

            var enterPaymentLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center
            };
            enterPaymentLabel.SetBinding(Label.TextProperty, Translate("PaymentPage_EnterPaymentHelperText"));
            enterPaymentLabel.TextTransform = TextTransform.Uppercase;
            enterPaymentLabel.TextColor = Color.FromRgb(177, 59, 24);
            enterPaymentLabel.FontSize = smallSize;
            var enterPaymentTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            enterPaymentTap.Tapped += EnterPay_Clicked;
            enterPaymentLabel.GestureRecognizers.Add(enterPaymentTap);
            totalsGrid.Children.Add(enterPaymentLabel, 1, 1);

            amountPaidLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End
            };
            amountPaidLabel.SetBinding(Label.TextProperty, new Binding("AmountPaid", stringFormat: "{0:C}"));
            amountPaidLabel.FontSize = smallSize;
            totalsGrid.Children.Add(amountPaidLabel, 2, 1);

            var balanceCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End
            };
            balanceCaption.SetBinding(Label.TextProperty, Translate("PaymentPage_Balance", "{0}:"));
            balanceCaption.Style = (Style)FindResource("labelText");
            Grid.SetColumnSpan(balanceCaption, 2);
            totalsGrid.Children.Add(balanceCaption, 0, 2);

            balanceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End
            };
            balanceLabel.SetBinding(Label.TextProperty, new Binding("Balance", stringFormat: "{0:C}"));
            balanceLabel.Style = (Style)FindResource("labelText");
            totalsGrid.Children.Add(balanceLabel, 2, 2);

            var paymentIdCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.End
            };
            paymentIdCaption.SetBinding(Label.TextProperty, Translate("PaymentPage_PaymentId", "{0}:"));
            paymentIdCaption.Style = (Style)FindResource("labelText");
            Grid.SetColumnSpan(paymentIdCaption, 2);
            totalsGrid.Children.Add(paymentIdCaption, 0, 3);

            paymentIdLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End
            };
            paymentIdLabel.SetBinding(Label.TextProperty, new Binding("PaymentId"));
            paymentIdLabel.Style = (Style)FindResource("labelText");
            totalsGrid.Children.Add(paymentIdLabel, 2, 3);

            mainLayout.Children.Add(totalsGrid);
            rootLayout.Children.Add(mainLayout);

            // Payment dialog
            paymentDialog = new Frame
            {
                IsVisible = false,
                BackgroundColor = overlayColor,
                Padding = new Thickness(10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(paymentDialog, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(paymentDialog, AbsoluteLayoutFlags.All);

            var paymentFrame = new Frame
            {
                HasShadow = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = new Thickness(0),
                WidthRequest = 300
            };

            var paymentLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var paymentHeader = new ContentView { HorizontalOptions = LayoutOptions.FillAndExpand };
            paymentHeader.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            paymentHeader.Padding = new Thickness(5);

            var paymentHeaderLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var paymentTitleLabel = new Label();
            paymentTitleLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            paymentTitleLabel.FontSize = mediumSize;
            paymentTitleLabel.TextColor = Color.White;
            paymentTitleLabel.HorizontalOptions = LayoutOptions.Start;
            paymentTitleLabel.SetBinding(Label.TextProperty, Translate("PaymentPage_Payment"));
            paymentHeaderLayout.Children.Add(paymentTitleLabel);

            var amountDueLabel = new Label
            {
                FontSize = mediumSize,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
            var amountDueSpan = new Span();
            amountDueSpan.SetBinding(Span.TextProperty, Translate("PaymentPage_PaymentDialog_AmountDue", "{0}:"));
            var amountDueValueSpan = new Span();
            amountDueValueSpan.SetBinding(Span.TextProperty, new Binding("OrderTotal", stringFormat: "{0:C}"));
            var amountDueText = new FormattedString();
            amountDueText.Spans.Add(amountDueSpan);
            amountDueText.Spans.Add(amountDueValueSpan);
            amountDueLabel.FormattedText = amountDueText;
            paymentHeaderLayout.Children.Add(amountDueLabel);

            paymentHeader.Content = paymentHeaderLayout;
            paymentLayout.Children.Add(paymentHeader);

            var payAmountLayout = new SfTextInputLayout { ContainerType = ContainerType.Outlined };
            payAmountLayout.SetBinding(SfTextInputLayout.HintProperty, Translate("PaymentPage_PaymentDialog_PaymentAmountHintText"));
            payAmountLayout.SetBinding(SfTextInputLayout.HelperTextProperty, Translate("PaymentPage_PaymentDialog_PaymentAmountHelperText", "{0} *"));
            payAmountLayout.WidthRequest = 250;
            payAmountLayout.HorizontalOptions = LayoutOptions.Center;
            payAmountEntry = new SfNumericTextBox
            {
                FormatString = "C",
                AllowNull = true,
                SelectAllOnFocus = true
            };
            payAmountEntry.SetValue(SfNumericTextBox.MaximumProperty, "1000000");
            payAmountLayout.InputView = payAmountEntry;
            paymentLayout.Children.Add(payAmountLayout);

            var paymentIdLayout = new SfTextInputLayout { ContainerType = ContainerType.Outlined };
            paymentIdLayout.SetBinding(SfTextInputLayout.HintProperty, Translate("PaymentPage_PaymentId"));
            paymentIdLayout.SetBinding(SfTextInputLayout.HelperTextProperty, Translate("PaymentPage_PaymentDialog_PaymentIdHelperText", "{0} *"));
            paymentIdLayout.WidthRequest = 250;
            paymentIdLayout.HorizontalOptions = LayoutOptions.Center;
            paymentIdEntry = new Entry();
            paymentIdLayout.InputView = paymentIdEntry;
            paymentLayout.Children.Add(paymentIdLayout);

            var paymentButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Spacing = 4,
                Padding = new Thickness(5)
            };

            var cancelPaymentButton = new Button();
            cancelPaymentButton.SetBinding(Button.TextProperty, Translate("Global_Cancel"));
            cancelPaymentButton.TextTransform = TextTransform.Uppercase;
            cancelPaymentButton.HorizontalOptions = LayoutOptions.End;
            cancelPaymentButton.Clicked += CancelPayment_Clicked;
            cancelPaymentButton.Style = (Style)FindResource("smallSecondaryButtonStyle");
            paymentButtons.Children.Add(cancelPaymentButton);

            var okPaymentButton = new Button();
            okPaymentButton.SetBinding(Button.TextProperty, Translate("Global_Ok"));
            okPaymentButton.TextTransform = TextTransform.Uppercase;
            okPaymentButton.HorizontalOptions = LayoutOptions.End;
            okPaymentButton.Clicked += OkPayment_Clicked;
            okPaymentButton.Style = (Style)FindResource("smallPrimaryButtonStyle");
            paymentButtons.Children.Add(okPaymentButton);

            paymentLayout.Children.Add(paymentButtons);
            paymentFrame.Content = paymentLayout;
            paymentDialog.Content = paymentFrame;
            rootLayout.Children.Add(paymentDialog);

            // Unit price dialog
            unitPriceDialog = new Frame
            {
                IsVisible = false,
                BackgroundColor = overlayColor,
                Padding = new Thickness(10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(unitPriceDialog, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(unitPriceDialog, AbsoluteLayoutFlags.All);

            var unitPriceFrame = new Frame
            {
                HasShadow = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 20, 0, 0),
                Padding = new Thickness(0),
                WidthRequest = 300
            };

            var unitPriceLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var unitPriceHeader = new ContentView { HorizontalOptions = LayoutOptions.Fill };
            unitPriceHeader.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            unitPriceHeader.Padding = new Thickness(5);

            var unitPriceTitleLabel = new Label();
            unitPriceTitleLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            unitPriceTitleLabel.FontSize = mediumSize;
            unitPriceTitleLabel.TextColor = Color.White;
            unitPriceTitleLabel.HorizontalOptions = LayoutOptions.Fill;
            unitPriceTitleLabel.SetBinding(Label.TextProperty, Translate("PaymentPage_UnitPriceDialog_UnitPriceLabelText"));
            unitPriceHeader.Content = unitPriceTitleLabel;
            unitPriceLayout.Children.Add(unitPriceHeader);

            var unitPriceInputLayout = new SfTextInputLayout { ContainerType = ContainerType.Outlined };
            unitPriceInputLayout.SetBinding(SfTextInputLayout.HintProperty, Translate("Global_UnitPrice"));
            unitPriceInputLayout.SetBinding(SfTextInputLayout.HelperTextProperty, Translate("PaymentPage_UnitPriceDialog_UnitPriceHelperText", "{0} *"));
            unitPriceInputLayout.WidthRequest = 250;
            unitPriceInputLayout.HorizontalOptions = LayoutOptions.Center;
            unitPriceAmountEntry = new SfNumericTextBox
            {
                FormatString = "C",
                AllowNull = true,
                SelectAllOnFocus = true
            };
            unitPriceAmountEntry.SetValue(SfNumericTextBox.MaximumProperty, "1000000");
            unitPriceInputLayout.InputView = unitPriceAmountEntry;
            unitPriceLayout.Children.Add(unitPriceInputLayout);

            var unitPriceButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Spacing = 4,
                Padding = new Thickness(5)
            };

            var cancelUnitPriceButton = new Button();
            cancelUnitPriceButton.SetBinding(Button.TextProperty, Translate("Global_Cancel"));
            cancelUnitPriceButton.TextTransform = TextTransform.Uppercase;
            cancelUnitPriceButton.HorizontalOptions = LayoutOptions.End;
            cancelUnitPriceButton.Clicked += CancelUnitPrice_Clicked;
            cancelUnitPriceButton.Style = (Style)FindResource("smallSecondaryButtonStyle");
            unitPriceButtons.Children.Add(cancelUnitPriceButton);

            var okUnitPriceButton = new Button();
            okUnitPriceButton.SetBinding(Button.TextProperty, Translate("Global_Ok"));
            okUnitPriceButton.TextTransform = TextTransform.Uppercase;
            okUnitPriceButton.HorizontalOptions = LayoutOptions.End;
            okUnitPriceButton.Clicked += OkUnitPrice_Clicked;
            okUnitPriceButton.Style = (Style)FindResource("smallPrimaryButtonStyle");
            unitPriceButtons.Children.Add(okUnitPriceButton);

            unitPriceLayout.Children.Add(unitPriceButtons);
            unitPriceFrame.Content = unitPriceLayout;
            unitPriceDialog.Content = unitPriceFrame;
            rootLayout.Children.Add(unitPriceDialog);

            Content = rootLayout;
        }
    }
}
