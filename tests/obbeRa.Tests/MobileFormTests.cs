/*
 * Builds one three-question form from a JSON definition and checks IsValid as answers change.
 * Required answers must be present and fit their type, optional ones must fit only when given, and
 * a picker answer must be one of its options. Setting IsReadonly on the form carries down to every
 * question.
 */
using solneRen.MobileForms.Models;
using Xunit;

namespace obbeRa.Tests
{
    /// <summary>
    /// A mobile form from its JSON definition: it completes only with valid answers.
    /// </summary>
    public class MobileFormTests
    {
        const string Definition = @"{ ""Name"": ""Pretrip"", ""Pages"": [ { ""Name"": ""Truck"", ""Questions"": [
            { ""ID"": ""odo"", ""Text"": ""Odometer"", ""Type"": ""Number"", ""IsRequired"": true },
            { ""ID"": ""mail"", ""Text"": ""Copy to"", ""Type"": ""Email"" },
            { ""ID"": ""tires"", ""Text"": ""Tires"", ""Type"": ""Picker"", ""IsRequired"": true, ""Options"": [ ""Good"", ""Worn"" ] } ] } ] }";

        [Fact]
        public void A_form_is_valid_once_its_required_answers_fit_their_types()
        {
            var form = MobileForm.Create(Definition);
            var questions = form.Pages[0].Questions;
            Assert.False(form.IsValid);

            // "twelve" fails the Number type, so the form stays invalid until "120500". The blank
            // optional email does not block it, but an invalid address does.
            questions[0].Answer = "twelve";
            questions[2].Answer = "Good";
            Assert.False(form.IsValid);

            questions[0].Answer = "120500";
            Assert.True(form.IsValid);

            questions[1].Answer = "not-an-address";
            Assert.False(form.IsValid);
        }

        [Fact]
        public void A_picker_answer_must_be_one_of_its_options()
        {
            var form = MobileForm.Create(Definition);
            form.Pages[0].Questions[0].Answer = "1";
            // The number answer is valid here, so only the picker's "Flat", not among its options,
            // makes the form invalid.
            form.Pages[0].Questions[2].Answer = "Flat";

            Assert.False(form.IsValid);
        }

        [Fact]
        public void A_read_only_form_locks_every_question()
        {
            var form = MobileForm.Create(Definition);
            form.IsReadonly = true;

            Assert.All(form.Pages[0].Questions, q => Assert.True(q.IsReadOnly));
        }
    }
}
