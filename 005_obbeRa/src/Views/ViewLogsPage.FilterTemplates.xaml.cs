/*
 * Builds the log page's filter panel in code as two data templates: one with the filter inputs and
 * one with a confirm button. The inputs are a level picker and a row with start date, start time
 * and duration fields, each bound by property name to whatever binding context the template is
 * given. The button runs that context's ApplyFilterCommand. Hints and titles are bound through
 * Translated, and the button's style is looked up first in the page's resources and then in the
 * application's.
 */
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewLogsPage : ContentPage
    {
        /// <summary>
        /// Each use of the template builds a fresh white stack holding only the OK button, aligned
        /// to the right edge with an 8-unit gap.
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
                // The button text comes from the Global_Ok key, passing whatever the translate
                // extension provides as the binding.
                okButton.SetBinding(Button.TextProperty, new TranslateExtension { Text = "Global_Ok" }.ProvideValue(null));
                okButton.SetBinding(Button.CommandProperty, "ApplyFilterCommand");
                // If the style key is found nowhere, FindStyle returns null and the button keeps
                // its default look.
                okButton.Style = FindStyle("smallPrimaryButtonStyle");

                layout.Children.Add(okButton);
                return layout;
            });
        }

        /// <summary>
        /// Builds the log filter's content: the level picker, then the start date, start time and
        /// duration in minutes of the window, each bound to the page's view model.
        /// </summary>
        private DataTemplate CreateFilterContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var levelPicker = new Picker();
                levelPicker.SetBinding(Picker.TitleProperty, Translated("ViewLogsPage_PickLogLevelActionSheetTitle"));
                levelPicker.SetBinding(Picker.ItemsSourceProperty, "AllLevels");
                // The enum value is stored as the picker's index, so the order of AllLevels must
                // match the enum's integer values for the right level to show as selected.
                levelPicker.SetBinding(Picker.SelectedIndexProperty, "LogLevel", converter: new EnumToIntConverter());
                var levelLayout = new SfTextInputLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ShowHelperText = false,
                    Margin = new Thickness(8, 4),
                    TrailingView = new ImageButton { Margin = new Thickness(0, 0, 8, 0), VerticalOptions = LayoutOptions.Center, Source = CreateIcon("FA-S", "chevronDown", 24, "DefaultTextColor") },
                    InputView = levelPicker
                };
                levelLayout.SetBinding(SfTextInputLayout.HintProperty, Translated("ViewLogsPage_LogLevelFilterPickerHintText"));

                // The date is kept inside the bound MinStartDate to MaxStartDate range.
                var datePicker = new DatePicker { HeightRequest = 60 };
                datePicker.SetBinding(DatePicker.MinimumDateProperty, "MinStartDate");
                datePicker.SetBinding(DatePicker.MaximumDateProperty, "MaxStartDate");
                datePicker.SetBinding(DatePicker.DateProperty, "StartDate");
                datePicker.SetBinding(DatePicker.FormatProperty, Translated("ViewLogsPage_Filter_DateFormat"));

                // 24-hour format without a leading hour zero, so times show as 9:05 or 14:30.
                var timePicker = new TimePicker { Format = "H:mm", HeightRequest = 60 };
                timePicker.SetBinding(TimePicker.TimeProperty, "StartTime");

                // No decimals and AllowNull off keep the duration a whole number that is never
                // null, capped at 1,000,000.
                var durationBox = new SfNumericTextBox { MaximumNumberDecimalDigits = 0, FormatString = "F", AllowNull = false, SelectAllOnFocus = true, ParserMode = Parsers.Double, Maximum = 1000000d, HeightRequest = 60 };
                // The indexer throws if timeSpanToMinutesConverter is missing from the page's own
                // resources, since there is no fallback here.
                durationBox.SetBinding(SfNumericTextBox.ValueProperty, "Duration", converter: (IValueConverter)Resources["timeSpanToMinutesConverter"]);

                // Date, time and duration sit side by side, pushed toward the start, middle and
                // end of the row.
                var windowLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(8, 4) };
                windowLayout.Children.Add(CreateFilterField("ViewLogsPage_Filter_StartDateHintText", LayoutOptions.StartAndExpand, datePicker));
                windowLayout.Children.Add(CreateFilterField("ViewLogsPage_Filter_StartTimeHintText", LayoutOptions.FillAndExpand, timePicker));
                windowLayout.Children.Add(CreateFilterField("ViewLogsPage_Filter_DurationHintText", LayoutOptions.EndAndExpand, durationBox));

                // The level field sits above the date, time and duration row.
                return new StackLayout { Children = { levelLayout, windowLayout } };
            });
        }

        /// <summary>
        /// Wraps any input view in an outlined field whose hint is the translated text for hintKey.
        /// </summary>
        private static SfTextInputLayout CreateFilterField(string hintKey, LayoutOptions horizontalOptions, View input)
        {
            var field = new SfTextInputLayout { HorizontalOptions = horizontalOptions, ContainerType = ContainerType.Outlined, ShowHelperText = false, InputView = input };
            field.SetBinding(SfTextInputLayout.HintProperty, Translated(hintKey));
            return field;
        }

        /// <summary>
        /// Page resources win over application resources. A value under the key that is not a Style
        /// yields null rather than an exception.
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
