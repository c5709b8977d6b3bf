/*
 * Map whose Pins list, on Android only, is held in a bindable property as an observable
 * collection, so adding or removing a pin raises PropertyChanged for "Pins" through the collection
 * handler. On other platforms Pins reads the base map's list, and the private setter does nothing.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using obbeRa.Components;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace obbeRa.Controls
{
    public class SolneRenMap : Map
    {
        public static readonly BindableProperty PinsProperty = BindableProperty.Create("Pins", typeof(IList<Pin>), typeof(SolneRenMap), null, BindingMode.TwoWay);

        public SolneRenMap() : base()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Pins = new FullyObservableCollection<Pin>();
                (Pins as FullyObservableCollection<Pin>).CollectionChanged += SolneRenMap_CollectionChanged;
            }
        }

        /// <summary>
        /// Hides Map.Pins with new, so code that holds the control as a plain Map reads the base
        /// list, not this one.
        /// </summary>
        public new IList<Pin> Pins
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return (IList<Pin>)GetValue(PinsProperty);
                }

                return base.Pins;
            }

            private set
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    SetValue(PinsProperty, value);
                }
            }
        }


        /// <summary>
        /// Forwards every collection change as a Pins property change, so bindings that watch Pins
        /// read it again.
        /// </summary>
        private void SolneRenMap_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Pins");
        }
    }
}
