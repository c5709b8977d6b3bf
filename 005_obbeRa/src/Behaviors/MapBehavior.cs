using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using obbeRa.Controls;
using obbeRa.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.Behaviors
{
    /// <summary>
    /// Keeps a map's pins in step with a list of located items (ILocationViewModel); a pin's
    /// marker click runs its item's command.
    /// </summary>
    public class MapBehavior : Behavior<Map>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(MapBehavior), null, propertyChanged: OnItemsSourceChanged);

        private Map map;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            map = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnMapBindingContextChanged;
            UpdatePins();
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            bindable.BindingContextChanged -= OnMapBindingContextChanged;
            map = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnMapBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = map.BindingContext;
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (MapBehavior)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= behavior.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += behavior.OnItemsChanged;
            behavior.UpdatePins();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdatePins();
        }

        private void UpdatePins()
        {
            if (map == null)
                return;

            // SolneRenMap keeps the pins its renderer draws in a list of its own on Android.
            var pins = (map as SolneRenMap)?.Pins ?? map.Pins;
            pins.Clear();
            foreach (var item in ItemsSource?.OfType<ILocationViewModel>() ?? Enumerable.Empty<ILocationViewModel>())
            {
                var pin = new Pin { Label = item.Title, Address = item.Description, Position = item.Location, Type = item.PinType };
                // A click on the pin's marker runs the item's command, as a tap on it in a list does.
                pin.MarkerClicked += (sender, e) => item.Command?.Execute(item);
                pins.Add(pin);
            }
        }
    }
}
