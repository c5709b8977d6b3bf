// Stand-in for the mobile-forms library's FormViewer control: shows a form's questions and writes the answers back into it.
using System;
using System.Globalization;
using solneRen.MobileForms.Models;
using Xamarin.Forms;

namespace solneRen.MobileForms.Controls
{
    public class FormViewer : ContentView
    {
        public static readonly BindableProperty SurveySourceProperty =
            BindableProperty.Create(nameof(SurveySource), typeof(MobileForm), typeof(FormViewer), null, propertyChanged: (b, o, n) => ((FormViewer)b).Build());

        public static readonly BindableProperty CultureProperty =
            BindableProperty.Create(nameof(Culture), typeof(string), typeof(FormViewer), null, propertyChanged: (b, o, n) => ((FormViewer)b).Build());

        public MobileForm SurveySource
        {
            get => (MobileForm)GetValue(SurveySourceProperty);
            set => SetValue(SurveySourceProperty, value);
        }

        public string Culture
        {
            get => (string)GetValue(CultureProperty);
            set => SetValue(CultureProperty, value);
        }

        private void Build()
        {
            var stack = new StackLayout { Padding = 8 };
            if (SurveySource != null)
            {
                foreach (var page in SurveySource.Pages)
                {
                    stack.Children.Add(new Label { Text = page.Name, FontAttributes = FontAttributes.Bold });
                    foreach (var question in page.Questions)
                    {
                        stack.Children.Add(new Label { Text = question.IsRequired ? $"{question.Text} *" : question.Text });
                        var input = CreateInput(question);
                        if (input != null)
                        {
                            input.IsEnabled = !question.IsReadOnly;
                            stack.Children.Add(input);
                        }
                    }
                }
            }
            Content = new ScrollView { Content = stack };
        }

        private View CreateInput(MobileFormQuestion question)
        {
            switch (question.Type)
            {
                case QuestionTypes.Label:
                    return null;
                case QuestionTypes.Checkbox:
                    var toggle = new Switch { IsToggled = question.Answer == bool.TrueString };
                    toggle.Toggled += (s, e) => question.Answer = e.Value.ToString();
                    return toggle;
                case QuestionTypes.Picker:
                    var picker = new Picker { ItemsSource = question.Options, SelectedItem = question.Answer };
                    picker.SelectedIndexChanged += (s, e) => question.Answer = picker.SelectedItem as string;
                    return picker;
                case QuestionTypes.DateTime:
                    var culture = string.IsNullOrEmpty(Culture) ? CultureInfo.CurrentCulture : new CultureInfo(Culture);
                    var datePicker = new DatePicker { Format = culture.DateTimeFormat.ShortDatePattern };
                    if (DateTime.TryParse(question.Answer, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        datePicker.Date = date;
                    datePicker.DateSelected += (s, e) => question.Answer = e.NewDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return datePicker;
                default:
                    var entry = new Entry { Text = question.Answer, Keyboard = KeyboardFor(question.Type) };
                    entry.TextChanged += (s, e) => question.Answer = e.NewTextValue;
                    return entry;
            }
        }

        private static Keyboard KeyboardFor(QuestionTypes type)
        {
            switch (type)
            {
                case QuestionTypes.Email: return Keyboard.Email;
                case QuestionTypes.Website: return Keyboard.Url;
                case QuestionTypes.PhoneNumber: return Keyboard.Telephone;
                case QuestionTypes.Number: return Keyboard.Numeric;
                default: return Keyboard.Default;
            }
        }
    }
}
