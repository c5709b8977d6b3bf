/*
 * Holds one form question with the fields that are serialized, and judges whether its text answer
 * is acceptable; IsReadOnly and IsValid are left out of the JSON. IsValid deals with a blank
 * answer first and only then tests the answer against the question's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace solneRen.MobileForms.Models
{
    /// <summary>
    /// One question of a form page; Answer holds what the user entered, as text.
    /// </summary>
    public class MobileFormQuestion
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public QuestionTypes Type { get; set; }
        public bool IsRequired { get; set; }
        public List<string> Options { get; set; } = new List<string>();
        public string Answer { get; set; }

        [JsonIgnore]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// A required question needs an answer, and an answer must fit the question's type.
        /// </summary>
        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                // A blank or whitespace answer passes unless the question is required; a Label
                // passes even when required, since it takes no answer.
                if (string.IsNullOrWhiteSpace(Answer))
                    return !IsRequired || Type == QuestionTypes.Label;

                switch (Type)
                {
                    case QuestionTypes.Number:
                        // Parsed in the device's current culture, so "1,5" passes where the comma
                        // is the decimal separator.
                        return double.TryParse(Answer, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
                    case QuestionTypes.Email:
                        return Regex.IsMatch(Answer.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
                    case QuestionTypes.Website:
                        return Uri.TryCreate(Answer.Trim(), UriKind.Absolute, out _);
                    case QuestionTypes.Checkbox:
                        // A required checkbox passes only when checked: Answer must equal
                        // bool.TrueString exactly, so "True" passes and "true" fails.
                        return !IsRequired || Answer == bool.TrueString;
                    case QuestionTypes.Picker:
                        // Exact, case-sensitive match against one of the listed choices.
                        return Options.Contains(Answer);
                    default:
                        return true;
                }
            }
        }
    }
}
