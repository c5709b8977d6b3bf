/*
 * Turns JSON, optionally rendered first as a Handlebars template against a context object, into a
 * form of pages holding questions. Validity rolls up from questions to pages to the form, and
 * making the form read-only marks every question read-only; neither flag is serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HandlebarsDotNet;
using Newtonsoft.Json;

namespace solneRen.MobileForms.Models
{
    public class MobileForm
    {
        public MobileForm()
        {
            Pages = new List<MobileFormPage>();
        }

        public static MobileForm Create(string formJson, object context = null)
        {
            var s = formJson;
            // With no context the text is deserialized unchanged, so any placeholders stay
            // literal.
            if(context != null)
                s = Handlebars.Compile(formJson)(context);
            var m = JsonConvert.DeserializeObject<MobileForm>(s);
            return m;
        }

        public string Name { get; set; }
        public List<MobileFormPage> Pages { get; set; }

        private bool _isReadonly;
        [JsonIgnore]
        public bool IsReadonly
        {
            get { return _isReadonly; }
            set
            {
                _isReadonly = value;
                // Setting false only clears the form's flag; questions already marked read-only
                // stay so.
                if (_isReadonly)
                    Pages.ForEach(p => p.Questions.ForEach(q => q.IsReadOnly = true));
            }
        }

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                // All over an empty list is true, so a form with no pages counts as valid.
                return Pages.All(p => p.IsValid);
            }
        }
    }

    public class MobileFormPage
    {
        public MobileFormPage()
        {
            Questions = new List<MobileFormQuestion>();
        }
        public List<MobileFormQuestion> Questions { get; set; }
        public string Name { get; set; }
        public string ID { get; set; }

        public long ReferenceNumber { get; set; }

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                // Likewise a page with no questions is valid.
                return Questions.All(q => q.IsValid);
            }
        }
    }

    public enum QuestionTypes { Text, Email, Website, PhoneNumber, Number, Checkbox, Picker, Picture, Signature, Label, DateTime }
}
