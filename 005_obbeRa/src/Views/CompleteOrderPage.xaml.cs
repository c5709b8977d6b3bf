/*
 * Builds the order-completion page in code. A card form sits inside a scroll view, and a popup
 * layout wraps that scroll view and opens the add-contact dialog. Widgets bind by property name to
 * the binding context, and their labels come through translation bindings.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using obbeRa.Converters;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteOrderPage : ContentPage
    {
        /// <summary>
        /// Set in InitializeComponent; it holds one item per entry in CustomerContacts.
        /// </summary>
        private StackLayout contactChipGroup;
        private Image signatureImage;

        private static BindingBase Translate(string key, string stringFormat = null)
        {
            var extension = new TranslateExtension { Text = key, StringFormat = stringFormat };
            // The cast yields a typed binding, and ProvideValue receives no service provider.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        private static T AppResource<T>(string key)
        {
            // The cast throws if the resource is not of type T.
            return (T)Application.Current.Resources.FindResource(key);
        }

        /// <summary>
        /// This lets objects such as FontImageSource and PopupStyle follow theme colour keys.
        /// </summary>
        private static void SetDynamic(BindableObject target, BindableProperty property, string key)
        {
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)target).SetDynamicResource(property, key);
        }

        /// <summary>
        /// Places a 24×24 icon in the form's 24-unit first column.
        /// </summary>
        private static Image CreateRowIcon(string source, LayoutOptions horizontal, LayoutOptions vertical, int row)
        {
            var image = new Image
            {
                Source = ImageSource.FromFile(source),
                HorizontalOptions = horizontal,
                VerticalOptions = vertical,
                HeightRequest = 24d,
                WidthRequest = 24d,
                Margin = new Thickness(0, 0, 0, 4)
            };
            Grid.SetRow(image, row);
            Grid.SetColumn(image, 0);
            return image;
        }

        /// <summary>
        /// The form grid has nine rows. Rows 0–6 size to content, row 7 stretches for the
        /// signature, and row 8 holds Complete. Rows 2 and 4 stay empty.
        /// </summary>
        private void InitializeComponent()
        {
            // Page resources
            var negateConverter = new InvertedBoolConverter();
            Resources = new ResourceDictionary
            {
                { "contactTypeToColorConverter", new ContactIdToColorConverter() },
                {
                    "toggleEmailEditModeConverter",
                    new BooleanToObjectConverter
                    {
                        TrueValue = new FileImageSource { File = "ic_no_edit_36_red.png" },
                        FalseValue = new FileImageSource { File = "ic_edit_36_red.png" }
                    }
                },
                { "negateConverter", negateConverter }
            };

            SetBinding(Page.TitleProperty, Translate("CompleteOrderPage_Title"));

            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double microFontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            // Main form grid
            var formGrid = new Grid { Style = AppResource<Style>("GridFormStyle") };
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < 7; i++)
            {
                formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Customer comments
            formGrid.Children.Add(CreateRowIcon("ic_notes.png", LayoutOptions.Center, LayoutOptions.Start, 0));

            var commentsOuterGrid = new Grid
            {
                Margin = new Thickness(8),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(commentsOuterGrid, 0);
            Grid.SetColumn(commentsOuterGrid, 1);

            var commentsGrid = new Grid { RowSpacing = 4d };
            commentsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            commentsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            commentsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var commentsLabel = new Label();
            commentsLabel.SetBinding(Label.TextProperty, Translate("CompleteOrderPage_CustomerCommentsLabelText", "{0}:"));
            Grid.SetRow(commentsLabel, 0);
            var commentsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            commentsTap.SetBinding(TapGestureRecognizer.CommandProperty, "InstructionsCommand");
            commentsLabel.GestureRecognizers.Add(commentsTap);
            commentsGrid.Children.Add(commentsLabel);

            var orderNotesLabel = new Label
            {
                FontSize = smallFontSize,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            orderNotesLabel.SetBinding(Label.TextProperty, "OrderNotes");
            Grid.SetRow(orderNotesLabel, 1);
            commentsGrid.Children.Add(orderNotesLabel);

            var commentsHintLabel = new Label
            {
                Text = "Tap above to add comments",
                FontSize = microFontSize
            };
            Grid.SetRow(commentsHintLabel, 2);
            commentsGrid.Children.Add(commentsHintLabel);

            commentsOuterGrid.Children.Add(commentsGrid);
            formGrid.Children.Add(commentsOuterGrid);

            // Customer reference number
            var referenceLayout = new SfTextInputLayout { ContainerType = ContainerType.Outlined };
            Grid.SetRow(referenceLayout, 1);
            Grid.SetColumn(referenceLayout, 1);
            referenceLayout.SetBinding(SfTextInputLayout.HintProperty, Translate("CompleteOrderPage_ReferenceNumberHintText"));
            referenceLayout.SetBinding(SfTextInputLayout.HelperTextProperty, Translate("CompleteOrderPage_ReferenceNumberHelperText"));

            var appendPoButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
            appendPoButton.SetBinding(ImageButton.CommandProperty, "AppendPoCommand");
            appendPoButton.SetBinding(VisualElement.IsVisibleProperty, "CanEditPoNumber");
            var editIcon = new FontImageSource
            {
                Glyph = AppResource<string>("IconEdit"),
                FontFamily = "FA-S",
                Size = 24d
            };
            SetDynamic(editIcon, FontImageSource.ColorProperty, "AccentColor");
            appendPoButton.Source = editIcon;
            referenceLayout.TrailingView = appendPoButton;

            var referenceEntry = new Entry { MaxLength = 250 };
            referenceEntry.SetBinding(Entry.TextProperty, "CustomerReferenceNumber");
            referenceEntry.SetBinding(VisualElement.IsEnabledProperty, "MissingCustomerReferenceNumber");
            referenceLayout.InputView = referenceEntry;
            formGrid.Children.Add(referenceLayout);

            // Leave ticket / email receipts
            var leaveTicketCheckBox = new SfCheckBox
            {
                VerticalOptions = LayoutOptions.Center,
                IsThreeState = false,
                Margin = new Thickness(0, 0, 0, 8)
            };
            leaveTicketCheckBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("ShouldSendEmailReceipts", converter: negateConverter));
            leaveTicketCheckBox.SetBinding(ToggleButton.TextProperty, Translate("CompleteOrderPage_LeaveTicketLabelText"));
            Grid.SetRow(leaveTicketCheckBox, 3);
            Grid.SetColumn(leaveTicketCheckBox, 1);
            formGrid.Children.Add(leaveTicketCheckBox);

            // POD email contacts
            formGrid.Children.Add(CreateRowIcon("ic_email_24.png", LayoutOptions.Center, LayoutOptions.Start, 5));

            var contactsGrid = new Grid { HorizontalOptions = LayoutOptions.Fill };
            Grid.SetRow(contactsGrid, 5);
            Grid.SetColumn(contactsGrid, 1);
            contactsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contactsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contactsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contactsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var emailsTitleSpan = new Span { FontAttributes = FontAttributes.Bold };
            emailsTitleSpan.SetBinding(Span.TextProperty, Translate("CompleteOrderPage_PODEmailsLabelText", "{0}"));
            var emailsHintSpan = new Span { FontSize = microFontSize };
            emailsHintSpan.SetBinding(Span.TextProperty, Translate("CompleteOrderPage_PODEmailsHintLabelText", "({0})"));
            var emailsText = new FormattedString();
            emailsText.Spans.Add(emailsTitleSpan);
            emailsText.Spans.Add(emailsHintSpan);
            var emailsLabel = new Label { FormattedText = emailsText };
            Grid.SetRow(emailsLabel, 0);
            Grid.SetColumn(emailsLabel, 0);
            contactsGrid.Children.Add(emailsLabel);

            var addContactLabel = new Label
            {
                Style = AppResource<Style>("LabelButtonStyle"),
                Text = "ADD"
            };
            Grid.SetRow(addContactLabel, 0);
            Grid.SetColumn(addContactLabel, 1);
            addContactLabel.SetBinding(VisualElement.IsVisibleProperty, "CanEditEmail");
            var addContactTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            addContactTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddContactCommand");
            addContactLabel.GestureRecognizers.Add(addContactTap);
            contactsGrid.Children.Add(addContactLabel);

            var contactsScroll = new ScrollView { Orientation = ScrollOrientation.Horizontal };
            Grid.SetRow(contactsScroll, 1);
            Grid.SetColumn(contactsScroll, 0);
            Grid.SetColumnSpan(contactsScroll, 2);

            contactChipGroup = new StackLayout
            {
                StyleId = "contactChipGroup",
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 4d
            };
            contactChipGroup.SetBinding(BindableLayout.ItemsSourceProperty, "CustomerContacts");
            contactChipGroup.SetBinding(BindableLayout.EmptyViewProperty, Translate("CompleteOrderPage_ContactsListEmptyText"));
            BindableLayout.SetItemTemplate(contactChipGroup, new DataTemplate(LoadDataTemplate));
            contactsScroll.Content = contactChipGroup;
            contactsGrid.Children.Add(contactsScroll);
            formGrid.Children.Add(contactsGrid);

            // Signed by
            var customerNotAvailableIcon = CreateRowIcon("ic_edit_gray_24px.png", LayoutOptions.Center, LayoutOptions.Center, 6);
            var customerNotAvailableTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            customerNotAvailableTap.SetBinding(TapGestureRecognizer.CommandProperty, "CustomerNotAvailableCommand");
            customerNotAvailableIcon.GestureRecognizers.Add(customerNotAvailableTap);
            formGrid.Children.Add(customerNotAvailableIcon);

            var signedByLayout = new SfTextInputLayout
            {
                ContainerType = ContainerType.Outlined,
                Hint = "Signed By",
                ShowCharCount = true,
                CharMaxLength = 50
            };
            signedByLayout.SetBinding(SfTextInputLayout.HelperTextProperty, "SignedByHelperText.Localized");
            signedByLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "SignedByError");
            signedByLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, Translate("CompleteOrderPage_SignedByErrorText"));
            Grid.SetRow(signedByLayout, 6);
            Grid.SetColumn(signedByLayout, 1);
            var signedByEntry = new Entry
            {
                MaxLength = 50,
                Keyboard = Keyboard.Text
            };
            signedByEntry.SetBinding(Entry.TextProperty, "SignedBy");
            signedByLayout.InputView = signedByEntry;
            formGrid.Children.Add(signedByLayout);

            // Signature
            var signatureBorder = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(signatureBorder, 1);
            Grid.SetRow(signatureBorder, 7);
            signatureBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultTextColor");

            var signatureArea = new ContentView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(1),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var signatureTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            signatureTap.SetBinding(TapGestureRecognizer.CommandProperty, "SignatureCommand");
            signatureArea.GestureRecognizers.Add(signatureTap);

            var signatureGrid = new Grid();
            signatureGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            signatureGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            signatureGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            signatureImage = new Image
            {
                StyleId = "signatureImage",
                Aspect = Aspect.AspectFit
            };
            signatureImage.SetBinding(Image.SourceProperty, "SignatureImage");
            Grid.SetRow(signatureImage, 0);
            signatureGrid.Children.Add(signatureImage);

            var tapToSignLabel = new Label
            {
                FontSize = microFontSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            tapToSignLabel.SetBinding(Label.TextProperty, Translate("CompleteOrderPage_TapToSignLabelText"));
            Grid.SetRow(tapToSignLabel, 1);
            signatureGrid.Children.Add(tapToSignLabel);

            var signatureRequiredLabel = new Label
            {
                FontSize = microFontSize,
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            signatureRequiredLabel.SetBinding(Label.TextProperty, Translate("CompleteOrderPage_CustomerSignatureRequiredLabelText"));
            signatureRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, "SignatureError");
            Grid.SetRow(signatureRequiredLabel, 2);
            signatureGrid.Children.Add(signatureRequiredLabel);

            signatureArea.Content = signatureGrid;
            signatureBorder.Content = signatureArea;
            formGrid.Children.Add(signatureBorder);

            // Complete
            var completeButton = new Button
            {
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                MinimumWidthRequest = 100d
            };
            completeButton.SetBinding(Button.TextProperty, Translate("Global_Complete"));
            completeButton.SetBinding(Button.CommandProperty, "CompleteCommand");
            Grid.SetRow(completeButton, 8);
            Grid.SetColumn(completeButton, 1);
            formGrid.Children.Add(completeButton);

            var card = new Frame
            {
                Style = AppResource<Style>("CardViewStyle"),
                Margin = new Thickness(8),
                Content = formGrid
            };

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 8),
                Content = card
            };

            // Add contact popup
            var popupStyle = new PopupStyle();
            SetDynamic(popupStyle, PopupStyle.AcceptButtonTextColorProperty, "SecondaryTextColor");
            SetDynamic(popupStyle, PopupStyle.AcceptButtonBackgroundColorProperty, "AccentColor");
            SetDynamic(popupStyle, PopupStyle.DeclineButtonTextColorProperty, "AccentColor");

            var popupView = new PopupView
            {
                AppearanceMode = AppearanceMode.TwoButton,
                ShowCloseButton = false,
                HeightRequest = 600d,
                PopupStyle = popupStyle,
                ContentTemplate = CreateContactPopupTemplate()
            };
            popupView.SetBinding(PopupView.HeaderTitleProperty, Translate("CompleteOrderPage_ContactPopup_Title"));
            popupView.SetBinding(PopupView.AcceptButtonTextProperty, Translate("Global_Ok"));
            popupView.SetBinding(PopupView.DeclineButtonTextProperty, Translate("Global_Cancel"));
            popupView.SetBinding(PopupView.AcceptCommandProperty, "SaveContactCommand");
            popupView.SetBinding(PopupView.DeclineCommandProperty, "CancelAddContactCommand");

            var popupLayout = new SfPopupLayout
            {
                Content = scrollView,
                PopupView = popupView
            };
            popupLayout.SetBinding(SfPopupLayout.IsOpenProperty, "ShowAddContactDialog");

            Content = popupLayout;
        }
    }
}
