using System.Linq;
using Xamarin.Forms;

namespace obbeRa.Behaviors
{
    /// <summary>
    /// Lets an entry take only letters, digits, spaces and dashes: any other character typed is removed.
    /// </summary>
    public class SpecialCharactersValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue ?? "";
            var allowed = new string(text.Where(c => char.IsLetterOrDigit(c) || c == ' ' || c == '-').ToArray());
            if (allowed != text)
                ((Entry)sender).Text = allowed;
        }
    }
}
