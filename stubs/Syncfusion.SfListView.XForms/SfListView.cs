// Stand-in for Syncfusion's SfListView: a CollectionView that shows and selects its templated items, with the list options the pages set.
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum TouchGesture
    {
        Tap,
        DoubleTap,
        Hold
    }

    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight
    }

    public class SfListView : CollectionView
    {
        /// <summary>
        /// These five properties are stored and never read, so selection follows CollectionView's
        /// own tap, rows keep CollectionView sizing and no pull-to-refresh appears, whereas
        /// Syncfusion's list view applies each of them.
        /// </summary>
        public static readonly BindableProperty SelectionGestureProperty = BindableProperty.Create("SelectionGesture", typeof(TouchGesture), typeof(SfListView), TouchGesture.Tap);
        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create("AutoFitMode", typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty IsStickyHeaderProperty = BindableProperty.Create("IsStickyHeader", typeof(bool), typeof(SfListView), false);
        public static readonly BindableProperty IsStickyFooterProperty = BindableProperty.Create("IsStickyFooter", typeof(bool), typeof(SfListView), false);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create("IsPullToRefreshEnabled", typeof(bool), typeof(SfListView), false);

        public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }
        public bool IsStickyFooter { get => (bool)GetValue(IsStickyFooterProperty); set => SetValue(IsStickyFooterProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
    }
}
