// Stand-in for Xamarin.CommunityToolkit's UserStoppedTypingBehavior and SetFocusOnEntryCompletedBehavior.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class UserStoppedTypingBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UserStoppedTypingBehavior));

        int typingCount;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// These are plain properties here, so only Command can be bound; the toolkit makes them
        /// bindable and also offers a CommandParameter, which it passes in place of the text when
        /// set.
        /// </summary>
        public int StoppedTypingTimeThreshold { get; set; } = 1000;

        public int MinimumLengthThreshold { get; set; }

        public bool ShouldDismissKeyboardAutomatically { get; set; }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            RemoveBinding(BindingContextProperty);
            base.OnDetachingFrom(bindable);
        }

        async void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var count = ++typingCount;
            await Task.Delay(StoppedTypingTimeThreshold);
            var text = e.NewTextValue ?? string.Empty;
            if (count != typingCount || text.Length < MinimumLengthThreshold)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                if (ShouldDismissKeyboardAutomatically)
                {
                    ((InputView)sender).Unfocus();
                }
                if (Command?.CanExecute(text) == true)
                {
                    Command.Execute(text);
                }
            });
        }
    }

    public static class SetFocusOnEntryCompletedBehavior
    {
        public static readonly BindableProperty NextElementProperty =
            BindableProperty.CreateAttached("NextElement", typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior), null, propertyChanged: OnNextElementChanged);

        public static VisualElement GetNextElement(BindableObject view) => (VisualElement)view.GetValue(NextElementProperty);

        public static void SetNextElement(BindableObject view, VisualElement value) => view.SetValue(NextElementProperty, value);

        static void OnNextElementChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Entry entry)
            {
                entry.Completed -= OnCompleted;
                if (newValue != null)
                {
                    entry.Completed += OnCompleted;
                }
            }
        }

        static void OnCompleted(object sender, EventArgs e) => GetNextElement((Entry)sender)?.Focus();
    }
}
