/*
 * Watches a ListView's ItemAppearing events and runs LoadMoreCommand when the item just shown is
 * the last one in ItemsSource. The behavior copies the list's BindingContext onto itself and
 * follows later changes, so LoadMoreCommand can be bound against the list's view model.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace obbeRa.Behaviors
{
    /// <summary>
    /// Runs LoadMoreCommand when a list shows its last item, so the next page of items is loaded.
    /// </summary>
    public class InfiniteScroll : Behavior<ListView>
    {
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScroll), null);

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            // A behavior does not inherit its host's binding context, so without this copy a
            // binding on LoadMoreCommand would find no source.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            base.OnDetachingFrom(bindable);
        }

        private void OnListBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = ((ListView)sender).BindingContext;
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = ((ListView)sender).ItemsSource as IEnumerable;
            // The whole source is enumerated on each appearing item to find its last element. The
            // command runs only when it is set and CanExecute(null) returns true.
            if (items != null && e.Item == items.Cast<object>().LastOrDefault() && LoadMoreCommand?.CanExecute(null) == true)
                LoadMoreCommand.Execute(null);
        }
    }
}
