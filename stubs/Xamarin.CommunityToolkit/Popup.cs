// Stand-in for Xamarin.CommunityToolkit's Popup: a page shown over the current one, with its size and whether back or a tap outside dismisses it.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Popup : ContentPage
    {
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));

        public static readonly BindableProperty IsLightDismissEnabledProperty =
            BindableProperty.Create(nameof(IsLightDismissEnabled), typeof(bool), typeof(Popup), true);

        public Size Size
        {
            get => (Size)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public bool IsLightDismissEnabled
        {
            get => (bool)GetValue(IsLightDismissEnabledProperty);
            set => SetValue(IsLightDismissEnabledProperty, value);
        }

        protected virtual void LightDismiss() => Navigation.PopModalAsync();

        protected override bool OnBackButtonPressed()
        {
            if (IsLightDismissEnabled)
            {
                LightDismiss();
            }
            return true;
        }
    }
}
