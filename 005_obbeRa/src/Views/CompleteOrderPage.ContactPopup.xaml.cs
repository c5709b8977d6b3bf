/*
 * Builds, in code, the popup form for entering a new contact on the order completion page. It
 * creates six text entries bound to paths under NewContact, and wraps each one in a Syncfusion
 * text input layout with translated hint and helper text. Below them come a translated label and
 * three rows of check boxes, one row per notification kind, each with one box for email, text and
 * WhatsApp. CreateContactPopupTemplate wraps the builder in a DataTemplate, and every binding path
 * is relative, so values resolve against the binding context of the created content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Extensions;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;

using obbeRa.Components;
using obbeRa.Extensions;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using obbeRa.ViewModels;

namespace obbeRa.Views
{
    public partial class CompleteOrderPage : ContentPage
    {
        private DataTemplate CreateContactPopupTemplate()
        {
            // The DataTemplate calls the factory each time it is instantiated, so every popup gets
            // its own new set of views rather than shared ones.
            return new DataTemplate(CreateContactPopupContent);
        }

        private View CreateContactPopupContent()
        {
            var firstName = CreateContactEntry("NewContact.FirstName", ReturnType.Next);
            var lastName = CreateContactEntry("NewContact.LastName", ReturnType.Next);
            var email = CreateContactEntry("NewContact.Email", ReturnType.Next, 128, Keyboard.Email);
            var workPhone = CreateContactEntry("NewContact.WorkPhone", ReturnType.Next, 12, Keyboard.Telephone);
            var mobilePhone = CreateContactEntry("NewContact.MobilePhone", ReturnType.Default, 12, Keyboard.Telephone);
            var whatsApp = CreateContactEntry("NewContact.WhatsAppNumber", ReturnType.Default, 20, Keyboard.Telephone);

            // These settings give SetFocusOnEntryCompletedBehavior its next-focus target, chaining
            // first name, last name, email, work phone, mobile phone and WhatsApp; whatsApp is
            // last and gets no target.
            firstName.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, lastName);
            lastName.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, email);
            email.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, workPhone);
            workPhone.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, mobilePhone);
            mobilePhone.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, whatsApp);

            // Only the first and last name pass the "{0} (required)" format, and it applies to the
            // hint alone, because CreateContactInputLayout translates the helper text without a
            // format.
            var firstNameLayout = CreateContactInputLayout("Global_FirstName", firstName, "{0} (required)");
            firstNameLayout.ContainerType = ContainerType.Outlined;
            firstNameLayout.VerticalOptions = LayoutOptions.Center;
            firstNameLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            // No ContainerType is set here, so this layout keeps the SfTextInputLayout default
            // while the other five are outlined.
            var lastNameLayout = CreateContactInputLayout("Global_LastName", lastName, "{0} (required)");
            lastNameLayout.VerticalOptions = LayoutOptions.Center;
            lastNameLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            // The counter limit of 128 is the same as the MaxLength given to the email entry, so
            // the shown count matches what the entry accepts.
            var emailLayout = CreateContactInputLayout("CompleteOrderPage_ContactPopup_EmailAddress", email, charMaxLength: 128);
            emailLayout.ContainerType = ContainerType.Outlined;

            var workPhoneLayout = CreateContactInputLayout("Global_WorkPhone", workPhone, charMaxLength: 12);
            workPhoneLayout.ContainerType = ContainerType.Outlined;

            var mobilePhoneLayout = CreateContactInputLayout("Global_MobilePhone", mobilePhone, charMaxLength: 12);
            mobilePhoneLayout.ContainerType = ContainerType.Outlined;

            var whatsAppLayout = CreateContactInputLayout("Global_WhatsAppNumber", whatsApp, charMaxLength: 20);
            whatsAppLayout.ContainerType = ContainerType.Outlined;

            var preferenceLabel = new Label { Margin = new Thickness(8, 4) };
            // The "{0}:" format puts a colon after the translated label text.
            preferenceLabel.SetBinding(Label.TextProperty, Translate("CompleteOrderPage_ContactPopup_NotificationPreferenceLabelText", "{0}:"));

            var content = new StackLayout
            {
                Margin = new Thickness(8),
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    firstNameLayout,
                    lastNameLayout,
                    emailLayout,
                    workPhoneLayout,
                    mobilePhoneLayout,
                    whatsAppLayout,
                    preferenceLabel,
                    CreateNotificationGrid("CompleteOrderPage_ContactPopup_PODLabelText", "NewContact.EmailPOD", "NewContact.TextPOD", "NewContact.WhatsAppPOD"),
                    CreateNotificationGrid("CompleteOrderPage_ContactPopup_ASNLabelText", "NewContact.EmailASN", "NewContact.TextASN", "NewContact.WhatsAppASN"),
                    CreateNotificationGrid("CompleteOrderPage_ContactPopup_OTWLabelText", "NewContact.EmailOTW", "NewContact.TextOTW", "NewContact.WhatsAppOTW")
                }
            };

            // The ScrollView lets the form scroll when its fields and grids are taller than the
            // space the popup gives it.
            return new ScrollView { Content = content };
        }

        /// <summary>
        /// A maxLength of zero or less, or a null keyboard, leaves that Entry property at its
        /// default; the name fields pass neither, so they have no length cap and use the default
        /// keyboard.
        /// </summary>
        private static Entry CreateContactEntry(string path, ReturnType returnType, int maxLength = 0, Keyboard keyboard = null)
        {
            var entry = new Entry { ReturnType = returnType };
            entry.SetBinding(Entry.TextProperty, path);
            if (maxLength > 0)
            {
                entry.MaxLength = maxLength;
            }
            if (keyboard != null)
            {
                entry.Keyboard = keyboard;
            }
            return entry;
        }

        private static SfTextInputLayout CreateContactInputLayout(string textKey, Entry entry, string hintFormat = null, int charMaxLength = 0)
        {
            var layout = new SfTextInputLayout { Margin = new Thickness(8, 4) };
            // The hint and the helper text use the same key, but only the hint takes hintFormat.
            layout.SetBinding(SfTextInputLayout.HintProperty, Translate(textKey, hintFormat));
            layout.SetBinding(SfTextInputLayout.HelperTextProperty, Translate(textKey));
            // When charMaxLength is greater than zero, the layout shows a character counter with
            // that limit; when it is zero, no counter is shown.
            if (charMaxLength > 0)
            {
                layout.CharMaxLength = charMaxLength;
                layout.ShowCharCount = true;
            }
            layout.InputView = entry;
            return layout;
        }

        /// <summary>
        /// The grid has two auto-height rows and three equal star columns; row 0 holds the title
        /// and row 1 holds the email, text and WhatsApp switches, in that order.
        /// </summary>
        private View CreateNotificationGrid(string titleKey, string emailPath, string textPath, string whatsAppPath)
        {
            var grid = new Grid { Padding = new Thickness(0) };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var title = new Label();
            title.SetBinding(Label.TextProperty, Translate(titleKey));
            // Left 0 and right 3 (exclusive) make the title span all three columns of row 0.
            grid.Children.Add(title, 0, 3, 0, 1);

            grid.Children.Add(CreateNotificationSwitch("FA-S", "IconEmail", emailPath), 0, 1);
            grid.Children.Add(CreateNotificationSwitch("FA-S", "IconSms", textPath), 1, 1);
            grid.Children.Add(CreateNotificationSwitch("FA-B", "IconWhatsApp", whatsAppPath), 2, 1);
            return grid;
        }

        private View CreateNotificationSwitch(string fontFamily, string iconKey, string path)
        {
            var icon = new Label { FontFamily = fontFamily };
            // Both resources are cast directly, so a key that maps to the wrong type throws
            // InvalidCastException here.
            icon.Text = (string)FindStaticResource(iconKey);
            icon.Style = (Style)FindStaticResource("switchLabel");

            var checkBox = new SfCheckBox { VerticalOptions = LayoutOptions.Center };
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, path);
            // Turning off three-state mode limits the box to checked and unchecked.
            checkBox.SetValue(ToggleButton.IsThreeStateProperty, false);

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { icon, checkBox }
            };
        }

        /// <summary>
        /// The page's own dictionary is checked first, so a page-level key wins over an
        /// application-level key of the same name; otherwise the lookup falls to FindResource on
        /// the application resources.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources.FindResource(key);
        }
    }
}
